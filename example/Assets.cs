// The prefab assets that the scenes use, built in code as the editor's asset files would hold them.
// Art and sound are blank placeholders.
using System.Collections.Generic;
using CreativeSpore.GhostMansion;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;
using UnityEngine.UI;

public static class Assets
{
    /// <summary>
    /// World size of one tile, used as the tilemap cell size, the default collider size and the
    /// shop spacing. A blank sprite is 24 pixels at 100 pixels per unit, which is also 0.24 units,
    /// so one sprite fills one cell.
    /// </summary>
    public const float Cell = 0.24f;
    /// <summary>
    /// Only the tilemap named "Walls" is put on this layer, and the lightning bolt's blocking mask
    /// is built from it: 1 &lt;&lt; 8 = 256.
    /// </summary>
    public const int WallsLayer = 8;
    // Tile ids: the generator names 141, 149, 249/250, 484-487 and 594; the others are this tileset's own.
    public const int Floor = 1, Wall = 2, Torch = 3, Pot = 10, Chest = 11, Spikes = 12, Web = 13, Teleport = 14,
        GhostSpawner = 15, CounterDoor = 16, Door = 141, LockedDoor = 149, BrokenWall = 249, Altar = 480, Book = 484, Key = 594;
    /// <summary>
    /// Brush ids go into the upper 16 bits of the tile data written by Fill. They are also indexes
    /// into Tileset.Brushes, which CreateTileset pads to 8 entries so that index 7 exists.
    /// </summary>
    public const int WallBrush = 1, TorchBrush = 7;

    public static Tileset Tileset;
    public static GameObject Player, Bomb, MagicBolt, FireBall, LightningBolt, MagicShield, CastFx, DeadFx, ProjectileDeadFx, ExplosionFx,
        AltarFx, BoltFx, ExitPortal, Ghost, Shop, FloatingText, Coins, Heart, HealthVial, ManaVial, ManaCauldron, BombItem, KeyItem;
    /// <summary>
    /// Slot i of both arrays belongs to the same book type, in the order Red, Blue, Green, Grey set
    /// in CreateCollectibles. The tile ids Book + i and Altar + i follow the same order.
    /// </summary>
    public static GameObject[] Books = new GameObject[4], Altars = new GameObject[4];
    public static TilemapGroup StartRoom, ShopRoom;
    public static List<TilemapGroup> Rooms = new List<TilemapGroup>();
    /// <summary>
    /// These caches make each name map to one shared object, so asking twice for "Pot" returns the
    /// same sprite. Create clears them before building.
    /// </summary>
    static readonly Dictionary<string, Sprite> s_sprites = new Dictionary<string, Sprite>();
    static readonly Dictionary<string, AudioClip> s_clips = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Returns the cached sprite for the name. Otherwise it makes a blank 24 x 24 texture, centred
    /// pivot, 100 pixels per unit, and caches and names it, so any name works without an asset
    /// file.
    /// </summary>
    public static Sprite Sprite(string name)
    {
        if (!s_sprites.TryGetValue(name, out var sprite))
        {
            sprite = UnityEngine.Sprite.Create(new Texture2D(24, 24), new Rect(0, 0, 24, 24), new Vector2(.5f, .5f), 100);
            s_sprites[name] = sprite;
            sprite.name = name;
        }
        return sprite;
    }

    /// <summary>
    /// Creates, or returns from the cache, a silent mono clip of 22050 samples at 44100 Hz, which
    /// is half a second long.
    /// </summary>
    public static AudioClip Clip(string name)
    {
        if (!s_clips.TryGetValue(name, out var clip))
        {
            s_clips[name] = clip = AudioClip.Create(name, 22050, 1, 44100, false);
        }
        return clip;
    }

