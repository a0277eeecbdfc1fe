/// <summary>
/// 2 x 2 tiles, so the one built on the spawn at start fits the 3 x 3 area carved around it.
/// </summary>
public class Stockpile : Building {
    public override Type BuildingType => Type.Stockpile;
    public override int Width => 2;
    public override int Height => 2;
}
