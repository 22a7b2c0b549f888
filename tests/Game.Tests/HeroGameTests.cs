/*
 * Hero gameplay checks run frame by frame on the engine test harness. Most facts build a
 * HeroScene, drive the fake Input, advance time with Frames or Seconds, and then assert on
 * velocities, rotations, health attributes, ammo counts and objects spawned by name. Static
 * helpers supply the fixtures: Target and Foe build enemy-tagged bodies, EmptyCarAt builds an
 * enterable car, Press taps a button, and Live finds live objects by name. Some state outlives a
 * scene, such as the GameSettings singleton and the DualWieldController weapons. Tests therefore
 * reset that state first or compare against a value read before acting.
 */
using System.Linq;
using CommonTests;
using RenleTra;
using UnityEngine;
using Xunit;

// Hero jobs: the weapon table and the test player alone, the rest in the game scene (HeroScene): the real GameManager, HUD and hero.
public class HeroGameTests : EngineTest
{
    /// <summary>
    /// Pure table lookups with no scene. The last two asserts check the purchase rule: 1200 money
    /// buys an AK47, and a negative budget still falls back to the pistol rather than to no weapon.
    /// </summary>
    [Fact]
    public void WeaponManager_table_gives_each_type_its_stats_and_the_best_affordable_type()
    {
        Assert.Equal(7, WeaponManager.getAmmoCount(WeaponManager.WeaponType.PISTOL));
        Assert.Equal(0.12f, WeaponManager.getFireRate(WeaponManager.WeaponType.AK47));
        Assert.Equal(9, WeaponManager.getPathLength(WeaponManager.WeaponType.AK47));
        Assert.Equal(WeaponManager.WeaponType.AK47, WeaponManager.getAvailableWeapon(1200));
        Assert.Equal(WeaponManager.WeaponType.PISTOL, WeaponManager.getAvailableWeapon(-5));
    }

    [Fact]
    public void TestPlayer_points_its_up_axis_at_the_mouse_and_thrusts_along_it()
    {
        // The camera sits at z = -10, looking at the z = 0 plane. The test player's mouse aim
        // needs a camera tagged MainCamera to turn screen points into world points.
        Make<Camera>("Main Camera", new Vector3(0, 0, -10)).tag = "MainCamera";
        var player = Build<TestPlayer>("Player", p => p.speed = 10);
        var rb = player.gameObject.AddComponent<Rigidbody2D>();
        // Mouse straight to the right of the player, on screen.
        Input.SetMousePosition(new Vector3(Screen.width, Screen.height / 2f, 0));
        Input.SetAxis("Vertical", 1);
        Frames(3);
        // A z rotation of 270 degrees turns the local up (0,1) into (1,0), which means the up axis
        // points at the mouse. The thrust from the Vertical axis must then push along +x with
        // almost no y.
        Assert.Equal(270f, player.transform.eulerAngles.z, 1);
        Assert.True(rb.velocity.x > 0.1f && Mathf.Abs(rb.velocity.y) < 0.01f, rb.velocity.ToString());
        NoErrors();
    }

    /// <summary>
    /// Read on each use from JoystickManager, so tests press whatever name the manager currently
    /// reports.
    /// </summary>
    static string Fire => JoystickManager.fireButtonName;

    /// <summary>
    /// The object stays inactive while its Rigidbody2D, collider and ObjectWithHP are added and
    /// filled in. ObjectWithHP's Awake and OnEnable therefore run only at SetActive(true), after
    /// health, the dead-body prefab and an empty loot list are already set.
    /// </summary>
    static ObjectWithHP Target(Vector3 pos, float hp, string name = "Barrel")
    {
        var go = new GameObject(name);
        go.tag = "Enemy";
        go.SetActive(false);
        go.transform.position = pos;
        // A kinematic body keeps the target still when bullets or splash push it, so
        // distance-based asserts stay valid.
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        go.AddComponent<BoxCollider2D>();
        var t = go.AddComponent<ObjectWithHP>();
        t.health = hp;
        t.deadBodyPrefab = EngineLoop.NewPrefab("DeadBody");
        t.lootInfos = new System.Collections.Generic.List<LootInfo>();
        go.SetActive(true);
        return t;
    }

    /// <summary>
    /// Builds a car tagged EmptyCar with a sprite, a collider and an EmptyCar whose pressCarDamage
    /// is 10. That 10 is the ram damage the car tests expect (30 → 20).
    /// </summary>
    static GameObject EmptyCarAt(Vector3 pos)
    {
        var car = new GameObject("EmptyCar");
        car.tag = "EmptyCar";
        car.transform.position = pos;
        car.AddComponent<SpriteRenderer>();
        car.AddComponent<BoxCollider2D>();
        car.AddComponent<EmptyCar>().pressCarDamage = 10;
        return car;
    }

    /// <summary>
    /// The button is held for the given number of frames and then released for one more frame. This
    /// lets the code that reads the button see both the press and the release before the next step.
    /// </summary>
    static void Press(string button, int frames = 1)
    {
        Input.SetButton(button, true);
        Frames(frames);
        Input.SetButton(button, false);
        Frames(1);
    }

    /// <summary>
    /// Matches by exact name, so pooled clones are found as "Bullet(Clone)". Tests that care about
    /// pooling filter further on activeSelf.
    /// </summary>
    static GameObject[] Live(string name) => Object.FindObjectsOfType<Transform>().Where(t => t.name == name).Select(t => t.gameObject).ToArray();

    [Fact]
    public void Hero_walks_by_the_axes_and_aims_at_the_mouse()
    {
        var s = new HeroScene();
        var rb = s.hero.GetComponent<Rigidbody2D>();
        Input.SetAxis("Horizontal", -1);
        Frames(3);
        // A Horizontal of -1 gives (-4, 0), which fixes the walk speed at 4 units per second.
        // Later tests reuse that 4 for Vertical movement and halve it in mud.
        Assert.Equal(new Vector2(-4, 0), rb.velocity);
        Assert.Equal(90f, s.hero.transform.eulerAngles.z, 1);
        // The animator's Speed parameter is set to 1 while walking, not to the velocity magnitude
        // of 4.
        Assert.Equal(1f, s.hc.HeroSprite.GetComponent<Animator>().GetFloat("Speed"));

        Input.SetAxis("Horizontal", 0);
        // Aims the mouse 100 pixels above the hero on screen. The expected rotation is then
        // checked with the hero standing still.
        Input.SetMousePosition(s.cam.WorldToScreenPoint(s.hero.transform.position) + Vector3.up * 100);
        Frames(3);
        Assert.Equal(Vector2.zero, rb.velocity);
        Assert.Equal(180f, s.hero.transform.eulerAngles.z, 1);

        // With a gamepad, right-stick drift inside the dead zone does not turn the hero.
        Input.SetJoystickNames("Pad");
        Input.SetAxis(JoystickManager.rvAxesName, -0.005f);
        // The wait is just over a second before the angle is checked. After the joystick list is
        // cleared, the same wait runs again before the test ends.
        Seconds(1.1f);
        Assert.Equal(90f, s.hero.transform.eulerAngles.z, 1);
        Input.SetJoystickNames();
        Seconds(1.1f);
        NoErrors();
    }