    /// <summary>
    /// The parent is set with worldPositionStays false, so the new object keeps a local position of
    /// zero under its parent.
    /// </summary>
    public static GameObject Obj(string name, Transform parent = null, params System.Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// An existing SpriteRenderer is reused before a new one is added. The component T is then
    /// added on every call, so each prefab should pass through here only once per type.
    /// </summary>
    static T Sprited<T>(GameObject go, string sprite) where T : Component
    {
        var sr = go.GetComponent<SpriteRenderer>() ?? go.AddComponent<SpriteRenderer>();
        sr.sprite = Sprite(sprite);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// The collider is square in the plane with a depth of 1. A trigger reports overlaps but does
    /// not block.
    /// </summary>
    static BoxCollider Box(GameObject go, bool trigger, float size = Cell)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(size, size, 1);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// Gravity is off per body, and Scenes also sets world gravity to zero. Drag is what stops a
    /// moving body, for example 10 for creatures and 5 for the bomb.
    /// </summary>
    static Rigidbody Body(GameObject go, float drag = 0, bool kinematic = false)
    {
        var rb = go.GetComponent<Rigidbody>() ?? go.AddComponent<Rigidbody>();   // [RequireComponent] may have added it
        rb.useGravity = false;
        rb.drag = drag;
        rb.isKinematic = kinematic;
        return rb;
    }

    /// <summary>
    /// Two keys, (0,0) and (1,1), each with slope 1, so the curve is a straight line from 0 to 1.
    /// </summary>
    static AnimationCurve Linear() { return new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1)); }

    /// <summary>
    /// An effect prefab whose main sprite carries the given name and whose two animation frames
    /// carry the name plus "0" and "1", for example CastFx0 and CastFx1.
    /// </summary>
    static GameObject Fx(string name, float timeToLive)
    {
        var go = Obj(name);
        var fx = Sprited<FxBehaviour>(go, name);
        fx.TimeToLive = timeToLive;
        fx.FadeOffAnimCurve = Linear();
        go.AddComponent<SpriteRendererAnimator>().Frames = new[] { Sprite(name + "0"), Sprite(name + "1") };
        return go;
    }

    /// <summary>
    /// The order of the steps matters. The effects come first because collectibles, projectiles and
    /// skills point at AltarFx, ProjectileDeadFx and CastFx. Skills make Bomb, which the player
    /// needs. The tileset uses Books, Altars, KeyItem, Coins and Ghost, and the rooms need the
    /// finished tileset.
    /// </summary>
    public static void Create()
    {
        Engine.CreatingAssets = true;
        s_sprites.Clear();
        s_clips.Clear();
        // Rooms is only ever appended to, so it is cleared here so that a second Create does not
        // keep the old rooms.
        Rooms.Clear();
        CastFx = Fx("CastFx", 0.3f);
        DeadFx = Fx("DeadFx", 2f);
        ExplosionFx = Fx("ExplosionFx", 0.5f);
        AltarFx = Fx("AltarFx", 1f);
        ProjectileDeadFx = Obj("ProjectileDeadFx");
        Sprited<DestroyFadeoutFx>(ProjectileDeadFx, "ProjectileDeadFx").TimeToLive = 0.2f;
        CreateCollectibles();
        CreateSkills();
        CreateCreatures();
        CreateTileset();
        CreateRooms();
        Engine.CreatingAssets = false;
    }

    /// <summary>
    /// Builds a pickup. The root draws the shared "Shadow" sprite, and a child named "Sprite" draws
    /// the item itself. A price above zero turns it into a shop ware: it gets a Price text child
    /// and no pickup delay.
    /// </summary>
    static GameObject Collectible(string name, eCollectibleType type, int price = 0)
    {
        var go = Obj(name);
        go.tag = "Collectible";
        var shadow = Obj("Sprite", go.transform).AddComponent<SpriteRenderer>();
        shadow.sprite = Sprite(name);
        var item = Sprited<CollectibleBehaviour>(go, "Shadow");
        item.Type = type;
        item.CollectibleSprite = shadow;
        item.PickupSound = Clip("Pickup");
        item.CantBuySound = Clip("CantBuy");
        // Free items wait 0.5 s before they can be picked up; priced wares can be taken at once.
        item.PickupDelay = price > 0 ? 0 : 0.5f;
        item.JumpingSpeed = 0.6f;
        item.Gravity = 3;
        item.DyingTime = 0.5f;
        item.Price = price;
        if (price > 0) item.PriceText = Obj("Price", go.transform, typeof(RectTransform)).AddComponent<Text>();
        Box(go, true, 0.16f);
        Body(go, 0, true);
        return go;
    }

