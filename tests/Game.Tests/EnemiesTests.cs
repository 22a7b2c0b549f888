// Tests of the "enemies" area: enemies, AI, spawners, patrols and loot.
using System.Collections.Generic;
using System.Linq;
using RenleTra;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests enemy components inside the EngineTest harness: each test builds objects with Make, Child
/// or Build, advances time with Frames or Seconds, then checks positions, counts, hit points and
/// events, and usually ends with NoErrors. EnemiesTests covers components that need no game scene,
/// and it provides the Route and Visits helpers that EnemiesSceneTests also calls to lay out patrol
/// points and record the order they are reached. EnemiesSceneTests first builds the playing scene
/// through Bank, which sets the shared gp and hero fields, so Bank must run before those fields or
/// GameManager.instance are read. Enemies there come from EnemyPrefab or BossPrefab and are spawned
/// through TrashMan, so release and reuse of pooled copies can be checked. Several tests seed
/// Random for repeatable placement or read private fields by reflection.
/// </summary>
public class EnemiesTests : EngineTest
{
    internal static PatrolRoute Route(params Vector2[] points)
    {
        // The route gets one child transform named "Point" per given position, kept in the order
        // given.
        var route = Make<PatrolRoute>("Route");
        foreach (var p in points) route.patrolPoints.Add(Child(route.gameObject, "Point").transform);
        // Positions are set by index in a second pass, so point i receives points[i] only when
        // patrolPoints starts empty.
        for (int i = 0; i < points.Length; i++) route.patrolPoints[i].position = points[i];
        return route;
    }

    // The route indexes the body passes within radius of, in the order it reaches them.
    internal static List<int> Visits(Transform body, PatrolRoute route, float seconds, float radius)
    {
        var seen = new List<int>();
        // Time goes up in 1/60 s steps, with one frame per step, so seconds = 40 gives about 2400
        // frames.
        for (float t = 0; t < seconds; t += 1f / 60f)
        {
            Frames(1);
            int near = route.GetClosestPatrolPoint(body.position);
            // Only the closest point counts, and only while the body is inside radius of it. A
            // point equal to the last one recorded is skipped, so lingering near point 0 for many
            // frames adds 0 once, while a lap 0,1,2,3 and back to 0 still records the return.
            if ((route.patrolPoints[near].position - body.position).magnitude < radius && (seen.Count == 0 || seen[^1] != near))
                seen.Add(near);
        }
        return seen;
    }

    [Fact]
    public void DestroyObjectRemovesItselfAfterItsDelay()
    {
        var go = Make("Smoke", default, typeof(DestroyObject));
        // A half-second delay: the object must still exist after 0.4 s and be gone after 0.6 s.
        go.GetComponent<DestroyObject>().delay = 0.5f;
        Seconds(0.4f);
        // Unity overloads == so that a destroyed object compares equal to null, which is why these
        // checks use == null rather than Assert.Null.
        Assert.True(go != null);
        Seconds(0.2f);
        Assert.True(go == null);
    }

    [Fact]
    public void MonsterSpawnerRefillsWhenAMonsterEndsItsLife()
    {
        var prefab = EngineLoop.NewPrefab("Monster");
        prefab.AddComponent<Monster>().SecondsToLive = 1f;
        var spawner = Make<MonsterSpawner>("Spawner", new Vector3(2, 3));
        spawner.monsterPrefab = prefab;
        spawner.maxMonsters = 2;
        // With a 0.1 s interval and a cap of 2, half a second is enough for both monsters to
        // appear, each at the spawner's own position (2,3).
        spawner.spawnInterval = 0.1f;

        Seconds(0.5f);
        var monsters = Object.FindObjectsOfType<Monster>();
        Assert.Equal(2, monsters.Length);
        Assert.Equal(new Vector3(2, 3), monsters[0].transform.position);
        Seconds(0.75f); // the first monster's life is over, a new one takes its place
        // The first monster, with its one-second life, has been destroyed by 1.25 s, and the count
        // is back at 2, so the freed slot was filled again.
        Assert.True(monsters[0] == null);
        Assert.Equal(2, Object.FindObjectsOfType<Monster>().Length);
        NoErrors();
    }

    [Fact]
    public void PatrolCarDrivesItsRoutePointsInOrder()
    {
        // An 8 by 8 square with corners in order; the car starts at (-1,-2), off the route.
        var route = Route(new Vector2(0, 0), new Vector2(8, 0), new Vector2(8, 8), new Vector2(0, 8));
        var car = Make("PatrolCar", new Vector3(-1, -2), typeof(Rigidbody2D)).AddComponent<PatrolCar>();
        var rb = car.GetComponent<Rigidbody2D>();
        // Linear and angular drag damp the body so it can slow into each point's 0.7 radius
        // instead of sliding past.
        rb.drag = 2f;
        rb.angularDrag = 2f;
        car.speed = 10f;
        car.pointRadius = 0.7f;
        car.Init(route);

        var seen = Visits(car.transform, route, 40f, car.pointRadius);
        // The failure message prints the recorded indexes.
        Assert.True(seen.Count >= 5, string.Join(",", seen));
        // The car goes 0,1,2,3 and then back to 0, so the route loops instead of reversing
        // (compare the pingPong route below).
        Assert.Equal(new[] { 0, 1, 2, 3, 0 }, seen.Take(5));
        NoErrors();
    }

    [Fact]
    public void TurnToTargetFacesItsTarget()
    {
        var turner = Make<TurnToTarget>("Gun");
        // The target sits straight above the gun, which starts at the origin.
        turner.target = Make("Hero", new Vector3(0, 5)).transform;
        Seconds(1f);
        // The gun's right axis, which is the way it faces, must lie within 1 degree of world up.
        Assert.True(Vector3.Angle(turner.transform.right, Vector3.up) < 1f);
    }

    [Fact]
    public void SeekTargetArrivesAtThePlayer()
    {
        var seeker = Make("Seeker", new Vector3(-6, 0), typeof(Rigidbody2D)).AddComponent<SeekTarget>();
        seeker.playerGO = Make("Hero", new Vector3(4, 3));
        Seconds(10f); // it swings past the player and settles on it
        // From (-6,0) to (4,3) is about 10.4 units. The test checks both that it ends within 0.2
        // units and that its speed is under 0.2, so it must come to rest rather than pass through.
        Assert.True(Vector3.Distance(seeker.transform.position, new Vector3(4, 3)) < 0.2f);
        Assert.True(seeker.GetComponent<Rigidbody2D>().velocity.magnitude < 0.2f);
    }

    [Fact]
    public void RoomGeneratorSwitchesItsColliderOff()
    {
        var room = Make("Room", default, typeof(BoxCollider2D), typeof(RoomGenerator));
        // The collider is already off when Make returns, before any frame has run.
        Assert.False(room.GetComponent<BoxCollider2D>().enabled);
        // The spawn rules set on a prefab are kept in its copies.
        room.GetComponent<RoomGenerator>().rules = new[] { new RoomGenerator.ObjRules { seedType = RoomGenerator.ObjRules.SeedType.CIRCLE, circleRadius = 2 } };
        // Instantiate copies the serialized rules; Single also checks that exactly one rule came
        // across.
        var copy = Object.Instantiate(room).GetComponent<RoomGenerator>();
        Assert.Equal(2f, copy.rules.Single().circleRadius);
    }

    [Fact]
    public void BordersColliderRemovesTheCollidersItOverlaps()
    {
        var border = Make("Border", default, typeof(PolygonCollider2D), typeof(BordersCollider));
        // A 4 by 4 square centered on the border object.
        border.GetComponent<PolygonCollider2D>().points = new[] { new Vector2(-2, -2), new Vector2(2, -2), new Vector2(2, 2), new Vector2(-2, 2) };
        // The crate at (1,1) lies inside the square; the wall at (9,9) lies outside.
        var inside = Make("Crate", new Vector3(1, 1), typeof(BoxCollider2D), typeof(Rigidbody2D));
        var outside = Make("Wall", new Vector3(9, 9), typeof(BoxCollider2D));
        // SendMessage calls RemoveColliders by name on the border's components.
        border.SendMessage("RemoveColliders");
        // Both the collider and the Rigidbody2D are stripped from the object inside.
        Assert.True(inside.GetComponent<BoxCollider2D>() == null && inside.GetComponent<Rigidbody2D>() == null);
        Assert.True(outside.GetComponent<BoxCollider2D>() != null);
        // The border keeps its own polygon collider.
        Assert.True(border.GetComponent<PolygonCollider2D>() != null);
    }

