// Tests of the "small" area: the ZenriVex UI kit, signals and triggers, IXRIRIO switches, small actions and test scripts.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IXRIRIO;
using RenleTra;
using RenleTra.Effects;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using ZenriVex;

/// <summary>
/// Tests for the ZenriVex UI kit, signal senders and trigger zones, IXRIRIO switches and small
/// behaviours. Each test builds its objects with the base class helpers, runs frames or seconds of
/// play, then checks the outcome. A destroyed receiver is the usual sign that a signal arrived.
/// </summary>
public class SmallTests : EngineTest
{
    // A signal receiver as scenes hold it: DestroyObject (not auto) destroys itself on OnSignal.
    static GameObject Receiver(string name)
    {
        // autoDestroy is off, so the object goes only when a signal reaches it; tests then check
        // `x == null`, which Unity's equality reports as true for a destroyed object.
        var go = Make(name, default, typeof(DestroyObject));
        go.GetComponent<DestroyObject>().autoDestroy = false;
        return go;
    }

    /// <summary>
    /// Every receiver gets the same delay. With no receivers the array is empty, which fills sender
    /// slots a test does not use.
    /// </summary>
    static SignalSender Signals(GameObject[] receivers, float delay) =>
        new SignalSender { receivers = receivers.Select(r => new ReceiverItem { receiver = r, delay = delay }).ToArray() };

    static SignalSender Signals(params GameObject[] receivers) => Signals(receivers, 0f);

    // A solid body (collider and rigidbody) with a tag, as the player or a crate is.
    static GameObject Body(string name, string tag, Vector3 pos)
    {
        // The Rigidbody2D is needed because 2D trigger callbacks need a rigidbody on at least one
        // side of the contact; the zones below have none.
        var go = Make(name, pos, typeof(BoxCollider2D), typeof(Rigidbody2D));
        go.tag = tag;
        return go;
    }

    static T Zone<T>(Vector3 pos) where T : Component
    {
        var go = Make("Zone", pos, typeof(BoxCollider2D));
        // As a trigger, the zone lets bodies pass through and raises enter and exit callbacks
        // instead of colliding.
        go.GetComponent<BoxCollider2D>().isTrigger = true;
        return go.AddComponent<T>();
    }

    static Camera MainCamera()
    {
        // It is placed at z -10 so it looks at objects on the z = 0 plane. The "MainCamera" tag
        // lets Camera.main find it for the visibility and mouse-aim tests.
        var cam = Make<Camera>("Main Camera", new Vector3(0, 0, -10));
        cam.tag = "MainCamera";
        return cam;
    }