    static void CreateCollectibles()
    {
        Coins = Collectible("Coins", eCollectibleType.Coins);
        Heart = Collectible("Heart", eCollectibleType.Heart);
        HealthVial = Collectible("HealthVial", eCollectibleType.HealthVial);
        ManaVial = Collectible("ManaVial", eCollectibleType.ManaVial);
        ManaCauldron = Collectible("ManaCauldron", eCollectibleType.ManaCauldron);
        BombItem = Collectible("BombItem", eCollectibleType.Bomb);
        KeyItem = Collectible("Key", eCollectibleType.BlueKey);
        // The type and colour arrays are matched by index. Grey uses a white tint, so its altar
        // keeps the sprite's own colour.
        var bookTypes = new[] { eCollectibleType.RedBook, eCollectibleType.BlueBook, eCollectibleType.GreenBook, eCollectibleType.GreyBook };
        var bookColors = new[] { Color.red, Color.blue, Color.green, Color.white };
        for (int i = 0; i < 4; ++i)
        {
            Books[i] = Collectible(bookTypes[i].ToString(), bookTypes[i]);
            var altar = Obj("BookCircle" + bookTypes[i]);
            var circle = Sprited<BookCircleBehaviour>(altar, "BookCircle");
            circle.Type = bookTypes[i];
            circle.DestroyFx = AltarFx;
            circle.JingleSound = Clip("Jingle");
            // Each altar shares the sprite "BookCircle" and is told apart only by this tint.
            altar.GetComponent<SpriteRenderer>().color = bookColors[i];
            Box(altar, true);
            Altars[i] = altar;
        }
        Shop = Obj("Shop");
        // Prices are heart 5, cauldron 8 and bomb 2.
        var wares = new[] { Collectible("ShopHeart", eCollectibleType.Heart, 5), Collectible("ShopCauldron", eCollectibleType.ManaCauldron, 8), Collectible("ShopBomb", eCollectibleType.Bomb, 2) };
        for (int i = 0; i < wares.Length; ++i)
        {
            wares[i].transform.SetParent(Shop.transform, false);
            // (i - 1) * 2 * Cell spreads the three wares two cells apart around the shop: i = 0
            // gives -0.48, i = 1 gives 0 and i = 2 gives 0.48.
            wares[i].transform.localPosition = new Vector3((i - 1) * 2 * Cell, 0, 0);
        }
        FloatingText = Obj("FloatingText", null, typeof(RectTransform));
        FloatingText.AddComponent<Text>();
    }

    /// <summary>
    /// Every projectile lives 2 s, plays Hit on impact and leaves ProjectileDeadFx, so that prefab
    /// must exist before this is called.
    /// </summary>
    static GameObject Projectile<T>(string name, float speed, float damage) where T : ProjectileBehaviour
    {
        var go = Obj(name);
        var projectile = Sprited<T>(go, name);
        projectile.Speed = speed;
        projectile.Damage = damage;
        projectile.TimeToLive = 2;
        projectile.HitClip = Clip("Hit");
        projectile.DeadFx = ProjectileDeadFx;
        return go;
    }

    static CastableSkillData Skill(GameObject prefab, float cost, float cooldown)
    {
        // The cast effect appears 0.1 units above the caster.
        return new CastableSkillData { Prefab = prefab, Cost = cost, Cooldown = cooldown, FxPrefab = CastFx, FxOffset = new Vector3(0, 0.1f, 0) };
    }

    static void CreateSkills()
    {
        MagicBolt = Projectile<ProjectileBehaviour>("MagicBolt", 2, 1);
        Box(MagicBolt, true, 0.08f);
        Body(MagicBolt);
        MagicBolt.AddComponent<Trail2D>();
        FireBall = Projectile<FireBall>("FireBall", 1.5f, 2);
        Box(FireBall, true, 0.1f);
        Body(FireBall);
        BoltFx = Obj("LightningBoltFx");
        BoltFx.AddComponent<LightningBoltFx>().TotalParticles = 20;
        // Speed 0 and damage 2. The bolt targets objects tagged "Enemy", which includes the ghosts
        // and the pots, and the Walls layer blocks it.
        var bolt = Projectile<LightningBolt>("LightningBolt", 0, 2);
        bolt.GetComponent<LightningBolt>().TargetingTags.Add("Enemy");
        bolt.GetComponent<LightningBolt>().LightningBoltFx = BoltFx;
        bolt.GetComponent<LightningBolt>().BlockingLayers = 1 << WallsLayer;
        LightningBolt = bolt;
        MagicShield = Projectile<MagicShield>("MagicShield", 0, 0);

        Bomb = Obj("Bomb");
        var bomb = Sprited<BombBehaviour>(Bomb, "Bomb");
        bomb.DestroyFx = ExplosionFx;
        bomb.ExplosionRadious = 0.4f;
        // Engine.SetField assigns the named field on the component directly.
        Engine.SetField(bomb, "m_spriteRenderer", Bomb.GetComponent<SpriteRenderer>());
        Box(Bomb, true, 0.12f);
        // A drag of 5 makes a thrown or pushed bomb slow down and stop.
        Body(Bomb, 5);
    }

