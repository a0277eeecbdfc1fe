/*
 * Checks which wall model the map graphics choose, and how far they turn it about the vertical
 * axis, for a tile with a given ring of wall and ground neighbours. Stamp writes a 3 x 3 pattern
 * and redraws its centre. AssertModel finds the model at that tile's world position and reads its
 * name and yaw after a frame step. The stamps sit three columns apart on row 12, so their blocks
 * (1..3, 4..6, 7..9 and so on) touch but never overlap.
 */
using System;
using UnityEngine;
using Xunit;

public class MapGraphicsTests {
    /// <summary>
    /// Sets the 3 x 3 tiles around (x, y), top row first, '#' a wall and '.' ground, then redraws
    /// the centre.
    /// </summary>
    private static void Stamp(int x, int y, params string[] rows) {
        // Row 0 is y + 1, so Stamp(5, 12, ...) writes its first string to (4..6, 13).
        for (int row = 0; row < 3; row++) {
            for (int column = 0; column < 3; column++) {
                Play.Set(x - 1 + column, y + 1 - row, rows[row][column] == '#' ? Tile.TileType.Wall : Tile.TileType.Ground);
            }
        }
        // Only the centre is redrawn, so each stamp's border tiles keep whatever model they had.
        Play.Map.Graphics.UpdateTile(Play.Map.GetTile(x, y));
    }

    private static void AssertModel(int x, int y, string prefab, double turn) {
        var model = Play.ModelAt(x, y);
        Assert.Equal(prefab + "(Clone)", model.name);
        var rotation = model.transform.rotation;
        // For a turn θ about y the quaternion has y = sin(θ/2) and w = cos(θ/2), so doubling atan2
        // recovers θ; at 90° both are √0.5, atan2 gives 45°, doubled 90. Adding 360 before % 360
        // maps -90 to 270, and the 3 asks for agreement to three decimal places.
        Assert.Equal(turn, (2 * Math.Atan2(rotation.y, rotation.w) * 180 / Math.PI + 360) % 360, 3);
    }

    [Fact]
    public void WallsTakeTheShapeAndTurnOfTheirSolidNeighbours() {
        Play.Start();
        Stamp(2, 12, "###", "###", "###");
        Stamp(5, 12, "...", "###", "###");
        Stamp(8, 12, "##.", "##.", "##.");
        Stamp(11, 12, ".##", ".##", "...");
        Stamp(14, 12, "...", ".##", ".##");
        Stamp(17, 12, "...", ".#.", "...");
        PlayerLoop.Step();

        AssertModel(2, 12, "m_wall_Filled", 0);
        AssertModel(5, 12, "m_wall_Straight", 90);
        AssertModel(8, 12, "m_wall_Straight", 180);
        AssertModel(11, 12, "m_wall_Outer", 0);
        AssertModel(14, 12, "m_wall_Outer", 90);
        AssertModel(17, 12, "m_standalone_Lonely", 0);

        var pillar = Play.Map.GetTile(17, 12);
        // Hiding the tile must remove its model once the next frame has run.
        pillar.Visible = false;
        Play.Map.Graphics.UpdateTile(pillar);
        PlayerLoop.Step();
        Assert.Null(Play.ModelAt(17, 12));
    }

    [Fact]
    public void MiningRedrawsTheTileAndItsNeighbours() {
        Play.Start();
        Stamp(2, 12, "###", "###", "###");
        // Destroying one wall also redraws its neighbours, as the check on (1, 12) shows.
        Play.Map.DestroyTile(2, 12);
        PlayerLoop.Step();

        AssertModel(2, 12, "m_ground", 0);
        // West of it the bedrock ring: open only to the east now.
        AssertModel(1, 12, "m_wall_Straight", 180);
    }
}
