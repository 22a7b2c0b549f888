/*
 * Drives the game's state machines and scene scripts frame by frame and checks what each one
 * shows, sets and loads. Each test builds its objects as a loaded scene would, with Build filling
 * fields before the component wakes, then advances time with Frames or Seconds and asserts on
 * which objects are active, on the shared GameSettings singleton and on the active scene. A
 * machine's progress is read from which of its child states is active, in the order the types were
 * passed to Machine. Settings or Playing prepares the shared settings and session first, and most
 * tests end with NoErrors, which fails on any exception the loop logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RenleTra;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Inherits a reset engine loop, a fixed random seed and a private PlayerPrefs file per test; Logs
/// and Errors are filled from Application.logMessageReceived, so asserts on log text see only this
/// test's output.
/// </summary>
public class FlowTests : EngineTest
{
    // A machine as a scene holds it: the states on inactive children, listed in order.
    static T Machine<T>(params Type[] states) where T : BaseFSM
    {
        // Build keeps the machine's object inactive while the setup runs, so the states are listed
        // in fsm.states before the machine's own Awake and OnEnable run. The list order follows
        // the type arguments, so fsm.states[1] is the second type given.
        return Build<T>(typeof(T).Name, fsm =>
        {
            foreach (var t in states)
            {
                // Each state is switched off right after it is made; without this every state
                // would become active together with the machine when Build reactivates it.
                var go = Child(fsm.gameObject, t.Name, t);
                go.SetActive(false);
                // The cast throws InvalidCastException if a type passed in is not a GameState.
                fsm.states.Add((GameState)go.GetComponent(t));
            }
        });
    }

    /// <summary>
    /// Returns the first state of type S; List.Find gives null when none matches, so asking for a
    /// type the machine lacks returns null and the caller's next field access throws.
    /// </summary>
    static S State<S>(BaseFSM fsm) where S : GameState => (S)fsm.states.Find(s => s is S);

    // The run's settings with the playing scene's settings asset (stage 0 lies on GameScene.Map).
    static GameSettings Settings()
    {
        // Fills the singleton's GlobalParams and localization from the playing scene's assets;
        // tests then change fields on the returned object, such as initDollarCount or
        // OnLeaveScene, before building the code under test.
        var gs = Singleton<GameSettings>.Instance;
        gs.GlobalParams = GameScene.Params();
        gs.local = GameScene.Asset<Localization>();
        // A fresh session per call, so a difficulty set with SetDifficulty in one test is not
        // carried into the next through this static.
        GamerController.Session = new GamerSession();
        // Stage 0 is the stage whose scene is GameScene.Map, so IntroPlayer's stage load lands on
        // that scene.
        StageManager.SetCurrentStageId(0);
        return gs;
    }

    // The start scene's GameManager: it skips the level set-up (HeroData and the message panel only).
    static GameManager Manager() =>
        Build<GameManager>("GameManager", gm => { gm.skipAllReferences = true; gm.musicsHolders = new GameObject[0]; });

    /// <summary>
    /// Returns the GameManager of a running level; the optional tune gets the GlobalParams, and
    /// tests use it to set a boss prefab, the space arrow prefab or the close-pause flag.
    /// </summary>
    static GameManager Playing(Action<GlobalParams> tune = null) => GameScene.Run(tune);

    /// <summary>
    /// The HUD's distance label, which several states show, hide and write into; the tests read it
    /// as "30 m", "12 m" or "dist 10 m".
    /// </summary>
    static Text DistText(GameManager gm) => gm.hud.FindPanel("ToBankDistText").GetComponent<Text>();

    static Camera MainCamera()
    {
        var cam = Make<Camera>("Main Camera");
        // The tag is what Camera.main looks up; only the Starter test builds a camera.
        cam.tag = "MainCamera";
        cam.orthographicSize = 5f;
        return cam;
    }

    // A sound manager prefab whose groups (with their own sources) play 1 s clips under these ids.
    static GameObject SoundPrefab(params int[] ids)
    {
        var go = EngineLoop.NewPrefab("SoundManager");
        var sm = go.AddComponent<SoundManager>();
        foreach (int id in ids)
            sm.sound_List.Add(new SoundManager.SoundGroup { sound_id = id, createSource = true, isMusic = true, audioClip = AudioClip.Create("s" + id, 1000, 1, 1000, false) });
        return go;
    }

    /// <summary>
    /// Length is seconds times 1000 samples at 1000 Hz: Clip(0.05f) is 50 samples, 0.05 s, three
    /// frames at 1/60 s. The int cast truncates, so lengths below 0.001 s give zero samples.
    /// </summary>
    static AudioClip Clip(float seconds) => AudioClip.Create("clip", (int)(seconds * 1000), 1, 1000, false);

    static Image UiImage(string name) => Make<Image>(name);

    // The choice states' panels, hidden until the state shows them.
    static GameObject Panel(string name) { var p = UiImage(name).gameObject; p.SetActive(false); return p; }
    /// <summary>
    /// Both fades get the same value; with 0.5 s, the tests' 0.6 s waits leave six frames of
    /// margin.
    /// </summary>
    static SelectGamePower Power(BaseFSM fsm, float fade) { var p = State<SelectGamePower>(fsm); p.powerPanel = Panel("PowerPanel"); p.fadeInTime = p.fadeOutTime = fade; return p; }
    static SelectStage Stages(BaseFSM fsm) { var s = State<SelectStage>(fsm); s.stagePanel = Panel("StagePanel"); return s; }

    // The title screen's parts, wired into the state as the inspector would.
    static void Title(StartGameState s)
    {
        s.titleScreen = Make("TitleScreen", default, typeof(SpriteRenderer));
        s.BtnStart = Make("BtnStart");
        s.BtnExit = Make("BtnExit");
        s.titleImage = UiImage("TitleImage");
        // A 0.5 s fade each way; the 1.1 s waits that follow run 66 frames, more than twice that.
        s.fadeInTime = s.fadeOutTime = 0.5f;
    }

    [Fact]
    public void AlienMapStart_finishes_at_once_and_the_machine_stays_in_EndGame()
    {
        // Two states: AlienMapStart at index 0 and EndGame at index 1.
        var fsm = Machine<TutorialFSM>(typeof(AlienMapStart), typeof(EndGame));
        // Start enters it, it finishes inside StateEnter, and the same frame's Update moves on.
        Frames(1);
        Assert.False(fsm.states[0].gameObject.activeSelf);
        Assert.True(fsm.states[1].gameObject.activeSelf);
        // Three more frames show that the machine stays on its last state instead of moving on or
        // returning to the first.
        Frames(3);
        Assert.True(fsm.states[1].gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void StartGameFSM_resets_the_settings_and_drops_a_leftover_HeroData()
    {
        var gs = Settings();
        // initDollarCount differs from heroDollars so the reset is visible: 500 must become 7.
        gs.GlobalParams.initDollarCount = 7;
        gs.heroDollars = 500;
        Make("HeroData");
        var fsm = Machine<StartGameFSM>(typeof(EndGame));
        Frames(2);
        // GameObject.Find returns a plain null when no active object has that name, so this checks
        // that the leftover object is gone.
        Assert.Null(GameObject.Find("HeroData"));
        // heroDollars now equals initDollarCount.
        Assert.Equal(7, gs.heroDollars);
        Assert.True(fsm.states[0].gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void StartGameState_shows_the_title_and_Begin_fades_out_to_the_next_state()
    {
        Settings();
        // Set first so that the move to START_GAME after the state's first frame is a real change.
        GameSettings.gameStatus = GameStatus.BEFORE;
        var fsm = Machine<StartGameFSM>(typeof(StartGameState), typeof(EndGame));
        var title = State<StartGameState>(fsm);
        Title(title);
        Frames(1);
        Assert.Equal(GameStatus.START_GAME, GameSettings.gameStatus);
        Assert.True(title.BtnStart.activeSelf && title.BtnExit.activeSelf);
        // Seconds(1.1f) runs CeilToInt(1.1 / (1/60) - 0.001) = 66 frames; the small subtraction
        // keeps a quotient that float rounding puts a hair above 66 from becoming 67.
        Seconds(1.1f);
        Assert.Equal(1f, title.titleImage.color.a);
        Assert.Equal(1f, title.titleScreen.GetComponent<SpriteRenderer>().color.a);

        // Begin hides both buttons by the next frame, but the state stays active while its
        // fade-out runs; only after that does the next state start.
        title.Begin();
        Frames(1);
        Assert.False(title.BtnStart.activeSelf || title.BtnExit.activeSelf);
        Assert.True(title.gameObject.activeSelf);
        Seconds(1.1f);
        Assert.False(title.titleImage.gameObject.activeSelf);
        Assert.False(title.gameObject.activeSelf);
        Assert.True(fsm.states[1].gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void SelectGamePower_goes_back_on_Cancel_and_on_with_the_chosen_difficulty()
    {
        Settings();
        // Set to HARDCORE first so that choosing Power01 shows up as a change to NORMAL.
        GamerController.Session.SetDifficulty(GameSettings.EGameDifficulty.HARDCORE);
        var fsm = Machine<StartGameFSM>(typeof(StartGameState), typeof(SelectGamePower), typeof(EndGame));
        var title = State<StartGameState>(fsm);
        Title(title);
        var power = Power(fsm, 0.5f);
        Seconds(1.1f);
        title.Begin();
        Seconds(1.1f);
        Assert.True(power.powerPanel.activeSelf);

        // The pause button held for a single frame acts as Cancel: two frames after release the
        // power choice is inactive and the title is back with its buttons.
        Input.SetButton(JoystickManager.pauseButtonName, true);
        Frames(1);
        Input.SetButton(JoystickManager.pauseButtonName, false);
        Frames(2);
        Assert.False(power.gameObject.activeSelf);
        Assert.True(title.gameObject.activeSelf && title.BtnStart.activeSelf);

        // A second pass through the title must work the same after going back.
        title.Begin();
        Seconds(1.1f);
        power.Power01();
        Seconds(0.6f);
        // With the 0.5 s fade, 0.6 s is enough for the difficulty to be stored, the panel hidden
        // and EndGame at index 2 entered.
        Assert.Equal(GameSettings.EGameDifficulty.NORMAL, GamerController.Session.Difficulty);
        Assert.False(power.powerPanel.activeSelf);
        Assert.True(fsm.states[2].gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void SelectStage_stores_the_pressed_stage_and_goes_back_with_minus_one()
    {
        Settings();
        Manager();
        var fsm = Machine<StartGameFSM>(typeof(AlienMapStart), typeof(SelectStage), typeof(EndGame));
        var select = Stages(fsm);
        // AlienMapStart finishes on its first frame, and SelectStage is active with its panel by
        // the second.
        Frames(2);
        Assert.True(select.gameObject.activeSelf && select.stagePanel.activeSelf);
        // Back returns to the previous state (which finishes at once, so the choice shows again).
        select.PressBackButton();
        // For one frame both the state and its panel are off while the machine is back in
        // AlienMapStart; the next frame it has passed through to SelectStage again.
        Frames(1);
        Assert.False(select.gameObject.activeSelf || select.stagePanel.activeSelf);
        Frames(1);
        Assert.True(select.gameObject.activeSelf && select.stagePanel.activeSelf);
        // The pressed stage is stored in StageManager as given, 2 here, and the machine reaches
        // EndGame within one frame.
        select.PressStageButton(2);
        Frames(1);
        Assert.Equal(2, StageManager.CurrentStageId);
        Assert.False(select.stagePanel.activeSelf);
        Assert.True(fsm.states[2].gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void IntroPlayer_plays_the_intro_then_finishes_and_loads_the_current_stage()
    {
        var gs = Settings();
        Manager();
        var fsm = Machine<StartGameFSM>(typeof(IntroPlayer));
        var intro = State<IntroPlayer>(fsm);
        intro.mainmenuAnim = Make("MainMenuAnim");
        intro.loadingImage = Make("Loading");
        intro.intro = Make("Intro", default, typeof(AudioSource));
        intro.intro.SetActive(false);
        // 44100 samples at 44100 Hz is one second of intro, so the 1.1 s wait that follows
        // outlasts it.
        intro.intro.GetComponent<AudioSource>().clip = AudioClip.Create("intro", 44100, 1, 44100, false);
        Frames(2);
        Assert.False(intro.mainmenuAnim.activeSelf || intro.loadingImage.activeSelf);
        Assert.True(intro.intro.GetComponent<AudioSource>().isPlaying);
        // Set after the intro starts so that the drop to 0 can only come from the reset at the
        // intro's end.
        gs.heroDollars = 50;
        Seconds(1.1f);
        // OnLeaveScene(0) reset the run; the stage loads after the music fade.
        Assert.Equal(0, gs.heroDollars);
        Assert.False(intro.gameObject.activeSelf);
        // The scene change comes within the next half second; the expected scene is GameScene.Map
        // because Settings chose stage 0.
        Seconds(0.5f);
        Assert.Equal(GameScene.Map, SceneManager.GetActiveScene().name);
        NoErrors();
    }

    [Fact]
    public void IntroPlayer_skip_pressed_as_the_music_ends_leaves_the_scene_once()
    {
        var gs = Settings();
        Manager();
        var intro = State<IntroPlayer>(Machine<StartGameFSM>(typeof(IntroPlayer)));
        intro.loadingImage = Make("Loading");
        intro.intro = Make("Intro", default, typeof(AudioSource));
        // A 0.05 s clip lasts three frames, so after Frames(3) the music is just ending when Space
        // is pressed on the next frame; both ways out fall on the same frames.
        intro.intro.GetComponent<AudioSource>().clip = Clip(0.05f);
        int left = 0;
        // Counting replaces the real leave handler, so the assert sees how many times the scene
        // was left rather than the handler's effects.
        gs.OnLeaveScene = id => left++;
        Frames(3);
        Input.SetKey(KeyCode.Space, true);
        Frames(1);
        Input.SetKey(KeyCode.Space, false);
        Frames(3);
        Assert.Equal(1, left);
        NoErrors();
    }

    [Fact]
    public void StartGame_power_choice_plays_the_intro_then_loads_the_global_map()
    {
        var gs = Settings();
        int left = -1;
        gs.OnLeaveScene = id => left = id;
        var start = Build<StartGame>("StartGame", s =>
        {
            // 20 * 8000 samples at 8000 Hz is a 20 s clip.
            s.gameObject.AddComponent<AudioSource>().clip = AudioClip.Create("intro", 20 * 8000, 1, 8000, false);
            s.BtnStart = Make("BtnStart");
            s.BtnExit = Make("BtnExit");
            s.Loading = Make("Loading", default, typeof(SpriteRenderer));
            s.Intro = Make("Intro", default, typeof(SpriteRenderer));
            s.loadingFadeOutTime = 0.5f;
        });
        // Called before any frame step, and the buttons are checked straight after, so Begin hides
        // them synchronously.
        start.Begin();
        Assert.False(start.BtnStart.activeSelf || start.BtnExit.activeSelf);
        start.Power01();
        Seconds(0.6f);
        Assert.Equal(0f, start.Loading.GetComponent<SpriteRenderer>().color.a);
        Assert.True(start.GetComponent<AudioSource>().isPlaying);
        // The test expects no leave 12.6 s after Power01 and a leave with id 0 by 13.4 s, well
        // before the 20 s clip would end.
        Seconds(12f);
        Assert.Equal(-1, left);
        Seconds(0.8f);
        Assert.Equal(0, left);
        Assert.Equal("GlobalMap", SceneManager.GetActiveScene().name);
        NoErrors();
    }

    [Fact]
    public void StartGame_skip_key_leaves_with_1_once_the_intro_runs()
    {
        var gs = Settings();
        int left = -1;
        gs.OnLeaveScene = id => left = id;
        var start = Build<StartGame>("StartGame", s => { s.Loading = Make("Loading"); s.gameObject.AddComponent<AudioSource>(); });
        // Space held for a frame before a power is chosen does nothing: left stays -1.
        Input.SetKey(KeyCode.Space, true);
        Frames(1);
        Input.SetKey(KeyCode.Space, false);
        Assert.Equal(-1, left);
        // Once Power02 starts the intro, two frames with Space held lead to OnLeaveScene(1) and
        // the GlobalMap scene.
        start.Power02();
        Input.SetKey(KeyCode.Space, true);
        Frames(2);
        Assert.Equal(1, left);
        Assert.Equal("GlobalMap", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Starter_spawns_the_start_prefabs_starts_music_then_adds_the_scene_prefabs()
    {
        var p = Settings().GlobalParams;
        p.o_totalVolume = 0.3f;
        p.o_musicVolume = 0.6f;
        MainCamera();
        var scenePrefab = EngineLoop.NewPrefab("ScenePrefab");
        var ownPrefab = EngineLoop.NewPrefab("OwnPrefab");
        p.scenesData = ScriptableObject.CreateInstance<ScenesData>();
        // Scene data for the active scene lists both prefabs as starter prefabs, while OwnPrefab
        // is also put in the Starter's own prefab list below.
        p.scenesData.scenes = new[] { new ScenesData.SceneData { s_name = SceneManager.GetActiveScene().name, starterPrefabs = new[] { scenePrefab, ownPrefab } } };
        var other = Make("Other");
        other.SetActive(false);
        var starter = Build<Starter>("Starter", s =>
        {
            s.startPrefabs = new[] { SoundPrefab(3) };
            s.prefabs.Add(ownPrefab);
            s.other = new[] { other };
            s.musicId = 3;
        }, new Vector3(4, 2, 0));
        // Built at (4, 2, 0) but at the origin straight after Build, before any frame, so the
        // Starter moves itself during Awake or OnEnable.
        Assert.Equal(Vector3.zero, starter.transform.position);
        // After 0.1 s the sound manager from startPrefabs is a child of the Starter with the total
        // and music volumes copied from GlobalParams, while other is still inactive.
        Seconds(0.1f);
        Assert.Same(starter.transform, SoundManager.instance.transform.parent);
        Assert.Equal(0.3f, SoundManager.instance.volume);
        Assert.Equal(0.6f, SoundManager.instance.musicVolume);
        Assert.False(other.activeSelf);
        // By 0.4 s music id 3 plays on its group's own source and is recorded as the current
        // music, the prefabs are spawned under the Starter and other is active.
        Seconds(0.3f);
        Assert.True(SoundManager.instance.sound_List[0].Source.isPlaying);
        Assert.Equal(3, Singleton<GameSettings>.Instance.CurMusicId);
        Assert.NotNull(starter.transform.Find("ScenePrefab(Clone)"));
        Assert.Equal(3, starter.transform.childCount); // the sound manager and the two prefabs, OwnPrefab once
        Assert.True(other.activeSelf);
        NoErrors();
    }

    /// <summary>
    /// A slide child carries the SpriteRenderer it fades and the AudioSource it plays on; it is
    /// named after its play type and fades out over 0.5 s.
    /// </summary>
    static ComicsSlide ComicsSlide(ComicsPlayer player, ComicsSlide.PlayType type)
    {
        var slide = Child(player.gameObject, type.ToString(), typeof(SpriteRenderer), typeof(AudioSource), typeof(ComicsSlide)).GetComponent<ComicsSlide>();
        slide.playType = type;
        slide.fadeOutTime = 0.5f;
        return slide;
    }

    [Fact]
    public void ComicsPlayer_plays_its_slides_in_turn_then_loads_the_start_scene()
    {
        var gs = Settings();
        int left = -1;
        gs.OnLeaveScene = id => left = id;
        var music = Make<AudioSource>("Music");
        ComicsSlide first = null, second = null;
        Build<ComicsPlayer>("Comics", c =>
        {
            c.startScene = "Menu";
            // The first slide plays one 0.5 s effect on its own source; the second starts the
            // shared Music source with a 5 s clip at volume 0.7 and has fadingOut off.
            first = ComicsSlide(c, global::RenleTra.ComicsSlide.PlayType.EFFECTS);
            first.effectsSoundSequence = new[] { Clip(0.5f) };
            second = ComicsSlide(c, global::RenleTra.ComicsSlide.PlayType.START_MUSIC);
            second.musicSource = music;
            second.playSound = Clip(5f);
            second.musicVolume = 0.7f;
            second.fadingOut = false;
            c.slides = new List<ComicsSlide> { first, second };
        });
        // At 0.3 s only the effect plays; by 1.25 s the first slide has faded out and the music
        // has started at 0.7.
        Seconds(0.3f);
        Assert.True(first.GetComponent<AudioSource>().isPlaying);
        Assert.False(music.isPlaying);
        Seconds(0.95f);
        Assert.True(first.GetComponent<SpriteRenderer>().color.a < 0.01f);
        Assert.True(music.isPlaying);
        Assert.Equal(0.7f, music.volume);
        Assert.Equal(-1, left);
        // By 1.85 s the player has left with id 9 and loaded its startScene, Menu.
        Seconds(0.6f);
        Assert.Equal(9, left);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        NoErrors();
    }

    [Fact]
    public void ComicsSlide_fading_stop_music_fades_the_playing_music_out_then_stops_it()
    {
        var music = Make<AudioSource>("Music");
        music.clip = Clip(5f);
        // The music is already playing when the slide runs, and the slide's Play coroutine is
        // started by hand with no player around it.
        music.Play();
        var slide = Make("Slide", default, typeof(SpriteRenderer), typeof(global::RenleTra.ComicsSlide)).GetComponent<global::RenleTra.ComicsSlide>();
        slide.playType = global::RenleTra.ComicsSlide.PlayType.FADING_STOP_MUSIC;
        slide.musicSource = music;
        slide.StartCoroutine(slide.Play());
        // Half a second in, the volume must lie strictly between 0.3 and 0.7, so the fade is under
        // way; by 1.1 s the source has stopped.
        Seconds(0.5f);
        Assert.True(music.isPlaying && music.volume > 0.3f && music.volume < 0.7f);
        Seconds(0.6f);
        Assert.False(music.isPlaying);
        NoErrors();
    }

    [Fact]
    public void ComicsPlayer2_builds_and_plays_its_slides_and_a_skip_fades_to_the_screen()
    {
        Settings();
        // Each show slide fades its colour from transparent white to opaque white in 0.5 s.
        Slide Show() => new Slide { slideType = Slide.SlideType.SHOW_SLIDE, startFadingColor = new Color(1f, 1f, 1f, 0f), endFadingColor = Color.white, fadingDuration = 0.5f };
        var slides = new[] { Show(),
            new Slide { slideType = Slide.SlideType.START_MUSIC, clip = Clip(10f), endVolume = 0.8f, fadingDuration = 0.5f },
            new Slide { slideType = Slide.SlideType.WAIT, duration = 1f }, Show() };
        // The player makes its own Screen child, found here by name; the skip fades that renderer
        // to black.
        var player = Build<ComicsPlayer2>("Comics", c => c.slides = slides);
        var screen = player.transform.Find("Screen").GetComponent<SpriteRenderer>();
        Seconds(0.7f);
        Assert.Equal(Color.white, slides[0].go.GetComponent<SpriteRenderer>().color);
        var music = slides[1].go.GetComponent<AudioSource>();
        Assert.True(music.isPlaying && music.loop);
        // At 1.3 s the music has reached its endVolume of 0.8, compared to three decimal places.
        Seconds(0.6f);
        Assert.Equal(0.8f, music.volume, 3);

        Input.SetKey(KeyCode.Space, true);
        Frames(1);
        Input.SetKey(KeyCode.Space, false);
        // The waiting slide plays out first; the skip fade runs after it.
        Seconds(0.8f);
        Assert.True(screen.color.a > 0.2f && screen.color.a < 0.8f);
        Seconds(0.6f);
        Assert.Equal(Color.black, screen.color);
        Assert.False(slides[1].go.activeSelf);
        // Assert.Null checks the plain reference, not Unity's overloaded equality, so the last
        // show slide never got an object.
        Assert.Null(slides[3].go);
        NoErrors();
    }

    [Fact]
    public void TestAnimatorState_runs_its_events_as_the_animator_enters_and_leaves_states()
    {
        var animator = Make<Animator>("Animated");
        animator.gameObject.AddComponent<TestChangeState>();
        var state = ScriptableObject.CreateInstance<TestAnimatorState>();
        int enters = 0, exits = 0;
        state.eventsOnEnter = new UnityEvent();
        state.eventsOnEnter.AddListener(() => enters++);
        state.eventsOnExit = new UnityEvent();
        state.eventsOnExit.AddListener(() => exits++);
        animator.AddBehaviour(state);
        animator.Play("Idle");
        // Play enters Idle; after the frame, Play("Run") leaves Idle and enters Run.
        Frames(1);
        animator.Play("Run");
        // The counts are checked without another frame step, so the enter and exit events run
        // inside Play itself: two enters and one exit.
        Assert.Equal(2, enters);
        Assert.Equal(1, exits);
        NoErrors();
    }

    [Fact]
    public void MiniState_calls_the_callbacks_that_are_set()
    {
        var log = new List<string>();
        var state = new MiniState { onEnterState = () => log.Add("enter"), onUpdateState = () => log.Add("update") };
        state.EnterState();
        state.UpdateState();
        // No exit callback was set, so ExitState must neither throw nor add to the log.
        state.ExitState();
        Assert.Equal(new[] { "enter", "update" }, log);
    }

    [Fact]
    public void BonusCanvasManager_Init_caches_the_panels_and_hides_the_canvas()
    {
        var canvas = Make<Canvas>("BonusCanvas");
        Child(canvas.gameObject, "TalentsPanel", typeof(Image));
        var end = Child(canvas.gameObject, "LevelEndScreen", typeof(Image));
        foreach (var t in new[] { "Text01", "Text02", "Text03" }) Child(end, t, typeof(Text));
        Child(end, "Button", typeof(Button));
        Child(canvas.gameObject, "WeaponModsPanel", typeof(Image));
        var bcm = canvas.gameObject.AddComponent<BonusCanvasManager>();
        bcm.Init();
        Assert.Same(bcm, BonusCanvasManager.instance);
        Assert.Same(canvas, bcm.Canvas);
        Assert.Equal("Text03", bcm.Le_Text03.name);
        Assert.Equal("Button", bcm.Le_CloseButton.name);
        Assert.Equal("WeaponModsPanel", bcm.WeaponModsPanel.name);
        // Without a HardGameEndScreen child the field stays null and Init logs the message checked
        // next; Logs holds the condition text only.
        Assert.Null(bcm.HardGameEndScreen);
        Assert.Contains("HardGameEndScreen is not founded", Logs);
        Assert.False(canvas.gameObject.activeSelf);
    }

    [Fact]
    public void ArrowToTarget_points_an_arrow_and_the_distance_at_the_target_until_the_state_ends()
    {
        var gm = Playing();
        // Hidden first, so the later assert shows the state itself turning the label on.
        DistText(gm).gameObject.SetActive(false);
        var fsm = Machine<TutorialFSM>(typeof(ArrowToTarget));
        var state = State<ArrowToTarget>(fsm);
        state.arrowPrefab = EngineLoop.NewPrefab("Arrow");
        state.Target = Make("Target", new Vector3(30, 0, 0)).transform;
        Frames(1);
        var arrow = GameObject.Find("Arrow(Clone)");
        Assert.NotNull(arrow);
        Assert.False(DistText(gm).gameObject.activeSelf);
        Seconds(1.1f);
        Assert.True(DistText(gm).gameObject.activeSelf);
        // The target is 30 units along x from the origin and the label reads whole metres; the
        // arrow lies between 5 and 30 on that line, at y 0.
        Assert.Equal("30 m", DistText(gm).text);
        Assert.InRange(arrow.transform.position.x, 5f, 30f);
        Assert.Equal(0f, arrow.transform.position.y, 3);
        state.StateFinish(0, string.Empty);
        Frames(2);
        // == here is UnityEngine.Object's overloaded equality, true for a destroyed object;
        // Assert.Null would check the plain reference and fail.
        Assert.True(arrow == null);
        NoErrors();
    }

    [Fact]
    public void StageTeleportation_moves_on_to_the_next_stage_scene()
    {
        Playing();
        var fsm = Machine<TutorialFSM>(typeof(StageTeleportation));
        Frames(1);
        // Within one frame the current stage id is 1 and the state has turned itself off; the Bank
        // scene loads within the next 0.6 s.
        Assert.Equal(1, StageManager.CurrentStageId);
        Assert.False(fsm.states[0].gameObject.activeSelf);
        Seconds(0.6f);
        Assert.Equal("Bank", SceneManager.GetActiveScene().name);
        NoErrors();
    }

    [Fact]
    public void BonusesGame_counts_up_kills_and_money_and_Continue_finishes_the_state()
    {
        Playing();
        // Thirty enemy kills and 44.6 dollars; the screen later shows Money: 45.
        for (int i = 0; i < 30; i++) GamerController.Statistics.AddDead(KillsType.ENEMY);
        Singleton<GameSettings>.Instance.heroDollars = 44.6f;
        var fsm = Machine<TutorialFSM>(typeof(BonusesGame), typeof(EndGame));
        var bcm = BonusCanvasManager.instance;
        Frames(1);
        Assert.False(bcm.gameObject.activeSelf || bcm.Le_CloseButton.gameObject.activeSelf);
        // The canvas stays hidden for the first frame and appears about a second later with the
        // stage heading; the counts then run for up to 1.5 s before the close button shows.
        Seconds(1.05f);
        Assert.True(bcm.gameObject.activeSelf && bcm.LevelEndScreen.gameObject.activeSelf);
        Assert.Equal("Stage 1 complete", bcm.Le_Text01.text);
        Seconds(1.5f);
        Assert.Equal("Kills: 30", bcm.Le_Text02.text);
        Assert.Equal("Money: 45", bcm.Le_Text03.text);
        Assert.True(bcm.Le_CloseButton.gameObject.activeSelf);

        bcm.Le_CloseButton.onClick.Invoke();
        // After Continue the state is still active at 0.3 s while the screen closes; by 0.6 s the
        // canvas is hidden, the continue flag set and EndGame entered.
        Seconds(0.3f);
        Assert.True(fsm.states[0].gameObject.activeSelf);
        Seconds(0.3f);
        Assert.False(bcm.gameObject.activeSelf || bcm.LevelEndScreen.gameObject.activeSelf);
        Assert.True(Singleton<GameSettings>.Instance.levelEndPressContinue);
        Assert.True(fsm.states[1].gameObject.activeSelf);
        NoErrors();
    }

    // The enemies' boss prefab (no attack phases, 50 HP), turned to the hero.
    static T BossPrefab<T>(string name) where T : Boss
    {
        // 50 is the boss's hit points, so 100 damage kills it in one hit in the tests below, while
        // 20 and then 40 cross the line only on the second.
        var b = EnemiesSceneTests.BossPrefab<T>(name, 50);
        b.gameObject.AddComponent<TurnToTarget>();
        return b;
    }

    [Fact]
    public void Generator_runs_its_death_events_once_when_destroyed()
    {
        Playing();
        int deaths = 0;
        // Instantiate copies the prefab, so the listener goes on the scene copy.
        var gen = UnityEngine.Object.Instantiate(BossPrefab<Generator>("Generator"));
        gen.eventsAfterDeath = new UnityEvent();
        gen.eventsAfterDeath.AddListener(() => deaths++);
        Seconds(1f);
        gen.makeDamage(20f, null, Vector3.zero);
        Assert.Equal(0, deaths);
        // 20 + 40 = 60 reaches the 50 hit points: the generator is dead and the death event has
        // run once.
        gen.makeDamage(40f, null, Vector3.zero);
        Assert.True(gen.IsDead);
        Assert.Equal(1, deaths);
        // A second OnDead call must not run the death events again.
        gen.OnDead();
        Assert.Equal(1, deaths);
        NoErrors();
    }

    [Fact]
    public void GeneratorsGame_marks_each_generator_and_finishes_when_all_are_destroyed()
    {
        var gm = Playing();
        var fsm = Machine<TutorialFSM>(typeof(GeneratorsGame), typeof(EndGame));
        var game = State<GeneratorsGame>(fsm);
        // GenA is 10 units right of the origin and GenB 6 below; the labels show these distances
        // with one decimal, in yellow rich text.
        game.generators = new[] { Make("GenA", new Vector3(10, 0, 0)), Make("GenB", new Vector3(0, -6, 0)) };
        game.markerPrefab = EngineLoop.NewPrefab("Marker");
        Frames(2);
        // Every Text under the distance label's parent, which takes in the labels the state adds
        // for the generators.
        var labels = DistText(gm).transform.parent.GetComponentsInChildren<Text>();
        Assert.Contains(labels, t => t.text == "<color=yellow>10.0 m</color>");
        Assert.Contains(labels, t => t.text == "<color=yellow>6.0 m</color>");
        var marker = GameObject.Find("Marker(Clone)");
        // GameObject.Find returns one match; the marker found sits 1.4 units from the origin in
        // the direction of GenA.
        Assert.Equal(new Vector3(1.4f, 0, 0), marker.transform.position);

        // Destroying generator 0 removes that marker, and the state stays until the last one goes.
        game.OnGeneratorDestroy(0);
        Frames(2);
        Assert.True(marker == null);
        Assert.True(game.gameObject.activeSelf);
        game.OnGeneratorDestroy(1);
        Frames(1);
        Assert.True(fsm.states[1].gameObject.activeSelf);
        Assert.Null(GameObject.Find("Marker(Clone)"));
        NoErrors();
    }

    static GameObject Exit(string name, Vector3 pos)
    {
        // A trigger collider stands for an open exit; TutorState03 is expected to make it solid.
        var exit = Make(name, pos, typeof(BoxCollider2D));
        exit.GetComponent<Collider2D>().isTrigger = true;
        return exit;
    }

    [Fact]
    public void TutorState03_points_at_the_mini_boss_closes_the_exits_and_ends_on_its_death()
    {
        // The first stage's boss prefab becomes a 50 HP BankMiniBoss, which is present in the
        // scene 0.6 s after the spawner at (5, 5, 0) is built.
        var gm = Playing(gp => gp.stagesDataV2.stages[0].bossPrefab = BossPrefab<BankMiniBoss>("MBLvBoss"));
        Build<MiniBossSpawner>("MiniBossSpawner", m => m.bankScene2Position = new Vector2(8, 0), new Vector3(5, 5, 0));
        var exits = new[] { Exit("Exit1", new Vector3(-9, 0, 0)), Exit("Exit2", new Vector3(9, 9, 0)) };
        Seconds(0.6f);
        var boss = UnityEngine.Object.FindObjectOfType<BankMiniBoss>();
        var fsm = Machine<TutorialFSM>(typeof(TutorState03), typeof(EndGame));
        var state = State<TutorState03>(fsm);
        state.arrow = Make("Arrow");
        Seconds(0.6f);
        // The unique drop position is the spawner's own position, (5, 5, 0), not
        // bankScene2Position.
        Assert.Equal(new Vector3(5, 5, 0), Singleton<GameSettings>.Instance.uniqueDropPosition);
        // Both exit colliders stop being triggers, which is how the exits are closed.
        Assert.All(exits, e => Assert.False(e.GetComponent<Collider2D>().isTrigger));
        Assert.True(state.arrow.activeSelf);
        Assert.True(state.arrow.transform.position.x > 1f);

        // After the kill, four frames are enough for the game to pause, the hero's controller and
        // collider to be disabled and the finished bank count to reach 1.
        boss.makeDamage(100f, null, Vector3.zero);
        Frames(4);
        Assert.True(gm.Paused);
        Assert.False(gm.GetHeroController().enabled || gm.hero.GetComponent<Collider2D>().enabled);
        Assert.Equal(1, Singleton<GameSettings>.Instance.finishedBankCount);
        Assert.False(state.arrow.activeSelf);
        Assert.True(fsm.states[1].gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void TutorState03a_leads_to_the_drop_and_reopens_the_exits_when_the_hero_leaves_with_it()
    {
        var gm = Playing();
        // The exits are static fields on TutorState03, set here directly; a new BoxCollider2D is
        // not a trigger, so they start closed.
        TutorState03.exit1 = Make("Exit1", default, typeof(BoxCollider2D));
        TutorState03.exit2 = Make("Exit2", default, typeof(BoxCollider2D));
        var drop = Make("Drop", new Vector3(4, 0, 0));
        drop.tag = "UniqueDrop";
        // Disabled first so the assert below shows the state turning the hero's collider back on.
        gm.hero.GetComponent<Collider2D>().enabled = false;
        var fsm = Machine<TutorialFSM>(typeof(TutorState03a), typeof(EndGame));
        var state = State<TutorState03a>(fsm);
        state.arrow = Make("Arrow");
        var zone = state.gameObject.AddComponent<BoxCollider2D>();
        zone.isTrigger = true;
        // The state object sits at the origin, so this 6 by 6 trigger covers x and y from -3 to 3.
        zone.size = new Vector2(6, 6);
        Seconds(0.3f);
        Assert.True(state.arrow.activeSelf);
        // The arrow sits one unit from the hero at the origin, toward the drop at x = 4.
        Assert.Equal(new Vector3(1, 0, 0), state.arrow.transform.position);
        Assert.True(gm.hero.GetComponent<Collider2D>().enabled);

        // Leaving the zone before picking up the drop does not finish the state.
        gm.hero.transform.position = new Vector3(10, 0, 0);
        Seconds(0.1f);
        Assert.True(state.gameObject.activeSelf);
        gm.hero.transform.position = Vector3.zero;
        Seconds(0.1f);
        // After the pickup event, leaving the zone turns both exits back into triggers and the
        // machine reaches EndGame.
        GameEvents.PublishPickupWeapon();
        gm.hero.transform.position = new Vector3(10, 0, 0);
        Seconds(0.1f);
        Assert.True(TutorState03.exit1.GetComponent<Collider2D>().isTrigger && TutorState03.exit2.GetComponent<Collider2D>().isTrigger);
        Assert.True(fsm.states[1].gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void TutorState04_shows_the_exit_arrow_near_an_exit_and_finishes_on_leaving()
    {
        var gm = Playing();
        // One exit 4 units right of the origin and one 30 units left; the arrow's positive x shows
        // it points at the nearer one.
        var near = Exit("Exit1", new Vector3(4, 0, 0)).AddComponent<ExitRoomTrigger>();
        var far = Exit("Exit2", new Vector3(-30, 0, 0)).AddComponent<ExitRoomTrigger>();
        var fsm = Machine<TutorialFSM>(typeof(TutorState04), typeof(EndGame));
        var state = State<TutorState04>(fsm);
        state.arrow = Make("Arrow");
        Seconds(0.2f);
        Assert.True(state.arrow.activeSelf);
        Assert.True(state.arrow.transform.position.x > 0f);
        Assert.NotNull(near.OnExit);

        // Moving the hero into the near exit's trigger marks the tutorial finished and clears
        // OnExit on both triggers, not just the one entered.
        gm.hero.transform.position = new Vector3(4, 0, 0);
        Seconds(0.1f);
        Assert.True(Singleton<GameSettings>.Instance.tutorialFinished);
        Assert.Null(near.OnExit);
        Assert.Null(far.OnExit);
        Assert.True(fsm.states[1].gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void TutorStateMods_shows_the_mods_panel_from_pause_and_unpauseState_resumes_the_game()
    {
        var gm = Playing();
        gm.PauseGame(true);
        gm.ShowMods();
        Seconds(0.3f);
        var panel = BonusCanvasManager.instance.WeaponModsPanel.GetComponent<WeaponModsPanelUI>();
        Assert.True(panel.gameObject.activeInHierarchy);
        Assert.False(panel.resetButton.gameObject.activeSelf);
        Assert.False(gm.GetHeroController().enabled);
        // Showing the mods leaves an object named xxxShowTalents whose machine holds TutorMods and
        // unpause, in that order.
        var fsm = GameObject.Find("xxxShowTalents").GetComponent<BaseFSM>();
        Assert.Equal(new[] { "TutorMods", "unpause" }, fsm.states.Select(s => s.name));

        panel.confirmButton.onClick.Invoke();
        Seconds(0.3f);
        Assert.False(panel.gameObject.activeInHierarchy);
        Assert.True(gm.GetHeroController().enabled);
        Assert.True(fsm.states[1].gameObject.activeSelf);
        // The unpause state's entry is seen only through the log line it writes.
        Assert.Contains("unpauseState StateEnter", Logs);
        Assert.False(gm.Paused || Singleton<GameSettings>.Instance.IsPause);
        Assert.Equal(1f, Time.timeScale);
        NoErrors();
    }

    [Fact]
    public void TutorStateTalents_closed_without_confirming_the_pause_keeps_the_game_all_but_frozen()
    {
        // comfirmClosePauseScreen is off for this run, and the game is paused both through the
        // manager and through the settings.
        var gm = Playing(gp => gp.comfirmClosePauseScreen = false);
        gm.PauseGame(true);
        Singleton<GameSettings>.Instance.SetPause(true);
        gm.ShowTalents();
        Seconds(0.3f);
        var panel = BonusCanvasManager.instance.TalenstPanel.GetComponent<TalentsPanelUI2>();
        Assert.True(panel.gameObject.activeInHierarchy);
        // The test expects a time scale of 0.0001 while the talents panel is open, and the same
        // value after it closes.
        Assert.Equal(0.0001f, Time.timeScale);

        panel.confirmButton.onClick.Invoke();
        Seconds(0.3f);
        Assert.False(panel.gameObject.activeInHierarchy);
        Assert.True(gm.GetHeroController().enabled);
        Assert.Contains("unpauseState StateEnter", Logs);
        Assert.True(gm.Paused && Singleton<GameSettings>.Instance.IsPause);
        // The hero's controller is back on, yet both pause flags stay set and the time scale is
        // not restored.
        Assert.Equal(0.0001f, Time.timeScale);
        NoErrors();
    }

    [Fact]
    public void TutorLevelEnd_runs_the_victory_scene_counts_the_stats_and_Continue_finishes()
    {
        var gm = Playing();
        var bankomat = Make("Bankomat", new Vector3(3, 0, 0), typeof(BoxCollider2D), typeof(SpriteRenderer));
        for (int i = 0; i < 5; i++) GamerController.Statistics.AddDead(KillsType.ENEMY);
        Singleton<GameSettings>.Instance.heroDollars = 12f;
        var fsm = Machine<TutorialFSM>(typeof(TutorLevelEnd), typeof(EndGame));
        var end = State<TutorLevelEnd>(fsm);
        end.boomPrefab = EngineLoop.NewPrefab("Boom");
        // Three booms with every interval and delay shortened to 0.1 s, so the whole victory
        // sequence fits in the 2 s wait.
        end.boomCount = 3;
        end.boomIntervalMin = end.boomIntervalMax = end.ruinesDelay = end.popupDelay = 0.1f;
        end.fadeInTime = end.fadeOutTime = end.delayBetweenStat = 0.1f;
        end.bankomatRuines = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero);
        Frames(2);
        Assert.False(gm.GetHeroController().enabled);
        Assert.False(BonusCanvasManager.instance.gameObject.activeSelf);
        Seconds(2f);
        // Three objects named Boom after 2 s, one per boomCount.
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == "Boom"));
        // The bankomat's collider is turned off and its sprite swapped for the ruins sprite.
        Assert.False(bankomat.GetComponent<Collider2D>().enabled);
        Assert.Same(end.bankomatRuines, bankomat.GetComponent<SpriteRenderer>().sprite);
        var bcm = BonusCanvasManager.instance;
        Assert.True(bcm.LevelEndScreen.gameObject.activeInHierarchy && bcm.Le_CloseButton.gameObject.activeSelf);
        Assert.Equal("Kills: 5", bcm.Le_Text02.text);
        Assert.Equal("Money: 12", bcm.Le_Text03.text);

        bcm.Le_CloseButton.onClick.Invoke();
        Seconds(0.2f);
        Assert.False(bcm.gameObject.activeSelf);
        Assert.True(Singleton<GameSettings>.Instance.levelEndPressContinue);
        Assert.True(fsm.states[1].gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void TutorHardcoreSaluts_in_hardcore_shows_its_popup_and_Continue_ends_the_game_stage()
    {
        var gm = Playing();
        GamerController.Session.SetDifficulty(GameSettings.EGameDifficulty.HARDCORE);
        Singleton<GameSettings>.Instance.levelEndPressContinue = true;
        var fsm = Machine<TutorialFSM>(typeof(TutorHardcoreSaluts), typeof(EndGame));
        var salut = State<TutorHardcoreSaluts>(fsm);
        salut.popupCanvas = Make<Canvas>("SalutCanvas");
        salut.popupImage = Child(salut.popupCanvas.gameObject, "Popup", typeof(Image)).GetComponent<Image>();
        salut.popupCanvas.gameObject.SetActive(false);
        // By 0.6 s the popup canvas has been activated and the image faded fully in, with the
        // hero's controller and collider off and the state still waiting.
        Seconds(0.6f);
        Assert.True(salut.popupImage.gameObject.activeInHierarchy);
        Assert.Equal(1f, salut.popupImage.color.a);
        Assert.False(gm.GetHeroController().enabled || gm.hero.GetComponent<Collider2D>().enabled);
        Assert.True(salut.gameObject.activeSelf);

        salut.PressContinueButton();
        salut.PressContinueButton();   // a second press during the fade changes nothing
        Seconds(0.6f);
        Assert.Equal(0f, salut.popupImage.color.a);
        // Continue ends the stage: the current stage id is 1 and EndGame is entered.
        Assert.Equal(1, StageManager.CurrentStageId);
        Assert.True(fsm.states[1].gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void WinBossGame_freezes_the_hero_drops_the_boss_loot_and_sets_off_explosions()
    {
        var gm = Playing();
        // A static, cleared so a value left by an earlier test is not used here.
        BossLootTable.deadBodyBoss = null;
        var prefab = BossPrefab<Boss>("Boss");
        var table = prefab.deadBodyPrefab.AddComponent<BossLootTable>();
        table.ignorePathFinder = true;
        // The loot table goes on the boss prefab's dead-body prefab, with ignorePathFinder set and
        // one loot entry.
        table.lootInfos = new List<LootInfo> { new LootInfo(EngineLoop.NewPrefab("Loot"), 100f) };
        var boss = UnityEngine.Object.Instantiate(prefab, new Vector3(6, 0, 0), Quaternion.identity);
        Frames(2);
        // The boss is killed before the machine exists, so WinBossGame starts after the death.
        boss.makeDamage(100f, null, Vector3.zero);
        var fsm = Machine<TutorialFSM>(typeof(WinBossGame), typeof(EndGame));
        var win = State<WinBossGame>(fsm);
        win.boomPrefab = EngineLoop.NewPrefab("Boom");
        win.boomCount = 3;
        win.boomDelay = win.boomIntervalMin = win.boomIntervalMax = 0.1f;
        Frames(2);
        Assert.True(gm.Paused);
        Assert.False(gm.GetHeroController().enabled);
        Seconds(0.6f);
        var loot = gm.pickupCollection.transform.Find("Loot(Clone)");
        // The loot lands at the boss's position, (6, 0, 0), under the pickup collection, and the
        // three booms under the bullet collection.
        Assert.Equal(new Vector3(6, 0, 0), loot.position);
        Assert.Equal(3, gm.bulletCollection.GetComponentsInChildren<Transform>().Count(t => t.name == "Boom"));
        Assert.True(fsm.states[1].gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void SpaceMapBossGame_spawns_the_boss_tracks_it_and_finishes_on_its_death()
    {
        var gm = Playing(gp => gp.spaceArrowPrefab = EngineLoop.NewPrefab("Arrow"));
        // The spawner at x = 12 starts with an empty availableEnemies list; the spawned boss is
        // expected as its first entry.
        var spawner = Build<BossSpawner>("BossSpawner", b => { b.bossPrefab = BossPrefab<Boss>("SpaceBoss"); b.availableEnemies = new List<BaseEnemy>(); }, new Vector3(12, 0, 0));
        var fsm = Machine<TutorialFSM>(typeof(SpaceMapBossGame), typeof(EndGame));
        State<SpaceMapBossGame>(fsm).bossSpawner = spawner.gameObject;
        Seconds(0.4f);
        var boss = (Boss)spawner.availableEnemies[0];
        // Precision 1 compares both values rounded to one decimal place.
        Assert.Equal(12f, boss.transform.position.x, 1);
        Assert.Same(gm.FindHudSlider("MiniBossHealthBar"), boss.health.GetValueBar());
        var arrow = GameObject.Find("Space Arrow");
        // GameObject.Find finds only active objects, so the arrow named Space Arrow is already
        // showing; the label reads 12 m, the spawner's distance from the origin.
        Assert.True(arrow.activeSelf && DistText(gm).gameObject.activeSelf);
        Assert.Equal("12 m", DistText(gm).text);

        boss.makeDamage(100f, null, Vector3.zero);
        Frames(3);
        Assert.False(arrow.activeSelf || DistText(gm).gameObject.activeSelf);
        Assert.True(fsm.states[1].gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void UFOStartState_spawns_the_UFO_on_its_route_tracks_it_and_finishes_on_its_death()
    {
        var gm = Playing();
        var route = Make<PatrolRoute>("Route");
        route.patrolPoints.Add(Make("P0", new Vector3(0, 10, 0)).transform);
        // Route index 1 is the real route and index 0 is left null, so the state must pick the
        // route by routeId.
        gm.patrolRouts = new[] { null, route };
        var ufo = BossPrefab<Boss>("UFO");
        ufo.gameObject.AddComponent<PatrolFlyer>().moveType = PatrolFlyer.MoveType.MOVE_TOWARDS;
        var fsm = Machine<TutorialFSM>(typeof(UFOStartState), typeof(EndGame));
        var state = State<UFOStartState>(fsm);
        state.ufoPrefab = ufo.gameObject;
        state.ufoSpawnPos = Make("UFOSpawn", new Vector3(-10, 0, 0)).transform;
        state.routeId = 1;
        state.arrow = Make("Arrow");
        // Both delays are 0.5 s, and the boss appears between 0.9 s and 1.1 s, matching the two
        // run one after the other.
        state.delaySound = state.delaySpawnBoss = 0.5f;
        Seconds(0.9f);
        Assert.Null(UnityEngine.Object.FindObjectOfType<Boss>());
        Seconds(0.2f);
        var boss = UnityEngine.Object.FindObjectOfType<Boss>();
        Assert.Equal(1, boss.GetComponent<PatrolFlyer>().patrolRouteId);
        Assert.Same(gm.FindHudSlider("MiniBossHealthBar"), boss.health.GetValueBar());
        // Spawned at x = -10, ten units from the origin; this state's label has a dist prefix.
        Assert.Equal("dist 10 m", DistText(gm).text);
        Seconds(0.5f);
        // Flying toward the route's point at (0, 10, 0), the UFO has risen above y = 1 within half
        // a second.
        Assert.True(boss.transform.position.y > 1f);

        boss.makeDamage(100f, null, Vector3.zero);
        Frames(3);
        Assert.False(state.arrow.activeSelf || DistText(gm).gameObject.activeSelf);
        Assert.True(fsm.states[1].gameObject.activeSelf);
        NoErrors();
    }

    static GameObject EmptyCarAt(Vector3 pos)
    {
        var car = Make("EmptyCar", pos, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(EmptyCar));
        car.tag = "EmptyCar";
        return car;
    }

    /// <summary>
    /// FindObjectsOfType skips inactive objects, so a hint counts only while it is showing, and
    /// only on an exact text match.
    /// </summary>
    static bool Shown(string text) => UnityEngine.Object.FindObjectsOfType<Text>().Any(t => t.text == text);

    [Fact]
    public void SpaceStart_boards_the_starship_shows_the_weapon_hint_and_finishes()
    {
        var gm = Playing();
        // The ship is an empty car two units right of the origin.
        var ship = EmptyCarAt(new Vector3(2, 0, 0));
        var fsm = Machine<TutorialFSM>(typeof(SpaceStart), typeof(EndGame));
        State<SpaceStart>(fsm).starShip = ship;
        Frames(1);
        // Rage is turned off on the first frame, and the hero is not yet in the car.
        Assert.False(Singleton<RageManager>.Instance.RageEnabled);
        Assert.False(gm.GetHeroController().IsInCar);
        Seconds(0.5f);
        Assert.True(gm.GetHeroController().IsInCar);
        Assert.True(ship == null);
        // Boarding removes the ship object and places the hero at its old position.
        Assert.Equal(new Vector3(2, 0, 0), gm.hero.transform.position);
        Assert.True(Shown("Right mouse button: special weapon"));
        Assert.True(fsm.states[1].gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void TutorState01_on_the_first_stage_points_at_the_nearest_allowed_car_until_the_hero_drives()
    {
        var gm = Playing();
        // first is a private static flag that keeps its value from an earlier test, so it is set
        // back to true by reflection; if the field is renamed, GetField returns null and this line
        // throws.
        typeof(TutorState01).GetField("first", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        // This car is nearer, at distance 2, but has levelAppearence 3 and is passed over; the
        // allowed car is 6 below the origin.
        EmptyCarAt(new Vector3(2, 0, 0)).GetComponent<EmptyCar>().levelAppearence = 3;
        var car = EmptyCarAt(new Vector3(0, -6, 0));
        var fsm = Machine<TutorialFSM>(typeof(TutorState01), typeof(EndGame));
        var state = State<TutorState01>(fsm);
        state.arrow = Make("Arrow");
        Seconds(0.5f);
        Assert.True(state.arrow.activeSelf);
        // The arrow stands 2 units from the origin toward the allowed car at (0, -6, 0), not
        // toward the nearer one at x = 2.
        Assert.Equal(new Vector3(0, -2, 0), state.arrow.transform.position);
        Seconds(0.6f);
        // By 1.1 s the hero's line asking for a car is on screen.
        Assert.True(Shown("I need a car!"));

        gm.GetHeroController().CheckEnterCar(car);
        Frames(2);
        Assert.False(state.arrow.activeSelf);
        Assert.True(fsm.states[1].gameObject.activeSelf);

        // Once per run: entered again, the step finishes at once.
        var again = Machine<TutorialFSM>(typeof(TutorState01), typeof(EndGame));
        Frames(1);
        Assert.True(again.states[1].gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void Hardcore_power_starts_from_stage_0_and_stage_selection_passes_at_once()
    {
        Settings();
        Manager();
        // Stage 3 is set so the reset to 0 on choosing hardcore is visible.
        StageManager.SetCurrentStageId(3);
        var fsm = Machine<StartGameFSM>(typeof(SelectGamePower), typeof(SelectStage), typeof(EndGame));
        var power = Power(fsm, 0.2f);
        var select = Stages(fsm);
        // One frame lets SelectGamePower enter before Power02 is called.
        Frames(1);
        power.Power02();
        Seconds(0.3f);
        Assert.Equal(GameSettings.EGameDifficulty.HARDCORE, GamerController.Session.Difficulty);
        // Hardcore starts at stage 0 and the stage panel is never shown; EndGame is reached within
        // 0.3 s of the 0.2 s fade.
        Assert.Equal(0, StageManager.CurrentStageId);
        Assert.False(select.stagePanel.activeSelf);
        Assert.True(fsm.states[2].gameObject.activeSelf);
        NoErrors();
    }
}
