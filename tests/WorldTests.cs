// The world: pickups, shop, altars, exit, doors, chests, containers, spawners, traps, teleports.
using System.Linq;
using CreativeSpore.GhostMansion;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the mansion's world objects by spawning item prefabs or tileset tile prefabs at or near
/// Spot, where Player parks the player at rest, and then stepping frames through Harness. The tests
/// cover pickups and the HUD counters, the shop, book altars and the exit portal, doors, chests,
/// breakable pots, ghost spawners and spawn weights, spikes and webs, and teleports. Every test
/// calls Player first, and Player restarts the scene, so no test sees another's objects.
/// Collectible counts are read from the player's Params under the eCollectibleType name, with 0
/// when absent, and HUD counters are read from Text components found by object name.
/// </summary>
public class WorldTests
{
    /// <summary>
    /// Every object in these tests is placed at or around this point.
    /// </summary>
    static readonly Vector3 Spot = new Vector3(100, 100, 0);

    // The mansion loaded, its player moved to an empty far spot and at rest.
    static PlayerBehaviour Player()
    {
        Harness.Start(1);
        Harness.Frames(1);
        var player = Object.FindObjectOfType<PlayerBehaviour>();
        player.transform.position = Spot;
        // With zero velocity the player meets spawned items and tiles without drifting.
        player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        return player;
    }

    /// <summary>
    /// Spawns the prefab of a tileset tile by index, so a door, chest or trap is a standalone
    /// object rather than a tile painted into a map.
    /// </summary>
    static GameObject Tile(int id, Vector3 pos) { return Harness.Spawn(Assets.Tileset.Tiles[id].prefab, pos); }
    static int Param(PlayerBehaviour p, eCollectibleType t) { return p.Params.GetIntParam(t.ToString(), 0); }
    static string Text(string name) { return GameObject.Find(name).GetComponent<UnityEngine.UI.Text>().text; }

    [Fact]
    public void PickUpItems()
    {
        var player = Player();
        float maxHealth = player.HealthBhv.MaxHealth;
        // All six items spawn on the player at once and are collected within 40 frames.
        foreach (var item in new[] { Assets.Coins, Assets.KeyItem, Assets.BombItem, Assets.Heart, Assets.ManaCauldron, Assets.Books[0] })
            Harness.Spawn(item, Spot);
        Harness.Frames(40);
        Assert.Equal(1, Param(player, eCollectibleType.Coins));
        Assert.Equal(1, Param(player, eCollectibleType.BlueKey));
        Assert.Equal(1, Param(player, eCollectibleType.Bomb));
        Assert.Equal(1, Param(player, eCollectibleType.RedBook));
        // The heart raises max health by 1 and refills health to that new maximum.
        Assert.Equal(maxHealth + 1, player.HealthBhv.MaxHealth);
        Assert.Equal(player.HealthBhv.MaxHealth, player.HealthBhv.Health);
        Assert.Equal(12, player.ManaMax);
        // HUD counters use two digits, so one item reads x01.
        Assert.Equal("x01", Text("Keys"));
        Assert.Equal("x01", Text("Bombs"));
        Assert.Equal("x01", Text("Coins"));

        player.HealthBhv.ApplyHealthModifier(-1);
        player.Mana = 0;
        Harness.Spawn(Assets.HealthVial, Spot);
        Harness.Spawn(Assets.ManaVial, Spot);
        Harness.Frames(30);
        // After losing 1 health, the health vial gives back 0.5 of it; from 0 mana, the mana vial
        // together with regeneration brings mana to between 5 and 6.
        Assert.Equal(player.HealthBhv.MaxHealth - 0.5f, player.HealthBhv.Health);
        Assert.InRange(player.Mana, 5, 6);
    }

    [Fact]
    public void BuyInTheShop()
    {
        var player = Player();
        player.Params.SetParam("Coins", 3);
        Harness.Spawn(Assets.Shop, Spot - new Vector3(2 * Assets.Cell, 0, 0));   // the bomb (price 2) on the player
        Harness.Frames(5);
        // 3 coins minus the price of 2 leaves 1 coin, and the bomb is bought.
        Assert.Equal(1, Param(player, eCollectibleType.Coins));
        Assert.Equal(1, Param(player, eCollectibleType.Bomb));
        Assert.Equal(Assets.Clip("Pickup"), AudioSource.LastPlayedClip);
        Assert.Equal("x01", Text("Coins"));
    }

