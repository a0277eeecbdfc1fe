// The start: plays the Unity player's part. Builds the scene, runs frames and turns typed commands
// into mouse clicks and key presses.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;

public static class Program {
    private const string Usage = "usage: left X Y | right X Y | key NAME | hold NAME | release NAME | wait SECONDS | show";

    /// <summary>
    /// dotnet run --project host -- [SEED], then commands from standard input, one a line.
    /// </summary>
    public static void Main(string[] args) {
        Start(args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount);
        string line;
        while (!PlayerLoop.Quit && (line = Console.ReadLine()) != null) {
            Run(line);
        }
    }

    /// <summary>
    /// Seeds Random, builds the scene and runs its first frame.
    /// </summary>
    public static void Start(int seed) {
        UnityEngine.Random.InitState(seed);
        GameScene.Build();
        PlayerLoop.Step();
    }

    public static void Run(string line) {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try {
            switch (words.FirstOrDefault()) {
                case "left":
                case "right":
                    // Over the centre of tile (X, Y): the camera looks straight down.
                    var centre = MapManager.TileToWorld(new Tile { Position = new Vector2Int(int.Parse(words[1]), int.Parse(words[2])) });
                    Input.mousePosition = new Vector3(centre.x, centre.z, 0);
                    Input.ButtonsDown.Add(words[0] == "left" ? 0 : 1);
                    PlayerLoop.Step();
                    break;
                case "key":
                    Input.KeysDown.Add(Enum.Parse<KeyCode>(words[1]));
                    PlayerLoop.Step();
                    break;
                case "hold":
                    Input.KeysHeld.Add(Enum.Parse<KeyCode>(words[1]));
                    break;
                case "release":
                    Input.KeysHeld.Remove(Enum.Parse<KeyCode>(words[1]));
                    break;
                case "wait":
                    double frames = Math.Round(double.Parse(words[1], CultureInfo.InvariantCulture) / Time.deltaTime);
                    for (int i = 0; i < frames && !PlayerLoop.Quit; i++) {
                        PlayerLoop.Step();
                    }
                    break;
                case "show":
                    Show();
                    break;
                default:
                    throw new FormatException();
            }
        } catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) {
            Console.WriteLine(Usage);
        }
    }

    /// <summary>
    /// A character a tile, the top row the highest y, then the win text when it is enabled.
    /// </summary>
    private static void Show() {
        var dwarves = GameObject.FindGameObjectsWithTag("Player").Select(d => MapManager.WorldPosToTile(d.transform.position)).ToHashSet();
        for (int y = GameScene.Height - 1; y >= 0; y--) {
            var row = new StringBuilder();
            for (int x = 0; x < GameScene.Width; x++) {
                var tile = MapManager.Instance.GetTile(x, y);
                row.Append(dwarves.Contains(tile.Position) ? 'D' : !tile.Visible ? ' ' : tile.Type switch {
                    Tile.TileType.Ground => '.',
                    Tile.TileType.Wall => '#',
                    Tile.TileType.Bedrock => '%',
                    Tile.TileType.Ladder => 'H',
                    Tile.TileType.Building => 'B',
                    _ => '?'
                });
            }
            Console.WriteLine(row);
        }
        GameScene.Find("Win Text").TryGetComponent(out TMP_Text text);
        if (text.enabled) {
            Console.WriteLine(text.text);
        }
    }
}
