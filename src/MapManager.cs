/*
 * Builds and owns the tile grid, reveals it to the player, places buildings and finds paths across
 * it. Start sets the static Instance, fills m_map with random walls inside a bedrock border, hands
 * the grid to MapGraphics, carves a 3×3 ground area at the spawn point, picks a ladder tile far
 * from it and places a stockpile at the spawn tile. DestroyTile turns a tile into Ground,
 * flood-reveals the open area it joins and raises OnTileChanged for listeners such as
 * ScrapManager. FindPath runs A* over the eight-neighbour grid with the 10/14 costs of GetDistance
 * and returns a Path that callers consume tile by tile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapManager : MonoBehaviour {
    /// <summary>
    /// Search record for one tile in FindPath: gCost is the cost from the start, hCost the
    /// GetDistance estimate to the end, and Parent links back along the cheapest route found so
    /// far. Equality and hashing go by Tile alone, so the closed HashSet and open-list lookups
    /// match any node for the same tile, while CompareTo orders by fCost for open.Sort.
    /// </summary>
    internal class Node : IComparable<Node> {
        public readonly Tile Tile;
        public int fCost {
            get { return gCost + hCost; }
        }

        public int gCost;
        public int hCost;
        public Node Parent;

        public Node(Tile t) {
            Tile = t;
        }

        public override bool Equals(object obj) {
            return obj is Node node &&
                EqualityComparer<Tile>.Default.Equals(Tile, node.Tile);
        }

        public override int GetHashCode() {
            return -1811915951 + Tile.GetHashCode();
        }

        public int CompareTo(Node other) {
            return fCost.CompareTo(other.fCost);
        }
    }

    /// <summary>
    /// Route produced by FindPath, holding the tiles after the start up to the end. The
    /// parameterless constructor gives an invalid path, and Next and enumeration read m_path
    /// directly, so callers check Valid first. Next consumes the route, so each call returns the
    /// following tile.
    /// </summary>
    public class Path : IEnumerable<Tile> {
        private LinkedList<Tile> m_path;

        public Path() {
            m_path = null;
        }

        public Path(LinkedList<Tile> path) {
            m_path = path;
        }

        public bool Valid() {
            return m_path != null && m_path.Count > 0;
        }

        public Tile Next() {
            var first = m_path.First.Value;
            m_path.RemoveFirst();
            return first;
        }

        public IEnumerator<Tile> GetEnumerator() {
            foreach (var t in m_path) {
                yield return t;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Set in Start; other scripts reach the map through it, so it is null until this Start has
    /// run.
    /// </summary>
    public static MapManager Instance;

    public const int TileSize = 2;

    /// <summary>
    /// Raised by DestroyTile with the changed tile and its previous type.
    /// </summary>
    public static Action<TileChange> OnTileChanged;

    [SerializeField] private MapGraphics m_graphics;
    [SerializeField] private Vector3 m_spawnPoint;
    [SerializeField] private int m_width, m_height;

    private Tile[,] m_map;

    /// <summary>
    /// Created in Start just before the first stockpile is placed; ConstructBuilding adds each
    /// building that fits.
    /// </summary>
    private HashSet<Building> m_buildings;

    // Statics

    public static Vector2Int WorldPosToTile(Vector3 worldPos) {
        // The cast truncates toward zero, so with TileSize 2 a world x of 5.9 gives tile 2, and
        // any x strictly between -2 and 2 gives tile 0.
        return new Vector2Int((int)(worldPos.x / TileSize), (int)(worldPos.z / TileSize));
    }

    public static Vector3 TileToWorld(Tile t) {
        // Returns the tile centre on the ground plane: tile (2,3) maps to (5,0,7), and
        // WorldPosToTile maps that point back to (2,3).
        return new Vector3(t.Position.x * TileSize + 1, 0, t.Position.y * TileSize + 1);
    }

    public static Vector3 ScreenPosToWorld(Vector3 screen) {
        // Intersects the screen ray with the y = 0 plane; when the ray is parallel to it or points
        // away, the result falls back to the world origin.
        Plane p = new Plane(Vector3.up, 0);
        var ray = Camera.main.ScreenPointToRay(screen);
        if (p.Raycast(ray, out float distance)) {
            return ray.GetPoint(distance);
        }
        return Vector3.zero;
    }

    // Logic
    // Getters

    public MapGraphics Graphics => m_graphics;

    /// <summary>
    /// Bounds-checked lookup that returns null outside the grid; code that indexes m_map directly
    /// has no such check.
    /// </summary>
    public Tile GetTile(int x, int y) {
        if (x < 0 || y < 0 || x >= m_width || y >= m_height) {
            return null;
        }
        return m_map[x, y];
    }

    public Tile GetTile(Vector2Int index) {
        return GetTile(index.x, index.y);
    }

    /// <summary>
    /// Straight-line distance in tiles, so a diagonal neighbour is about 1.41 away; unlike
    /// GetDistance it is not scaled by 10.
    /// </summary>
    public static float Distance(Tile t1, Tile t2) {
        return Vector2Int.Distance(t1.Position, t2.Position);
    }

    public static float Distance(Tile t1, Vector2Int t2) {
        return Vector2Int.Distance(t1.Position, t2);
    }

    public bool InsideMap(int x, int y) {
        return x >= 0 && x < m_width && y >= 0 && y < m_height;
    }

    public bool InsideMap(Vector2Int index) {
        return InsideMap(index.x, index.y);
    }

    // Setters

    public void DestroyTile(int x, int y) {
        // Ground returns at once, with no redraw and no event. Any other type, Bedrock and Ladder
        // included, becomes Ground; x and y must lie inside the grid.
        if (m_map[x, y].Type == Tile.TileType.Ground) return;
        Tile.TileType currentType = m_map[x, y].Type;
        m_map[x, y].Type = Tile.TileType.Ground;
        m_map[x, y].Visible = true;
        UpdateVisibility(m_map[x, y]);
        m_graphics.UpdateTile(m_map[x, y]);
        // Besides the flood, every non-ground neighbour of the cleared tile is redrawn after its
        // change.
        foreach (var t in GetNeighbours(x, y)) {
            if (t.Type != Tile.TileType.Ground) {
                m_graphics.UpdateTile(t);
            }
        }
        OnTileChanged?.Invoke(new TileChange() {
            NewTile = m_map[x, y],
            OldTile = currentType
        });
    }

    public void DestroyTile(Tile tile) {
        DestroyTile(tile.Position.x, tile.Position.y);
    }

    public bool TileEmpty(int x, int y) {
        // Tiles outside the map count as occupied, so a footprint that runs off the map fails.
        if (!InsideMap(x, y)) return false;
        return m_map[x, y].Type == Tile.TileType.Ground;
    }

    public bool ConstructBuilding<T>(Tile tile) where T : Building, new() {
        // The instance is created before the footprint check, so on failure it is simply dropped
        // and nothing else changes.
        T building = new T();

        int startX = tile.Position.x;
        int startY = tile.Position.y;

        // The footprint starts at the given tile and grows toward +x and +y: a building 2 wide and
        // 2 high on (4,4) needs (4,4), (4,5), (5,4) and (5,5) to be Ground.
        for (int x = 0; x < building.Width; x++) {
            for (int y = 0; y < building.Height; y++) {
                if (!TileEmpty(startX + x, startY + y)) return false;
            }
        }

        building.Construct(tile);
        m_buildings.Add(building);
        return true;
    }

    private void Start() {
        // Order matters: Instance first, the grid before MapGraphics.Initialize, and spawn carving
        // after it because GenerateSpawn redraws tiles through m_graphics. m_buildings must exist
        // before ConstructBuilding adds to it.
        Instance = this;
        CreateMap();
        m_graphics.Initialize(m_map);
        GenerateSpawn();
        GenerateExit();
        m_buildings = new HashSet<Building>();

        // GenerateSpawn has cleared the 3×3 block centred here, so a footprint of up to 2×2 from
        // the centre tile lands on Ground.
        ConstructBuilding<Stockpile>(GetTile(WorldPosToTile(m_spawnPoint)));
    }

    private void CreateMap() {
        m_map = new Tile[m_width, m_height];
        for (int i = 0; i < m_width; i++) {
            for (int j = 0; j < m_height; j++) {
                // The int overload of Range excludes 4, giving 0 to 3, so about one tile in four
                // starts as Ground and the rest as Wall.
                int rand = UnityEngine.Random.Range(0, 4);
                m_map[i, j] = new Tile() {
                    Type = rand < 1 ? Tile.TileType.Ground : Tile.TileType.Wall,
                    Position = new Vector2Int(i, j)
                };
                // The outer ring is overwritten with Bedrock whatever was rolled.
                if (i == 0 || j == 0 || i == m_width - 1 || j == m_height - 1) {
                    m_map[i, j].Type = Tile.TileType.Bedrock;
                }
                m_map[i, j].Visible = false;
            }
        }
    }

    private void GenerateSpawn() {
        Vector2Int center = WorldPosToTile(m_spawnPoint);
        // Clears the 3×3 block centred on the spawn tile, skipping cells outside the grid, and
        // reveals the open area each cleared cell touches.
        for (int i = -1; i <= 1; i++) {
            for (int j = -1; j <= 1; j++) {
                Vector2Int pos = center + new Vector2Int(i, j);
                if (InsideMap(pos)) {
                    GetTile(pos).Type = Tile.TileType.Ground;
                    GetTile(pos).Visible = true;
                    UpdateVisibility(GetTile(pos));
                    m_graphics.UpdateTile(GetTile(pos));
                    foreach (var t in GetNeighbours(GetTile(pos))) {
                        if (t.Type != Tile.TileType.Ground) {
                            m_graphics.UpdateTile(t);
                        }
                    }
                }
            }
        }
    }

    private void GenerateExit() {
        Tile playerTile = GetTile(WorldPosToTile(m_spawnPoint));
        Tile exitTile;
        int x, y;
        // Rolls random tiles until one lies more than 50 GetDistance units from the spawn tile:
        // six straight steps give 60 and qualify, five give 50 and do not.
        do {
            x = UnityEngine.Random.Range(0, m_width);
            y = UnityEngine.Random.Range(0, m_height);
            exitTile = GetTile(x, y);
        } while (GetDistance(playerTile, exitTile) <= 50);
        Debug.LogFormat("Exit spawned at {0}", exitTile);
        // Only Type changes here; the tile keeps its Visible flag, and no redraw or event follows.
        exitTile.Type = Tile.TileType.Ladder;
    }

    private void UpdateVisibility(Tile t) {
        // Recursive flood over the eight neighbours: each hidden neighbour is revealed and
        // redrawn, and the flood continues only through Ground, so walls bordering an open area
        // show up but stop it. Marking a tile visible before recursing means no tile is handled
        // twice.
        foreach (var other in GetNeighbours(t)) {
            if (!other.Visible) {
                other.Visible = true;
                m_graphics.UpdateTile(other);
                if (other.Type == Tile.TileType.Ground) {
                    UpdateVisibility(other);
                }
            }
        }
    }

    // Pathfinding

    private List<Tile> GetNeighbours(Tile t) {
        return GetNeighbours(t.Position.x, t.Position.y);
    }

    /// <summary>
    /// Returns the up to eight surrounding tiles, diagonals included: three at a grid corner, five
    /// along an edge.
    /// </summary>
    private List<Tile> GetNeighbours(int x, int y) {
        List<Tile> neighbours = new List<Tile>();

        for (int i = x - 1; i <= x + 1; i++) {
            for (int j = y - 1; j <= y + 1; j++) {
                if (i == x && j == y) continue;
                if (i >= 0 && i < m_map.GetLength(0) && j >= 0 && j < m_map.GetLength(1)) {
                    neighbours.Add(m_map[i, j]);
                }
            }
        }

        return neighbours;
    }

    public Path FindPath(Vector2Int start, Vector2Int end) {
        // These overloads index m_map directly, so the coordinates must lie inside the grid.
        return FindPath(m_map[start.x, start.y], m_map[end.x, end.y]);
    }

    public Path FindPath(Vector2Int start, Tile end) {
        return FindPath(m_map[start.x, start.y], end);
    }

    public Path FindPath(Tile start, Tile end) {
        if (start.Equals(end)) {
            return new Path();
        }
        var startNode = new Node(start) { gCost = 0, hCost = GetDistance(start, end) };
        var endNode = new Node(end);

        var open = new List<Node>();
        var closed = new HashSet<Node>();

        open.Add(startNode);

        while (open.Count > 0) {
            // open is re-sorted by fCost after every change, so index 0 is the cheapest node to
            // expand.
            var current = open[0];
            open.Remove(current);
            closed.Add(current);

            // When the end is not walkable, the route stops at the neighbour it was reached from,
            // which leaves a unit beside a wall. If that neighbour is the start itself,
            // RetracePath yields an empty, invalid Path.
            if (current.Equals(endNode)) {
                if (!end.Walkable) {
                    current = current.Parent;
                }
                return RetracePath(startNode, current);
            }

            foreach (var t in GetNeighbours(current.Tile)) {
                // A tile already queued keeps its node, so a cheaper route updates that node's cost
                // and parent. A new node starts its costs at MaxValue.
                var neighbour = open.Find(n => n.Tile.Equals(t)) ?? new Node(t) { gCost = int.MaxValue, hCost = int.MaxValue };
                // The end tile is admitted even when unwalkable, so blocked targets such as walls
                // can be reached; every other neighbour must be walkable and not yet closed. The
                // comparison is by reference, which works because each grid cell holds a single
                // Tile object.
                if (t == end || (t.Walkable && !closed.Contains(neighbour))) {
                    int cost = current.gCost + GetDistance(current.Tile, neighbour.Tile);
                    // A node not yet in open takes any cost; one already queued is updated only
                    // when this route is cheaper, for example one reached earlier at g 28 and now
                    // at g 24.
                    if (cost < neighbour.gCost || !open.Contains(neighbour)) {
                        neighbour.gCost = cost;
                        neighbour.hCost = GetDistance(neighbour.Tile, endNode.Tile);
                        neighbour.Parent = current;
                        if (!open.Contains(neighbour))
                            open.Add(neighbour);
                        open.Sort();
                    }
                }
            }
        }

        // open ran empty without reaching the end, so no route exists.
        return new Path();
    }

    /// <summary>
    /// Follows Parent links back from the end node to the start node, compared by reference; the
    /// start tile is left out and the end tile kept, so start (0,0) via (1,1) to (2,1) gives
    /// [(1,1),(2,1)].
    /// </summary>
    private static Path RetracePath(Node startNode, Node endNode) {
        var path = new LinkedList<Tile>();
        var current = endNode;

        while (current != startNode) {
            path.AddFirst(current.Tile);
            current = current.Parent;
        }

        return new Path(path);
    }

    /// <summary>
    /// Octile distance scaled by 10: each diagonal step costs 14 and each straight step 10. For dx
    /// 3 and dy 1: 14·1 + 10·(3−1) = 34.
    /// </summary>
    public static int GetDistance(Tile t1, Tile t2) {
        int dstX = Math.Abs(t1.Position.x - t2.Position.x);
        int dstY = Math.Abs(t1.Position.y - t2.Position.y);

        int lower = Math.Min(dstX, dstY);
        int higher = Math.Max(dstX, dstY);

        return 14 * lower + 10 * (higher - lower);
    }
}