    [Fact]
    public void CreatePrefabSpawnsOnAwakeOnEnableOrOnlyOnReEnable()
    {
        // Each creator gets its own prefab named after it, so the three creators' copies can be
        // counted apart.
        GameObject Maker(string name, CreatePrefab.CreateType type) =>
            Build<CreatePrefab>(name, c => { c.prefab = EngineLoop.NewPrefab(name + "Smoke"); c.createType = type; }, new Vector3(2, 1)).gameObject;
        // Copies are found by Unity's "(Clone)" suffix on instantiated names.
        int Count(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.name == name + "Smoke(Clone)");
        var awake = Maker("A", CreatePrefab.CreateType.ON_AWAKE);
        var enable = Maker("E", CreatePrefab.CreateType.ON_ENABLE);
        var second = Maker("S", CreatePrefab.CreateType.ON_SECONDENABLE);
        // ON_AWAKE has spawned its copy by the time Build returns.
        Assert.Equal(1, Count("A"));
        // ON_ENABLE shows no copy until a short run of frames.
        Assert.Equal(0, Count("E"));
        Seconds(0.1f);
        Assert.Equal(1, Count("E"));
        // ON_SECONDENABLE spawns nothing on its first enable.
        Assert.Equal(0, Count("S"));
        // Each creator is switched off and on once.
        foreach (var go in new[] { awake, enable, second }) { go.SetActive(false); go.SetActive(true); }
        Seconds(0.1f);
        // After the cycle, ON_AWAKE stays at 1, ON_ENABLE adds a second copy, and ON_SECONDENABLE
        // makes its first.
        Assert.Equal(new[] { 1, 2, 1 }, new[] { Count("A"), Count("E"), Count("S") });
        // The copy appears at its creator's position (2,1).
        Assert.Equal(new Vector3(2, 1), GameObject.Find("SSmoke(Clone)").transform.position);
        NoErrors();
    }

