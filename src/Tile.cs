/*
 * Plain data for one map cell: its type, visibility, grid position and any building on it.
 * Equality and hashing use Position alone, so two Tile objects at the same coordinates are equal
 * whatever their Type.
 */
using System;
using UnityEngine;

public class Tile {
    // Bitmask
    // Bit 0: Walkable
    // Bit 1: Padding
    // Bit 2: Breakable
    // Bit 3: structure

    // Empty             = 0000 - 0
    // --- Walkable
    // Ground            = 0011 - 3
    // --- Breakable
    // Wall              = 0100 - 4
    // --- Structure
    // Building          = 0111 - 7
    // --- Exit
    // Bedrock           = 1000 - 8
    // Ladder            = 1011 - 11
    public enum TileType : byte {
        None = 0,
        Ground = 1 << 0 | 1 << 1,
        Wall = 1 << 2,
        Building = 1 << 0 | 1 << 1 | 1 << 2,
        Bedrock = 1 << 3,
        Ladder = 1 << 0 | 1 << 1 | 1 << 3
    }

    public bool Visible;
    public TileType Type;
    public Vector2Int Position;
    public Building Building;

    public bool Walkable {
        // Bit 0 is set for Ground, Building and Ladder, so only those are walkable; Wall, Bedrock
        // and None are not.
        get { return ((byte)Type & 1) == 1; }
    }

    public override string ToString() {
        return Type.ToString() + Position.ToString();
    }

    public override bool Equals(object obj) {
        return obj is Tile tile &&
            Position.Equals(tile.Position);
    }

    public override int GetHashCode() {
        return -425505606 + Position.GetHashCode();
    }
}
