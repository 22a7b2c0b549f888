// Tests of the "enemies" area: enemies, AI, spawners, patrols and loot.
using System.Collections.Generic;
using System.Linq;
using RenleTra;
using UnityEngine;
using Xunit;

public class EnemiesTests : EngineTest
{
    static PatrolRoute Route(params Vector2[] points)
    {
        var route = Make<PatrolRoute>("Route");
        foreach (var p in points) route.patrolPoints.Add(Child(route.gameObject, "Point").transform);
        for (int i = 0; i < points.Length; i++) route.patrolPoints[i].position = points[i];
        return route;
    }

    // The route indexes the body passes within radius of, in the order it reaches them.
    static List<int> Visits(Transform body, PatrolRoute route, float seconds, float radius)
    {
        var seen = new List<int>();
        for (float t = 0; t < seconds; t += 1f / 60f)
        {
            Frames(1);
            int near = route.GetClosestPatrolPoint(body.position);
            if ((route.patrolPoints[near].position - body.position).magnitude < radius && (seen.Count == 0 || seen[^1] != near))
                seen.Add(near);
        }
        return seen;
    }

    [Fact]
    public void DestroyObjectRemovesItselfAfterItsDelay()
    {
        var go = Make("Smoke", default, typeof(DestroyObject));
        go.GetComponent<DestroyObject>().delay = 0.5f;
        Seconds(0.4f);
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
        spawner.spawnInterval = 0.1f;

        Seconds(0.5f);
        var monsters = Object.FindObjectsOfType<Monster>();
        Assert.Equal(2, monsters.Length);
        Assert.Equal(new Vector3(2, 3), monsters[0].transform.position);
        Seconds(0.75f); // the first monster's life is over, a new one takes its place
        Assert.True(monsters[0] == null);
        Assert.Equal(2, Object.FindObjectsOfType<Monster>().Length);
        NoErrors();
    }

    [Fact]
    public void PatrolCarDrivesItsRoutePointsInOrder()
    {
        var route = Route(new Vector2(0, 0), new Vector2(8, 0), new Vector2(8, 8), new Vector2(0, 8));
        var car = Make("PatrolCar", new Vector3(-1, -2), typeof(Rigidbody2D)).AddComponent<PatrolCar>();
        var rb = car.GetComponent<Rigidbody2D>();
        rb.drag = 2f;
        rb.angularDrag = 2f;
        car.speed = 10f;
        car.pointRadius = 0.7f;
        car.Init(route);

        var seen = Visits(car.transform, route, 40f, car.pointRadius);
        Assert.True(seen.Count >= 5, string.Join(",", seen));
        Assert.Equal(new[] { 0, 1, 2, 3, 0 }, seen.Take(5));
        NoErrors();
    }

    [Fact]
    public void TurnToTargetFacesItsTarget()
    {
        var turner = Make<TurnToTarget>("Gun");
        turner.target = Make("Hero", new Vector3(0, 5)).transform;
        Seconds(1f);
        Assert.True(Vector3.Angle(turner.transform.right, Vector3.up) < 1f);
    }

    [Fact]
    public void SeekTargetArrivesAtThePlayer()
    {
        var seeker = Make("Seeker", new Vector3(-6, 0), typeof(Rigidbody2D)).AddComponent<SeekTarget>();
        seeker.playerGO = Make("Hero", new Vector3(4, 3));
        Seconds(10f); // it swings past the player and settles on it
        Assert.True(Vector3.Distance(seeker.transform.position, new Vector3(4, 3)) < 0.2f);
        Assert.True(seeker.GetComponent<Rigidbody2D>().velocity.magnitude < 0.2f);
    }

    [Fact]
    public void RoomGeneratorSwitchesItsColliderOff()
    {
        var room = Make("Room", default, typeof(BoxCollider2D), typeof(RoomGenerator));
        Assert.False(room.GetComponent<BoxCollider2D>().enabled);
    }