    [Fact]
    public void Hero_fires_the_current_weapon_and_the_bullet_takes_the_enemys_health()
    {
        var s = new HeroScene();
        var barrel = Target(new Vector3(3, 0, 0), 10);
        // One tap fires one shot. The magazine drops from 30 (the ammo bar test shows a maximum of
        // 30) to 29, and exactly one active pooled bullet exists.
        Press(Fire);
        Assert.Equal(29, s.weapon.currentBulletCount);
        Assert.Single(Live("Bullet(Clone)"), b => b.activeSelf);
        Seconds(0.5f);
        // The barrel starts at 10 and the default weapon takes 4 per hit, leaving 6.
        Assert.Equal(6f, barrel.GetCurHP());
        NoErrors();
    }

    [Fact]
    public void Hero_gets_into_the_nearest_empty_car_and_out_beside_it()
    {
        // The cool-down of 0.5 s is what the later Seconds(0.6f) waits are sized to clear.
        // checkCarPivot is switched on for the first scene entry.
        var s = new HeroScene(g => { g.enterCarCooldown = 0.5f; g.scenesData.scenes[0].checkCarPivot = true; });
        s.Map();
        s.hc.carCamera = GameScene.Asset<CameraData>(c => { c.size = 8; c.m_marginX = 3; });
        // The car camera data and the camera pivot must be assigned before entering. The size and
        // margin asserts read what the car switch applies to the camera.
        s.hc.cameraPivot = Child(s.hero, "Pivot");
        s.cam.GetComponent<APCamera>().player = s.hero.transform;
        var car = EmptyCarAt(new Vector3(1, 0, 0));
        // Two frames let the car's components start before Submit is pressed near it. The car at
        // (1,0,0) is the nearest one.
        Frames(2);
        Press(JoystickManager.submitButtonName);
        Assert.True(s.hc.IsInCar);
        Assert.Equal((8f, 3f), (s.cam.orthographicSize, s.cam.GetComponent<APCamera>().m_marginX));
        // Unity's overloaded == makes a destroyed object compare equal to null. The EmptyCar
        // object is consumed on entry, and the hero takes its position.
        Assert.True(car == null);
        Assert.Equal(new Vector3(1, 0, 0), s.hero.transform.position);
        Assert.True(s.hc.CarSprite.activeSelf && !s.hc.HeroSprite.activeSelf);
        // Mass goes from 1 to 3 in the car and back to 1 on foot, so ramming and being pushed feel
        // heavier while driving.
        Assert.Equal(3f, s.hero.GetComponent<Rigidbody2D>().mass);
        Assert.Equal(50f, s.Attr(ERPGAttributeType.CAR_HP).CurValue);

        // With the hero in the car, 20 damage goes to CAR_HP (50 → 30). The car left behind on
        // exit must then carry hp 30.
        s.health.makeDamage(20);
        Seconds(0.6f);
        Press(JoystickManager.submitButtonName);
        Assert.False(s.hc.IsInCar);
        // Leaving restores the walking camera, size 5 with margin 1. The hero stands 1 unit from
        // the new EmptyCar at the old spot (1,0).
        Assert.Equal((5f, 1f), (s.cam.orthographicSize, s.cam.GetComponent<APCamera>().m_marginX));
        Assert.Equal(1f, Vector2.Distance(s.hero.transform.position, new Vector2(1, 0)), 2);
        Assert.Equal(1f, s.hero.GetComponent<Rigidbody2D>().mass);
        var left = GameObject.FindGameObjectsWithTag("EmptyCar").Single();
        Assert.Equal(new Vector3(1, 0, 0), left.transform.position);
        Assert.Equal(30f, left.GetComponent<EmptyCar>().hp);

        // The same car again keeps its damage, after a pause inside the cool-down.
        s.gm.PauseGame(true);
        Frames(1);
        s.gm.PauseGame(false);
        Seconds(0.6f);
        // Calls CheckEnterCar directly, without pressing Submit. The car's stored hp of 30 becomes
        // CAR_HP again instead of the fresh 50.
        s.hc.CheckEnterCar(left);
        Assert.True(s.hc.IsInCar);
        Assert.Equal(30f, s.Attr(ERPGAttributeType.CAR_HP).CurValue);
        NoErrors();
    }

    [Fact]
    public void Hero_applies_pickups_health_heals_and_money_is_added()
    {
        var s = new HeroScene();
        // HP goes 100 → 50, the medkit's fixed 20 (min = max) brings it to 70, and its bonus_exp
        // adds 10 to the session experience.
        s.health.makeDamage(50);
        // The pickup sits at (9,9), away from the hero, so only the direct ApplyPickup call
        // applies it.
        var medkit = Make<Pickup>("MedKit", new Vector3(9, 9, 0));
        medkit.attributeType = Pickup.AttributeType.HEALTH;
        medkit.minValue = medkit.maxValue = 20;
        medkit.bonus_exp = 10;
        s.hc.ApplyPickup(medkit);
        Assert.Equal(70f, s.Attr(ERPGAttributeType.HP).CurValue);
        Assert.Equal(10, GamerController.Session.Exp);

        var cash = Make<Pickup>("Cash", new Vector3(9, 9, 0));
        cash.attributeType = Pickup.AttributeType.CURRENCY_2;
        cash.minValue = cash.maxValue = 100;
        // Rubles are read before and after from the singleton, because GameSettings outlives a
        // single scene.
        float before = Singleton<GameSettings>.Instance.heroRubles;
        s.hc.ApplyPickup(cash);
        Assert.Equal(before + 100, Singleton<GameSettings>.Instance.heroRubles);
        Frames(1);
        // One frame after it is applied, the medkit is either destroyed or turned off.
        Assert.True(medkit == null || !medkit.gameObject.activeSelf);
        NoErrors();
    }

    /// <summary>
    /// Built like Target: inactive while the body, collider, animator, a "Gun" child with a
    /// GunObject, and EnemyWeapon are added and set, then activated so Enemy starts with its fields
    /// filled. The trigger flag lets the car tests drive through the foe instead of bouncing off
    /// it.
    /// </summary>
    static Enemy Foe(Vector3 pos, float hp, WeaponClass gun, bool trigger = false, string name = "Thug")
    {
        var go = new GameObject(name);
        go.tag = "Enemy";
        go.SetActive(false);
        go.transform.position = pos;
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<BoxCollider2D>().isTrigger = trigger;
        go.AddComponent<Animator>();
        var g = new GameObject("Gun");
        g.transform.SetParent(go.transform, false);
        g.AddComponent<GunObject>();
        go.AddComponent<EnemyWeapon>().weaponClass = gun;
        var e = go.AddComponent<Enemy>();
        e.health = hp;
        e.lootInfos = new System.Collections.Generic.List<LootInfo>();
        e.deadBodyPrefab = EngineLoop.NewPrefab("DeadBody");
        go.SetActive(true);
        return e;
    }

    /// <summary>
    /// The weapon class must be set before Equip(s.hero) so that equipping builds the gun from the
    /// new class.
    /// </summary>
    static void Equip(HeroScene s, WeaponClass wc)
    {
        s.weapon.weaponClass = wc;
        s.weapon.Equip(s.hero);
    }