    [Fact]
    public void EnemyAIStateMachineStaysIdle()
    {
        var ai = Make<EnemyAI>("Drone", new Vector3(1, 2));
        // The private enterState flag is read by reflection.
        var entering = typeof(EnemyAI).GetField("enterState", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        bool entered = false;
        // The flag is sampled every frame for five frames and ORed, because it may be true only in
        // the frame the state is entered.
        for (int i = 0; i < 5; i++) { Frames(1); entered |= (bool)entering.GetValue(ai); }
        Assert.True(entered); // the machine enters its idle state
        Seconds(2f);
        // After two seconds the drone has not moved from (1,2) and holds no path.
        Assert.Equal(new Vector3(1, 2), ai.transform.position);
        Assert.Empty(ai.Path);
        // Disabling the component and running two frames must log no errors.
        ai.enabled = false;
        Frames(2);
        NoErrors();
    }

    /// <summary>
    /// Builds a prefab that waits `wait` seconds and then fades over `fade` seconds.
    /// </summary>
    static GameObject Fader(string name, float wait, float fade, bool drop = false)
    {
        var prefab = EngineLoop.NewPrefab(name);
        var sr = prefab.AddComponent<SpriteRenderer>();
        var d = prefab.AddComponent<Despawner>();
        d.secBeforeDissapear = wait;
        d.dissapearDuration = fade;
        // _isDrop is taken from OnlyFading's fields and set on the Despawner. FieldInfo.SetValue
        // accepts that only if Despawner derives from OnlyFading.
        typeof(OnlyFading).GetField("_isDrop", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(d, drop);
        return prefab;
    }

    [Fact]
    public void DespawnerFadesAPooledObjectBackIntoThePool()
    {
        // Waits 0.2 s, then fades for 0.2 s.
        var prefab = Fader("Smoke", 0.2f, 0.2f);
        var smoke = TrashMan.SafeSpawn(prefab, Vector3.zero, Quaternion.identity, 1);
        var sr = smoke.GetComponent<SpriteRenderer>();
        Seconds(0.3f);
        // At 0.3 s the fade is about halfway (0.1 of 0.2 s), so the alpha should be near 0.5.
        Assert.InRange(sr.color.a, 0.3f, 0.7f);
        Seconds(0.2f);
        // After 0.5 s the object is deactivated rather than destroyed, and its alpha is reset to 1
        // for its next use.
        Assert.True(smoke != null && !smoke.activeSelf);
        Assert.Equal(1f, sr.color.a);
        // Spawning the prefab again hands back the same pooled instance.
        Assert.Same(smoke, TrashMan.SafeSpawn(prefab, Vector3.zero, Quaternion.identity, 1));
        Seconds(0.5f);
        // After 0.5 s more, longer than wait plus fade (0.4 s), it is inactive again, so the timer
        // restarts on each spawn.
        Assert.False(smoke.activeSelf);
        NoErrors();
    }

    [Fact]
    public void DespawnerLeavesADropAloneWhileTheGameIsPaused()
    {
        // The game is paused before the drop exists.
        Singleton<GameSettings>.Instance.SetPause(true);
        var drop = Object.Instantiate(Fader("Coin", 0.1f, 0.1f, drop: true));
        // With the pool off, an expired copy is destroyed, so expiry shows up as the object
        // becoming null.
        drop.GetComponent<Despawner>().useObjectPool = false;
        Seconds(0.5f);
        // Half a second is well past 0.1 + 0.1 s, yet the paused drop is still there and active.
        Assert.True(drop != null && drop.activeSelf);
        Singleton<GameSettings>.Instance.SetPause(false);
        var later = Object.Instantiate(Fader("Coin", 0.1f, 0.1f, drop: true));
        later.GetComponent<Despawner>().useObjectPool = false;
        Seconds(0.5f);
        // Once the game is unpaused, a fresh drop expires and is destroyed within the same half
        // second.
        Assert.True(later == null);
    }

    [Fact]
    public void PatrolCarAIFindsPathsToItsPointsAndPingPongs()
    {
        var grid = Make<Pathfinder2D>("Pathfinder");
        // The grid spans (-5,-5) to (15,15), which covers every point of the route.
        grid.MapStartPosition = new Vector2(-5, -5);
        grid.MapEndPosition = new Vector2(15, 15);
        // The block at (5,0) sits on the straight line from point 0 to point 1, so the car must
        // path around it.
        Make("Block", new Vector3(5, 0), typeof(BoxCollider2D));
        var route = Route(new Vector2(0, 0), new Vector2(10, 0), new Vector2(10, 8));
        // With pingPong the expected order is 0,1,2,1,0: the car reverses at the last point
        // instead of jumping back to the first.
        route.pingPong = true;
        var car = Make("PatrolCar", new Vector3(-1, -1), typeof(Rigidbody2D)).AddComponent<PatrolCarAI>();
        car.GetComponent<Rigidbody2D>().drag = 3f;
        car.Speed = 20f;
        car.rotateDamping = 8f;
        car.Init(route);
        var seen = Visits(car.transform, route, 40f, car.patrolPointRadius);
        Assert.Equal(new[] { 0, 1, 2, 1, 0 }, seen.Take(5));
        // The car is destroyed and one frame is run to check that teardown logs no errors.
        Object.Destroy(car.gameObject);
        Frames(1);
        NoErrors();
    }

    [Fact]
    public void PatrolCarAIPushesOnWhenItsHeadingCrossesNorth()
    {
        var grid = Make<Pathfinder2D>("Pathfinder");
        grid.MapStartPosition = new Vector2(-5, -5);
        grid.MapEndPosition = new Vector2(15, 15);
        var car = Make("PatrolCar", default, typeof(Rigidbody2D)).AddComponent<PatrolCarAI>();
        car.transform.rotation = Quaternion.Euler(0, 0, 10); // a little left of north, the point a little right
        car.GetComponent<Rigidbody2D>().drag = 3f;
        car.Speed = 20f;
        // A low rotate damping makes the turn slow, so during these 0.5 s the car is still turning
        // toward (2,12).
        car.rotateDamping = 1f;
        car.Init(Route(new Vector2(2, 12)));
        Seconds(0.5f);
        // Having moved more than 0.08 units shows the car drives forward while it is still
        // turning.
        Assert.True(car.transform.position.magnitude > 0.08f, car.transform.position.ToString()); // it pushes on while it turns
        NoErrors();
    }
}

/// <summary>
/// Each test first calls Bank to build the playing scene, then spawns enemies into it and checks
/// their effect on the hero, the hero's HP and the game's counters.
/// </summary>
public class EnemiesSceneTests : EngineTest
{
    /// <summary>
    /// Set by Bank from the GameSettings singleton after each build: the global game parameters,
    /// and the hero found by gp.heroObjName.
    /// </summary>
    GlobalParams gp;
    GameObject hero;

    /// <summary>
    /// Shorthand for GameScene.Asset, with an optional setup callback.
    /// </summary>
    static T Asset<T>(System.Action<T> setup = null) where T : ScriptableObject => GameScene.Asset(setup);

    // The playing scene (GameScene) with what enemies also meet there: the enemy collection and
    // the enemy generator's settings.
    GameManager Bank(System.Action<GlobalParams> tune = null, System.Action<EnemyGenerator> generator = null)
    {
        // tune runs inside the build callback, so parameter changes are in place before the scene
        // starts.
        var gm = GameScene.Build(g =>
        {
            tune?.Invoke(g);
        });
        gp = Singleton<GameSettings>.Instance.GlobalParams;
        // The hero is located by the object name held in the global params.
        hero = GameObject.Find(gp.heroObjName);
        GameObject.Find("EnemyCollection").AddComponent<EnemyCollection>();
        // The generator callback gets the scene's EnemyGenerator before Start, so spawn distances
        // are set before it runs.
        generator?.Invoke(Object.FindObjectOfType<EnemyGenerator>());
        return GameScene.Start(gm);
    }

    // The first anarchy level spawns these enemies, up to max, one every respawn seconds.
    static System.Action<GlobalParams> Level(int max, float respawn, params BaseEnemy[] enemies) => g =>
    {
        // Only the first level of the easy global map is changed; AddRange keeps any enemies it
        // already lists.
        var level = g.GlobalMapEasyPrefab.levels[0];
        level.enemyInfos.AddRange(enemies.Select(e => new EnemySpawnInfo { enemyPrefab = e.gameObject }));
        // maxEnemies and respawn_time are set through GameScene.Set by field name.
        GameScene.Set(level, "maxEnemies", max);
        GameScene.Set(level, "respawn_time", respawn);
    };

    // The scene's pool holds a bin for this prefab, so it can be spawned by name.
    static void Pool(Component prefab) =>
        Object.FindObjectOfType<TrashMan>().recycleBinCollection.Add(new TrashManRecycleBin { prefab = prefab.gameObject });

    static T[] Active<T>() where T : Component =>
        GameManager.instance.enemyCollection.GetComponentsInChildren<T>().Where(e => e.gameObject.activeInHierarchy).ToArray();

    /// <summary>
    /// Damage 3 and speed 10 are the values the hit-point and bullet-speed checks below rely on.
    /// </summary>
    static WeaponClass Gun(float fireRate = 2f) => Asset<WeaponClass>(w => { w.bulletPrefab = GameScene.BulletPrefab(); w.fireRate = fireRate; w.speed = 10; w.damage = 3; });

    // A dead body prefab whose LootTable drops the given pickups (chance %).
    static GameObject Body(string name, params (GameObject pickup, float chance)[] loot)
    {
        var body = EngineLoop.NewPrefab(name);
        body.AddComponent<SpriteRenderer>();
        // Each (pickup, chance) pair becomes one LootInfo entry, in the order given.
        body.AddComponent<LootTable>().lootInfos = loot.Select(l => new LootInfo(l.pickup, l.chance)).ToList();
        return body;
    }

    // An enemy prefab as the game's are made: body, collider, Enemy-kind component, its weapon and gun spot.
    static T EnemyPrefab<T>(string name, System.Action<T> setup = null) where T : BaseEnemy
    {
        var go = EngineLoop.NewPrefab(name);
        // The "Enemy" tag, a Rigidbody2D, a collider, a "Gun" child with GunObject, and an
        // EnemyWeapon carrying Gun().
        go.tag = "Enemy";
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<BoxCollider2D>();
        Child(go, "Gun", typeof(GunObject));
        go.AddComponent<EnemyWeapon>().weaponClass = Gun();
        var e = go.AddComponent<T>();
        e.deadBodyPrefab = Body(name + "Dead");
        e.lootInfos = new List<LootInfo>();
        // setup runs last, so it can override health and loot set above.
        setup?.Invoke(e);
        return e;
    }

    [Fact]
    public void EnemyFiresAtTheHeroInRangeAndDiesIntoADeadBody()
    {
        Bank();
        var prefab = EnemyPrefab<Enemy>("RiotCop", e => e.health = 10);
        // Rotated 180 degrees, the enemy at (3,0) faces -x.
        var enemy = TrashMan.SafeSpawn(prefab.gameObject, new Vector3(3, 0), Quaternion.Euler(0, 0, 180), 0).GetComponent<Enemy>();
        var hp = GameManager.instance.GetHeroAttribute(ERPGAttributeType.HP);
        Seconds(0.2f);
        // After 0.2 s exactly one bullet exists, parented under the bullet collection.
        var bullet = Object.FindObjectsOfType<Bullet>().Single();
        Assert.True(bullet.transform.parent == GameManager.instance.bulletCollection.transform);
        // Moving in -x at nearly the gun's speed of 10.
        Assert.True(bullet.GetComponent<Rigidbody2D>().velocity.x < -9f);
        Seconds(0.3f);
        // One hit costs the hero the gun's damage of 3.
        Assert.Equal(hp.BaseValue - 3, hp.CurValue);

        float rubles = Singleton<GameSettings>.Instance.heroRubles;
        enemy.makeDamage(4, hero, hero.transform.position);
        // 10 - 4 = 6.
        Assert.Equal(6f, enemy.GetCurHP());
        // The remaining 6 damage brings the enemy to 0 and kills it.
        enemy.makeDamage(6, hero, hero.transform.position);
        Frames(1);
        // The killed enemy is released, not destroyed.
        Assert.False(enemy.gameObject.activeInHierarchy);
        // The kill pays gp.rewardForEnemy rubles.
        Assert.Equal(rubles + gp.rewardForEnemy, Singleton<GameSettings>.Instance.heroRubles);
        var body = GameManager.instance.enemyCollection.transform.Find("RiotCopDead(Clone)");
        Assert.NotNull(body);
        // The dead body appears under the enemy collection at the enemy's position (3,0).
        Assert.Equal(new Vector3(3, 0), body.position);
        Assert.Equal(1, GamerController.Statistics.GetTotalKills());
        NoErrors();
    }

    static GameObject Pickup(string name, string tag = "Untagged")
    {
        var p = EngineLoop.NewPrefab(name);
        p.tag = tag;
        p.AddComponent<SpriteRenderer>();
        return p;
    }

    static Sprite NewSprite(string name)
    {
        var sprite = Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(8, 8));
        sprite.name = name;
        return sprite;
    }

    static T Spawn<T>(T prefab, Vector3 pos) where T : Component => TrashMan.SafeSpawn(prefab.gameObject, pos, Quaternion.identity, 0).GetComponent<T>();

    static ObjectWithHP Crate(string name, float health = 5) => EnemyPrefab<ObjectWithHP>(name, o => o.health = health);

    static Enemy Foe(string name, float health = 5) => EnemyPrefab<Enemy>(name, e => e.health = health);

    [Fact]
    public void KilledEnemiesAreCountedByNameAndRewardExp()
    {
        Bank();
        int exp = GamerController.Session.Exp;
        foreach (var name in new[] { "RiotCop", "PoliceCar", "BBSaucer", "TurretA" })
        {
            // Each enemy has 5 HP, so the single 5-damage hit kills it.
            var o = Spawn(Foe(name), new Vector3(2, 2));
            o.expReward = 7;
            o.makeDamage(5, hero, hero.transform.position);
        }
        Frames(2);
        var stats = Singleton<FenvoLio.SOAStatsAchivesManager>.Instance.GetStatsInfo();
        // The stats text is expected to count each kill under a category picked by the enemy's
        // name, with no alien kill.
        foreach (var line in new[] { "KillEnemy: 1", "DestroyCar: 1", "KillUFO: 1", "DestroyTurret: 1", "KillAlien: 0" }) Assert.Contains(line, stats);
        Assert.Equal(4, GamerController.Statistics.GetTotalKills());
        // Four kills at 7 exp each give 28.
        Assert.Equal(exp + 28, GamerController.Session.Exp);
        NoErrors();
    }

    [Fact]
    public void DeadBodyIsPushedFromTheHitThenSettlesAndCarriesTheEnemysLoot()
    {
        // Mass 1 and no drag let the push show clearly; the body is expected to stop 0.5 s after
        // the hit.
        Bank(g => { g.deadBodyMass = 1; g.deadBodyDrag = 0; g.deadBodyDelayStopMoving = 0.5f; });
        var medkit = Pickup("Medkit");
        // A 100 % medkit in the enemy's loot.
        var enemy = Spawn(EnemyPrefab<Enemy>("RiotCop", e => { e.health = 1; e.lootInfos.Add(new LootInfo(medkit, 100)); }), new Vector3(3, 0));
        Frames(2);
        // The hit comes from the origin with a force of 50, so the body at (3,0) is pushed toward
        // +x.
        enemy.makeDamage(1, hero, Vector3.zero, 50);
        var body = GameManager.instance.enemyCollection.transform.Find("RiotCopDead(Clone)").gameObject;
        var rb = body.GetComponent<Rigidbody2D>();
        Seconds(0.2f);
        // After 0.2 s it is still moving faster than 2 units per second in +x and has passed x =
        // 3.2.
        Assert.True(rb.velocity.x > 2f && body.transform.position.x > 3.2f);
        Seconds(0.4f);
        // By 0.6 s it has stopped, turned kinematic and switched its collider off.
        Assert.Equal(Vector2.zero, rb.velocity);
        Assert.True(rb.isKinematic);
        Assert.False(body.GetComponent<Collider2D>().enabled);
        // Single checks that exactly one pickup dropped.
        var drop = GameManager.instance.pickupCollection.transform.Cast<Transform>().Single();
        Assert.Equal("Medkit(Clone)", drop.name);
        // The body's loot list is empty once its drop has been made.
        Assert.Empty(body.GetComponent<LootTable>().lootInfos);
        NoErrors();
    }

    [Fact]
    public void LootTableRollsEachEntryAroundTheBodyAndPutsUniqueDropsAtTheSetSpot()
    {
        Bank();
        var gold = Pickup("GoldBar", "UniqueDrop");
        // Chances of 100, 0 and 100 %: the ammo never drops.
        var body = Body("VaultDead", (Pickup("Medkit"), 100), (Pickup("Ammo"), 0), (gold, 100));
        Singleton<GameSettings>.Instance.uniqueDropPosition = new Vector3(5, 5);
        var at = new Vector3(-2, 1);
        TrashMan.SafeSpawn(body, at, Quaternion.identity, 0);
        Frames(3);
        // ToDictionary throws on a repeated name, so this also checks that each pickup dropped
        // only once.
        var drops = GameManager.instance.pickupCollection.transform.Cast<Transform>().ToDictionary(t => t.name);
        Assert.Equal(new[] { "GoldBar(Clone)", "Medkit(Clone)" }, drops.Keys.OrderBy(k => k));
        // The medkit lands exactly 1 unit from where the body was spawned, to three decimals.
        Assert.Equal(1f, Vector3.Distance(drops["Medkit(Clone)"].position, at), 3);
        // The pickup tagged "UniqueDrop" goes to the configured spot instead of near the body.
        Assert.Equal(new Vector3(5, 5), drops["GoldBar(Clone)"].position);
        NoErrors();
    }

    [Fact]
    public void HitEnemyIsTintedAndItsDamageStateShown()
    {
        Bank(g => g.showMakeDamage = true);
        Sprite whole = NewSprite("kiosk"), broken = NewSprite("kiosk_broken");
        var prefab = Foe("Kiosk", 10);
        var img = Child(prefab.gameObject, "img");
        var sr = img.AddComponent<SpriteRenderer>();
        sr.sprite = whole;
        sr.color = new Color(0.5f, 0.5f, 0.5f, 1);
        // Damage states at 50 % and 100 % HP; the 100 % state has no sprite.
        img.AddComponent<DamagedImage>().states = new[] { new DamagedImage.DamageState { hpPercent = 50, sprite = broken }, new DamagedImage.DamageState { hpPercent = 100 } };
        var kiosk = Spawn(prefab, new Vector3(2, 0));
        var look = kiosk.GetComponentInChildren<SpriteRenderer>();
        Frames(1);
        // 6 damage leaves 4 of 10 HP, which is 40 %, so the 50 % state's broken sprite shows at
        // once.
        kiosk.makeDamage(6, hero, hero.transform.position);
        Assert.Same(broken, look.sprite);
        Seconds(0.22f);
        // About 0.22 s after the hit the renderer shows the tint color from the global params.
        Assert.Equal(gp.EnemyDmgTintEffect.tintColor, look.color);
        Seconds(0.25f);
        // By 0.47 s the renderer is back to its own grey, not to white.
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), look.color);
        NoErrors();
    }

    [Fact]
    public void ObjectWithHPDetonatesAndIsReleasedWhenItsHPRunsOut()
    {
        Bank();
        var blast = GameScene.BulletPrefab().GetComponent<Bullet>();
        var prefab = Crate("GasTank", 4);
        prefab.useDetonateBulletPrefab = true;
        prefab.detonateBulletPrefab = blast;
        var tank = Spawn(prefab, new Vector3(-3, 2));
        Frames(1);
        // 3 of 4 HP lost; the tank stays active.
        tank.makeDamage(3, hero, hero.transform.position);
        Assert.True(tank.gameObject.activeSelf);
        // The second hit takes it to -2, so it is released.
        tank.makeDamage(3, hero, hero.transform.position);
        Assert.False(tank.gameObject.activeSelf);
        // The detonation bullet appears at the tank's position.
        Assert.Equal(new Vector3(-3, 2), Object.FindObjectsOfType<Bullet>().Single().transform.position);
        Assert.NotNull(GameManager.instance.enemyCollection.transform.Find("GasTankDead(Clone)"));
        var again = Spawn(prefab, new Vector3(1, 1));
        // Spawning again returns the same pooled instance, with its HP reset to 4.
        Assert.Same(tank, again);
        Assert.Equal(4f, again.GetCurHP());
        NoErrors();
    }

    // A boss prefab: two gun slots (BossWeapon added by Awake), a body, and its phases.
    internal static T BossPrefab<T>(string name, float hp, params AttackTurn[] attacks) where T : Boss
    {
        var go = EngineLoop.NewPrefab(name);
        go.tag = "Enemy";
        // A kinematic body does not take physics pushes.
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        go.AddComponent<BoxCollider2D>();
        var boss = go.AddComponent<T>();
        boss.gun1 = Child(go, "Gun1").transform;
        boss.gun2 = Child(go, "Gun2").transform;
        boss.baseHealth = hp;
        // The phases are run in the order given.
        boss.attacks = attacks.ToList();
        boss.deadBodyPrefab = Body(name + "Dead");
        boss.lootInfos = new List<LootInfo>();
        return boss;
    }

    static AttackTurn Phase(WeaponClass w, AttackTurn.NextAttackConditionType until, float value) =>
        new AttackTurn { easy_weapon1 = w, easy_weapon2 = w, condition = until, conditionValue = value };

    [Fact]
    public void BossRunsItsPhasesFiringLeadAimedShotsAndShowsItsBar()
    {
        Bank(g => g.smartHPBar = false);
        WeaponClass pistol = Gun(1), rifle = Gun(4);
        // Phase one is the pistol for 0.5 s; phase two is the rifle with no end.
        var boss = Spawn(BossPrefab<Boss>("Boss", 200, Phase(pistol, AttackTurn.NextAttackConditionType.END_DURATION, 0.5f),
            Phase(rifle, AttackTurn.NextAttackConditionType.INFINITY, 0)), new Vector3(0, 4));
        var bar = GameManager.instance.FindHudSlider("MiniBossHealthBar");
        boss.health.SetValueBar(bar);
        boss.SetCanAttack(true);
        // The hero is held still, and the aim point read below stays at the zero vector.
        hero.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        Seconds(0.3f);
        var w1 = boss.gun1.GetComponent<BossWeapon>();
        Assert.Same(pistol, w1.CurrentWeapon);
        Assert.Equal(Vector2.zero, w1.smartPos);
        // By 0.3 s each of the two guns has fired once.
        Assert.Equal(2, Object.FindObjectsOfType<Bullet>().Length);
        // Both shots travel downward, from the boss at y = 4 toward the hero.
        Assert.True(Object.FindObjectsOfType<Bullet>().All(b => b.GetComponent<Rigidbody2D>().velocity.y < -9f));
        Seconds(0.4f);
        // At 0.7 s, past the 0.5 s phase length, the gun has moved on to the rifle.
        Assert.Same(rifle, w1.CurrentWeapon);
        Assert.True(bar.gameObject.activeSelf);
        Assert.Equal(200f, bar.maxValue);
        // With smartHPBar off, the bar is shown and filled to the full 200.
        Assert.Equal(200f, bar.value);
        NoErrors();
    }

    [Fact]
    public void BossDiesIntoABodyAndAnnouncesItsDeath()
    {
        Bank();
        var boss = Spawn(BossPrefab<Boss>("Boss", 50), new Vector3(0, 4));
        boss.health.SetValueBar(GameManager.instance.FindHudSlider("MiniBossHealthBar"));
        GameObject announced = null;
        SceneEvents.instance.onBossDeaded += go => announced = go;
        Frames(2);
        boss.makeDamage(30, hero, hero.transform.position);
        // 50 - 30 = 20.
        Assert.Equal(20f, boss.GetCurHP());
        boss.makeDamage(30, hero, hero.transform.position);
        // The second hit kills the boss; the third lands on the dead boss.
        boss.makeDamage(30, hero, hero.transform.position);
        // The death event receives the boss object itself.
        Assert.Same(boss.gameObject, announced);
        Assert.False(boss.gameObject.activeSelf);
        Assert.False(boss.health.GetValueBar().gameObject.activeSelf);
        Assert.NotNull(GameManager.instance.enemyCollection.transform.Find("BossDead(Clone)"));
        // Still one kill, so the hit on the dead boss does not count again.
        Assert.Equal(1, GamerController.Statistics.GetTotalKills());
        NoErrors();
    }

    [Fact]
    public void BossBodyAnnouncesItsLootDropTwice()
    {
        Bank();
        var body = EngineLoop.NewPrefab("BossDead");
        body.AddComponent<BossLootTable>().lootInfos = new List<LootInfo>();
        var drops = new List<GameObject>();
        SceneEvents.instance.onBossDropLoot += drops.Add;
        var spawned = TrashMan.SafeSpawn(body, new Vector3(1, 1), Quaternion.identity, 0);
        // The static deadBodyBoss points to the body as soon as it is spawned.
        Assert.Same(spawned, BossLootTable.deadBodyBoss);
        Seconds(0.15f);
        // One loot event by 0.15 s, then a second one by 0.45 s, both carrying the same body.
        Assert.Single(drops);
        Seconds(0.3f);
        Assert.Equal(new[] { spawned, spawned }, drops);
        NoErrors();
    }

    [Fact]
    public void BankMiniBossDeathPausesTheGameAndRaisesTheMiniBossEvent()
    {
        Bank();
        var mb = Spawn(BossPrefab<BankMiniBoss>("MBLv1", 40), new Vector3(3, 3));
        int events = 0, exp = GamerController.Session.Exp;
        SceneEvents.instance.onMiniBossDeaded += () => events++;
        Frames(2);
        // Exactly the mini boss's 40 HP, so one hit kills it.
        mb.makeDamage(40, hero, hero.transform.position);
        Assert.True(Singleton<GameSettings>.Instance.IsPause);
        Assert.Equal(1, events);
        // The kill pays the mini boss's own expReward.
        Assert.Equal(exp + mb.expReward, GamerController.Session.Exp);
        Assert.Contains("KillMiniboss: 1", Singleton<FenvoLio.SOAStatsAchivesManager>.Instance.GetStatsInfo());
        NoErrors();
    }

    [Fact]
    public void BankMiniBossTakesNoDamageOnceTheHeroIsDead()
    {
        Bank();
        var mb = Spawn(BossPrefab<BankMiniBoss>("MBLv1", 40), new Vector3(3, 3));
        Frames(2);
        // The hero is killed first.
        hero.GetComponent<HeroHealth>().MakeHeroDmg(1000);
        mb.makeDamage(40, hero, hero.transform.position);
        // The mini boss keeps all 40 HP.
        Assert.Equal(40f, mb.GetCurHP());
    }

    [Fact]
    public void MiniBossSpawnerPutsTheStagesMiniBossAtTheBankSpotWithTheHudBar()
    {
        Bank();
        var prefab = BossPrefab<BankMiniBoss>("MBLv1", 40);
        prefab.gameObject.AddComponent<TurnToTarget>();
        // Stage 0 is given this mini boss prefab.
        gp.stagesDataV2.stages[0].bossPrefab = prefab;
        var spawner = Make<MiniBossSpawner>("MiniBossSpawner");
        spawner.bankScene1Position = new Vector2(6, -2);
        spawner.bankScene2Position = new Vector2(-6, 2);
        Seconds(0.4f);
        // No mini boss yet at 0.4 s; exactly one by 0.6 s.
        Assert.Empty(Object.FindObjectsOfType<BankMiniBoss>());
        Seconds(0.2f);
        var mb = Object.FindObjectsOfType<BankMiniBoss>().Single();
        Assert.Equal(new Vector3(-6, 2), mb.transform.position); // the scene's name holds no "1"

        // The spawned mini boss is linked to the HUD bar and turns toward the hero.
        Assert.Same(GameManager.instance.FindHudSlider("MiniBossHealthBar"), mb.health.GetValueBar());
        Assert.Same(hero.transform, mb.GetComponent<TurnToTarget>().target);
        NoErrors();
    }

    [Fact]
    public void TurretAimsAtTheHeroAndFiresOnlyWithinRange()
    {
        Bank(g => g.smartHPBar = false);
        var prefab = BossPrefab<Turret>("Turret", 30, Phase(Gun(2), AttackTurn.NextAttackConditionType.INFINITY, 0));
        // TurnToTarget sits on the "RotatePart" child.
        var rotate = Child(prefab.gameObject, "RotatePart", typeof(TurnToTarget));
        Child(rotate, "Human");
        prefab.barName = "MiniBossHealthBar";
        // With a range of 5, the hero starting within it is shot at.
        prefab.attackRange = 5;
        var turret = Spawn(prefab, new Vector3(0, 3));
        turret.SetCanAttack(true);
        Seconds(1f);
        Assert.Same(hero.transform, turret.GetComponentInChildren<TurnToTarget>().target);
        // The rotating part turns toward the hero below it.
        Assert.True(Vector3.Angle(turret.transform.Find("RotatePart").right, Vector3.down) < 5f);
        Assert.NotNull(turret.health.GetValueBar());
        var hp = GameManager.instance.GetHeroAttribute(ERPGAttributeType.HP);
        Assert.True(hp.CurValue < hp.BaseValue);
        // At (8,3) the hero is 8 units away, outside the range of 5.
        hero.transform.position = new Vector3(8, 3);
        Seconds(0.5f);
        // The half second lets bullets already in flight land before HP is sampled.
        float hpFar = hp.CurValue;
        Seconds(1f);
        // No further damage over the next second.
        Assert.Equal(hpFar, hp.CurValue);
        turret.makeDamage(30, hero, hero.transform.position);
        Assert.Equal(1, GamerController.Statistics.GetTotalKills());
        NoErrors();
    }

    [Fact]
    public void EnemyCarRamsTheHeroAndShowsItsDamagedSprite()
    {
        Bank(g => g.enemyCarDamage = 7);
        Sprite clean = NewSprite("car"), dented = NewSprite("car_dented");
        var prefab = EnemyPrefab<EnemyCar>("EnemyCar", c => { c.health = 10; c.damagedSprite = dented; });
        Child(prefab.gameObject, "img").AddComponent<SpriteRenderer>().sprite = clean;
        // At (0.8,0) the car starts overlapping the hero.
        var car = Spawn(prefab, new Vector3(0.8f, 0));
        var look = car.transform.Find("img").GetComponent<SpriteRenderer>();
        var hp = GameManager.instance.GetHeroAttribute(ERPGAttributeType.HP);
        Frames(3);
        // The ram costs exactly gp.enemyCarDamage (7) over three frames, not 7 per frame.
        Assert.Equal(hp.BaseValue - 7, hp.CurValue);
        car.makeDamage(4, hero, hero.transform.position);
        // 4 damage leaves 6 of 10 HP; the sprite is still clean.
        Assert.Same(clean, look.sprite);
        car.makeDamage(2, hero, hero.transform.position);
        Assert.Equal(4f, car.GetCurHP());
        // At 4 HP the dented sprite shows.
        Assert.Same(dented, look.sprite);
        car.makeDamage(4, hero, hero.transform.position);
        // The final 4 damage kills the car, and the next spawn reuses it with the clean sprite
        // back.
        Assert.Same(car, Spawn(prefab, new Vector3(9, 9)));
        Assert.Same(clean, look.sprite);
        NoErrors();
    }

    [Fact]
    public void EnemyGeneratorKeepsTheLevelsEnemiesAroundTheHeroAndReplacesFarOnes()
    {
        // A fixed seed makes the spawn spots repeatable.
        Random.InitState(3);
        var riot = Foe("RiotCop");
        Bank(Level(3, 0.1f, riot), eg => { eg.enemySpawnHorDistMin = 6; eg.enemySpawnHorDistMax = 8; });
        Pool(riot);
        Seconds(1f);
        var first = Active<Enemy>();
        Assert.Equal(3, first.Length);
        foreach (var e in first)
        {
            // Spawns are 6–8 units away horizontally; the check allows 3–9 in all.
            Assert.InRange(Vector3.Distance(e.transform.position, hero.transform.position), 3f, 9f);
            // Spawn x values are whole numbers.
            Assert.Equal(Mathf.Round(e.transform.position.x), e.transform.position.x);
        }
        // Moving the hero 20 units leaves the first enemies far behind.
        hero.transform.position = new Vector3(20, 0);
        Seconds(0.5f);
        var moved = Active<Enemy>();
        Assert.Equal(3, moved.Length);
        Assert.All(moved, e => Assert.InRange(Vector3.Distance(e.transform.position, hero.transform.position), 3f, 9f));
        // first is a subset of moved, and both hold 3 enemies, so the same instances were moved
        // rather than new ones made.
        Assert.Subset(first.ToHashSet(), moved.ToHashSet());
        GameManager.instance.enemyGenerator.LevelEnd();
        // Ending the level releases every active enemy.
        Assert.Empty(Active<Enemy>());
        NoErrors();
    }

    [Fact]
    public void SpawnerPutsCarsOnRoadsOnlyAndCountsSpotsItCannotFind()
    {
        Random.InitState(5);
        var car = EnemyPrefab<EnemyCar>("PoliceCar", c => c.health = 20);
        Child(car.gameObject, "img", typeof(SpriteRenderer));
        Bank(Level(3, 0.1f, car), eg => { eg.enemyCarSpawnHorDistMin = 4; eg.enemyCarSpawnHorDistMax = 8; });
        Pool(car);
        var road = Make("Road", new Vector3(15, 0), typeof(BoxCollider2D));
        road.tag = "Road";
        // Centered at x = 15, the 30 by 60 road covers x from 0 to 30.
        road.GetComponent<BoxCollider2D>().size = new Vector2(30, 60);
        road.GetComponent<BoxCollider2D>().isTrigger = true;
        Seconds(1f);
        var cars = Active<EnemyCar>();
        Assert.Equal(3, cars.Length);
        // Every car is on the road, at x ≥ 0.
        Assert.All(cars, c => Assert.True(c.transform.position.x >= 0));
        Assert.Contains(Logs, l => l.StartsWith("SpawnEnemy PoliceCar"));
        // No failed spot while a road exists.
        Assert.Equal(0, Singleton<GameSettings>.Instance.BadSpawns);
        Object.Destroy(road);
        // With the road gone and the hero far off, the far cars are dropped and no new spot can be
        // found, so the failure counter rises above zero.
        hero.transform.position = new Vector3(-20, 0);
        Seconds(0.5f);
        Assert.Empty(Active<EnemyCar>());
        Assert.True(Singleton<GameSettings>.Instance.BadSpawns > 0);
        NoErrors();
    }

    [Fact]
    public void LocalSpawnerEmitsAPackAroundItselfAndDropsThoseFarFromTheHero()
    {
        Random.InitState(7);
        var riot = Foe("RiotCop");
        Bank();
        Pool(riot);
        var spawner = Make("LocalSpawner", new Vector3(4, 2), typeof(CircleCollider2D));
        spawner.GetComponent<CircleCollider2D>().radius = 1.5f;
        spawner.GetComponent<CircleCollider2D>().isTrigger = true;
        var local = spawner.AddComponent<LocalEnemySpawner>();
        local.enemyList = new List<EnemySpawnInfo> { new EnemySpawnInfo { enemyPrefab = riot.gameObject, spawnChance = 100 } };
        local.packSize = 3;
        // A pauseTime of -1 is set for the spawner.
        local.pauseTime = -1;
        Frames(1);
        // SendMessage triggers the spawn by method name.
        spawner.SendMessage("ActivateSpawn");
        Seconds(1f);
        var pack = Active<Enemy>();
        Assert.Equal(3, pack.Length);
        // Each enemy of the pack lies 1–3.8 units from the spawner's center.
        Assert.All(pack, e => Assert.InRange(Vector3.Distance(e.transform.position, spawner.transform.position), 1f, 3.8f));
        // The spawner's list holds exactly the pack.
        Assert.Equal(pack.Cast<BaseEnemy>().ToHashSet(), local.availableEnemies.ToHashSet());
        local.SetTargetForDespawn(null); // no despawn target yet: the pass waits for one
        Object.Destroy(pack[0].gameObject); // destroyed elsewhere: the pass drops it and goes on
        Frames(1);
        local.SetTargetForDespawn(hero.transform);
        // At (-8,2) the hero is 12 units from the spawner.
        hero.transform.position = new Vector3(-8, 2);
        Frames(2);
        Assert.Empty(Active<Enemy>());
        // Two frames later the remaining pack is released and the list is empty.
        Assert.Empty(local.availableEnemies);
        NoErrors();
    }

    [Fact]
    public void BossSpawnerPutsTheBossBesideItAndNeverDropsItForDistance()
    {
        Bank();
        // activateOnStart spawns the boss without a message.
        var spawner = Build<BossSpawner>("BossSpawner", b => { b.bossPrefab = BossPrefab<Boss>("Boss", 100); b.activateOnStart = true; }, new Vector3(-6, 4));
        Frames(2);
        var boss = Active<Boss>().Single();
        // The boss appears within 0.75 units of the spawner.
        Assert.True(Vector3.Distance(boss.transform.position, spawner.transform.position) < 0.75f);
        Assert.Same(boss, spawner.availableEnemies.Single());
        hero.transform.position = new Vector3(25, -25);
        // Even with the hero 25 units off on each axis, the boss is still active a second later.
        Seconds(1f);
        Assert.True(boss.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void BarrierHurtsTheHeroInsideItAndFadesAwayWhenDeactivated()
    {
        Bank();
        var barrier = Make("Barrier", Vector3.zero, typeof(BoxCollider2D), typeof(SpriteRenderer));
        barrier.GetComponent<BoxCollider2D>().isTrigger = true;
        var eb = barrier.AddComponent<EnemyBarier>();
        eb.damage = 1;
        // The event is created here because the component is added in code.
        eb.OnDeactivate = new UnityEngine.Events.UnityEvent();
        int deactivated = 0;
        eb.OnDeactivate.AddListener(() => deactivated++);
        var hp = GameManager.instance.GetHeroAttribute(ERPGAttributeType.HP);
        Seconds(0.2f);
        // Over 0.2 s inside the trigger, at damage 1 per hit, the hero loses between 8 and 12.
        Assert.InRange(hp.BaseValue - hp.CurValue, 8f, 12f);
        eb.secBeforeDissapear = 0.1f;
        eb.dissapearDuration = 0.2f;
        // Deactivate raises OnDeactivate at once, before any frame runs.
        eb.Deactivate();
        Assert.Equal(1, deactivated);
        Seconds(0.2f);
        // Wait 0.1 s, fade 0.2 s: at 0.2 s the fade is about halfway.
        Assert.InRange(barrier.GetComponent<SpriteRenderer>().color.a, 0.2f, 0.8f);
        Seconds(0.2f);
        // After 0.4 s the barrier has been destroyed.
        Assert.True(barrier == null);
        NoErrors();
    }

    [Fact]
    public void RouterFillsEachEmptyRouteWithTheEnemiesOfTheAnarchyLevel()
    {
        Random.InitState(2);
        Bank();
        var cop = Foe("PatrolCop");
        cop.gameObject.AddComponent<PatrolCar>();
        // Eight points from x = 10 to 17, with y alternating 0, 3, 0, 3 and so on.
        var route = EnemiesTests.Route(Enumerable.Range(0, 8).Select(i => new Vector2(10 + i, i % 2 * 3)).ToArray());
        route.routeId = 7;
        // Route 9 has no patrol route in the scene: it is skipped and route 7 still fills.
        var map = Asset<RouteMap>(m => m.maps = new[] { new RouteData { routeId = 9 }, new RouteData { routeId = 7, patrolEnemyInfo = new[] {
            new PatrolEnemyInfo { anarchyLevel = 0, spawnInfo = new[] { new EnemySpawnInfo { enemyPrefab = cop.gameObject } } },
            new PatrolEnemyInfo { anarchyLevel = 1, spawnInfo = new[] { new EnemySpawnInfo { enemyPrefab = cop.gameObject }, new EnemySpawnInfo { enemyPrefab = cop.gameObject } } } } } });
        var router = Build<Router>("Router", r => { r.normalRouteMap = r.hardcoreRouteMap = map; r.routs = new[] { route }; });
        // Anarchy level 1 selects the entry with two cops.
        GamerController.Session.LifeLevels.SetNewCurrentLevel(1);
        router.SendMessage("Init");
        // No car by 0.9 s; two cars by 1.1 s.
        Seconds(0.9f);
        Assert.Empty(Object.FindObjectsOfType<PatrolCar>());
        Seconds(0.2f);
        var cars = Object.FindObjectsOfType<PatrolCar>();
        Assert.Equal(2, cars.Length); // level 1's entry, on two consecutive points
        Assert.All(cars, c => Assert.Same(route, c.patrolRoute));
        // Each car starts within 0.5 units of one of the route's points.
        Assert.All(cars, c => Assert.Contains(route.patrolPoints, p => Vector3.Distance(p.position, c.transform.position) < 0.5f));
        Seconds(4f);
        // Four more seconds bring no extra cars.
        Assert.Equal(cars.Length, Object.FindObjectsOfType<PatrolCar>().Length);
        // 10 damage kills each 5-HP cop.
        foreach (var c in cars) c.GetComponent<Enemy>().makeDamage(10, hero, hero.transform.position);
        Seconds(5f);
        // Five seconds after both die, the route has cars again.
        Assert.NotEmpty(Object.FindObjectsOfType<PatrolCar>());
        NoErrors();
    }

    [Fact]
    public void PatrolFlyerFliesItsRoutePointsInOrder()
    {
        Bank();
        var route = EnemiesTests.Route(new Vector2(6, 0), new Vector2(6, 6), new Vector2(-6, 6), new Vector2(-6, 0));
        // The flyer takes index 1, the square; index 0 is a one-point route.
        GameManager.instance.patrolRouts = new[] { EnemiesTests.Route(Vector2.zero), route };
        var ufo = Build<PatrolFlyer>("UFO", f => { f.patrolRouteId = 1; f.moveType = PatrolFlyer.MoveType.MOVE_TOWARDS; f.speed = 8; }, new Vector3(0, -3));
        var seen = EnemiesTests.Visits(ufo.transform, route, 9f, ufo.pointRadius);
        // A full lap at speed 8 within 9 seconds, in point order.
        Assert.Equal(new[] { 0, 1, 2, 3, 0 }, seen.Take(5));
        NoErrors();
    }

    [Fact]
    public void RandomMoveWandersNearItsStartAndFacesWhereItGoes()
    {
        // A fixed seed makes the wandering repeatable.
        Random.InitState(4);
        Bank();
        var rm = Build<RandomMove>("Mob", r => { r.actorSprite = Child(r.gameObject, "Sprite", typeof(SpriteRenderer)); r.stayAtPointMinTime = 0.1f; r.stayAtPointMaxTime = 0.2f; }, new Vector3(3, 3));
        GameObject mob = rm.gameObject, sprite = rm.actorSprite;
        var spots = new HashSet<Vector3>();
        bool flippedLeft = false;
        for (int i = 0; i < 300; i++)
        {
            Frames(1);
            // Every frame the mob stays within 3 units of its start at (3,3); the .01 allows
            // rounding.
            Assert.True(Vector3.Distance(mob.transform.position, new Vector3(3, 3)) <= 3.01f);
            spots.Add(mob.transform.position);
            flippedLeft |= sprite.transform.localScale.x < 0;
            // The sprite's x scale is positive exactly when facingRight is true.
            Assert.Equal(rm.facingRight, sprite.transform.localScale.x > 0);
        }
        // Over 300 frames it visits more than 30 distinct spots and faces left at least once.
        Assert.True(spots.Count > 30);
        Assert.True(flippedLeft);
        NoErrors();
    }

    // A flying enemy as the pool hands it out past the copies made ahead: made (first enable), then spawned (re-enabled).
    T Flyer<T>(Vector3 at, System.Action<T> setup) where T : MonoBehaviour
    {
        var prefab = Foe("Heli", 100);
        prefab.attackRange = 0;
        prefab.GetComponent<Rigidbody2D>().drag = 0;
        // The AI component T sits beside the Enemy component.
        setup(prefab.gameObject.AddComponent<T>());
        // The prefab is spawned through the pool rather than instantiated.
        return TrashMan.SafeSpawn(prefab.gameObject, at, Quaternion.identity, 0).GetComponent<T>();
    }

    [Fact]
    public void AircraftChargesTheHeroOvershootsThenCurvesBack()
    {
        Bank();
        var jet = Flyer<AircraftAI>(new Vector3(8, 0), a => { a.Speed = 6; a.turnDist = 4; a.rotateDamping = 4; });
        // Each new flyState is recorded when it first differs from the last one, so the list
        // traces the state sequence.
        var states = new List<AircraftAI.FlyState> { jet.flyState };
        for (int i = 0; i < 360; i++)
        {
            Frames(1);
            if (states[^1] != jet.flyState) states.Add(jet.flyState);
        }
        // It flies to the player, goes on forward past, turns, then flies to the player again.
        Assert.Equal(new[] { AircraftAI.FlyState.FLY_TOPLAYER, AircraftAI.FlyState.FLAY_FORWARD, AircraftAI.FlyState.FLAY_TURN, AircraftAI.FlyState.FLY_TOPLAYER }, states.Take(4));
        NoErrors();
    }

    [Fact]
    public void AircraftPlacedInTheSceneWaitsForItsFirstSpawn()
    {
        Bank();
        var prefab = Foe("Jet", 100);
        prefab.gameObject.AddComponent<AircraftAI>();
        // Instantiated directly rather than through the pool.
        var jet = Object.Instantiate(prefab.gameObject, new Vector3(5, 0), Quaternion.identity);
        Seconds(1f);
        // It has not moved a second later.
        Assert.Equal(new Vector3(5, 0), jet.transform.position);
    }

    [Fact]
    public void SupermanChasesTheHeroAfterItsSpawnRun()
    {
        Bank();
        var hero0 = hero.transform.position;
        var sm = Flyer<SupermanAI>(new Vector3(0, 10), s => { s.Speed = 2; s.rotateDamping = 10; });
        Seconds(2f);
        // From 10 units up at speed 2, two seconds leave it about 6 units from the hero's start,
        // facing down.
        Assert.Equal(6f, Vector3.Distance(sm.transform.position, hero0), 1);
        Assert.True(Vector3.Angle(sm.transform.right, Vector3.down) < 5f);
        Seconds(2f);
        // After four seconds it is in EXIT_AFTERSPAWN, about 2 units away (10 - 4 × 2).
        Assert.Equal(SupermanAI.States.EXIT_AFTERSPAWN, sm.curstate);
        Assert.Equal(2f, Vector3.Distance(sm.transform.position, hero0), 1);
        NoErrors();
    }

    [Fact]
    public void TurnerHomesOnTheHero()
    {
        Bank();
        var t = Make("Missile", new Vector3(6, 0), typeof(Rigidbody2D)).AddComponent<Turner>();
        // It starts 6 units to the hero's right, facing straight up.
        t.transform.rotation = Quaternion.Euler(0, 0, 90);
        t.speed = 3;
        Seconds(0.5f);
        // Its speed holds at 3.
        Assert.Equal(3f, t.GetComponent<Rigidbody2D>().velocity.magnitude, 2);
        // Within half a second its heading is within 20 degrees of the hero.
        Assert.True(Vector3.Angle(t.transform.right, hero.transform.position - t.transform.position) < 20f);
        Seconds(1f);
        // After 1.5 s it is less than 4 of its starting 6 units away.
        Assert.True(Vector3.Distance(t.transform.position, hero.transform.position) < 4f);
        NoErrors();
    }

    [Fact]
    public void DistanceTriggerGathersItsAreaAndSwitchesItByTheHero()
    {
        Bank();
        var area = Make("Area1");
        var props = Make("Props");
        var tree = Child(props, "Tree1"); tree.transform.position = new Vector3(10, 1);
        var far = Child(props, "Tree2"); far.transform.position = new Vector3(30, 0);
        var car = Child(props, "Car1"); car.transform.position = new Vector3(10, -1);
        var zone = Make("Zone", new Vector3(10, 0), typeof(BoxCollider2D));
        zone.layer = 8;
        zone.GetComponent<BoxCollider2D>().size = new Vector2(6, 6);
        zone.GetComponent<BoxCollider2D>().isTrigger = true;
        var dt = zone.AddComponent<DistanceTrigger>();
        // Only objects under props whose names hold "Tree" are gathered.
        dt.area = area; dt.folders = new[] { props.transform }; dt.nameKeyWords = new[] { "Tree" }; dt.timeSpace = 0.1f;
        // Only layer-8 colliders count as areas.
        dt.areaLayerMask = 1 << 8;
        Frames(3);
        // Tree1 lies inside the zone and moves under area; Tree2 lies outside, and Car1's name
        // lacks the keyword, so both stay.
        Assert.Same(area.transform, tree.transform.parent);
        Assert.Same(props.transform, far.transform.parent);
        Assert.Same(props.transform, car.transform.parent);
        Seconds(0.3f);
        // Ten units away, the zone's area is switched off.
        Assert.False(tree.activeSelf); // the hero is away and nothing else lies between
        // A second layer-8 trigger between the hero and the zone.
        var between = Make("Area2Zone", new Vector3(4, 0), typeof(BoxCollider2D));
        between.layer = 8;
        between.GetComponent<BoxCollider2D>().isTrigger = true;
        Seconds(0.3f);
        // With it present, the area is switched back on.
        Assert.True(tree.activeSelf);
        Object.Destroy(between);
        Seconds(0.3f);
        // Destroying it switches the area off again.
        Assert.False(tree.activeSelf);
        hero.transform.position = new Vector3(9, 0);
        Seconds(0.3f);
        // Moving the hero into the zone switches it on.
        Assert.True(tree.activeSelf);
        NoErrors();
    }

    [Fact]
    public void EnemyLeadsItsShotAheadOfTheRunningHero()
    {
        Bank();
        // Rotated 180 degrees, it faces the hero.
        var enemy = TrashMan.SafeSpawn(Foe("RiotCop", 50).gameObject, new Vector3(3, 0), Quaternion.Euler(0, 0, 180), 0).GetComponent<Enemy>();
        // The vertical axis makes the hero run upward.
        Input.SetAxis("Vertical", 1);
        Bullet shot = null;
        // Waits up to 60 frames for the first shot.
        for (int i = 0; i < 60 && shot == null; i++) { Frames(1); shot = Object.FindObjectsOfType<Bullet>().FirstOrDefault(); }
        Vector2 heroPos = hero.transform.position, heroVel = hero.GetComponent<Rigidbody2D>().velocity;
        Assert.True(heroVel.y > 1f);
        // The expected aim point is the hero's position plus its velocity times the bullet's
        // flight time (distance ÷ speed). For example, 3 units at speed 10 gives 0.3 s, so a hero
        // at 2 units per second is led by 0.6 units.
        var lead = heroPos + heroVel * (Vector2.Distance(heroPos, enemy.transform.position) / enemy.weapon.CurrentWeapon.speed);
        Assert.True(Vector2.Distance(lead, enemy.weapon.smartPos) < 0.01f);
        var v = shot.GetComponent<Rigidbody2D>().velocity;
        // The bullet flies toward the lead point, within 1 degree.
        Assert.True(Vector2.Angle(v, lead - (Vector2)enemy.transform.position) < 1f);
        NoErrors();
    }

    [Fact]
    public void HoverShipStopsMeetingAnObjectMarkedToIgnoreIt()
    {
        var s = new HeroScene(controller: typeof(HoverHeroController), heroSetup: h =>
        {
            h.GetComponent<SpaceHeroController>().weapon1 = h.GetComponent<SpaceHeroController>().weapon2 = HeroScene.Gun(1);
            // An empty list, so no name is ignored on ramming.
            h.GetComponent<HoverHeroController>().taranIgnoreNames = new string[0];
        });
        var car = new GameObject("EmptyCar", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(EmptyCar));
        car.tag = "EmptyCar";
        // The hero enters the empty car.
        s.hc.CheckEnterCar(car);
        GameObject Wall(string name, float x, bool marked)
        {
            var w = Make(name, new Vector3(x, 0), typeof(BoxCollider2D));
            w.AddComponent<EnemyBarier>().damage = 5;
            // Only the wall at x = -3 carries the hover-hero mark.
            if (marked) w.AddComponent<IgnoreCollisionFor>().forHoverHero = true;
            return w;
        }
        Wall("Plain", 3, false);
        Wall("Marked", -3, true);
        var carHp = s.Attr(ERPGAttributeType.CAR_HP);
        // Moves the hero next to a wall and back, two frames each, and returns the car HP lost.
        float Bump(float x)
        {
            float before = carHp.CurValue;
            s.hero.transform.position = new Vector3(x, 0); Frames(2);
            s.hero.transform.position = Vector3.zero; Frames(2);
            return before - carHp.CurValue;
        }
        Frames(2);
        // First bumps: both walls cost 5.
        Assert.Equal((5f, 5f), (Bump(2.5f), Bump(-2.5f)));
        // Second bumps: the plain wall still costs 5, the marked wall nothing.
        Assert.Equal((5f, 0f), (Bump(2.5f), Bump(-2.5f)));
        NoErrors();
    }

    [Fact]
    public void GeneratorSpawnsNothingWhileTheNoEnemiesCheatIsOn()
    {
        var riot = Foe("RiotCop");
        Bank(Level(3, 0.1f, riot), eg => { eg.enemySpawnHorDistMin = 6; eg.enemySpawnHorDistMax = 8; });
        Pool(riot);
        // The NO setting blocks spawning.
        Singleton<GameSettings>.Instance.cheat_codes.easy_enemies = GameSettings.CheatCodes.EasyEnemyType.NO;
        Seconds(1f);
        Assert.Empty(Active<Enemy>());
        Singleton<GameSettings>.Instance.cheat_codes.easy_enemies = GameSettings.CheatCodes.EasyEnemyType.OFF;
        Seconds(1f);
        // With the setting OFF, three enemies appear within a second.
        Assert.Equal(3, Active<Enemy>().Length);
    }
}
