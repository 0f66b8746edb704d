// The player: moving, casting and selecting spells, bombs, projectiles, fireball, lightning,
// shield and auto-aim, in the mansion scene with the player moved to an empty far spot (grid cell 416,416).
using System.Linq;
using CreativeSpore.GhostMansion;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// Drives the mansion scene frame by frame through Harness with simulated keys, and checks the
/// player's movement, casting, spell selection, bombs, projectiles, fireball, lightning, shield and
/// auto-aim. Each test restarts the scene with Harness.Start. Player then waits one frame, moves
/// the player to grid cell 416,416 and sets its mana and spread, so walls and ghosts can be placed
/// by cell or by offset around that spot. Shots filters projectiles by their caster, so only this
/// player's shots are counted. Cast spends one frame selecting a spell and a second frame casting
/// it.
/// </summary>
public class PlayerTests
{
    /// <summary>
    /// Converts a grid cell to the world position of its centre: adding .5 to each index puts cell
    /// 416 at 416.5 cells, so Cell(416, 416) is where Player leaves the player.
    /// </summary>
    static Vector3 Cell(int x, int y) { return new Vector3((x + .5f) * Assets.Cell, (y + .5f) * Assets.Cell, 0); }
    /// <summary>
    /// Finds a child tilemap of the Mansion object by name, such as Walls or Walls Overlay; an
    /// unknown name makes Find return null and the call fails.
    /// </summary>
    static Tilemap Map(string name) { return GameObject.Find("Mansion").transform.Find(name).GetComponent<Tilemap>(); }
    static void Wall(int x, int y) { Map("Walls").SetTileData(x, y, Assets.Wall, Assets.WallBrush); }

    /// <summary>
    /// The one-frame wait lets the scene start before its player is looked up and moved; a spread
    /// of 0 keeps shot directions exact unless a test asks for one.
    /// </summary>
    static PlayerBehaviour Player(float mana = 10, float spread = 0)
    {
        Harness.Frames(1);
        var player = GameObject.Find("Player").GetComponent<PlayerBehaviour>();
        player.transform.position = Cell(416, 416);
        player.Mana = mana;
        player.ProjectileSpreadAngle = spread;
        return player;
    }

    static HealthBehaviour Ghost(PlayerBehaviour player, float x, float y)
    {
        // The offset is in world units from the player; the tests expect a spawned ghost to have
        // health 2 unless they raise it.
        return Harness.Spawn(Assets.Ghost, player.transform.position + new Vector3(x, y)).GetComponent<HealthBehaviour>();
    }

    static ProjectileBehaviour[] Shots(PlayerBehaviour player)
    {
        // Bolts from any other caster are left out, so counts reflect only this player's casts.
        return Object.FindObjectsOfType<ProjectileBehaviour>().Where(p => p.Caster == player.gameObject).ToArray();
    }

    /// <summary>
    /// The number key and the arrow key go in separate frames: the first selects the spell, the
    /// second casts it in that direction.
    /// </summary>
    static void Cast(KeyCode spell, KeyCode direction) { Harness.Frames(1, spell); Harness.Frames(1, direction); }

    [Fact]
    public void MoveThePlayer()
    {
        Harness.Start(1);
        var player = Player();
        var rb = player.GetComponent<Rigidbody>();
        for (int y = 410; y < 425; ++y) Wall(418, y);   // a wall on the right, its face at x 100.32
        Harness.Frames(10, KeyCode.D);
        Assert.True(player.transform.position.x > 99.97f && rb.velocity.x > 0.5f);
        Assert.True(player.transform.localScale.x < 0);   // faces right
        // Holding D and W together: the wall holds x while W keeps the player rising.
        Harness.Frames(40, KeyCode.D, KeyCode.W);
        Assert.InRange(player.transform.position.x, 100.2f, 100.24f);   // stopped by the wall
        Assert.True(player.transform.position.y > 100.2f);
        Assert.True(rb.velocity.y > 0.65f);   // slides along the wall with (1 + 0.71) / 2 of the force (0.57 without the slide)
        Harness.Frames(10, KeyCode.A);
        Assert.True(player.transform.localScale.x > 0);   // faces left
        // A leftward velocity makes the next frame's D push oppose the motion, so the stronger
        // counter-force can be measured.
        rb.velocity = new Vector3(-1, 0, 0);
        Harness.Frames(1, KeyCode.D);
        Assert.True(rb.velocity.x > -0.6f);   // against the motion the force is 1.5 times as strong (-0.64 without)
    }

