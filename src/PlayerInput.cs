/*
 * Turns mouse and keyboard input into map actions under one of two modes, switched with keys 1 and
 * 2. In unit mode a left click selects or deselects a unit, and a right click queues commands for
 * the selected unit based on the clicked tile's type. In building mode a left click places a
 * stockpile and a right click demolishes the building on the clicked tile. Unit.Select toggles
 * selection, so each call on the previous selection turns it off.
 */
using UnityEngine;

public class PlayerInput : MonoBehaviour {
    private enum Mode {
        UnitMode,
        BuildingMode
    }

    [SerializeField] private Marker m_marker;

    private Unit m_selectedUnit;
    private Mode m_currentMode;

    private void Start() {
        m_currentMode = Mode.UnitMode;
    }

    private void Update() {
        // A destroyed Unit tests false under Unity's overloaded check while remaining a non-null
        // reference; resetting it lets the ?. calls below skip it.
        if (!m_selectedUnit) {
            m_selectedUnit = null;
        }
        if (Input.GetMouseButtonDown(0)) {
            LeftClick();
        }
        if (Input.GetMouseButtonDown(1)) {
            RightClick();
        }
        if (Input.GetKeyDown(KeyCode.Alpha1)) {
            ChangeMode(Mode.UnitMode);
        }
        if (Input.GetKeyDown(KeyCode.Alpha2)) {
            ChangeMode(Mode.BuildingMode);
        }
    }

    private void ChangeMode(Mode newMode) {
        Debug.LogFormat("Changed interaction mode to {0}", newMode);
        // Select toggles, so this deselects the current unit before the mode changes.
        m_selectedUnit?.Select();
        m_selectedUnit = null;
        m_currentMode = newMode;
    }

    private void LeftClick() {
        switch (m_currentMode) {
            case Mode.UnitMode: SelectUnit(); break;
            case Mode.BuildingMode: ConstructBuilding(); break;
        }
    }

    private void RightClick() {
        switch (m_currentMode) {
            case Mode.UnitMode: CommandUnit(); break;
            case Mode.BuildingMode: DestroyBuilding(); break;
        }
    }

    private void SelectUnit() {
        var clickedObject = GetObjectAtMouse(1 << 7);
        if (clickedObject && clickedObject.TryGetComponent(out Unit unit)) {
            // Clicking the unit that is already selected toggles it off and then back on, so it
            // stays selected.
            m_selectedUnit?.Select();
            Debug.LogFormat("Selected Unit {0}", unit.name);
            m_selectedUnit = unit;
            m_selectedUnit.Select();
            return;
        }
        // A click that hits no unit clears the selection.
        m_selectedUnit?.Select();
        m_selectedUnit = null;
    }

    private void CommandUnit() {
        if (m_selectedUnit) {
            var target = GetTileAtMouse();
            if (target != null) {
                // clear queue if shift not pressed
                if (!Input.GetKey(KeyCode.LeftShift)) {
                    m_selectedUnit.ClearCommandQueue();
                }

                var worldPos = GetWorldPos();
                // Ground and Building tiles get a plain move, and a Ladder adds a climb after the
                // move. Bedrock and any other type queue nothing, although the queue may already
                // have been cleared and the marker still appears.
                switch (target.Type) {
                    case Tile.TileType.Ground:
                    case Tile.TileType.Building:
                        m_selectedUnit.Enqueue(new MoveCommand(target));
                        break;
                    case Tile.TileType.Ladder:
                        m_selectedUnit.Enqueue(new MoveCommand(target));
                        m_selectedUnit.Enqueue(new ClimbLadderCommand());
                        break;
                    case Tile.TileType.Wall:
                        // A Euclidean distance under 2 means the unit's tile touches the wall,
                        // diagonals (about 1.41) included, so the unit mines from where it stands.
                        // Otherwise FindPath ends beside the unwalkable wall, and mining is queued
                        // only if such a route exists.
                        if (MapManager.Distance(target, MapManager.WorldPosToTile(m_selectedUnit.transform.position)) < 2f) {
                            m_selectedUnit.Enqueue(new MineCommand(target));
                        } else {
                            var path = MapManager.Instance.FindPath(MapManager.WorldPosToTile(m_selectedUnit.transform.position), target);
                            if (path.Valid()) {
                                m_selectedUnit.Enqueue(new MoveCommand(path));
                                m_selectedUnit.Enqueue(new MineCommand(target));
                            }
                        }
                        break;
                }
                // The marker is activated before WakeUp because Unity does not start coroutines on
                // an inactive object.
                m_marker.gameObject.SetActive(true);
                m_marker.WakeUp();
                m_marker.transform.position = worldPos;
            }
        }
    }

    private void ConstructBuilding() {
        Tile target = GetTileAtMouse();
        // Always places a Stockpile, and a failed placement is ignored.
        MapManager.Instance.ConstructBuilding<Stockpile>(target);
    }

    private void DestroyBuilding() {
        // Nothing happens when the cursor is off the map or the tile has no building.
        GetTileAtMouse()?.Building?.Demolish();
    }

    private static GameObject GetObjectAtMouse(int layerMask = 0) {
        var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out var hit, 5000, 1 << 7)) {
            return hit.transform.gameObject;
        }
        return null;
    }

    private static Vector3 GetWorldPos() {
        return MapManager.ScreenPosToWorld(Input.mousePosition);
    }

    private static Tile GetTileAtMouse() {
        return MapManager.Instance.GetTile(MapManager.WorldPosToTile(GetWorldPos()));
    }
}
