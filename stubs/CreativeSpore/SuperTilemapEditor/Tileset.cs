// Stand-in for CreativeSpore's SuperTilemapEditor: Tileset, Tile, TilesetBrush and the tile data layout.
// Not the product's code; written from the game's callers, only what they (and the Tilemap stand-in) use.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    public enum eTileCollider
    {
        None,
        Full,
    }

    [Serializable]
    public struct TileColliderData
    {
        public eTileCollider type;
    }

    [Serializable]
    public class Tile
    {
        public TileColliderData collData;
        public GameObject prefab;   // kept by the tilemap as one object per cell holding this tile (may be null)
    }

    // A brush paints one tile (no auto-tiling here). Brush ids start at 1: 0 in tile data means "no brush".
    [Serializable]
    public class TilesetBrush
    {
        public int tileId;
    }

    // An asset shared by reference between tilemaps (an Object, so Instantiate keeps the reference).
    // Tile data (uint): bits 0..15 tile id, bits 16..27 brush id, bit 30 flip x, bit 31 flip y; uint.MaxValue = empty.
    public class Tileset : UnityEngine.Object
    {
        public const uint k_TileDataMask_TileId = 0x0000FFFF;
        public const uint k_TileDataMask_BrushId = 0x0FFF0000;
        public const int k_TileDataOffset_BrushId = 16;

        public List<Tile> Tiles = new List<Tile>();                 // index = tile id, null allowed
        public List<TilesetBrush> Brushes = new List<TilesetBrush>(); // index = brush id, null allowed

        public Tile GetTile(int tileId)
        {
            return tileId >= 0 && tileId < Tiles.Count ? Tiles[tileId] : null;
        }

        public TilesetBrush GetBrush(int brushId)
        {
            return brushId > 0 && brushId < Brushes.Count ? Brushes[brushId] : null;
        }

        // -1 for an empty cell (the all-ones id is not a real tile).
        public static int GetTileIdFromTileData(uint tileData)
        {
            uint id = tileData & k_TileDataMask_TileId;
            return id == k_TileDataMask_TileId ? -1 : (int)id;
        }

        // 0 (no brush) for an empty cell.
        public static int GetBrushIdFromTileData(uint tileData)
        {
            return tileData == uint.MaxValue ? 0 : (int)((tileData & k_TileDataMask_BrushId) >> k_TileDataOffset_BrushId);
        }
    }
}