    [Fact]
    public void ShopRefusesWhenCoinsAreShort()
    {
        var player = Player();
        player.Params.SetParam("Coins", 1);
        var shop = Harness.Spawn(Assets.Shop, Spot - new Vector3(2 * Assets.Cell, 0, 0));
        // The shop bomb is kept so the test can check it stays in place and can still be bought.
        var bomb = shop.transform.Find("ShopBomb").gameObject;
        Harness.Frames(5);
        Assert.Equal(Assets.Clip("CantBuy"), AudioSource.LastPlayedClip);
        Assert.Equal(1, Param(player, eCollectibleType.Coins));
        Assert.Equal(0, Param(player, eCollectibleType.Bomb));
        Assert.True(bomb.activeInHierarchy && bomb.GetComponent<Collider>().enabled);
    }

    [Fact]
    public void DeliverBooks()
    {
        var player = Player();
        player.Params.SetParam("BlueBook", 1);
        var altar = Harness.Spawn(Assets.Altars[1], Spot);
        Harness.Frames(2);
        Assert.Equal(0, Param(player, eCollectibleType.BlueBook));
        // Unity's bool conversion of an object is false once it is destroyed, so the altar was
        // used up.
        Assert.False(altar);
        var fx = Object.FindObjectsOfType<FxBehaviour>().Where(f => f.name.StartsWith("AltarFx")).ToArray();
        Assert.Single(fx);
        var color = fx[0].GetComponent<SpriteRendererAnimator>().SpriteRenderer.color;
        // Only rgb is compared, so the alpha of the effect does not matter.
        Assert.Equal(Color.blue, new Color(color.r, color.g, color.b));
    }

    [Fact]
    public void ExitTheMansion()
    {
        var player = Player();
        // No exit spawner while any altar remains.
        Assert.False(GameObject.Find("ExitPortalSpawner"));
        foreach (var altar in Object.FindObjectsOfType<BookCircleBehaviour>()) Object.Destroy(altar.gameObject);
        // Once all altars are destroyed, the portal appears within 60 frames.
        Harness.Frames(60);
        var portal = Object.FindObjectOfType<ExitPortal>();
        Assert.True(portal);
        player.Mana = 10;
        player.transform.position = portal.transform.position;
        Harness.Frames(100);
        // Standing in the portal costs mana: from 10 to between 7 and 8.5 over 100 frames, while
        // the loaded level changes to 1 and later to 3.
        Assert.InRange(player.Mana, 7, 8.5f);
        Assert.Equal(1, Application.loadedLevel);
        Harness.Frames(40);
        Assert.Equal(3, Application.loadedLevel);
    }

    [Fact]
    public void AfterKeyMTheExitStaysShutUntilTheNewAltarsAreGone()
    {
        Player();
        // After M the spawner is still absent 60 frames later; destroying every altar found at
        // that point lets it appear within two frames.
        Harness.Frames(1, KeyCode.M);
        Harness.Frames(60);
        Assert.False(GameObject.Find("ExitPortalSpawner"));
        foreach (var altar in Object.FindObjectsOfType<BookCircleBehaviour>()) Object.Destroy(altar.gameObject);
        Harness.Frames(2);
        Assert.True(GameObject.Find("ExitPortalSpawner"));
    }

    [Fact]
    public void OpenDoors()
    {
        var player = Player();
        // A plain door a quarter unit to the right and a locked door a quarter unit to the left.
        var door = Tile(Assets.Door, Spot + new Vector3(0.25f, 0, 0));
        var locked = Tile(Assets.LockedDoor, Spot + new Vector3(-0.25f, 0, 0));
        // Walking into the plain door opens it: its collider turns off and it shows the open
        // sprite.
        Harness.Frames(20, KeyCode.D);
        Assert.False(door.GetComponent<Collider>().enabled);
        Assert.Equal(Assets.Sprite("DoorOpen"), door.GetComponent<SpriteRenderer>().sprite);
        player.transform.position = Spot;
        Harness.Frames(20, KeyCode.A);
        // Without a key the locked door stays shut.
        Assert.True(locked.GetComponent<Collider>().enabled);
        // With two keys the locked door opens and one key is spent, leaving 1.
        player.Params.SetParam("BlueKey", 2);
        player.transform.position = Spot;
        Harness.Frames(20, KeyCode.A);
        Assert.False(locked.GetComponent<Collider>().enabled);
        Assert.Equal(1, Param(player, eCollectibleType.BlueKey));
        Assert.Equal("x01", Text("Keys"));
    }

