// The game scene the hero plays in, built as the scene and its prefabs would hold it: settings
// assets, HUD prefab, the real GameManager, the hero (HeroController, HeroHealth, HeroWeapon,
// HeroCar, a car motor), the camera with APCamera, the pool and the collections.
using System.Collections.Generic;
using System.Reflection;
using RenleTra;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HeroScene
{
    public const string SceneName = "GlobalMap";
    public GlobalParams gp;
    public GameManager gm;
    public GameObject hero;
    public HeroController hc;
    public HeroHealth health;
    public HeroWeapon weapon;
    public WeaponClass pistol;
    public Camera cam;
    public KarateTalent karate;

    public static void Set(object o, string field, object value) =>
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);

    public static T Asset<T>(System.Action<T> setup = null) where T : ScriptableObject
    {
        var a = ScriptableObject.CreateInstance<T>();
        a.name = typeof(T).Name;
        setup?.Invoke(a);
        return a;
    }

    static GameObject Node(GameObject parent, string name, params System.Type[] components)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    static GameObject Bar(GameObject parent, string name)
    {
        var bar = Node(parent, name, typeof(RectTransform), typeof(Slider));
        Node(bar, "Frame", typeof(Image));
        var back = Node(bar, "Background", typeof(Image));
        Node(Node(back, "Fill Area"), "Fill", typeof(Image));
        return bar;
    }

    static HUD HudPrefab()
    {
        var hud = EngineLoop.NewPrefab("NewHUD");
        var panel = Node(hud, "HUDpanel");
        Node(panel, "GunImage", typeof(Image));
        foreach (var t in new[] { "bulletCountText", "dollarCountText", "rublCountText", "gameTime", "liveLevel", "HPText", "RText" })
            Node(panel, t, typeof(Text));
        Bar(panel, "HeroLevelBar");
        Bar(panel, "AnarchyLevelBar");
        foreach (var b in new[] { "HealthBar", "MiniBossHealthBar", "AmmoBar", "RageBar" }) Bar(hud, b);
        Node(Node(hud, "MsgPanel", typeof(RectTransform), typeof(Image)), "Text", typeof(Text));
        Node(hud, "PausePanel");
        Node(hud, "DiePanel");
        Node(Node(hud, "ExchangePanel"), "ExchangeBar", typeof(Slider));
        Node(hud, "DieHeroImage", typeof(Image));
        Node(hud, "DamageImage", typeof(Image));
        return hud.AddComponent<HUD>();
    }

    public static WeaponClass Gun(float damage, float fireRate = 10f, int ammo = 30, float range = 10f, System.Action<Bullet> bulletSetup = null, System.Type bulletType = null)
    {
        var bullet = EngineLoop.NewPrefab("Bullet");
        bullet.tag = "Bullet";
        bullet.AddComponent<Rigidbody2D>();
        bullet.AddComponent<CircleCollider2D>().isTrigger = true;
        bullet.GetComponent<CircleCollider2D>().radius = 0.1f;
        var b = (Bullet)bullet.AddComponent(bulletType ?? typeof(Bullet));
        bulletSetup?.Invoke(b);
        return Asset<WeaponClass>(w => { w.name = "Gun" + damage; w.bulletPrefab = bullet; w.damage = damage; w.fireRate = fireRate; w.ammoCount = ammo; w.pathLength = range; w.speed = 12f; w.timeRecharge = 1f; w.vertDispersion = 0; });
    }

    // settings(gp) runs before anything reads the settings.
    public HeroScene(System.Action<GlobalParams> settings = null, System.Type controller = null)
    {
        SceneManager.LoadScene(SceneName);
        EngineLoop.Step(0f);
        Input.SetMousePosition(new Vector3(Screen.width, Screen.height / 2f, 0));

        pistol = Gun(4f);
        var upgrades = EngineLoop.NewPrefab("HeroWeaponUpgradeManager").AddComponent<HeroWeaponUpgradeManager>();
        upgrades.upgradeSequence = new List<WeaponClass> { pistol, Gun(8f) };
        var levels = EngineLoop.NewPrefab("Levels").AddComponent<LifeLevels>();
        levels.levels = new List<LifeLevel> { new LifeLevel { enemyInfos = new List<EnemySpawnInfo>() } };
        var heroData = EngineLoop.NewPrefab("HeroData");
        Node(heroData, "HeroRigidbody", typeof(Rigidbody2D)).GetComponent<Rigidbody2D>().mass = 1f;
        Node(heroData, "CarRigidbody", typeof(Rigidbody2D)).GetComponent<Rigidbody2D>().mass = 3f;
        var bonus = EngineLoop.NewPrefab("BonusCanvas");
        foreach (var n in new[] { "TalentsPanel", "HardGameEndScreen", "WeaponModsPanel" }) Node(bonus, n, typeof(Image));
        var end = Node(bonus, "LevelEndScreen", typeof(Image));
        foreach (var n in new[] { "Text01", "Text02", "Text03" }) Node(end, n, typeof(Text));
        Node(end, "Button", typeof(Button));

        gp = Asset<GlobalParams>(g =>
        {
            g.dualwield_feature = false;
            g.hpTable = Table(100); g.speedTable = Table(4); g.carHpTable = Table(50);
            g.easyXpTable = Asset<LevelUpTable>(t => Set(t, "table", new[] { 0, 100, 200 }));
            karate = Asset<KarateTalent>(k => { k.enemyFilter = new[] { "Thug" }; k.stunningTime = 0.5f; k.levels = new[] { new BaseTalent.TalentLevel { baseModValue = 3, modValue2 = 50 } }; });
            g.talentsData2 = Asset<TalentsData2>(d => { d.pointLevels = new int[0]; d.talents = new BaseTalent[] { karate }; });
            g.weaponModsData = Asset<WeaponMods>(m => m.mods = new WeaponMods.WeaponMod[0]);
            g.normalDifficultyOptions = Asset<DifficultyOptions>();
            g.hardcoreDifficultyOptions = g.normalDifficultyOptions;
            g.scenesData = Asset<ScenesData>(s => s.scenes = new[] { new ScenesData.SceneData { s_name = SceneName, s_type = ScenesData.SceneData.SceneType.TEST, levels = levels } });
            g.stagesDataV2 = Asset<StagesDataV2>(s => s.stages = new[] { new StagesDataV2.StageData { stageName = "Stage1", location = SceneName, heroWeapon = new StagesDataV2.StageData.HeroWeapon() } });
            g.gmDebugInfo = Asset<DebugInfo>();
            g.rageLevels = Asset<RageLevels>(r => r.levels = new RageLevels.RageLevel[0]);
            g.newHudPrefab = HudPrefab();
            g.heroDataPrefab = heroData;
            g.heroWeaponUpgradeManagerPrefab = upgrades;
            g.BonusCanvasManagerPrefab = bonus.AddComponent<BonusCanvasManager>();
            g.msgPanelPrefab = EngineLoop.NewPrefab("MsgPanel");
            g.msgPanelPrefab.AddComponent<RectTransform>();
            Node(g.msgPanelPrefab, "Text", typeof(Text));
            g.HeroCarTirePrefab = EngineLoop.NewPrefab("Tire");
            g.HeroCarTirePrefab.AddComponent<SpriteRenderer>();
            g.heroDmgEffect = new GlobalParams.DamageHealEffect();
            g.heroHealEffect = new GlobalParams.DamageHealEffect();
            g.enemyDmgEffect = new GlobalParams.DamageHealEffect();
            Set(g, "enemyDmgTintEffect", new GlobalParams.DamageTintEffect());
            Set(g, "heroWoundEffect", new GlobalParams.WoundEffect());
            Set(g, "enemyDefaultWoundEffect", new GlobalParams.WoundEffect());
            g.easyLevelKoefs = new GlobalParams.LevelKoef { enemyDamageKoef = 1, enemyFireRateKoef = 1 };
            settings?.Invoke(g);
        });
        Singleton<GameSettings>.Instance.GlobalParams = gp;
        Singleton<GameSettings>.Instance.Reset();
        Singleton<LocalizManager>.Instance.LoadData();
        GamerController.Session = new GamerSession();
        GamerController.Statistics = new GamerStatistics();
        TalentsManager2.Instance().ResetData();
        WeaponModsManager.Instance().ResetData(false);
        StageManager.SetCurrentStageId(0);
        StageManager.Reset();

        var camGo = new GameObject("Main Camera");
        camGo.tag = "MainCamera";
        cam = camGo.AddComponent<Camera>();
        cam.transform.position = new Vector3(0, 0, -10);
        camGo.AddComponent<APCamera>();
        new GameObject("SoundManager").AddComponent<SoundManager>();
        new GameObject("BulletCollection").AddComponent<BulletCollection>();
        new GameObject("EnemyCollection");
        new GameObject("PickupCollection");
        var generator = new GameObject("EnemyGenerator");
        generator.SetActive(false);
        generator.AddComponent<EnemyGenerator>();
        generator.SetActive(true);

        hero = BuildHero(controller ?? typeof(HeroController));
        var gmGo = new GameObject("GameManager");
        gmGo.SetActive(false);
        gm = gmGo.AddComponent<GameManager>();
        gm.musicsHolders = new GameObject[0];
        gm.patrolRouts = new PatrolRoute[0];
        gm.trashManPrefab = EngineLoop.NewPrefab("TrashMan");
        // The pool's own bins: the holes bullets ask for by name.
        gm.trashManPrefab.AddComponent<TrashMan>().recycleBinCollection = new List<TrashManRecycleBin> {
            new TrashManRecycleBin { prefab = EngineLoop.NewPrefab("BulletHole") }, new TrashManRecycleBin { prefab = EngineLoop.NewPrefab("SplashHole") } };
        Node(gmGo, "EmptyCarHint", typeof(EmptyCarHint));
        gmGo.SetActive(true);
        for (int i = 0; i < 120 && !(gm.Inited && hc.IsInited); i++) EngineLoop.Step(1f / 60f);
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

    static RPGAttributeTable Table(float start) => Asset<RPGAttributeTable>(t => { Set(t, "startValue", start); Set(t, "stepValue", 0f); });

    GameObject BuildHero(System.Type controller)
    {
        var go = new GameObject(gp.heroObjName);
        go.tag = "Player";
        go.SetActive(false);
        var rb = go.AddComponent<Rigidbody2D>();
        go.AddComponent<CircleCollider2D>().radius = 0.3f;
        var body = Node(go, "Hero", typeof(SpriteRenderer), typeof(Animator));
        Node(body, "Legs", typeof(SpriteRenderer));
        var gun = Node(body, "Gun", typeof(GunObject));
        Node(body, "SmokeSlot");
        var car = Node(go, "Car", typeof(SpriteRenderer));
        Node(car, "TireSlot");
        Node(car, "carGun");
        go.AddComponent<CarVersion7>();
        hc = (HeroController)go.AddComponent(controller);
        hc.HeroSprite = body;
        hc.CarSprite = car;
        hc.gunTransform = gun.transform;
        hc.carGunTransform = car.transform.Find("carGun");
        health = go.AddComponent<HeroHealth>();
        weapon = go.AddComponent<HeroWeapon>();
        go.AddComponent<HeroCar>();
        go.AddComponent<HeroPopup>();
        go.SetActive(true);
        return go;
    }
}
