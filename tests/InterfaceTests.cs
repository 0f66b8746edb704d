// The HUD, damage feedback, menus, effects and touch direction, through the example's scenes.
using System.Linq;
using CreativeSpore.GhostMansion;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class InterfaceTests
{
    /// <summary>
    /// Shared spot for the effect checks; the lightning bolt assertions depend on its x and y of
    /// 100.
    /// </summary>
    static readonly Vector3 Far = new Vector3(100, 100, 0);

    /// <summary>
    /// Loads the mansion scene and runs two frames before looking up the player, so each test
    /// starts from a scene that has already been updated.
    /// </summary>
    static PlayerBehaviour StartMansion()
    {
        Harness.Start(1);
        Harness.Frames(2);
        return Object.FindObjectOfType<PlayerBehaviour>();
    }

    /// <summary>
    /// Sends the event system's pointer enter, down and click to the object found by name, then
    /// steps one frame so that changes made on the next update can be asserted.
    /// </summary>
    static void Click(string name)
    {
        EventSystem.Click(GameObject.Find(name));
        Harness.Frames(1);
    }

    /// <summary>
    /// Vectors count as equal when their distance is below 0.001; the failure message shows both.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual); }

    static Sprite[] HeartSprites(PlayerHUD hud) { return hud.HeartsGrid.GetComponentsInChildren<Image>().Select(i => i.sprite).ToArray(); }

    [Fact]
    public void HUD()
    {
        // Sets the HUD's inputs directly (5 mana, 7 coins, the red book held, the blue book at 0)
        // and refreshes before any frames are stepped.
        var player = StartMansion();
        var hud = PlayerHUD.Instance;
        player.Mana = 5;
        player.Params.AddValueToIntParam("Coins", 7);
        player.Params.AddParam("RedBook", 1);
        player.Params.AddParam("BlueBook", 0);
        hud.RefreshHUD();
        // This ghost, two cells right of the player, is what the minimap pixel two columns right
        // of centre is checked against.
        Harness.Spawn(Assets.Ghost, player.transform.position + new Vector3(2 * Assets.Cell, 0, 0));
        Harness.Frames(1, KeyCode.UpArrow);   // casts spell 1: its cooldown starts
        // Selecting spell 2 makes it the highlighted button, while spell 1 is still cooling down
        // ten frames later.
        Harness.Frames(1, KeyCode.Alpha2);
        Harness.Frames(10);

        Assert.Equal(4, hud.HeartsGrid.transform.childCount);
        Assert.All(HeartSprites(hud), s => Assert.Same(hud.HeartSprites[3], s));
        // Compared to two decimal places, since the slider holds a clamped float.
        Assert.Equal(player.Mana / player.ManaMax, hud.ManaSlider.value, 2);
        // Worked: -3 + 200 * 3 / 10 = -3 + 60 = 57 pixels wide.
        Assert.Equal(-3 + 200 * 3 / 10f, hud.SpellCostMark.sizeDelta.x, 3);   // FireBall costs 3 of 10 mana
        Assert.Equal(hud.SpellButtons[1].colors.highlightedColor, hud.SpellButtons[1].image.color);
        Assert.Equal(hud.SpellButtons[0].colors.disabledColor, hud.SpellButtons[0].image.color);
        // Spell 1 has refilled part of its cooldown after eleven frames, but not all of it.
        Assert.InRange(hud.SpellButtons[0].image.fillAmount, 0.5f, 0.99f);
        Assert.Equal(1f, hud.SpellButtons[1].image.fillAmount);
        // Counts show two digits after an x, so 7 coins read x07 and no keys read x00.
        Assert.Equal("x07", hud.ItemsHudTexts.Coins.text);
        Assert.Equal("x00", hud.ItemsHudTexts.Keys.text);
        Assert.Equal(new Color(1, 1, 1, 1), hud.BookImages[0].color);     // red book held
        Assert.Equal(new Color(1, 1, 1, 0.2f), hud.BookImages[1].color);  // grey book never found
        Assert.Equal(new Color(1, 0, 0, 1), hud.BookImages[2].color);     // blue book delivered

        // The minimap is 40 by 30 pixels, read row by row, so 15 * 40 + 20 is row 15, column 20,
        // the centre. Column 22 lies two to the right, where the ghost was spawned, and column 21
        // is the floor cell between them.
        var pixels = ((Texture2D)hud.MinimapImg.texture).GetPixels32();
        Assert.Equal(40 * 30, pixels.Length);
        Assert.Equal(new Color32(0, 255, 255, 255), pixels[15 * 40 + 20]);
        Assert.Equal(new Color32(204, 255, 0, 255), pixels[15 * 40 + 22]);
        Assert.Equal(Minimap.FloorColor, pixels[15 * 40 + 21]);
        Assert.Contains(Minimap.WallColor, pixels);
        // The first pixel, the end of row 15 and a pixel near the end of the last row are all
        // expected in this half-transparent grey.
        var grey = new Color32(128, 128, 128, 128);
        Assert.Equal(grey, pixels[0]);
        Assert.Equal(grey, pixels[16 * 40 - 1]);
        Assert.Equal(grey, pixels[40 * 30 - 5]);
    }

    [Fact]
    public void HudHeartsShowFractionalHealthAndFollowMaxHealth()
    {
        // The HUD test shows four full hearts (sprite 3) at the start, so losing 1.5 leaves 2.5:
        // two full hearts, one s[2] and one s[0]. Raising MaxHealth to 6 and healing 3 gives 5.5,
        // that is five full hearts and one s[2]. Lowering MaxHealth to 2 cuts the grid to two
        // hearts.
        var player = StartMansion();
        var hud = PlayerHUD.Instance;
        player.HealthBhv.ApplyHealthModifier(-1.5f);
        Harness.Frames(1);
        var s = hud.HeartSprites;
        Assert.Equal(new[] { s[3], s[3], s[2], s[0] }, HeartSprites(hud));

        player.HealthBhv.MaxHealth = 6;
        player.HealthBhv.ApplyHealthModifier(3);
        Harness.Frames(1);
        Assert.Equal(new[] { s[3], s[3], s[3], s[3], s[3], s[2] }, HeartSprites(hud));
        player.HealthBhv.MaxHealth = 2;
        Harness.Frames(1);
        Assert.Equal(2, hud.HeartsGrid.transform.childCount);
    }

    [Fact]
    public void DamageFeedbackAndDeath()
    {
        var player = StartMansion();
        var sprite = player.GetComponent<SpriteRenderer>();
        var damageFx = (SpriteRendererAnimator)player.DamageFx;
        Harness.Frames(5);
        Assert.Null(damageFx.SpriteRenderer.sprite);   // no damage FX before a hit
        // A hit of 0.5 shows a floating red text of -5, turns the player sprite red and starts the
        // damage animation on Damage0.
        player.HealthBhv.ApplyHealthModifier(-0.5f);

        var text = Object.FindObjectsOfType<Text>().Single(t => System.Text.RegularExpressions.Regex.IsMatch(t.text, @"^<size=\d+>-5</size>$"));
        Assert.Equal(Color.red, text.color);
        Assert.Equal(Color.red, sprite.color);
        Assert.Same(Assets.Sprite("Damage0"), damageFx.SpriteRenderer.sprite);
        float y = text.transform.position.y;
        // After 7 frames the animation is on Damage1. After 15 the text has risen more than 0.05
        // units, and after 25 the animation is on its blank frame and the player is white again.
        Harness.Frames(7);
        Assert.Same(Assets.Sprite("Damage1"), damageFx.SpriteRenderer.sprite);
        Harness.Frames(8);
        Assert.True(text.transform.position.y > y + 0.05f);
        Harness.Frames(10);
        Assert.Null(damageFx.SpriteRenderer.sprite);   // played once: rests on the blank last frame
        Assert.Equal(Color.white, sprite.color);

        // A hit of 10 kills the player: the sprite is hidden, the body becomes kinematic and one
        // DeadFx effect appears 0.08 units above the player.
        player.HealthBhv.ApplyHealthModifier(-10);
        Harness.Frames(1);
        Assert.False(sprite.enabled);
        Assert.True(player.GetComponent<Rigidbody>().isKinematic);
        // The death effect is told apart from other effects by the first frame of its animation.
        var deadFx = Object.FindObjectsOfType<FxBehaviour>().Single(fx => fx.GetComponent<SpriteRendererAnimator>().Frames[0] == Assets.Sprite("DeadFx0"));
        Near(player.transform.position + Vector3.up * 0.08f, deadFx.transform.position);
    }

    [Fact]
    public void Menus()
    {
        Harness.Start(0);
        // Escape on the menu's first page must not throw; Logged matches any log line containing
        // Exception.
        Harness.Frames(2, KeyCode.Escape);   // on the first page: nothing to go back to
        Assert.False(Harness.Logged("Exception"));
        var title = GameObject.Find("Title");
        // The title carries a Shadow and an Outline, and Outline derives from Shadow, so the plain
        // shadow is picked by excluding Outline.
        var shadow = title.GetComponents<Shadow>().First(sh => !(sh is Outline));
        var outline = title.GetComponent<Outline>();
        var shadows = new System.Collections.Generic.List<Vector2>();
        var outlines = new System.Collections.Generic.List<Vector2>();
        // The pointer sits 100 px right of and 50 px below the screen centre at (320, 240).
        Input.SetPointer(new Vector3(320 + 100, 240 - 50, 0));
        for (int i = 0; i < 60; ++i)
        {
            Harness.Frames(1);
            shadows.Add(shadow.effectDistance);
            outlines.Add(outline.effectDistance);
        }
        // Over 60 frames with the pointer still, the shadow takes more than 30 distinct offsets
        // and the outline more than one. The outline's offsets never go below 1 on either axis.
        Assert.True(shadows.Distinct().Count() > 30);
        Assert.True(outlines.Distinct().Count() > 1);
        Assert.All(outlines, d => Assert.True(d.x >= 1 && d.y >= 1));
        // Worked: 100 px and -50 px at 0.01 units per px give x 1 and y -0.5.
        Near(new Vector3(1f, -0.5f, -10f), Object.FindObjectOfType<StartMenu>().transform.position);   // 2.4 units per 240 px

        // Options replaces the main menu, selects Lighting first and shows that item's highlight.
        Click("Options");
        Assert.Null(GameObject.Find("Start"));
        Assert.Equal("Lighting", EventSystem.current.currentSelectedGameObject.name);
        var lighting = GameObject.Find("Lighting");
        Assert.True(lighting.GetComponent<SelectableEx>().HighlightGameObject.activeSelf);
        // Lighting starts On, so one click turns it Off in PlayerPrefs and in the item's label.
        Click("Lighting");
        Assert.Equal("Off", PlayerPrefs.GetString("Lighting"));
        Assert.Equal("Lighting: Off", lighting.GetComponent<Text>().text);
        // Cleared so the assertion below sees only a clip played during the Back click, whose
        // pointer enter comes before the press.
        AudioSource.LastPlayedClip = null;
        Click("Back");
        Assert.False(lighting.GetComponent<SelectableEx>().HighlightGameObject.activeSelf);
        Assert.Same(Assets.Clip("Highlight"), AudioSource.LastPlayedClip);
        Assert.Null(GameObject.Find("Lighting"));
        Assert.NotNull(GameObject.Find("Start"));

        // Help opens a book on the first of its three pages; right moves to the second.
        Click("Help");
        var pages = Object.FindObjectOfType<UIBook>().PagesRootObj.Cast<Transform>().Select(t => t.gameObject).ToArray();
        Assert.Equal(new[] { true, false, false }, pages.Select(p => p.activeSelf));
        Harness.Frames(1, KeyCode.RightArrow);
        Assert.Equal(new[] { false, true, false }, pages.Select(p => p.activeSelf));
        // Left goes from the second page to the first, then wraps to the third. The empty frame
        // between the two presses keeps them apart as separate presses.
        Harness.Frames(1, KeyCode.LeftArrow);
        Harness.Frames(1);
        Harness.Frames(1, KeyCode.LeftArrow);
        Assert.Equal(new[] { false, false, true }, pages.Select(p => p.activeSelf));
        // Two frames of Escape lead back from the book to the main menu.
        Harness.Frames(2, KeyCode.Escape);
        Assert.NotNull(GameObject.Find("Start"));

        // Quit only raises the engine's quit request, so the menu is still there for Start, which
        // loads scene 1. Menu in scene 2 returns to scene 0.
        Click("Quit");
        Assert.True(Engine.QuitRequested);
        Click("Start");
        Assert.Equal(1, Application.loadedLevel);
        Engine.LoadScene(2);
        Harness.Frames(1);
        Click("Menu");
        Assert.Equal(0, Application.loadedLevel);
    }

    [Fact]
    public void ConfigOptionsWrapAndStartOverOnAnUnknownValue()
    {
        Harness.Start(0);
        // An unknown stored value, Huge, is shown as it is until the option is changed.
        PlayerPrefs.SetString("DungeonSize", "Huge");
        Harness.Frames(1);
        Click("Options");
        var size = GameObject.Find("DungeonSize");
        Assert.Equal("Dungeon Size: Huge", size.GetComponent<Text>().text);
        Assert.Equal("On", PlayerPrefs.GetString("Lighting"));   // seeded with its start value
        // A submit changes the option as a click does; from an unknown value it starts over at
        // Small.
        EventSystem.Submit(size);
        Assert.Equal("Small", PlayerPrefs.GetString("DungeonSize"));
        // Two steps from Small reach Big, and one more wraps back to Small.
        Click("DungeonSize");
        Click("DungeonSize");
        Assert.Equal("Dungeon Size: Big", size.GetComponent<Text>().text);
        Click("DungeonSize");
        Assert.Equal("Small", PlayerPrefs.GetString("DungeonSize"));
    }

    [Fact]
    public void MenuGroupDropsARequestWhileSwitching()
    {
        Harness.Start(0);
        Harness.Frames(1);
        var menu = Object.FindObjectOfType<MenuGroup>();
        // Two requests arrive in one frame: Options is acted on and Help is dropped, so only the
        // options items exist after the frame. A later Help request works.
        menu.ActivateMenu("Options");
        menu.ActivateMenu("Help");
        Harness.Frames(1);
        Assert.NotNull(GameObject.Find("Lighting"));
        Assert.Null(Object.FindObjectOfType<UIBook>());
        menu.ActivateMenu("Help");
        Harness.Frames(1);
        Assert.NotNull(Object.FindObjectOfType<UIBook>());
    }

    [Fact]
    public void Effects()
    {
        StartMansion();
        // Each frame is 0.02 s: after 6 frames (0.12 s) of a 0.3 s effect, alpha is 1 - 0.12 / 0.3
        // = 0.6.
        var fx = GhostMansionFactory.CreateFx(Assets.CastFx, Far);
        Harness.Frames(6);
        Assert.Equal(1 - 0.12f / 0.3f, fx.GetComponent<SpriteRenderer>().color.a, 3);
        // Sixteen frames in all, 0.32 s, pass the 0.3 s lifetime; == null uses Unity's check for
        // destroyed objects.
        Harness.Frames(10);
        Assert.True(fx == null);   // gone after its 0.3 s

        var fading = Harness.Spawn(Assets.ProjectileDeadFx, Far);
        // Half faded after 5 frames (0.1 s) and destroyed by frame 11.
        Harness.Frames(5);
        Assert.Equal(0.5f, fading.GetComponent<SpriteRenderer>().color.a, 2);
        Harness.Frames(6);
        Assert.True(fading == null);

        // Two ghosts one unit apart give the bolt its ends. Its 20 particles run from x 100 to x
        // 101 with y kept within one unit of 100, and the bolt object moves to the target.
        var from = Harness.Spawn(Assets.Ghost, Far).transform;
        var to = Harness.Spawn(Assets.Ghost, Far + Vector3.right).transform;
        var bolt = Harness.Spawn(Assets.BoltFx, Vector3.zero).GetComponent<LightningBoltFx>();
        bolt.Source = from;
        bolt.Target = to;
        Harness.Frames(1);
        // The array is sized from particleCount, so GetParticles copies every particle.
        var particles = new ParticleSystem.Particle[bolt.GetComponent<ParticleSystem>().particleCount];
        bolt.GetComponent<ParticleSystem>().GetParticles(particles);
        Assert.Equal(20, particles.Length);
        Assert.Equal(100f, particles[0].position.x, 3);
        Assert.Equal(101f, particles[19].position.x, 3);
        Assert.All(particles, p => Assert.InRange(p.position.y, 99f, 101f));
        Near(to.position, bolt.transform.position);

        // The trail starts with time 0 and gets 5 after its first frame.
        var trail = Harness.Spawn(Assets.MagicBolt, Far).GetComponent<TrailRenderer>();
        Assert.Equal(0f, trail.time);
        Harness.Frames(1);
        Assert.Equal(5f, trail.time);

        // The hit ghost blinks: red at 3 frames, white at 4, red again at 8 and white at 21.
        var ghost = Harness.Spawn(Assets.Ghost, Far + Vector3.up).GetComponent<SpriteRenderer>();
        Harness.Frames(1);
        ghost.GetComponent<HealthBehaviour>().ApplyHealthModifier(-1);
        Harness.Frames(3);
        Assert.Equal(Color.red, ghost.color);
        Harness.Frames(1);
        Assert.Equal(Color.white, ghost.color);
        Harness.Frames(4);
        Assert.Equal(Color.red, ghost.color);
        Harness.Frames(13);
        Assert.Equal(Color.white, ghost.color);
        ghost.GetComponent<HealthBehaviour>().ApplyHealthModifier(0.5f);   // healing doesn't flash
        Harness.Frames(1);
        Assert.Equal(Color.white, ghost.color);

        // With the altars destroyed, the exit portal spawner fills an Image, about half full after
        // 25 frames, with its particle system playing. Thirty frames later the fill is hidden and
        // an ExitPortal stands at the spawner's position.
        foreach (var altar in Object.FindObjectsOfType<BookCircleBehaviour>()) Object.Destroy(altar.gameObject);
        Harness.Frames(2);
        var spawner = GameObject.Find("ExitPortalSpawner");
        var fill = spawner.GetComponentInChildren<Image>();
        Harness.Frames(25);
        Assert.InRange(fill.fillAmount, 0.4f, 0.6f);
        Assert.True(spawner.GetComponentInChildren<ParticleSystem>().isPlaying);   // while it fills
        Assert.Null(Object.FindObjectOfType<ExitPortal>());
        Harness.Frames(30);
        Assert.False(fill.enabled);
        Near(spawner.transform.position, Object.FindObjectOfType<ExitPortal>().transform.position);
    }

    [Fact]
    public void TouchDirection()
    {
        var player = StartMansion();
        var touch = player.GetComponent<PlayerTouchController>();
        var camera = Object.FindObjectOfType<PixelPerfectCamera>().Camera;
        // Centring the camera on the player puts the player at the screen centre, (320, 240), so a
        // pointer 48 px up and 48 px right points diagonally.
        camera.transform.position = player.transform.position + new Vector3(0, 0, -10);
        Input.SetPointer(new Vector3(320 + 48, 240 + 48, 0));   // up and right of the player
        Harness.Frames(2, KeyCode.Mouse0);
        // Worked: the unit vector along (48, 48) is (0.7071, 0.7071), as 1 / sqrt 2 is about
        // 0.7071.
        Near(new Vector3(0.7071f, 0.7071f, 0), touch.MovingDir);
        // A frame without the mouse button clears the direction to zero.
        Harness.Frames(1);
        Assert.Equal(Vector3.zero, touch.MovingDir);
    }
}
