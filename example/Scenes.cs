// The game's scenes, built in code as their scene files would hold them: objects, components, field values
// and button wiring. Scene 0 is the start menu, 1 the mansion, then the game over and level complete scenes.
using CreativeSpore.GhostMansion;
using CreativeSpore.GhostMansion.UI;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Scene building, run through Engine: Register stores one build action per scene index and name,
/// and the helpers below create UI objects and wire their listeners.
/// </summary>
public static class Scenes
{
    /// <summary>Registers the scenes and builds the prefab assets (the project's build settings).</summary>
    public static void Register()
    {
        // The engine is reset before anything is registered or created, and Assets.Create runs
        // before any scene builder, because the builders read its prefabs and rooms.
        Engine.Reset();
        Engine.SetLayerName(Assets.WallsLayer, "Walls");
        // World gravity is zero for the top-down view, on top of Body turning gravity off per
        // rigidbody.
        Physics.gravity = Vector3.zero;
        Assets.Create();
        Engine.RegisterScene(0, "startMenu", BuildStartMenu);
        Engine.RegisterScene(1, "mansion", BuildMansion);
        // Both end scenes share one builder and differ only in their message. Their names, like
        // "startMenu", are what LoadLevel looks up.
        Engine.RegisterScene(2, "mansionGameOver", () => BuildEndScene("Game Over"));
        Engine.RegisterScene(3, "mansionLevelComplete", () => BuildEndScene("Level Complete!"));
    }

    static GameObject Obj(string name, Transform parent = null, params System.Type[] components) { return Assets.Obj(name, parent, components); }
    /// <summary>
    /// UI objects get a RectTransform when they are created.
    /// </summary>
    static GameObject UI(string name, Transform parent) { return Obj(name, parent, typeof(RectTransform)); }

