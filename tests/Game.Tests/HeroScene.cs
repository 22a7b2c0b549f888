// The playing scene (GameScene) as the hero's tests need it: guns with bullet prefabs, the karate
// talent, empty cars and mods of known values.
using System.Collections.Generic;
using RenleTra;
using UnityEngine;

public class HeroScene
{
    public GlobalParams gp;
    public GameManager gm;
    public GameObject hero;
    public HeroController hc;
    public HeroHealth health;
    public HeroWeapon weapon;
    public Camera cam;
    public KarateTalent karate;

    public static WeaponClass Gun(float damage, float fireRate = 10f, int ammo = 30, float range = 10f, System.Action<Bullet> bulletSetup = null, System.Type bulletType = null)
    {
        var bullet = EngineLoop.NewPrefab("Bullet");
        bullet.tag = "Bullet";
        bullet.AddComponent<Rigidbody2D>();
        bullet.AddComponent<CircleCollider2D>().isTrigger = true;
        bullet.GetComponent<CircleCollider2D>().radius = 0.1f;
        var b = (Bullet)bullet.AddComponent(bulletType ?? typeof(Bullet));
        bulletSetup?.Invoke(b);
        return GameScene.Asset<WeaponClass>(w => { w.name = "Gun" + damage; w.bulletPrefab = bullet; w.damage = damage; w.fireRate = fireRate; w.ammoCount = ammo; w.pathLength = range; w.speed = 12f; w.timeRecharge = 1f; w.vertDispersion = 0; });
    }

    // settings(gp) runs before anything reads the settings.
    public HeroScene(System.Action<GlobalParams> settings = null, System.Type controller = null, System.Action<GameObject> heroSetup = null)
    {
        Input.SetMousePosition(new Vector3(Screen.width, Screen.height / 2f, 0));
        // Crits are rolled (1 in 100 even with no crit bonus): a fixed seed keeps the damage known.
        Random.InitState(7);
        gm = GameScene.Build(g =>
        {
            gp = g;
            g.dualwield_feature = false;
            g.heroWeaponUpgradeManagerPrefab.upgradeSequence = new List<WeaponClass> { Gun(4f), Gun(8f) };
            karate = GameScene.Asset<KarateTalent>(k => { k.enemyFilter = new[] { "Thug" }; k.stunningTime = 0.5f; k.levels = new[] { new BaseTalent.TalentLevel { baseModValue = 3, modValue2 = 50 } }; });
            g.talentsData2.talents = new BaseTalent[] { karate };
            g.emptyCarPlan.profile = new[] { new EmptyCarProfile { levelAppearence = 1, hp = 40 } };
            g.weaponModsData.mods = new[] { new WeaponMods.WeaponMod { modType = WeaponMods.ModType.CRIT, modValue1 = 2, modValue2 = 1 } };
            settings?.Invoke(g);
        }, null, controller, heroSetup);
        GameScene.Start(gm);
        hero = gm.hero;
        hc = hero.GetComponent<HeroController>();
        health = hero.GetComponent<HeroHealth>();
        weapon = hero.GetComponent<HeroWeapon>();
        cam = Camera.main;
        // initWeapon runs 0.2 s after the hero starts. No enemies are generated.
        for (int i = 0; i < 30; i++) EngineLoop.Step(1f / 60f);
        GamerController.Session.LifeLevels.StopTimer();
    }

    // The path grid the hero looks for an exit spot on.
    public void Map()
    {
        var pf = new GameObject("Pathfinder");
        pf.SetActive(false);
        var p = pf.AddComponent<Pathfinder2D>();
        p.MapStartPosition = new Vector2(-10, -10);
        p.MapEndPosition = new Vector2(10, 10);
        pf.AddComponent<PathAdapter>().pathfinder = p;
        pf.SetActive(true);
    }

    public RPGAttribute Attr(ERPGAttributeType type) => gm.GetHeroAttribute(type);
}