    static void CreateCreatures()
    {
        Player = Obj("Player");
        Player.tag = "Player";
        var player = Sprited<PlayerBehaviour>(Player, "Player");
        Box(Player, false, 0.16f);
        Body(Player, 10);
        // The player starts with a health of 4.
        Engine.SetField(Player.GetComponent<HealthBehaviour>(), "m_health", 4f);
        Player.AddComponent<DamageIndicatorFx>();
        Player.AddComponent<PlayerTouchController>();
        player.BombPrefab = Bomb;
        player.DeadFxPrefab = DeadFx;
        player.ProjectileOffset = new Vector2(0, 0.08f);
        player.Sounds.damaged = Clip("Damaged");
        player.Sounds.dead = Clip("Dead");
        var damageFx = Obj("DamageFx", Player.transform).AddComponent<SpriteRendererAnimator>();
        damageFx.Frames = new[] { Sprite("Damage0"), Sprite("Damage1"), null };   // blank last frame: played once, it hides again
        damageFx.enabled = false;
        player.DamageFx = damageFx;
        // List order is the spell order, so spell 1 is MagicBolt and spell 4 is MagicShield. Costs
        // are 1, 3, 4 and 2 mana, with cooldowns of 0.3, 1, 2 and 5 seconds.
        Player.GetComponent<CastableSkills>().CasteableSkills.AddRange(new[] {
            Skill(MagicBolt, 1, 0.3f), Skill(FireBall, 3, 1), Skill(LightningBolt, 4, 2), Skill(MagicShield, 2, 5) });

        Ghost = Obj("Ghost");
        Ghost.tag = "Enemy";
        Sprited<CreatureController>(Ghost, "Ghost");
        // A HealthBehaviour is added only when none is present yet, and the ghost's health is set
        // to 2.
        Engine.SetField(Ghost.GetComponent<HealthBehaviour>() ?? Ghost.AddComponent<HealthBehaviour>(), "m_health", 2f);
        Ghost.AddComponent<DamageIndicatorFx>();
        Box(Ghost, false, 0.16f);
        Body(Ghost, 10);

        ExitPortal = Obj("ExitPortal");
        var portal = Sprited<ExitPortal>(ExitPortal, "ExitPortal");
        portal.ParticleSystem = Obj("Particles", ExitPortal.transform).AddComponent<ParticleSystem>();
        portal.TeleportingFinished = Clip("Teleported");
        ExitPortal.AddComponent<AudioSource>().clip = Clip("Teleporting");
        // The portal's trigger, 0.3 units wide, is larger than one cell.
        Box(ExitPortal, true, 0.3f);
    }

    /// <summary>
    /// The tile's sprite carries the prefab's name.
    /// </summary>
    static GameObject TilePrefab(string name)
    {
        var go = Obj(name);
        go.AddComponent<SpriteRenderer>().sprite = Sprite(name);
        return go;
    }

    /// <summary>
    /// The closed sprite is the tile's own sprite, and the open one is the name plus "Open". The
    /// locked flag becomes NeedsItemToOpen.
    /// </summary>
    static GameObject DoorPrefab(string name, bool locked)
    {
        var go = TilePrefab(name);
        var door = go.AddComponent<DoorBehaviour>();
        door.ClosedSprite = go.GetComponent<SpriteRenderer>().sprite;
        door.OpenedSprite = Sprite(name + "Open");
        door.OpenSound = Clip("DoorOpen");
        door.CloseSound = Clip("DoorClose");
        door.NeedsItemToOpen = locked;
        go.GetComponent<BoxCollider>().size = new Vector3(Cell, Cell, 1);
        return go;
    }

