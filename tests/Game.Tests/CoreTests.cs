// Tests of the "core" area: singletons, settings, localisation, sound, session, data assets and their helpers.
using System;
using System.Collections.Generic;
using System.Reflection;
using FenvoLio;
using RenleTra;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class CoreTests : EngineTest
{
    static Camera MainCamera(Vector3 pos = default(Vector3))
    {
        // The tag lets Camera.main find this camera. An orthographic size of 5 makes the view 10
        // world units tall.
        var cam = Make<Camera>("Main Camera", pos);
        cam.tag = "MainCamera";
        cam.orthographicSize = 5f;
        return cam;
    }

    static T Asset<T>(string json) where T : ScriptableObject
    {
        var a = ScriptableObject.CreateInstance<T>();
        // FromJsonOverwrite sets only the fields named in the JSON, and every other field keeps
        // the default from CreateInstance.
        JsonUtility.FromJsonOverwrite(json, a);
        return a;
    }

    /// <summary>
    /// Each call returns a new sprite, so Assert.Same can tell two sprites apart.
    /// </summary>
    static Sprite NewSprite() => Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);

    static void Set(object o, string field, object value) =>
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);

    // The run's settings as the start scene holds them: GlobalParams with the RPG and XP tables,
    // one stage, no scenes; a fresh session read from it.
    GlobalParams gp;
    GameSettings Settings(Action<GlobalParams> setup = null)
    {
        // The new GlobalParams is kept in gp so tests can read or change it later, for example
        // soundsOFF or joystickDriver.
        gp = ScriptableObject.CreateInstance<GlobalParams>();
        // The HP table starts at 100 and adds 10 per level, so level 1 gives 110. The easy XP
        // thresholds are 0, 100, 200 and 400, and the hard thresholds double them.
        gp.hpTable = Asset<RPGAttributeTable>("{\"startValue\":100,\"stepValue\":10,\"maxLevel\":10}");
        gp.speedTable = Asset<RPGAttributeTable>("{\"startValue\":4,\"stepValue\":0}");
        gp.carHpTable = Asset<RPGAttributeTable>("{\"startValue\":50,\"stepValue\":5}");
        gp.easyXpTable = Asset<LevelUpTable>("{\"table\":[0,100,200,400]}");
        gp.hardXpTable = Asset<LevelUpTable>("{\"table\":[0,200,400,800]}");
        gp.scenesData = ScriptableObject.CreateInstance<ScenesData>();
        // Empty arrays keep each collection non-null while holding no entries.
        gp.scenesData.scenes = new ScenesData.SceneData[0];
        gp.stagesDataV2 = ScriptableObject.CreateInstance<StagesDataV2>();
        gp.stagesDataV2.stages = new[] { new StagesDataV2.StageData { stageName = "Stage 1", location = "GlobalMap", anarchyLevel = 1, minibossCount = 2 } };
        gp.talentsData2 = ScriptableObject.CreateInstance<TalentsData2>();
        gp.talentsData2.talents = new BaseTalent[0];
        gp.talentsData2.pointLevels = new int[0];
        gp.weaponModsData = ScriptableObject.CreateInstance<WeaponMods>();
        gp.weaponModsData.mods = new WeaponMods.WeaponMod[0];
        // The setup runs after the defaults and before GameSettings is built, so a test's changes
        // are already in place when the settings object receives gp.
        setup?.Invoke(gp);
        // Both the current and the previous status are reset, along with the stage id, because
        // they are static and would otherwise keep values from earlier tests.
        GameSettings.gameStatus = GameSettings.PrevGameStatus = GameStatus.BEFORE;
        StageManager.SetCurrentStageId(0);
        var gs = Build<GameSettings>("GameSettings", g => g.GlobalParams = gp);
        GamerController.Session = new GamerSession();
        return gs;
    }

    static SoundManager Sounds(params int[] ids) => Build<SoundManager>("SoundManager", sm =>
    {
        // Ids below 100 get their own source, ids 50 to 99 are marked as music, and ids of 100 and
        // above have no source. Each clip is 44100 × 3 samples at 44100 Hz, which is 3 seconds
        // long.
        foreach (int id in ids)
            sm.sound_List.Add(new SoundManager.SoundGroup { sound_id = id, soundName = "snd" + id, createSource = id < 100, isMusic = id >= 50 && id < 100,
                audioClip = AudioClip.Create("snd" + id, 44100 * 3, 1, 44100, false) });
    });

    /// <summary>
    /// List.Find returns null when no group has the id.
    /// </summary>
    static SoundManager.SoundGroup Group(int id) => SoundManager.instance.sound_List.Find(g => g.sound_id == id);

    static LocalizManager Texts()
    {
        // The system language is forced to English before loading, so the expected strings do not
        // depend on the machine running the tests.
        Application.systemLanguage = SystemLanguage.English;
        var loc = Singleton<LocalizManager>.Instance;
        loc.LoadData();
        return loc;
    }

    static GameObject UI(string name, GameObject parent, params Type[] components)
    {
        // With no parent, the object is made as a prefab through EngineLoop.NewPrefab. Otherwise
        // it is a child of the parent. A RectTransform is added first, then the requested
        // components in order.
        var go = parent == null ? EngineLoop.NewPrefab(name) : Child(parent, name);
        go.AddComponent<RectTransform>();
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    // The scene's GameManager, not started: only its references are set.
    static GameManager Manager(Action<GameManager> setup = null)
    {
        var go = new GameObject("GameManager");
        // The object is made inactive before GameManager is added, so Unity does not call Awake
        // and instance is assigned by hand.
        go.SetActive(false);
        var gm = go.AddComponent<GameManager>();
        GameManager.instance = gm;
        setup?.Invoke(gm);
        return gm;
    }

    // ---- singletons ----

    [Fact]
    public void SingletonIsMadeOnFirstUseKeptAcrossLoadsAndForgottenWhenDestroyed()
    {
        // The first access creates the manager, and the static property returns the same object.
        // That object should survive a scene load, and a second DebugManager made by hand should
        // be gone after one frame.
        var first = Singleton<DebugManager>.Instance;
        Assert.Same(first, DebugManager.Instance);
        SceneManager.LoadScene("Other");
        Frames(1);
        Assert.Same(first, DebugManager.Instance);
        Make<DebugManager>("Second");
        Frames(1);
        Assert.Single(Object.FindObjectsOfType<DebugManager>());
        // Once the kept object is destroyed, the next access should create a new instance.
        Object.Destroy(first.gameObject);
        Frames(1);
        Assert.NotSame(first, DebugManager.Instance);
        Assert.NotNull(DebugManager.Instance);
    }

    // ---- small helpers and data ----

    [Fact]
    public void HudManagerShowsTheFormattedMessage()
    {
        var hud = Make<HudManager>("Hud");
        hud.msgText = Child(hud.gameObject, "Msg").AddComponent<Text>();
        HudManager.SetMsg("kills {0}", 3);
        Assert.Equal("kills 3", hud.msgText.text);
    }

    [Fact]
    public void PlaySoundPlaysItsClipOnSignal()
    {
        var ps = Make("Speaker", default, typeof(AudioSource)).AddComponent<PlaySound>();
        ps.sound = AudioClip.Create("beep", 4410, 1, 44100, false);
        // SendMessage calls the component's OnSignal by name, and that should start the clip on
        // the sibling AudioSource.
        ps.SendMessage("OnSignal");
        var src = ps.GetComponent<AudioSource>();
        Assert.True(src.isPlaying);
        Assert.Same(ps.sound, src.clip);
    }

    [Fact]
    public void RichTextHelpersWrapTheMessage()
    {
        // Calls apply from the inside out: Colored wraps the text first, then Bold wraps the
        // result.
        Assert.Equal("<b><color=red>hit</color></b>", "hit".Colored(Colors.red).Bold());
        Assert.Equal("<i><size=14>x</size></i>", "x".Sized(14).Italics());
    }

    [Fact]
    public void LevelUpTableGivesExpByLevelAndLevelByExp()
    {
        var t = Asset<LevelUpTable>("{\"table\":[0,100,200,400]}");
        // With the table [0, 100, 200, 400], level 2 costs 200. An experience of 250 lies between
        // 200 and 400 and so gives level 2. An experience of 5000 exceeds every entry and gives
        // the last index, 3.
        Assert.Equal(200, t.GetExpByLevel(2));
        Assert.Equal(2, t.GetLevelByExp(250));
        Assert.Equal(3, t.GetLevelByExp(5000));
        Assert.Equal(4, t.LevelsCount);
    }

    [Fact]
    public void ActorDataSurvivesASceneLoad()
    {
        var actor = Make<ActorData>("HeroData");
        var other = Make("Level");
        SceneManager.LoadScene("GlobalMap");
        Frames(2);
        // Unity's == reports a destroyed object as null. The plain "Level" object should be gone
        // after the load, while the ActorData should remain.
        Assert.True(actor != null);
        Assert.True(other == null);
    }

    [Fact]
    public void OrthographicBoundsFollowScreenAspect()
    {
        // The screen is 1600 by 800, an aspect of 2. With orthographic size 5 the view is 10 units
        // tall and 20 units wide, centred on the camera's position.
        Screen.SetResolution(1600, 800, false);
        var b = MainCamera(new Vector3(3, 4, -10)).OrthographicBounds();
        Assert.Equal(new Vector3(3, 4, -10), b.center);
        Assert.Equal(new Vector3(20, 10, 0), b.size);
    }

    [Fact]
    public void GameEventsReachTheirSubscribers()
    {
        int shots = 0, picks = 0;
        // onHeroShoot gets a handler added with +=, while onPickupWeapon is assigned directly.
        // Publishing hero death with no subscriber should not throw.
        GameEvents.onHeroShoot += () => shots++;
        GameEvents.onPickupWeapon = () => picks++;
        GameEvents.PublishHeroShoot();
        GameEvents.PublishPickupWeapon();
        GameEvents.PublishHeroDeath();
        Assert.Equal((1, 1), (shots, picks));
        // The assigned handler is cleared so later tests that publish this event do not increment
        // the counter.
        GameEvents.onPickupWeapon = null;
    }

    [Fact]
    public void LerpValueRampsToMaxThenBackToZero()
    {
        var lv = new LerpValue { maxLerpValue = 10, timeToMax = 1 };
        // From 0, ramping to 10 over 1 s: half a second gives about 5. After 1.1 s the value
        // should be capped at exactly 10. StartLerping(true) should bring it back to 0 after
        // another 1.1 s.
        lv.StartLerping(false);
        Seconds(0.5f);
        lv.UpdateForceLerp();
        Assert.InRange(lv.lerpValue, 4.5f, 5.5f);
        Seconds(0.6f);
        lv.UpdateForceLerp();
        Assert.Equal(10f, lv.lerpValue);
        lv.StartLerping(true);
        Seconds(1.1f);
        lv.UpdateForceLerp();
        Assert.Equal(0f, lv.lerpValue);
    }

    [Fact]
    public void LegacyStageDescribesItself()
    {
        var s = new StagesData.Stage { weaponIndex = 2, anarchyLevel = 1, nearBank = true, minibossCount = 3 };
        Assert.Equal("weaponIndex=2, anarchyLevel=1, nearBank=True, minibossCount=3", s.ToString());
    }

    [Fact]
    public void SoundMuteTogglesTheListenerAndEveryToggleIcon()
    {
        var on = NewSprite();
        var off = NewSprite();
        var a = Make("MuteA", default, typeof(Image)).AddComponent<SoundMute>();
        var b = Make("MuteB", default, typeof(Image)).AddComponent<SoundMute>();
        a.originalSprite = b.originalSprite = on;
        a.pressedSprite = b.pressedSprite = off;
        Frames(1);
        // Pressing either button should pause and silence the AudioListener and switch the icon on
        // every SoundMute. Pressing the other button should undo both.
        a.Press();
        Assert.True(AudioListener.pause);
        Assert.Equal(0f, AudioListener.volume);
        Assert.Same(off, b.GetComponent<Image>().sprite);
        b.Press();
        Assert.False(AudioListener.pause);
        Assert.Same(on, a.GetComponent<Image>().sprite);
    }

    [Fact]
    public void TestGamepadWinLabelsTheClickedButtonWithTheHeldPadKey()
    {
        var btn = Make<Button>("Btn");
        var label = Child(btn.gameObject, "Text").AddComponent<Text>();
        var win = Make<TestGamepadWin>("Win");
        win.buttons = new[] { btn };
        // After the button is clicked, the held pad key is expected to become the button's label
        // text.
        win.ButtonClick(0);
        Input.SetKey(KeyCode.JoystickButton2, true);
        Frames(1);
        Assert.Equal("JoystickButton2", label.text);
    }

    // ---- localisation ----

    [Fact]
    public void LocalizManagerReadsTheShippedLanguageFile()
    {
        // German is requested but the test expects the English file to be chosen and saved as
        // LANG. A missing key should return a fixed message that names the key.
        Application.systemLanguage = SystemLanguage.German;
        var loc = Singleton<LocalizManager>.Instance;
        loc.LoadData();
        Assert.True(loc.GetIsReady());
        Assert.Equal("English", PlayerPrefs.GetString("LANG"));
        Assert.Equal("I need a car!", loc.GetLocalizedValue(LocalizManager.HINT_NEED_CHAR));
        Assert.Equal("Stage 3 complete", string.Format(loc.GetLocalizedValue("le_headerTxt"), 3));
        Assert.Equal(-1, loc.GetLocalizedSoundValue("new_weapon1"));
        Assert.Equal("Localized text not found, key: nope", loc.GetLocalizedValue("nope"));
        Assert.Equal(0, LocalizManager.CheckAllKeys(LocalizManager.GetFname()));
        // A language file one commons entry short counts the mismatch.
        string root = System.IO.Path.Combine(Application.streamingAssetsPath, "CheckedKeys", "data.json");
        string shortFile = System.IO.Path.Combine(Application.streamingAssetsPath, "Localization", "short-" + Guid.NewGuid() + ".json");
        System.IO.File.WriteAllText(shortFile, System.IO.File.ReadAllText(root).Replace(",\n  {\"id_txt\": \"nextLevelModCost\"}", ""));
        try { Assert.Equal(1, LocalizManager.CheckAllKeys(System.IO.Path.GetFileName(shortFile))); }
        finally { System.IO.File.Delete(shortFile); }
    }

    [Fact]
    public void LocalizationAssetFindsLoadHints()
    {
        var local = Asset<Localization>("{\"loadhints\":{\"hints\":[{\"id_txt\":\"h1\",\"value_txt\":\"Drive fast\"}]}}");
        // A hint id that is not found returns an empty string, not null.
        Assert.Equal("Drive fast", local.FindHintValue("h1"));
        Assert.Equal(string.Empty, local.FindHintValue("h2"));
    }

    // ---- settings, session and statistics ----

    [Fact]
    public void SceneDataAndLevelPrefabFollowTheActiveSceneAndDifficulty()
    {
        var easy = EngineLoop.NewPrefab("MapEasy").AddComponent<LifeLevels>();
        var hard = EngineLoop.NewPrefab("MapHard").AddComponent<LifeLevels>();
        var own = EngineLoop.NewPrefab("Own").AddComponent<LifeLevels>();
        var gs = Settings(g =>
        {
            g.GlobalMapEasyPrefab = easy; g.GlobalMapHardPrefab = hard;
            g.scenesData.scenes = new[] { new ScenesData.SceneData { s_name = "GlobalMap", s_type = ScenesData.SceneData.SceneType.GLOBAL_MAP, startMusikId = 3 },
                new ScenesData.SceneData { s_name = "Chase", s_type = ScenesData.SceneData.SceneType.CHASE_MAP, levels = own } };
        });
        // After the GlobalMap scene loads, its scene data should supply music id 3. Switching to
        // HARDCORE should change GlobalMap's prefab from easy to hard. A scene with its own levels
        // should return those, and an unknown scene should return null.
        SceneManager.LoadScene("GlobalMap");
        Frames(1);
        Assert.Equal(3, GameSettings.FindActiveSceneData().startMusikId);
        Assert.Same(easy, gs.SelectSceneLifeLevelsPrefab("GlobalMap"));
        GamerController.Session.SetDifficulty(GameSettings.EGameDifficulty.HARDCORE);
        Assert.Same(hard, gs.SelectSceneLifeLevelsPrefab("GlobalMap"));
        Assert.Same(own, gs.SelectSceneLifeLevelsPrefab("Chase"));
        Assert.Null(gs.SelectSceneLifeLevelsPrefab("Nowhere"));
    }

    [Fact]
    public void MusicStartsWithAFadeInAndStopsWithAFadeOut()
    {
        MainCamera();
        var gs = Settings();
        Sounds(50, 51);
        Frames(1);
        // Music id 50 fades in over 0.5 s, so after 0.6 s its volume should be 1.
        gs.StartMusic(50, 0.5f);
        var src = Group(50).Source;
        Assert.True(src.isPlaying);
        Seconds(0.6f);
        Assert.Equal((50, 1f), (gs.CurMusicId, src.volume));
        // The old track fades out over 0.5 s while 51 starts at once. After 0.6 s only 51 should
        // be playing and marked current.
        gs.StopCurrentMusic(0.5f);
        gs.StartMusic(51, 0f);
        Seconds(0.6f);
        Assert.False(src.isPlaying);
        Assert.True(Group(51).Source.isPlaying);
        Assert.Equal(51, gs.CurMusicId);
    }

    [Fact]
    public void KillStatisticsCountEachKindOfEnemy()
    {
        var stats = new GamerStatistics();
        // Each enemy object is inactive so its Awake does not run when the component is added.
        GameObject Dead(Type t) { var go = new GameObject("Dead"); go.SetActive(false); go.AddComponent(t); return go; }
        stats.AddDeadEnemy(Dead(typeof(Enemy)).GetComponent<BaseEnemy>());
        stats.AddDeadEnemy(Dead(typeof(EnemyCar)).GetComponent<BaseEnemy>());
        stats.AddDeadEnemy(Dead(typeof(BankMiniBoss)).GetComponent<BaseEnemy>());
        // Three kills are expected to total 5, so at least one of these kinds counts for more than
        // one kill.
        Assert.Equal(5, stats.GetTotalKills());
        stats.Reset();
        Assert.Equal(0, stats.GetTotalKills());
    }

    [Fact]
    public void SessionRewardLevelsUpOnceAndAnnouncesIt()
    {
        MainCamera();
        Settings();
        Sounds(17);
        var events = Make<SceneEvents>("SceneEvents");
        int announced = -1;
        events.OnLevelUp = l => announced = l;
        Frames(1);
        var session = GamerController.Session;
        // The session starts at level 0 with the easy XP table.
        session.SetLevelAndExp(0);
        var hp = session.AttributeByType(ERPGAttributeType.HP);
        // A reward of 250 passes both the 100 and 200 thresholds but should raise the level only
        // once, to 1. The HP base and current values both become 100 + 10 = 110, and sound 17
        // plays once.
        session.RewardExp(250);
        Assert.Equal((1, 250, 1), (session.Level, session.Exp, announced));
        Assert.Equal((110f, 110f), (hp.BaseValue, hp.CurValue));
        Assert.Equal(1, Group(17).playTimes);
        Assert.Contains("HeroLevel: 2\n", SOAStatsAchivesManager.Instance.GetStatsInfo());
        // A second reward, even of 0, should take the next pending level.
        session.RewardExp(0);
        Assert.Equal(2, session.Level);
        session.SetDifficulty(GameSettings.EGameDifficulty.HARDCORE);
        Assert.Same(gp.hardXpTable, session.ExpTable);
    }

    [Fact]
    public void RPGAttributeLevelsClampsAndDrivesItsBar()
    {
        var cam = MainCamera();
        Screen.SetResolution(800, 600, false);
        // The table starts at 100, adds 10 per level, and stops at maxLevel 5. Two level-ups give
        // 120. Damage of 150 stops at 0, and healing 500 stops at the base value of 120.
        var attr = new RPGAttribute(ERPGAttributeType.HP, true, Asset<RPGAttributeTable>("{\"startValue\":100,\"stepValue\":10,\"maxLevel\":5}"));
        attr.LevelUp(2);
        attr.ApplyDamage(150);
        Assert.Equal((120f, 0f), (attr.BaseValue, attr.CurValue));
        attr.HealDamage(500);
        Assert.Equal(120f, attr.CurValue);
        // A level-up of 7 would pass maxLevel, and the base is expected to stay at 120.
        attr.LevelUp(7);
        Assert.Equal(120f, attr.BaseValue);
        var bar = Make<Slider>("HPBar");
        attr.SetValueBar(bar);
        // After 30 damage the bar should read 90 of 120. Its screen position should be the world
        // origin plus the 1-unit offset, passed through the camera.
        attr.ApplyDamage(30);
        attr.UpdateBar(new Vector3(0, 0, 0), 1f);
        Assert.Equal((90f, 120f), (bar.value, bar.maxValue));
        Assert.Equal(cam.WorldToScreenPoint(Vector3.up), bar.transform.position);
        attr.ShowBar(false, null);
        Assert.False(bar.gameObject.activeSelf);
    }

    [Fact]
    public void DifficultyRulesCompareTheRunsValues()
    {
        var gs = Settings();
        // Two finished banks is greater than 1, but HARDCORE does not equal NORMAL. So the first
        // list should be true and the second false.
        gs.finishedBankCount = 2;
        GamerController.Session.SetDifficulty(GameSettings.EGameDifficulty.HARDCORE);
        var banks = new Rule { ruleType = Rule.RuleType.FINISHED_BANK_COUNT, operation = Rule.OperationType.GREATER, finishedBankCountValue = 1 };
        var level = new Rule { ruleType = Rule.RuleType.LEVEL, operation = Rule.OperationType.EQUAL, levelValue = 2 };
        var normal = new Rule { ruleType = Rule.RuleType.DIFFICULTY, operation = Rule.OperationType.EQUAL, difficultyValue = GameSettings.EGameDifficulty.NORMAL };
        Assert.True(new GameRules { rules = new List<Rule> { banks, level } }.IsTrueRules());
        Assert.False(new GameRules { rules = new List<Rule> { banks, normal } }.IsTrueRules());
        // A rule with default fields is expected to be false, while an empty rule list is expected
        // to be true.
        Assert.False(new Rule().IsTrue());
        Assert.True(new GameRules { rules = new List<Rule>() }.IsTrueRules());
        // The status rule compares against RESTART_AFTER_DEAD, which was just set, so a rule for
        // EXIT_AFTER_DEAD should fail.
        gs.SetGameStatus(GameStatus.RESTART_AFTER_DEAD);
        Assert.False(new Rule { ruleType = Rule.RuleType.GAME_STATUS, operation = Rule.OperationType.EQUAL, gameStatusValue = GameStatus.EXIT_AFTER_DEAD }.IsTrue());
    }

    [Fact]
    public void StageDataIsAppliedByIndexOnceUntilReset()
    {
        var gs = Settings(g => g.stagesDataV2.stages[0].weaponIndex = 0);
        var levels = new GameObject("Levels").AddComponent<LifeLevels>();
        Manager(m => { m.heroWeaponUpgradeManager = Make<HeroWeaponUpgradeManager>("Upgrades"); Set(m, "_baseLifeLevels", levels); });
        StageManager.Reset();
        // The first load of stage 0 should set finishedBankCount to 2. After the count is zeroed,
        // a second load of the same index should leave it at 0 until StageManager.Reset.
        StageManager.LoadStageData(0);
        Assert.Equal(2, gs.finishedBankCount);
        gs.finishedBankCount = 0;
        StageManager.LoadStageData(0);
        Assert.Equal(0, gs.finishedBankCount);
        // The lookup should return the index of the stage whose location matches, or -1 when none
        // does.
        Assert.Equal(0, StageManager.DefineCurrentStageByLocation("GlobalMap"));
        Assert.Equal(-1, StageManager.DefineCurrentStageByLocation("Bank"));
        // The reset clears the static stage state so later tests start fresh.
        StageManager.Reset();
    }

    [Fact]
    public void StageWeaponIsPickedByWeight()
    {
        var a = ScriptableObject.CreateInstance<WeaponClass>();
        var b = ScriptableObject.CreateInstance<WeaponClass>();
        // chanceWeight is not public, so it is set through reflection. With weights 3 and 1, the
        // real chances should be 3/4 and 1/4, which is 75 and 25 percent.
        var heavy = new WeaponChance { prefab = a }; Set(heavy, "chanceWeight", 3f);
        var light = new WeaponChance { prefab = b }; Set(light, "chanceWeight", 1f);
        var hw = new StagesDataV2.StageData.HeroWeapon();
        // The fixed seed makes the 400 draws repeatable. About 300 should pick the heavier weapon,
        // inside the window of 260 to 340.
        UnityEngine.Random.InitState(7);
        int picksA = 0;
        for (int i = 0; i < 400; i++) if (hw.SelectWeapon(new[] { heavy, light }) == a) picksA++;
        Assert.Equal((75f, 25f), (heavy.realChance, light.realChance));
        Assert.InRange(picksA, 260, 340);
        // These entries keep their default weights, and every pick should still return a weapon.
        var thirds = new[] { new WeaponChance { prefab = a }, new WeaponChance { prefab = b }, new WeaponChance { prefab = a } };
        for (int i = 0; i < 200; i++) Assert.NotNull(hw.SelectWeapon(thirds));
    }

    [Fact]
    public void SavesManagerWritesAndReadsProgress()
    {
        var gs = Settings();
        Manager();
        var session = GamerController.Session;
        session.SetLevelAndExp(2, 250);
        // The saved money is expected as 11 from 10.6. Loading should give back 11, not the
        // fraction.
        gs.heroDollars = 10.6f;
        StageManager.SetCurrentStageId(1);
        SavesManager.Save(session);
        Assert.Equal((2, 250, 11, 1), (PlayerPrefs.GetInt("HERO_LEVEL"), PlayerPrefs.GetInt("HERO_XP"), PlayerPrefs.GetInt("HERO_MONEY"), SavesManager.GetOpenStages()));
        gs.heroDollars = 0;
        GamerController.Session = new GamerSession();
        // After SoftReset, Load should still restore level 2. A full Reset should clear the saved
        // hero level to 0.
        SavesManager.SoftReset();
        SavesManager.Load(GamerController.Session);
        Assert.Equal((2, 11f), (GamerController.Session.Level, gs.heroDollars));
        SavesManager.Reset();
        Assert.Equal(0, SavesManager.GetHeroLevel());
        StageManager.SetCurrentStageId(0);
    }

    // ---- Steam stats ----

    [Fact]
    public void SOATestPanelCountsEventsAndShowsThemOnTheHud()
    {
        // Counts are cleared first so values left by other tests do not add to these totals.
        SOAStatsAchivesManager.Instance.ResetStatsAndAchievements();
        var hud = Make<HudManager>("Hud");
        hud.msgText = Child(hud.gameObject, "Msg").AddComponent<Text>();
        var panel = Make<TestSOAManager>("Panel");
        Frames(1);
        // Two kills, cash of 40 + 10 = 50 and one win should appear in the stats text on the HUD.
        panel.KillEnemy(); panel.KillEnemy(); panel.CollectMoney(40); panel.CollectMoney(10); panel.GameWin();
        panel.StatsInfo();
        Assert.Contains("Active: 1\n", hud.msgText.text);
        Assert.Contains("KillEnemy: 2\n", hud.msgText.text);
        Assert.Contains("CollectCash: 50\n", hud.msgText.text);
        Assert.Contains("Winner: 1\n", hud.msgText.text);
        // After ResetAll, the text should report the Steam client as not running and show the
        // counters back at 0.
        panel.ResetAll();
        panel.AllInfo();
        Assert.Contains("Steam is not running", hud.msgText.text);
        Assert.Contains("KillEnemy: 0\n", hud.msgText.text);
        NoErrors();
    }

    // ---- sound ----

    [Fact]
    public void SoundManagerPlaysByIdAndNameWithinItsLimits()
    {
        MainCamera();
        Settings();
        var sm = Sounds(1, 200);
        Frames(1);
        // Sound 1 has its own source, and the call should return the clip's 3-second length.
        Assert.Equal(3f, sm.PlaySelfSound(1));
        Assert.True(Group(1).Source.isPlaying);
        // Sound 200 has no source, so it is expected to play through Unity's temporary "One shot
        // audio" object.
        sm.PlayingSound("snd200");
        Assert.Equal(1, Group(200).playTimes);
        Assert.NotNull(GameObject.Find("One shot audio"));
        // For a source object 50 units away, the expected return is 0.
        Assert.Equal(0f, sm.PlaySelfSound(1, 0, 0, Make("Far", new Vector3(50, 0, 0))));
        sm.PlaySelfSound(9);
        Assert.Contains("SoudManager error: sound 9 is not founded", Logs);
        // With soundsOFF set, a further play should not raise playTimes.
        gp.soundsOFF = true;
        sm.PlayingSound(200);
        Assert.Equal(1, Group(200).playTimes);
    }

    [Fact]
    public void ButtonSoundPlaysTheSoundSetForItsType()
    {
        MainCamera();
        // A sound id of -1 for talent buttons means pressing one plays nothing. Normal buttons
        // should play sound 1.
        Settings(g => { g.normalBtnSoundId = 1; g.learnTalentSoundId = -1; });
        Sounds(1);
        var normal = Make<BtnSound>("Btn");
        var learn = Make<BtnSound>("Learn");
        learn.btnType = BtnSound.BtnType.LEARN_TALENT;
        Frames(1);
        learn.Press();
        Assert.False(Group(1).Source.isPlaying);
        normal.Press();
        Assert.True(Group(1).Source.isPlaying);
    }

    [Fact]
    public void PlaySoundIdPlaysAfterItsDelay()
    {
        MainCamera();
        Settings();
        Sounds(2);
        // With a start delay of 0.5 s, two frames should play nothing, and 0.5 s more should play
        // the sound once.
        Build<PlaySoundID>("Jingle", p => { p.id = 2; p.autorunType = PlaySoundID.AutorunType.ON_START; p.fadeIn = 0; p.startDelay = 0.5f; });
        Frames(2);
        Assert.Equal(0, Group(2).playTimes);
        Seconds(0.5f);
        Assert.Equal(1, Group(2).playTimes);
    }

    [Fact]
    public void TestSoundManagerClicksAfterTwoSeconds()
    {
        MainCamera();
        Settings();
        var sm = Sounds(300);
        // The sound is found by the name ButtonClick and should play between 1.9 s and 2.1 s.
        sm.sound_List[0].soundName = "ButtonClick";
        Make<TestSoundManager>("Test");
        Seconds(1.9f);
        Assert.Equal(0, Group(300).playTimes);
        Seconds(0.2f);
        Assert.Equal(1, Group(300).playTimes);
    }

    // ---- localised UI ----

    [Fact]
    public void ButtonGetsTheSharedSpriteAndItsLocalisedLabel()
    {
        var sprite = NewSprite();
        Settings(g => g.button_image = sprite);
        Texts();
        ChangeButtonSprite Btn(ChangeButtonSprite.ButonTxtType type, string id)
        {
            var go = Make("Btn", default, typeof(Image));
            Child(go, "Text", typeof(Text));
            var c = go.AddComponent<ChangeButtonSprite>();
            c.txType = type; c.txt_id = id;
            return c;
        }
        // The same button type is used twice. An empty txt_id gives the type's own text, while
        // "BTXT_MODS" should replace it with "Mods".
        var start = Btn(ChangeButtonSprite.ButonTxtType.BTXT_START_GAME, "");
        var mods = Btn(ChangeButtonSprite.ButonTxtType.BTXT_START_GAME, "BTXT_MODS");
        Frames(1);
        Assert.Same(sprite, start.GetComponent<Image>().sprite);
        Assert.Equal(("Start", "Mods"), (start.GetComponentInChildren<Text>().text, mods.GetComponentInChildren<Text>().text));
    }

    [Fact]
    public void LabelShowsTheNextHeroLevelInNormalModeAndOneInHardcore()
    {
        Texts();
        // With a saved hero level of 4, the normal label should show 5. The hardcore label should
        // always show 1 here.
        PlayerPrefs.SetInt("HERO_LEVEL", 4);
        var normal = Build<ChangeGUIText>("Normal", c => { c.gameObject.AddComponent<Text>(); c.txType = ChangeGUIText.TxtType.TXT_NORMALMODE_HEROLEVEL; });
        var hard = Build<ChangeGUIText>("Hard", c => { c.gameObject.AddComponent<Text>(); c.txType = ChangeGUIText.TxtType.TXT_HARDMODE_HEROLEVEL; });
        Assert.Equal("Normal (hero level 5)", normal.GetComponent<Text>().text);
        Assert.Equal("Hardcore (hero level 1)", hard.GetComponent<Text>().text);
    }

    [Fact]
    public void BuildingTakesTheRegionsSprite()
    {
        var gs = Settings();
        var original = NewSprite();
        gs.local = ScriptableObject.CreateInstance<Localization>();
        gs.local.bank_tall = NewSprite();
        SpriteRenderer Building(ChangeLocalSprite.SpriteType type) =>
            Build<ChangeLocalSprite>("Building", c => { c.gameObject.AddComponent<SpriteRenderer>().sprite = original; c.spriteType = type; }).GetComponent<SpriteRenderer>();
        // BANK_TALL should take the localisation's sprite, while ORIGINAL should keep the sprite
        // already on the renderer.
        Assert.Same(gs.local.bank_tall, Building(ChangeLocalSprite.SpriteType.BANK_TALL).sprite);
        Assert.Same(original, Building(ChangeLocalSprite.SpriteType.ORIGINAL).sprite);
    }

    [Fact]
    public void StageButtonShowsItsTooltipOnSelect()
    {
        var gs = Settings(g => { g.messangerPrefab = null; g.stagesDataV2.stages[0].weaponIndex = 1; });
        Texts();
        gs.local = Asset<Localization>("{\"w_names\":[\"Pistol\",\"MP4\",\"AK47\"]}");
        var messanger = Make<UI_Messanger>("Messanger");
        var msgPanel = UI("MsgPanel", messanger.gameObject, typeof(Image));
        UI("Text", msgPanel, typeof(Text));
        Manager(m => { Set(m, "messanger", messanger); m.heroWeaponUpgradeManager = Make<HeroWeaponUpgradeManager>("Upgrades"); });
        var btn = Make<StageButton>("Stage1");
        Frames(1);
        // Stage data holds anarchy level 1, which is shown as 2. Weapon index 1 selects "MP4" from
        // the w_names list.
        btn.OnSelect(null);
        Assert.True(msgPanel.activeSelf);
        Assert.Equal("Stage 1\nAnarchy level 2\nWeapon: MP4", msgPanel.GetComponentInChildren<Text>().text);
        btn.OnDeselect(null);
        Assert.False(msgPanel.activeSelf);
        // After the index changes to 2, the next select should show AK47. The tooltip is built
        // each time the button is selected.
        gs.GlobalParams.stagesDataV2.stages[0].weaponIndex = 2;
        btn.OnSelect(null);
        Assert.Equal("Stage 1\nAnarchy level 2\nWeapon: AK47", msgPanel.GetComponentInChildren<Text>().text);
    }

    // ---- stage selection ----

    void Stages(int count)
    {
        var list = new List<StagesDataV2.StageData>();
        // Each stage gets a one-based name and its own icon, so side images can be matched to
        // their stage.
        for (int i = 0; i < count; i++) list.Add(new StagesDataV2.StageData { stageName = "Stage " + (i + 1), icon = NewSprite() });
        gp.stagesDataV2.stages = list.ToArray();
    }

    static Button StageButtonPrefab()
    {
        var go = UI("StageBtn", null, typeof(Image), typeof(Button), typeof(StageButton));
        // The button needs a target graphic for its visual states. The "Side" child is where the
        // stage icon is expected.
        go.GetComponent<Button>().targetGraphic = go.GetComponent<Image>();
        UI("Text", go, typeof(Text));
        UI("Side", go, typeof(Image));
        return go.GetComponent<Button>();
    }

    [Fact]
    public void PagedStageSelectMakesNumberedButtonsAndOpensTheReachedOnes()
    {
        Settings();
        Stages(4);
        var messanger = Make<UI_Messanger>("Messanger");
        UI("Text", UI("MsgPanel", messanger.gameObject, typeof(Image)), typeof(Text));
        Manager(m => Set(m, "messanger", messanger));
        // With no stages opened yet, only the first button should be interactable.
        PlayerPrefs.SetInt("OPEN_STAGES", 0);
        var canvas = Make<Canvas>("Canvas").gameObject;
        var levels = Build<GameLevelsV2>("Levels", l =>
        {
            l.mainPanel = UI("Main", canvas, typeof(Image)).GetComponent<Image>();
            l.buttonsPanel = UI("Buttons", canvas, typeof(Image), typeof(GridLayoutGroup)).GetComponent<Image>();
            l.prevButton = UI("Prev", canvas, typeof(Button)).GetComponent<Button>();
            l.nextButton = UI("Next", canvas, typeof(Button)).GetComponent<Button>();
            l.buttonPrefab = StageButtonPrefab();
            // Showing 2 buttons per page splits 4 stages into two pages: labels 1–2, then 3–4.
            l.maxButtons = 2;
        });
        Frames(1);
        var shown = levels.buttonsPanel.GetComponentsInChildren<Button>();
        Assert.Equal(new[] { "1", "2" }, Array.ConvertAll(shown, b => b.GetComponentInChildren<Text>().text));
        Assert.Equal((true, false), (shown[0].interactable, shown[1].interactable));
        // The id is zero-based, so the second button holds 1 even though its label reads 2.
        Assert.Equal(1, shown[1].GetComponent<StageButton>().id);
        Assert.Same(gp.stagesDataV2.stages[1].icon, shown[1].transform.Find("Side").GetComponent<Image>().sprite);
        levels.NextButtonClick();
        shown = levels.buttonsPanel.GetComponentsInChildren<Button>();
        Assert.Equal(new[] { "3", "4" }, Array.ConvertAll(shown, b => b.GetComponentInChildren<Text>().text));
        Assert.True(levels.prevButton.gameObject.activeSelf);
        Assert.False(levels.mainPanel.gameObject.activeSelf);
        // Unity removes destroyed objects at the end of the frame. Only after one frame should the
        // panel hold just the new page's two buttons.
        Frames(1);
        Assert.Equal(2, levels.buttonsPanel.transform.childCount);
    }

    [Fact]
    public void StageGridLaysOutRowsAndUnlocksOpenedStages()
    {
        Settings();
        Stages(3);
        // A saved OPEN_STAGES of 1 should make stages 0 and 1 interactable and leave stage 2
        // locked.
        PlayerPrefs.SetInt("OPEN_STAGES", 1);
        var canvas = Make<Canvas>("Canvas").gameObject;
        var rows = new[] { UI("Row0", canvas), UI("Row1", canvas) };
        var levels = Build<GameLevels>("Levels", l =>
        {
            l.mainPanel = UI("Main", canvas, typeof(Image)).GetComponent<Image>();
            l.buttonsInPanel = 2;
            for (int i = 0; i < 3; i++)
            {
                // Integer division puts buttons 0 and 1 in Row0 and button 2 in Row1, matching 2
                // buttons per row.
                var b = UI("B" + i, rows[i / 2], typeof(Image), typeof(Button)).GetComponent<Button>();
                b.targetGraphic = b.GetComponent<Image>();
                l.g_levels.Add(new GameLevels.GameLevel { button = b, sideIcon = UI("Icon", b.gameObject, typeof(Image)).GetComponent<Image>() });
            }
        });
        var btns = levels.g_levels.ConvertAll(g => g.button);
        Assert.Equal((true, true, false), (btns[0].interactable, btns[1].interactable, btns[2].interactable));
        // Each row starts its first button at x = 30, and the next is at 100. The second row is
        // expected at y = -90, and the main panel at 100 by 120.
        Assert.Equal((30f, 100f, 30f), (((RectTransform)btns[0].transform).anchoredPosition.x, ((RectTransform)btns[1].transform).anchoredPosition.x, ((RectTransform)btns[2].transform).anchoredPosition.x));
        Assert.Equal(-90f, ((RectTransform)rows[1].transform).anchoredPosition.y);
        Assert.Equal(new Vector2(100, 120), ((RectTransform)levels.mainPanel.transform).sizeDelta);
        Assert.Same(gp.stagesDataV2.stages[2].icon, levels.g_levels[2].sideIcon.sprite);
    }

    // ---- anarchy levels ----

    LifeLevels AnarchyLevels(float duration, params int[] maxEnemies)
    {
        // Every difficulty factor is 1, so each level keeps its own maxEnemies, respawn and
        // duration values.
        LifeLevels.difficultyKoefs = new GlobalParams.LevelKoef { maxEnemiesKoef = 1, respTimeKoef = 1, idleTimeKoef = 1, durationKoef = 1 };
        var mob = EngineLoop.NewPrefab("Mob");
        mob.AddComponent<Enemy>();
        var ll = Make<LifeLevels>("Levels");
        ll.levels = new List<LifeLevel>();
        foreach (int max in maxEnemies)
        {
            var l = new LifeLevel { autoIntensity = new SpawnIntensity(), enemyInfos = new List<EnemySpawnInfo> { new EnemySpawnInfo { enemyPrefab = mob } } };
            // maxEnemies and the timings are set through JSON, each level lasting the given
            // duration.
            JsonUtility.FromJsonOverwrite("{\"maxEnemies\":" + max + ",\"respawn_time\":0.5,\"idle_time\":0,\"duration\":" + duration + "}", l);
            ll.levels.Add(l);
        }
        ll.LoadData(gp.stagesDataV2.stages[0], true);
        return ll;
    }

    [Fact]
    public void AnarchyLevelsAdvanceByTimeAndCheatsAndKeepSpawnRules()
    {
        var gs = Settings(g => g.stagesDataV2.stages[0].anarchyLevel = 0);
        // Levels last 1 s with limits of 4, 6 and 8. The first level should allow 3 enemies but
        // not 4.
        var ll = AnarchyLevels(1f, 4, 6, 8);
        Assert.True(ll.IsInited());
        var first = ll.GetCurrentLevelData();
        Assert.Equal("Mob", first.RandomedEnemyName());
        Assert.True(first.CheckMaxEnemies(3));
        Assert.False(first.CheckMaxEnemies(4));
        // After 1.05 s the level should be 1, and after 2.05 s it should be 2. The prev cheat
        // should then step back to 1.
        Seconds(1.05f);
        Assert.Equal(1, ll.GetCurrentLevelData().level);
        Seconds(1f);
        Assert.Equal(2, ll.GetCurrentLevelData().level);
        gs.cheat_codes.prev_anarchy_level = true;
        Seconds(0.5f);
        Assert.Equal(1, ll.GetCurrentLevelData().level);
        // The next cheat should jump to the last level. Another 2 s should stay at level 2, since
        // there is no level after it.
        gs.cheat_codes.next_anarchy_level = true;
        Frames(1);
        Assert.True(ll.GetCurrentLevelData().IsLastLevel());
        Seconds(2f);
        Assert.Equal(2, ll.GetCurrentLevelData().level);
        ll.SaveData();
        Assert.Equal(2, gs.currentLevel);
        // With the FEW cheat, even 1 enemy should fail the check on a level whose limit is 8.
        gs.cheat_codes.easy_enemies = GameSettings.CheatCodes.EasyEnemyType.FEW;
        Assert.False(ll.GetCurrentLevelData().CheckMaxEnemies(1));
        // Once the timer is stopped, the prev cheat should no longer change the level.
        ll.StopTimer();
        gs.cheat_codes.prev_anarchy_level = true;
        Frames(1);
        Assert.Equal(2, ll.GetCurrentLevelData().level);
    }

    [Fact]
    public void WavesScaleTheMaxEnemiesOfEachReachedLevel()
    {
        Settings(g => g.stagesDataV2.stages[0].anarchyLevel = 0);
        // A duration of 100 s keeps time from moving past level 0 during this test.
        var ll = AnarchyLevels(100f, 4, 6);
        Manager(m => { Set(m, "_inited", true); Set(m, "_baseLifeLevels", ll); });
        var waves = Make<LevelWaves>("Waves");
        // The first wave starts at 0.5 s and doubles the limit for 2 s. The second restores the
        // normal count.
        waves.waves = new List<Wafe> { new Wafe { delay = 0.5f, coeff = 2f, modifyDuration = 2f }, new Wafe { modifyType = Wafe.ModifyCountType.RESTORE_NORMAL, modifyDuration = 0.5f } };
        // At 0.4 s the limit is still 4. At 0.7 s it is 4 × 2 = 8. By 2.9 s it should be back to
        // 4.
        Seconds(0.4f);
        Assert.Equal(4, ll.GetCurrentLevelData().MaxEnemies);
        Seconds(0.3f);
        Assert.Equal(8, ll.GetCurrentLevelData().MaxEnemies);
        Seconds(2.2f);
        Assert.Equal(4, ll.GetCurrentLevelData().MaxEnemies);
    }

    // ---- scene services ----

    [Fact]
    public void SceneEventsReachTheirSubscribers()
    {
        var events = Make<SceneEvents>("SceneEvents");
        GameObject dead = null;
        int minibosses = 0;
        // This publish happens before anyone subscribes, so it should not count. Only the later
        // publish should make minibosses 1.
        SceneEvents.PublishOnMinibossDeaded();
        events.onEnemyDeaded += go => dead = go;
        events.onMiniBossDeaded += () => minibosses++;
        var mob = Make("Mob");
        SceneEvents.PublisOnEnemyDeaded(mob);
        SceneEvents.PublishOnMinibossDeaded();
        Assert.Same(mob, dead);
        Assert.Equal(1, minibosses);
    }

    [Fact]
    public void DebugInfoFormatsOnlyItsShownLines()
    {
        var hud = new GameObject("HUD");
        // The HUD is inactive so Awake does not run. Its debugTexts are set through reflection.
        hud.SetActive(false);
        var line = Make<Text>("Line0");
        Set(hud.AddComponent<HUD>(), "debugTexts", new[] { line });
        Manager(m => m.hud = hud.GetComponent<HUD>());
        var info = ScriptableObject.CreateInstance<DebugInfo>();
        // An empty formatTxt falls back to the caller's format. HERO_LEVEL's own "Lv {0}" should
        // win over the caller's "level {0}". The hidden BANK line should give an empty string.
        info.debugLines.Add(new DebugInfo.DebugLine { infoType = DebugInfo.DebugInfoType.FPS, color = Color.red, formatTxt = "" });
        info.debugLines.Add(new DebugInfo.DebugLine { infoType = DebugInfo.DebugInfoType.HERO_LEVEL, formatTxt = "Lv {0}" });
        info.debugLines.Add(new DebugInfo.DebugLine { infoType = DebugInfo.DebugInfoType.BANK, show = false });
        info.DebugInfoInit();
        Assert.Equal("FPS 60", info.GetStr(DebugInfo.DebugInfoType.FPS, "FPS {0}", 60));
        Assert.Equal(string.Empty, info.GetStr(DebugInfo.DebugInfoType.BANK, "bank"));
        var sb = new System.Text.StringBuilder();
        info.AppendStr(sb, DebugInfo.DebugInfoType.HERO_LEVEL, "level {0}", 3);
        Assert.Equal("Lv 3\n", sb.ToString());
        // The line's text and its red colour are expected on the HUD's first debug Text.
        info.ShowDebugLine(DebugInfo.DebugInfoType.FPS, "fps 60");
        Assert.Equal(("fps 60", Color.red), (line.text, line.color));
    }

    static ScenePreloader PreloaderPrefab()
    {
        var root = EngineLoop.NewPrefab("Preloader");
        var cam = Child(root, "PreloadCamera", typeof(Camera));
        var canvas = Child(root, "Canvas", typeof(RectTransform), typeof(Canvas));
        var hint = Child(canvas, "Hint", typeof(RectTransform), typeof(Text), typeof(Outline));
        var p = root.AddComponent<ScenePreloader>();
        p.camera = cam.GetComponent<Camera>();
        p.canvas = canvas.GetComponent<Canvas>();
        p.image = Child(canvas, "Image", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        p.hintText = hint.GetComponent<Text>();
        // The canvas and camera start inactive, so the test can check that the loader turns them
        // on.
        canvas.SetActive(false);
        cam.SetActive(false);
        return p;
    }

    [Fact]
    public void SceneLoaderShowsTheLoadingScreenThenLoadsTheScene()
    {
        var image = NewSprite();
        var gs = Settings(g =>
        {
            g.scenePreloaderPrefab = PreloaderPrefab();
            g.preloadHintOptions = new GlobalParams.PreloadHint { fonsize = 30, outlineColor = Color.blue };
            g.hideAfterLoadDelay = 0.5f;
            // Both the scene and the stage have a hint id. The scene's "bankHint" ("Rob it") is
            // the one expected on screen, with font size 30 and a blue outline.
            g.scenesData.scenes = new[] { new ScenesData.SceneData { s_name = "Bank", preloadImage = image, preloadHintId = "bankHint" } };
            g.stagesDataV2.stages[0].preloadHintId = "loadHint1";
        });
        gs.local = Asset<Localization>("{\"loadhints\":{\"hints\":[{\"id_txt\":\"bankHint\",\"value_txt\":\"Rob it\"}]}}");
        Texts();
        Build<GameManager>("GameManager", m => { m.skipAllReferences = true; m.musicsHolders = new GameObject[0]; });
        Build<SceneLoader>("Loader", l => l.sceneName = "Bank").LoadScene();
        Frames(3);
        Assert.Equal(("Bank", "Bank"), (SceneManager.GetActiveScene().name, gs.firstLoadedScene));
        var pre = gs.GetComponentInChildren<ScenePreloader>();
        Assert.True(pre.canvas.gameObject.activeSelf && pre.camera.gameObject.activeSelf);
        Assert.Equal(("Rob it", 30, Color.blue), (pre.hintText.text, pre.hintText.fontSize, pre.hintText.GetComponent<Outline>().effectColor));
        Assert.Same(image, pre.image.sprite);
        // With hideAfterLoadDelay at 0.5 s, the preloader canvas should be hidden after 0.6 s.
        gs.StartCoroutine(gs.HidePreloader2());
        Seconds(0.6f);
        Assert.False(pre.canvas.gameObject.activeSelf);
    }

    // ---- gamepad ----

    [Fact]
    public void GamepadTakesOverSelectsTheWindowButtonAndGivesBackToTheMouse()
    {
        Settings();
        var es = Make<EventSystem>("EventSystem");
        var jm = JoystickManager.Instance;
        jm.Load();
        int joy = 0, mouse = 0, back = 0;
        jm.OnJoystickActivate = () => joy++;
        jm.OnMouseActivate = () => mouse++;
        var ok = UI("Ok", Make("Window"), typeof(Image), typeof(Button)).GetComponent<Button>();
        Build<UIRegistratorForJoystick>("Registrator", r => { r.selectedButton = ok; r.pressBackEvent = new UnityEvent(); r.pressBackEvent.AddListener(() => back++); });
        // Reporting a pad name connects it. After 1.1 s the pad should be active, the cursor
        // hidden and the window's button selected.
        Input.SetJoystickNames("Gamepad F310");
        Seconds(1.1f);
        Assert.True(JoystickManager.Actived && JoystickManager.Connected);
        Assert.False(Cursor.visible);
        Assert.Same(ok.gameObject, es.currentSelectedGameObject);
        // The back button is pressed for one frame and released for one frame, and the back event
        // should fire exactly once.
        Input.SetButton(JoystickManager.backButtonName, true);
        Frames(1);
        Input.SetButton(JoystickManager.backButtonName, false);
        Frames(1);
        Assert.Equal(1, back);
        // Moving the mouse should hand control back to the mouse within 1.1 s.
        Input.SetAxis("Mouse X", 0.5f);
        Seconds(1.1f);
        Assert.False(JoystickManager.Actived);
        Assert.True(Cursor.visible);
        // Removing the pad name should disconnect it. By then the pad activation has been counted
        // once and the mouse activation twice, and the button names match the default layout.
        Input.SetJoystickNames();
        Seconds(1.1f);
        Assert.Equal((false, 1, 2), (JoystickManager.Connected, joy, mouse));
        Assert.Equal(("Fire5_A3", "Cancel7"), (JoystickManager.fireButtonName, JoystickManager.pauseButtonName));

        // A V1 pad after a console one keeps nothing of the console layout.
        gp.joystickDriver = GlobalParams.JButtonsDriver.V2_F310_WIN_CONSOLE;
        // Loading the V1 driver after the console driver should give V1's trigger flag and
        // throttle axis, with none of the console values left over.
        jm.Load();
        gp.joystickDriver = GlobalParams.JButtonsDriver.V1_F310_WIN;
        jm.Load();
        Assert.Equal((false, "R Axes 3"), (JoystickManager.fireIsTrigger, JoystickManager.carTrottleButtonName));
    }
}
