// Stand-in for CreativeSpore's SuperTilemapEditor: Tilemap (cells of tile data, the tiles' prefab objects and colliders),
// BrushUtil and TilemapUtils. Not the product's code; written from the game's callers, only what they use.
// Cell (x, y) spans local [x, x+1) * CellSize.x by [y, y+1) * CellSize.y. There is no mesh (no renderer here):
// "updating the mesh" rebuilds the tile colliders, one BoxCollider child per tile whose collider type is not None.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    public class Tilemap : MonoBehaviour
    {
        public static bool DisableTilePrefabCreation;

        public Tileset Tileset;
        public Vector2 CellSize = new Vector2(1f, 1f);

        public event Action<Tilemap> OnMeshUpdated;

        // Not plain serialized fields (a dictionary): OnComponentCopied copies them on Instantiate.
        Dictionary<(int, int), uint> m_cells = new Dictionary<(int, int), uint>();
        Dictionary<(int, int), GameObject> m_tileObjs = new Dictionary<(int, int), GameObject>();
        Dictionary<(int, int), GameObject> m_colliders = new Dictionary<(int, int), GameObject>();
        int m_minX, m_maxX, m_minY, m_maxY;   // bounds of the origin cell and the cells holding tiles
        bool m_boundsDirty, m_collidersDirty, m_meshUpdatePending;

        public int MinGridX { get { UpdateBounds(); return m_minX; } }
        public int MaxGridX { get { UpdateBounds(); return m_maxX; } }
        public int MinGridY { get { UpdateBounds(); return m_minY; } }
        public int MaxGridY { get { UpdateBounds(); return m_maxY; } }
        public int GridWidth { get { return MaxGridX - MinGridX + 1; } }
        public int GridHeight { get { return MaxGridY - MinGridY + 1; } }

        public uint GetTileData(int gridX, int gridY)
        {
            return m_cells.TryGetValue((gridX, gridY), out uint data) ? data : uint.MaxValue;
        }

        public Tile GetTile(int gridX, int gridY)
        {
            uint data = GetTileData(gridX, gridY);
            return data != uint.MaxValue && Tileset ? Tileset.GetTile(Tileset.GetTileIdFromTileData(data)) : null;
        }

        public Tile GetTile(Vector2 localPosition)
        {
            return GetTile(BrushUtil.GetGridX(localPosition, CellSize), BrushUtil.GetGridY(localPosition, CellSize));
        }

        // uint.MaxValue erases the cell. A cell whose data changes loses its tile object.
        public void SetTileData(int gridX, int gridY, uint tileData)
        {
            var cell = (gridX, gridY);
            if (GetTileData(gridX, gridY) == tileData) return;
            RemoveTileObject(cell);
            m_collidersDirty = true;
            if (tileData == uint.MaxValue)
            {
                m_cells.Remove(cell);
                if (gridX == m_minX || gridX == m_maxX || gridY == m_minY || gridY == m_maxY) m_boundsDirty = true;
                return;
            }
            if (!m_boundsDirty)
            {
                m_minX = Math.Min(m_minX, gridX); m_maxX = Math.Max(m_maxX, gridX);
                m_minY = Math.Min(m_minY, gridY); m_maxY = Math.Max(m_maxY, gridY);
            }
            m_cells[cell] = tileData;
            if (!DisableTilePrefabCreation) CreateTileObject(cell, tileData);
        }

        // A tile id of -1 takes the tile the brush paints; brush 0 is "no brush".
        public void SetTileData(int gridX, int gridY, int tileId, int brushId = 0)
        {
            if (tileId < 0)
            {
                var brush = Tileset ? Tileset.GetBrush(brushId) : null;
                tileId = brush != null ? brush.tileId : -1;
            }
            SetTileData(gridX, gridY, tileId < 0 ? uint.MaxValue
                : ((uint)tileId & Tileset.k_TileDataMask_TileId) | (((uint)brushId << Tileset.k_TileDataOffset_BrushId) & Tileset.k_TileDataMask_BrushId));
        }

        public void Erase(Vector2 localPosition)
        {
            SetTileData(BrushUtil.GetGridX(localPosition, CellSize), BrushUtil.GetGridY(localPosition, CellSize), uint.MaxValue);
        }

        public void ClearMap()
        {
            // Everything placed under the map goes with it (tile objects, and what a script parented here), but the colliders.
            foreach (Transform child in transform) if (!m_colliders.ContainsValue(child.gameObject)) Destroy(child.gameObject);
            m_tileObjs.Clear();
            m_cells.Clear();
            m_minX = m_maxX = m_minY = m_maxY = 0;
            m_boundsDirty = false;
            m_collidersDirty = true;
        }

        // Deferred to this frame's LateUpdate: several calls in a frame give one rebuild and one OnMeshUpdated.
        public void UpdateMesh()
        {
            m_meshUpdatePending = true;
        }

        public void UpdateMeshImmediate()
        {
            m_meshUpdatePending = false;
            RebuildColliders();
            OnMeshUpdated?.Invoke(this);
        }

        // invalidateBrushes has nothing to do: a brush here always paints the same tile.
        public void Refresh(bool refreshMesh = true, bool refreshMeshCollider = true, bool refreshTileObjects = false, bool invalidateBrushes = false)
        {
            if (refreshTileObjects)
            {
                foreach (var pair in m_cells)
                    if (!(m_tileObjs.TryGetValue(pair.Key, out var obj) && obj)) CreateTileObject(pair.Key, pair.Value);
            }
            if (refreshMesh) UpdateMeshImmediate();
            else if (refreshMeshCollider) RebuildColliders();
        }

        void LateUpdate()
        {
            if (m_meshUpdatePending) UpdateMeshImmediate();
            else if (m_collidersDirty) RebuildColliders();   // keeps colliders right when nobody asks for a mesh update
        }

        internal Vector3 GetCellCenter(int gridX, int gridY)
        {
            return new Vector3((gridX + .5f) * CellSize.x, (gridY + .5f) * CellSize.y, 0f);
        }

        void UpdateBounds()
        {
            if (!m_boundsDirty) return;
            m_boundsDirty = false;
            m_minX = m_maxX = m_minY = m_maxY = 0;
            foreach (var (x, y) in m_cells.Keys)
            {
                m_minX = Math.Min(m_minX, x); m_maxX = Math.Max(m_maxX, x);
                m_minY = Math.Min(m_minY, y); m_maxY = Math.Max(m_maxY, y);
            }
        }

        void CreateTileObject((int x, int y) cell, uint tileData)
        {
            var tile = Tileset ? Tileset.GetTile(Tileset.GetTileIdFromTileData(tileData)) : null;
            if (tile == null || !tile.prefab) return;
            RemoveTileObject(cell);
            var obj = Instantiate(tile.prefab, transform);
            obj.transform.localPosition = GetCellCenter(cell.x, cell.y);
            m_tileObjs[cell] = obj;
        }

        void RemoveTileObject((int, int) cell)
        {
            if (!m_tileObjs.TryGetValue(cell, out var obj)) return;
            if (obj) Destroy(obj);
            m_tileObjs.Remove(cell);
        }

        bool HasCollider((int x, int y) cell)
        {
            var tile = GetTile(cell.x, cell.y);
            return tile != null && tile.collData.type != eTileCollider.None;
        }

        // Adds and removes only the colliders whose cells changed.
        void RebuildColliders()
        {
            m_collidersDirty = false;
            var stale = new List<(int, int)>();
            foreach (var pair in m_colliders)
                if (!pair.Value || !HasCollider(pair.Key)) stale.Add(pair.Key);
            foreach (var cell in stale)
            {
                if (m_colliders[cell]) Destroy(m_colliders[cell]);
                m_colliders.Remove(cell);
            }
            foreach (var cell in m_cells.Keys)
            {
                if (m_colliders.ContainsKey(cell) || !HasCollider(cell)) continue;
                var go = new GameObject("TileCollider");
                go.layer = gameObject.layer;
                go.transform.SetParent(transform, false);
                go.transform.localPosition = GetCellCenter(cell.Item1, cell.Item2);
                go.AddComponent<BoxCollider>().size = new Vector3(CellSize.x, CellSize.y, 1f);
                m_colliders[cell] = go;
            }
        }

        protected internal override void OnComponentCopied(Component original, Func<object, object> remap)
        {
            var src = (Tilemap)original;
            m_cells = new Dictionary<(int, int), uint>(src.m_cells);
            m_minX = src.m_minX; m_maxX = src.m_maxX; m_minY = src.m_minY; m_maxY = src.m_maxY;
            m_boundsDirty = src.m_boundsDirty;
            m_collidersDirty = src.m_collidersDirty;
            foreach (var pair in src.m_tileObjs)
                if (remap(pair.Value) is GameObject copy && !ReferenceEquals(copy, pair.Value)) m_tileObjs[pair.Key] = copy;
            foreach (var pair in src.m_colliders)
                if (remap(pair.Value) is GameObject copy && !ReferenceEquals(copy, pair.Value)) m_colliders[pair.Key] = copy;
        }
    }

    public static class BrushUtil
    {
        // The small bias keeps a point on a cell's lower edge (up to float error) in that cell.
        public static int GetGridX(Vector2 localPosition, Vector2 cellSize)
        {
            return (int)Math.Floor(localPosition.x / cellSize.x + 1e-4f);
        }

        public static int GetGridY(Vector2 localPosition, Vector2 cellSize)
        {
            return (int)Math.Floor(localPosition.y / cellSize.y + 1e-4f);
        }
    }

    public static class TilemapUtils
    {
        // The centre of cell (gridX, gridY) in world space.
        public static Vector3 GetGridWorldPos(Tilemap tilemap, int gridX, int gridY)
        {
            return tilemap.transform.TransformPoint(tilemap.GetCellCenter(gridX, gridY));
        }
    }
}
