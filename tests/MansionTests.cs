// The mansion's generation, its lighting, a light source's map and the game manager.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CreativeSpore.GhostMansion;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class MansionTests
{
    /// <summary>
    /// Finds a layer of the generated map by name among the generator's TilemapGroup tilemaps;
    /// First throws if no layer has that name.
    /// </summary>
    static Tilemap Map(string name) { return Object.FindObjectOfType<DungeonRoomGenerator>().GetComponent<TilemapGroup>().Tilemaps.First(t => t.name == name); }

    /// <summary>
    /// Reads a field by name through reflection, public or not, walking up the base types. This is
    /// needed because GetField with these flags does not return private fields declared in a base
    /// class. Returns null when no type has the field.
    /// </summary>
    static object F(object o, string name)
    {
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (f != null) return f.GetValue(o);
        }
        return null;
    }

    /// <summary>
    /// Tile data carries more than the id, such as the flip bit tested below, so ids are compared
    /// after GetTileIdFromTileData.
    /// </summary>
    static int Id(Tilemap map, int x, int y) { return Tileset.GetTileIdFromTileData(map.GetTileData(x, y)); }

    /// <summary>
    /// Scans the map's grid bounds row by row from MinGridY upward, yielding each cell whose tile
    /// id matches.
    /// </summary>
    static IEnumerable<(int x, int y)> Cells(Tilemap map, int id)
    {
        for (int y = map.MinGridY; y <= map.MaxGridY; ++y)
            for (int x = map.MinGridX; x <= map.MaxGridX; ++x)
                if (Id(map, x, y) == id) yield return (x, y);
    }

    /// <summary>
    /// Grid cell of a world position, with square cells of Assets.Cell; Pos goes the other way, to
    /// a cell's centre.
    /// </summary>
    static (int x, int y) Cell(Vector3 p) { var size = new Vector2(Assets.Cell, Assets.Cell); return (BrushUtil.GetGridX(p, size), BrushUtil.GetGridY(p, size)); }

    /// <summary>
    /// Worked: cell (3, 2) gives (3.5 * Cell, 2.5 * Cell, 0).
    /// </summary>
    static Vector3 Pos(int x, int y) { return new Vector3((x + .5f) * Assets.Cell, (y + .5f) * Assets.Cell, 0); }

    // The light shown on a cell of the lighting map's mesh (alpha is darkness).
    static Color32 Shown(int x, int y) { var lm = LightingMap2D.Instance; return lm.GetComponent<MeshFilter>().sharedMesh.colors32[(y * lm.GridWidth + x) * 4]; }

    /// <summary>
    /// Looked up on each use, so it finds the player of the scene that is loaded now.
    /// </summary>
    static PlayerBehaviour Player { get { return Object.FindObjectOfType<PlayerBehaviour>(); } }

    // The generator's regions as lists of cells (index y * width + x) and their connected region ids.
    static List<(HashSet<int> tiles, List<int> links)> Regions()
    {
        // Reads the generator's private m_Regions list, and each element's regionTiles and
        // connectedRegions the same way. Region ids count from 1, so id n sits at index n - 1, as
        // the reachability walk uses.
        var list = (IList)F(Object.FindObjectOfType<DungeonRoomGenerator>(), "m_Regions");
        return list.Cast<object>().Select(r => (new HashSet<int>((List<int>)F(r, "regionTiles")), (List<int>)F(r, "connectedRegions"))).ToList();
    }

    [Fact]
    public void GenerateTheMansion()
    {
        // The menu scene loads first so that DungeonSize can be set to Medium before the mansion
        // scene loads.
        Harness.Start(0);
        PlayerPrefs.SetString("DungeonSize", "Medium");
        Debug.Logs.Clear();
        Engine.LoadScene(1);
        Harness.Frames(1);
        Tilemap walls = Map("Walls"), placeables = Map("Placeables");
        // Worked: 71 = 5 * 14 + 1 and 41 = 5 * 8 + 1, that is rooms of 14 by 8 cells sharing their
        // borders.
        Assert.Equal(71, walls.GridWidth);
        Assert.Equal(41, walls.GridHeight);
        Assert.Single(Debug.Logs, l => l.StartsWith("Iters "));

        var regions = Regions();
        Assert.True(regions.Count >= 5);
        var keys = Cells(placeables, Assets.Key).ToList();
        // One key per region, and each region's tiles (index y * 71 + x) hold exactly one key.
        Assert.Equal(regions.Count, keys.Count);
        Assert.All(regions, r => Assert.Single(keys, k => r.tiles.Contains(k.y * 71 + k.x)));
        // Each link appears in both regions' lists, so half the sum is the number of linked pairs,
        // which must equal the number of locked doors.
        Assert.Equal(regions.Sum(r => r.links.Count) / 2, Cells(walls, Assets.LockedDoor).Count());
        Assert.NotEmpty(Cells(walls, Assets.Door));

        // the player at the centre of the start room, which holds the four altars
        var (px, py) = Cell(Player.transform.position);
        // Cell (7, 4) within a 14 by 8 room is its centre; the altar checks compare the room
        // indices x / 14 and y / 8.
        Assert.Equal((7, 4), (px % 14, py % 8));
        for (int i = 0; i < 4; ++i) Assert.Single(Cells(placeables, Assets.Altar + i), c => c.x / 14 == px / 14 && c.y / 8 == py / 8);
        Assert.Equal(4, Object.FindObjectsOfType<BookCircleBehaviour>().Length);
        // The start room is taken as the region with the most tiles, and none of the four books
        // may lie in it.
        var start = regions.OrderByDescending(r => r.tiles.Count).First();
        foreach (var book in Enumerable.Range(Assets.Book, 4).Select(id => Cells(placeables, id).Single())) Assert.DoesNotContain(book.y * 71 + book.x, start.tiles);
        var shop = GameObject.Find("Shop(Clone)");
        var (sx, sy) = Cell(shop.transform.position);
        // The shop also stands at a room centre, but not in the player's room.
        Assert.Equal((7, 4), (sx % 14, sy % 8));
        Assert.NotEqual((px, py), (sx, sy));

        // M builds a new map (the old tile objects go), N clears it
        var oldDoor = Object.FindObjectOfType<DoorBehaviour>();
        // M rebuilds the map: a second Iters line is logged, the earlier door object is destroyed
        // and new doors exist. N then leaves no wall tiles and no doors.
        Harness.Frames(1, KeyCode.M);
        Assert.Equal(2, Debug.Logs.Count(l => l.StartsWith("Iters ")));
        Assert.True(oldDoor == null);
        Assert.NotEmpty(Object.FindObjectsOfType<DoorBehaviour>());
        Harness.Frames(1, KeyCode.N);
        Assert.Empty(Cells(walls, Assets.Wall));
        Assert.Empty(Object.FindObjectsOfType<DoorBehaviour>());

        // rooms with a walled-in pot: that one-cell region has no free cell for its key, and M still builds the map
        Engine.CreatingAssets = true;
        // Each of the nine rows is 15 cells, one 14 by 8 room plus its shared border. The p in the
        // middle rows is boxed in by #, making a region of one cell.
        var closet = Assets.TilemapGroup("Closet", "Floor", "Walls", "Walls Overlay", "Placeables");
        Assets.Fill(closet, new[] { "###T###.###T###", "#.............#", "#..p.......p..#", "......###......", "......#p#......", "......###......", "#.............#", "#...s.....w...#", "####.##.##.####" });
        Engine.CreatingAssets = false;
        Object.FindObjectOfType<DungeonRoomGenerator>().RoomPrefabs = new List<TilemapGroup> { closet };
        Debug.Logs.Clear();
        Harness.Frames(1, KeyCode.M);
        // With the log cleared just before, the rebuild must log nothing but Iters 100 and still
        // produce doors.
        Assert.Equal(new[] { "Iters 100" }, Debug.Logs);
        Assert.NotEmpty(Object.FindObjectsOfType<DoorBehaviour>());
    }
    [Theory]
    [InlineData(3)]   // a seed whose first layouts are not one group or have fewer big regions
    [InlineData(5)]   // 5, 7: the start and shop rooms are copied in after the regions are worked out: a border gap
    [InlineData(7)]   // ending on a room's wall merges regions there, a gap the start room closes splits them
    public void GeneratorKeepsOneConnectedLayoutWithOneLockedDoorPerRegionPair(int seed)
    {
        Harness.Start(1, seed);
        Harness.Frames(1);
        Tilemap walls = Map("Walls"), placeables = Map("Placeables");
        var regions = Regions();
        Assert.True(regions.Count >= 5);
        // At least three regions are larger than 180 tiles.
        Assert.True(regions.Count(r => r.tiles.Count > 180) >= 3);
        // A breadth-first walk over region links from region 1 must reach every region.
        var reached = new HashSet<int> { 1 };
        var todo = new Queue<int>(reached);
        while (todo.Count > 0)
            foreach (int id in regions[todo.Dequeue() - 1].links)
                if (reached.Add(id)) todo.Enqueue(id);
        Assert.Equal(regions.Count, reached.Count);

        // on the final map (start and shop rooms copied in) each open cell lies in one region's area, each area holds its key,
        // the start area no book
        int w = walls.GridWidth;
        // A cell is open when the Walls layer is empty there (id below 0), holds a door or counter
        // door, or Walls Overlay shows a broken wall.
        bool Open(int i) { int id = Id(walls, i % w, i / w); return id < 0 || id == Assets.Door || id == Assets.CounterDoor || Id(Map("Walls Overlay"), i % w, i / w) == Assets.BrokenWall; }
        // Flood fill through open cells over the four neighbours: index plus or minus 1 for x, and
        // plus or minus w for y.
        HashSet<int> Area(int i)
        {
            var area = new HashSet<int> { i };
            var next = new Queue<int>(area);
            while (next.Count > 0)
            {
                i = next.Dequeue();
                foreach (int j in new[] { i - 1, i + 1, i - w, i + w })
                    if (Open(j) && area.Add(j)) next.Enqueue(j);
            }
            return area;
        }
        // Each region's area is filled from its first open tile, and every open cell of the map
        // must fall in exactly one area.
        var areas = regions.Select(r => Area(r.tiles.First(Open))).ToList();
        Assert.All(Enumerable.Range(0, w * walls.GridHeight).Where(Open), i => Assert.Single(areas, a => a.Contains(i)));
        Assert.All(areas, a => Assert.Single(Cells(placeables, Assets.Key), k => a.Contains(k.y * w + k.x)));
        var (px, py) = Cell(Player.transform.position);
        // No book may lie in the area that holds the player's cell.
        Assert.DoesNotContain(Enumerable.Range(Assets.Book, 4).SelectMany(id => Cells(placeables, id)), b => areas.Single(a => a.Contains(py * w + px)).Contains(b.y * w + b.x));

        // Gives the area number counted from 1, or 0 for a cell in no area, since FindIndex gives
        // -1.
        int RegionOf(int x, int y) { return areas.FindIndex(a => a.Contains(y * w + x)) + 1; }
        // Each locked door joins the cells above and below it, which must lie in two different
        // areas.
        var doors = Cells(walls, Assets.LockedDoor).Select(c => (a: RegionOf(c.x, c.y - 1), b: RegionOf(c.x, c.y + 1))).ToList();
        Assert.All(doors, d => Assert.True(d.a > 0 && d.b > 0 && d.a != d.b));
        // Each region pair is taken once (only links above the region's own id) and compared,
        // sorted, with the doors' sorted pairs. So each linked pair has exactly one locked door
        // and no door joins an unlinked pair.
        var linked = regions.SelectMany((r, i) => r.links.Where(l => l > i + 1).Select(l => (i + 1, l)));
        Assert.Equal(linked.OrderBy(p => p), doors.Select(d => (System.Math.Min(d.a, d.b), System.Math.Max(d.a, d.b))).OrderBy(p => p));
    }

    [Fact]
    public void RoomCopiesAreMirroredWithTheFlipBit()
    {
        Harness.Start(1);
        Harness.Frames(1);
        var maps = new[] { Map("Walls"), Map("Walls Overlay") };
        var prefabs = Assets.Rooms.Concat(new[] { Assets.StartRoom, Assets.ShopRoom }).ToList();
        int straight = 0, mirrored = 0;
        // Rooms start every 14 cells in x and every 8 in y; the loops cover four by four rooms.
        for (int rx = 0; rx < 56; rx += 14)
            for (int ry = 0; ry < 32; ry += 8)
            {
                // the room's inside (its border is shared) holds a prefab's Walls and Walls Overlay tiles, or their mirror image
                bool Holds(TilemapGroup room, bool flip) => Enumerable.Range(1, 13).All(x => Enumerable.Range(1, 7).All(y => Enumerable.Range(0, 2).All(i =>
                {
                    // Prefab layers 1 and 2 (Walls and Walls Overlay, after Floor at 0) are
                    // compared. A mirrored room reads the prefab at 14 - x, so x 1 maps to 13.
                    uint data = room.Tilemaps[i + 1].GetTileData(flip ? 14 - x : x, y);
                    // A mirrored tile's data differs only by the bit 0x40000000; uint.MaxValue, an
                    // empty cell, is compared unchanged.
                    return maps[i].GetTileData(rx + x, ry + y) == (data == uint.MaxValue || !flip ? data : data ^ 0x40000000u);
                })));
                bool isStraight = prefabs.Any(r => Holds(r, false)), isMirrored = prefabs.Any(r => Holds(r, true));
                Assert.True(isStraight || isMirrored);
                // Only rooms that match one way count, so a symmetric room adds to neither. Both
                // kinds must occur, and some wall tile must carry the flip bit.
                straight += isStraight && !isMirrored ? 1 : 0;
                mirrored += isMirrored && !isStraight ? 1 : 0;
            }
        Assert.True(straight > 0 && mirrored > 0);
        Assert.Contains(Cells(maps[0], Assets.Wall), c => (maps[0].GetTileData(c.x, c.y) & 0x40000000u) != 0);
    }

    [Fact]
    public void LightTheMansion()
    {
        Harness.Start(1);
        Harness.Frames(1);
        Tilemap walls = Map("Walls"), placeables = Map("Placeables");
        var lm = LightingMap2D.Instance;
        int w = walls.GridWidth;
        // The lighting grid matches the map, and its private wall map marks exactly the Wall
        // tiles, indexed x + y * w.
        Assert.Equal((w, walls.GridHeight), (lm.GridWidth, lm.GridHeight));
        var wallMap = (bool[])F(lm, "m_mapWalls");
        var wallCells = Cells(walls, Assets.Wall).ToList();
        Assert.Equal(wallCells.Count, wallMap.Count(b => b));
        Assert.All(wallCells, c => Assert.True(wallMap[c.x + c.y * w]));

        var player = Player;
        var (px, py) = Cell(player.transform.position);
        int Far((int x, int y) c) { return System.Math.Abs(c.x - px) + System.Math.Abs(c.y - py); }
        var torches = Cells(Map("Walls Overlay"), Assets.Torch).ToList();
        // Picks a torch more than 12 cells from the player (Manhattan), off row 0 so the cell
        // below it exists. Also picks a free spot more than 16 cells from the player and more than
        // 6 from every torch, where a magic bolt is placed.
        var torch = torches.First(t => Far(t) > 12 && t.y > 0);
        var spot = Enumerable.Range(0, w * walls.GridHeight).Select(i => (x: i % w, y: i / w))
            .First(c => Far(c) > 16 && torches.All(t => System.Math.Abs(t.x - c.x) + System.Math.Abs(t.y - c.y) > 6) && Id(walls, c.x, c.y) < 0 && Id(placeables, c.x, c.y) < 0);
        Harness.Spawn(Assets.MagicBolt, Pos(spot.x, spot.y));
        Harness.Frames(60);
        // After 60 frames the player's cell has alpha 0 (full light), the cell below the torch has
        // light with more red than blue, and the bolt's cell has light with more blue than red.
        Assert.Equal(0, Shown(px, py).a);
        Assert.True(Shown(torch.x, torch.y - 1).a < 255 && Shown(torch.x, torch.y - 1).r > Shown(torch.x, torch.y - 1).b);
        Assert.True(Shown(spot.x, spot.y).a < 255 && Shown(spot.x, spot.y).b > Shown(spot.x, spot.y).r);

        player.HealthBhv.ApplyHealthModifier(-2);
        Harness.Frames(60);
        // With 2 health lost the player's light is weaker: alpha 255 - 176 = 79.
        Assert.Equal(255 - 176, Shown(px, py).a);

        // A wall put on the spot, with the mesh updated, shows up in the wall map after one frame.
        walls.SetTileData(spot.x, spot.y, (uint)Assets.Wall);
        walls.UpdateMesh();
        Harness.Frames(1);
        Assert.True(((bool[])F(lm, "m_mapWalls"))[spot.x + spot.y * w]);
    }

    [Fact]
    public void EveryTorchUpToTheMapsRightEdgeIsBaked()
    {
        Harness.Start(1);
        Harness.Frames(1);
        var lm = LightingMap2D.Instance;
        var baked = (Color32[])F(lm, "m_bakedColors32");
        // Every torch off row 0 must have baked some light into the first vertex colour of the
        // cell below it, wherever it lies across the map's width.
        var torches = Cells(Map("Walls Overlay"), Assets.Torch).Where(t => t.y > 0).ToList();
        Assert.All(torches, t => Assert.True(baked[((t.y - 1) * lm.GridWidth + t.x) * 4].a < 255));
    }

    [Fact]
    public void LightingMapLosesLightPastWallsBakesBelowTorchesAndEasesIn()
    {
        Harness.Start(1);
        Harness.Frames(1);
        var (px, py) = Cell(Player.transform.position);
        // Light eases in: the first frame leaves the player's cell above 200 alpha and the next
        // frame lowers it.
        byte first = Shown(px, py).a;
        Harness.Frames(1);
        Assert.True(first > 200 && Shown(px, py).a < first);

        var walls = Map("Walls");
        // Builds a wall three cells tall one cell right of the player. After 100 frames, cells two
        // to the right stay more than 100 alpha darker than the matching cells on the left.
        for (int d = -1; d <= 1; ++d) walls.SetTileData(px + 1, py + d, (uint)Assets.Wall);
        walls.UpdateMesh();
        Harness.Frames(100);
        Assert.Equal(0, Shown(px, py).a);
        Assert.True(Shown(px + 2, py + 1).a > Shown(px - 2, py + 1).a + 100);
        Assert.True(Shown(px + 2, py).a > Shown(px - 2, py).a + 100);

        var torch = Cells(Map("Walls Overlay"), Assets.Torch).First(t => System.Math.Abs(t.x - px) + System.Math.Abs(t.y - py) > 12 && t.y > 0);
        // Below a distant torch the light is exactly alpha 255 - 64 = 191, and the torch's own
        // cell is darker.
        Assert.Equal(255 - 64, Shown(torch.x, torch.y - 1).a);
        Assert.True(Shown(torch.x, torch.y).a > 255 - 64);
    }

    [Fact]
    public void LightSourceMap()
    {
        Harness.Start(1);
        Harness.Frames(1);
        var walls = Map("Walls");
        var (px, py) = Cell(Player.transform.position);
        // Puts wall tiles at px + 2, rows py - 1 to py + 1, with no UpdateMesh. The source reads
        // the tilemap given through m_wallsTilemap when its private Execute is invoked.
        for (int d = -1; d <= 1; ++d) walls.SetTileData(px + 2, py + d, (uint)Assets.Wall);
        var source = new GameObject("Light").AddComponent<LightSource2D>();
        source.transform.position = Pos(px, py);
        source.WallDispersion = 64;
        Engine.SetField(source, "m_wallsTilemap", walls);
        typeof(LightSource2D).GetMethod("Execute", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(source, null);
        var map = (byte[,])F(source, "m_lightValues");
        // c = Radius - 1 is the centre index that holds 255. With 19 cells across that is 9, so
        // Radius is 10.
        int c = source.Radius - 1;
        Assert.Equal(19, map.GetLength(0));
        Assert.Equal(255, map[c, c]);
        // Light falls with distance on the open side (-6 below -3, which is below 255). At +3,
        // past the wall, it is more than 32 under the open side's -3.
        Assert.True(map[c - 6, c + 1] < map[c - 3, c + 1] && map[c - 3, c + 1] < 255);
        Assert.True(map[c + 3, c + 1] < map[c - 3, c + 1] - 32);
    }

    [Fact]
    public void GameManager()
    {
        Harness.Start(1);
        Harness.Frames(1);
        var manager = MansionManager.Instance;
        var player = Player;
        // Escape pauses the game (pause menu shown, timeScale 0); after a frame without it, Escape
        // resumes.
        Harness.Frames(1, KeyCode.Escape);
        Assert.True(manager.PauseMenu.gameObject.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Harness.Frames(1);
        Harness.Frames(1, KeyCode.Escape);
        Assert.False(manager.PauseMenu.gameObject.activeSelf);
        Assert.Equal(1, Time.timeScale);

        Harness.Frames(1);
        Harness.Frames(1, KeyCode.Escape);
        // Options changed while paused are applied on Continue: lighting Off hides the lighting
        // map, and AutoAiming On turns on the player's auto aiming.
        PlayerPrefs.SetString("Lighting", "Off");
        PlayerPrefs.SetString("AutoAiming", "On");
        EventSystem.Click(GameObject.Find("Continue"));
        Harness.Frames(1);
        Assert.Equal(1, Time.timeScale);
        Assert.False(LightingMap2D.Instance.gameObject.activeSelf);
        Assert.True(player.AutoAimingOn);

        player.HealthBhv.ApplyHealthModifier(-10);
        Harness.Frames(1);
        // After death the game-over clip plays; the scene is still 1 after 21 frames and becomes 2
        // by 31.
        Assert.Same(manager.GameOverClip, AudioSource.LastPlayedClip);
        Harness.Frames(20);
        Assert.Equal(1, Application.loadedLevel);
        Harness.Frames(10);
        Assert.Equal(2, Application.loadedLevel);

        Engine.LoadScene(1);
        Harness.Frames(1);
        Harness.Frames(1, KeyCode.Escape);
        // Exit from the pause menu goes to scene 0 and puts timeScale back to 1.
        EventSystem.Click(GameObject.Find("Exit"));
        Harness.Frames(1);
        Assert.Equal(0, Application.loadedLevel);
        Assert.Equal(1, Time.timeScale);
    }
}