    [Fact]
    public void Car_rams_enemies_at_speed_once_per_interval_and_slow_zones_slow_the_walk()
    {
        var s = new HeroScene();
        var rb = s.hero.GetComponent<Rigidbody2D>();
        // An "SlowMove"-tagged trigger at (0,-3). The hero is put inside it, and walking right
        // gives 2 instead of 4, half speed.
        var slow = Make<BoxCollider2D>("Mud", new Vector3(0, -3, 0));
        slow.isTrigger = true;
        slow.tag = "SlowMove";
        s.hero.transform.position = new Vector3(0, -3, 0);
        Input.SetAxis("Horizontal", 1);
        Frames(3);
        Assert.Equal(2f, rb.velocity.x, 3);
        Input.SetAxis("Horizontal", 0);

        s.hero.transform.position = Vector3.zero;
        Frames(2);
        // The car is entered at the origin. The thug at y = 1.2 is a trigger with zero attack
        // ranges, so it neither blocks the car nor shoots back.
        s.hc.CheckEnterCar(EmptyCarAt(Vector3.zero));
        var thug = Foe(new Vector3(0, 1.2f, 0), 30, HeroScene.Gun(1), trigger: true);
        thug.attackRange = thug.hardcoreAttackRange = 0;
        // The velocity is set to 6 upward on each of 20 frames, so the car stays in contact with
        // the thug for many frames. HP 30 → 20 is a single 10-point ram, which shows the interval
        // between hits.
        for (int i = 0; i < 20; i++) { rb.velocity = new Vector2(0, 6); Frames(1); }
        Assert.Equal(20f, thug.GetCurHP());
        NoErrors();
    }

    [Fact]
    public void Car_drives_and_steers_by_input_leaving_opaque_tire_marks()
    {
        var s = new HeroScene();
        s.hc.CheckEnterCar(EmptyCarAt(Vector3.zero));
        Frames(1);
        // No tire marks exist right after entering, before any throttle.
        Assert.Empty(Live("Tire(Clone)"));
        Input.SetAxis("Vertical", 1);
        Input.SetAxis("Horizontal", 1);
        Seconds(0.5f);
        // Throttle with right steering: it turns from heading up to heading right.
        Assert.True(s.hero.GetComponent<Rigidbody2D>().velocity.x > 5f);
        var tires = Live("Tire(Clone)");
        // Half a second of driving leaves between 3 and 6 marks. Each one is parented to the
        // GameManager's bulletCollection and starts fully opaque (alpha 1).
        Assert.InRange(tires.Length, 3, 6);
        Assert.All(tires, t => Assert.Same(s.gm.bulletCollection.transform, t.transform.parent));
        Assert.Equal(1f, tires[0].GetComponent<SpriteRenderer>().color.a);
        NoErrors();
    }

    [Fact]
    public void Acid_spot_burns_the_hero_every_dmgRate_and_player_acid_burns_enemies()
    {
        var s = new HeroScene();
        var acid = Make<BoxCollider2D>("Acid", Vector3.zero);
        acid.isTrigger = true;
        var spot = acid.gameObject.AddComponent<AcidSpot>();
        spot.isEnemyAcid = true;
        spot.acidDamage = 5;
        // Damage 5 every 0.5 s. In 1.1 s two ticks land, so HP goes 100 → 90.
        spot.dmgRate = 0.5f;
        Seconds(1.1f);
        Assert.Equal(90f, s.Attr(ERPGAttributeType.HP).CurValue);

        // Switching to player acid flips which side gets burned. The hero is moved to x = -5, off
        // the spot, and a 10 HP barrel at the origin loses one 5-point tick in 0.6 s.
        spot.isEnemyAcid = false;
        s.hero.transform.position = new Vector3(-5, 0, 0);
        var barrel = Target(Vector3.zero, 10);
        Seconds(0.6f);
        Assert.Equal(5f, barrel.GetCurHP());
        NoErrors();
    }

    [Fact]
    public void Piercing_grenade_explodes_at_its_range_end_hurting_all_around_and_leaves_an_acid_hole()
    {
        var s = new HeroScene();
        var hole = EngineLoop.NewPrefab("AcidHole");
        hole.AddComponent<CircleCollider2D>().isTrigger = true;
        // Sets the private useGlobalDmgKoef on the hole prefab's AcidSpot, so spawned holes scale
        // their damage. The test expects AcidDamage 4.
        GameScene.Set(hole.AddComponent<AcidSpot>(), "useGlobalDmgKoef", true);
        // With a range of 3 and piercing on, the grenade does not stop on a target. It bursts at x
        // = 3 with radius 1.5 and 3 splash damage.
        Equip(s, HeroScene.Gun(4, range: 3, bulletSetup: b => { b.dealSplashDamage = true; b.splashRadius = 1.5f; b.splashDamage = 3; b.holePrefab = hole; b.piersingEffect = true; }));
        var up = Target(new Vector3(3, 1.2f, 0), 10);
        var down = Target(new Vector3(3, -1.2f, 0), 10);
        var far = Target(new Vector3(3, 4, 0), 10);
        Press(Fire);
        Seconds(0.5f);
        Assert.Equal(7f, up.GetCurHP());
        Assert.Equal(7f, down.GetCurHP());
        // The targets at y = ±1.2 are 1.2 from the burst (inside 1.5) and drop 10 → 7. The one at
        // y = 4 is 4 away and keeps 10.
        Assert.Equal(10f, far.GetCurHP());
        var acid = Live("AcidHole(Clone)").Single().GetComponent<AcidSpot>();
        Assert.Equal(3f, acid.transform.position.x, 0);
        Assert.Equal(4f, acid.AcidDamage);
        NoErrors();
    }

    [Fact]
    public void Bullet_collection_clear_puts_every_bullet_away()
    {
        var s = new HeroScene();
        // Holding fire for 20 frames puts at least three bullets in the air, so clear() is tested
        // on more than one.
        Press(Fire, 20);
        var flying = Live("Bullet(Clone)").Where(b => b.activeSelf).ToArray();
        Assert.True(flying.Length >= 3);
        // The BulletCollection component is added and clear() is called at once. Every bullet that
        // was flying must end up inactive.
        s.gm.bulletCollection.AddComponent<BulletCollection>().clear();
        Assert.All(flying, b => Assert.False(b.activeSelf));
        NoErrors();
    }

    [Fact]
    public void Acid_bullet_leaves_a_hole_where_it_hurts()
    {
        var s = new HeroScene();
        var hole = EngineLoop.NewPrefab("Hole");
        // An AcidBullet with a hole prefab. The barrel loses the usual 4 (10 → 6), and one hole
        // appears near its x = 3.
        Equip(s, HeroScene.Gun(4, bulletSetup: b => b.holePrefab = hole, bulletType: typeof(AcidBullet)));
        var barrel = Target(new Vector3(3, 0, 0), 10);
        Press(Fire);
        Seconds(0.5f);
        Assert.Equal(6f, barrel.GetCurHP());
        Assert.InRange(Live("Hole(Clone)").Single().transform.position.x, 2.3f, 3.5f);
        NoErrors();
    }