    [Fact]
    public void CastTheSelectedSpell()
    {
        Harness.Start(1);
        var player = Player(10, 20);
        Harness.Frames(1, KeyCode.RightArrow);
        Assert.Equal(9.02f, player.Mana, 3);   // cost 1, then a frame of regeneration
        // The cooldown restarts at the cast, so one frame later its progress is near 0.
        Assert.True(player.SpellCooldownProgress < 0.1f);
        var bolt = Shots(player).Single();
        Assert.StartsWith("MagicBolt", bolt.name);
        Assert.True(bolt.Direction.x > 0.93f);   // right, within the 20 degrees spread
        float x = bolt.transform.position.x;
        // After five more frames the bolt must have moved over 0.15 to the right, showing it keeps
        // flying.
        Harness.Frames(5);
        Assert.True(bolt.transform.position.x > x + 0.15f);
        var fx = player.GetComponentsInChildren<FxBehaviour>().Single();
        Assert.StartsWith("CastFx", fx.name);
        Assert.Equal(new Vector3(0, 0.1f, 0), fx.transform.localPosition);
    }

    [Fact]
    public void CastNeedsCooldownAndMana_ManaIsClamped()
    {
        Harness.Start(1);
        var player = Player(0.5f);
        Harness.Frames(1, KeyCode.UpArrow);   // short of mana: no cast, nothing paid
        Assert.Empty(Shots(player));
        // 0.5 unpaid plus one frame of regeneration, 0.02, gives 0.52, the same per-frame gain as
        // in the 9.02 of CastTheSelectedSpell.
        Assert.Equal(0.52f, player.Mana, 3);
        player.Mana = 10;
        // With mana 10 this cast goes through, which starts the cooldown that blocks the Up cast
        // in the next frame.
        Harness.Frames(1, KeyCode.DownArrow);
        Harness.Frames(1, KeyCode.UpArrow);   // cooling down (0.3 s): no cast, nothing paid
        Assert.Single(Shots(player));
        // 10 - 1 for the single paid cast, plus two frames of 0.02, gives 9.04.
        Assert.Equal(9.04f, player.Mana, 3);
        // These idle frames let the cooldown run out, so the next Down cast is the second shot.
        Harness.Frames(16);
        Harness.Frames(1, KeyCode.DownArrow);
        Assert.Equal(2, Shots(player).Length);

        // Mana is clamped each frame: 9.99 plus regeneration stops at 10, and -3 rises to 0.
        player.Mana = 9.99f;
        Harness.Frames(1);
        Assert.Equal(10, player.Mana);
        player.Mana = -3;
        Harness.Frames(1);
        Assert.Equal(0, player.Mana);
    }

    [Fact]
    public void SelectASpell()
    {
        Harness.Start(1);
        var player = Player();
        var buttons = Object.FindObjectOfType<PlayerHUD>().SpellButtons;
        // Checks that the player has index selected and that only that HUD button shows its
        // highlighted colour, while the other three show their disabled colour.
        System.Action<int> selected = index =>
        {
            Assert.Equal(index, player.SelectedSpell);
            for (int i = 0; i < 4; ++i)
                Assert.Equal(i == index ? buttons[i].colors.highlightedColor : buttons[i].colors.disabledColor, buttons[i].image.color);
        };
        // Alpha3 selects index 2: the number keys count from one, the indexes from zero.
        Harness.Frames(1, KeyCode.Alpha3);
        selected(2);
        // Joystick button 5 steps the selection forward, button 4 steps it back.
        Harness.Frames(1, KeyCode.Joystick1Button5);
        selected(3);
        // Button 5 is released for a frame before it is pressed again.
        Harness.Frames(1);
        Harness.Frames(1, KeyCode.Joystick1Button5);   // wraps forward
        selected(0);
        Harness.Frames(1, KeyCode.Joystick1Button4);   // wraps back
        selected(3);
        // Clicking the HUD button named Spell2 selects index 1 once a frame has passed.
        EventSystem.Click(GameObject.Find("Spell2"));
        Harness.Frames(1);
        selected(1);
    }

