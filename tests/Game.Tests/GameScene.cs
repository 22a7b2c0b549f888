// A bank scene built as the game's scenes and prefabs hold it, for tests that need the GameManager
// running: the settings asset, HUD prefab, hero, collections, enemy generator, TrashMan and path grid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RenleTra;
using UnityEngine;
using UnityEngine.UI;

public abstract class GameSceneTest : EngineTest
{
    protected GlobalParams gp;
    protected GameObject hero;

    protected static T Asset<T>(Action<T> setup = null) where T : ScriptableObject
    {
        var a = ScriptableObject.CreateInstance<T>();
        a.name = typeof(T).Name;
        Serialized(a, 0);
        setup?.Invoke(a);
        return a;
    }

    // As Unity's serializer leaves an asset: serializable class fields, arrays and lists are never null.
    static void Serialized(object o, int depth)
    {
        if (depth > 3) return;
        foreach (var f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            var t = f.FieldType;
            if (f.GetValue(o) != null || typeof(UnityEngine.Object).IsAssignableFrom(t) || t == typeof(string) || t.IsValueType) continue;
            if (f.IsPrivate && f.GetCustomAttribute<SerializeField>() == null) continue;
            object v = t.IsArray ? Array.CreateInstance(t.GetElementType(), 0)
                : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(t)
                : t.IsSerializable && t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : null;
            if (v == null) continue;
            f.SetValue(o, v);
            if (!t.IsArray && !t.IsGenericType) Serialized(v, depth + 1);
        }
    }