    [Fact]
    public void CounterDoorNeedsKeysWithoutSpendingThem()
    {
        var player = Player();
        var door = Tile(Assets.CounterDoor, Spot + new Vector3(0.25f, 0, 0));
        player.Params.SetParam("BlueKey", 4);
        Harness.Frames(20, KeyCode.D);
        Assert.True(door.GetComponent<Collider>().enabled);
        // The door shows 5, the number of keys it needs, and stays shut with 4; with 5 it opens
        // and the player keeps all 5.
        Assert.Equal("5", door.GetComponentInChildren<UnityEngine.UI.Text>().text);
        player.Params.SetParam("BlueKey", 5);
        player.transform.position = Spot;
        Harness.Frames(20, KeyCode.D);
        Assert.False(door.GetComponent<Collider>().enabled);
        Assert.Equal(5, Param(player, eCollectibleType.BlueKey));
    }

    /// <summary>
    /// Counts the collectibles within 0.5 of a position.
    /// </summary>
    static int ItemsNear(Vector3 pos) { return Object.FindObjectsOfType<CollectibleBehaviour>().Count(c => Vector3.Distance(c.transform.position, pos) < 0.5f); }

    [Fact]
    public void OpenChests()
    {
        var player = Player();
        var chest = Tile(Assets.Chest, Spot + new Vector3(0.25f, 0, 0));
        Harness.Frames(15, KeyCode.D);
        Assert.Equal(Assets.Sprite("ChestOpen"), chest.GetComponent<SpriteRenderer>().sprite);
        // Opening the chest drops 2 items near it; walking into it again adds none.
        Assert.Equal(2, ItemsNear(chest.transform.position));
        player.transform.position = Spot;
        Harness.Frames(15, KeyCode.D);
        Assert.Equal(2, ItemsNear(chest.transform.position));
    }

    [Fact]
    public void BreakContainers()
    {
        var player = Player();
        player.Mana = 10;
        var pot = Tile(Assets.Pot, Spot + new Vector3(0.5f, 0, 0));
        var sprite = pot.GetComponent<SpriteRenderer>();
        // The first bolt cracks the pot and the second one breaks it.
        Harness.Frames(1, KeyCode.RightArrow);
        Harness.Frames(20);
        Assert.Equal(Assets.Sprite("PotCracked"), sprite.sprite);
        Harness.Frames(1, KeyCode.RightArrow);
        Harness.Frames(12);
        Assert.Equal(Assets.Sprite("PotBroken"), sprite.sprite);
        var alphas = new System.Collections.Generic.HashSet<float>();
        // Over these 15 frames the broken pot's alpha takes exactly two values, so it blinks.
        for (int i = 0; i < 15; ++i) { Harness.Frames(1); alphas.Add(sprite.color.a); }
        Assert.Equal(2, alphas.Count);
        Assert.Equal(0, ItemsNear(pot.transform.position));
        Harness.Frames(15);
        // pot && pot.activeSelf is false whether the pot was destroyed or only deactivated; in its
        // place lies one item.
        Assert.False(pot && pot.activeSelf);
        Assert.Equal(1, ItemsNear(pot.transform.position));
    }

    [Fact]
    public void SpawnThings()
    {
        Player();
        // Exactly one container in the mansion has a single spawn point whose only object is the
        // mana cauldron.
        var hiding = Object.FindObjectsOfType<ContainerController>().Select(c => c.GetComponent<SpawnContainer>().SpawnPoints)
            .Where(p => p.Count == 1 && p[0].spawnObjects.Count == 1 && p[0].spawnObjects[0].prefab == Assets.ManaCauldron);
        Assert.Single(hiding);

        // The mansion's own generators are turned off, so only the new spawner adds ghosts near
        // Spot.
        foreach (var g in Object.FindObjectsOfType<SpawnGenerator>()) g.enabled = false;
        var spawner = Tile(Assets.GhostSpawner, Spot);
        spawner.GetComponent<SpawnGenerator>().CreationDelay = 0.5f;
        System.Func<int> ghosts = () => Object.FindObjectsOfType<CreatureController>().Count(c => Vector3.Distance(c.transform.position, Spot) < 1);
        Harness.Frames(20);
        // At most one ghost after 20 frames, two after 150 more, and by then the spawner's
        // renderer is hidden.
        Assert.InRange(ghosts(), 0, 1);
        Harness.Frames(150);
        Assert.Equal(2, ghosts());
        Assert.False(spawner.GetComponent<Renderer>().enabled);
    }

