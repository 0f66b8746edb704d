/*
 * A destructible wall tile that only bombs can damage. Start hooks a filter into the
 * HealthBehaviour that zeroes any health change whose source is not a BombBehaviour, and OnDisable
 * unhooks it. Once health is at or below zero, Update erases the tile under this object from its
 * parent Tilemap. It also erases the same spot on the tilemap listed just before it in the
 * TilemapGroup, rebuilding each mesh.
 */
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;

namespace CreativeSpore.GhostMansion
{
    [RequireComponent(typeof(BoxCollider))]
    [RequireComponent(typeof(HealthBehaviour))]
    public class BrokenWall : MonoBehaviour
    {
        private HealthBehaviour m_healthBhv;

        // Use this for initialization
        void Start()
        {
            m_healthBhv = GetComponent<HealthBehaviour>();
            m_healthBhv.OnHealthModifiedFilter += OnHealthModifiedFilter;
        }

        void OnDisable()
        {
            if (m_healthBhv)
            {
                m_healthBhv.OnHealthModifiedFilter -= OnHealthModifiedFilter;
            }
        }

        /// <summary>
        /// Runs in the editor when the component is added or reset; sizes the collider's x and y to
        /// one tile cell and keeps its depth.
        /// </summary>
        void Reset()
        {
            //adjust boxcollider to tilemap
            Tilemap tilemap = GetComponentInParent<Tilemap>();
            if (tilemap)
            {
                BoxCollider bcollider = GetComponent<BoxCollider>();
                bcollider.size = new Vector3(tilemap.CellSize.x, tilemap.CellSize.y, bcollider.size.z);
            }
        }

        void OnHealthModifiedFilter(object source, ref float value)
        {
            // Null sources also fail this test, so they are zeroed as well.
            if (!(source is BombBehaviour))
            {
                value = 0f;
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (m_healthBhv.Health <= 0)
            {
                Tilemap tilemap = GetComponentInParent<Tilemap>();
                if (tilemap)
                {
                    // destroy a section of colliders
                    TilemapGroup tGroup = tilemap.GetComponentInParent<TilemapGroup>();
                    if (tGroup)
                    {
                        int idxTilemap = tGroup.Tilemaps.IndexOf(tilemap);
                        // Index 0 has no tilemap before it, and -1 (not in the group) is skipped
                        // too.
                        if(idxTilemap > 0)
                        {
                            // Steps to the previous tilemap, for example from index 2 to 1, and
                            // erases the cell at this same world position there.
                            --idxTilemap;                            
                            tGroup.Tilemaps[idxTilemap].Erase(transform.position);
                            tGroup.Tilemaps[idxTilemap].UpdateMesh();
                        }
                    }

                    // destroy the tile in the tilemap
                    tilemap.Erase(transform.position);
                    // The mesh is rebuilt after Erase so the removed tile disappears from view.
                    tilemap.UpdateMesh();
                }
                    
            }
        }
    }
}
