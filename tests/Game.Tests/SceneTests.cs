using RenleTra;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class SceneTests : EngineTest
{
    [Fact]
    public void BlinkText_fades_text_down_and_back_up()
    {
        var text = Make<Text>("Label");
        text.gameObject.SetActive(false);
        var blink = text.gameObject.AddComponent<BlinkText>();
        blink.fadeDuration = 0.5f;
        blink.minAlpha = 0.2f;
        text.gameObject.SetActive(true);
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
        Seconds(0.6f);
        Assert.Equal(1, calls);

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
        Build<TestCursor>("Cursor", c => { c.cursorTexture = new Texture2D(8, 8); c.cursorTexture2 = second; c.cursor = TestCursor.CursorTexture.TEXTURE_2; c.testType = TestCursor.TestType.FORCE_SOFTWARE; });
        Assert.Same(second, Cursor.CurrentTexture);
        Assert.Equal(new Vector2(16, 16), Cursor.CurrentHotspot);
        Assert.Equal(CursorMode.ForceSoftware, Cursor.CurrentMode);
    }
}

public class SceneProbe : EngineTest
{
    [Fact]
    public void Probe()
    {
        var gm = GameScene.Run();
        Seconds(3f);
        Assert.True(gm.hud.gameObject.activeSelf);
        Assert.True(gm.GetHeroController().IsInited);
        System.IO.File.WriteAllLines("/tmp/scene_probe.txt", Logs); System.IO.File.WriteAllLines("/tmp/scene_err.txt", Errors);
        Assert.True(gm.Inited);
        NoErrors();
    }
}