    static SpriteRenderer Sprite(GameObject go)
    {
        var sr = go.AddComponent<SpriteRenderer>();
        // A real sprite gives the renderer bounds and a material, which the visibility checks and
        // material-colour assertions rely on.
        sr.sprite = UnityEngine.Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(8, 8));
        return sr;
    }

    static GameObject UI(string name, GameObject parent, params System.Type[] components)
    {
        // With no parent the object becomes a standalone prefab for the menu to copy; otherwise it
        // is a child. The RectTransform is added before the other components so the UI components
        // sit on it.
        var go = parent == null ? EngineLoop.NewPrefab(name) : Child(parent, name);
        go.AddComponent<RectTransform>();
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    static void Pointer(GameObject go, bool enter)
    {
        // The event goes straight to the object's handlers through ExecuteEvents, with no raycast,
        // so no layout or input module is needed.
        var data = new PointerEventData(EventSystem.current);
        if (enter) ExecuteEvents.Execute(go, data, ExecuteEvents.pointerEnterHandler);
        else ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
    }

    // ---- ZenriVex UI kit ----

    [Fact]
    public void PMenuBuildsItemsRunsTheClickedOneAndCloses()
    {
        var canvas = Make<Canvas>("Canvas");
        var menu = new GameObject("Menu");
        // The menu starts inactive; ShowMenu turns it on, and the end of the test checks that
        // closing turns it off again.
        menu.SetActive(false);
        var pm = menu.AddComponent<PMenu>();
        pm.canvas = canvas;
        pm.btnPanelprefab = UI("Panel", null, typeof(Image));
        var btn = UI("Button", null, typeof(Image), typeof(Button), typeof(PTooltipComponent));
        UI("Text", btn, typeof(Text));
        pm.btnPrefab = btn.GetComponent<Button>();
        pm.captionPrefab = UI("Caption", null, typeof(Text)).GetComponent<Text>();
        pm.tooltipObjectPrefab = UI("TooltipPanel", null, typeof(Image));
        UI("Text", pm.tooltipObjectPrefab, typeof(Text));
        pm.fadeout_speed = 0.2f;
        var ran = new List<string>();
        foreach (var (n, tag) in new[] { ("Play", 1), ("Quit", 2) })
        {
            // Only Quit (tag 2) is a closing item, so clicking it must both run its listener and
            // start the fade-out.
            var item = new PMenu.MenuItem { item_name = n, item_tag = tag, tooltip_txt = n + " tip", close_item = tag == 2, recivers = new UnityEvent() };
            item.recivers.AddListener(() => ran.Add(n));
            pm.menu_items.Add(item);
        }
        // An input item has no prefab here: it is left out and the rest is built.
        pm.menu_items.Add(new PMenu.MenuItem { item_type = PMenu.MenuItem.ItemType.INPUT_TEXT, item_name = "Name" });
        int pressed = 0;
        // The callback receives the tag of the clicked item, which is checked as 2 after clicking
        // Quit.
        pm.ShowMenu("Main", t => pressed = t);
        Frames(1);

        // The built panel is named "BtnPanel" under the canvas, and its first Text is the caption
        // passed to ShowMenu.
        var panel = canvas.transform.Find("BtnPanel");
        Assert.Equal("Main", panel.GetComponentInChildren<Text>().text);
        var quit = panel.Find("Quit");
        Assert.Equal("Quit", quit.Find("Text").GetComponent<Text>().text);
        // Quit is the second built item, and the test expects it at a y of -50.
        Assert.Equal(-50f, ((RectTransform)quit).anchoredPosition.y);
        // Hovering an item shows a shared "Tooltip" object under the canvas with that item's
        // tooltip_txt.
        Pointer(quit.gameObject, true);
        var tooltip = canvas.transform.Find("Tooltip");
        Assert.True(tooltip.gameObject.activeSelf);
        Assert.Equal("Quit tip", tooltip.Find("Text").GetComponent<Text>().text);

        // The flag is set as if the pointer were over the menu; closing must clear it, which is
        // checked at the end.
        PMouseOver.SetOverUI(true);
        quit.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(new[] { "Quit" }, ran);
        Assert.Equal(2, pressed);
        // With fadeout_speed 0.2 the panel is part-faded after 0.2 s (alpha 0.2–0.8). After
        // another 0.3 s the panel and tooltip are destroyed and the menu is inactive.
        Seconds(0.2f);
        Assert.InRange(panel.GetComponent<CanvasRenderer>().GetAlpha(), 0.2f, 0.8f);
        Seconds(0.3f);
        Assert.True(panel == null && tooltip == null);
        Assert.False(menu.activeSelf);
        Assert.False(PMouseOver.IsOverUI());
        NoErrors();
    }

    [Fact]
    public void PManagerShowsCanvasKeepsItselfAndSpawnsHero()
    {
        // The static is cleared so an instance left by an earlier test does not make this one the
        // duplicate.
        PManager.instance = null;
        var canvas = Make<Canvas>("Canvas");
        canvas.gameObject.SetActive(false);
        // The manager is built at (3,4,0), but the assertions expect it to move itself to the
        // origin, turn the inactive canvas on and spawn a clone of heroPrefab.
        var pm = Build<PManager>("GameSetting", m => { m.canvas = canvas; m.heroPrefab = EngineLoop.NewPrefab("Hero"); }, new Vector3(3, 4, 0));
        var go = pm.gameObject;
        Assert.True(pm.canvas.gameObject.activeSelf);
        Assert.Same(pm, PManager.instance);
        Assert.Equal(Vector3.zero, go.transform.position);
        Assert.Equal("Hero(Clone)", pm.Hero.name);
        // Loading another scene and running a frame checks that the manager outlives the scene
        // change.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Next");
        Frames(1);
        Assert.True(pm != null);
        // The next scene's own manager is the duplicate that goes.
        var second = Build<PManager>("GameSetting", m => m.canvas = Make<Canvas>("Canvas2"));
        Assert.True(pm != null && second == null);
        Assert.Same(pm, PManager.instance);
        NoErrors();
    }

    [Fact]
    public void PButtonSetsLabelAndSignalsOnPress()
    {
        var door = Receiver("Door");
        // runInAwake makes the button copy txt into its child Text during Awake; PressButton then
        // sends recivers, so the door is gone one frame later.
        var pb = Build<PButton>("Btn", b => { Child(b.gameObject, "Label", typeof(Text)); b.txt = "Open"; b.runInAwake = true; b.recivers = Signals(door); });
        var go = pb.gameObject;
        Assert.Equal("Open", go.GetComponentInChildren<Text>().text);
        pb.PressButton(7);
        Frames(1);
        Assert.True(door == null);
    }

    [Fact]
    public void PMsgShowsTextThenDestroysItself()
    {
        Text text = null;
        var go = Build<PMsg>("Msg", m =>
        {
            text = Child(m.gameObject, "Text", typeof(Text)).GetComponent<Text>();
            // destroyTime is 1 s, so the message still exists at 0.9 s and is gone at 1.1 s.
            m.msg = "Saved"; m.destroyTime = 1f; m.runInAwake = true;
        }).gameObject;
        Assert.Equal("Saved", text.text);
        Seconds(0.9f);
        Assert.True(go != null);
        Seconds(0.2f);
        Assert.True(go == null);
    }

    [Fact]
    public void TooltipShowsOnHoverAndHidesOnExit()
    {
        var tip = Make("Tooltip");
        var text = Child(tip, "Text", typeof(Text)).GetComponent<Text>();
        tip.SetActive(false);
        var item = Make<PTooltipComponent>("Item");
        // SetMsgText binds the tip object and its Text to this item; enter then shows them and
        // exit hides them.
        item.SetMsgText("Buy a gun", tip, text);
        Pointer(item.gameObject, true);
        Assert.True(tip.activeSelf);
        Assert.Equal("Buy a gun", text.text);
        Pointer(item.gameObject, false);
        Assert.False(tip.activeSelf);
    }

    [Fact]
    public void PMouseOverFlagFollowsThePointer()
    {
        // IsOverUI is static, so one panel's enter and exit drive it directly.
        var go = Make<PMouseOver>("Panel").gameObject;
        Pointer(go, true);
        Assert.True(PMouseOver.IsOverUI());
        Pointer(go, false);
        Assert.False(PMouseOver.IsOverUI());
    }

    [Fact]
    public void PHeroMovesWithAxesAndTurnsToMouse()
    {
        MainCamera();
        var hero = Make("Hero", default, typeof(Rigidbody2D), typeof(PHeroController));
        var rb = hero.GetComponent<Rigidbody2D>();
        // The mouse is 100 px right of the screen centre, where the hero stands. After 3 s the
        // hero is expected to have turned to about 90° (85–90.01).
        Input.SetMousePosition(new Vector3(Screen.width / 2f + 100, Screen.height / 2f, 0));
        Seconds(3f);
        Assert.InRange(hero.transform.eulerAngles.z, 85f, 90.01f);
        Input.SetAxis("Horizontal", 1);
        Input.SetAxis("Vertical", 1);
        Frames(1);
        // With both axes at 1 the speed is still 2 and the components are equal (about 1.414
        // each), so diagonal movement is no faster than straight movement.
        Assert.Equal(2f, rb.velocity.magnitude, 3);
        Assert.Equal(rb.velocity.x, rb.velocity.y);
        Input.SetAxis("Horizontal", 0);
        Input.SetAxis("Vertical", 0);
        Frames(1);
        // Releasing the axes must stop the body at once, with no drift left.
        Assert.Equal(Vector2.zero, rb.velocity);
    }

    [Fact]
    public void PExtensionsSetAReturnsTheColourWithNewAlpha()
    {
        Color c = Color.red;
        // Red with alpha 0.25 in place of its original alpha of 1.
        Assert.Equal(new Color(1, 0, 0, 0.25f), c.SetA(0.25f));
    }

    // ---- signals and triggers ----

    [Fact]
    public void SignalSenderReachesReceiversAfterTheirDelay()
    {
        var a = Receiver("A");
        var sender = Make<Trigger2DOnTag>("Sender");
        // With a 0.5 s delay the receiver is still there at 0.4 s and gone by 0.6 s.
        var signals = Signals(new[] { a }, 0.5f);
        signals.SendSignals(sender);
        Seconds(0.4f);
        Assert.True(a != null);
        Seconds(0.2f);
        Assert.True(a == null);
    }

    [Fact]
    public void SignalSenderOnlyOnceFiresTheFirstTimeOnly()
    {
        var sender = Make<Trigger2DOnTag>("Sender");
        var signals = Signals(Receiver("A"));
        // After the first send, the receiver is swapped for B; onlyOnce must block the second
        // send, so B survives.
        signals.onlyOnce = true;
        signals.SendSignals(sender);
        Frames(1);
        var b = Receiver("B");
        signals.receivers[0].receiver = b;
        signals.SendSignals(sender);
        Frames(1);
        Assert.True(b != null);
    }

    [Fact]
    public void Trigger2DOnTagSignalsForItsTagOnly()
    {
        var enter = Receiver("Enter");
        var exit = Receiver("Exit");
        var zone = Zone<Trigger2DOnTag>(Vector3.zero);
        zone.enterSignals = Signals(enter);
        zone.exitSignals = Signals(exit);
        // The zone's tag is left at its default. An "Enemy" body changes nothing, while a "Player"
        // body fires enter only. Moving it 10 units away fires exit.
        var enemy = Body("Enemy", "Enemy", Vector3.zero);
        Frames(2);
        Assert.True(enter != null);
        var player = Body("Player", "Player", Vector3.zero);
        Frames(2);
        Assert.True(enter == null && exit != null);
        player.transform.position = new Vector3(10, 0, 0);
        Frames(2);
        Assert.True(exit == null);
    }

    [Fact]
    public void Trigger2DOnNameSignalsForItsNameOnly()
    {
        var enter = Receiver("Enter");
        var zone = Zone<Trigger2DOnName>(Vector3.zero);
        zone.colliderName = "Hero";
        zone.enterSignals = Signals(enter);
        zone.exitSignals = Signals();
        // The match is on the object's name, not its tag, so the "Player"-tagged body is ignored
        // and the untagged "Hero" fires enter.
        Body("Player", "Player", Vector3.zero);
        Frames(2);
        Assert.True(enter != null);
        Body("Hero", "Untagged", Vector3.zero);
        Frames(2);
        Assert.True(enter == null);
    }

    [Fact]
    public void TriggerOnTagRaisesEventsForSolidTaggedBodies()
    {
        var zone = Zone<TriggerOnTag>(Vector3.zero);
        zone.triggerTag = "Player";
        var log = new List<string>();
        zone.eventsOnEnter = new UnityEvent();
        zone.eventsOnStay = new UnityEvent();
        zone.eventsOnExit = new UnityEvent();
        zone.eventsOnEnter.AddListener(() => log.Add("enter"));
        zone.eventsOnStay.AddListener(() => log.Add("stay"));
        zone.eventsOnExit.AddListener(() => log.Add("exit"));
        Body("Enemy", "Enemy", Vector3.zero);
        // A Player-tagged body whose collider is itself a trigger must not count; only solid
        // bodies with the tag do.
        Body("Sensor", "Player", Vector3.zero).GetComponent<BoxCollider2D>().isTrigger = true;
        Frames(3);
        Assert.Empty(log);
        var player = Body("Player", "Player", Vector3.zero);
        Frames(3);
        player.transform.position = new Vector3(10, 0, 0);
        Frames(2);
        // Over three frames inside, the expected order is enter, two stays, then exit once the
        // player is moved away.
        Assert.Equal(new[] { "enter", "stay", "stay", "exit" }, log);
    }

    [Fact]
    public void BecameVisibleSignalsOnEnteringAndLeavingTheView()
    {
        MainCamera();
        var shown = Receiver("Shown");
        var hidden = Receiver("Hidden");
        // It starts at x 50, outside the view of the camera at the origin, so no visible signal
        // fires until it is moved to the origin. Moving it back fires the invisible signal.
        var go = Make("Thing", new Vector3(50, 0, 0));
        Sprite(go);
        var bv = go.AddComponent<BecameVisible>();
        bv.onVisibleSignals = Signals(shown);
        bv.onInvisibleSignals = Signals(hidden);
        Frames(2);
        Assert.True(shown != null);
        go.transform.position = Vector3.zero;
        Frames(2);
        Assert.True(shown == null && hidden != null);
        go.transform.position = new Vector3(50, 0, 0);
        Frames(2);
        Assert.True(hidden == null);
    }

    [Fact]
    public void ButtonAPressCallsTheSignalMethodsOfItsReceivers()
    {
        var button = Zone<ButtonA>(Vector3.zero);
        var door = Make<Door>("Door");
        var latch = Make<SignalLatch>("Latch");
        // Receivers are named by target and method. Door's own Open and the latch's [Signal] Open
        // are both expected to run when the untagged ball lands on the button, with no "not found"
        // log.
        button.onPress.receivers.Add(new Signal.Receiver { target = door, method = "Open" });
        button.onPress.receivers.Add(new Signal.Receiver { target = latch, method = "Open" });
        Body("Ball", "Untagged", Vector3.zero);
        Frames(2);
        Assert.Same(button, latch.pressedBy);
        NoErrors();
        Assert.DoesNotContain(Logs, l => l.Contains("not found"));
    }

    /// <summary>
    /// It records which ButtonA pressed it, showing that the pressing button is passed as the
    /// signal argument.
    /// </summary>
    class SignalLatch : MonoBehaviour
    {
        public ButtonA pressedBy;
        [Signal] void Open(ButtonA b) => pressedBy = b;
    }

    // ---- IXRIRIO switches ----

    static T Switch<T>(out GameObject on, out GameObject off, out GameObject onSignal) where T : SwitchPanel
    {
        // The switch starts off: "On" hidden, "Off" shown at y 1. Only onSignals has a receiver,
        // so its destruction shows the switch turned on.
        var sw = Zone<T>(Vector3.zero);
        on = Make("On");
        on.SetActive(false);
        off = Make("Off", new Vector3(0, 1, 0));
        sw.onObject = on;
        sw.offObject = off;
        onSignal = Receiver("OnSignal");
        sw.onSignals = Signals(onSignal);
        sw.offSignals = Signals();
        sw.enterSignals = Signals();
        sw.exitSignals = Signals();
        return sw;
    }

    [Fact]
    public void SwitchPanelTogglesWhenThePlayerInsideReleasesFire()
    {
        // The toggle happens on releasing Fire1 while the player is inside. The on signal removes
        // its receiver one frame later, and a second press and release toggles back.
        var sw = Switch<SwitchPanel>(out var on, out var off, out var onSignal);
        Body("Player", "Player", Vector3.zero);
        Frames(2);
        Input.SetButton("Fire1", true);
        Frames(1);
        Input.SetButton("Fire1", false);
        Frames(1);
        Assert.True(sw.onState && on.activeSelf && !off.activeSelf);
        Frames(1);
        Assert.True(onSignal == null);
        Input.SetButton("Fire1", true);
        Frames(1);
        Input.SetButton("Fire1", false);
        Frames(1);
        Assert.True(!sw.onState && !on.activeSelf && off.activeSelf);
    }

    [Fact]
    public void SwitchPanelIgnoresFireWhenNoPlayerIsInside()
    {
        var sw = Switch<SwitchPanel>(out var on, out _, out _);
        // An untagged crate inside does not enable Fire1, so the switch stays off.
        Body("Crate", "Untagged", Vector3.zero);
        Frames(2);
        Input.SetButton("Fire1", true);
        Frames(1);
        Input.SetButton("Fire1", false);
        Frames(1);
        Assert.False(sw.onState || on.activeSelf);
    }

    [Fact]
    public void SwitchPhysButtonPressesUnderAnyBodyAndReleases()
    {
        var sw = Switch<SwitchPhysButton>(out var on, out var off, out var onSignal);
        // buttonDist moves the "Off" object from y 1 toward 0.5 under any body. At 0.5 s it is
        // still moving and unpressed. By 1.1 s it is near 0.5, switched on, and the signal has
        // been sent.
        sw.buttonDist = new Vector2(0, -0.5f);
        var crate = Body("Crate", "Untagged", Vector3.zero);
        Seconds(0.5f);
        Assert.True(off.transform.position.y < 1f && off.activeSelf);
        Seconds(0.6f);
        Assert.InRange(off.transform.position.y, 0.45f, 0.55f);
        Assert.True(on.activeSelf && !off.activeSelf && onSignal == null);
        // Once the crate leaves, the off state returns within two frames, and the button rises
        // back to about y 1 over 1.1 s.
        crate.transform.position = new Vector3(10, 0, 0);
        Frames(2);
        Assert.True(!on.activeSelf && off.activeSelf);
        Seconds(1.1f);
        Assert.InRange(off.transform.position.y, 0.95f, 1.05f);
    }

    // ---- small actions and visuals ----

    [Fact]
    public void AxisVariationOscillatesAroundItsStart()
    {
        // It starts at (1,1,0) with a y amplitude of 2 and a speed of 2, and after the first frame
        // it is still at y 1.
        var av = Build<AxisVariation>("Float", a => { a.amplitude = new Vector3(0, 2, 0); a.speed = 2; }, new Vector3(1, 1, 0));
        Frames(1);
        Assert.Equal(1f, av.transform.localPosition.y, 3);
        Frames(15);
        // 2·15/60 = 0.5 and sin(π + 0.5) ≈ -0.479, so y ≈ 1 - 0.959 ≈ 0.041.
        Assert.Equal(1f + 2f * Mathf.Sin(Mathf.PI + 2f * 15f / 60f), av.transform.localPosition.y, 3);
    }

    [Fact]
    public void TextureOffsetScrollsAndSetGridTiles()
    {
        var go = Make("Water");
        var sr = Sprite(go);
        go.AddComponent<TextureOffset>();
        var grid = go.AddComponent<SetGrid>();
        grid.X = 3;
        grid.Y = 2;
        // SetGrid sets the tiling to (3,2), and TextureOffset at its default rate moves the offset
        // about 0.25 in both x and y each second.
        Seconds(1f);
        Assert.Equal(new Vector2(3, 2), sr.material.mainTextureScale);
        Assert.InRange(sr.material.mainTextureOffset.x, 0.23f, 0.26f);
        Assert.Equal(sr.material.mainTextureOffset.x, sr.material.mainTextureOffset.y);
    }

    [Fact]
    public void WaypointNodeSwitchesItsColliderOffInPlay()
    {
        // The node's collider is expected to be off after the first frame of play.
        var node = Make("Node", default, typeof(Collider), typeof(WaypointNode));
        Frames(1);
        Assert.False(node.GetComponent<Collider>().enabled);
    }

    [Fact]
    public void ObjectRotatorSpinsOnlyWhileVisible()
    {
        MainCamera();
        var go = Make("Rock");
        Sprite(go);
        go.AddComponent<ObjectRotator>().speeds = new Vector3(0, 0, 90);
        // At 90°/s for 0.5 s the rock is at 45°. Once it is moved out of view it stops turning and
        // disables itself.
        Seconds(0.5f);
        Assert.Equal(45f, go.transform.eulerAngles.z, 0);
        go.transform.position = new Vector3(50, 0, 0);
        Frames(2);
        float z = go.transform.eulerAngles.z;
        Seconds(0.5f);
        Assert.Equal(z, go.transform.eulerAngles.z);
        Assert.False(go.GetComponent<ObjectRotator>().enabled);
    }

    [Fact]
    public void ObjectPhysRotatorSpinsWithinItsTorqueRange()
    {
        var go = Make("Debris", default, typeof(Rigidbody2D));
        // Torques gives a 5–10 range, and after three frames the body is expected to have some
        // angular velocity.
        go.AddComponent<ObjectPhysRotator>().Torques = new Vector2(5, 10);
        Frames(3);
        Assert.NotEqual(0f, go.GetComponent<Rigidbody2D>().angularVelocity);
    }

    [Fact]
    public void RandomSpriteColorPicksFromItsList()
    {
        var colors = new List<Color> { Color.red, Color.green };
        var rc = Build<RandomSpriteColor>("Blob", r => { Sprite(r.gameObject); r.colors = colors; });
        Assert.Contains(rc.GetComponent<Renderer>().material.color, colors);
    }

    [Fact]
    public void ConstRotationSetsItsAnglesAndRunsTheAnimatorFor2s()
    {
        // "angles" is a private field, so it is set through reflection. The Animator starts
        // disabled, is turned on after the rotation is set, and is off again after 2 s.
        var fx = Build<ConstRotation>("Blood", c => Set(c, "angles", new Vector3(0, 0, 45)));
        var anim = fx.gameObject.AddComponent<Animator>();
        anim.enabled = false;
        Frames(2);
        Assert.Equal(45f, fx.transform.eulerAngles.z, 3);
        Assert.True(anim.enabled);
        Seconds(2.1f);
        Assert.False(anim.enabled);
        NoErrors();
    }

    [Fact]
    public void ConstRotationSkipsCopiesThePoolMakesAhead()
    {
        // The flag is raised only while the object is created, as the pool does when it makes
        // copies ahead of time. Such a copy keeps its rotation at 0.
        TrashManRecycleBin.Allocated = true;
        var fx = Build<ConstRotation>("Blood", c => Set(c, "angles", new Vector3(0, 0, 45)));
        TrashManRecycleBin.Allocated = false;
        Frames(2);
        Assert.Equal(0f, fx.transform.eulerAngles.z);
        NoErrors();
    }

    [Fact]
    public void MoveAroundCircleOrbitsFromItsStartAndFollowsAMovingCentre()
    {
        // It starts on top of its circle at (0,2,0) with radius 2 and speed 1. After 1 s it is
        // expected 0.5 rad along, at (2 sin 0.5, 2 cos 0.5) ≈ (0.959, 1.755).
        var orbit = Build<MoveAroundCircle>("Moon", m => { m.rad = 2; m.speed = 1; m.useCorrection = true; }, new Vector3(0, 2, 0));
        Seconds(1f);
        Assert.True(Vector3.Distance(new Vector3(2 * Mathf.Sin(0.5f), 2 * Mathf.Cos(0.5f), 0), orbit.transform.position) < 0.01f);
        // After a moving centre is assigned, one frame puts it back at radius 2 from that centre
        // at (10,0,0).
        orbit.dinamicCenter = Make("Planet", new Vector3(10, 0, 0)).transform;
        Frames(1);
        Assert.Equal(2f, Vector3.Distance(new Vector3(10, 0, 0), orbit.transform.position), 3);
    }

    /// <summary>
    /// It writes private instance fields only. If the name does not match, GetField returns null
    /// and the call throws.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);

    // ---- test / demo scripts ----

    [Fact]
    public void UseActionsReplacesTestActionsHello()
    {
        var ta = Make<TestActions>("TestActions");
        var ua = Make<UseActions>("Use");
        ua.testActionsObject = ta.gameObject;
        // Within 2.1 s each replacement message is logged twice, and the original "Hello" never
        // appears.
        Seconds(2.1f);
        Assert.Equal(2, Logs.Count(l => l == "Hello from use"));
        Assert.Equal(2, Logs.Count(l => l == "Hello2"));
        Assert.DoesNotContain("Hello", Logs);
        NoErrors();
    }

    [Fact]
    public void TestLerpsMovesTheThrottleAtItsRate()
    {
        var tl = Make<TestLerps>("Lerps");
        Seconds(2f);
        // "_trottle" is private, so it is read through reflection. After 2 s it is expected near
        // 10.
        var throttle = (float)typeof(TestLerps).GetField("_trottle", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tl);
        Assert.InRange(throttle, 9.8f, 10.01f);
        NoErrors();
    }

    [Fact]
    public void TestProfilePrintsItsSectionsOnQuit()
    {
        Make<TestProfile>("Profile");
        Frames(2);
        Assert.Contains("2 + 2 = 4", Logs);
        // Quitting must log the profiler report as the last line, with both the "Game:" and
        // "Start:" sections.
        Application.Quit();
        var report = Logs.Last();
        Assert.Contains("Game:", report);
        Assert.Contains("Start:", report);
    }
}