    /// <summary>
    /// Puts every given prefab and weight on one spawn point. A call with several pairs, as for the
    /// pot, gives one point with several choices.
    /// </summary>
    static SpawnContainer Container(GameObject go, params (GameObject prefab, float probability)[] contents)
    {
        var container = go.AddComponent<SpawnContainer>();
        var point = new SpawnContainer.SpawnPoint();
        foreach (var c in contents) point.spawnObjects.Add(new SpawnContainer.SpawnPoint.SpawnData { prefab = c.prefab, probabilityFactor = c.probability });
        container.SpawnPoints.Add(point);
        return container;
    }

    /// <summary>
    /// Tile ids index straight into Tiles, so the list grows to the highest id used, Key 594, which
    /// makes 595 entries, and every unused id stays null.
    /// </summary>
    static void CreateTileset()
    {
        Tileset = ScriptableTileset();
        SetTile(Floor, null, false);
        SetTile(Wall, null, true);
        SetTile(Torch, null, false);
        // Adds eight null brushes so that indexes 1 and 7 can be assigned below.
        Tileset.Brushes.AddRange(new TilesetBrush[8]);
        Tileset.Brushes[WallBrush] = new TilesetBrush { tileId = Wall };
        Tileset.Brushes[TorchBrush] = new TilesetBrush { tileId = Torch };

        SetTile(Door, DoorPrefab("Door", false), false);
        SetTile(LockedDoor, DoorPrefab("LockedDoor", true), false);
        var counterDoor = DoorPrefab("CounterDoor", true);
        counterDoor.GetComponent<DoorBehaviour>().KeysToOpenText = Obj("KeysToOpen", counterDoor.transform, typeof(RectTransform)).AddComponent<Text>();
        SetTile(CounterDoor, counterDoor, false);

        var brokenWall = TilePrefab("BrokenWall");
        brokenWall.AddComponent<BrokenWall>();
        Engine.SetField(brokenWall.GetComponent<HealthBehaviour>(), "m_health", 1f);
        brokenWall.GetComponent<BoxCollider>().size = new Vector3(Cell, Cell, 1);
        SetTile(BrokenWall, brokenWall, false);
        // Id 250 shares the broken wall prefab with 249.
        SetTile(BrokenWall + 1, brokenWall, false);

        // Books land on ids 484 to 487 and altars on 480 to 483, in the order Red, Blue, Green,
        // Grey.
        for (int i = 0; i < 4; ++i)
        {
            SetTile(Book + i, Books[i], false);
            SetTile(Altar + i, Altars[i], false);
        }
        SetTile(Key, KeyItem, false);

        var pot = TilePrefab("Pot");
        var potController = pot.AddComponent<ContainerController>();
        potController.BrokenStateSprites.AddRange(new[] { Sprite("Pot"), Sprite("PotCracked") });
        potController.DyingSprite = Sprite("PotBroken");
        potController.DyingTime = 0.5f;
        Engine.SetField(pot.GetComponent<HealthBehaviour>(), "m_health", 2f);
        Box(pot, false);
        // The "Enemy" tag makes pots valid targets for the lightning bolt.
        pot.tag = "Enemy";
        // The pot's single spawn point weighs coins 0.5, mana vial 0.2, health vial 0.2 and bomb
        // 0.3. The field is set on the container that Container returns.
        Engine.SetField(Container(pot, (Coins, 0.5f), (ManaVial, 0.2f), (HealthVial, 0.2f), (BombItem, 0.3f)), "m_activatedOnDestroy", true);
        SetTile(Pot, pot, false);

        var chest = TilePrefab("Chest");
        var chestBhv = chest.AddComponent<ChestBehaviour>();
        chestBhv.ClosedSprite = Sprite("Chest");
        chestBhv.OpenSprite = Sprite("ChestOpen");
        chestBhv.OpenSound = Clip("ChestOpen");
        Box(chest, false);
        var content = Container(Obj("Content", chest.transform), (Coins, 1));
        // The chest has two spawn points: coins one cell below and a bomb one cell below and one
        // to the right.
        content.SpawnPoints[0].offset = new Vector3(0, -Cell, 0);
        content.SpawnPoints.Add(new SpawnContainer.SpawnPoint { offset = new Vector3(Cell, -Cell, 0), spawnObjects = { new SpawnContainer.SpawnPoint.SpawnData { prefab = BombItem, probabilityFactor = 1 } } });
        SetTile(Chest, chest, false);

        var spikes = TilePrefab("Spikes");
        var spikesBhv = spikes.AddComponent<SpikesBehaviour>();
        spikesBhv.DeactivatedSprite = Sprite("Spikes");
        spikesBhv.ActivatedSprite = Sprite("SpikesUp");
        spikes.AddComponent<AudioSource>().clip = Clip("Spikes");
        spikes.GetComponent<BoxCollider>().size = new Vector3(Cell, Cell, 1);
        spikes.GetComponent<BoxCollider>().isTrigger = true;
        SetTile(Spikes, spikes, false);

        var web = TilePrefab("SpiderWeb");
        web.AddComponent<SpiderWeb>();
        web.GetComponent<BoxCollider>().size = new Vector3(Cell, Cell, 1);
        web.GetComponent<BoxCollider>().isTrigger = true;
        SetTile(Web, web, false);

        var teleport = TilePrefab("TeleportingDoor");
        var teleportBhv = teleport.AddComponent<TeleportingDoor>();
        teleportBhv.ParticleSystem = Obj("Particles", teleport.transform).AddComponent<ParticleSystem>();
        teleportBhv.TeleportingFinished = Clip("Teleported");
        teleport.AddComponent<AudioSource>().clip = Clip("Teleporting");
        Box(teleport, true);
        SetTile(Teleport, teleport, false);

        var spawner = TilePrefab("GhostSpawner");
        Container(spawner, (Ghost, 1));
        var generator = spawner.AddComponent<SpawnGenerator>();
        // At most two ghosts from one spawner. HideOnPlay is set on the generator.
        generator.MaxInstances = 2;
        generator.HideOnPlay = true;
        SetTile(GhostSpawner, spawner, false);
    }

