using System.Collections.Generic;
using UnityEngine;
using CreativeSpore.SuperTilemapEditor;

namespace CreativeSpore.GhostMansion
{
    public static class Minimap
    {
        public static readonly Color32 WallColor = new Color32(200, 200, 200, 255);
        public static readonly Color32 FloorColor = new Color32(64, 64, 64, 255);
        public static readonly Color32 EmptyColor = new Color32(0, 0, 0, 0);

        /// <summary>
        /// Fills the row-major colors (width x height) with the cells starting at (gridX, gridY):
        /// a tile with a collider in any tilemap is a wall, any other tile is floor, no tile is empty.
        /// </summary>
        public static void UpdateMinimap(Color32[] colors, int width, int height, int gridX, int gridY, List<Tilemap> tilemaps)
        {
            for (int j = 0; j < height; ++j)
            {
                for (int i = 0; i < width; ++i)
                {
                    Color32 color = EmptyColor;
                    for (int k = 0; k < tilemaps.Count; ++k)
                    {
                        Tile tile = tilemaps[k].GetTile(gridX + i, gridY + j);
                        if (tile != null)
                        {
                            if (tile.collData.type != eTileCollider.None)
                            {
                                color = WallColor;
                                break;
                            }
                            color = FloorColor;
                        }
                    }
                    colors[j * width + i] = color;
                }
            }
        }
    }
}
