// The playing scene, built as the real one is: GameSettings with its GlobalParams, the HUD prefab with
// the children the game looks up, the hero, the level prefab and the scene's collections. Shared by the start and the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RenleTra;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds the game's data assets, prefabs and scene objects in code, so a run needs no asset files.
/// Build, then Start (or Run for both), gives a GameManager that has finished its start.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// This name is loaded by Build, listed in scenesData, and set as the location of stage 0.
    /// </summary>
    public const string Map = "GlobalMap";

    /// <summary>
    /// Reaches non-public instance fields by reflection. A wrong field name makes GetField return
    /// null, and SetValue then throws a NullReferenceException.
    /// </summary>
    public static void Set(object o, string field, object value) =>
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);

    public static T Asset<T>(Action<T> setup = null) where T : ScriptableObject
    {
        var a = ScriptableObject.CreateInstance<T>();
        a.name = typeof(T).Name;
        // Setup runs after the name is set, so it may rename the asset, as Gun does.
        setup?.Invoke(a);
        return a;
    }

    /// <summary>
    /// Walks a slash-separated path from parent, reusing children that exist and creating missing
    /// ones, then adds only the components the last node lacks. A repeated call therefore changes
    /// nothing. For example, Node(hud, "PausePanel/TalentsButton/Badge") after Node(hud,
    /// "PausePanel") reuses PausePanel, creates TalentsButton with no components, and gives Badge
    /// an Image.
    /// </summary>
    public static GameObject Node(Transform parent, string path, params Type[] components)
    {
        Transform t = parent;
        foreach (var part in path.Split('/'))
        {
            // The part contains no slash, so Find looks only at direct children.
            Transform c = t.Find(part);
            if (c == null)
            {
                var go = new GameObject(part);
                // With worldPositionStays false, the new child keeps its local values under the
                // parent.
                go.transform.SetParent(t, false);
                c = go.transform;
            }
            t = c;
        }
        foreach (var type in components)
            if (t.GetComponent(type) == null) t.gameObject.AddComponent(type);
        return t.gameObject;
    }

    // A HUD bar: Slider with "Frame", "Background" and "Background/Fill Area/Fill" images.
    static void Bar(Transform parent, string path)
    {
        var bar = Node(parent, path, typeof(RectTransform), typeof(Slider));
        Node(bar.transform, "Frame", typeof(Image));
        Node(bar.transform, "Background", typeof(Image));
        Node(bar.transform, "Background/Fill Area/Fill", typeof(Image));
    }

    /// <summary>
    /// The pause and death panels each get a talents button and a mods button, and each button gets
    /// a badge image.
    /// </summary>
    static void Panel(Transform hud, string name)
    {
        Node(hud, name, typeof(Image));
        Node(hud, name + "/TalentsButton/Badge", typeof(Image));
        Node(hud, name + "/ModsButton/Badge", typeof(Image));
    }

    /// <summary>
    /// Mirrors the child tree the HUD looks up. The HUD component is added last, so every child it
    /// looks for is already in place when it is attached.
    /// </summary>
    public static HUD HudPrefab()
    {
        var hud = EngineLoop.NewPrefab("NewHUD");
        hud.AddComponent<RectTransform>();
        hud.AddComponent<Canvas>();
        var t = hud.transform;
        // Seven texts, each named after the HUD value it shows, sit side by side under HUDpanel.
        foreach (var text in new[] { "bulletCountText", "dollarCountText", "rublCountText", "gameTime", "liveLevel", "HPText", "RText" })
            Node(t, "HUDpanel/" + text, typeof(Text));
        Node(t, "HUDpanel/GunImage", typeof(Image));
        Bar(t, "HUDpanel/HeroLevelBar");
        Bar(t, "HUDpanel/AnarchyLevelBar");
        Bar(t, "HealthBar");
        Bar(t, "MiniBossHealthBar");
        Bar(t, "AmmoBar");
        Bar(t, "RageBar");
        Node(t, "MsgPanel", typeof(Image));
        Node(t, "MsgPanel/Text", typeof(Text));
        Panel(t, "PausePanel");
        Panel(t, "DiePanel");
        Node(t, "ExchangePanel", typeof(Image));
        Node(t, "ExchangePanel/ExchangeBar", typeof(RectTransform), typeof(Slider));
        Node(t, "DebugPanel/Text", typeof(Text));
        Node(t, "DieHeroImage", typeof(Image));
        Node(t, "DamageImage", typeof(Image));
        Node(t, "ToBankDistText", typeof(Text));
        return hud.AddComponent<HUD>();
    }

    public static GameObject BulletPrefab()
    {
        var b = EngineLoop.NewPrefab("Bullet");
        b.AddComponent<SpriteRenderer>();
        b.AddComponent<Rigidbody2D>();
        // A trigger collider reports overlaps without pushing the bullet.
        b.AddComponent<CircleCollider2D>().isTrigger = true;
        b.AddComponent<Bullet>();
        return b;
    }

    /// <summary>
    /// Every gun gets the same stats and the same bullet prefab. Only its name and popup id differ.
    /// </summary>
    public static WeaponClass Gun(string name, int popupId, GameObject bullet) => Asset<WeaponClass>(w =>
    {
        w.name = name; w.heropopup_id = popupId; w.walkSpeed = 3f; w.damage = 10f; w.fireRate = 4f; w.ammoCount = 12; w.speed = 10f; w.pathLength = 8f;
        w.bulletPrefab = bullet;
    });

    /// <summary>
    /// Wraps each gun in a WeaponChance that sets only prefab. Calling Chance() with no guns gives
    /// an empty array.
    /// </summary>
    static WeaponChance[] Chance(params WeaponClass[] guns) => Array.ConvertAll(guns, g => new WeaponChance { prefab = g });

    /// <summary>
    /// The table starts at start and has a stepValue of 0. Both fields are non-public and set
    /// through Set.
    /// </summary>
    static RPGAttributeTable Table(float start) => Asset<RPGAttributeTable>(t => { Set(t, "startValue", start); Set(t, "stepValue", 0f); });

    /// <summary>
    /// Two levels, L0 and L1, each with maxEnemies 5, a respawn_time of 2 s and a duration of 60 s.
    /// They start with empty enemy lists, to which Play adds its enemy.
    /// </summary>
    public static LifeLevels LevelsPrefab(string name = "GlobalMapEasyLevels")
    {
        var go = EngineLoop.NewPrefab(name);
        var l = go.AddComponent<LifeLevels>();
        l.levels = new List<LifeLevel>();
        for (int i = 0; i < 2; i++)
        {
            var level = new LifeLevel { lName = "L" + i, enemyInfos = new List<EnemySpawnInfo>(), autoIntensity = new SpawnIntensity() };
            Set(level, "maxEnemies", 5); Set(level, "respawn_time", 2f); Set(level, "duration", 60f);
            l.levels.Add(level);
        }
        return l;
    }

    public static T PrefabWith<T>(string name) where T : Component => EngineLoop.NewPrefab(name).AddComponent<T>();

    /// <summary>
    /// Both panels get empty button arrays, so WeaponModsPanelUI.UpdateView's loop over modButtons
    /// runs zero times and only writes the money text.
    /// </summary>
    static BonusCanvasManager BonusCanvasPrefab()
    {
        var go = EngineLoop.NewPrefab("BonusCanvas");
        go.AddComponent<Canvas>();
        var talents = Node(go.transform, "TalentsPanel", typeof(Image), typeof(TalentsPanelUI2)).GetComponent<TalentsPanelUI2>();
        talents.talentButtons = new Button[0];
        talents.pointsText = Node(talents.transform, "Points", typeof(Text)).GetComponent<Text>();
        talents.nextPointsText = Node(talents.transform, "NextPoints", typeof(Text)).GetComponent<Text>();
        talents.confirmButton = Node(talents.transform, "Confirm", typeof(Image), typeof(Button)).GetComponent<Button>();
        talents.resetButton = Node(talents.transform, "Reset", typeof(Image), typeof(Button)).GetComponent<Button>();
        var mods = Node(go.transform, "WeaponModsPanel", typeof(Image), typeof(WeaponModsPanelUI)).GetComponent<WeaponModsPanelUI>();
        mods.modButtons = new Button[0];
        mods.moneyText = Node(mods.transform, "Money", typeof(Text)).GetComponent<Text>();
        mods.confirmButton = Node(mods.transform, "Confirm", typeof(Image), typeof(Button)).GetComponent<Button>();
        mods.resetButton = Node(mods.transform, "Reset", typeof(Image), typeof(Button)).GetComponent<Button>();
        Node(go.transform, "HardGameEndScreen", typeof(Image));
        Node(go.transform, "LevelEndScreen", typeof(Image));
        foreach (var t in new[] { "Text01", "Text02", "Text03" }) Node(go.transform, "LevelEndScreen/" + t, typeof(Text));
        Node(go.transform, "LevelEndScreen/Button", typeof(Button));
        return go.AddComponent<BonusCanvasManager>();
    }

    /// <summary>The settings asset of the playing scene: stage 0 lies on <see cref="Map"/>.</summary>
    public static GlobalParams Params()
    {
        // One DebugInfo asset with no lines serves the map, bank and start debug slots.
        var debug = Asset<DebugInfo>(d => d.debugLines = new List<DebugInfo.DebugLine>());
        var upgrades = PrefabWith<HeroWeaponUpgradeManager>("HeroWeaponUpgradeManager");
        var bullet = BulletPrefab();
        var pistol = Gun("Pistol", 0, bullet);
        // The pistol is upgradeSequence[0], the gun Hero hands to HeroWeapon. The Uzi is the next
        // upgrade.
        upgrades.upgradeSequence = new List<WeaponClass> { pistol, Gun("Uzi", 1, bullet) };
        // Both stages share this setup: the pistol is the only base start weapon, and the other
        // three lists are empty.
        var startGun = new StagesDataV2.StageData.HeroWeapon { baseStartWeapons = Chance(pistol), altStartWeapons = Chance(), baseDropWeapons = Chance(), altDropWeapons = Chance() };
        return Asset<GlobalParams>(g =>
        {
            g.newHudPrefab = HudPrefab();
            g.gmDebugInfo = g.bankDebugInfo = g.startDebugInfo = debug;
            g.heroWeaponUpgradeManagerPrefab = upgrades;
            g.BonusCanvasManagerPrefab = BonusCanvasPrefab();
            g.heroDataPrefab = EngineLoop.NewPrefab("HeroData");
            // The bodies the hero copies when he gets into or out of a car.
            Node(g.heroDataPrefab.transform, "HeroRigidbody", typeof(Rigidbody2D)).GetComponent<Rigidbody2D>().mass = 1f;
            // The car body is three times as heavy as the hero's body of mass 1.
            Node(g.heroDataPrefab.transform, "CarRigidbody", typeof(Rigidbody2D)).GetComponent<Rigidbody2D>().mass = 3f;
            g.HeroCarTirePrefab = EngineLoop.NewPrefab("Tire");
            g.HeroCarTirePrefab.AddComponent<SpriteRenderer>();
            // Easy and hard share one LifeLevels prefab. Objects collapses the repeated enemy
            // prefabs with Distinct.
            g.GlobalMapEasyPrefab = g.GlobalMapHardPrefab = LevelsPrefab();
            g.scenesData = Asset<ScenesData>(s => s.scenes = new[] { new ScenesData.SceneData { s_name = Map, s_type = ScenesData.SceneData.SceneType.GLOBAL_MAP } });
            // Only the first stage enables rage. The second stage's location is "Bank", which
            // scenesData does not list.
            g.stagesDataV2 = Asset<StagesDataV2>(s => s.stages = new[] {
                new StagesDataV2.StageData { stageName = "First", location = Map, enableRage = true, heroWeapon = startGun },
                new StagesDataV2.StageData { stageName = "Second", location = "Bank", heroWeapon = startGun } });
            // Every factor is 1, so easy and hardcore play alike.
            g.easyLevelKoefs = g.hardcoreLevelKoefs = new GlobalParams.LevelKoef { maxEnemiesKoef = 1, respTimeKoef = 1, idleTimeKoef = 1, durationKoef = 1, hpKoef = 1, damageKoef = 1, enemyDamageKoef = 1, enemyFireRateKoef = 1 };
            g.normalDifficultyOptions = Asset<DifficultyOptions>();
            g.hardcoreDifficultyOptions = Asset<DifficultyOptions>();
            // Table start values: hero HP 100, speed 4, car HP 50.
            g.hpTable = Table(100); g.speedTable = Table(4); g.carHpTable = Table(50);
            // Experience thresholds rise in steps of 100 from 0. Easy and hard share the same
            // table.
            g.easyXpTable = g.hardXpTable = Asset<LevelUpTable>(t => Set(t, "table", new[] { 0, 100, 200, 300, 400 }));
            // Talent points come at levels 2 and 3. KarateTalent is the only talent, and its enemy
            // filter is empty.
            g.talentsData2 = Asset<TalentsData2>(d => { d.pointLevels = new[] { 2, 3 }; d.talents = new BaseTalent[] { Asset<KarateTalent>(k => k.enemyFilter = new string[0]) }; });
            g.weaponModsData = Asset<WeaponMods>(m => m.mods = new[] {
                new WeaponMods.WeaponMod { modType = WeaponMods.ModType.CRIT, modName_id = "mod_crit", baseCost = 100, costStep = 50, levelValue = 5, modValue1 = 2 } });
            // With no rage levels, RageLevels has nothing to step through.
            g.rageLevels = Asset<RageLevels>(r => r.levels = new RageLevels.RageLevel[0]);
            g.aimCursor = new Texture2D(32, 32);
            g.enemyDmgEffect = new GlobalParams.DamageHealEffect(); g.heroDmgEffect = new GlobalParams.DamageHealEffect(); g.heroHealEffect = new GlobalParams.DamageHealEffect();
            // These three fields are not public, so they are set through Set.
            Set(g, "enemyDmgTintEffect", new GlobalParams.DamageTintEffect());
            Set(g, "heroWoundEffect", new GlobalParams.WoundEffect());
            Set(g, "enemyDefaultWoundEffect", new GlobalParams.WoundEffect());
            g.messangerPrefab = UiMessangerPrefab();
            g.msgPanelPrefab = MsgPanelPrefab();
            g.bankArrowPrefab = EngineLoop.NewPrefab("BankArrow");
            g.bankTutorFSMPrefab = TutorFsmPrefab();
            // A single empty-car profile with levelAppearence 2 and 40 HP.
            g.emptyCarPlan = Asset<EmptyCarPlan>(p => p.profile = new[] { new EmptyCarProfile { levelAppearence = 2, hp = 40 } });
        });
    }

    // The pause-menu screens' machine: its talents and mods states (no popup delay or fade-in, as the
    // screens run at time scale 0.0001).
    static GameObject TutorFsmPrefab()
    {
        var go = EngineLoop.NewPrefab("BankTutorFSM");
        go.AddComponent<BaseFSM>();
        var talents = Node(go.transform, "TutorTalents", typeof(TutorStateTalents)).GetComponent<TutorStateTalents>();
        talents.popupDelay = talents.fadeInTime = 0f; talents.fadeOutTime = 0.1f;
        var mods = Node(go.transform, "TutorMods", typeof(TutorStateMods)).GetComponent<TutorStateMods>();
        mods.popupDelay = mods.fadeInTime = 0f; mods.fadeOutTime = 0.1f;
        return go;
    }

    static GameObject MsgPanelPrefab()
    {
        var go = EngineLoop.NewPrefab("MsgPanel");
        go.AddComponent<Image>();
        Node(go.transform, "Text", typeof(Text));
        return go;
    }

    static UI_Messanger UiMessangerPrefab()
    {
        var go = EngineLoop.NewPrefab("Messanger");
        go.AddComponent<Canvas>();
        Node(go.transform, "MsgPanel", typeof(Image));
        Node(go.transform, "MsgPanel/Text", typeof(Text));
        return go.AddComponent<UI_Messanger>();
    }

    /// <summary>
    /// The hero stays inactive while it is built, so the Awake and OnEnable of its components run
    /// only at SetActive(true). By then the sprites, gun slots, weapon and heroSetup's additions
    /// are all in place.
    /// </summary>
    public static GameObject Hero(GlobalParams gp, Type controller = null, Action<GameObject> heroSetup = null)
    {
        var hero = new GameObject(gp.heroObjName);
        hero.SetActive(false);
        // The "Player" tag is set on the root object, which holds the physics body and collider.
        hero.tag = "Player";
        hero.AddComponent<Rigidbody2D>();
        hero.AddComponent<CircleCollider2D>();
        var body = Node(hero.transform, "Hero", typeof(SpriteRenderer), typeof(Animator));
        Node(body.transform, "Legs", typeof(SpriteRenderer));
        Node(body.transform, "Gun");
        Node(body.transform, "SmokeSlot");
        var car = Node(hero.transform, "Car", typeof(SpriteRenderer));
        Node(car.transform, "TireSlot");
        Node(car.transform, "carGun");
        // A controller type that does not derive from HeroController makes this cast throw an
        // InvalidCastException. Null falls back to HeroController.
        var hc = (HeroController)hero.AddComponent(controller ?? typeof(HeroController));
        hc.HeroSprite = body;
        hc.CarSprite = car;
        // The Gun and carGun nodes created above are the points the controller's guns hang from.
        hc.gunTransform = body.transform.Find("Gun");
        hc.carGunTransform = car.transform.Find("carGun");
        hero.AddComponent<HeroCar>();
        hero.AddComponent<HeroHealth>();
        hero.AddComponent<HeroWeapon>().weaponClass = gp.heroWeaponUpgradeManagerPrefab.upgradeSequence[0];
        hero.AddComponent<HeroPopup>();
        hero.AddComponent<CarVersion5>();
        // Runs before activation, so components it adds wake up together with the rest.
        heroSetup?.Invoke(hero);
        hero.SetActive(true);
        return hero;
    }

    /// <summary>A new run's statics, as the start menu leaves them: settings reset, a fresh session on stage 0.</summary>
    public static void NewRun(GlobalParams gp)
    {
        // Both the current and the previous status go back to BEFORE before the settings are
        // touched.
        GameSettings.gameStatus = GameStatus.BEFORE;
        GameSettings.PrevGameStatus = GameStatus.BEFORE;
        var gs = Singleton<GameSettings>.Instance;
        // The params and the localization asset are assigned before Reset and LoadData run.
        gs.GlobalParams = gp;
        gs.local = Asset<Localization>();
        gs.Reset();
        Singleton<LocalizManager>.Instance.LoadData();
        GamerController.Session = new GamerSession();
        GamerController.Statistics = new GamerStatistics();
        StageManager.SetCurrentStageId(0);
        StageManager.Reset();
        TalentsManager2.Instance().ResetData();
        // Mod levels drop to 0 with no refund, and nothing is written to PlayerPrefs.
        WeaponModsManager.Instance().ResetData(false);
        Singleton<RageManager>.Instance.Reset();
    }

    /// <summary>
    /// The objects of a playing scene (the global map or a bank): camera, sound, collections, path grid,
    /// the hero, the GameManager (whose Awake runs as the scene loads) and the pool of the levels' enemies.
    /// </summary>
    public static GameManager Objects(GlobalParams gp, GameManager.SceneType type = GameManager.SceneType.GLOBAL_MAP, Action<GameManager> setup = null, Type heroController = null, Action<GameObject> heroSetup = null)
    {
        var cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        // The camera sits at z -10, in front of sprites at z 0, with an orthographic half-height
        // of 5 units.
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>().orthographicSize = 5f;
        cam.AddComponent<APCamera>();
        cam.AddComponent<AimCursor>();
        new GameObject("SoundManager").AddComponent<SoundManager>();
        // Four empty objects, each named for a collection.
        foreach (var name in new[] { "BulletCollection", "EnemyCollection", "PickupCollection", "DespawnerCollection" })
            new GameObject(name);
        var eg = new GameObject("EnemyGenerator");
        eg.AddComponent<EnemyGenerator>();
        var grid = new GameObject("Pathfinder", typeof(Pathfinder2D), typeof(PathAdapter));
        // The adapter is wired to the Pathfinder2D on its own object.
        grid.GetComponent<PathAdapter>().pathfinder = grid.GetComponent<Pathfinder2D>();
        Hero(gp, heroController, heroSetup);

        var go = new GameObject("GameManager");
        // The GameManager stays inactive while its fields, its EmptyCarHint child and setup are
        // applied, so its Awake runs only at SetActive(true) and sees all of them.
        go.SetActive(false);
        var gm = go.AddComponent<GameManager>();
        gm.sceneType = type;
        // A bank scene gets the bank debug info; any other scene type gets the global map info.
        gm.debugInfoType = type == GameManager.SceneType.BANK ? GameManager.DebugInfoType.BANK_INFO : GameManager.DebugInfoType.GLOBAL_MAP_INFO;
        gm.musicsHolders = new GameObject[0];
        Node(go.transform, "EmptyCarHint", typeof(EmptyCarHint));
        setup?.Invoke(gm);
        go.SetActive(true);

        // The pool holds a bin for each enemy the scene's levels spawn by name, and the holes bullets leave.
        var tm = new GameObject("TrashMan");
        // TrashMan stays inactive while its bins are added, so its Awake at SetActive(true) sees
        // the full list.
        tm.SetActive(false);
        var levels = type == GameManager.SceneType.BANK ? new[] { gp.BankEasyPrefab, gp.BankHardPrefab } : new[] { gp.GlobalMapEasyPrefab, gp.GlobalMapHardPrefab };
        var pool = tm.AddComponent<TrashMan>();
        // Null level prefabs are dropped, since GameScene.Params leaves the bank prefabs unset,
        // and Distinct keeps one bin per enemy prefab. Each bin preallocates 2 instances. With
        // Params' empty enemy lists, only the two hole bins are added.
        foreach (var enemy in levels.Where(l => l != null).SelectMany(l => l.levels).SelectMany(l => l.enemyInfos).Select(i => i.enemyPrefab).Distinct())
            pool.recycleBinCollection.Add(new TrashManRecycleBin { prefab = enemy, instancesToPreallocate = 2 });
        foreach (var hole in new[] { "BulletHole", "SplashHole" })
            pool.recycleBinCollection.Add(new TrashManRecycleBin { prefab = EngineLoop.NewPrefab(hole) });
        tm.SetActive(true);
        return gm;
    }

    /// <summary>Loads <see cref="Map"/> and builds its objects; statics of earlier runs are reset.</summary>
    public static GameManager Build(Action<GlobalParams> tune = null, Action<GameManager> setup = null, Type heroController = null, Action<GameObject> heroSetup = null)
    {
        // The scene is loaded before fresh params are built, so Objects fills the scene Map names.
        SceneManager.LoadScene(Map);
        var gp = Params();
        tune?.Invoke(gp);
        // NewRun comes after tune, so GameSettings receives the tuned params.
        NewRun(gp);
        return Objects(gp, GameManager.SceneType.GLOBAL_MAP, setup, heroController, heroSetup);
    }

    /// <summary>Steps frames until GameManager is inited (DelayedStart waits 0.2 s), then one more.</summary>
    public static GameManager Start(GameManager gm)
    {
        // At most 120 steps of 1/60 s, which is 2 s. A start delay of 0.2 s needs about 12 steps.
        // If Inited never turns true, the loop still ends and gm is returned anyway.
        for (int i = 0; i < 120 && !gm.Inited; i++) EngineLoop.Step(1f / 60f);
        // One more frame runs the first update after Inited turns true.
        EngineLoop.Step(1f / 60f);
        return gm;
    }

    /// <summary>
    /// Build with the default scene objects, followed by Start.
    /// </summary>
    public static GameManager Run(Action<GlobalParams> tune = null) => Start(Build(tune));
}
