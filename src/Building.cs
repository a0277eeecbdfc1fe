using System.Collections.Generic;

/// <summary>
/// A structure on a Width by Height block of tiles, counted from the tile it is constructed on
/// toward +x and +y.
/// </summary>
public abstract class Building {
    public enum Type {
        Stockpile
    }

    private readonly List<Tile> m_tiles = new List<Tile>();

    public abstract Type BuildingType { get; }
    public abstract int Width { get; }
    public abstract int Height { get; }

    /// <summary>
    /// Assumes the footprint was checked, as MapManager.ConstructBuilding does.
    /// </summary>
    public void Construct(Tile tile) {
        for (int x = 0; x < Width; x++) {
            for (int y = 0; y < Height; y++) {
                var t = MapManager.Instance.GetTile(tile.Position.x + x, tile.Position.y + y);
                t.Type = Tile.TileType.Building;
                t.Building = this;
                m_tiles.Add(t);
            }
        }
        // Redrawn once every tile is marked, so the graphics can tell the first tile from the rest.
        Redraw();
    }

    public void Demolish() {
        foreach (var t in m_tiles) {
            t.Type = Tile.TileType.Ground;
            t.Building = null;
        }
        Redraw();
        m_tiles.Clear();
    }

    private void Redraw() {
        foreach (var t in m_tiles) {
            MapManager.Instance.Graphics.UpdateTile(t);
        }
    }
}