    static Tileset ScriptableTileset() { return new Tileset { name = "MansionTileset" }; }

    /// <summary>
    /// Pads Tiles with nulls up to the id, then stores the tile. For example, the first call, with
    /// id 1, adds slots 0 and 1. The collider flag picks full collision or none.
    /// </summary>
    static void SetTile(int id, GameObject prefab, bool collider)
    {
        while (Tileset.Tiles.Count <= id) Tileset.Tiles.Add(null);
        Tileset.Tiles[id] = new Tile { prefab = prefab, collData = new TileColliderData { type = collider ? eTileCollider.Full : eTileCollider.None } };
    }

    // Room layouts, top row first, 15 x 9. '#' wall, '.' floor, 'B' broken wall, 'T' torch on a wall, 'p' pot, 'c' chest,
    // 's' spikes, 'w' web, 't' teleporting door, 'g' ghost spawner, 'k' counter door, 'R' 'U' 'G' 'Y' book altars.
    // Empty border cells ('.' on the border) keep whatever the neighbouring room wrote there.
    static readonly string[][] s_roomLayouts =
    {
        new[] { "###T###.###T###", "#.............#", "#..p.......p..#", "...............", ".......g.......", "...............", "#.............#", "#...s.....w...#", "####.##.##.####" },
        new[] { "####.#####.####", "#......#......#", "#..c...#...p..#", "#......#.......", "#..t...B......#", "#......#.......", "#......#......#", "#..p...#..g...#", "###T#######T###" },
        new[] { "#######.#######", "#p...........p#", "#.###.....###.#", "...............", "...t...g...s...", "...............", "#.###.....###.#", "#p...........p#", "####.#####.####" },
        new[] { "###############", "#.............#", "#..w..#.#..p..#", "#.....#.#......", "#..g..#.#..t..#", "#.....#.#......", "#..p..#.#.....#", "#.............#", "#######.#######" },
    };
    /// <summary>
    /// The start room holds the four altars, with R U G Y mapping to Altar + 0 to 3, and the
    /// counter door 'k' in the top right.
    /// </summary>
    static readonly string[] s_startLayout = { "###T.##.##.T###", "#............k#", "#..R.......U..#", "...............", "...............", "...............", "#..G.......Y..#", "#.............#", "####.##.##.####" };
    /// <summary>
    /// The shop room has only openings, floor and two pots.
    /// </summary>
    static readonly string[] s_shopLayout = { "####.##.##.####", "#.............#", "#.............#", "...............", "...............", "...............", "#.............#", "#p...........p#", "####.##.##.####" };

