using System.Linq;
using RenleTra;
using UnityEngine;
using Xunit;

// Hero jobs in the game scene (HeroScene): the real GameManager, HUD and hero.
public class HeroGameTests : EngineTest
{
    static string Fire => JoystickManager.fireButtonName;

    static ObjectWithHP Target(Vector3 pos, float hp, string name = "Barrel")
    {
        var go = new GameObject(name);
        go.tag = "Enemy";
        go.SetActive(false);
        go.transform.position = pos;
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        go.AddComponent<BoxCollider2D>();
        var t = go.AddComponent<ObjectWithHP>();
        t.health = hp;
        t.deadBodyPrefab = EngineLoop.NewPrefab("DeadBody");
        t.lootInfos = new System.Collections.Generic.List<LootInfo>();
        go.SetActive(true);
        return t;
    }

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

    static void Press(string button, int frames = 1)
    {
        Input.SetButton(button, true);
        Frames(frames);
        Input.SetButton(button, false);
        Frames(1);
    }

    static GameObject[] Live(string name) => Object.FindObjectsOfType<Transform>().Where(t => t.name == name).Select(t => t.gameObject).ToArray();

    [Fact]
    public void Hero_walks_by_the_axes_and_aims_at_the_mouse()
    {
        var s = new HeroScene();
        var rb = s.hero.GetComponent<Rigidbody2D>();
        Input.SetAxis("Horizontal", -1);
        Frames(3);
        Assert.Equal(new Vector2(-4, 0), rb.velocity);
        Assert.Equal(90f, s.hero.transform.eulerAngles.z, 1);
        Assert.Equal(1f, s.hc.HeroSprite.GetComponent<Animator>().GetFloat("Speed"));

        Input.SetAxis("Horizontal", 0);
        Input.SetMousePosition(s.cam.WorldToScreenPoint(s.hero.transform.position) + Vector3.up * 100);
        Frames(3);
        Assert.Equal(Vector2.zero, rb.velocity);
        Assert.Equal(180f, s.hero.transform.eulerAngles.z, 1);
        NoErrors();
    }

    [Fact]
    public void Hero_fires_the_current_weapon_and_the_bullet_takes_the_enemys_health()
    {
        var s = new HeroScene();
        var barrel = Target(new Vector3(3, 0, 0), 10);
        Press(Fire);
        Assert.Equal(29, s.weapon.currentBulletCount);
        Assert.Single(Live("Bullet(Clone)"), b => b.activeSelf);
        Seconds(0.5f);
        Assert.Equal(6f, barrel.GetCurHP());
        NoErrors();
    }

    [Fact]
    public void Hero_gets_into_the_nearest_empty_car_and_out_beside_it()
    {
        var s = new HeroScene(g => g.enterCarCooldown = 0.5f);
        s.Map();
        var car = EmptyCarAt(new Vector3(1, 0, 0));
        Frames(2);
        Press(JoystickManager.submitButtonName);
        Assert.True(s.hc.IsInCar);
        Assert.True(car == null);
        Assert.Equal(new Vector3(1, 0, 0), s.hero.transform.position);
        Assert.True(s.hc.CarSprite.activeSelf && !s.hc.HeroSprite.activeSelf);
        Assert.Equal(3f, s.hero.GetComponent<Rigidbody2D>().mass);
        Assert.Equal(50f, s.Attr(ERPGAttributeType.CAR_HP).CurValue);

        s.health.makeDamage(20);
        Seconds(0.6f);
        Press(JoystickManager.submitButtonName);
        Assert.False(s.hc.IsInCar);
        Assert.Equal(1f, Vector2.Distance(s.hero.transform.position, new Vector2(1, 0)), 2);
        Assert.Equal(1f, s.hero.GetComponent<Rigidbody2D>().mass);
        var left = GameObject.FindGameObjectsWithTag("EmptyCar").Single();
        Assert.Equal(new Vector3(1, 0, 0), left.transform.position);
        Assert.Equal(30f, left.GetComponent<EmptyCar>().hp);

        // The same car again keeps its damage.
        Seconds(0.6f);
        s.hc.CheckEnterCar(left);
        Assert.True(s.hc.IsInCar);
        Assert.Equal(30f, s.Attr(ERPGAttributeType.CAR_HP).CurValue);
        NoErrors();
    }