    protected static void Set(object o, string field, object value) =>
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);

    static RPGAttributeTable Table(float start) => Asset<RPGAttributeTable>(t => { Set(t, "startValue", start); Set(t, "stepValue", 0f); });

    // A child at a slash path under root (made as needed), with the given components.
    protected static GameObject At(GameObject root, string path, params Type[] components)
    {
        var tr = root.transform;
        foreach (var part in path.Split('/'))
            tr = tr.Find(part) ?? Child(tr.gameObject, part).transform;
        foreach (var t in components) if (tr.GetComponent(t) == null) tr.gameObject.AddComponent(t);
        return tr.gameObject;
    }

    static Slider Bar(GameObject root, string path)
    {
        var bar = At(root, path, typeof(RectTransform), typeof(Slider));
        At(bar, "Frame", typeof(Image));
        At(bar, "Background", typeof(Image));
        At(bar, "Background/Fill Area/Fill", typeof(Image));
        return bar.GetComponent<Slider>();
    }

    static HUD HudPrefab()
    {
        var hud = EngineLoop.NewPrefab("NewHUD");
        foreach (var t in new[] { "bulletCountText", "dollarCountText", "rublCountText", "gameTime", "liveLevel", "HPText", "RText" })
            At(hud, "HUDpanel/" + t, typeof(Text));
        At(hud, "HUDpanel/GunImage", typeof(Image));
        foreach (var b in new[] { "HealthBar", "AmmoBar", "RageBar", "MiniBossHealthBar", "HUDpanel/HeroLevelBar", "HUDpanel/AnarchyLevelBar", "ExchangePanel/ExchangeBar" }) Bar(hud, b);
        At(hud, "MsgPanel/Text", typeof(Text));
        At(hud, "MsgPanel", typeof(RectTransform), typeof(Image));
        At(hud, "PausePanel");
        At(hud, "DiePanel");
        At(hud, "DieHeroImage", typeof(Image));
        At(hud, "DamageImage", typeof(Image));
        At(hud, "DebugPanel");
        return hud.AddComponent<HUD>();
    }

    // The settings asset with what a bank scene reads; setup may change it before the scene starts.
    protected GlobalParams Params(Action<GlobalParams> setup = null)
    {
        gp = Asset<GlobalParams>(g =>
        {
            g.newHudPrefab = HudPrefab();
            g.gmDebugInfo = Asset<DebugInfo>();
            g.heroWeaponUpgradeManagerPrefab = EngineLoop.NewPrefab("HeroWeaponUpgradeManager").AddComponent<HeroWeaponUpgradeManager>();
            g.heroWeaponUpgradeManagerPrefab.upgradeSequence = new List<WeaponClass> { Asset<WeaponClass>() };
            var bonus = EngineLoop.NewPrefab("BonusCanvas");
            foreach (var p in new[] { "TalentsPanel", "HardGameEndScreen", "LevelEndScreen", "WeaponModsPanel" }) At(bonus, p, typeof(Image));
            foreach (var p in new[] { "Text01", "Text02", "Text03" }) At(bonus, "LevelEndScreen/" + p, typeof(Text));
            At(bonus, "LevelEndScreen/Button", typeof(Button));
            bonus.AddComponent<Canvas>();
            g.BonusCanvasManagerPrefab = bonus.AddComponent<BonusCanvasManager>();
            g.heroDataPrefab = EngineLoop.NewPrefab("HeroData");
            g.msgPanelPrefab = EngineLoop.NewPrefab("MsgPanel");
            At(g.msgPanelPrefab, "Text", typeof(Text));
            g.msgPanelPrefab.AddComponent<RectTransform>();
            g.msgPanelPrefab.AddComponent<Image>();
            g.scenesData = Asset<ScenesData>(d => d.scenes = new[] { new ScenesData.SceneData { s_name = "Bank1", s_type = ScenesData.SceneData.SceneType.BANK } });
            g.stagesDataV2 = Asset<StagesDataV2>(d => d.stages = new[] { new StagesDataV2.StageData { stageName = "Bank", location = "Bank1" } });
            g.normalDifficultyOptions = Asset<DifficultyOptions>();
            g.hpTable = Table(100); g.speedTable = Table(4); g.carHpTable = Table(50);
            g.easyXpTable = Asset<LevelUpTable>(t => Set(t, "table", new[] { 0, 100, 200, 300 }));
            var levels = EngineLoop.NewPrefab("BankLevels").AddComponent<LifeLevels>();
            levels.levels = new List<LifeLevel> { new LifeLevel { lName = "calm", enemyInfos = new List<EnemySpawnInfo>() } };
            g.BankEasyPrefab = levels;
            g.talentsData2 = Asset<TalentsData2>(d => { d.talents = new BaseTalent[] { Asset<KarateTalent>() }; d.pointLevels = new int[0]; });
            g.weaponModsData = Asset<WeaponMods>(m => m.mods = new WeaponMods.WeaponMod[0]);
            g.rageLevels = Asset<RageLevels>(r => r.levels = new RageLevels.RageLevel[0]);
            g.easyLevelKoefs = g.hardcoreLevelKoefs = new GlobalParams.LevelKoef { maxEnemiesKoef = 1, respTimeKoef = 1, idleTimeKoef = 1, durationKoef = 1, hpKoef = 1, damageKoef = 1, enemyDamageKoef = 1, enemyFireRateKoef = 1 };
        });
        setup?.Invoke(gp);
        return gp;
    }

    // Builds the bank scene and steps until the GameManager reports it is initialised.
    protected GameManager Bank(Action<GlobalParams> setup = null)
    {
        if (gp == null) Params(setup);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Bank1");
        Singleton<GameSettings>.Instance.GlobalParams = gp;
        GamerController.Session = new GamerSession();
        GamerController.Statistics = new GamerStatistics();
        StageManager.Reset();
        Singleton<LocalizManager>.Instance.LoadData();
        var cam = Make("Main Camera", new Vector3(0, 0, -10), typeof(Camera), typeof(APCamera));
        cam.tag = "MainCamera";

        hero = new GameObject(gp.heroObjName);
        hero.SetActive(false);
        hero.tag = "Player";
        var sprite = At(hero, "HeroSprite", typeof(SpriteRenderer));
        At(sprite, "Legs", typeof(SpriteRenderer));
        foreach (var t in new[] { typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(HeroHealth), typeof(Weapon), typeof(HeroController) }) hero.AddComponent(t);
        hero.GetComponent<HeroController>().HeroSprite = sprite;
        hero.SetActive(true);

        Make("BulletCollection");
        Make("EnemyCollection", default, typeof(EnemyCollection));
        Make("PickupCollection");
        Make("DespawnerCollection");
        Make("EnemyGenerator", default, typeof(EnemyGenerator));
        Build<TrashMan>("TrashMan", t => t.recycleBinCollection = new[] { "BulletHole", "SplashHole" }
            .Select(n => new TrashManRecycleBin { prefab = EngineLoop.NewPrefab(n), instancesToPreallocate = 2 }).ToList());
        Make("SoundManager", default, typeof(SoundManager));
        var grid = Make("Pathfinder", default, typeof(Pathfinder2D), typeof(PathAdapter));
        grid.GetComponent<Pathfinder2D>().MapStartPosition = new Vector2(-20, -20);
        grid.GetComponent<Pathfinder2D>().MapEndPosition = new Vector2(20, 20);
        grid.GetComponent<PathAdapter>().pathfinder = grid.GetComponent<Pathfinder2D>();
        var gm = Build<GameManager>("GameManager", g => g.musicsHolders = new GameObject[0]);
        for (int i = 0; i < 120 && !gm.Inited; i++) Frames(1);
        return gm;
    }
}