    /// <summary>
    /// The flag is on only while the room templates are filled and is reset right after.
    /// </summary>
    static void CreateRooms()
    {
        Tilemap.DisableTilePrefabCreation = true;
        // Rooms keeps the layout order, so Room0 is the first layout.
        for (int i = 0; i < s_roomLayouts.Length; ++i) Rooms.Add(Room("Room" + i, s_roomLayouts[i]));
        StartRoom = Room("StartRoom", s_startLayout);
        ShopRoom = Room("ShopRoom", s_shopLayout);
        Tilemap.DisableTilePrefabCreation = false;
    }

    /// <summary>
    /// Makes one child tilemap per name, in the given order, with the shared tileset and Cell-sized
    /// cells. Fill reads the maps by index 0 to 3, so callers pass Floor, Walls, Walls Overlay and
    /// Placeables in that order.
    /// </summary>
    public static TilemapGroup TilemapGroup(string name, params string[] tilemaps)
    {
        var group = Obj(name).AddComponent<TilemapGroup>();
        foreach (var tilemapName in tilemaps)
        {
            var tilemap = Obj(tilemapName, group.transform).AddComponent<Tilemap>();
            tilemap.Tileset = Tileset;
            tilemap.CellSize = new Vector2(Cell, Cell);
            if (tilemapName == "Walls") tilemap.gameObject.layer = WallsLayer;
        }
        return group;
    }

    /// <summary>
    /// Each tile value holds the tile id in its low 16 bits and a brush id in its high 16 bits, so
    /// wall = 2 | 1 &lt;&lt; 16 = 65538, and a torch is 3 | 7 &lt;&lt; 16 = 458755.
    /// </summary>
    public static void Fill(TilemapGroup group, string[] layout)
    {
        var maps = group.Tilemaps;
        uint wall = (uint)Wall | (uint)WallBrush << 16;
        for (int row = 0; row < layout.Length; ++row)
            for (int x = 0; x < layout[row].Length; ++x)
            {
                // The layout is written top row first while tile y grows upward. With 9 rows, row
                // 0 becomes y = 8 and row 8 becomes y = 0.
                int y = layout.Length - 1 - row;
                char c = layout[row][x];
                bool border = x == 0 || y == 0 || x == layout[row].Length - 1 || y == layout.Length - 1;
                // Every cell gets floor, walls included, so the floor under a broken wall shows
                // once it is gone.
                maps[0].SetTileData(x, y, (uint)Floor);
                // '#', 'B' and 'T' all put a wall on the Walls map. 'B' and 'T' also put their own
                // tile on the overlay map below.
                if ("#BT".IndexOf(c) >= 0) maps[1].SetTileData(x, y, wall);
                if (c == 'B') maps[2].SetTileData(x, y, (uint)BrokenWall);
                if (c == 'T') maps[2].SetTileData(x, y, (uint)Torch | (uint)TorchBrush << 16);
                // The counter door replaces the wall value on the Walls map for that cell.
                if (c == 'k') maps[1].SetTileData(x, y, (uint)CounterDoor);
                // The character's index picks the tile. For example, 'c' is index 1 of "pcswtg",
                // giving Chest 11, and 'G' is index 2 of "RUGY", giving Altar + 2 = 482. Any other
                // character gives 0, and nothing goes on the Placeables map.
                int placeable = "pcswtg".IndexOf(c) >= 0 ? new[] { Pot, Chest, Spikes, Web, Teleport, GhostSpawner }["pcswtg".IndexOf(c)]
                    : "RUGY".IndexOf(c) >= 0 ? Altar + "RUGY".IndexOf(c) : 0;
                if (placeable > 0) maps[3].SetTileData(x, y, (uint)placeable);
                if (c == '.' && border) maps[0].SetTileData(x, y, (uint)Floor);
            }
    }

    /// <summary>
    /// Every room uses the same four layers in the order that Fill expects.
    /// </summary>
    static TilemapGroup Room(string name, string[] layout)
    {
        var group = TilemapGroup(name, "Floor", "Walls", "Walls Overlay", "Placeables");
        Fill(group, layout);
        return group;
    }
}