    [Fact]
    public void BadSpellIndexFromTheHudSelectsSpell0AndCastsStill()
    {
        Harness.Start(1);
        var player = Player();
        var hud = Object.FindObjectOfType<PlayerHUD>();
        // Out-of-range indexes are clamped: 9 selects the last spell, 3, and -1 selects 0.
        hud.DoSelectSpell(9);
        Assert.Equal(3, player.SelectedSpell);
        hud.DoSelectSpell(-1);
        Assert.Equal(0, player.SelectedSpell);
        // The log is cleared so that the error check below sees only what this cast logs.
        Debug.Logs.Clear();
        Harness.Frames(1, KeyCode.UpArrow);
        Assert.Single(Shots(player));
        Assert.Equal(9.02f, player.Mana, 3);
        Assert.False(Harness.Logged("Error"));
    }

    [Fact]
    public void DropABomb()
    {
        Harness.Start(1);
        var player = Player();
        // Two bombs, so one is left after the drop.
        player.Params.SetParam("Bomb", 2);
        // A wall with a broken-wall overlay one cell to the player's right, for the blast to
        // clear.
        Wall(417, 416);
        Map("Walls Overlay").SetTileData(417, 416, Assets.BrokenWall, 0);
        // Going by the health checks below, the near ghost is inside the blast and the far one is
        // outside it.
        var near = Ghost(player, -0.36f, 0.08f);
        var far = Ghost(player, -1f, 0.08f);
        Harness.Frames(1, KeyCode.E);
        var bomb = Object.FindObjectOfType<BombBehaviour>();
        Assert.Equal(1, player.Params.GetIntParam("Bomb"));
        Assert.True(Vector3.Distance(bomb.transform.position, player.transform.position) < 0.15f);
        var sprite = bomb.GetComponent<SpriteRenderer>();
        // The sprite starts with full green, and green drops when the sprite flashes red at half
        // fuse.
        Assert.True(sprite.color.g > 0.9f);
        Harness.Frames(25);
        Assert.True(sprite.color.g < 0.1f);   // flashed red at half time
        // About 55 frames after the drop the bomb has exploded and is gone.
        Harness.Frames(30);
        Assert.True(bomb == null);
        Assert.Equal(1, near.Health);
        Assert.Equal(2, far.Health);
        // Unlike the fireball, the bomb hurts its dropper: health goes from 4 to 3.
        Assert.Equal(3, player.HealthBhv.Health);
        // Both the overlay and the wall beneath read uint.MaxValue, meaning the cell holds no
        // tile.
        Assert.Equal(uint.MaxValue, Map("Walls Overlay").GetTileData(417, 416));
        Assert.Equal(uint.MaxValue, Map("Walls").GetTileData(417, 416));
    }

