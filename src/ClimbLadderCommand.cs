using UnityEngine;

/// <summary>
/// The unit leaves the map when it stands on the ladder. One whose move found no route stays.
/// </summary>
public class ClimbLadderCommand : Command {
    public override bool Execute(Unit unit) {
        var tile = MapManager.Instance.GetTile(MapManager.WorldPosToTile(unit.transform.position));
        if (tile.Type == Tile.TileType.Ladder) {
            WinCondition.DwarfClimbedLadder();
            Object.Destroy(unit.gameObject);
        }
        return true;
    }
}