    [Fact]
    public void BordersColliderRemovesTheCollidersItOverlaps()
    {
        var border = Make("Border", default, typeof(PolygonCollider2D), typeof(BordersCollider));
        border.GetComponent<PolygonCollider2D>().points = new[] { new Vector2(-2, -2), new Vector2(2, -2), new Vector2(2, 2), new Vector2(-2, 2) };
        var inside = Make("Crate", new Vector3(1, 1), typeof(BoxCollider2D), typeof(Rigidbody2D));
        var outside = Make("Wall", new Vector3(9, 9), typeof(BoxCollider2D));
        border.SendMessage("RemoveColliders");
        Assert.True(inside.GetComponent<BoxCollider2D>() == null && inside.GetComponent<Rigidbody2D>() == null);
        Assert.True(outside.GetComponent<BoxCollider2D>() != null);
        Assert.True(border.GetComponent<PolygonCollider2D>() != null);
    }
}

public class EnemiesSceneTests : EngineTest
{
    GlobalParams gp;
    GameObject hero;

    static T Asset<T>(System.Action<T> setup = null) where T : ScriptableObject => GameScene.Asset(setup);

    // The playing scene (GameScene) with what enemies also meet there: the talents' karate filter,
    // the pool's hole bins, the path grid, and the enemy generator's settings.
    GameManager Bank(System.Action<GlobalParams> tune = null, System.Action<EnemyGenerator> generator = null)
    {
        var gm = GameScene.Build(g =>
        {
            g.talentsData2.talents = new BaseTalent[] { Asset<KarateTalent>(k => k.enemyFilter = new string[0]) };
            g.easyLevelKoefs = g.hardcoreLevelKoefs = new GlobalParams.LevelKoef { maxEnemiesKoef = 1, respTimeKoef = 1, idleTimeKoef = 1, durationKoef = 1, hpKoef = 1, damageKoef = 1, enemyDamageKoef = 1, enemyFireRateKoef = 1 };
            tune?.Invoke(g);
        });
        gp = Singleton<GameSettings>.Instance.GlobalParams;
        hero = GameObject.Find(gp.heroObjName);
        foreach (var hole in new[] { "BulletHole", "SplashHole" })
            Object.FindObjectOfType<TrashMan>().recycleBinCollection.Add(new TrashManRecycleBin { prefab = EngineLoop.NewPrefab(hole) });
        var grid = Make("Pathfinder", default, typeof(Pathfinder2D), typeof(PathAdapter));
        grid.GetComponent<Pathfinder2D>().MapStartPosition = new Vector2(-30, -30);
        grid.GetComponent<Pathfinder2D>().MapEndPosition = new Vector2(30, 30);
        grid.GetComponent<PathAdapter>().pathfinder = grid.GetComponent<Pathfinder2D>();
        GameObject.Find("EnemyCollection").AddComponent<EnemyCollection>();
        generator?.Invoke(Object.FindObjectOfType<EnemyGenerator>());
        return GameScene.Start(gm);
    }

    // The first anarchy level spawns these enemies, up to max, one every respawn seconds.
    static System.Action<GlobalParams> Level(int max, float respawn, params BaseEnemy[] enemies) => g =>
    {
        var level = g.GlobalMapEasyPrefab.levels[0];
        level.enemyInfos.AddRange(enemies.Select(e => new EnemySpawnInfo { enemyPrefab = e.gameObject }));
        GameScene.Set(level, "maxEnemies", max);
        GameScene.Set(level, "respawn_time", respawn);
    };

    // The scene's pool holds a bin for this prefab, so it can be spawned by name.
    static void Pool(Component prefab) =>
        Object.FindObjectOfType<TrashMan>().recycleBinCollection.Add(new TrashManRecycleBin { prefab = prefab.gameObject });

    static T[] Active<T>() where T : Component =>
        GameManager.instance.enemyCollection.GetComponentsInChildren<T>().Where(e => e.gameObject.activeInHierarchy).ToArray();

    static GameObject BulletPrefab()
    {
        var b = EngineLoop.NewPrefab("Bullet");
        b.AddComponent<Rigidbody2D>();
        b.AddComponent<CircleCollider2D>().isTrigger = true;
        b.AddComponent<Bullet>();
        return b;
    }

    static WeaponClass Gun(float fireRate = 2f) => Asset<WeaponClass>(w => { w.bulletPrefab = BulletPrefab(); w.fireRate = fireRate; w.speed = 10; w.damage = 3; });

