// Tests of the "core" area: singletons, settings, localisation, sound, session, data assets and their helpers.
using System.IO;
using System.Reflection;
using RenleTra;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CoreTests : EngineTest
{
    static Camera MainCamera(Vector3 pos = default(Vector3))
    {
        var cam = Make<Camera>("Main Camera", pos);
        cam.tag = "MainCamera";
        cam.orthographicSize = 5f;
        return cam;
    }

    static T Asset<T>(string json) where T : ScriptableObject
    {
        var a = ScriptableObject.CreateInstance<T>();
        JsonUtility.FromJsonOverwrite(json, a);
        return a;
    }

    // ---- singletons ----

    [Fact]
    public void SingletonIsMadeOnFirstUseKeptAcrossLoadsAndForgottenWhenDestroyed()
    {
        var first = Singleton<DebugManager>.Instance;
        Assert.Same(first, DebugManager.Instance);
        SceneManager.LoadScene("Other");
        Frames(1);
        Assert.Same(first, DebugManager.Instance);
        Make<DebugManager>("Second");
        Frames(1);
        Assert.Single(Object.FindObjectsOfType<DebugManager>());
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
        ps.SendMessage("OnSignal");
        var src = ps.GetComponent<AudioSource>();
        Assert.True(src.isPlaying);
        Assert.Same(ps.sound, src.clip);
    }

    [Fact]
    public void RichTextHelpersWrapTheMessage()
    {
        Assert.Equal("<b><color=red>hit</color></b>", "hit".Colored(Colors.red).Bold());
        Assert.Equal("<i><size=14>x</size></i>", "x".Sized(14).Italics());
    }

    [Fact]
    public void LevelUpTableListAttributeCarriesHeaderHeight()
    {
        var list = typeof(LevelUpTable).GetField("table", BindingFlags.NonPublic | BindingFlags.Instance).GetCustomAttribute<ListAttribute>();
        Assert.Equal(("table", "Level", 1, 20f), (list.listName, list.elementName, list.firstNumber, list.headerHeight));
    }

    [Fact]
    public void LevelUpTableGivesExpByLevelAndLevelByExp()
    {
        var t = Asset<LevelUpTable>("{\"table\":[0,100,200,400]}");
        Assert.Equal(200, t.GetExpByLevel(2));
        Assert.Equal(2, t.GetLevelByExp(250));
        Assert.Equal(0, t.GetLevelByExp(5000));
        Assert.Equal(4, t.LevelsCount);
    }

    [Fact]
    public void ActorDataSurvivesASceneLoad()
    {
        var actor = Make<ActorData>("HeroData");
        var other = Make("Level");
        SceneManager.LoadScene("GlobalMap");
        Frames(2);
        Assert.True(actor != null);
        Assert.True(other == null);
    }

    [Fact]
    public void OrthographicBoundsFollowScreenAspect()
    {
        Screen.SetResolution(1600, 800, false);
        var b = MainCamera(new Vector3(3, 4, -10)).OrthographicBounds();
        Assert.Equal(new Vector3(3, 4, -10), b.center);
        Assert.Equal(new Vector3(20, 10, 0), b.size);
    }

    [Fact]
    public void GameEventsReachTheirSubscribers()
    {
        int shots = 0, picks = 0;
        GameEvents.onHeroShoot += () => shots++;
        GameEvents.onPickupWeapon = () => picks++;
        GameEvents.PublishHeroShoot();
        GameEvents.PublishPickupWeapon();
        GameEvents.PublishHeroDeath();
        Assert.Equal((1, 1), (shots, picks));
        GameEvents.onPickupWeapon = null;
    }

    [Fact]
    public void LerpValueRampsToMaxThenBackToZero()
    {
        var lv = new LerpValue { maxLerpValue = 10, timeToMax = 1 };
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
    public void SpeedValueRampsUpAndFreezesOnStop()
    {
        var sv = new SpeedValue { maxValue = 10, speed = 5, speedDown = 20 };
        sv.StartSpeed();
        for (int i = 0; i < 60; i++) { EngineLoop.Step(1f / 60f); sv.UpdateValue(); }
        Assert.InRange(sv.CurValue, 4.9f, 5.1f);
        sv.StopEnd();
        for (int i = 0; i < 60; i++) { EngineLoop.Step(1f / 60f); sv.UpdateValue(); }
        Assert.InRange(sv.CurValue, 4.9f, 5.1f);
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
        var on = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        var off = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        var a = Make("MuteA", default, typeof(Image)).AddComponent<SoundMute>();
        var b = Make("MuteB", default, typeof(Image)).AddComponent<SoundMute>();
        a.originalSprite = b.originalSprite = on;
        a.pressedSprite = b.pressedSprite = off;
        Frames(1);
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
        win.ButtonClick(0);
        Input.SetKey(KeyCode.JoystickButton2, true);
        Frames(1);
        Assert.Equal("JoystickButton2", label.text);
    }

    // ---- localisation ----

    [Fact]
    public void LocalizManagerReadsTheShippedLanguageFile()
    {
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
    }

    [Fact]
    public void LocalizationAssetFindsLoadHints()
    {
        var local = Asset<Localization>("{\"loadhints\":{\"hints\":[{\"id_txt\":\"h1\",\"value_txt\":\"Drive fast\"}]}}");
        Assert.Equal("Drive fast", local.FindHintValue("h1"));
        Assert.Equal(string.Empty, local.FindHintValue("h2"));
    }
}