    static Text Label(string name, Transform parent, string text)
    {
        var label = UI(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// The button is an Image plus a Button, with the listener attached. A child "Label" shows the
    /// button's own name, so the object name is also its caption, and that is the name click looks
    /// up.
    /// </summary>
    static Button Button(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
    {
        var go = UI(name, parent);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        Label("Label", go.transform, name);
        return button;
    }

    /// <summary>
    /// Makes the object a selectable menu entry with a "Highlight" child and a highlight sound.
    /// </summary>
    static void MenuItem(GameObject go)
    {
        var item = go.AddComponent<SelectableEx>();
        item.HighlightGameObject = UI("Highlight", go.transform);
        item.HighlightClip = Assets.Clip("Highlight");
    }

    /// <summary>
    /// The camera sits at z = -10 to look at the z = 0 plane. The AudioListener goes on the given
    /// object, or on the camera when none is given. Each call also creates the scene's EventSystem.
    /// </summary>
    static Camera MainCamera(GameObject listener = null)
    {
        var go = Obj("Main Camera");
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0, 0, -10);
        (listener ?? go).AddComponent<AudioListener>();
        Obj("EventSystem").AddComponent<EventSystem>();
        return go.AddComponent<Camera>();
    }

    static void BuildStartMenu()
    {
        var camera = MainCamera();
        // An orthographic size of 2.4 shows 2.4 units above and below the centre, that is 10 cells
        // each way.
        camera.orthographicSize = 2.4f;
        var lighting = Obj("LightingMap", null, typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<LightingMap2D>();
        var startMenu = Obj("StartMenu").AddComponent<StartMenu>();
        var walls = Assets.TilemapGroup("Tilemaps", "Floor", "Walls", "Walls Overlay", "Placeables");
        var layout = new[] { "####################", "#..................#", "#...##........##...#", "#..................#", "#........##........#",
            "#..................#", "#...##........##...#", "#..................#", "####################" };
        Assets.Fill(walls, layout);
        // The 20 x 9 background is 4.8 x 2.16 units, so moving it by half of that, -2.4 and -1.08,
        // centres it on the origin.
        walls.transform.position = new Vector3(-2.4f, -1.08f, 0);
        // The lighting grid uses the same origin and the same 20 x 9 size as the background
        // tilemap, so its cells line up with the tiles.
        lighting.transform.position = walls.transform.position;
        lighting.GridWidth = 20;
        lighting.GridHeight = 9;
        lighting.AddLight(startMenu.transform, Color.white, 8, 255, 192, 32, 16);

        var canvas = UI("Menu", null);
        canvas.AddComponent<Canvas>();
        // ActivateMenu takes the names of the child panels "Options" and "Help" built below.
        var menu = canvas.AddComponent<MenuGroup>();
        var main = UI("Main", canvas.transform);
        var title = Label("Title", main.transform, "Ghost Mansion");
        title.gameObject.AddComponent<Shadow>();
        title.gameObject.AddComponent<Outline>();
        title.gameObject.AddComponent<SpookyTextFx>();
        MenuItem(Button("Start", main.transform, startMenu.StartGame).gameObject);
        MenuItem(Button("Options", main.transform, () => menu.ActivateMenu("Options")).gameObject);
        MenuItem(Button("Help", main.transform, () => menu.ActivateMenu("Help")).gameObject);
        MenuItem(Button("Quit", main.transform, startMenu.QuitApplication).gameObject);

        var options = UI("Options", canvas.transform);
        // Each option has its preference key, its label prefix, its start value and then the
        // values it can cycle through.
        Option(options.transform, "Lighting", "Lighting: ", "On", "On", "Off");
        Option(options.transform, "AutoAiming", "Auto Aiming: ", "Off", "Off", "On");
        Option(options.transform, "DungeonSize", "Dungeon Size: ", "Small", "Small", "Medium", "Big");
        MenuItem(Button("Back", options.transform, menu.GoBack).gameObject);
        // The sub-menus start hidden, and only "Main" is active when the scene opens.
        options.SetActive(false);

        var help = UI("Help", canvas.transform);
        var book = help.AddComponent<UIBook>();
        // The three page labels are children of PagesRootObj.
        book.PagesRootObj = UI("Pages", help.transform).transform;
        Label("Page1", book.PagesRootObj, "Find the four books and take each to its altar in the start room.");
        Label("Page2", book.PagesRootObj, "W A S D move, arrow keys cast, 1-4 select a spell, E drops a bomb.");
        Label("Page3", book.PagesRootObj, "Keys open the locked doors; coins buy in the shop.");
        MenuItem(Button("Back", help.transform, menu.GoBack).gameObject);
        help.SetActive(false);
    }

    /// <summary>
    /// The label is itself the option and the menu entry. The key is used both as the object name
    /// and as PrefKey.
    /// </summary>
    static void Option(Transform parent, string key, string text, string start, params string[] values)
    {
        var label = Label(key, parent, text);
        var option = label.gameObject.AddComponent<ConfigOption>();
        option.PrefKey = key;
        option.StartValue = start;
        option.Options = new System.Collections.Generic.List<string>(values);
        MenuItem(label.gameObject);
    }

    static void BuildMansion()
    {
        // First in the scene: its Start builds an empty mesh, so it must run before the generator bakes the torches.
        var lighting = Obj("LightingMap", null, typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<LightingMap2D>();
        // KeepCurrentMap is off. The dungeon generator and the lighting map are handed to the
        // manager by field name further down.
        var manager = Obj("MansionManager").AddComponent<MansionManager>();
        manager.KeepCurrentMap = false;
        manager.GameOverClip = Assets.Clip("GameOver");
        manager.gameObject.AddComponent<AudioSource>();

        var player = Object.Instantiate(Assets.Player);
        // Renamed so the instance keeps the plain name "Player" instead of the "(Clone)" suffix
        // that Instantiate adds.
        player.name = "Player";
        // Program.Show checks for an object with this exact name to report "exit open".
        var portalSpawner = Obj("ExitPortalSpawner");
        var spawnFx = portalSpawner.AddComponent<SpawnFx>();
        spawnFx.SpawnPrefab = Assets.ExitPortal;
        Engine.SetField(spawnFx, "m_image", UI("Fill", portalSpawner.transform).AddComponent<Image>());
        Engine.SetField(spawnFx, "m_particles", Obj("Particles", portalSpawner.transform).AddComponent<ParticleSystem>());

        var mansion = Assets.TilemapGroup("Mansion", "Floor", "Walls", "Walls Overlay", "Placeables");
        var generator = mansion.gameObject.AddComponent<DungeonRoomGenerator>();
        generator.RoomPrefabs = Assets.Rooms;
        generator.StartRoom = Assets.StartRoom;
        generator.ShopRoom = Assets.ShopRoom;
        generator.ShopPrefab = Assets.Shop;
        // The generator lays out a 4 x 4 grid of rooms from the room templates, the start room and
        // the shop room.
        generator.HRooms = generator.VRooms = 4;

        // This light is attached to the player's transform.
        lighting.AddLight(player.transform, Color.white, 8, 255, 192, 32, 16);
        Engine.SetField(manager, "m_dungeonGenerator", generator);
        Engine.SetField(manager, "m_lightingMap2d", lighting);

        var camera = MainCamera(player);   // sounds fade with the distance to the player
        camera.gameObject.AddComponent<PixelPerfectCamera>();
        Obj("FloatingTextFactory").AddComponent<FloatingTextFactory>().FloatingTextPrefab = Assets.FloatingText;
        // The only prefab listed here is the mana cauldron.
        Obj("HiddenItems").AddComponent<HidePrefabInRandContainer>().PrefabToBeHidden = new[] { Assets.ManaCauldron };

        BuildHUD();
        var pause = UI("PauseMenu", null);
        manager.PauseMenu = pause.AddComponent<Canvas>();
        // The pause canvas carries Continue and Exit, wired to the manager's own methods.
        MenuItem(Button("Continue", pause.transform, manager.Continue).gameObject);
        MenuItem(Button("Exit", pause.transform, manager.Exit).gameObject);
        var pad = UI("VirtualPadHUD", null);
        manager.VPadHUD = pad.AddComponent<Canvas>();
        var vpad = pad.AddComponent<VirtualPad>();
        // Button index 0 casts and index 1 drops a bomb on the virtual pad, which stays inactive
        // after the scene is built.
        Button("Cast", pad.transform, () => vpad.PressButton(0));
        Button("Bomb", pad.transform, () => vpad.PressButton(1));
        pad.SetActive(false);
    }

    /// <summary>
    /// Builds the HUD canvas and fills the PlayerHUD fields with the objects it uses: the hearts,
    /// the mana slider, the book images, the spell buttons, the item counters and the minimap.
    /// </summary>
    static void BuildHUD()
    {
        var hud = UI("HUD", null);
        hud.AddComponent<Canvas>();
        var playerHud = hud.AddComponent<PlayerHUD>();
        playerHud.HeartsGrid = UI("Hearts", hud.transform);
        UI("Heart", playerHud.HeartsGrid.transform).AddComponent<Image>();
        // Four heart sprites, from Heart0 to Heart3.
        playerHud.HeartSprites = new[] { Assets.Sprite("Heart0"), Assets.Sprite("Heart1"), Assets.Sprite("Heart2"), Assets.Sprite("Heart3") };
        playerHud.ManaSlider = UI("Mana", hud.transform).AddComponent<Slider>();
        ((RectTransform)playerHud.ManaSlider.transform).sizeDelta = new Vector2(200, 20);
        playerHud.SpellCostMark = (RectTransform)UI("SpellCost", playerHud.ManaSlider.transform).transform;
        playerHud.ManInfoText = Label("ManaInfo", hud.transform, "");
        playerHud.BookImages = new Image[4];
        string[] books = { "RedBook", "GreyBook", "BlueBook", "GreenBook" };
        for (int i = 0; i < 4; ++i) playerHud.BookImages[i] = UI(books[i], hud.transform).AddComponent<Image>();
        playerHud.SpellButtons = new Button[4];
        string[] spells = { "Spell1", "Spell2", "Spell3", "Spell4" };
        for (int i = 0; i < 4; ++i)
        {
            // The loop index is copied so that each lambda captures its own value. Without the
            // copy, every button would see the loop variable's final value.
            int spell = i;
            playerHud.SpellButtons[i] = Button(spells[i], hud.transform, () => playerHud.DoSelectSpell(spell));
        }
        // Two bomb help icons, one for the key and one for the button.
        playerHud.BombHelpIcons = new[] { UI("BombKeyHelp", hud.transform).AddComponent<Image>(), UI("BombButtonHelp", hud.transform).AddComponent<Image>() };
        playerHud.ItemsHudTexts.Keys = Label("Keys", hud.transform, "");
        playerHud.ItemsHudTexts.Bombs = Label("Bombs", hud.transform, "");
        playerHud.ItemsHudTexts.Coins = Label("Coins", hud.transform, "");
        playerHud.MinimapImg = UI("Minimap", hud.transform).AddComponent<RawImage>();
        ((RectTransform)playerHud.MinimapImg.transform).sizeDelta = new Vector2(160, 120);
    }

    /// <summary>
    /// An end screen with only a camera, the message and a "Menu" button that loads the start menu
    /// by its registered name.
    /// </summary>
    static void BuildEndScene(string text)
    {
        MainCamera();
        var canvas = UI("Canvas", null);
        canvas.AddComponent<Canvas>();
        Label("Message", canvas.transform, text);
        var menu = canvas.AddComponent<GameMenuBehaviour>();
        MenuItem(Button("Menu", canvas.transform, () => menu.LoadLevel("startMenu")).gameObject);
    }
}