    [Fact]
    public void AGhostAtZeroHealthGoesAndItsSpawnerRefills()
    {
        Player();
        Tile(Assets.GhostSpawner, Spot).GetComponent<SpawnGenerator>().CreationDelay = 0.5f;
        System.Func<CreatureController[]> ghosts = () => CreatureController.Instances.Where(c => Vector3.Distance(c.transform.position, Spot) < 1).ToArray();
        Harness.Frames(150);
        var ghost = ghosts()[0];
        // -2 takes a ghost from 2 health to 0, and one frame later it is destroyed.
        ghost.GetComponent<HealthBehaviour>().ApplyHealthModifier(-2);
        Harness.Frames(1);
        Assert.True(ghost == null);
        Assert.Single(ghosts());
        // Within 30 frames the spawner replaces it, bringing the count back to two.
        Harness.Frames(30);
        Assert.Equal(2, ghosts().Length);
    }

    [Fact]
    public void SpawnProbabilitiesAreNormalisedBySum()
    {
        Player();
        var point = Assets.Tileset.Tiles[Assets.Pot].prefab.GetComponent<SpawnContainer>().SpawnPoints[0];   // 0.5, 0.2, 0.2, 0.3
        // The weights sum to 1.2, so the expected shares are 0.5/1.2 ≈ 0.42 for coins, 0.3/1.2 =
        // 0.25 for bombs and 0.2/1.2 ≈ 0.17 for mana vials, each inside its range.
        var picks = Enumerable.Range(0, 3000).Select(i => point.GetRandomPrefab()).ToList();
        Assert.InRange(picks.Count(p => p == Assets.Coins) / 3000f, 0.38f, 0.45f);
        Assert.InRange(picks.Count(p => p == Assets.BombItem) / 3000f, 0.22f, 0.28f);
        Assert.InRange(picks.Count(p => p == Assets.ManaVial) / 3000f, 0.14f, 0.19f);
    }

    [Fact]
    public void Traps()
    {
        var player = Player();
        float health = player.HealthBhv.Health;
        var spikes = Tile(Assets.Spikes, Spot);   // column 416: up 2.4 s after start for 0.4 s
        var sprite = spikes.GetComponent<SpriteRenderer>();
        // At 110 frames the spikes are still down; by 140 they are up and have taken 0.5 health;
        // by 170 they are down again with no second hit.
        Harness.Frames(110);
        Assert.Equal(Assets.Sprite("Spikes"), sprite.sprite);
        Assert.Equal(health, player.HealthBhv.Health);
        Harness.Frames(30);
        Assert.Equal(Assets.Sprite("SpikesUp"), sprite.sprite);
        Assert.Equal(health - 0.5f, player.HealthBhv.Health);
        Harness.Frames(30);
        Assert.Equal(Assets.Sprite("Spikes"), sprite.sprite);
        Assert.Equal(health - 0.5f, player.HealthBhv.Health);
        Object.Destroy(spikes);

        player.transform.position = Spot;
        Harness.Frames(10, KeyCode.D);
        // Distance walked in 10 frames with nothing in the way.
        float free = player.transform.position.x - Spot.x;
        Harness.Spawn(Assets.Tileset.Tiles[Assets.Web].prefab, Spot);
        player.transform.position = Spot;
        player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Harness.Frames(10, KeyCode.D);
        float webbed = player.transform.position.x - Spot.x;
        // On the web the player must still move, but at most 60 percent as far.
        Assert.InRange(webbed, 0.01f, free * 0.6f);
    }

    [Fact]
    public void Teleport()
    {
        var player = Player();
        player.Mana = 10;
        var door = Tile(Assets.Teleport, Spot);
        Tile(Assets.Teleport, Spot + new Vector3(3, 0, 0));
        // After 100 frames on the first teleport the player has not moved; 30 frames later it is
        // over 1 away, within 0.1 of the other teleport, with mana down from 10 to between 7 and
        // 8.5.
        Harness.Frames(100);
        Assert.Equal(Spot, player.transform.position);
        Harness.Frames(30);
        Assert.InRange(player.Mana, 7, 8.5f);
        Assert.True(Vector3.Distance(player.transform.position, Spot) > 1);
        Assert.Contains(Object.FindObjectsOfType<TeleportingDoor>(), d => d.gameObject != door && Vector3.Distance(d.transform.position, player.transform.position) < 0.1f);
    }
}
