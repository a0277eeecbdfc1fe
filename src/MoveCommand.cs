using UnityEngine;

/// <summary>
/// Walks the unit from tile centre to tile centre along a path. An invalid path, already there or
/// no route, ends at once.
/// </summary>
public class MoveCommand : Command {
    private Tile m_target;
    private MapManager.Path m_path;
    private Tile m_next;

    /// <summary>
    /// The path is found in Start, from the tile the unit stands on then.
    /// </summary>
    public MoveCommand(Tile target) {
        m_target = target;
    }

    public MoveCommand(MapManager.Path path) {
        m_path = path;
    }

    public override void Start(Unit unit) {
        if (m_path == null) {
            m_path = MapManager.Instance.FindPath(MapManager.WorldPosToTile(unit.transform.position), m_target);
        }
    }

    public override bool Execute(Unit unit) {
        if (m_next == null) {
            if (!m_path.Valid()) return true;
            m_next = m_path.Next();
            unit.LookAt(m_next);
        }
        var goal = MapManager.TileToWorld(m_next);
        unit.transform.position = Vector3.MoveTowards(unit.transform.position, goal, unit.MovementSpeed * Time.deltaTime);
        if (unit.transform.position == goal) {
            m_next = null;
            return !m_path.Valid();
        }
        return false;
    }

    public override void DebugDraw() {
        if (m_path == null || !m_path.Valid()) return;
        Tile previous = m_next;
        foreach (var t in m_path) {
            if (previous != null) {
                Gizmos.DrawLine(MapManager.TileToWorld(previous), MapManager.TileToWorld(t));
            }
            previous = t;
        }
    }
}
