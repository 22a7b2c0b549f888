// The host's part of a run: the game's data, the scene each load names, and a scripted player who
// starts a new game from the menu, walks the map, aims at the nearest enemy and fires.
using System;
using System.Collections.Generic;
using System.Linq;
using RenleTra;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Play : IDisposable
{
    public const float Frame = 1f / 60f;
    public static readonly string[] BuildScenes = { StartScene.Name, GameScene.Map, Bank };
    public const string Bank = "Bank1";

    public readonly GlobalParams gp;
    public readonly List<string> loaded = new List<string>();
    public bool menuStarted, heroMoved, enemyDamaged;
    public int kills, exp;
    public float money, startMoney;
    StartScene.Menu menu;
    float clickedAt;
    bool introSkipped;
    Vector3? heroStart;
    BaseEnemy target;
    float sceneTime;

    public Play()
    {
        gp = Params();
        SceneManager.SetBuildScenes(BuildScenes);
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.LoadScene(StartScene.Name);
    }

    public void Dispose() => SceneManager.sceneLoaded -= OnSceneLoaded;

    public string Scene => SceneManager.GetActiveScene().name;

    // The settings asset: the playing scene's (GameScene) plus what the start adds: the scenes of the
    // build, the sound manager the starter spawns, the bank's levels, and the enemies the levels spawn.
    public static GlobalParams Params()
    {
        var gp = GameScene.Params();
        gp.scenesData.scenes = new[] {
            new ScenesData.SceneData { s_name = StartScene.Name, s_type = ScenesData.SceneData.SceneType.START_SCENE, starterPrefabs = new GameObject[0] },
            new ScenesData.SceneData { s_name = GameScene.Map, s_type = ScenesData.SceneData.SceneType.GLOBAL_MAP },
            new ScenesData.SceneData { s_name = Bank, s_type = ScenesData.SceneData.SceneType.BANK } };
        gp.soundManagerPrefab = GameScene.PrefabWith<SoundManager>("SoundManager");
        gp.stagesDataV2.stages[1].location = GameScene.Map;
        gp.BankEasyPrefab = gp.BankHardPrefab = GameScene.LevelsPrefab("BankEasyLevels");
        var cop = EnemyPrefab("RiotCop", GameScene.Gun("Baton", 0, GameScene.BulletPrefab()));
        foreach (var level in gp.GlobalMapEasyPrefab.levels.Concat(gp.BankEasyPrefab.levels))
            level.enemyInfos.Add(new EnemySpawnInfo { enemyPrefab = cop.gameObject });
        return gp;
    }

    // An enemy as the game's prefabs are made: body, collider, its weapon, gun spot and dead body.
    static Enemy EnemyPrefab(string name, WeaponClass gun)
    {
        var go = EngineLoop.NewPrefab(name);
        go.tag = "Enemy";
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<BoxCollider2D>();
        GameScene.Node(go.transform, "Gun", typeof(GunObject));
        gun.damage = 1f; gun.fireRate = 0.5f;
        go.AddComponent<EnemyWeapon>().weaponClass = gun;
        var e = go.AddComponent<Enemy>();
        e.health = 20f;
        e.deadBodyPrefab = EngineLoop.NewPrefab(name + "Dead");
        e.deadBodyPrefab.AddComponent<SpriteRenderer>();
        return e;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        loaded.Add(scene.name);
        sceneTime = 0;
        hp.Clear();
        Console.WriteLine("[host] scene loaded: " + scene.name);
        if (scene.name == StartScene.Name) menu = StartScene.Build(gp);
        else if (scene.name == GameScene.Map) { GameScene.Objects(gp, heroSetup: DualWield); MapBanks(); }
        else if (scene.name == Bank)
        {
            GameScene.Objects(gp, GameManager.SceneType.BANK, heroSetup: DualWield);
            Trigger(new GameObject("ExitRoom"), new Vector3(0, -8)).AddComponent<ExitRoomTrigger>();
        }
    }

    // The hero of the dual-wield game (GlobalParams.dualwield_feature): its fire and alt-fire weapons.
    static void DualWield(GameObject hero) => hero.AddComponent<DualWieldController>();

    static GameObject Trigger(GameObject go, Vector3 at)
    {
        go.transform.position = at;
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        return go;
    }

    // The map's banks: a site whose door loads the bank room once Banks has opened it.
    static void MapBanks()
    {
        var banks = new GameObject("Banks", typeof(Banks));
        var site = new GameObject("Bank");
        site.SetActive(false);
        site.transform.SetParent(banks.transform, false);
        site.transform.position = new Vector3(0, 12);
        var body = GameScene.Node(site.transform, "horiz_body");
        foreach (var n in new[] { "1", "2" })
            GameScene.Node(body.transform, "enter" + n + "/exit" + n).transform.localPosition = new Vector3(0, n == "1" ? -2 : 2);
        GameScene.Node(body.transform, "close");
        GameScene.Node(body.transform, "open");
        var enter = Trigger(body.transform.Find("enter1").gameObject, site.transform.position + Vector3.down);
        enter.AddComponent<EnterRoomTrigger>().exitPoint = enter.transform.Find("exit1");
        site.AddComponent<GlobalMapBank>().SceneName = Bank;
        site.SetActive(true);
    }

    readonly HashSet<Button> clicked = new HashSet<Button>();

    // A left click on a button the player sees and has not pressed yet, as the EventSystem sends it.
    bool Click(Button b)
    {
        if (!b.gameObject.activeInHierarchy || !b.interactable || !clicked.Add(b)) return false;
        Console.WriteLine("[player] clicks " + b.name);
        ExecuteEvents.Execute(b.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        return true;
    }

    /// <summary>Sets the player's input for this frame and runs it.</summary>
    public void Step()
    {
        sceneTime += Frame;
        Input.SetKey(KeyCode.Space, false);
        if (Scene == StartScene.Name) Menu();
        else if (GameManager.instance != null && GameManager.instance.Inited) Fight(GameManager.instance);
        EngineLoop.Step(Frame);
        Watch();
    }

    // The menu, once the title has faded in: Start, then the normal power, then the first stage; the
    // intro is skipped with Space after a moment.
    void Menu()
    {
        if (sceneTime < 1.5f || menu == null) return;
        if (Click(menu.start)) menuStarted = true;
        else if (Click(menu.normal) || Click(menu.stage)) clickedAt = sceneTime;
        else if (clicked.Contains(menu.stage) && !introSkipped && sceneTime > clickedAt + 1.5f)
        {
            introSkipped = true;
            Console.WriteLine("[player] skips the intro");
            Input.SetKey(KeyCode.Space, true);
        }
    }

    // In a playing scene: walks about while no enemy is near, else stands, aims at the nearest and holds fire.
    void Fight(GameManager gm)
    {
        var hero = gm.hero.transform.position;
        heroStart ??= hero;
        var enemy = UnityEngine.Object.FindObjectsOfType<BaseEnemy>().Where(e => !e.IsDead)
            .OrderBy(e => Vector2.Distance(e.transform.position, hero)).FirstOrDefault();
        bool near = enemy != null && Vector2.Distance(enemy.transform.position, hero) < 6f;
        Input.SetAxis("Horizontal", near ? 0f : Mathf.Sign(Mathf.Sin(sceneTime * 0.5f) + 0.1f));
        Input.SetAxis("Vertical", near ? 0f : Mathf.Cos(sceneTime));
        if (enemy != null) Input.SetMousePosition(Camera.main.WorldToScreenPoint(enemy.transform.position));
        if (near && enemy != target) Console.WriteLine("[player] aims at {0} at {1} and fires", enemy.name, enemy.transform.position);
        target = near ? enemy : null;
        Input.SetButton(JoystickManager.fireButtonName, near);
    }

    readonly Dictionary<BaseEnemy, float> hp = new Dictionary<BaseEnemy, float>();

    // What the player sees happen, told once: the hero walking, enemies hit and killed.
    void Watch()
    {
        var gm = GameManager.instance;
        if (gm == null || !gm.Inited || gm.hero == null) return;
        if (startMoney == 0) startMoney = Singleton<GameSettings>.Instance.heroRubles;
        var at = gm.hero.transform.position;
        if (!heroMoved && heroStart.HasValue && Vector2.Distance(at, heroStart.Value) > 1f)
            Console.WriteLine("[host] the hero walks from {0} to {1}", heroStart.Value, at);
        heroMoved |= heroStart.HasValue && Vector2.Distance(at, heroStart.Value) > 1f;
        // Known enemies too: a killed one leaves the scene for the pool in the same frame.
        foreach (var e in UnityEngine.Object.FindObjectsOfType<BaseEnemy>().Union(hp.Keys).ToList())
        {
            if (hp.TryGetValue(e, out float was) && e.GetCurHP() < was)
            {
                enemyDamaged = true;
                Console.WriteLine("[host] {0} is hit: {1}/{2} HP{3}", e.name, Mathf.Max(0f, e.GetCurHP()), e.GetMaxHP(), e.IsDead ? ", dies" : "");
            }
            hp[e] = e.GetCurHP();
        }
        kills = GamerController.Statistics.GetTotalKills();
        exp = GamerController.Session.Exp;
        money = Singleton<GameSettings>.Instance.heroRubles;
    }

    /// <summary>The HUD's values: level and life, experience bar, kills; and the money they count.</summary>
    public string Hud()
    {
        var gm = GameManager.instance;
        if (gm == null || !gm.Inited) return null;
        var p = gm.hud.hudPanel;
        return string.Format("[HUD] {0} | exp {1}/{2} | {3} | money {4}", p.leftText.text.Trim(), p.leftSlider.value, p.leftSlider.maxValue, p.rightText.text.Trim(), Singleton<GameSettings>.Instance.heroRubles);
    }

    /// <summary>Ten kills: the hero has gone up a level.</summary>
    public bool Done => kills >= 10 && GamerController.Session.Level > 0;
}