    [Fact]
    public void Alone_bullet_sets_itself_up_and_flies_on_enable()
    {
        var s = new HeroScene();
        var barrel = Target(new Vector3(4, -3, 0), 10);
        var go = new GameObject("Alone");
        // Kept inactive until speed, damage, despawn distance and zero dispersion are set.
        // Activation then aims and launches it by itself.
        go.SetActive(false);
        go.transform.position = new Vector3(1, -3, 0);
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<CircleCollider2D>().isTrigger = true;
        var b = go.AddComponent<AloneBullet>();
        b.Damage = 5; b.Speed = 10; b.DespawnDistance = 10; b.DispersionCoef = 0; b.VertDispersionCoef = 0;
        go.SetActive(true);
        // With dispersion 0, the velocity right after enabling is exactly Speed along +x, (10, 0).
        Assert.Equal(new Vector2(10, 0), go.GetComponent<Rigidbody2D>().velocity);
        Seconds(0.5f);
        Assert.Equal(5f, barrel.GetCurHP());
        // It flies from x = 1 to the barrel at x = 4 and deals 5 (10 → 5). One active BulletHole
        // clone lands near the barrel.
        Assert.InRange(Live("BulletHole(Clone)").Single(h => h.activeSelf).transform.position.x, 2.8f, 4.5f);
        NoErrors();
    }

    [Fact]
    public void Pickup_homes_to_the_hero_once_near_and_is_collected()
    {
        var s = new HeroScene();
        // A local factory for fixed 50-dollar pickups, min = max so the value is not random.
        Pickup Cash(Vector3 pos)
        {
            var p = Make<Pickup>("Cash", pos);
            p.attributeType = Pickup.AttributeType.CURRENCY_1;
            p.minValue = p.maxValue = 50;
            return p;
        }
        var near = Cash(new Vector3(1.5f, 0, 0));
        var far = Cash(new Vector3(6, 0, 0));
        float before = Singleton<GameSettings>.Instance.heroDollars;
        Seconds(1);
        Assert.Equal(before + 50, Singleton<GameSettings>.Instance.heroDollars);
        // The near pickup, 1.5 from the hero, homes in within a second and is gone, and the dollar
        // total rises by exactly 50. The one at 6 never moves.
        Assert.False(near.gameObject.activeInHierarchy && near != null);
        Assert.Equal(new Vector3(6, 0, 0), far.transform.position);
        NoErrors();
    }

    [Fact]
    public void Boss_pickup_homes_from_afar_as_soon_as_it_appears()
    {
        var s = new HeroScene();
        // Placed 6 units away, the same distance that left a plain pickup in place. It still
        // arrives, and 70 is added, within 2 s.
        var p = Build<BossPickup>("BossCash", p => { p.attributeType = Pickup.AttributeType.CURRENCY_1; p.minValue = p.maxValue = 70; }, new Vector3(6, 0, 0));
        float before = Singleton<GameSettings>.Instance.heroDollars;
        Seconds(2);
        Assert.Equal(before + 70, Singleton<GameSettings>.Instance.heroDollars);
        NoErrors();
    }

