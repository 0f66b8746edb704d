// Stand-in for CreativeSpore's SuperTilemapEditor: TilemapGroup, a parent of tilemaps.
// Not the product's code; written from the game's callers, only what they use.
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    public class TilemapGroup : MonoBehaviour
    {
        List<Tilemap> m_tilemaps;
        int m_childCount = -1;

        // The tilemaps of the direct children, in child order. Cached; rebuilt when the children change.
        public List<Tilemap> Tilemaps
        {
            get
            {
                if (!IsCacheValid())
                {
                    m_tilemaps = new List<Tilemap>();
                    m_childCount = transform.childCount;
                    for (int i = 0; i < m_childCount; ++i)
                    {
                        var tilemap = transform.GetChild(i).GetComponent<Tilemap>();
                        if (tilemap) m_tilemaps.Add(tilemap);
                    }
                }
                return m_tilemaps;
            }
        }

        bool IsCacheValid()
        {
            if (m_tilemaps == null || m_childCount != transform.childCount) return false;
            foreach (var tilemap in m_tilemaps)
                if (!tilemap || tilemap.transform.parent != transform) return false;
            return true;
        }
    }
}
