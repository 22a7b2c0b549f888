// StartScene as the game holds it: the settings object with its GlobalParams, the menu's GameManager and
// scene starter, and the start menu's state machine (title -> power -> stage -> intro) with its UI.
using RenleTra;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the start scene object by object in code, wires up its menu and returns the menu's
/// buttons.
/// </summary>
public static class StartScene
{
    public const string Name = "StartScene";

    /// <summary>The menu's buttons, as the player sees them.</summary>
    public class Menu { public Button start, exit, normal, hardcore, stage; }

    /// <summary>
    /// Makes a node at path under parent carrying RectTransform, Image and Button, adds a child
    /// named "Text" with a Text component for the label, and returns the Button.
    /// </summary>
    static Button NewButton(Transform parent, string path)
    {
        var b = GameScene.Node(parent, path, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
        GameScene.Node(b.transform, "Text", typeof(Text));
        return b;
    }

    /// <summary>
    /// The state's object is made inactive and parented before AddComponent, so Unity runs the
    /// state's Awake and OnEnable only once something activates it, and the caller can fill its
    /// fields first.
    /// </summary>
    static T State<T>(Transform fsm, string name) where T : GameState
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.SetParent(fsm, false);
        return go.AddComponent<T>();
    }

    public static Menu Build(GlobalParams gp)
    {
        // Each object here follows the same order: deactivate, add components, assign fields,
        // reactivate, so that Awake and OnEnable already see the assigned values; reordering would
        // let them run with empty fields.
        var settings = new GameObject("GameSettings");
        settings.SetActive(false);
        var gs = settings.AddComponent<GameSettings>();
        gs.GlobalParams = gp;
        gs.local = GameScene.Asset<Localization>();
        settings.SetActive(true);

        var cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>().orthographicSize = 5f;
        new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();

        var gmGo = new GameObject("GameManager");
        gmGo.SetActive(false);
        var gm = gmGo.AddComponent<GameManager>();
        gm.skipAllReferences = true;
        gm.debugInfoType = GameManager.DebugInfoType.START_INFO;
        gmGo.SetActive(true);

        var starterGo = new GameObject("Starter");
        starterGo.SetActive(false);
        var starter = starterGo.AddComponent<Starter>();
        // gp and its soundManagerPrefab must both be non-null here, or Build throws before any
        // menu exists.
        starter.startPrefabs = new GameObject[] { gp.soundManagerPrefab.gameObject };
        starterGo.SetActive(true);

        // Sprites of the title, the loading screen and the intro; the intro's sound runs its length.
        var title = new GameObject("TitleScreen", typeof(SpriteRenderer));
        var loading = new GameObject("Loading", typeof(SpriteRenderer));
        var intro = new GameObject("Intro", typeof(SpriteRenderer));
        intro.SetActive(false);
        var introSound = intro.AddComponent<AudioSource>();
        introSound.playOnAwake = false;
        // 44100 * 12 samples at 44100 samples per second on one channel give a clip 12 seconds
        // long.
        introSound.clip = AudioClip.Create("intro", 44100 * 12, 1, 44100, false);

        var canvas = new GameObject("Canvas");
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();
        var ui = canvas.transform;
        var titleImage = GameScene.Node(ui, "TitleImage", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        var menu = new Menu { start = NewButton(ui, "BtnStart"), exit = NewButton(ui, "BtnExit") };
        var powerPanel = GameScene.Node(ui, "PowerPanel", typeof(RectTransform), typeof(Image));
        menu.normal = NewButton(powerPanel.transform, "Normal");
        menu.hardcore = NewButton(powerPanel.transform, "Hardcore");
        // Both panels start hidden, so at first only the title's Start and Exit buttons are shown.
        powerPanel.SetActive(false);
        var stagePanel = GameScene.Node(ui, "StagePanel", typeof(RectTransform), typeof(Image));
        menu.stage = NewButton(stagePanel.transform, "Stage1");
        // Stage1's button carries id 0, which its click hands on through PressStageButton2.
        menu.stage.gameObject.AddComponent<StageButton>().id = 0;
        stagePanel.SetActive(false);

        var fsmGo = new GameObject("StartGameFSM");
        // The machine stays inactive while its states and button listeners are attached;
        // activating it last means its Awake and OnEnable find all four states already listed.
        fsmGo.SetActive(false);
        var fsm = fsmGo.AddComponent<StartGameFSM>();
        var titleState = State<StartGameState>(fsmGo.transform, "Title");
        titleState.titleScreen = title;
        titleState.BtnStart = menu.start.gameObject;
        titleState.BtnExit = menu.exit.gameObject;
        titleState.titleImage = titleImage;
        titleState.fadeInTime = titleState.fadeOutTime = 0.5f;
        var power = State<SelectGamePower>(fsmGo.transform, "Power");
        power.powerPanel = powerPanel;
        power.fadeInTime = power.fadeOutTime = 0.5f;
        var stage = State<SelectStage>(fsmGo.transform, "Stage");
        stage.stagePanel = stagePanel;
        var introState = State<IntroPlayer>(fsmGo.transform, "Intro");
        introState.intro = intro;
        introState.loadingImage = loading;
        // The states are listed in the menu's order: title, power, stage, intro.
        fsm.states.AddRange(new GameState[] { titleState, power, stage, introState });

        // The buttons' On Click lists.
        menu.start.onClick.AddListener(titleState.Begin);
        menu.exit.onClick.AddListener(titleState.Exit);
        menu.normal.onClick.AddListener(power.Power01);
        menu.hardcore.onClick.AddListener(power.Power02);
        var stageButton = menu.stage.GetComponent<StageButton>();
        // The StageButton is looked up once and captured, so every click passes the same component
        // to the stage state.
        menu.stage.onClick.AddListener(() => stage.PressStageButton2(stageButton));
        fsmGo.SetActive(true);
        // The returned buttons let a caller drive the menu by invoking their onClick events.
        return menu;
    }
}