    [Fact]
    public void BombHurtsOnceAndOnlyBombsBreakWalls()
    {
        Harness.Start(1);
        var player = Player();
        Map("Walls Overlay").SetTileData(417, 416, Assets.BrokenWall, 0);
        // The frame lets the overlay produce its BrokenWall object; the x > 50 filter picks this
        // one over any BrokenWall at smaller x.
        Harness.Frames(1);
        var wall = Object.FindObjectsOfType<BrokenWall>().Single(w => w.transform.position.x > 50).GetComponent<HealthBehaviour>();
        Harness.Frames(1, KeyCode.RightArrow);   // a magic bolt hits the broken wall
        Harness.Frames(15);
        Assert.Empty(Shots(player));
        // The bolt leaves the broken wall at health 1, so only bombs break it.
        Assert.Equal(1, wall.Health);
        Harness.Frames(1, KeyCode.E);   // no bombs
        Assert.Null(Object.FindObjectOfType<BombBehaviour>());

        var ghost = Ghost(player, -0.36f, 0.08f);
        // A second, narrow collider puts the ghost in the blast twice over; its health going from
        // 2 to 1 shows it is hurt only once.
        ghost.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.3f, 1);
        player.Params.SetParam("Bomb", 1);
        Harness.Frames(1);
        Harness.Frames(1, KeyCode.E);
        Harness.Frames(55);
        Assert.Equal(1, ghost.Health);
        Assert.Equal(uint.MaxValue, Map("Walls Overlay").GetTileData(417, 416));
    }

    [Fact]
    public void ProjectileHit()
    {
        Harness.Start(1);
        var player = Player();
        var ghost = Ghost(player, 2.5f, 0.08f);   // the listener is on the player
        Harness.Spawn(Assets.Coins, player.transform.position + new Vector3(0.25f, 0.08f));   // collectibles let it through
        Harness.Frames(1, KeyCode.RightArrow);
        var bolt = Shots(player).Single();
        // Waits up to 100 frames for the hit, then two more frames so the bolt can stop and start
        // growing.
        for (int i = 0; i < 100 && ghost.Health == 2; ++i) Harness.Frames(1);
        Harness.Frames(2);
        Assert.Equal(1, ghost.Health);
        Assert.Equal(Vector3.zero, bolt.GetComponent<Rigidbody>().velocity);
        Assert.True(bolt.transform.localScale.x > 1.2f);   // dying growth
        // The hit sound plays on a temporary one-shot source; the ghost is about 2.5 from the
        // player, between the 1 and 4 bounds, so the volume lies strictly between 0 and 0.3.
        var sound = Object.FindObjectsOfType<AudioSource>().Single(s => s.name == "One shot audio");
        Assert.Equal("Hit", sound.clip.name);
        Assert.InRange(sound.volume, 0.05f, 0.25f);   // 0.3 within 1, 0 past 4
        // Ten more frames let the dying time end, and then the bolt is destroyed.
        Harness.Frames(10);
        Assert.True(bolt == null);
    }

    [Fact]
    public void ABoltThatHitsNothingDiesOnceWithOneDeadFx()
    {
        Harness.Start(1);
        var player = Player();
        Harness.Frames(1, KeyCode.RightArrow);
        var bolt = Shots(player).Single();
        // Instances are named after their prefab with "(Clone)" appended, which is how the dead
        // effect is found.
        string deadFx = bolt.DeadFx.name + "(Clone)";
        Harness.Frames(105);   // past its TimeToLive of 2 s
        // Exactly one dead effect shows that dying starts only once.
        Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == deadFx);
        Assert.Equal(Vector3.zero, bolt.GetComponent<Rigidbody>().velocity);
        Harness.Frames(8);   // its DyingTime, 0.2 s
        Assert.True(bolt == null);
    }

    [Fact]
    public void FireBall()
    {
        Harness.Start(1);
        var player = Player();
        // The ghosts are stacked 0.3 apart above the impact point: one hit directly, one in
        // half-damage range, one out of range.
        var hit = Ghost(player, 0.4f, 0.08f);
        var near = Ghost(player, 0.4f, 0.38f);
        var far = Ghost(player, 0.4f, 0.68f);
        // A frame so the ghosts exist first; hit is raised to 3 health so the full damage of 2
        // leaves it alive and readable.
        Harness.Frames(1);
        hit.MaxHealth = 3;
        hit.SetHealth(3);
        Cast(KeyCode.Alpha2, KeyCode.RightArrow);
        Harness.Frames(20);
        Assert.Equal(1, hit.Health);   // full damage, 2
        Assert.Equal(1, near.Health);   // half
        Assert.Equal(2, far.Health);
        Assert.Equal(4, player.HealthBhv.Health);   // the caster is spared
        Assert.True(hit.transform.position.x > player.transform.position.x + 0.45f);   // pushed on, 0.08
        Assert.True(near.transform.position.y > player.transform.position.y + 0.43f);   // pushed away
    }

    [Fact]
    public void LightningBolt()
    {
        Harness.Start(1);
        var player = Player();
        // Walls in the row above the player, at columns 415 and 416, block sight to the ghost at
        // -0.3, 0.6.
        Wall(415, 417);
        Wall(416, 417);
        var ghosts = new[] { Ghost(player, 0.8f, 0), Ghost(player, 1.6f, 0), Ghost(player, 2.4f, 0), Ghost(player, 3.2f, 0),
            Ghost(player, -0.3f, 0.6f), Ghost(player, 0, -1.2f) };   // a chain of 3 links and one past them, one behind a wall, one out of range
        Harness.Frames(1);
        foreach (var ghost in ghosts)
        {
            // Health 4 keeps every ghost alive, so the damage from each link can be read.
            ghost.MaxHealth = 4;
            ghost.SetHealth(4);
        }
        Cast(KeyCode.Alpha3, KeyCode.UpArrow);
        Harness.Frames(2);
        // Damage halves along the chain, 2 then 1 then 0.5; the fourth ghost, the one behind the
        // wall and the far one keep 4.
        Assert.Equal(new[] { 2f, 3f, 3.5f, 4f, 4f, 4f }, ghosts.Select(g => g.Health));
        var fx = Object.FindObjectsOfType<LightningBoltFx>();
        // One effect per link of the chain.
        Assert.Equal(3, fx.Length);
        Assert.Contains(fx, f => f.Source == ghosts[1].transform && f.Target == ghosts[2].transform);
    }

    [Fact]
    public void MagicShield()
    {
        Harness.Start(1);
        var player = Player();
        var health = player.HealthBhv;
        // Alpha4 selects the shield, Up casts it, and one more frame lets it take effect.
        Cast(KeyCode.Alpha4, KeyCode.UpArrow);
        Harness.Frames(1);
        player.Mana = 3;
        health.ApplyHealthModifier(-1);   // paid from mana, twice the damage
        Assert.Equal(4, health.Health);
        Assert.Equal(1, player.Mana);
        health.ApplyHealthModifier(-3);   // mana 1 pays for 0.5, lets 2.5 through
        Assert.Equal(1.5f, health.Health);
        Assert.Equal(0, player.Mana);
        health.ApplyHealthModifier(-1);   // no mana left: all goes through
        Assert.Equal(0.5f, health.Health);
        Assert.Equal(0, player.Mana);
    }

    [Fact]
    public void ShieldEndsAfterItsDurationTheSecondToo()
    {
        Harness.Start(1);
        var player = Player(20);
        var health = player.HealthBhv;
        for (int i = 0; i < 2; ++i)
        {
            Cast(KeyCode.Alpha4, KeyCode.UpArrow);
            Harness.Frames(248);   // Duration 5 s
            Assert.NotNull(Object.FindObjectOfType<MagicShield>());
            // Four frames later the shield is gone; the second round shows a second cast ends on
            // time too.
            Harness.Frames(4);
            Assert.Null(Object.FindObjectOfType<MagicShield>());
            // With mana refilled, a shield still drawing on it would show up as a drop in mana.
            player.Mana = 10;
            health.ApplyHealthModifier(-1);   // hits health again
            // Health starts at 4 and loses 1 each round: 3, then 2.
            Assert.Equal(3 - i, health.Health);
            Assert.Equal(10, player.Mana);
        }
    }

    [Fact]
    public void ASecondBombWaitsItsFullFuse()
    {
        Harness.Start(1);
        var player = Player();
        player.Params.SetParam("Bomb", 2);
        for (int i = 0; i < 2; ++i)
        {
            Harness.Frames(1, KeyCode.E);
            var bomb = Object.FindObjectOfType<BombBehaviour>();
            // 45 frames after the drop the bomb still exists and 60 frames after it the bomb is
            // gone, for the second bomb as well as the first.
            Harness.Frames(45);
            Assert.True(bomb);
            Harness.Frames(15);
            Assert.True(bomb == null);
        }
    }

    [Fact]
    public void AutoAim()
    {
        Harness.Start(1);
        // The setting is stored before Player's one-frame wait, so auto-aim is on by the check
        // below.
        PlayerPrefs.SetString("AutoAiming", "On");
        var player = Player(10, 20);
        Assert.True(player.AutoAimingOn);
        // A wall column just left of the player, between it and the nearest ghost.
        for (int y = 415; y < 418; ++y) Wall(415, y);
        Ghost(player, -0.6f, 0);   // nearest, behind the wall
        Ghost(player, 0, 1f);     // nearest in sight
        Ghost(player, 1.5f, 0);
        Harness.Frames(12);
        // LeftControl fires at the auto-aim target; even with the 20 degree spread, a y above 0.93
        // shows the shot went up at the ghost in sight, not at the nearer one behind the wall.
        Harness.Frames(1, KeyCode.LeftControl);
        Assert.True(Shots(player).Single().Direction.y > 0.93f);
    }
}
