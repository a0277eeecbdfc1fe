/*
 * Launches the program with seed 3 and two input lines, then checks the 24 x 16 map and the
 * printed text. The map's border is bedrock, apart from where the ladder exit lands. The tiles
 * around (5, 5) are uncovered and hold a stockpile, and the single ladder is far from the spawn.
 * The printed map shows the dwarves and stockpile in their rows.
 */
using System.Linq;
using Xunit;

public class StartTests {
    [Fact]
    public void StartCarvesTheSpawnPlacesTheExitAndShowsTheMap() {
        var lines = Play.Launch("fly\nshow\n", "3").Split('\n');

        var map = MapManager.Instance;
        // Columns 0..23 by rows 0..15 cover the whole map, so ring is its outer border.
        var tiles = Enumerable.Range(0, 24).SelectMany(x => Enumerable.Range(0, 16).Select(y => map.GetTile(x, y))).ToList();
        var ring = tiles.Where(t => t.Position.x == 0 || t.Position.y == 0 || t.Position.x == 23 || t.Position.y == 15);
        // The exit may replace a ring tile.
        Assert.All(ring, t => Assert.True(t.Type == Tile.TileType.Bedrock || t.Type == Tile.TileType.Ladder));
        var spawn = map.GetTile(5, 5);
        foreach (var t in tiles.Where(t => MapManager.Distance(t, spawn) < 2)) {
            Assert.True(t.Visible);
            // Near the spawn, tiles at or above and right of (5, 5) belong to the stockpile and
            // the rest are plain ground.
            bool stockpile = t.Position.x >= 5 && t.Position.y >= 5;
            Assert.Equal(stockpile ? Tile.TileType.Building : Tile.TileType.Ground, t.Type);
        }
        Assert.IsType<Stockpile>(spawn.Building);
        // Single also proves that exactly one ladder was placed.
        var ladder = Assert.Single(tiles, t => t.Type == Tile.TileType.Ladder);
        Assert.True(MapManager.GetDistance(spawn, ladder) > 50);

        Assert.StartsWith("Exit spawned at", lines[0]);
        Assert.StartsWith("usage:", lines[1]);
        // The map follows, top row first: the dwarves on row 4, the stockpile on rows 5 and 6.
        Assert.Equal("DDD", lines[2 + 15 - 4].Substring(4, 3));
        Assert.Equal(".BB", lines[2 + 15 - 5].Substring(4, 3));
    }
}
