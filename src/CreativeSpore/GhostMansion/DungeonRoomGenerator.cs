/*
 * Builds a random dungeon on the attached tilemap group. It tiles room templates into an HRooms by
 * VRooms grid in which neighbouring rooms share one border row or column, then flood-fills the
 * open cells into numbered regions. GenerateDungeon retries layouts until UpdateRegions reports
 * one connected group with enough large regions. It then stamps the start room over the room
 * holding a random cell of the largest region and the shop room over another room of that region,
 * and seals the border and adds doors, locked doors, keys and books. Cells are addressed by the
 * index y * GridWidth + x throughout, and Initialize must run before any step that touches the
 * Walls, Walls Overlay or Placeables tilemaps.
 */
using CreativeSpore.SuperTilemapEditor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CreativeSpore.GhostMansion
{
    [RequireComponent(typeof(TilemapGroup))]
    public class DungeonRoomGenerator : MonoBehaviour
    {
        /// <summary>
        /// One connected set of open cells. regionId starts at 1 and equals the region's position
        /// in m_Regions plus one. regionTiles holds y * GridWidth + x cell indices, and
        /// connectedRegions holds, without duplicates, the ids of regions met across a horizontal
        /// room seam.
        /// </summary>
        private class Region
        {
            public int regionId;
            public List<int> regionTiles = new List<int>();
            public List<int> connectedRegions = new List<int>();
        }
        private struct Point
        {
            public Point(int x, int y)
            {
                X = x;
                Y = y;
            }
            public int X;
            public int Y;
        }

        /// <summary>
        /// CopyRoom writes each template tilemap into the same-index tilemap of this group, so
        /// every template's tilemaps must line up by index with the group's.
        /// </summary>
        public List<TilemapGroup> RoomPrefabs;
        public TilemapGroup StartRoom;
        public TilemapGroup ShopRoom;
        public GameObject ShopPrefab;
        public int HRooms = 5;
        public int VRooms = 5;
        /// <summary>
        /// Region id modulo the number of entries picks the debug colour, so with these ten colours
        /// region 12 uses the entry at index 2.
        /// </summary>
        public List<Color> RegionColors = new List<Color>() { new Color(0,0,0,1), new Color(0,0,1,1), new Color(0,1,0,1), new Color(0,1,1,1), new Color(1, 0, 0, 1), new Color(1,0,1,1), new Color(1,1,0,1), new Color(1,1,1,1), new Color(1, 0.5f, 0, 1), new Color(0.5f, 0, 1,1) };
        public float RegionAlpha = 0.2f;
        public bool DisplayRegions = false;

        public bool GenerateDungeonOnStart = false;

        /// <summary>
        /// Regions from the latest UpdateRegions, in id order so that id n sits at index n - 1;
        /// CreateRegionGroup and the connection pass rely on that.
        /// </summary>
        [SerializeField]
        List<Region> m_Regions = new List<Region>();
        /// <summary>
        /// Connected components of regions linked through connectedRegions; a layout is accepted
        /// only when this holds exactly one group.
        /// </summary>
        List<List<Region>> m_groups = new List<List<Region>>();
        /// <summary>
        /// Seam cell indices where two different regions meet at a door column, one entry per such
        /// cell.
        /// </summary>
        List<int> m_mapRegionConnections = new List<int>();
        /// <summary>
        /// One seam cell index per pair of regions that meet, drawn at random from that pair's
        /// candidate cells; AddLockedDoors turns each into a locked door.
        /// </summary>
        List<int> m_placesWithLockedDoor = new List<int>();

        /// <summary>
        /// 0 means no region yet, and FloodFillRegion starts only from cells still at 0.
        /// </summary>
        int[,] m_mapRegionId; // id on each cell of the map
        /// <summary>
        /// Rooms are laid at steps of m_roomWidth - 1 and m_roomHeight - 1, so adjacent rooms
        /// overlap on one shared column or row.
        /// </summary>
        int m_roomWidth = 15;
        int m_roomHeight = 9;
        /// <summary>
        /// Index of the player's spawn cell, or -1 while the current attempt has placed no start;
        /// GetRandomRoom reads it.
        /// </summary>
        int m_startGridIdx = -1;
        GameObject m_goPortalSpawner;
        TilemapGroup m_tilemapGroup;
        Tilemap m_tilemapWallsOverlay;
        Tilemap m_tilemapWalls;
        Tilemap m_tilemapPlaceables;
        /// <summary>
        /// Shuffled bag of templates: GetRandomRoom pops from it and refills it only when empty, so
        /// each template is used once before any repeats.
        /// </summary>
        Stack<TilemapGroup> m_randomRoomList = new Stack<TilemapGroup>();
        /// <summary>
        /// Shared borders mean one column per room step plus one closing column: with HRooms 5 and
        /// width 15 this gives 5 * 14 + 1 = 71, and the height likewise gives 5 * 8 + 1 = 41.
        /// </summary>
        public int GridWidth { get { return HRooms * (m_roomWidth - 1) + 1; } }
        public int GridHeight { get { return VRooms * (m_roomHeight - 1) + 1; } }

        // Use this for initialization
        void Start()
        {
            // Initialize comes first because the lighting updates read the walls tilemaps, and the
            // lights are refreshed even without generation, so whatever the tilemaps already hold
            // still gets a wall map and baked torches.
            Initialize();
            if (GenerateDungeonOnStart)
            {
                GenerateDungeon();
            }
            UpdateLightingMapWalls();
            UpdateBakedLights();
        }

        private void Update()
        {
            // Key N empties every tilemap and destroys pooled objects, while key M regenerates;
            // both hold SpawnContainer.DisableActivationOnDestroy true only while they run and set
            // it back to false afterwards.
            if (Input.GetKeyDown(KeyCode.N))
            {
                SpawnContainer.DisableActivationOnDestroy = true;
                foreach (var tilemap in m_tilemapGroup.Tilemaps)
                {
                    tilemap.ClearMap();
                }
                PoolManager.DestroyAll();
                SpawnContainer.DisableActivationOnDestroy = false;
            }
            if (Input.GetKeyDown(KeyCode.M))
            {
                SpawnContainer.DisableActivationOnDestroy = true;
                GenerateDungeon();
                SpawnContainer.DisableActivationOnDestroy = false;
            }
        }

        /// <summary>
        /// Finds the three tilemaps by name with LINQ First, which throws when the group has no
        /// tilemap of that name. Several entry points call this again before use, so they also work
        /// from the editor context menu without Start.
        /// </summary>
        private void Initialize()
        {
            m_tilemapGroup = GetComponent<TilemapGroup>();
            m_tilemapPlaceables = m_tilemapGroup.Tilemaps.First((x) => x.name == "Placeables");
            m_tilemapWalls = m_tilemapGroup.Tilemaps.First((x) => x.name == "Walls");// just take the first one
            m_tilemapWallsOverlay = m_tilemapGroup.Tilemaps.First((x) => x.name == "Walls Overlay");// just take the first one
        }

        public void UpdateLights()
        {
            Initialize();
            UpdateLightingMapWalls();
            UpdateBakedLights();
        }

        /// <summary>
        /// Resizes the lighting map to the walls grid and rebuilds its mesh, then hands it one flag
        /// per cell that is true where the Walls tilemap has a tile whose collider type is not
        /// None.
        /// </summary>
        public void UpdateLightingMapWalls()
        {
            Initialize();
            var lm = LightingMap2D.Instance;
            if (lm)
            {
                lm.GridWidth = m_tilemapWalls.GridWidth;
                lm.GridHeight = m_tilemapWalls.GridHeight;
                lm.BuildMesh();

                // The array is filled row by row at index x + y * lm.GridWidth.
                bool[] wallMap = new bool[lm.GridWidth * lm.GridHeight];
                for (int y = 0; y < lm.GridHeight; ++y)
                {
                    for (int x = 0; x < lm.GridWidth; ++x)
                    {
                        var tile = m_tilemapWalls.GetTile(x, y);
                        wallMap[x + y * lm.GridWidth] = tile != null && tile.collData.type != eTileCollider.None;
                    }
                }
                lm.SetWallMap(wallMap);
            }
        }

        /// <summary>
        /// Clears earlier baked lights, then scans the overlay tilemap and bakes one light for each
        /// cell painted with brush 7, which the inline comment marks as a torch. The light goes one
        /// cell below the torch tile. It does not call Initialize, so m_tilemapWallsOverlay must
        /// already be set.
        /// </summary>
        public void UpdateBakedLights()
        {
            var lm = LightingMap2D.Instance;
            if (lm)
            {
                lm.ClearBackedLights();

                for (int y = 0; y <= m_tilemapWallsOverlay.GridHeight; ++y)
                {
                    for (int x = 0; x <= m_tilemapWallsOverlay.GridWidth; ++x)
                    {
                        uint tileData = m_tilemapWallsOverlay.GetTileData(x, y);
                        int brushId = Tileset.GetBrushIdFromTileData(tileData);
                        if(brushId == 7) //Torch
                        {
                            lm.BakeLight(x, y - 1, Color.red, 3, 64, 64, 16, 16);
                        }
                    }
                }
            }
        }

        [ContextMenu("Generate Dungeon")]
        public void GenerateDungeon()
        {
            Initialize();
            Region startRegion = null;
            // Tile prefab creation stays off while the map is rewritten across attempts and is
            // turned back on before the final mesh refresh.
            Tilemap.DisableTilePrefabCreation = true;
            {
                int iter = 0;
                // Each attempt starts from cleared tilemaps, a reset start index and an empty
                // shuffle bag. The loop breaks at the first accepted layout, so the logged iter is
                // that attempt's index, or 100 when none was accepted.
                for (; iter < 100; ++iter) // use the max iter to calculate the probability of generation 
                {
                    m_startGridIdx = -1;
                    m_randomRoomList.Clear();
                    foreach (var tilemap in m_tilemapGroup.Tilemaps) // clear any preexisting data
                        tilemap.ClearMap();
                    // With the default size and 5 by 5 rooms, origins run x = 0, 14, ..., 56 and y
                    // = 0, 8, ..., 32, and each room is mirrored horizontally with probability one
                    // half.
                    for (int y = 0; y < (m_roomHeight - 1) * VRooms; y += (m_roomHeight - 1))
                    {
                        for (int x = 0; x < (m_roomWidth - 1) * HRooms; x += (m_roomWidth - 1))
                        {
                            var room = GetRandomRoom();
                            CopyRoom(room, x, y, m_roomWidth, m_roomHeight, UnityEngine.Random.value < 0.5f);
                        }
                    }
                    UpdateRegions();
                    // Acceptance needs every region in one group, at least five regions, and at
                    // least three regions of more than 180 cells.
                    if (m_groups.Count == 1 && m_Regions.Count >= 5) // 5 is a magic number I just thought
                    {
                        if (m_Regions.Count((x) => x.regionTiles.Count > 180) >= 3) //3 or more big regions
                        {
                            startRegion = m_Regions.OrderByDescending((x) => x.regionTiles.Count).FirstOrDefault();
                            if (startRegion != null)
                            {
                                int startTileIdx = startRegion.regionTiles[UnityEngine.Random.Range(0, startRegion.regionTiles.Count)];
                                // The random cell is snapped down to its room's origin: cell 500
                                // with GridWidth 71 gives x = 500 % 71 = 3 and y = 500 / 71 = 7,
                                // which snap to (14 * 0, 8 * 0) = (0, 0).
                                int startGridX = startTileIdx % GridWidth;
                                int startGridY = startTileIdx / GridWidth;
                                startGridX = (m_roomWidth - 1) * (startGridX / (m_roomWidth - 1));
                                startGridY = (m_roomHeight - 1) * (startGridY / (m_roomHeight - 1));
                                // The start room replaces the room at that origin, and the player
                                // stands at its centre cell, which is the origin plus (7, 4) with
                                // the default size.
                                CopyRoom(StartRoom, startGridX, startGridY, m_roomWidth, m_roomHeight, UnityEngine.Random.value < 0.5f);
                                int playerGridX = startGridX + (m_roomWidth / 2); //
                                int playerGridY = startGridY + (m_roomHeight / 2);
                                m_startGridIdx = playerGridY * GridWidth + playerGridX;

                                //set player position
                                var player = FindObjectOfType<PlayerBehaviour>();
                                player.transform.position = TilemapUtils.GetGridWorldPos(m_tilemapWalls, playerGridX, playerGridY);

                                //set portal spawner position
                                // Find sees active objects only, and the spawner stays inactive until the books
                                // are delivered, so the one found at the first generation is kept for key M.
                                if (!m_goPortalSpawner) m_goPortalSpawner = GameObject.Find("ExitPortalSpawner");
                                m_goPortalSpawner.transform.position = player.transform.position + Vector3.up * 0.00001f;

                                //set shop room
                                var leftRegionTiles = new List<int>(startRegion.regionTiles);
                                while (leftRegionTiles.Count > 0)
                                {
                                    startTileIdx = UnityEngine.Random.Range(0, leftRegionTiles.Count);
                                    int shopGridIdx = leftRegionTiles[startTileIdx];
                                    int shopGridX = shopGridIdx % GridWidth;
                                    int shopGridY = shopGridIdx / GridWidth;
                                    shopGridX = (m_roomWidth - 1) * (shopGridX / (m_roomWidth - 1));
                                    shopGridY = (m_roomHeight - 1) * (shopGridY / (m_roomHeight - 1));
                                    if (shopGridX != startGridX || shopGridY != startGridY)
                                    {
                                        CopyRoom(ShopRoom, shopGridX, shopGridY, m_roomWidth, m_roomHeight, UnityEngine.Random.value < 0.5f);
                                        if (ShopPrefab)
                                        {
                                            var goShop = GameObject.Instantiate(ShopPrefab);
                                            goShop.transform.position = TilemapUtils.GetGridWorldPos(m_tilemapWalls, shopGridX + (m_roomWidth / 2), shopGridY + (m_roomHeight / 2));
                                            goShop.transform.SetParent(m_tilemapPlaceables.transform);
                                        }
                                        break;
                                    }
                                    leftRegionTiles.RemoveAt(startTileIdx);
                                }

                                // Reached whenever a start region was chosen, so the attempts end
                                // even when no shop room was found.
                                break;
                            }
                        }
                    }
                }

                Debug.Log("Iters " + iter);

                // AddLockedDoors runs after AddDoors so a locked door overwrites any plain door on
                // the same cell. Keys go in before books so HasPlaceable keeps a book off a key's
                // cell.
                CloseBorderWalls();
                AddDoors();
                AddLockedDoors(149);
                AddRegionKeys(594);
                AddRegionBooks(startRegion);
            }
            Tilemap.DisableTilePrefabCreation = false;
            foreach (var tilemap in m_tilemapGroup.Tilemaps)
            {
                tilemap.UpdateMeshImmediate();
                tilemap.Refresh(false, false, true, false);
            }

            UpdateLightingMapWalls();
            UpdateBakedLights();

            PoolManager.DestroyAll();
        }

        private TilemapGroup GetRandomRoom()
        {
            // When the bag is empty, it is refilled by moving random remaining templates onto the
            // stack, and StartRoom is left out only while m_startGridIdx is above 0. With 25 room
            // slots and 10 templates, each template fills two or three slots in an attempt. An
            // empty RoomPrefabs makes Pop throw.
            if (m_randomRoomList.Count == 0)
            {
                List<TilemapGroup> tmpList = new List<TilemapGroup>(RoomPrefabs);
                //never pick the SatrtRoom randomly, the start is added manually at the end
                if (m_startGridIdx > 0)
                {
                    tmpList.Remove(StartRoom);
                }
                while (tmpList.Count != 0)
                {
                    int idx = UnityEngine.Random.Range(0, tmpList.Count);
                    m_randomRoomList.Push(tmpList[idx]);
                    tmpList.RemoveAt(idx);
                }
            }
            return m_randomRoomList.Pop();
        }

        /// <summary>
        /// Takes the brush found at cell (0, 0) of the walls tilemap and writes it onto every cell
        /// of row 0, row MaxGridY, column 0 and column MaxGridX. The whole outer ring ends up with
        /// that brush, whatever the templates put there.
        /// </summary>
        private void CloseBorderWalls()
        {
            int wallBrushId = Tileset.GetBrushIdFromTileData(m_tilemapWalls.GetTileData(0, 0));
            for (int x = m_tilemapWalls.MinGridX; x <= m_tilemapWalls.MaxGridX; ++x)
            {
                m_tilemapWalls.SetTileData(x, 0, -1, wallBrushId);
                m_tilemapWalls.SetTileData(x, m_tilemapWalls.MaxGridY, -1, wallBrushId);
            }
            for (int y = m_tilemapWalls.MinGridY; y <= m_tilemapWalls.MaxGridY; ++y)
            {
                m_tilemapWalls.SetTileData(0, y, -1, wallBrushId);
                m_tilemapWalls.SetTileData(m_tilemapWalls.MaxGridX, y, -1, wallBrushId);
            }
        }

        /// <summary>
        /// Walks the horizontal seam rows, one every m_roomHeight - 1 rows from MinGridY, and
        /// writes a door tile where the seam cell and the cells directly above and below are all
        /// unblocked. IsBlocked is true on the outer rows, so the top and bottom edges never get
        /// doors, and vertical seams between side-by-side rooms are not scanned.
        /// </summary>
        private void AddDoors(int doorTileId = 141)
        {
            int roomHeightTilesDelta = m_roomHeight - 1;
            for (int y = m_tilemapWalls.MinGridY; y <= m_tilemapWalls.MaxGridY; y += roomHeightTilesDelta)
            {
                for (int x = m_tilemapWalls.MinGridX; x <= m_tilemapWalls.MaxGridX; ++x)
                {
                    if (!IsBlocked(x, y) && !IsBlocked(x, y+1) && !IsBlocked(x, y - 1))
                    {
                        m_tilemapWalls.SetTileData(x, y, doorTileId);
                    }
                }
            }
        }

        /// <summary>
        /// Each chosen seam cell gets the locked door tile on the walls tilemap, and its overlay
        /// cell is set to uint.MaxValue, the value this code treats as an empty cell.
        /// </summary>
        private void AddLockedDoors(int lockedDoorTileId)
        {
            foreach (var gridIdx in m_placesWithLockedDoor)
            {
                var gridX = gridIdx % GridWidth;
                var gridY = gridIdx / GridWidth;
                m_tilemapWalls.SetTileData(gridX, gridY, lockedDoorTileId);
                m_tilemapWallsOverlay.SetTileData(gridX, gridY, uint.MaxValue);
            }
        }

        /// <summary>
        /// Each region receives one key at a random free cell, using the same rules as
        /// AddPlaceableAtRandomPos.
        /// </summary>
        private void AddRegionKeys(int keyTileId)
        {
            foreach (var reg in m_Regions)
            {
                AddPlaceableAtRandomPos(reg.regionTiles, keyTileId);
            }
        }

        /// <summary>
        /// Up to four book tiles go to distinct regions other than the start region, each step
        /// pairing a random region with a random remaining book. With six regions, five are
        /// candidates and one gets no book; with three regions, only two books are placed.
        /// </summary>
        private void AddRegionBooks(Region startRegion)
        {
            List<int> bookTileIds = new List<int>() { 484, 485, 486, 487 };
            var leftRegionList = new List<Region>(m_Regions);
            leftRegionList.Remove(startRegion);
            while (bookTileIds.Count > 0 && leftRegionList.Count > 0)
            {
                int regionIdx = UnityEngine.Random.Range(0, leftRegionList.Count);
                int bookTileIdIdx = UnityEngine.Random.Range(0, bookTileIds.Count);

                AddPlaceableAtRandomPos(leftRegionList[regionIdx].regionTiles, bookTileIds[bookTileIdIdx]);
                bookTileIds.RemoveAt(bookTileIdIdx);
                leftRegionList.RemoveAt(regionIdx);
            }
        }

        private void AddPlaceableAtRandomPos(List<int> regionTiles, int itemTileId)
        {
            // A cell is free when its overlay has no broken wall, the placeables tilemap is empty
            // there, and the walls tilemap holds no tile data at all. The chosen index is split
            // back into x = index % GridWidth and y = index / GridWidth.
            var placeablesInRegionIdxList = regionTiles.Where((x) => !HasBrokenWall(x) && !HasPlaceable(x) && !HasWall(x)).ToList();
            // A region with no free cell left gets no item.
            if (placeablesInRegionIdxList.Count == 0) return;
            int tileIdx = placeablesInRegionIdxList[UnityEngine.Random.Range(0, placeablesInRegionIdxList.Count)];
            m_tilemapPlaceables.SetTileData(tileIdx % GridWidth, tileIdx / GridWidth, itemTileId);
        }

        /// <summary>
        /// Rebuilds all region data from the current walls: a fresh id map, regions by flood fill,
        /// connections across door columns, one locked-door cell per connected pair, and the
        /// groups. Outside play mode it calls Initialize, because the context menu can run it
        /// without Start.
        /// </summary>
        [ContextMenu("Update Regions")]
        private void UpdateRegions()
        {
            if (!Application.isPlaying)
            {
                Initialize();
            }
            m_mapRegionId = new int[GridWidth, GridHeight];
            m_Regions.Clear();


            // Ids start at 1 because 0 in m_mapRegionId marks an unclaimed cell. An id is consumed
            // only when the fill returns cells, which keeps ids consecutive and m_Regions[id - 1]
            // valid.
            int currentRegionId = 1;

            //create main regions
            for (int y = m_tilemapWalls.MinGridY; y <= m_tilemapWalls.MaxGridY; ++y)
            {
                for (int x = m_tilemapWalls.MinGridX; x <= m_tilemapWalls.MaxGridX; ++x)
                {
                    var tile = m_tilemapWalls.GetTile(x, y);
                    bool isSpaceFilled = tile != null && tile.collData.type != eTileCollider.None;
                    if (!isSpaceFilled)
                    {
                        // FloodFillRegion returns an empty list for cells already claimed or
                        // blocked, so each open area is filled exactly once.
                        List<int> regionTileIdxList = FloodFillRegion(m_tilemapGroup, x, y, currentRegionId); 
                        if (regionTileIdxList.Count > 0)
                        {
                            m_Regions.Add(new Region() { regionId = currentRegionId, regionTiles = regionTileIdxList });
                            currentRegionId++;                            
                        }
                    }
                }
            }

            //fill m_mapRegionConnections
            var mapLockedDoorConnections = new Dictionary<KeyValuePair<int, int>, List<int>>();
            m_mapRegionConnections.Clear();
            // Only interior seams are scanned, from one room height above MinGridY to below
            // MaxGridY. Each room is checked at three door columns, at offsets 4, 7 and 10 from
            // its left edge.
            for (int y = m_tilemapWalls.MinGridY + (m_roomHeight - 1); y < m_tilemapWalls.MaxGridY; y += (m_roomHeight - 1))
            {
                for (int x = m_tilemapWalls.MinGridX; x < m_tilemapWalls.MaxGridX; x += (m_roomWidth - 1))
                {
                    for (int i = 0; i < 3; ++i) //3 doors
                    {
                        int mapX = x + 4 + i * 3;
                        int idAbove = m_mapRegionId[mapX, y + 1];
                        int idBelow = m_mapRegionId[mapX, y - 1];
                        // A connection counts only when the cells directly above and below the
                        // seam belong to two different real regions and neither of them is a
                        // broken wall.
                        if (idAbove != idBelow && idAbove != 0 && idBelow != 0 && !HasBrokenWall(mapX, y + 1) && !HasBrokenWall(mapX, y - 1))
                        {
                            int gridIdx = y * GridWidth + mapX;
                            if (!m_Regions[idAbove - 1].connectedRegions.Contains(idBelow))
                                m_Regions[idAbove - 1].connectedRegions.Add(idBelow);

                            if (!m_Regions[idBelow - 1].connectedRegions.Contains(idAbove))
                                m_Regions[idBelow - 1].connectedRegions.Add(idAbove);

                            m_mapRegionConnections.Add(gridIdx);

                            // The key orders the ids as (smaller, larger), so cells seen from
                            // either side collect in one list: regions 3 above and 5 below, or 5
                            // above and 3 below, both use key (3, 5).
                            KeyValuePair<int, int> key = new KeyValuePair<int, int>(Mathf.Min(idAbove, idBelow), Mathf.Max(idAbove, idBelow));
                            if (!mapLockedDoorConnections.ContainsKey(key))
                            {
                                mapLockedDoorConnections[key] = new List<int>();
                            }
                            mapLockedDoorConnections[key].Add(gridIdx);
                        }
                    }
                }
            }
            m_placesWithLockedDoor.Clear();
            foreach (var pair in mapLockedDoorConnections.Values)
            {
                m_placesWithLockedDoor.Add(pair[UnityEngine.Random.Range(0, pair.Count)]);
            }

            // Each pass takes the first ungrouped region, collects everything reachable from it,
            // and drops those regions from the remaining list until none are left.
            m_groups.Clear();
            List<Region> leftRegions = new List<Region>(m_Regions);
            while (leftRegions.Count > 0)
            {
                List<Region> regionGroupList = new List<Region>();
                CreateRegionGroup(leftRegions[0], regionGroupList);
                m_groups.Add(regionGroupList);
                leftRegions = leftRegions.Except(regionGroupList).ToList();
            }
        }

        /// <summary>
        /// Logs three rich-text blocks: each region with its cell count, each region with the
        /// regions it connects to, and each group's members. A colour is its RegionColors entry
        /// scaled by 0.7 with alpha forced to 255, printed as eight hex digits in RRGGBBAA order.
        /// </summary>
        private void DisplayDebugInfo()
        {
            foreach (var reg in m_Regions)
            {
                Color32 regionColor = RegionColors[reg.regionId % RegionColors.Count] * 0.7f;
                regionColor.a = 255;
                string colorStr = string.Format("{0:x2}{1:x2}{2:x2}{3:x2}", regionColor.r, regionColor.g, regionColor.b, regionColor.a);
                Debug.Log("<color=#" + colorStr + "> Region </color>" + reg.regionId + " tiles " + reg.regionTiles.Count);
            }
            foreach (var reg in m_Regions)
            {
                Color32 regionColor = RegionColors[reg.regionId % RegionColors.Count] * 0.7f;
                regionColor.a = 255;
                string colorStr = string.Format("{0:x2}{1:x2}{2:x2}{3:x2}", regionColor.r, regionColor.g, regionColor.b, regionColor.a);
                string debugStr = "<color=#" + colorStr + "> Region </color>" + reg.regionId + " connected to ";
                foreach (var conReg in reg.connectedRegions)
                {
                    regionColor = RegionColors[conReg % RegionColors.Count] * 0.7f;
                    regionColor.a = 255;
                    colorStr = string.Format("{0:x2}{1:x2}{2:x2}{3:x2}", regionColor.r, regionColor.g, regionColor.b, regionColor.a);
                    debugStr += "<color=#" + colorStr + "> Region </color>" + conReg + "; ";
                }
                Debug.Log(debugStr);
            }
            int groupIdx = 0;
            foreach (var group in m_groups)
            {
                string debugStr = "Group " + groupIdx++;
                foreach (var reg in group)
                {
                    Color32 regionColor = RegionColors[reg.regionId % RegionColors.Count] * 0.7f;
                    regionColor.a = 255;
                    string colorStr = string.Format("{0:x2}{1:x2}{2:x2}{3:x2}", regionColor.r, regionColor.g, regionColor.b, regionColor.a);
                    debugStr+= "<color=#" + colorStr + "> Region </color>" + reg.regionId + "; ";
                }
                Debug.Log(debugStr);
            }
        }

        /// <summary>
        /// Depth-first walk over connectedRegions that adds each region once. The Contains check
        /// stops the cycles that two-way links create, and recursion depth grows with the length of
        /// a connection chain.
        /// </summary>
        private void CreateRegionGroup(Region region, List<Region> group)
        {
            if (!group.Contains(region))
            {
                group.Add(region);
                foreach (var regionId in region.connectedRegions)
                {
                    CreateRegionGroup(m_Regions[regionId-1], group);
                }
            }
        }

        /// <summary>
        /// Copies a width by height block into this group at (gridX, gridY). With flipX the source
        /// column is mirrored, so for width 15 target column 0 reads source column 14, and flipY
        /// mirrors rows the same way.
        /// </summary>
        private void CopyRoom(TilemapGroup room, int gridX, int gridY, int width, int height, bool flipX = false, bool flipY = false)
        {
            for (int iTilemap = 0; iTilemap < room.Tilemaps.Count; ++iTilemap)
            {
                for (int y = 0; y < height; ++y)
                {
                    for (int x = 0; x < width; ++x)
                    {
                        int tileGridX = flipX ? width - x - 1 : x;
                        int tileGridY = flipY ? height - y - 1 : y;
                        uint tileData = room.Tilemaps[iTilemap].GetTileData(tileGridX, tileGridY);
                        // Empty cells on the template's outer ring are skipped, so they do not
                        // erase a shared border already written by a neighbouring room. Empty
                        // interior cells are still written and clear what was there, which lets
                        // the start and shop rooms replace a room completely.
                        if (tileData == uint.MaxValue && (x == 0 || x == width - 1 || y == 0 || y == height - 1))
                        {
                            continue; // skip border that is invalid
                        }
                        // Flip bits are toggled only on real tile data, since toggling a bit of
                        // uint.MaxValue would turn the empty marker into a non-empty value.
                        if (tileData != uint.MaxValue)
                        {
                            if (flipX)
                            {
                                tileData ^= 0x40000000u; //fipX bit
                            }
                            if (flipY)
                            {
                                tileData ^= 0x80000000u; //flipY bit
                            }
                        }
                        m_tilemapGroup.Tilemaps[iTilemap].SetTileData(gridX + x, gridY + y, tileData);
                    }
                }
            }
        }

        /// <summary>
        /// The index overloads split y * GridWidth + x back into coordinates; for example, 145
        /// becomes (3, 2) when GridWidth is 71.
        /// </summary>
        private bool HasBrokenWall(int gridIdx)
        {
            return HasBrokenWall(gridIdx % GridWidth, gridIdx / GridWidth);
        }

        /// <summary>
        /// Overlay tile ids 249 and 250 count as a broken wall; IsBlocked treats such cells as
        /// open, and the connection pass ignores them.
        /// </summary>
        private bool HasBrokenWall(int gridX, int gridY)
        {
            int tileId = Tileset.GetTileIdFromTileData(m_tilemapWallsOverlay.GetTileData(gridX, gridY));
            return tileId == 249 || tileId == 250; // broken wall 2x1 
        }

        private bool HasPlaceable(int gridIdx)
        {
            return HasPlaceable(gridIdx % GridWidth, gridIdx / GridWidth);
        }

        /// <summary>
        /// Any GetTileData value other than the empty marker uint.MaxValue counts as a placeable.
        /// </summary>
        private bool HasPlaceable(int gridX, int gridY)
        {
            return m_tilemapPlaceables.GetTileData(gridX, gridY) != uint.MaxValue;
        }

        private bool HasWall(int gridIdx)
        {
            return HasWall(gridIdx % GridWidth, gridIdx / GridWidth);
        }

        /// <summary>
        /// Any tile data on the walls tilemap counts, including doors and tiles without colliders,
        /// unlike the collider test in UpdateRegions.
        /// </summary>
        private bool HasWall(int gridX, int gridY)
        {
            return m_tilemapWalls.GetTileData(gridX, gridY) != uint.MaxValue;
        }

        private bool HasLockedDoor(int gridX, int gridY)
        {
            int tileId = Tileset.GetTileIdFromTileData(m_tilemapWalls.GetTileData(gridX, gridY));
            return tileId == 149; // locked door
        }

        /// <summary>
        /// Cells on or outside the walls tilemap's outer edge are always blocked. Inside, a broken
        /// wall overlay makes a cell open before any other test, and a locked door makes it
        /// blocked. Otherwise the cell is blocked when the group's first tilemap has no tile there
        /// or any tilemap has a tile with a collider.
        /// </summary>
        private bool IsBlocked(int gridX, int gridY)
        {
            if (gridX > m_tilemapWalls.MinGridX && gridX < m_tilemapWalls.MaxGridX && gridY > m_tilemapWalls.MinGridY && gridY < m_tilemapWalls.MaxGridY)
            {
                if (HasBrokenWall(gridX, gridY))
                {
                    return false;
                }
                if (HasLockedDoor(gridX, gridY))
                {
                    return true;                    
                }
                for (int ii = 0; ii < m_tilemapGroup.Tilemaps.Count; ++ii)
                {
                    var tile = m_tilemapGroup.Tilemaps[ii].GetTile(gridX, gridY);
                    bool exitConditions = (ii == 0 && tile == null) || (tile != null && tile.collData.type != eTileCollider.None);
                    if (exitConditions)
                    {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Breadth-first fill that uses the linked list as a queue; the start cell must lie
        /// strictly inside the border, still have id 0 and be open, or an empty list comes back.
        /// Each accepted cell gets regionId as soon as it is queued, so no cell is queued twice,
        /// and its index (y - MinGridY) * GridWidth + (x - MinGridX) is appended.
        /// </summary>
        public List<int> FloodFillRegion(TilemapGroup map, int gridX, int gridY, int regionId)
        {
            List<int> regionTiles = new List<int>();
            // If m_tilemapWalls is not set yet, the walls tilemap is looked up from the map, so a
            // call made before Initialize still works.
            if (!m_tilemapWalls)
            {
                m_tilemapWalls = map.Tilemaps.First((x) => x.name == "Walls");// just take the first one
            }
            if (gridX > m_tilemapWalls.MinGridX && gridX < m_tilemapWalls.MaxGridX && gridY > m_tilemapWalls.MinGridY && gridY < m_tilemapWalls.MaxGridY)
            {
                LinkedList<Point> pending = new LinkedList<Point>();

                int targetId = m_mapRegionId[gridX, gridY];
                bool isBlocked = IsBlocked(gridX, gridY);
                if (targetId == 0 && targetId != regionId && !isBlocked)
                {
                    m_mapRegionId[gridX - m_tilemapWalls.MinGridX, gridY - m_tilemapWalls.MinGridY] = regionId;
                    regionTiles.Add((gridY - m_tilemapWalls.MinGridY) * GridWidth + (gridX - m_tilemapWalls.MinGridX));
                    pending.AddLast(new Point(gridX, gridY));
                    while (pending.Count > 0)
                    {
                        Point curr = pending.First.Value;
                        pending.RemoveFirst();
                        // Only four-way neighbours are followed, so cells that touch only at a
                        // corner end up in separate regions.
                        foreach (Point off in new Point[] { new Point(0, -1), new Point(0, 1), new Point(-1, 0), new Point(1, 0) })
                        {
                            Point next = new Point(curr.X + off.X, curr.Y + off.Y);
                            // Border cells pass this bounds check, but IsBlocked rejects them, so
                            // they never join a region.
                            if (next.X >= m_tilemapWalls.MinGridX && next.X <= m_tilemapWalls.MaxGridX && next.Y >= m_tilemapWalls.MinGridY && next.Y <= m_tilemapWalls.MaxGridY)
                            {
                                int currId = m_mapRegionId[next.X, next.Y];
                                isBlocked = IsBlocked(next.X - m_tilemapWalls.MinGridX, next.Y - m_tilemapWalls.MinGridY);
                                // A neighbour joins only while it still carries the start cell's
                                // id, which is 0, and is open.
                                if (targetId == currId && !isBlocked)
                                {
                                    pending.AddLast(next);
                                    m_mapRegionId[next.X - m_tilemapWalls.MinGridX, next.Y - m_tilemapWalls.MinGridY] = regionId;
                                    regionTiles.Add((next.Y - m_tilemapWalls.MinGridY) * GridWidth + (next.X - m_tilemapWalls.MinGridX));
                                }
                            }
                        }
                    }
                }
            }
            return regionTiles;
        }
    }
}
