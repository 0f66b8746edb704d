/*
 * The start-menu object, with the GameMenuBehaviour button actions. Start builds a wall map for
 * the scene's LightingMap2D. It samples the "Walls" tilemap of the TilemapGroup at the centre of
 * each lighting cell and marks cells whose tile has a collider. Update moves this object to the
 * mouse's world position.
 */
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;

namespace CreativeSpore.GhostMansion
{
    public class StartMenu : GameMenuBehaviour
    {
        private LightingMap2D m_lightingMap;

        // Use this for initialization
        void Start()
        {
            m_lightingMap = FindObjectOfType<LightingMap2D>();
            TilemapGroup tilemapGroup = FindObjectOfType<TilemapGroup>();
            if(tilemapGroup)
            {
                Tilemap wallTilemap = tilemapGroup.Tilemaps.Find(x => x.name == "Walls");
                // Filled row by row, so cell (x, z) sits at index z × GridWidth + x, matching how
                // i advances in the loops.
                bool[] wallMap = new bool[m_lightingMap.GridWidth * m_lightingMap.GridHeight];
                for (int z = 0, i = 0; z < m_lightingMap.GridHeight; ++z)
                {
                    for (int x = 0; x < m_lightingMap.GridWidth; ++x, ++i)
                    {
                        // Centre of the lighting cell in the map's local space, for example (2.5,
                        // 1.5) for x=2, z=1 with cell size 1; it is then moved to world space and
                        // into the wall tilemap's local space.
                        Vector2 cellPos = Vector2.Scale(new Vector2(x + 0.5f, z + 0.5f), new Vector2(m_lightingMap.CellSize.x, m_lightingMap.CellSize.y));
                        cellPos = m_lightingMap.transform.TransformPoint(cellPos);

                        Tile tile = wallTilemap.GetTile(wallTilemap.transform.InverseTransformPoint(cellPos));
                        // Empty cells and tiles without a collider both count as open.
                        wallMap[i] = tile != null && tile.collData.type != eTileCollider.None;
                    }
                }

                m_lightingMap.SetWallMap(wallMap);
            }
        }

        // Update is called once per frame
        void Update()
        {
            Vector3 mousePos = Input.mousePosition;
            // z is the distance from the camera; 0 keeps x and y right for an orthographic camera
            // and puts the point at the camera's depth.
            mousePos.z = 0;
            transform.position = Camera.main.ScreenToWorldPoint(mousePos);
        }

    }
}
