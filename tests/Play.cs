using System;
using System.IO;
using System.Linq;
using UnityEngine;

// The stand-in's scene is static: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the scene through host/ as the start does, then plays it with the start's commands.
/// </summary>
static class Play {
    public static StringWriter Output;

    public static MapManager Map => MapManager.Instance;

    public static void Start() {
        Output = new StringWriter();
        Console.SetOut(Output);
        Program.Start(1);
    }

    /// <summary>
    /// Runs the start as a user would, with this standard input, and returns what it printed.
    /// </summary>
    public static string Launch(string input, string seed) {
        var output = new StringWriter();
        Console.SetOut(output);
        Console.SetIn(new StringReader(input));
        Program.Main(new[] { seed });
        return output.ToString();
    }

    public static void Run(params string[] commands) {
        foreach (var command in commands) {
            Program.Run(command);
        }
    }

    public static Tile Set(int x, int y, Tile.TileType type) {
        var tile = Map.GetTile(x, y);
        tile.Type = type;
        tile.Visible = true;
        return tile;
    }

    public static GameObject Dwarf(int number) => GameScene.Find("Dwarf " + number);

    public static bool Shown(GameObject o) => PlayerLoop.Objects.Single(c => c.transform.parent == o.transform).activeSelf;

    public static GameObject ModelAt(int x, int y) => PlayerLoop.Objects.SingleOrDefault(o =>
        o.transform.parent == Map.Graphics.transform && o.transform.position == MapManager.TileToWorld(Map.GetTile(x, y)));
}
