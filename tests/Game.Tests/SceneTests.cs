// Tests of the "scene" area: GameManager's jobs on the playing scene (GameScene), the HUD, messages,
// rage, bonuses, banks and currency, cameras and cursors.
using System.Collections.Generic;
using System.Linq;
using FenvoLio;
using RenleTra;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SceneTests : EngineTest
{
    /// <summary>
    /// Scene manager of the current test; set by Play, or by GameScene.Build/Start in tests that
    /// need to change the scene before it starts.
    /// </summary>
    GameManager gm;
    GameObject Hero => gm.hero;
    HUD Hud => gm.hud;
    static GameSettings GS => GameSettings.Instance;

    /// <summary>
    /// Runs the playing scene, letting the caller tune GlobalParams first, and checks that the
    /// manager finished its init before any test step relies on it.
    /// </summary>
    GameManager Play(System.Action<GlobalParams> tune = null)
    {
        gm = GameScene.Run(tune);
        Assert.True(gm.Inited);
        return gm;
    }

    /// <summary>
    /// The object is switched off while the component is added, so Unity defers Awake and OnEnable
    /// until it is switched back on. That way the setup values are already in place when the
    /// component first runs.
    /// </summary>
    static T With<T>(GameObject go, System.Action<T> setup = null) where T : Component
    {
        go.SetActive(false);
        var c = go.AddComponent<T>();
        setup?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    /// <summary>
    /// Gives the object a trigger box, so the hero overlapping it raises 2D trigger callbacks
    /// instead of a physical collision.
    /// </summary>
    static BoxCollider2D Trigger(GameObject go)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        return box;
    }

    // Texts of the live popup panels (HUDMessager's pooled "MsgPanel" clones) under the HUD.
    IEnumerable<Transform> PopupPanels() => Hud.transform.Cast<Transform>().Where(t => t.name.StartsWith("MsgPanel") && t != Hud.transform.Find("MsgPanel") && t.gameObject.activeSelf);
    /// <summary>
    /// Reads the text of every live popup clone. The template panel is excluded by comparing with
    /// the first child named "MsgPanel", and inactive clones are dropped because pooled panels are
    /// hidden rather than destroyed.
    /// </summary>
    List<string> Popups() => PopupPanels().Select(t => t.Find("Text").GetComponent<Text>().text).ToList();

    /// <summary>
    /// Builds a bank with the child layout the tests look up by path: horiz_body holding
    /// enter1/exit1, enter2/exit2, close and open. It is parented with worldPositionStays false and
    /// then placed at the given world position.
    /// </summary>
    static GlobalMapBank Bank(Transform parent, Vector3 pos, string scene = null)
    {
        var go = new GameObject("Bank");
        go.transform.SetParent(parent, false);
        go.transform.position = pos;
        var body = Child(go, "horiz_body");
        // exit1 sits 3 units above its enter point and exit2 3 units below, so with a bank at
        // (6,0) exit1 ends up at world (6,3).
        foreach (var n in new[] { "1", "2" }) Child(Child(body, "enter" + n), "exit" + n).transform.localPosition = new Vector3(0, n == "1" ? 3 : -3, 0);
        Child(body, "close"); Child(body, "open");
        // SceneName is set through With, so it is in place before the bank's Awake and OnEnable
        // run.
        return With<GlobalMapBank>(go, b => b.SceneName = scene);
    }

    /// <summary>
    /// Name of the most recently loaded scene, or null until WatchLoads sees a load.
    /// </summary>
    string loaded;
    /// <summary>
    /// Each call adds a handler that overwrites loaded on every scene load, so asserts see only the
    /// last scene that loaded.
    /// </summary>
    void WatchLoads() => SceneManager.sceneLoaded += (s, m) => loaded = s.name;

    // ---- scene bootstrap and stage init ----

    [Fact]
    public void GameManager_boots_the_scene_HUD_levels_managers_and_hero_parts()
    {
        AudioSource music = null;
        // Build's setup adds a music holder whose AudioSource child should pick up musicVolume
        // when the scene starts; the 0.3 volume assert checks that.
        gm = GameScene.Start(GameScene.Build(null, g =>
        {
            music = Child(Make("Music"), "Theme", typeof(AudioSource)).GetComponent<AudioSource>();
            music.clip = AudioClip.Create("m", 10, 1, 44100, false);
            g.musicVolume = 0.3f;
            g.musicsHolders = new[] { music.transform.parent.gameObject };
        }));
        Assert.True(gm.Inited);
        Assert.Equal(0.3f, music.volume);
        Assert.Equal("NewHUD", Hud.name);
        Assert.True(Hud.gameObject.activeSelf);
        Assert.NotNull(gm.transform.Find("SceneEvents").GetComponent<SceneEvents>());
        // The base LifeLevels must be the same component that sits under the manager, not a
        // separate copy.
        Assert.Same(gm.BaseLifeLevels, gm.GetComponentInChildren<LifeLevels>());
        Assert.Same(gm.transform, gm.heroWeaponUpgradeManager.transform.parent);
        Assert.NotNull(Hero.GetComponent<KarateController>());
        Assert.NotNull(gm.GetComponent<HeroWeaponSelector>());
        Assert.NotNull(GameObject.Find("HeroData"));
        Assert.Same(Hud.transform.Find("DieHeroImage").GetComponent<Image>(), gm.dieHeroImage);
        Assert.True(GamerController.Session.IsSessionStarted);
        Assert.NotNull(gm.enemyGenerator);
        NoErrors();
    }

    [Fact]
    public void New_session_takes_the_scene_stage_and_applies_its_rage_level_and_reset_options()
    {
        // Stage 1 is the only stage whose location is the map scene, so the session should take
        // index 1, with its anarchy level 1 and rage turned off.
        gm = GameScene.Build(g =>
        {
            g.stagesDataV2.stages = new[] { new StagesDataV2.StageData { stageName = "Intro", location = "Comics" },
                new StagesDataV2.StageData { stageName = "Map", location = GameScene.Map, anarchyLevel = 1, enableRage = false } };
            g.normalDifficultyOptions.ResetRPGDataOnStart = true;
        });
        // Level 3 is set before Start, so the expected level 0 afterwards shows that
        // ResetRPGDataOnStart cleared the RPG data.
        GamerController.Session.SetLevelAndExp(3);
        GameScene.Start(gm);
        Assert.Equal(1, StageManager.CurrentStageId);
        Assert.False(RageManager.Instance.RageEnabled);
        Assert.Equal(1, gm.BaseLifeLevels.GetCurrentLevelData().level);
        Assert.Equal(0, GamerController.Session.Level);
        NoErrors();
    }

    [Fact]
    public void Scene_without_a_stage_warns_and_runs_on_the_current_stage()
    {
        // No stage names the map scene any more. The start should log the warning and keep stage
        // id 0 instead of failing.
        gm = GameScene.Build(g => g.stagesDataV2.stages[0].location = "Elsewhere");
        GameScene.Start(gm);
        Assert.True(gm.Inited);
        Assert.Contains("not define stage in scene " + GameScene.Map + "!", Logs);
        Assert.Equal(0, StageManager.CurrentStageId);
    }

    // ---- HUD every frame, pause, debug panel ----

    [Fact]
    public void HUD_shows_level_HP_and_timers_every_frame_with_short_names_on_narrow_screens()
    {
        Play();
        Seconds(1f);
        // The game timer and stage timer are checked in ranges because frame steps do not land
        // exactly on 1 s, and the stage timer may start a little after the game timer.
        Assert.InRange(GS.gameTime, 1f, 1.5f);
        Assert.InRange(GS.stageTime, 0.5f, 1.5f);
        Assert.Equal("Level  1  HP 100/100", Hud.hudPanel.leftText.text);
        Assert.Equal(GamerController.Session.GetTotalExpForLevelUp(), (int)Hud.hudPanel.leftSlider.maxValue);
        var bar = Hud.transform.Find("HealthBar");
        Assert.True(bar.gameObject.activeSelf);
        // The health bar follows the hero: its screen position is the hero's world position lifted
        // by heroHpBar_y and mapped through the main camera.
        Assert.Equal(Camera.main.WorldToScreenPoint(Hero.transform.position + Vector3.up * GS.GlobalParams.heroHpBar_y), bar.position);
        // At 640x480 the HUD should switch to its short "Lv " label after one frame.
        Screen.SetResolution(640, 480, false);
        Frames(1);
        Assert.StartsWith("Lv ", Hud.hudPanel.leftText.text);
        NoErrors();
    }

    [Fact]
    public void Pause_button_toggles_pause_panel_time_and_hero_control()
    {
        Play();
        // Holds the button down for one frame and releases it on the next, so the manager sees a
        // single press rather than a held button.
        void Press() { Input.SetButton(JoystickManager.pauseButtonName, true); Frames(1); Input.SetButton(JoystickManager.pauseButtonName, false); Frames(1); }
        Press();
        Assert.True(gm.Paused);
        // While paused, time is fully stopped and hero input is off. The second press must undo
        // all three effects and hide the panel again.
        Assert.Equal(0f, Time.timeScale);
        Assert.False(gm.GetHeroController().enabled);
        Assert.True(Hud.transform.Find("PausePanel").gameObject.activeSelf);
        Press();
        Assert.False(gm.Paused);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(gm.GetHeroController().enabled);
        Assert.False(Hud.transform.Find("PausePanel").gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void Debug_panel_shows_the_configured_lines()
    {
        Play(g =>
        {
            g.showDebugPanel = true;
            // Each debug type gets its line index from its position in the list and an empty
            // format text, so the panel text below lists the three entries in this order.
            g.gmDebugInfo.debugLines = new[] { DebugInfo.DebugInfoType.HERO_LEVEL, DebugInfo.DebugInfoType.FIRE_RATE, DebugInfo.DebugInfoType.STAGE_NAME }
                .Select((t, i) => new DebugInfo.DebugLine { infoType = t, line = i, formatTxt = string.Empty }).ToList();
        });
        Seconds(0.3f);
        Assert.Equal("Hero level:\t0\nFirePerSec:\t4.004.00\nStage:\tFirst (1)\n", Hud.transform.Find("DebugPanel/Text").GetComponent<Text>().text);
        NoErrors();
    }

    // ---- death, revive, restart, exit ----

    void Kill()
    {
        // 1000 damage is far more than the 100 HP the hero has at start. The half second lets the
        // death handling and the die-image fade run.
        gm.GetHeroHealth().MakeHeroDmg(1000);
        Seconds(0.5f);
    }

    [Fact]
    public void Hero_death_fades_in_the_die_screen_and_revive_restores_the_hero()
    {
        // With a 0.2 s fade, the die image is fully opaque well within the 0.5 s that Kill waits.
        Play(g => g.heroDieImagefadeInTime = 0.2f);
        GS.heroDollars = 500;
        // With the ERASE_MONEY resurrection type, a revive should cost all 500 dollars, as the 0
        // checked below shows.
        GS.heroResurrectionType = GameSettings.HeroResurrectionType.ERASE_MONEY;
        Kill();
        Assert.True(gm.GetHeroHealth().IsDead);
        Assert.True(gm.Paused);
        Assert.Equal(1f, gm.dieHeroImage.color.a);
        Assert.True(Hud.transform.Find("DiePanel").gameObject.activeSelf);
        // Pause does not unlock the game behind the die panel.
        Input.SetButton(JoystickManager.pauseButtonName, true); Frames(1); Input.SetButton(JoystickManager.pauseButtonName, false); Frames(1);
        // All three values are compared as one tuple: after death the pause button must leave the
        // game paused, time stopped and the controller off.
        Assert.Equal((true, 0f, false), (gm.Paused, Time.timeScale, gm.GetHeroController().enabled));

        Hud.ReviveButton();
        // 1.2 s covers the revive sequence, after which HP is back to 100 and the die image alpha
        // to 0.
        Seconds(1.2f);
        Assert.False(gm.GetHeroHealth().IsDead);
        Assert.Equal(100f, gm.GetHeroAttribute(ERPGAttributeType.HP).CurValue);
        Assert.Equal(0f, GS.heroDollars);
        Assert.False(gm.Paused);
        Assert.False(Hud.transform.Find("DiePanel").gameObject.activeSelf);
        Assert.Equal(0f, gm.dieHeroImage.color.a);
        NoErrors();
    }

    [Fact]
    public void Restart_after_death_resets_the_run_and_reloads_the_stage()
    {
        Play(g => g.heroDieImagefadeInTime = 0.1f);
        WatchLoads();
        GS.heroDollars = 500;
        Kill();
        // The restart should set the restart status, mark the tutorial as aborted, reset dollars
        // to initDollarCount, end the session and reload the map scene.
        Hud.RestartButton();
        Seconds(1.5f);
        Assert.Equal(GameStatus.RESTART_AFTER_DEAD, GameSettings.gameStatus);
        Assert.True(GS.tutorialAbort);
        Assert.Equal(GS.GlobalParams.initDollarCount, GS.heroDollars);
        Assert.False(GamerController.Session.IsSessionStarted);
        Assert.Equal(GameScene.Map, loaded);
        // Uses Unity's overloaded ==, so a destroyed manager compares equal to null; a plain
        // reference check would not see that.
        Assert.True(gm == null);
        NoErrors();
    }

    [Fact]
    public void Exit_saves_resets_and_loads_the_start_scene()
    {
        Play(g => g.autoSaveOnMainMenu = true);
        // Level 2 is set just before exit, so the saved level of 2 shows the save happened as part
        // of the exit.
        GamerController.Session.SetLevelAndExp(2);
        Hud.ExitButton();
        Frames(1);
        Assert.Contains("OnExitGame", Logs);
        Assert.Equal(GameStatus.EXIT_GAME, GameSettings.gameStatus);
        Assert.Equal(2, SavesManager.GetHeroLevel());
        Assert.Equal("StartScene", SceneManager.GetActiveScene().name);
        NoErrors();
    }

    // ---- talents and mods screens, stage teleport ----

    [Fact]
    public void Talents_screen_opens_from_pause_and_its_confirm_unpauses()
    {
        Play(g => g.heroDieImagefadeInTime = 0.1f);
        // The die-panel path runs first: after death, talents are opened and confirmed, and the
        // die panel must still be showing. After the revive it must stay hidden.
        var panel = BonusCanvasManager.instance.TalenstPanel;
        var diePanel = Hud.transform.Find("DiePanel").gameObject;
        // Opened from the die panel, closing returns to it; after a revive it stays hidden.
        Kill();
        Hud.TalentsButton();
        Seconds(0.3f);
        panel.GetComponent<TalentsPanelUI2>().confirmButton.onClick.Invoke();
        Seconds(1f);
        Assert.True(diePanel.activeSelf);
        Hud.ReviveButton();
        Seconds(1.2f);

        gm.PauseGame(true);
        Hud.TalentsButton();
        Seconds(0.3f);
        // The talents screen runs through a state machine found by its object name; this one is
        // expected to hold exactly the tutor step and an unpause step.
        var fsm = GameObject.Find("xxxShowTalents").GetComponent<BaseFSM>();
        Assert.Equal(new[] { "TutorTalents", "unpause" }, fsm.states.Select(s => s.name));
        Assert.True(panel.gameObject.activeInHierarchy);
        // While the talents screen is open from pause, time runs at 0.0001 rather than 0.
        // Confirming should return it to 1 and clear the pause.
        Assert.Equal(0.0001f, Time.timeScale);
        panel.GetComponent<TalentsPanelUI2>().confirmButton.onClick.Invoke();
        Seconds(1f);
        Assert.False(panel.gameObject.activeInHierarchy);
        Assert.False(gm.Paused);
        Assert.False(diePanel.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        NoErrors();
    }

    [Fact]
    public void Stage_teleport_saves_and_loads_the_next_stage_scene()
    {
        Play();
        WatchLoads();
        // Level 1 is set first, so the saved level checked after CheckEndGame shows that the stage
        // end saved the hero.
        GamerController.Session.SetLevelAndExp(1);
        GS.levelEndPressContinue = true;
        // With levelEndPressContinue set, ending the stage should advance to stage 1 and record a
        // win in the stats at once. The load of the "Bank" scene follows within a second.
        gm.CheckEndGame();
        Assert.Equal(1, StageManager.CurrentStageId);
        Assert.Equal(1, SavesManager.GetHeroLevel());
        Assert.Contains("Winner: 1\n", SOAStatsAchivesManager.Instance.GetStatsInfo());
        Seconds(1f);
        Assert.Equal("Bank", loaded);
        NoErrors();
    }

    // ---- popups and events ----

    [Fact]
    public void Damage_and_heal_show_floating_numbers_and_enemies_are_tinted()
    {
        Play(g => g.showMakeDamage = true);
        gm.GetHeroHealth().MakeHeroDmg(7);
        Frames(1);
        // A 7-point hit on the hero makes one red rich-text popup. Healing 7 points back to full
        // should add a "MAX HP" popup.
        Assert.Equal("<size=12><color=#FF0000FF><b>-</b>7</color></size>", Popups().Single());
        gm.GetHeroHealth().Heal(7);
        Seconds(0.4f);
        Assert.Contains("<size=12><color=#FF0000FF><b>MAX HP</b></color></size>", Popups());

        var box = new GameObject("Box");
        // The box is built while inactive, so its sprite child and the 50 health are set before
        // ObjectWithHP wakes up.
        box.SetActive(false);
        var sprite = Child(box, "Sprite", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        sprite.sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        box.AddComponent<ObjectWithHP>().health = 50;
        box.SetActive(true);
        box.GetComponent<ObjectWithHP>().makeDamage(5, Hero, Vector3.zero);
        // Right after the hit, at 0.21 s, the enemy sprite is expected to be tinted blue. By 0.51
        // s it is back to white.
        Seconds(0.21f);
        Assert.Equal(Color.blue, sprite.color);
        Seconds(0.3f);
        Assert.Equal(Color.white, sprite.color);
        NoErrors();
    }

    [Fact]
    public void Level_up_saves_and_pops_up()
    {
        Play();
        // 150 experience should be enough for one level-up. Two frames let both the save and the
        // popup happen.
        GamerController.Session.RewardExp(150);
        Frames(2);
        Assert.Equal(1, SavesManager.GetHeroLevel());
        Assert.Contains("Level 2!", Popups());
        NoErrors();
    }

    [Fact]
    public void New_weapon_popup_shows_the_weapon_line()
    {
        Play();
        // The first entry of the upgrade sequence is passed as the new weapon, which should give
        // exactly one popup.
        gm.RunNewWeaponPopup(gm.heroWeaponUpgradeManager.upgradeSequence[0]);
        Frames(1);
        Assert.Equal("A new weapon!", Popups().Single());
        NoErrors();
    }

    [Fact]
    public void Hero_services_tint_the_hero_play_clips_and_find_car_profiles()
    {
        Play();
        // The tint is checked on the Hero/Legs renderer, and RestoreHeroColor should bring the
        // reported colour back to white.
        gm.SetHeroSpriteColor(Color.red);
        Assert.Equal(Color.red, Hero.transform.Find("Hero/Legs").GetComponent<SpriteRenderer>().color);
        Assert.Equal(Color.red, gm.GetHeroSpriteColor());
        gm.RestoreHeroColor();
        Assert.Equal(Color.white, gm.GetHeroSpriteColor());

        // The clip is 4410 samples at 44100 Hz, so it lasts 0.1 s. The "sound" child made for it
        // should be gone by the 0.2 s check.
        gm.CreateAndPlayClip(Hero.transform, Vector3.up, AudioClip.Create("c", 4410, 1, 44100, false), true);
        var sound = Hero.transform.Find("sound");
        Assert.True(sound.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(0, sound.GetComponent<AudioSource>().priority);
        Seconds(0.2f);
        Assert.Null(Hero.transform.Find("sound"));

        // Slot 2 is expected to hold an empty car profile with 40 HP; slot 3 has none.
        Assert.Equal(40f, gm.FindEmptyCarProfile(2).hp);
        Assert.Null(gm.FindEmptyCarProfile(3));
        // Without rage or bonuses, speed and fire spacing pass through unchanged: 2 stays 2 and
        // 0.5 stays 0.5.
        Assert.Equal((2f, 0.5f), (gm.GetHeroRealSpeed(2f), gm.GetHeroRealFireSpace(0.5f)));
        NoErrors();
    }

    [Fact]
    public void Cursor_hides_when_a_gamepad_takes_over_and_returns_with_the_mouse()
    {
        Play();
        Assert.Same(GS.GlobalParams.aimCursor, Cursor.CurrentTexture);
        // Naming a joystick makes a gamepad appear. After about a second the aim cursor should be
        // cleared, and it should come back once the joystick list is empty again.
        Input.SetJoystickNames("Pad");
        Seconds(1.1f);
        Assert.Null(Cursor.CurrentTexture);
        Input.SetJoystickNames();
        Seconds(1.1f);
        Assert.Same(GS.GlobalParams.aimCursor, Cursor.CurrentTexture);
        NoErrors();
    }

    // ---- HUD, messages, tooltips ----

    [Fact]
    public void HUD_colours_its_bars_hides_unused_items_and_relays_buttons()
    {
        // Bar colours come from GlobalParams. The loop below then checks that HUD items not used
        // in this setup start hidden.
        Play(g => { g.barFrameColor = Color.blue; g.heroHPBarColor = Color.green; g.heroHPBarBackColor = Color.gray; });
        Image Img(string path) => Hud.transform.Find(path).GetComponent<Image>();
        Assert.Equal(Color.blue, Img("HealthBar/Frame").color);
        Assert.Equal(Color.green, Img("HealthBar/Background/Fill Area/Fill").color);
        Assert.Equal(Color.gray, Img("HealthBar/Background").color);
        foreach (var hidden in new[] { "HUDpanel/rublCountText", "HUDpanel/GunImage", "HUDpanel/AnarchyLevelBar", "DiePanel", "ExchangePanel" })
            Assert.False(Hud.transform.Find(hidden).gameObject.activeSelf, hidden);

        // With these flags the talents badge shows and the mods badge stays hidden.
        Hud.ShowDiePanel(true, true, false);
        Assert.True(Hud.transform.Find("DiePanel/TalentsButton/Badge").gameObject.activeSelf);
        Assert.False(Hud.transform.Find("DiePanel/ModsButton/Badge").gameObject.activeSelf);
        gm.PauseGame(true);
        // The Continue button should unpause a game paused through PauseGame.
        Hud.ContinueButton();
        Assert.False(gm.Paused);
        NoErrors();
    }

    [Fact]
    public void HUDMessager_popup_rises_over_its_point_then_despawns_and_colour_popup_restores_its_panel()
    {
        Play();
        // A world-point popup is started on the manager. One frame later exactly one pooled clone
        // should be live and showing the text.
        gm.StartCoroutine(Hud.Messanger.PopupMsg(new Vector3(2, 1, 0), "hit", 0.5f, 1f, 2f));
        Frames(1);
        var panel = PopupPanels().Single();
        Assert.Equal("hit", panel.Find("Text").GetComponent<Text>().text);
        Seconds(0.25f);
        // At 0.25 s the panel should be between 1.2 and 2.2 world units above its point (y 1),
        // mapped to screen space. This shows the panel rising.
        Assert.InRange(panel.position.y, Camera.main.WorldToScreenPoint(new Vector3(2, 2.2f, 0)).y, Camera.main.WorldToScreenPoint(new Vector3(2, 3.2f, 0)).y);
        Seconds(0.3f);
        // By 0.55 s the popup is over and its clone is deactivated, not destroyed.
        Assert.False(panel.gameObject.activeSelf);

        gm.StartCoroutine(Hud.Messanger.PopupColorMsg("alarm", 0.3f, Color.red));
        Frames(1);
        var color = PopupPanels().Single();
        // The colour popup widens its panel to 350 and tints it. When it ends, the panel is hidden
        // and its colour set back to white.
        Assert.Equal(350f, ((RectTransform)color).sizeDelta.x);
        Assert.Equal(Color.red, color.GetComponent<Image>().color);
        Seconds(0.4f);
        Assert.False(color.gameObject.activeSelf);
        Assert.Equal(Color.white, color.GetComponent<Image>().color);
        NoErrors();
    }

    [Fact]
    public void UI_Messanger_shows_texts_and_a_timed_colour_message()
    {
        Play();
        var m = gm.Messanger;
        // One frame lets the Messanger set up its MsgPanel before the test looks it up.
        Frames(1);
        var panel = m.transform.Find("MsgPanel");
        m.SetMsgText("hello");
        m.SetMsgPos(new Vector3(5, 6, 0));
        m.ShowMsg(true);
        Assert.Equal("hello", panel.Find("Text").GetComponent<Text>().text);
        Assert.Equal(new Vector3(5, 6, 0), panel.position);
        Assert.True(panel.gameObject.activeSelf);
        gm.HideTooltips();
        Assert.False(panel.gameObject.activeSelf);

        m.StartCoroutine(m.PopupColorMsg("bank!", 0.2f, Color.yellow));
        // The checks follow StartCoroutine with no frame in between, because Unity runs a
        // coroutine at once up to its first yield. The tint and 350 width are set by then.
        Assert.Equal(Color.yellow, panel.GetComponent<Image>().color);
        Assert.Equal(350f, ((RectTransform)panel).sizeDelta.x);
        Seconds(0.3f);
        Assert.False(panel.gameObject.activeSelf);
        Assert.Equal(Color.white, panel.GetComponent<Image>().color);
        NoErrors();
    }

    [Fact]
    public void Tooltip_element_shows_the_listener_text_at_its_offset_and_hides_on_exit()
    {
        Play();
        // The element id and offset are set before enable. The panel should open at the element
        // position (100,50) plus the offset (0,10), which is (100,60).
        var tip = With<TooltipElement>(new GameObject("Button"), t => { t.elementId = 3; t.msgOffset = new Vector3(0, 10, 0); });
        tip.transform.position = new Vector3(100, 50, 0);
        int entered = -1, left = -1;
        // The enter listener receives the element id and supplies the tooltip text, which the
        // panel should then show.
        tip.onPointerEnter = id => { entered = id; tip.SetTooltipText("Buy me"); };
        tip.onPointerExit = id => left = id;
        Frames(1);
        var panel = gm.Messanger.transform.Find("MsgPanel");
        tip.OnPointerEnter(new PointerEventData(null));
        Assert.Equal(3, entered);
        Assert.True(panel.gameObject.activeSelf);
        Assert.Equal("Buy me", panel.Find("Text").GetComponent<Text>().text);
        Assert.Equal(new Vector3(100, 60, 0), panel.position);
        tip.OnPointerExit(new PointerEventData(null));
        Assert.Equal(3, left);
        Assert.False(panel.gameObject.activeSelf);

        // With a listener that sets no text, selecting the element leaves the panel hidden.
        tip.onPointerEnter = id => { };
        tip.OnSelect(null);
        Assert.False(panel.gameObject.activeSelf);
        NoErrors();
    }

    // ---- rage and bonuses ----

    [Fact]
    public void Rage_fills_announces_activates_on_release_and_drains()
    {
        Play(g =>
        {
            // 300 points at a rise rate of 100 take 3 s to fill. Rage level 0 doubles hero speed
            // while rage is active, and the effect lasts 2 s.
            g.RageMaxPoints = 300; g.RageRiseRate = 100; g.RageFallRate = 50; g.RageEffectDuration = 2f; g.RageHeroColor = Color.red;
            g.rageLevels.levels = new[] { new RageLevels.RageLevel { modHeroSpeed = 2f } };
        });
        var rage = RageManager.Instance;
        rage.RageLevelIndex = 0;
        Seconds(1.05f);
        // Rage rises after the hit. At 2.1 s after it the bar is not full yet, and at 3.1 s it
        // should be ready with its popup and bar showing.
        gm.GetHeroHealth().MakeHeroDmg(1);
        Seconds(2.1f);
        Assert.False(rage.RageIsReady);
        Seconds(1f);
        Assert.True(rage.RageIsReady);
        Assert.Contains("Rage is ready!", Popups());
        Assert.True(Hud.transform.Find("RageBar").gameObject.activeSelf);

        // A single press and release of the rage button, one frame each, should activate rage.
        Input.SetButton(JoystickManager.rageButtonName, true); Frames(1);
        Input.SetButton(JoystickManager.rageButtonName, false); Frames(1);
        Assert.True(rage.RageIsActivated);
        Assert.Equal(Color.red, gm.GetHeroSpriteColor());
        Assert.Equal(8f, BonusManager.Instance().GetHeroRealSpeed(4f));
        // With the doubled speed level, 4 becomes 8 and 2 becomes 4, while fire spacing halves
        // from 0.5 to 0.25. The default fire spacing is expected to be 0.125.
        Assert.Equal((4f, 0.25f, 0.125f), (gm.GetHeroRealSpeed(2f), gm.GetHeroRealFireSpace(0.5f), gm.GetHeroRealFireSpace()));
        // Just past the 2 s effect, rage is off and the hero colour is white again.
        Seconds(2.1f);
        Assert.False(rage.RageIsActivated);
        Assert.Equal(Color.white, gm.GetHeroSpriteColor());
        NoErrors();
    }

    [Fact]
    public void Bonuses_change_the_hero_weapon_fire_rate_damage_and_speed()
    {
        Play();
        Seconds(0.3f);
        var weapon = gm.GetHeroWeapon();
        // Base fire rate is 4. A 25 bonus gives 4 / 1.25 = 3.2, so the bonus is read as a percent
        // increase of the rate value.
        Assert.Equal(4f, weapon.GetCurWeaponFireRate(), 3);
        GS.heroWeaponFireRateBonus = 25;
        Assert.Equal(3.2f, weapon.GetCurWeaponFireRate(), 3);
        bool crit = false;
        GS.cheat_codes.cheatDamage = true;
        // With cheatDamage on, the damage is a flat 1000. With cheatSpeed on, speed doubles from 4
        // to 8.
        Assert.Equal(1000f, weapon.GetCurDamage(ref crit, false));
        GS.cheat_codes.cheatSpeed = true;
        Assert.Equal(8f, BonusManager.Instance().GetHeroRealSpeed(4f));
        // Turns both cheat flags back off on the settings instance the test changed.
        GS.cheat_codes.cheatDamage = GS.cheat_codes.cheatSpeed = false;
        NoErrors();
    }

    // ---- banks and currency ----

    [Fact]
    public void Banks_pick_a_far_bank_and_point_the_arrow_and_label_at_it()
    {
        // All three banks are farther than minBankDistToSearch (50, 60 and 70 units), and 30 s
        // active times keep the chosen bank from changing during the test.
        Play(g => g.minBankDistToSearch = 10);
        var banks = With<Banks>(new GameObject("Banks"), b => { b.MinActiveTime = b.MaxActiveTime = 30; });
        var sites = new[] { new Vector3(50, 0), new Vector3(0, 60), new Vector3(-70, 0) }.Select(p => Bank(banks.transform, p)).ToArray();
        Seconds(2.1f);
        Banks.SetActiveArrow(true);
        Frames(3);
        int i = GS.LastGeneratedBankIndex;
        // Only the two farthest banks, at 60 and 70, are expected to be picked. Exactly one bank
        // is counted and active, with its open sign showing instead of the closed one.
        Assert.Contains(i, new[] { 1, 2 });
        Assert.Equal(1, GS.bankCount);
        Assert.Equal(new[] { i }, Enumerable.Range(0, 3).Where(k => sites[k].IsActive));
        Assert.True(sites[i].transform.Find("horiz_body/open").gameObject.activeSelf);
        Assert.False(sites[i].transform.Find("horiz_body/close").gameObject.activeSelf);
        // With the hero at the origin, as these values assume, the label shows the rounded
        // distance in metres and the arrow sits one unit along the direction to the bank.
        Assert.Equal(sites[i].transform.position.magnitude.ToString("F0") + " m", Hud.transform.Find("ToBankDistText").GetComponent<Text>().text);
        Assert.Equal(sites[i].transform.position.normalized, GameObject.Find("Bank Arrow").transform.position);
        NoErrors();
    }

    [Fact]
    public void Banks_pick_among_fewer_banks_than_the_far_and_near_choices_hold()
    {
        Play(g => g.minBankDistToSearch = 10);
        // Zero active times let the choice change often. Across 80 frames, with nearBank switched
        // on halfway, exactly one bank must be active at the end.
        var banks = With<Banks>(new GameObject("Banks"), b => { b.MinActiveTime = b.MaxActiveTime = 0; });
        var sites = new[] { new Vector3(50, 0), new Vector3(0, 60) }.Select(p => Bank(banks.transform, p)).ToArray();
        Seconds(2.1f);
        Banks.SetActiveArrow(true);
        Frames(40);
        StageManager.GetStageByIndex(StageManager.CurrentStageId).nearBank = true;
        Frames(40);
        Assert.Equal(1, sites.Count(b => b.IsActive));
        NoErrors();
    }

    [Fact]
    public void Active_bank_entered_by_the_hero_loads_its_room()
    {
        Play();
        WatchLoads();
        var bank = Bank(null, new Vector3(6, 0, 0), "Bank1");
        bank.dollarsCount = 450;
        var enter = bank.transform.Find("horiz_body/enter1");
        var exit = enter.Find("exit1");
        // The trigger collider is added before EnterRoomTrigger is enabled, so the component
        // starts on an object that already has its trigger.
        Trigger(enter.gameObject);
        With<EnterRoomTrigger>(enter.gameObject, t => { t.exitPoint = exit; t.bankEnter = BankEnterType.TOP_ENTER; });
        Hero.transform.position = enter.position;
        Frames(3);
        // An inactive bank ignores the hero, so nothing loads.
        Assert.Null(loaded);
        bank.IsActive = true;
        // The hero leaves and comes back, so a fresh trigger enter happens while the bank is
        // active.
        Hero.transform.position += Vector3.up * 5; Frames(2);
        Hero.transform.position = enter.position; Frames(2);
        Assert.Equal(GameStatus.ENTER_TO_BANK, GameSettings.gameStatus);
        // Entering a bank stores the map spawn at exit1, the bank's exit2 point, the entry side
        // and the bank's 450 dollars, then loads the bank's scene.
        Assert.Equal(exit.position, GS.GlobalMapSpawnPosition);
        Assert.Equal(bank.transform.Find("horiz_body/enter2/exit2").position, GS.curBankInfo.exit2);
        Assert.Equal(BankEnterType.TOP_ENTER, GS.bankEnter);
        Assert.Equal(450, GS.dollarsInBankomat);
        Assert.True(GS.useGlobalMapSpawnPos);
        Frames(2);
        Assert.Equal("Bank1", loaded);
        NoErrors();
    }

    [Fact]
    public void Leaving_the_bank_room_sets_the_map_exit_and_teleports_to_the_next_stage()
    {
        Play();
        WatchLoads();
        // exit2 is preset as if set by a bank entry. Leaving through the room exit should copy it
        // to the map spawn point and move to stage 1.
        GS.curBankInfo.exit2 = new Vector3(7, 8, 0);
        bool left = false;
        var exit = With<ExitRoomTrigger>(new GameObject("Exit"), e => { e.exitType = BankEnterType.BOTTOM_ENTER; e.OnExit = () => left = true; });
        exit.transform.position = new Vector3(4, 0, 0);
        Trigger(exit.gameObject);
        Hero.transform.position = exit.transform.position;
        Frames(2);
        Assert.True(left);
        Assert.Equal(new Vector3(7, 8, 0), GS.GlobalMapSpawnPosition);
        Assert.Equal(GameStatus.EXIT_FROM_BANK, GameSettings.gameStatus);
        Assert.Equal(1, StageManager.CurrentStageId);
        Seconds(1f);
        Assert.Equal("Bank", loaded);
        NoErrors();
    }

    exchangeCurrency Atm(int inBankomat)
    {
        // Starts every ATM test with 9000 rubles, no dollars and the given bank stock. The trigger
        // is added in setup, so the collider exists before the component enables, and two frames
        // let the hero's overlap register.
        GS.heroRubles = 9000; GS.heroDollars = 0; GS.dollarsInBankomat = inBankomat;
        var atm = With<exchangeCurrency>(new GameObject("ATM"), a => Trigger(a.gameObject));
        atm.transform.position = new Vector3(4, 0, 0);
        Hero.transform.position = atm.transform.position;
        Frames(2);
        return atm;
    }

    [Fact]
    public void ATM_exchanges_rubles_for_dollars_step_by_step()
    {
        Play();
        int changed = 0;
        Atm(150).OnChangeCurrency = () => changed++;
        Assert.True(Hud.exchangePanel.gameObject.activeSelf);
        Assert.Equal(Color.green, Hud.dollarCount.color);
        // The slider max of 3 for 150 dollars means steps of 50 dollars. Each step costs 750
        // rubles, so after a second 9000 - 3 × 750 = 6750 rubles remain.
        Assert.Equal(3f, Hud.exchangeSlider.maxValue);
        Seconds(1f);
        Assert.False(Hud.exchangePanel.gameObject.activeSelf);
        Assert.Equal(150f, GS.heroDollars);
        Assert.Equal(9000f - 3 * 750, GS.heroRubles);
        Assert.Equal(0, GS.dollarsInBankomat);
        Assert.Equal(Color.black, Hud.dollarCount.color);
        Assert.Equal(1, changed);
        NoErrors();
    }

    [Fact]
    public void ATM_sells_only_the_steps_the_rubles_pay_for()
    {
        Play();
        Atm(150);
        // Rubles are lowered after the ATM has opened. 1000 rubles pay for one 750-ruble step, so
        // the result is 50 dollars, 250 rubles left and 100 dollars still in the bank.
        GS.heroRubles = 1000;
        Seconds(1f);
        Assert.Equal((50f, 250f, 100), (GS.heroDollars, GS.heroRubles, GS.dollarsInBankomat));
        NoErrors();
    }

    [Fact]
    public void Leaving_the_ATM_early_restores_the_balances()
    {
        Play();
        Atm(500);
        Seconds(0.5f);
        // Moving the hero far away mid-exchange should close the panel and bring all three
        // balances back to their starting values.
        Hero.transform.position = new Vector3(-20, 0, 0);
        Seconds(0.7f);
        Assert.False(Hud.exchangePanel.gameObject.activeSelf);
        Assert.Equal((0f, 9000f, 500), (GS.heroDollars, GS.heroRubles, GS.dollarsInBankomat));
        NoErrors();
    }

    // ---- cameras and cursors ----

    [Fact]
    public void Zoom_scales_with_the_hero_car_speed()
    {
        Play();
        // The controller is turned off so the car drives itself at speed 3 out of 6. The speed
        // factor is checked in a range, not as an exact half.
        gm.GetHeroController().enabled = false;
        var car = Hero.GetComponent<CarVersion5>();
        car.selfRun = true;
        car.maxSpeed = 6;
        Hero.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 3);
        var zoom = With<Zoom>(new GameObject("Zoom"), z => { z.HeroObgj = Hero; z.Near = 2; z.Far = 1; });
        Frames(3);
        float f = car.GetSpeedFactor;
        Assert.InRange(f, 0.2f, 0.6f);
        // With Near 2 and Far 1, the expected scale 2 - f is a blend from Near toward Far by the
        // speed factor.
        Assert.Equal(2f - f, zoom.transform.localScale.x, 3);
        NoErrors();
    }

    [Fact]
    public void AimCamera_snaps_to_the_hero_at_start_then_drifts_toward_the_aim()
    {
        gm = GameScene.Build();
        // AimCamera is added before Start, with the mouse at screen centre, so at start the camera
        // should sit on the hero at (3,2) and keep its z of -10.
        var aim = Camera.main.gameObject.AddComponent<AimCamera>();
        aim.inRadius = 3; aim.outRadius = 10; aim.moveSpeed = 5;
        Hero.transform.position = new Vector3(3, 2, 0);
        Input.SetMousePosition(new Vector3(Screen.width / 2, Screen.height / 2, 0));
        GameScene.Start(gm);
        Seconds(0.2f);
        Assert.Equal(new Vector3(3, 2, -10), Camera.main.transform.position);
        // Aiming at world (9,2) should move the camera only part of the way in x, to between 3.3
        // and 4 after 0.2 s, while y and z stay put.
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(9, 2, 0)));
        Seconds(0.2f);
        Assert.InRange(Camera.main.transform.position.x, 3.3f, 4f);
        Assert.Equal(new Vector2(2, -10), new Vector2(Camera.main.transform.position.y, Camera.main.transform.position.z));
        NoErrors();
    }

    [Fact]
    public void AimCursor_sets_the_settings_texture_centred_and_hides()
    {
        Play(g => { g.aimCursor = new Texture2D(33, 33); g.cursorType = GlobalParams.CursorType.FORCE_SOFTWARE; });
        Assert.Same(GS.GlobalParams.aimCursor, Cursor.CurrentTexture);
        // The hotspot is half of the 33-pixel texture rounded down, (16,16). FORCE_SOFTWARE should
        // map to Unity's ForceSoftware cursor mode.
        Assert.Equal(new Vector2(16, 16), Cursor.CurrentHotspot);
        Assert.Equal(CursorMode.ForceSoftware, Cursor.CurrentMode);
        Camera.main.GetComponent<AimCursor>().HideCursor();
        Assert.Null(Cursor.CurrentTexture);
    }

    [Fact]
    public void FollowCamera_follows_its_target_keeping_its_depth()
    {
        var target = Make("Target");
        // The camera starts at z = -10. After following the target at (4,-2,3) it takes the
        // target's x and y but keeps its own z.
        var cam = Build<FollowCamera>("Cam", c => c.target = target.transform, new Vector3(0, 0, -10));
        target.transform.position = new Vector3(4, -2, 3);
        Frames(1);
        Assert.Equal(new Vector3(4, -2, -10), cam.transform.position);
    }

    [Fact]
    public void EndComics_fades_its_panels_then_returns_to_the_start_scene()
    {
        Play();
        WatchLoads();
        var sound = Make("Driving", default, typeof(AudioSource));
        // The engine clip is 441000 samples at 44100 Hz, which is 10 s, long enough to still be
        // playing when checked.
        sound.GetComponent<AudioSource>().clip = AudioClip.Create("engine", 441000, 1, 44100, false);
        var comics = new GameObject("Comics");
        var panels = new[] { "P1", "P2" }.Select(n => Child(comics, n, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>()).ToArray();
        With<EndComics>(comics, c => { c.drivingSound = sound; c.ShowTime = 0.2f; c.SlideTime = 0.2f; });
        Frames(1);
        Assert.True(sound.GetComponent<AudioSource>().isPlaying);
        Seconds(0.5f);
        // With 0.2 s show and slide times, by 0.5 s the first panel should have faded out while
        // the second is still fully visible. The start scene should load a few seconds later.
        Assert.Equal(0f, panels[0].color.a);
        Assert.Equal(1f, panels[1].color.a);
        Seconds(3.5f);
        Assert.Equal("StartScene", loaded);
        NoErrors();
    }

    [Fact]
    public void EndComics_escape_skips_to_the_start_scene()
    {
        Play();
        WatchLoads();
        With<EndComics>(new GameObject("Comics"), c => c.drivingSound = Make("Driving", default, typeof(AudioSource)));
        Frames(1);
        // Holding Escape for one frame should skip straight to the start scene.
        Input.SetKey(KeyCode.Escape, true);
        Frames(1);
        Assert.Equal("StartScene", loaded);
        NoErrors();
    }

    [Fact]
    public void DamagedImage_picks_the_sprite_of_the_hp_range()
    {
        Sprite S(string n) { var s = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero); s.name = n; return s; }
        var full = S("full");
        var img = new GameObject("Car");
        img.AddComponent<SpriteRenderer>().sprite = full;
        // The states give thresholds of 30 and 60 percent. The third is a default state whose
        // sprite is left unset.
        var d = With<DamagedImage>(img, x => x.states = new[] {
            new DamagedImage.DamageState { hpPercent = 30, sprite = S("wreck") }, new DamagedImage.DamageState { hpPercent = 60, sprite = S("dented") }, new DamagedImage.DamageState() });
        // 20 of 100 HP falls in the 30 range (wreck), 50 in the 60 range (dented), and 90 brings
        // back the original sprite.
        d.ChangeHP(20, 100);
        Assert.Equal("wreck", d.spriteRenderer.sprite.name);
        d.ChangeHP(50, 100);
        Assert.Equal("dented", d.spriteRenderer.sprite.name);
        d.ChangeHP(90, 100);
        Assert.Same(full, d.spriteRenderer.sprite);
        d.ChangeHP(50, 100);
        // After a dent, turning the object off and on should restore the full sprite.
        img.SetActive(false); img.SetActive(true);
        Assert.Same(full, d.spriteRenderer.sprite);
    }

    // ---- small components (built before the scene work) ----

    [Fact]
    public void BlinkText_fades_text_down_and_back_up()
    {
        var text = Make<Text>("Label");
        // The label is switched off while BlinkText is added, so the fade settings are set before
        // the component enables.
        text.gameObject.SetActive(false);
        var blink = text.gameObject.AddComponent<BlinkText>();
        blink.fadeDuration = 0.5f;
        blink.minAlpha = 0.2f;
        text.gameObject.SetActive(true);
        // With a 0.5 s fade down to 0.2, alpha should be near its minimum at 0.45 s and back above
        // 0.85 at 0.95 s.
        Seconds(0.45f);
        Assert.InRange(text.canvasRenderer.GetAlpha(), 0.2f, 0.35f);
        Seconds(0.5f);
        Assert.True(text.canvasRenderer.GetAlpha() > 0.85f);
        NoErrors();
    }

    [Fact]
    public void DelayedActions_run_after_the_delay_and_not_when_disabled_before()
    {
        int calls = 0;
        var delayed = Build<DelayedActions>("Delayed", d => { d.startDelay = 1f; d.actions = new UnityEvent(); d.actions.AddListener(() => calls++); });
        Seconds(0.5f);
        Assert.Equal(0, calls);
        // 1.1 s in total passes the 1 s startDelay, so the listener has run once.
        Seconds(0.6f);
        Assert.Equal(1, calls);

        // Re-enabling starts the delay again. Disabling after 0.5 s should cancel it, so the count
        // stays at 1.
        delayed.enabled = false;
        delayed.enabled = true;
        Seconds(0.5f);
        delayed.enabled = false;
        Seconds(1f);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void TestCursor_sets_the_chosen_texture_with_a_centred_hotspot()
    {
        var second = new Texture2D(33, 33);
        // TEXTURE_2 picks the second, 33-pixel texture, which gives a centred hotspot of (16,16)
        // in software mode.
        Build<TestCursor>("Cursor", c => { c.cursorTexture = new Texture2D(8, 8); c.cursorTexture2 = second; c.cursor = TestCursor.CursorTexture.TEXTURE_2; c.testType = TestCursor.TestType.FORCE_SOFTWARE; });
        Assert.Same(second, Cursor.CurrentTexture);
        Assert.Equal(new Vector2(16, 16), Cursor.CurrentHotspot);
        Assert.Equal(CursorMode.ForceSoftware, Cursor.CurrentMode);
    }
}
