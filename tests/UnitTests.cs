/*
 * Drives the dwarves through the start's commands and frame steps. Each test starts the game with
 * dwarves 1, 2 and 3 on (4, 4), (5, 4) and (6, 4). It then checks selection, walking and
 * Shift-queued orders, shortest routes around walls, mining, leaving by ladders, the order marker
 * and Escape. Trail runs frames and keeps the tiles a dwarf stood exactly centred on, so routes
 * compare tile by tile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class UnitTests {
    /// <summary>
    /// Runs the frames and lists the tile centres the dwarf stood on.
    /// </summary>
    private static List<Vector2Int> Trail(GameObject dwarf, float seconds) {
        var trail = new List<Vector2Int>();
        // The loop runs while frame < seconds / deltaTime; a deltaTime of 0.02 would give 150
        // frames for 3 seconds.
        for (int frame = 0; frame < seconds / Time.deltaTime; frame++) {
            PlayerLoop.Step();
            var tile = Play.Map.GetTile(MapManager.WorldPosToTile(dwarf.transform.position));
            // Exact equality skips positions between centres. The last-entry check stops a dwarf
            // resting on one tile for many frames from being listed again.
            if (dwarf.transform.position == MapManager.TileToWorld(tile) && (trail.Count == 0 || trail[^1] != tile.Position)) {
                trail.Add(tile.Position);
            }
        }
        return trail;
    }

    [Fact]
    public void LeftClickSelectsADwarfAndEmptyGroundDeselects() {
        Play.Start();
        Play.Run("left 4 4");
        Assert.True(Play.Shown(Play.Dwarf(1)));
        // Clicking another dwarf moves the selection instead of adding to it.
        Play.Run("left 5 4");
        Assert.False(Play.Shown(Play.Dwarf(1)));
        Assert.True(Play.Shown(Play.Dwarf(2)));
        // A tile without a dwarf clears the selection altogether.
        Play.Run("left 5 5");
        Assert.False(Play.Shown(Play.Dwarf(2)));
    }

    [Fact]
    public void RightClickWalksAndShiftQueuesTheNextOrder() {
        Play.Start();
        var dwarf = Play.Dwarf(1);
        // With Shift held, (4, 6) is queued behind (6, 6), so the trail visits (6, 6) first and
        // ends on (4, 6).
        Play.Run("left 4 4", "right 6 6", "hold LeftShift", "right 4 6", "release LeftShift");
        var trail = Trail(dwarf, 3);
        Assert.Contains(new Vector2Int(6, 6), trail);
        Assert.Equal(new Vector2Int(4, 6), trail[^1]);

        // Without Shift the second order replaces the first.
        Play.Run("right 6 4", "right 4 4");
        trail = Trail(dwarf, 3);
        Assert.DoesNotContain(new Vector2Int(6, 4), trail);
        Assert.Equal(new Vector2Int(4, 4), trail[^1]);

        // The shortest route, though (4, 2) is first queued from (3, 3).
        string[] rows = { "#####", ".....", "##..#", ".##.#", "....#" };
        for (int row = 0; row < rows.Length; row++) {
            for (int x = 1; x <= 5; x++) {
                // Column x reads character x - 1 and row r sets y = 5 - r, so the top string is
                // the wall row y = 5 and the bottom one is y = 1.
                Play.Set(x, 5 - row, rows[row][x - 1] == '#' ? Tile.TileType.Wall : Tile.TileType.Ground);
            }
        }
        Play.Run("right 2 1");
        // From (4, 4) the dwarf goes down the x = 4 gap, then steps diagonally from (4, 2) to (3,
        // 1).
        Assert.Equal(new[] { new Vector2Int(4, 3), new(4, 2), new(3, 1), new(2, 1) }, Trail(dwarf, 3));
    }

    [Fact]
    public void RightClickOnAWallWalksBesideItAndMinesIt() {
        Play.Start();
        // (7, 4) gives the dwarf a ground tile to stand on beside the wall at (8, 4).
        Play.Set(7, 4, Tile.TileType.Ground);
        var wall = Play.Set(8, 4, Tile.TileType.Wall);
        var broken = new List<Tile.TileType>();
        // Each tile change appends the tile's former type, so one mined wall should leave exactly
        // one Wall entry.
        MapManager.OnTileChanged += change => broken.Add(change.OldTile);

        Play.Run("left 4 4", "right 8 4", "wait 2");
        Assert.Equal(Tile.TileType.Ground, wall.Type);
        Assert.True(wall.Visible);
        Assert.Equal(new[] { Tile.TileType.Wall }, broken);
        Assert.True(MapManager.Distance(wall, MapManager.WorldPosToTile(Play.Dwarf(1).transform.position)) < 2);
        int rocks = PlayerLoop.Objects.Count(o => o.name == "Scrap Rock(Clone)");
        // Mining one wall should leave between two and five scrap rocks in the scene.
        Assert.InRange(rocks, 2, 5);
        Assert.Single(Play.Output.ToString().Split('\n'), line => line.StartsWith("Sound"));

        // A wall within reach is mined where the dwarf stands.
        var position = Play.Dwarf(1).transform.position;
        var near = Play.Set(8, 5, Tile.TileType.Wall);
        Play.Run("right 8 5", "wait 0.2");
        Assert.Equal(Tile.TileType.Ground, near.Type);
        // The dwarf has not moved at all since the first wall fell.
        Assert.Equal(position, Play.Dwarf(1).transform.position);

        // A destroyed scrap manager no longer hears broken walls.
        UnityEngine.Object.Destroy(GameScene.Find("Scrap Manager"));
        var far = Play.Set(9, 5, Tile.TileType.Wall);
        Play.Run("right 9 5", "wait 1");
        Assert.Equal(Tile.TileType.Ground, far.Type);
        // Only the two walls before it sounded.
        Assert.Equal(2, Play.Output.ToString().Split('\n').Count(line => line.StartsWith("Sound")));
    }

    [Fact]
    public void DwarvesOnTheLadderLeaveAndTheLastOneWins() {
        Play.Start();
        // Turning every generated ladder to wall leaves the two placed below as the only exits.
        for (int x = 0; x < 24; x++) {
            for (int y = 0; y < 16; y++) {
                if (Play.Map.GetTile(x, y).Type == Tile.TileType.Ladder) {
                    Play.Set(x, y, Tile.TileType.Wall);
                }
            }
        }
        Play.Set(7, 4, Tile.TileType.Ladder);
        // A ladder walled in on every side cannot be reached.
        for (int x = 11; x <= 13; x++) {
            for (int y = 9; y <= 11; y++) {
                Play.Set(x, y, Tile.TileType.Wall);
            }
        }
        // (12, 10) is ringed by walls on 11..13 by 9..11, so no route reaches it.
        Play.Set(12, 10, Tile.TileType.Ladder);
        GameScene.Find("Win Text").TryGetComponent(out TMP_Text text);

        Play.Run("left 4 4", "right 12 10", "wait 2");
        // A destroyed Unity object tests false, so dwarf 1 still existing means it never left.
        Assert.True(Play.Dwarf(1));
        Assert.False(text.enabled);

        for (int number = 1; number <= 3; number++) {
            var dwarf = Play.Dwarf(number);
            Assert.False(text.enabled);
            // Dwarf n starts on (3 + n, 4); it is sent to the reachable ladder at (7, 4) and
            // should be gone after two seconds.
            Play.Run($"left {3 + number} 4", "right 7 4", "wait 2");
            Assert.False(dwarf);
        }
        // The win text appears only once the last of the three dwarves has left.
        Assert.True(text.enabled);
    }

    [Fact]
    public void TheMarkerShowsForItsTtlAfterTheLatestOrder() {
        Play.Start();
        var marker = GameScene.Find("Marker");
        Play.Run("left 4 4", "right 4 5");
        Assert.True(marker.activeSelf);
        // The marker sits at the world position the test expects for tile (4, 5).
        Assert.Equal(new Vector3(9, 0, 11), marker.transform.position);
        // The waits total 1.2 s since the first order but only 0.6 s since the latest, and the
        // marker still shows. Another 0.6 s later it hides, so its lifetime counts from the latest
        // order and lies between 0.6 and 1.2 s.
        Play.Run("wait 0.6", "right 4 4", "wait 0.6");
        Assert.True(marker.activeSelf);
        Play.Run("wait 0.6");
        Assert.False(marker.activeSelf);
    }

    [Fact]
    public void EscapeQuits() {
        string output = Play.Launch("key Escape\nshow\n", "1");
        // Escape sets the player loop's quit flag, so the later show line is never handled.
        Assert.True(PlayerLoop.Quit);
        // Only the exit's line: the map is never shown.
        Assert.StartsWith("Exit spawned at", Assert.Single(output.Split('\n', StringSplitOptions.RemoveEmptyEntries)));
    }
}