    // A dead body prefab whose LootTable drops the given pickups (chance %).
    static GameObject Body(string name, params (GameObject pickup, float chance)[] loot)
    {
        var body = EngineLoop.NewPrefab(name);
        body.AddComponent<SpriteRenderer>();
        body.AddComponent<LootTable>().lootInfos = loot.Select(l => new LootInfo(l.pickup, l.chance)).ToList();
        return body;
    }

    // An enemy prefab as the game's are made: body, collider, Enemy-kind component, its weapon and gun spot.
    static T EnemyPrefab<T>(string name, System.Action<T> setup = null) where T : BaseEnemy
    {
        var go = EngineLoop.NewPrefab(name);
        go.tag = "Enemy";
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<BoxCollider2D>();
        Child(go, "Gun", typeof(GunObject));
        go.AddComponent<EnemyWeapon>().weaponClass = Gun();
        var e = go.AddComponent<T>();
        e.deadBodyPrefab = Body(name + "Dead");
        e.lootInfos = new List<LootInfo>();
        setup?.Invoke(e);
        return e;
    }

    [Fact]
    public void EnemyFiresAtTheHeroInRangeAndDiesIntoADeadBody()
    {
        Bank();
        var prefab = EnemyPrefab<Enemy>("RiotCop", e => e.health = 10);
        var enemy = TrashMan.SafeSpawn(prefab.gameObject, new Vector3(3, 0), Quaternion.Euler(0, 0, 180), 0).GetComponent<Enemy>();
        var hp = GameManager.instance.GetHeroAttribute(ERPGAttributeType.HP);
        Seconds(0.2f);
        var bullet = Object.FindObjectsOfType<Bullet>().Single();
        Assert.True(bullet.transform.parent == GameManager.instance.bulletCollection.transform);
        Assert.True(bullet.GetComponent<Rigidbody2D>().velocity.x < -9f);
        Seconds(0.3f);
        System.Console.WriteLine(string.Join("\n", Logs.Distinct()));
        Assert.Equal(hp.BaseValue - 3, hp.CurValue);

        float rubles = Singleton<GameSettings>.Instance.heroRubles;
        enemy.makeDamage(4, hero, hero.transform.position);
        Assert.Equal(6f, enemy.GetCurHP());
        enemy.makeDamage(6, hero, hero.transform.position);
        Frames(1);
        Assert.False(enemy.gameObject.activeInHierarchy);
        Assert.Equal(rubles + gp.rewardForEnemy, Singleton<GameSettings>.Instance.heroRubles);
        var body = GameManager.instance.enemyCollection.transform.Find("RiotCopDead(Clone)");
        Assert.NotNull(body);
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
            var o = Spawn(Foe(name), new Vector3(2, 2));
            o.expReward = 7;
            o.makeDamage(5, hero, hero.transform.position);
        }
        Frames(2);
        var stats = Singleton<FenvoLio.SOAStatsAchivesManager>.Instance.GetStatsInfo();
        foreach (var line in new[] { "KillEnemy: 1", "DestroyCar: 1", "KillUFO: 1", "DestroyTurret: 1", "KillAlien: 0" }) Assert.Contains(line, stats);
        Assert.Equal(4, GamerController.Statistics.GetTotalKills());
        Assert.Equal(exp + 28, GamerController.Session.Exp);
        NoErrors();
    }

    [Fact]
    public void DeadBodyIsPushedFromTheHitThenSettlesAndCarriesTheEnemysLoot()
    {
        Bank(g => { g.deadBodyMass = 1; g.deadBodyDrag = 0; g.deadBodyDelayStopMoving = 0.5f; });
        var medkit = Pickup("Medkit");
        var enemy = Spawn(EnemyPrefab<Enemy>("RiotCop", e => { e.health = 1; e.lootInfos.Add(new LootInfo(medkit, 100)); }), new Vector3(3, 0));
        Frames(2);
        enemy.makeDamage(1, hero, Vector3.zero, 50);
        var body = GameManager.instance.enemyCollection.transform.Find("RiotCopDead(Clone)").gameObject;
        var rb = body.GetComponent<Rigidbody2D>();
        Seconds(0.2f);
        Assert.True(rb.velocity.x > 2f && body.transform.position.x > 3.2f);
        Seconds(0.4f);
        Assert.Equal(Vector2.zero, rb.velocity);
        Assert.True(rb.isKinematic);
        Assert.False(body.GetComponent<Collider2D>().enabled);
        var drop = GameManager.instance.pickupCollection.transform.Cast<Transform>().Single();
        Assert.Equal("Medkit(Clone)", drop.name);
        Assert.Empty(body.GetComponent<LootTable>().lootInfos);
        NoErrors();
    }

    [Fact]
    public void LootTableRollsEachEntryAroundTheBodyAndPutsUniqueDropsAtTheSetSpot()
    {
        Bank();
        var gold = Pickup("GoldBar", "UniqueDrop");
        var body = Body("VaultDead", (Pickup("Medkit"), 100), (Pickup("Ammo"), 0), (gold, 100));
        Singleton<GameSettings>.Instance.uniqueDropPosition = new Vector3(5, 5);
        var at = new Vector3(-2, 1);
        TrashMan.SafeSpawn(body, at, Quaternion.identity, 0);
        Frames(3);
        var drops = GameManager.instance.pickupCollection.transform.Cast<Transform>().ToDictionary(t => t.name);
        Assert.Equal(new[] { "GoldBar(Clone)", "Medkit(Clone)" }, drops.Keys.OrderBy(k => k));
        Assert.Equal(1f, Vector3.Distance(drops["Medkit(Clone)"].position, at), 3);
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
        img.AddComponent<DamagedImage>().states = new[] { new DamagedImage.DamageState { hpPercent = 50, sprite = broken }, new DamagedImage.DamageState { hpPercent = 100 } };
        var kiosk = Spawn(prefab, new Vector3(2, 0));
        var look = kiosk.GetComponentInChildren<SpriteRenderer>();
        Frames(1);
        kiosk.makeDamage(6, hero, hero.transform.position);
        Assert.Same(broken, look.sprite);
        Seconds(0.22f);
        Assert.Equal(gp.EnemyDmgTintEffect.tintColor, look.color);
        Seconds(0.25f);
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), look.color);
        NoErrors();
    }

    [Fact]
    public void ObjectWithHPDetonatesAndIsReleasedWhenItsHPRunsOut()
    {
        Bank();
        var blast = BulletPrefab().GetComponent<Bullet>();
        var prefab = Crate("GasTank", 4);
        prefab.useDetonateBulletPrefab = true;
        prefab.detonateBulletPrefab = blast;
        var tank = Spawn(prefab, new Vector3(-3, 2));
        Frames(1);
        tank.makeDamage(3, hero, hero.transform.position);
        Assert.True(tank.gameObject.activeSelf);
        tank.makeDamage(3, hero, hero.transform.position);
        Assert.False(tank.gameObject.activeSelf);
        Assert.Equal(new Vector3(-3, 2), Object.FindObjectsOfType<Bullet>().Single().transform.position);
        Assert.NotNull(GameManager.instance.enemyCollection.transform.Find("GasTankDead(Clone)"));
        var again = Spawn(prefab, new Vector3(1, 1));
        Assert.Same(tank, again);
        Assert.Equal(4f, again.GetCurHP());
        NoErrors();
    }

    // A boss prefab: two gun slots (BossWeapon added by Awake), a body, and its phases.
    static T BossPrefab<T>(string name, float hp, params AttackTurn[] attacks) where T : Boss
    {
        var go = EngineLoop.NewPrefab(name);
        go.tag = "Enemy";
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        go.AddComponent<BoxCollider2D>();
        var boss = go.AddComponent<T>();
        boss.gun1 = Child(go, "Gun1").transform;
        boss.gun2 = Child(go, "Gun2").transform;
        boss.baseHealth = hp;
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
        var boss = Spawn(BossPrefab<Boss>("Boss", 200, Phase(pistol, AttackTurn.NextAttackConditionType.END_DURATION, 0.5f),
            Phase(rifle, AttackTurn.NextAttackConditionType.INFINITY, 0)), new Vector3(0, 4));
        var bar = GameManager.instance.FindHudSlider("MiniBossHealthBar");
        boss.health.SetValueBar(bar);
        boss.SetCanAttack(true);
        hero.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        Seconds(0.3f);
        var w1 = boss.gun1.GetComponent<BossWeapon>();
        Assert.Same(pistol, w1.CurrentWeapon);
        Assert.Equal(Vector2.zero, w1.smartPos);
        Assert.Equal(2, Object.FindObjectsOfType<Bullet>().Length);
        Assert.True(Object.FindObjectsOfType<Bullet>().All(b => b.GetComponent<Rigidbody2D>().velocity.y < -9f));
        Seconds(0.4f);
        Assert.Same(rifle, w1.CurrentWeapon);
        Assert.True(bar.gameObject.activeSelf);
        Assert.Equal(200f, bar.maxValue);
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
        Assert.Equal(20f, boss.GetCurHP());
        boss.makeDamage(30, hero, hero.transform.position);
        boss.makeDamage(30, hero, hero.transform.position);
        Assert.Same(boss.gameObject, announced);
        Assert.False(boss.gameObject.activeSelf);
        Assert.False(boss.health.GetValueBar().gameObject.activeSelf);
        Assert.NotNull(GameManager.instance.enemyCollection.transform.Find("BossDead(Clone)"));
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
        Assert.Same(spawned, BossLootTable.deadBodyBoss);
        Seconds(0.15f);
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
        mb.makeDamage(40, hero, hero.transform.position);
        Assert.True(Singleton<GameSettings>.Instance.IsPause);
        Assert.Equal(1, events);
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
        hero.GetComponent<HeroHealth>().MakeHeroDmg(1000);
        mb.makeDamage(40, hero, hero.transform.position);
        Assert.Equal(40f, mb.GetCurHP());
    }

    [Fact]
    public void MiniBossSpawnerPutsTheStagesMiniBossAtTheBankSpotWithTheHudBar()
    {
        Bank();
        var prefab = BossPrefab<BankMiniBoss>("MBLv1", 40);
        prefab.gameObject.AddComponent<TurnToTarget>();
        gp.stagesDataV2.stages[0].bossPrefab = prefab;
        var spawner = Make<MiniBossSpawner>("MiniBossSpawner");
        spawner.bankScene1Position = new Vector2(6, -2);
        spawner.bankScene2Position = new Vector2(-6, 2);
        Seconds(0.4f);
        Assert.Empty(Object.FindObjectsOfType<BankMiniBoss>());
        Seconds(0.2f);
        var mb = Object.FindObjectsOfType<BankMiniBoss>().Single();
        Assert.Equal(new Vector3(-6, 2), mb.transform.position); // the scene's name holds no "1"

        Assert.Same(GameManager.instance.FindHudSlider("MiniBossHealthBar"), mb.health.GetValueBar());
        Assert.Same(hero.transform, mb.GetComponent<TurnToTarget>().target);
        NoErrors();
    }

    [Fact]
    public void TurretAimsAtTheHeroAndFiresOnlyWithinRange()
    {
        Bank(g => g.smartHPBar = false);
        var prefab = BossPrefab<Turret>("Turret", 30, Phase(Gun(2), AttackTurn.NextAttackConditionType.INFINITY, 0));
        var rotate = Child(prefab.gameObject, "RotatePart", typeof(TurnToTarget));
        Child(rotate, "Human");
        prefab.barName = "MiniBossHealthBar";
        prefab.attackRange = 5;
        var turret = Spawn(prefab, new Vector3(0, 3));
        turret.SetCanAttack(true);
        Seconds(1f);
        Assert.Same(hero.transform, turret.GetComponentInChildren<TurnToTarget>().target);
        Assert.True(Vector3.Angle(turret.transform.Find("RotatePart").right, Vector3.down) < 5f);
        Assert.NotNull(turret.health.GetValueBar());
        var hp = GameManager.instance.GetHeroAttribute(ERPGAttributeType.HP);
        Assert.True(hp.CurValue < hp.BaseValue);
        hero.transform.position = new Vector3(8, 3);
        Seconds(0.5f);
        float hpFar = hp.CurValue;
        Seconds(1f);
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
        var car = Spawn(prefab, new Vector3(0.8f, 0));
        var look = car.transform.Find("img").GetComponent<SpriteRenderer>();
        var hp = GameManager.instance.GetHeroAttribute(ERPGAttributeType.HP);
        Frames(3);
        Assert.Equal(hp.BaseValue - 7, hp.CurValue);
        car.makeDamage(4, hero, hero.transform.position);
        Assert.Same(clean, look.sprite);
        car.makeDamage(2, hero, hero.transform.position);
        Assert.Equal(4f, car.GetCurHP());
        Assert.Same(dented, look.sprite);
        car.makeDamage(4, hero, hero.transform.position);
        Assert.Same(car, Spawn(prefab, new Vector3(9, 9)));
        Assert.Same(clean, look.sprite);
        NoErrors();
    }

    [Fact]
    public void EnemyGeneratorKeepsTheLevelsEnemiesAroundTheHeroAndReplacesFarOnes()
    {
        Random.InitState(3);
        var riot = Foe("RiotCop");
        Bank(Level(3, 0.1f, riot), eg => { eg.enemySpawnHorDistMin = 6; eg.enemySpawnHorDistMax = 8; });
        Pool(riot);
        Seconds(1f);
        var first = Active<Enemy>();
        Assert.Equal(3, first.Length);
        foreach (var e in first)
        {
            Assert.InRange(Vector3.Distance(e.transform.position, hero.transform.position), 3f, 9f);
            Assert.Equal(Mathf.Round(e.transform.position.x), e.transform.position.x);
        }
        hero.transform.position = new Vector3(20, 0);
        Seconds(0.5f);
        var moved = Active<Enemy>();
        Assert.Equal(3, moved.Length);
        Assert.All(moved, e => Assert.InRange(Vector3.Distance(e.transform.position, hero.transform.position), 3f, 9f));
        Assert.Subset(first.ToHashSet(), moved.ToHashSet());
        GameManager.instance.enemyGenerator.LevelEnd();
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
        road.GetComponent<BoxCollider2D>().size = new Vector2(30, 60);
        road.GetComponent<BoxCollider2D>().isTrigger = true;
        Seconds(1f);
        var cars = Active<EnemyCar>();
        Assert.Equal(3, cars.Length);
        Assert.All(cars, c => Assert.True(c.transform.position.x >= 0));
        Assert.Contains(Logs, l => l.StartsWith("SpawnEnemy PoliceCar"));
        Assert.Equal(0, Singleton<GameSettings>.Instance.BadSpawns);
        Object.Destroy(road);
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
        local.pauseTime = -1;
        Frames(1);
        spawner.SendMessage("ActivateSpawn");
        Seconds(1f);
        var pack = Active<Enemy>();
        Assert.Equal(3, pack.Length);
        Assert.All(pack, e => Assert.InRange(Vector3.Distance(e.transform.position, spawner.transform.position), 1f, 3.8f));
        Assert.Equal(pack.Cast<BaseEnemy>().ToHashSet(), local.availableEnemies.ToHashSet());
        hero.transform.position = new Vector3(-8, 2);
        Frames(2);
        Assert.Empty(Active<Enemy>());
        Assert.Empty(local.availableEnemies);
        NoErrors();
    }

    [Fact]
    public void BossSpawnerPutsTheBossBesideItAndNeverDropsItForDistance()
    {
        Bank();
        var spawner = Build<BossSpawner>("BossSpawner", b => { b.bossPrefab = BossPrefab<Boss>("Boss", 100); b.activateOnStart = true; }, new Vector3(-6, 4));
        Frames(2);
        var boss = Active<Boss>().Single();
        Assert.True(Vector3.Distance(boss.transform.position, spawner.transform.position) < 0.75f);
        Assert.Same(boss, spawner.availableEnemies.Single());
        hero.transform.position = new Vector3(25, -25);
        Seconds(1f);
        Assert.True(boss.gameObject.activeSelf);
        NoErrors();
    }
}
