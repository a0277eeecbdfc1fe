/*
 * Checks building mode through the start's text commands. Alpha2 followed by a left click places a
 * 2 x 2 stockpile whose lowest-left tile is the clicked one. A footprint touching a wall is
 * refused, a right click on any footprint tile removes the whole stockpile, and Alpha1 returns to
 * selecting dwarves.
 */
using System.Linq;
using Xunit;

public class BuildingTests {
    [Fact]
    public void BuildingModeBuildsAndDemolishesStockpiles() {
        Play.Start();
        var footprint = new[] { (10, 10), (11, 10), (10, 11), (11, 11) }.Select(p => Play.Set(p.Item1, p.Item2, Tile.TileType.Ground)).ToList();
        var blocked = new[] { (13, 10), (13, 11), (14, 11) }.Select(p => Play.Set(p.Item1, p.Item2, Tile.TileType.Ground)).ToList();
        // Only (14, 10) is a wall, so a stockpile clicked at (13, 10) would cover it; the test
        // expects all four tiles unchanged.
        blocked.Add(Play.Set(14, 10, Tile.TileType.Wall));

        Play.Run("key Alpha2", "left 10 10");
        var stockpile = Assert.IsType<Stockpile>(footprint[0].Building);
        Assert.All(footprint, t => Assert.Equal((Tile.TileType.Building, stockpile), (t.Type, t.Building)));
        // The stockpile model sits on the clicked tile alone, while the other footprint tiles keep
        // a ground model.
        Assert.Equal("m_stockpile(Clone)", Play.ModelAt(10, 10).name);
        Assert.Equal("m_ground(Clone)", Play.ModelAt(11, 11).name);

        Play.Run("left 13 10");
        Assert.Equal(new[] { Tile.TileType.Ground, Tile.TileType.Ground, Tile.TileType.Ground, Tile.TileType.Wall }, blocked.Select(t => t.Type));

        // (11, 11) is not the clicked tile, yet all four tiles revert to Ground with no building.
        Play.Run("right 11 11");
        Assert.All(footprint, t => Assert.Equal((Tile.TileType.Ground, (Building)null), (t.Type, t.Building)));
        Assert.Equal("m_ground(Clone)", Play.ModelAt(10, 10).name);

        // (4, 4) is dwarf 1's start tile, so the click selects again instead of building.
        Play.Run("key Alpha1", "left 4 4");
        Assert.True(Play.Shown(Play.Dwarf(1)));
    }
}