    [Fact]
    public void Bomb_counts_down_its_sprites_then_blasts_the_hero_and_goes()
    {
        var s = new HeroScene();
        var one = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        var two = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        // Two 1×1 sprites serve as countdown phases. The blast radius of 3 covers the hero 1 unit
        // away.
        var bomb = Build<Bomb>("Bomb", b => { b.gameObject.AddComponent<SpriteRenderer>(); b.phases.Add(one); b.phases.Add(two); b.splashDamage = 10; b.splashRadius = 3; b.deadBodyPrefab = EngineLoop.NewPrefab("Crater"); b.lootInfos = new System.Collections.Generic.List<LootInfo>(); }, new Vector3(1, 0, 0));
        Seconds(0.5f);
        Assert.Same(one, bomb.GetComponent<SpriteRenderer>().sprite);
        Seconds(1);
        // At 0.5 s the first phase shows and at 1.5 s the second. HP is still 100, so the blast
        // comes only after the last phase.
        Assert.Same(two, bomb.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(100f, s.Attr(ERPGAttributeType.HP).CurValue);
        Seconds(0.7f);
        // By 2.2 s the 10 splash damage has landed (100 → 90), and the bomb is destroyed or
        // inactive.
        Assert.Equal(90f, s.Attr(ERPGAttributeType.HP).CurValue);
        Assert.False(bomb != null && bomb.gameObject.activeSelf);
        NoErrors();
    }

    static string AltFire => JoystickManager.altFireButtonName;

    /// <summary>
    /// A one-entry drop/start list whose only choice is the given weapon, so any random pick from
    /// it is fixed.
    /// </summary>
    static WeaponChance[] Chance(WeaponClass wc) => new[] { new WeaponChance { prefab = wc } };

    [Fact]
    public void Dual_wield_fires_the_stage_start_base_weapon_or_the_alt_one()
    {
        // The dual-wield weapons are held in static state. They are reset first so that weapons
        // picked in an earlier test cannot carry over.
        DualWieldController.ResetWeapons();
        WeaponClass pistol = HeroScene.Gun(4), shotgun = HeroScene.Gun(9);
        var s = new HeroScene(g =>
        {
            g.dualwield_feature = true;
            g.stagesDataV2.stages[0].heroWeapon = new StagesDataV2.StageData.HeroWeapon { baseStartWeapons = Chance(pistol), altStartWeapons = Chance(shotgun) };
        }, heroSetup: h => h.AddComponent<DualWieldController>());
        // One second lets the stage start hand out the base start weapon (the pistol) before
        // anything is fired.
        Seconds(1);
        Assert.Same(pistol, s.weapon.CurrentWeapon);
        var barrel = Target(new Vector3(3, 0, 0), 20);
        Press(AltFire);
        Assert.Same(shotgun, s.weapon.CurrentWeapon);
        Seconds(0.5f);
        // AltFire switches to the shotgun and fires it: 20 - 9 = 11. Fire then switches back, and
        // the pistol takes 4 more, leaving 7.
        Assert.Equal(11f, barrel.GetCurHP());
        Press(Fire);
        Assert.Same(pistol, s.weapon.CurrentWeapon);
        Seconds(0.5f);
        Assert.Equal(7f, barrel.GetCurHP());
        NoErrors();
    }

    [Fact]
    public void Weapon_pickup_in_dual_wield_rolls_new_weapons_from_the_stage_drop_lists()
    {
        DualWieldController.ResetWeapons();
        WeaponClass rifle = HeroScene.Gun(6), rocket = HeroScene.Gun(20);
        var s = new HeroScene(g =>
        {
            g.dualwield_feature = true;
            // The alt start list is empty, so only the base weapon is given at the start. The drop
            // lists hold one rifle and one rocket.
            g.stagesDataV2.stages[0].heroWeapon = new StagesDataV2.StageData.HeroWeapon { baseStartWeapons = Chance(HeroScene.Gun(4)), altStartWeapons = new WeaponChance[0], baseDropWeapons = Chance(rifle), altDropWeapons = Chance(rocket) };
        }, heroSetup: h => h.AddComponent<DualWieldController>());
        Seconds(1.1f);
        var drop = Make<Pickup>("WeaponDrop", new Vector3(9, 9, 0));
        drop.attributeType = Pickup.AttributeType.WEAPON;
        // A WEAPON pickup rolls the base slot from baseDropWeapons, which gives the rifle.
        s.hc.ApplyPickup(drop);
        Assert.Same(rifle, s.weapon.CurrentWeapon);
        // The button is held, not tapped, for a single frame. That is enough for the current
        // weapon to read as the rocket from altDropWeapons.
        Input.SetButton(AltFire, true);
        Frames(1);
        Assert.Same(rocket, s.weapon.CurrentWeapon);
        NoErrors();
    }

    [Fact]
    public void Upgrade_manager_equips_the_next_weapon_of_its_sequence_on_a_weapon_pickup()
    {
        var s = new HeroScene();
        var upgrades = s.gm.heroWeaponUpgradeManager;
        var icon = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        // Gives the second upgrade its own icon and walk speed 5, so the asserts can tell that it,
        // not the first, was applied.
        upgrades.upgradeSequence[1].w_uiSprite = icon;
        upgrades.upgradeSequence[1].walkSpeed = 5;
        // The stage's own weapon was set up at the start; requests wait out its 2 s lock.
        Seconds(2);
        var drop = Make<Pickup>("WeaponDrop", new Vector3(9, 9, 0));
        drop.attributeType = Pickup.AttributeType.WEAPON;
        s.hc.ApplyPickup(drop);
        // Right after the pickup the current weapon is still sequence entry 0. The switch to entry
        // 1 shows only after 0.3 s.
        Assert.Same(upgrades.upgradeSequence[0], s.weapon.CurrentWeapon);
        Seconds(0.3f);
        Assert.Same(upgrades.upgradeSequence[1], s.weapon.CurrentWeapon);
        Assert.Equal(1, Singleton<GameSettings>.Instance.currentWeaponIndex);
        // Applying entry 1 sets the saved weapon index to 1, the hero's walk speed to 5, and the
        // HUD GunImage overrideSprite to the icon.
        Assert.Equal(5f, s.hc.WalkSpeed);
        Assert.Same(icon, s.gm.hud.transform.Find("HUDpanel/GunImage").GetComponent<UnityEngine.UI.Image>().overrideSprite);

        // With the last weapon a box changes nothing.
        Seconds(3);
        drop = Make<Pickup>("WeaponDrop", new Vector3(9, 9, 0));
        drop.attributeType = Pickup.AttributeType.WEAPON;
        s.hc.ApplyPickup(drop);
        Seconds(0.3f);
        Assert.Same(upgrades.upgradeSequence[1], s.weapon.CurrentWeapon);
        Assert.Equal(1, Singleton<GameSettings>.Instance.currentWeaponIndex);
        NoErrors();
    }

    [Fact]
    public void Hero_weapon_adds_the_mods_bonuses_and_shows_its_ammo_on_a_bar_until_death()
    {
        var s = new HeroScene(g =>
        {
            g.showHeroAmmoBar = true;
            // Two mods, DAMAGE and BULLET_SPEED, each with levelValue 50, are appended to the
            // existing mods array.
            g.weaponModsData.mods = g.weaponModsData.mods.Concat(new[] { new WeaponMods.WeaponMod { modType = WeaponMods.ModType.DAMAGE, levelValue = 50 },
                new WeaponMods.WeaponMod { modType = WeaponMods.ModType.BULLET_SPEED, levelValue = 50 } }).ToArray();
        });
        // Level 1 is set on every mod except the first, which includes both appended ones.
        foreach (var m in s.gp.weaponModsData.mods.Skip(1)) m.level = 1;
        var barrel = Target(new Vector3(3, 0, 0), 20);
        Press(Fire);
        var bullet = Live("Bullet(Clone)").Single(b => b.activeSelf);
        Assert.Equal(18f, bullet.GetComponent<Rigidbody2D>().velocity.x, 2);
        Seconds(0.5f);
        // Velocity 18 along x is asserted. 20 - 14 = 6 per hit, compared with 4 when unmodded, so
        // the damage mod raised it.
        Assert.Equal(14f, barrel.GetCurHP());
        var bar = s.gm.hud.transform.Find("AmmoBar").GetComponent<UnityEngine.UI.Slider>();
        Assert.True(bar.gameObject.activeSelf);
        // The ammo bar mirrors the magazine, 29 of 30 after one shot. It hides once the hero dies
        // from 1000 damage.
        Assert.Equal((29f, 30f), (bar.value, bar.maxValue));
        s.health.makeDamage(1000);
        Assert.False(bar.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void Enemy_weapon_fires_at_the_hero_with_difficulty_scaled_damage_and_its_fire_animation()
    {
        // The easy level's enemyDamageKoef of 2 doubles the enemy gun's 5, so the hero goes 100 →
        // 90 from one shot.
        var s = new HeroScene(g => g.easyLevelKoefs = new GlobalParams.LevelKoef { maxEnemiesKoef = 1, enemyDamageKoef = 2, enemyFireRateKoef = 1 });
        var gun = HeroScene.Gun(5, fireRate: 1);
        gun.shootAnimName = "Shoot";
        var thug = Foe(new Vector3(3, 0, 0), 10, gun);
        // The thug is at +x from the hero. Turning it 180 degrees makes its gun face the hero at
        // the origin.
        thug.transform.rotation = Quaternion.Euler(0, 0, 180);
        Seconds(0.6f);
        Assert.Equal(90f, s.Attr(ERPGAttributeType.HP).CurValue);
        Assert.True(thug.GetComponent<Animator>().GetBool("Shoot"));
        NoErrors();
    }

    [Fact]
    public void Input_controller_drives_the_hero_only_while_it_is_alive()
    {
        // BaseHeroInputController turns the axes and Fire into hero actions. The test checks that
        // it stops once the hero is dead.
        var s = new HeroScene(heroSetup: h => h.AddComponent<BaseHeroInputController>());
        Input.SetAxis("Vertical", 1);
        Input.SetButton(Fire, true);
        Frames(2);
        Assert.Equal(4f, s.hero.GetComponent<Rigidbody2D>().velocity.y);
        Assert.Equal(29, s.weapon.currentBulletCount);
        s.health.MakeHeroDmg(1000);
        var at = s.hero.transform.position;
        // After lethal damage, Vertical and Fire are still held, yet over 0.5 s neither the ammo
        // count (29) nor the position changes.
        Seconds(0.5f);
        Assert.Equal(29, s.weapon.currentBulletCount);
        Assert.Equal(at, s.hero.transform.position);
        NoErrors();
    }

    [Fact]
    public void Prototype_hero_walks_on_WASD_with_its_hero_motor_and_fires_on_Fire1()
    {
        var s = new HeroScene();
        // A bare prototype hero: a Rigidbody2D root with child motors and sprites. It is wired by
        // hand, without HeroScene.
        var proto = Make("Proto", new Vector3(0, -4, 0), typeof(Rigidbody2D));
        Child(proto, "Gun", typeof(GunObject));
        var heroMotor = Child(proto, "HeroMotor").AddComponent<HeroMotor>();
        heroMotor.speed = 3;
        heroMotor.sprite = Child(proto, "HeroSprite");
        var carMotor = Child(proto, "CarMotor").AddComponent<Motor>();
        carMotor.sprite = Child(proto, "CarSprite");
        var pc = proto.AddComponent<Hero_Controller>();
        pc.heroMotor = heroMotor; pc.carMotor = carMotor;
        Frames(1);
        Assert.True(heroMotor.sprite.activeSelf && !carMotor.sprite.activeSelf);
        Input.SetKey(KeyCode.W, true);
        Input.SetKey(KeyCode.S, true);
        // W and S are held together, and the result is (0, 3), the motor's speed upward.
        Frames(2);
        Assert.Equal(new Vector2(0, 3), proto.GetComponent<Rigidbody2D>().velocity);
        Input.SetKey(KeyCode.W, false); Input.SetKey(KeyCode.S, false);
        var barrel = Target(new Vector3(4, -4, 0), 10);
        // The mouse is 300 pixels right of the prototype, aiming at the barrel at (4,-4) on its
        // row. Fire1 then deals 4 (10 → 6).
        Input.SetMousePosition(s.cam.WorldToScreenPoint(proto.transform.position) + Vector3.right * 300);
        Frames(1);
        Press("Fire1");
        Seconds(0.5f);
        Assert.Equal(6f, barrel.GetCurHP());

        // Touching an empty car gets him in; Space leaves one that can be entered after the cool-down.
        proto.AddComponent<BoxCollider2D>();
        proto.GetComponent<Rigidbody2D>().velocity = Vector2.zero;   // no key held keeps the walk's velocity
        var car = Make("Car", proto.transform.position, typeof(BoxCollider2D));
        car.tag = "EmptyCar";
        // The car is placed on the prototype, and both now have colliders. Two frames of contact
        // consume the car and switch to the car motor's sprite.
        Frames(2);
        Assert.True(car == null);
        Assert.True(carMotor.sprite.activeSelf && !heroMotor.sprite.activeSelf);
        Input.SetKey(KeyCode.Space, true); Frames(1); Input.SetKey(KeyCode.Space, false);
        // Space leaves the car. Half a second later the hero is on foot with one EmptyCar beside
        // it.
        Seconds(0.5f);
        Assert.True(heroMotor.sprite.activeSelf && !carMotor.sprite.activeSelf);
        Assert.Single(GameObject.FindGameObjectsWithTag("EmptyCar"));
        // Still touching that car, the hero re-enters it within another 0.6 s, once the cool-down
        // has passed, and no EmptyCar is left.
        Seconds(0.6f);
        Assert.True(carMotor.sprite.activeSelf);
        Assert.Empty(GameObject.FindGameObjectsWithTag("EmptyCar"));
        NoErrors();
    }

    [Fact]
    public void Starship_controller_fires_the_current_weapon_down_its_ship()
    {
        var s = new HeroScene(heroSetup: h => h.AddComponent<HeroStarshipWeaponController>());
        // The usual hero controller is disabled, so only the starship controller reacts to Fire.
        // The ship is set to the identity rotation.
        s.hc.enabled = false;
        s.hero.transform.rotation = Quaternion.identity;
        var below = Target(new Vector3(0, -3, 0), 10);
        var right = Target(new Vector3(3, 0, 0), 10);
        Press(Fire);
        Seconds(0.5f);
        // Only the target below the ship loses 4 (10 → 6). The one to its right keeps 10, so shots
        // go along -y.
        Assert.Equal((6f, 10f), (below.GetCurHP(), right.GetCurHP()));
        NoErrors();
    }

    /// <summary>
    /// The two space weapons used for base and alt fire, set on the controller by heroSetup.
    /// </summary>
    static void SpaceGuns(GameObject h)
    {
        var sc = h.GetComponent<SpaceHeroController>();
        sc.weapon1 = HeroScene.Gun(5);
        sc.weapon2 = HeroScene.Gun(9);
    }

    [Fact]
    public void Space_hero_fires_base_and_alt_weapons_down_its_ship_and_a_stop_kills_the_pilot()
    {
        var s = new HeroScene(controller: typeof(SpaceHeroController), heroSetup: SpaceGuns);
        // The mouse is placed 200 pixels below the origin on screen.
        Input.SetMousePosition(s.cam.WorldToScreenPoint(Vector3.zero) + Vector3.down * 200);
        var below = Target(new Vector3(0, -3, 0), 20);
        Press(Fire);
        Seconds(0.5f);
        Assert.Equal(15f, below.GetCurHP());
        Press(AltFire);
        Seconds(0.5f);
        // Base fire takes 5 (20 → 15) and alt fire takes 9 (15 → 6) from the same target below.
        Assert.Equal(6f, below.GetCurHP());
        // StopCar on a space hero kills the pilot outright, and health reports IsDead.
        s.hc.StopCar();
        Assert.True(s.health.IsDead);
        NoErrors();
    }

    [Fact]
    public void Hover_ship_detects_collisions_continuously_and_rams_only_enemies_not_on_its_list()
    {
        var s = new HeroScene(controller: typeof(HoverHeroController), heroSetup: h =>
        {
            SpaceGuns(h);
            h.GetComponent<HoverHeroController>().taranIgnoreNames = new[] { "Friend" };
        });
        var rb = s.hero.GetComponent<Rigidbody2D>();
        // Continuous collision detection is on for the hover ship's body.
        Assert.Equal(CollisionDetectionMode2D.Continuous, rb.collisionDetectionMode);
        s.hc.CheckEnterCar(EmptyCarAt(Vector3.zero));
        var thug = Foe(new Vector3(-0.6f, 1.2f, 0), 30, HeroScene.Gun(1), trigger: true);
        // Two trigger foes sit at x = -0.6 and x = 0.6 in the car's path. Only the one named
        // "Friend" is on taranIgnoreNames.
        var friend = Foe(new Vector3(0.6f, 1.2f, 0), 30, HeroScene.Gun(1), trigger: true, name: "Friend");
        thug.attackRange = thug.hardcoreAttackRange = friend.attackRange = friend.hardcoreAttackRange = 0;
        for (int i = 0; i < 20; i++) { rb.velocity = new Vector2(0, 6); Frames(1); }
        // Under the same 20 frames of ramming as the car test, the thug loses one 10-point hit and
        // the friend keeps all 30.
        Assert.Equal((20f, 30f), (thug.GetCurHP(), friend.GetCurHP()));
        NoErrors();
    }

    /// <summary>
    /// A 10 HP Foe with zero attack ranges and a SimpleAI2D allowed to update. Stun checks can then
    /// read IsDisabledAI.
    /// </summary>
    static SimpleAI2D Brawler(Vector3 pos)
    {
        var thug = Foe(pos, 10, HeroScene.Gun(1));
        thug.attackRange = thug.hardcoreAttackRange = 0;
        var ai = thug.gameObject.AddComponent<SimpleAI2D>();
        ai.SetCanUpdate(true);
        return ai;
    }

    [Fact]
    public void Karate_touch_hurts_stuns_and_pushes_a_filtered_enemy()
    {
        var s = new HeroScene();
        s.Map();
        // Karate talent level 0 is set and applied through the talents manager before the enemy is
        // built.
        TalentsManager2.Instance().KarateTalentLevel = 0;
        TalentsManager2.Instance().ApplyTalents();
        var ai = Brawler(new Vector3(0.9f, 0, 0));
        Frames(2);
        // The enemy spawns 0.9 from the hero. Within two frames of touching it loses 3 (10 → 7),
        // its AI is disabled, and it is pushed along +x.
        Assert.Equal(7f, ai.GetComponent<Enemy>().GetCurHP());
        Assert.True(ai.IsDisabledAI());
        Assert.True(ai.GetComponent<Rigidbody2D>().velocity.x > 0);
        s.hero.transform.position = new Vector3(-6, 0, 0);
        // Moving the hero away and waiting 0.6 s ends the stun, so the AI runs again.
        Seconds(0.6f);
        Assert.False(ai.IsDisabledAI());
        NoErrors();
    }

    [Fact]
    public void Karate_bullet_stuns_and_pushes_the_filtered_enemy_it_hits()
    {
        var s = new HeroScene();
        s.Map();
        // The karate effect sits on the bullet prefab. Its enemyFilter matches Brawler's default
        // name "Thug", and the stun lasts 0.5 s.
        Equip(s, HeroScene.Gun(4, bulletSetup: b => { var k = b.gameObject.AddComponent<KarateSpecialEffect>(); k.enemyFilter = new[] { "Thug" }; k.stunningTime = 0.5f; }));
        var ai = Brawler(new Vector3(3, 0, 0));
        Press(Fire);
        Seconds(0.3f);
        Assert.Equal(6f, ai.GetComponent<Enemy>().GetCurHP());
        Assert.True(ai.IsDisabledAI());
        Seconds(0.5f);
        // The stun starts within 0.3 s of firing, and after another 0.5 s it has run out.
        Assert.False(ai.IsDisabledAI());
        NoErrors();
    }

    /// <summary>
    /// A solid BoxCollider2D whose object name and tag are both the given string. Bullets tell
    /// walls apart by tag.
    /// </summary>
    static BoxCollider2D Wall(string tag, Vector3 pos)
    {
        var w = Make<BoxCollider2D>(tag, pos);
        w.tag = tag;
        return w;
    }

    [Fact]
    public void No_ricochet_bullet_sparks_on_walls_and_fire_walls_and_flies_on()
    {
        var s = new HeroScene();
        var spark = EngineLoop.NewPrefab("Spark");
        Equip(s, HeroScene.Gun(4, bulletSetup: b => ((NoRicochetBullet)b).colisionEffectPrefab = spark, bulletType: typeof(NoRicochetBullet)));
        Wall("FireWall", new Vector3(2, 0, 0));
        Wall("Wall", new Vector3(5, 0, 0));
        Press(Fire);
        var bullet = Live("Bullet(Clone)").Single();
        Seconds(0.5f);
        var sparks = Live("Spark(Clone)").Select(x => x.transform.position.x).OrderBy(x => x).ToArray();
        Assert.Equal(2, sparks.Length);
        // The default box is 1 unit wide, so the walls at x = 2 and x = 5 have near faces at 1.5
        // and 4.5. A spark is expected near each face.
        Assert.InRange(sparks[0], 1.3f, 1.7f);
        Assert.InRange(sparks[1], 4.3f, 4.7f);
        // The bullet is still active past x = 5.5, beyond both walls, and has no spin.
        Assert.True(bullet.activeSelf && bullet.transform.position.x > 5.5f);
        Assert.Equal(0f, bullet.GetComponent<Rigidbody2D>().angularVelocity);
        NoErrors();
    }

    [Fact]
    public void Plain_bullet_turns_solid_on_a_fire_wall_and_dies_there_leaving_a_hole()
    {
        var s = new HeroScene();
        Wall("FireWall", new Vector3(2, 0, 0));
        Press(Fire);
        var bullet = Live("Bullet(Clone)").Single();
        Seconds(0.3f);
        // Within 0.3 s a default bullet fired at the fire wall at x = 2 is inactive, with its
        // collider a trigger again. One hole lies between 1.3 and 2.1.
        Assert.False(bullet.activeSelf);
        Assert.True(bullet.GetComponent<Collider2D>().isTrigger);
        Assert.InRange(Live("BulletHole(Clone)").Single().transform.position.x, 1.3f, 2.1f);
        NoErrors();
    }

    [Fact]
    public void Physic_bullet_hurts_enemies_it_collides_with()
    {
        var s = new HeroScene();
        // The bullet prefab's collider is made solid, so PhysicBullet deals its damage through
        // collisions (10 → 6), not trigger contacts.
        Equip(s, HeroScene.Gun(4, bulletSetup: b => b.GetComponent<CircleCollider2D>().isTrigger = false, bulletType: typeof(PhysicBullet)));
        var barrel = Target(new Vector3(3, 0, 0), 10);
        Press(Fire);
        Seconds(0.5f);
        Assert.Equal(6f, barrel.GetCurHP());
        NoErrors();
    }

    [Fact]
    public void Rocket_speeds_up_along_its_curve_and_dies_at_its_range()
    {
        var s = new HeroScene();
        // The speed factor goes from 0.5 at the start of the flight to 1.5 at its end. The
        // rocket's velocity should grow about threefold.
        var curve = new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(1, 1.5f));
        Equip(s, HeroScene.Gun(4, range: 6, bulletSetup: b => ((RocketBullet)b).speedCoef = curve, bulletType: typeof(RocketBullet)));
        Press(Fire);
        var rocket = Live("Bullet(Clone)").Single();
        Assert.InRange(rocket.GetComponent<Rigidbody2D>().velocity.x, 6f, 7f);
        Seconds(0.5f);
        Assert.InRange(rocket.GetComponent<Rigidbody2D>().velocity.x, 11f, 14f);
        Seconds(0.5f);
        // A range of 6 means the rocket is put away within a second, even while it is still
        // speeding up.
        Assert.False(rocket.activeSelf);
        NoErrors();
    }

    [Fact]
    public void Advanced_shoot_test_predicts_where_the_hero_will_be()
    {
        var s = new HeroScene();
        var test = Make<TestAdvancedShoot>("Predict");
        Input.SetAxis("Horizontal", 1);
        Seconds(1.3f);
        // Reads the private calcPos field by reflection, since the predicted point is not exposed.
        var predicted = (Vector3)typeof(TestAdvancedShoot).GetField("calcPos", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(test);
        // After 1.3 s of walking right at 4, the predicted point lies 7 to 9 units ahead of the
        // hero in x.
        Assert.InRange(predicted.x - s.hero.transform.position.x, 7f, 9f);
        NoErrors();
    }

    // ---- rules the jobs rest on ----

    [Fact]
    public void Damage_in_a_car_goes_to_the_car_and_a_wrecked_car_throws_the_hero_out()
    {
        var s = new HeroScene();
        s.Map();
        s.hc.CheckEnterCar(EmptyCarAt(Vector3.zero));
        s.health.makeDamage(30);
        // While driving, 30 damage comes off CAR_HP (50 → 20) and HP stays 100.
        Assert.Equal((20f, 100f), (s.Attr(ERPGAttributeType.CAR_HP).CurValue, s.Attr(ERPGAttributeType.HP).CurValue));
        s.health.makeDamage(25);
        // The next 25 damage is more than the 20 left. The hero is thrown out with HP still 100,
        // so the excess is not passed to the hero.
        Assert.False(s.hc.IsInCar);
        Assert.Equal(100f, s.Attr(ERPGAttributeType.HP).CurValue);
        NoErrors();
    }

    [Fact]
    public void Revived_hero_shrugs_off_damage_while_blinking_then_takes_it_again()
    {
        var s = new HeroScene(g => g.heroDieImagefadeInTime = 0.1f);
        // The status before death is saved, so the revive assert can compare against it.
        var status = GameSettings.gameStatus;
        s.health.makeDamage(1000);
        Assert.True(s.health.IsDead);
        Assert.Equal(GameStatus.HERO_DEAD, GameSettings.gameStatus);
        Assert.True(s.hc.HeroSprite.GetComponent<Animator>().GetBool("Death"));
        // The short image fade-in time set in the scene builder keeps this 0.3 s wait long enough
        // before ReviveButton is pressed.
        Seconds(0.3f);

        s.gm.hud.ReviveButton();
        Assert.Equal(status, GameSettings.gameStatus);
        var sprite = s.hc.HeroSprite.GetComponent<SpriteRenderer>();
        bool blinked = false, warned = false;
        // Over 170 frames the sprite must both dip below half alpha and, at some point, show
        // heroGoodTimeEndBlinkColor, the warning near the end.
        for (int i = 0; i < 170; i++)
        {
            Frames(1);
            blinked |= sprite.color.a < 0.5f;
            warned |= sprite.color == s.gp.heroGoodTimeEndBlinkColor;
        }
        // Still within the protected time, 10 damage changes nothing (HP 100).
        s.health.makeDamage(10);
        Assert.Equal(100f, s.Attr(ERPGAttributeType.HP).CurValue);
        Assert.True(blinked && warned);
        Seconds(0.3f);
        Assert.Equal(Color.white, sprite.color);
        s.health.enabled = false;
        s.health.makeDamage(10);
        s.health.enabled = true;
        s.health.makeDamage(10);
        // Two 10-point hits are made, one with the health component disabled and one with it
        // enabled. HP ends at 90, so only one of them counted.
        Assert.Equal(90f, s.Attr(ERPGAttributeType.HP).CurValue);
        NoErrors();
    }

    [Fact]
    public void Weapon_fires_at_its_rate_from_a_magazine_that_refills_when_empty_or_on_release()
    {
        var s = new HeroScene();
        // Fire rate 10, a magazine of 3 and a 0.5 s recharge.
        var gun = HeroScene.Gun(1, fireRate: 10, ammo: 3);
        gun.timeRecharge = 0.5f;
        Equip(s, gun);
        Input.SetButton(Fire, true);
        Seconds(0.4f);
        Assert.Equal(3, Live("Bullet(Clone)").Length);
        // Holding fire for 0.4 s empties all three rounds.
        Assert.Equal(0, s.weapon.currentBulletCount);
        Seconds(0.4f);
        // Another 0.4 s later the count is 2, after an automatic refill while the button was held.
        Assert.Equal(2, s.weapon.currentBulletCount);
        Input.SetButton(Fire, false);
        Frames(1);
        Press(Fire);
        Assert.Equal(2, s.weapon.currentBulletCount);
        Seconds(0.5f);
        // A tap after release leaves 2 rounds. After half a second the magazine is back to 3.
        Assert.Equal(3, s.weapon.currentBulletCount);
        NoErrors();
    }

    [Fact]
    public void Enemy_bullet_wounds_the_hero_then_leaves_spots_where_it_hit()
    {
        GameObject wound = EngineLoop.NewPrefab("Wound"), spots = EngineLoop.NewPrefab("Spots");
        var s = new HeroScene(g => GameScene.Set(g, "heroWoundEffect", new GlobalParams.WoundEffect { doWoundEffect = true, woundEffectPrefab = wound, woundSpotsEffectPrefab = spots, spotEffectDelay = 0.3f }));
        var thug = Foe(new Vector3(3, 0, 0), 10, HeroScene.Gun(5, fireRate: 1));
        thug.transform.rotation = Quaternion.Euler(0, 0, 180);
        // Steps one frame at a time, up to 60 frames, until the first hit. The wound is checked
        // right away, and the spots only after spotEffectDelay.
        for (int i = 0; i < 60 && s.Attr(ERPGAttributeType.HP).CurValue == 100f; i++) Frames(1);
        // The enemy gun deals 5 (100 → 95). The wound clone appears on the hero's side that faces
        // the thug at x = 3.
        Assert.Equal(95f, s.Attr(ERPGAttributeType.HP).CurValue);
        Assert.InRange(Live("Wound(Clone)").Single().transform.position.x, 0.2f, 0.9f);
        Assert.Empty(Live("Spots(Clone)"));
        Seconds(0.35f);
        // The spots appear after the 0.3 s spot delay, at the same place as the wound.
        Assert.InRange(Live("Spots(Clone)").Single().transform.position.x, 0.2f, 0.9f);
        NoErrors();
    }

    [Fact]
    public void Empty_car_hint_shows_over_the_nearest_car_while_the_hero_walks_by()
    {
        var s = new HeroScene();
        var hint = s.gm.transform.Find("EmptyCarHint");
        var text = Child(hint.gameObject, "Text", typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>();
        // The Text child starts inactive, so the hint has to turn it on.
        text.gameObject.SetActive(false);
        EmptyCarAt(new Vector3(4, 0, 0));
        var near = EmptyCarAt(new Vector3(1, 1, 0));
        Frames(1);
        // Cars at (4,0) and (1,1) lie 4 and about 1.41 from the hero, so the nearer one is chosen.
        Assert.Same(near, hint.GetComponent<EmptyCarHint>().NearestCar);
        Assert.True(text.gameObject.activeSelf);
        Assert.Equal("Press Space", text.text);
        s.hero.transform.position = new Vector3(-5, 0, 0);
        Frames(2);
        // With the hero at x = -5, no car counts as near and the text is hidden again.
        Assert.Null(hint.GetComponent<EmptyCarHint>().NearestCar);
        Assert.False(text.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void Hero_popup_message_rises_over_the_hero_for_its_time()
    {
        // A popup height of 1 puts the panel at the screen point one world unit above the hero.
        var s = new HeroScene(g => g.heroPopupHeight = 1f);
        s.hero.GetComponent<HeroPopup>().PopupMsg("Hi!", 1f);
        Frames(2);
        var panel = s.gm.hud.transform.Cast<Transform>().Single(t => t.name == "MsgPanel(Clone)" && t.gameObject.activeSelf);
        Assert.Equal("Hi!", panel.Find("Text").GetComponent<UnityEngine.UI.Text>().text);
        // The panel's screen y is compared with WorldToScreenPoint(hero + up), to within one
        // decimal place.
        Assert.Equal(s.cam.WorldToScreenPoint(s.hero.transform.position + Vector3.up).y, panel.position.y, 1);
        Seconds(1.1f);
        // After the 1 s display time the pooled panel is turned off.
        Assert.False(panel.gameObject.activeSelf);
        NoErrors();
    }
}
