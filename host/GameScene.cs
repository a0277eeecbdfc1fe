// Plays the part of Unity's scene loader: builds in code the scene Unity would load, with blank
// placeholder models, and sets serialized fields by name.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;

/// <summary>
/// Width and Height are both the map size handed to MapManager and the grid that Program's Show
/// prints, so the two stay in step.
/// </summary>
public static class GameScene {
    public const int Width = 24, Height = 16;

    /// <summary>
    /// Builds a new scene and runs Awake. Its first frame runs Start.
    /// </summary>
    public static void Build() {
        PlayerLoop.Reset();
        // A new player starts with fresh statics.
        MapManager.OnTileChanged = null;
        WinCondition.OnWin = null;

        // Prefabs wait under an inactive object, outside the running scene.
        var prefabs = new GameObject("Prefabs");
        // PlayerLoop only awakens and updates behaviours on objects active in the hierarchy, so
        // the Scrap on Scrap Rock stays idle here. Instantiate copies activeSelf, which is true on
        // each placeholder, so its copies do run.
        prefabs.SetActive(false);
        GameObject Placeholder(string name) {
            var prefab = new GameObject(name);
            prefab.transform.parent = prefabs.transform;
            return prefab;
        }

        var tileSet = new TileSet { name = "TileSet", Ladder = Placeholder("Ladder"), Magma = Placeholder("Magma") };
        // Each non-public List<GameObject> field of TileSet gets a one-item list named after the
        // field, so none of those lists is empty.
        foreach (var field in typeof(TileSet).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)) {
            if (field.FieldType == typeof(List<GameObject>)) {
                field.SetValue(tileSet, new List<GameObject> { Placeholder(field.Name) });
            }
        }
        // m_stockpile holds a single GameObject, not a list, so the loop above does not reach it.
        Set(tileSet, "m_stockpile", Placeholder("m_stockpile"));

        var map = new GameObject("Map");
        var graphics = map.AddComponent<MapGraphics>();
        Set(graphics, "m_tileSet", tileSet);
        var mapManager = map.AddComponent<MapManager>();
        Set(mapManager, "m_graphics", graphics);
        Set(mapManager, "m_spawnPoint", new Vector3(11, 0, 11));
        Set(mapManager, "m_width", Width);
        Set(mapManager, "m_height", Height);

        // Camera.main looks up the MainCamera tag. The stub casts its rays straight down from this
        // height, 50, onto the point under the mouse.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 50, 0);

        var marker = new GameObject("Marker");
        var markerScript = marker.AddComponent<Marker>();
        Set(markerScript, "m_ttl", 1f);
        // It is deactivated before Load, so Load does not awaken the Marker.
        marker.SetActive(false);
        Set(new GameObject("Player Input").AddComponent<PlayerInput>(), "m_marker", markerScript);

        // On the spawn's bottom row, tiles (4, 4) to (6, 4).
        for (int i = 0; i < 3; i++) {
            // A raycast reaches this SphereCollider only if its mask has bit 7 set, which is the
            // value 128.
            var dwarf = new GameObject("Dwarf " + (i + 1)) { tag = "Player", layer = 7 };
            dwarf.transform.position = MapManager.TileToWorld(new Tile { Position = new Vector2Int(4 + i, 4) });
            dwarf.AddComponent<SphereCollider>();
            var selectModel = new GameObject("Select Model");
            selectModel.transform.parent = dwarf.transform;
            selectModel.SetActive(false);
            Set(dwarf.AddComponent<Unit>(), "m_selectModel", selectModel);
        }

        var text = new GameObject("Win Text").AddComponent<TMP_Text>();
        text.text = "All dwarves have escaped";
        Set(new GameObject("Win Condition").AddComponent<WinCondition>(), "m_text", text);

        var scrapRock = Placeholder("Scrap Rock");
        Set(scrapRock.AddComponent<Scrap>(), "m_updatesPerSecond", 20f);
        var scrap = new GameObject("Scrap Manager");
        var scrapManager = scrap.AddComponent<ScrapManager>();
        Set(scrapManager, "m_audioSource", scrap.AddComponent<AudioSource>());
        Set(scrapManager, "m_scrapRock", scrapRock);
        Set(scrapManager, "m_audios", new List<AudioClip> { new AudioClip { name = "Rock Break" } });

        // Load comes last, so every field set above is in place when Awake runs.
        PlayerLoop.Load();
    }

    public static GameObject Find(string name) {
        // Searches every live object, inactive prefabs included, and returns the first one made
        // with that name. If no object has the name, it throws InvalidOperationException.
        return PlayerLoop.Objects.First(o => o.name == name);
    }

    private static void Set(object target, string field, object value) {
        // GetField gives null for a name the type does not declare, such as a private field of a
        // base class, and the call then throws NullReferenceException. A value of the wrong type
        // throws ArgumentException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
