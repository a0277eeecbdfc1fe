using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places one model from the TileSet on each visible tile. Walls take their shape and turn from
/// which of their eight neighbours are solid.
/// </summary>
public class MapGraphics : MonoBehaviour {
    /// <summary>
    /// Wall shapes by the smallest of a neighbour pattern's four quarter turns. The bits run
    /// clockwise from north: N 1, NE 2, E 4, SE 8, S 16, SW 32, W 64, NW 128.
    /// </summary>
    private static readonly Dictionary<int, TileSet.TileTypes> s_shapes = new Dictionary<int, TileSet.TileTypes>() {
        { 0, TileSet.TileTypes.Standalone_Lonely },
        { 1, TileSet.TileTypes.Standalone_Connected },
        { 5, TileSet.TileTypes.Wall_Bend },
        { 7, TileSet.TileTypes.Wall_Outer },
        { 17, TileSet.TileTypes.Standalone_Straight },
        { 21, TileSet.TileTypes.Standalone_T },
        { 23, TileSet.TileTypes.Wall_Half_T_Left },
        { 29, TileSet.TileTypes.Wall_Half_T_Right },
        { 31, TileSet.TileTypes.Wall_Straight },
        { 85, TileSet.TileTypes.Standalone_X },
        { 87, TileSet.TileTypes.Wall_Half_X },
        { 95, TileSet.TileTypes.Wall_Standalone },
        { 119, TileSet.TileTypes.Wall_InnerX2 },
        { 127, TileSet.TileTypes.Wall_Inner },
        { 255, TileSet.TileTypes.Wall_Filled }
    };
    private static readonly int[] s_stepX = { 0, 1, 1, 1, 0, -1, -1, -1 };
    private static readonly int[] s_stepY = { 1, 1, 0, -1, -1, -1, 0, 1 };

    [SerializeField] private TileSet m_tileSet;

    private Tile[,] m_map;
    private GameObject[,] m_models;

    public void Initialize(Tile[,] map) {
        m_map = map;
        m_models = new GameObject[map.GetLength(0), map.GetLength(1)];
        m_tileSet.Setup();
        foreach (var t in map) {
            UpdateTile(t);
        }
    }

    /// <summary>
    /// Replaces the tile's model. A hidden tile has none.
    /// </summary>
    public void UpdateTile(Tile t) {
        int x = t.Position.x, y = t.Position.y;
        if (m_models[x, y]) {
            Destroy(m_models[x, y]);
        }
        if (!t.Visible) return;

        GameObject model;
        int turns = 0;
        switch (t.Type) {
            case Tile.TileType.Ladder:
                model = m_tileSet.Ladder;
                break;
            case Tile.TileType.Wall:
            case Tile.TileType.Bedrock:
                model = WallModel(x, y, out turns);
                break;
            // The building's model stands on the tile it was constructed on, the first of its
            // footprint toward +x and +y. Its other tiles show ground.
            case Tile.TileType.Building when !SameBuilding(x - 1, y, t.Building) && !SameBuilding(x, y - 1, t.Building):
                model = m_tileSet.Buildings[t.Building.BuildingType];
                break;
            default:
                model = Pick(TileSet.TileTypes.Ground);
                break;
        }
        m_models[x, y] = Instantiate(model, MapManager.TileToWorld(t), Quaternion.Euler(0, 90 * turns, 0), transform);
    }

    /// <summary>
    /// Turns is the count of clockwise quarter turns that take the shape's canonical pattern back
    /// to this tile's own.
    /// </summary>
    private GameObject WallModel(int x, int y, out int turns) {
        int pattern = 0;
        for (int i = 0; i < 8; i++) {
            if (Solid(x + s_stepX[i], y + s_stepY[i])) {
                pattern |= 1 << i;
            }
        }
        // A diagonal counts only where both neighbours beside it are solid.
        for (int i = 1; i < 8; i += 2) {
            int sides = (1 << (i - 1)) | (1 << ((i + 1) % 8));
            if ((pattern & sides) != sides) {
                pattern &= ~(1 << i);
            }
        }
        int canonical = pattern;
        for (int p = TurnClockwise(pattern); p != pattern; p = TurnClockwise(p)) {
            if (p < canonical) {
                canonical = p;
            }
        }
        turns = 0;
        for (int p = canonical; p != pattern; p = TurnClockwise(p)) {
            turns++;
        }
        return Pick(s_shapes[canonical]);
    }

    /// <summary>
    /// A clockwise quarter turn moves each neighbour two bits on, N to E and W to N.
    /// </summary>
    private static int TurnClockwise(int pattern) {
        return (pattern << 2 | pattern >> 6) & 255;
    }

    private bool Solid(int x, int y) {
        return x < 0 || y < 0 || x >= m_map.GetLength(0) || y >= m_map.GetLength(1) || !m_map[x, y].Walkable;
    }

    private bool SameBuilding(int x, int y, Building building) {
        return x >= 0 && y >= 0 && m_map[x, y].Building == building;
    }

    private GameObject Pick(TileSet.TileTypes type) {
        var models = m_tileSet.Tiles[type];
        return models[Random.Range(0, models.Count)];
    }
}