    [Fact]
    public void Hero_applies_pickups_health_heals_and_money_is_added()
    {
        var s = new HeroScene();
        s.health.makeDamage(50);
        var medkit = Make<Pickup>("MedKit", new Vector3(9, 9, 0));
        medkit.attributeType = Pickup.AttributeType.HEALTH;
        medkit.minValue = medkit.maxValue = 20;
        medkit.bonus_exp = 10;
        s.hc.ApplyPickup(medkit);
        Assert.Equal(70f, s.Attr(ERPGAttributeType.HP).CurValue);
        Assert.Equal(10, GamerController.Session.Exp);

        var cash = Make<Pickup>("Cash", new Vector3(9, 9, 0));
        cash.attributeType = Pickup.AttributeType.CURRENCY_1;
        cash.minValue = cash.maxValue = 100;
        float before = Singleton<GameSettings>.Instance.heroDollars;
        s.hc.ApplyPickup(cash);
        Assert.Equal(before + 100, Singleton<GameSettings>.Instance.heroDollars);
        Frames(1);
        Assert.True(medkit == null || !medkit.gameObject.activeSelf);
        NoErrors();
    }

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
        s.hc.CheckEnterCar(EmptyCarAt(Vector3.zero));
        var thug = Foe(new Vector3(0, 1.2f, 0), 30, HeroScene.Gun(1), trigger: true);
        thug.attackRange = thug.hardcoreAttackRange = 0;
        for (int i = 0; i < 20; i++) { rb.velocity = new Vector2(0, 6); Frames(1); }
        Assert.Equal(20f, thug.GetCurHP());
        NoErrors();
    }

    [Fact]
    public void Car_leaves_opaque_tire_marks_while_driving_fast()
    {
        var s = new HeroScene();
        s.hc.CheckEnterCar(EmptyCarAt(Vector3.zero));
        Frames(1);
        Assert.Empty(Live("Tire(Clone)"));
        var rb = s.hero.GetComponent<Rigidbody2D>();
        for (int i = 0; i < 30; i++) { rb.velocity = new Vector2(0, 4); Frames(1); }
        var tires = Live("Tire(Clone)");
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
        spot.dmgRate = 0.5f;
        Seconds(1.1f);
        Assert.Equal(90f, s.Attr(ERPGAttributeType.HP).CurValue);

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
        GameScene.Set(hole.AddComponent<AcidSpot>(), "useGlobalDmgKoef", true);
        Equip(s, HeroScene.Gun(4, range: 3, bulletSetup: b => { b.dealSplashDamage = true; b.splashRadius = 1.5f; b.splashDamage = 3; b.holePrefab = hole; b.piersingEffect = true; }));
        var up = Target(new Vector3(3, 1.2f, 0), 10);
        var down = Target(new Vector3(3, -1.2f, 0), 10);
        var far = Target(new Vector3(3, 4, 0), 10);
        Press(Fire);
        Seconds(0.5f);
        Assert.Equal(7f, up.GetCurHP());
        Assert.Equal(7f, down.GetCurHP());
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
        Press(Fire, 20);
        var flying = Live("Bullet(Clone)").Where(b => b.activeSelf).ToArray();
        Assert.True(flying.Length >= 3);
        s.gm.bulletCollection.AddComponent<BulletCollection>().clear();
        Assert.All(flying, b => Assert.False(b.activeSelf));
        NoErrors();
    }

    [Fact]
    public void Acid_bullet_leaves_a_hole_where_it_hurts()
    {
        var s = new HeroScene();
        var hole = EngineLoop.NewPrefab("Hole");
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
        go.SetActive(false);
        go.transform.position = new Vector3(1, -3, 0);
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<CircleCollider2D>().isTrigger = true;
        var b = go.AddComponent<AloneBullet>();
        b.Damage = 5; b.Speed = 10; b.DespawnDistance = 10; b.DispersionCoef = 0; b.VertDispersionCoef = 0;
        go.SetActive(true);
        Assert.Equal(new Vector2(10, 0), go.GetComponent<Rigidbody2D>().velocity);
        Seconds(0.5f);
        Assert.Equal(5f, barrel.GetCurHP());
        Assert.InRange(Live("BulletHole(Clone)").Single(h => h.activeSelf).transform.position.x, 2.8f, 4.5f);
        NoErrors();
    }

    [Fact]
    public void Pickup_homes_to_the_hero_once_near_and_is_collected()
    {
        var s = new HeroScene();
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
        Assert.False(near.gameObject.activeInHierarchy && near != null);
        Assert.Equal(new Vector3(6, 0, 0), far.transform.position);
        NoErrors();
    }

    [Fact]
    public void Boss_pickup_homes_from_afar_as_soon_as_it_appears()
    {
        var s = new HeroScene();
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
        var bomb = Build<Bomb>("Bomb", b => { b.gameObject.AddComponent<SpriteRenderer>(); b.phases.Add(one); b.phases.Add(two); b.splashDamage = 10; b.splashRadius = 3; b.deadBodyPrefab = EngineLoop.NewPrefab("Crater"); b.lootInfos = new System.Collections.Generic.List<LootInfo>(); }, new Vector3(1, 0, 0));
        Seconds(0.5f);
        Assert.Same(one, bomb.GetComponent<SpriteRenderer>().sprite);
        Seconds(1);
        Assert.Same(two, bomb.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(100f, s.Attr(ERPGAttributeType.HP).CurValue);
        Seconds(0.7f);
        Assert.Equal(90f, s.Attr(ERPGAttributeType.HP).CurValue);
        Assert.False(bomb != null && bomb.gameObject.activeSelf);
        NoErrors();
    }

    static string AltFire => JoystickManager.altFireButtonName;

    static WeaponChance[] Chance(WeaponClass wc) => new[] { new WeaponChance { prefab = wc } };

    [Fact]
    public void Dual_wield_fires_the_stage_start_base_weapon_or_the_alt_one()
    {
        DualWieldController.ResetWeapons();
        WeaponClass pistol = HeroScene.Gun(4), shotgun = HeroScene.Gun(9);
        var s = new HeroScene(g =>
        {
            g.dualwield_feature = true;
            g.stagesDataV2.stages[0].heroWeapon = new StagesDataV2.StageData.HeroWeapon { baseStartWeapons = Chance(pistol), altStartWeapons = Chance(shotgun) };
        }, heroSetup: h => h.AddComponent<DualWieldController>());
        Seconds(1);
        Assert.Same(pistol, s.weapon.CurrentWeapon);
        var barrel = Target(new Vector3(3, 0, 0), 20);
        Press(AltFire);
        Assert.Same(shotgun, s.weapon.CurrentWeapon);
        Seconds(0.5f);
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
            g.stagesDataV2.stages[0].heroWeapon = new StagesDataV2.StageData.HeroWeapon { baseStartWeapons = Chance(HeroScene.Gun(4)), altStartWeapons = new WeaponChance[0], baseDropWeapons = Chance(rifle), altDropWeapons = Chance(rocket) };
        }, heroSetup: h => h.AddComponent<DualWieldController>());
        Seconds(1.1f);
        var drop = Make<Pickup>("WeaponDrop", new Vector3(9, 9, 0));
        drop.attributeType = Pickup.AttributeType.WEAPON;
        s.hc.ApplyPickup(drop);
        Assert.Same(rifle, s.weapon.CurrentWeapon);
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
        upgrades.upgradeSequence[1].w_uiSprite = icon;
        upgrades.upgradeSequence[1].walkSpeed = 5;
        // The stage's own weapon was set up at the start; requests wait out its 2 s lock.
        Seconds(2);
        var drop = Make<Pickup>("WeaponDrop", new Vector3(9, 9, 0));
        drop.attributeType = Pickup.AttributeType.WEAPON;
        s.hc.ApplyPickup(drop);
        Assert.Same(upgrades.upgradeSequence[0], s.weapon.CurrentWeapon);
        Seconds(0.3f);
        Assert.Same(upgrades.upgradeSequence[1], s.weapon.CurrentWeapon);
        Assert.Equal(1, Singleton<GameSettings>.Instance.currentWeaponIndex);
        Assert.Equal(5f, s.hc.WalkSpeed);
        Assert.Same(icon, s.gm.hud.transform.Find("HUDpanel/GunImage").GetComponent<UnityEngine.UI.Image>().overrideSprite);
        NoErrors();
    }

    [Fact]
    public void Hero_weapon_adds_the_mods_bonuses_and_shows_its_ammo_on_a_bar_until_death()
    {
        var s = new HeroScene(g =>
        {
            g.showHeroAmmoBar = true;
            g.weaponModsData.mods = new[] { new WeaponMods.WeaponMod { modType = WeaponMods.ModType.DAMAGE, levelValue = 50 },
                new WeaponMods.WeaponMod { modType = WeaponMods.ModType.BULLET_SPEED, levelValue = 50 } };
        });
        foreach (var m in s.gp.weaponModsData.mods) m.level = 1;
        var barrel = Target(new Vector3(3, 0, 0), 20);
        Press(Fire);
        var bullet = Live("Bullet(Clone)").Single(b => b.activeSelf);
        Assert.Equal(18f, bullet.GetComponent<Rigidbody2D>().velocity.x, 2);
        Seconds(0.5f);
        Assert.Equal(14f, barrel.GetCurHP());
        var bar = s.gm.hud.transform.Find("AmmoBar").GetComponent<UnityEngine.UI.Slider>();
        Assert.True(bar.gameObject.activeSelf);
        Assert.Equal((29f, 30f), (bar.value, bar.maxValue));
        s.health.makeDamage(1000);
        Assert.False(bar.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void Enemy_weapon_fires_at_the_hero_with_difficulty_scaled_damage_and_its_fire_animation()
    {
        var s = new HeroScene(g => g.easyLevelKoefs = new GlobalParams.LevelKoef { maxEnemiesKoef = 1, enemyDamageKoef = 2, enemyFireRateKoef = 1 });
        var gun = HeroScene.Gun(5, fireRate: 1);
        gun.shootAnimName = "Shoot";
        var thug = Foe(new Vector3(3, 0, 0), 10, gun);
        thug.transform.rotation = Quaternion.Euler(0, 0, 180);
        Seconds(0.6f);
        Assert.Equal(90f, s.Attr(ERPGAttributeType.HP).CurValue);
        Assert.True(thug.GetComponent<Animator>().GetBool("Shoot"));
        NoErrors();
    }
}
