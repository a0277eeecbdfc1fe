/// <summary>
/// Breaks a wall next to the unit.
/// </summary>
public class MineCommand : Command {
    private Tile m_target;

    public MineCommand(Tile target) {
        m_target = target;
    }

    public override void Start(Unit unit) {
        unit.LookAt(m_target);
    }

    public override bool Execute(Unit unit) {
        MapManager.Instance.DestroyTile(m_target);
        return true;
    }
}
