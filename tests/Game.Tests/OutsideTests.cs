/*
 * Tests for the test-scene stubs: distribution scripts that draw a bar graph, the path grid's
 * spawn checks, three path-following enemy AIs and a joystick tester. Map makes wall boxes and
 * then the Pathfinder2D over (-10,-6)..(10,6); Hunter prepares settings, a session, an inactive
 * GameManager holding the hero, and an enemy prefab carrying the AI under test. Each AI test
 * builds its map first, makes or spawns the chaser, and then steps frames or seconds while
 * checking positions. CrossesWall scans every frame, so a pass through the wall between checks at
 * the end still fails the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenleTra;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs of the "stubs" area: the distribution test scripts, the path-following AIs and the path grid checks.
public class OutsideTests : EngineTest
{
    // Bar counts of a script's "Graph" child, by bar x (height = count + 1).
    static Dictionary<float, float> Bars(Component script)
    {
        // Each child of "Graph" is one bar; its x position is the value and its y scale minus one
        // is the count, so a bar scaled 5 high stands for 4 rolls. Two bars at the same x keep
        // only the later one.
        var graph = script.transform.Find("Graph");
        var bars = new Dictionary<float, float>();
        for (int i = 0; i < graph.childCount; i++)
            bars[graph.GetChild(i).localPosition.x] = graph.GetChild(i).localScale.y - 1;
        return bars;
    }

    // A walled map: the pathfinder over (-10,-6)..(10,6) and solid wall boxes (no rigidbody).
    static Pathfinder2D Map(params Rect[] walls)
    {
        // The walls are made before the pathfinder, so they already exist when it is built. Each
        // Rect gives the box center and size, so Rect(-0.5,-2,1,4) is a box centered at (0,0)
        // spanning x -0.5..0.5 and y -2..2.
        foreach (var w in walls) Make<BoxCollider2D>("Wall", w.center).size = w.size;
        return Build<Pathfinder2D>("Pathfinder", p => { p.MapStartPosition = new Vector2(-10, -6); p.MapEndPosition = new Vector2(10, 6); });
    }

    // The settings asset with the attribute tables a new session reads; a new (normal difficulty) session.
    static void Settings()
    {
        var gp = ScriptableObject.CreateInstance<GlobalParams>();
        // One table instance is shared by all three table fields.
        gp.hpTable = gp.speedTable = gp.carHpTable = ScriptableObject.CreateInstance<RPGAttributeTable>();
        Singleton<GameSettings>.Instance.GlobalParams = gp;
        GamerController.Session = new GamerSession();
    }

    // The scene's GameManager (not started) holding the hero, and an enemy prefab with its AI. The Enemy's own combat
    // (weapon, attacks) is switched off: the chase reads only its animation speed and attack flag.
    static GameObject Hunter<T>(Vector3 heroAt, Action<T> setup) where T : Component
    {
        Settings();
        var gm = new GameObject("GameManager");
        // The object is inactive while the GameManager is added, so its Awake and Start have not
        // run when the hero is assigned.
        gm.SetActive(false);
        GameManager.instance = gm.AddComponent<GameManager>();
        GameManager.instance.hero = Make("Hero", heroAt);
        var prefab = EngineLoop.NewPrefab("Enemy");
        prefab.AddComponent<Rigidbody2D>().drag = 10;
        // The Enemy is added disabled, so only the AI added next acts on the prefab.
        prefab.AddComponent<Enemy>().enabled = false;
        setup(prefab.AddComponent<T>());
        return prefab;
    }

    // True when the body crosses the wall box (-0.5..0.5, -2..2) in any frame of the given time.
    static bool CrossesWall(Transform body, float seconds)
    {
        bool hit = false;
        // This steps seconds*60 single frames, for example 840 frames for 14 s, and checks the
        // position after each one.
        for (int i = 0; i < seconds * 60; i++)
        {
            Frames(1);
            // The x and y limits match the wall box (-0.5..0.5, -2..2) used by the tests that call
            // this.
            hit |= Mathf.Abs(body.position.x) < 0.5f && Mathf.Abs(body.position.y) < 2f;
        }
        return hit;
    }

    [Fact]
    public void Distribution_scripts_plot_a_bar_per_value_from_min_to_max_and_rebuild_while_update_is_on()
    {
        var normal = Build<NormalDistributionTestScript>("Normal", s => { s.min = -10; s.max = 10; s.repetitions = 500; s.update = true; });
        var linear = Build<LinearTestScript>("Linear", s => { s.min = 0; s.max = 20; s.repetitions = 500; s.slope = 1; });
        var expo = Build<ExponentialTestScript>("Exp", s => { s.min = 0; s.max = 20; s.repetitions = 500; s.exponent = 2; s.direction = RandomFromDistribution.Direction_e.Right; });
        var curve = Build<CurveTestScript>("Curve", s => { s.min = 0; s.max = 20; s.repetitions = 500; s.skew = 5; s.direction = RandomFromDistribution.Direction_e.Left; });
        Frames(2);
        NoErrors();

        // With update on, two frames must still leave exactly one child, not one Graph per
        // rebuild.
        Assert.Single(normal.transform.Cast<Transform>());
        foreach (DistributionTestScript script in new DistributionTestScript[] { normal, linear, expo, curve })
        {
            var bars = Bars(script);
            // For min -10 and max 10, Range gives 21 values (-10..10), so every integer in the
            // range needs a bar, even one with zero rolls.
            Assert.Equal(Enumerable.Range(script.min, script.max - script.min + 1).Select(i => (float)i), bars.Keys.OrderBy(k => k));
            // The counts add up to the repetitions, so every roll lands in some bar.
            Assert.Equal(script.repetitions, bars.Values.Sum());
        }
    }

    [Fact]
    public void Custom_pdf_script_plots_a_bar_per_weight_counting_every_roll()
    {
        var pdf = Build<CustomPDFTestScript>("Pdf", s => { s.distribution = new float[] { 1, 0, 3 }; s.repetitions = 400; s.width = 2; });
        Frames(1);

        var bars = Bars(pdf);
        // Three weights at width 2 put bars at x 0, 2 and 4. The zero-weight middle value still
        // gets a bar.
        Assert.Equal(new float[] { 0, 2, 4 }, bars.Keys.OrderBy(k => k));
        Assert.Equal(400, bars.Values.Sum());
        NoErrors();
    }

    [Fact]
    public void PathAdapter_allows_spawns_on_walkable_cells_inside_the_map_only()
    {
        // The blocked cell is centered at (2,0).
        var pathfinder = Map(new Rect(1.5f, -0.5f, 1, 1));
        var adapter = Build<PathAdapter>("PathAdapter", a => a.pathfinder = pathfinder);
        Frames(1);

        Assert.Same(adapter, PathAdapter.Instance);
        Assert.False(adapter.canSpawn(new Vector2(2, 0)));
        Assert.True(adapter.canSpawn(new Vector2(-2, 0)));
        // (10,6) is the map's end corner and still counts as inside, while (10.5,0) lies past the
        // edge.
        Assert.True(adapter.canSpawn(new Vector2(10, 6)));
        Assert.False(adapter.canSpawn(new Vector2(10.5f, 0)));
    }

    [Fact]
    public void SimpleAI_walks_a_found_path_around_a_wall_to_the_player()
    {
        // The wall spans x -0.5..0.5 and y -4..4, which blocks the straight line from (-4,0) to
        // (4,0).
        Map(new Rect(-0.5f, -4, 1, 8));
        var player = Make("Player", new Vector3(4, 0));
        var ai = Build<SimpleAI>("Chaser", a => { a.player = player; a.Speed = 5; }, new Vector3(-4, 0));
        bool hitWall = false;
        // 360 frames at speed 5 is enough time to walk around the wall's end.
        for (int i = 0; i < 360; i++)
        {
            Frames(1);
            var p = ai.transform.position;
            hitWall |= Mathf.Abs(p.x) < 0.5f && Mathf.Abs(p.y) < 4f;
        }
        Assert.False(hitWall);
        Assert.True(Vector3.Distance(ai.transform.position, player.transform.position) < 0.2f);
        NoErrors();
    }

    [Fact]
    public void SimpleAI_stays_put_when_the_player_is_walled_in()
    {
        // The four boxes enclose the player at (4,0): top and bottom strips spanning x 2..6, and
        // side strips at x 2..2.5 and 5.5..6.
        Map(new Rect(2, -2, 4, 0.5f), new Rect(2, 1.5f, 4, 0.5f), new Rect(2, -2, 0.5f, 4), new Rect(5.5f, -2, 0.5f, 4));
        var player = Make("Player", new Vector3(4, 0));
        var ai = Build<SimpleAI>("Chaser", a => a.player = player, new Vector3(-4, 0));
        Seconds(2);
        // With no path to the player, the chaser must not move at all, not even straight toward
        // it.
        Assert.Equal(new Vector3(-4, 0), ai.transform.position);
    }

    [Fact]
    public void SimpleAI2D_from_the_pool_chases_then_paths_around_a_wall_to_the_hero()
    {
        Map(new Rect(-0.5f, -2, 1, 4));
        var prefab = Hunter<SimpleAI2D>(new Vector3(4, 0), ai => { ai.Speed = 1; ai.SearchPerSecond = 2; });
        // The pool makes the enemy ahead of use; its spawn re-enables it, which starts the 3 s direct chase, then the search.
        var enemy = TrashMan.SafeSpawn(prefab, new Vector3(-9, 0), Quaternion.identity, 1);
        var ai = enemy.GetComponent<SimpleAI2D>();
        // At speed 1, 2.9 s of direct chase from x -9 ends near x -6.1, just before the 3 s chase
        // ends.
        Seconds(2.9f);
        Assert.InRange(enemy.transform.position.x, -6.2f, -6f);
        // During the direct chase, IsDisabledAI reports true.
        Assert.True(ai.IsDisabledAI());

        Assert.False(CrossesWall(enemy.transform, 14));
        Assert.True(Vector3.Distance(enemy.transform.position, new Vector3(4, 0)) < 0.5f);
        NoErrors();
    }

    [Fact]
    public void SimpleAI2D_stops_within_stopDist_of_the_hero_and_halts_when_searching_is_off()
    {
        Map();
        var prefab = Hunter<SimpleAI2D>(new Vector3(4, 0), ai => { ai.Speed = 1; ai.stopDist = 1.5f; ai.smoothMoving = true; });
        // Drag 0 replaces the prefab's drag of 10.
        prefab.GetComponent<Rigidbody2D>().drag = 0;
        var enemy = TrashMan.SafeSpawn(prefab, new Vector3(-4, 0), Quaternion.identity, 1);
        Seconds(10);
        // The enemy stops with stopDist 1.5 as the upper bound of the allowed range.
        Assert.InRange(Vector3.Distance(enemy.transform.position, new Vector3(4, 0)), 1.3f, 1.5f);
        // Moving the hero 5 units up puts it beyond stopDist again.
        GameManager.instance.hero.transform.position = new Vector3(4, 5);
        Seconds(1);
        Assert.True(enemy.GetComponent<Rigidbody2D>().velocity.magnitude > 0.5f); // it follows again
        enemy.GetComponent<SimpleAI2D>().DisableSearching();
        // One frame is allowed for DisableSearching to take effect before the position is
        // recorded.
        Frames(1);
        var at = enemy.transform.position;
        Seconds(1);
        Assert.Equal(at, enemy.transform.position);
        NoErrors();
    }

    [Fact]
    public void SniperAI_paths_to_the_hero_and_stops_in_attack_range()
    {
        Map(new Rect(-0.5f, -2, 1, 4));
        // notUseTrashman is set, and the sniper is made with Instantiate, not taken from the pool.
        var prefab = Hunter<SniperAI>(new Vector3(4, 0), ai => { ai.Speed = 1.5f; ai.notUseTrashman = true; });
        prefab.GetComponent<Enemy>().attackRange = 3;
        var sniper = UnityEngine.Object.Instantiate(prefab, new Vector3(-9, 0), Quaternion.identity);

        Assert.False(CrossesWall(sniper.transform, 14));
        float dist = Vector3.Distance(sniper.transform.position, new Vector3(4, 0));
        Assert.InRange(dist, 2.5f, 3f);
        Seconds(1);
        // After stopping in attack range, the distance must stay the same to one decimal place for
        // a further second.
        Assert.Equal(dist, Vector3.Distance(sniper.transform.position, new Vector3(4, 0)), 1);
        NoErrors();
    }

    [Fact]
    public void SimpleAI2D_disabled_by_a_stun_stands_still_until_restored_after_the_delay()
    {
        Map();
        var prefab = Hunter<SimpleAI2D>(new Vector3(8, 0), ai => ai.Speed = 1);
        prefab.AddComponent<Animator>();
        var enemy = TrashMan.SafeSpawn(prefab, new Vector3(-8, 0), Quaternion.identity, 1);
        var ai = enemy.GetComponent<SimpleAI2D>();
        // 3.5 s is past the 3 s direct chase, so the AI is active before it is disabled.
        Seconds(3.5f);
        Assert.False(ai.IsDisabledAI());

        ai.DisableAI();
        var at = enemy.transform.position;
        Seconds(1);
        Assert.Equal(at, enemy.transform.position);
        Assert.False(ai.animator.enabled);
        ai.RestoreAIByDelay(0.5f);
        // At 0.4 s the 0.5 s delay has not ended yet. The next 0.5 s passes it and leaves time to
        // move more than 0.2 units.
        Seconds(0.4f);
        Assert.Equal(at, enemy.transform.position);
        Seconds(0.5f);
        Assert.True(ai.animator.enabled);
        Assert.True(enemy.transform.position.x > at.x + 0.2f);
        NoErrors();
    }

    [Fact]
    public void TestJoystck_turns_toward_the_stick_and_writes_the_pressed_button()
    {
        Settings();
        var panel = Make("Panel");
        Child(panel, "Toggle", typeof(Toggle)).GetComponent<Toggle>().isOn = true;
        var field = Child(panel, "Field", typeof(InputField)).GetComponent<InputField>();
        var cursor = Make("Cursor");
        var tester = Build<TestJoystck>("Tester", t => { t.cursor = cursor.transform; t.btnPanels = new[] { panel }; t.rotateType = TestJoystck.RotateType.CURSOR; });
        // Selecting panel 0 uses the panel whose Toggle is on and whose InputField receives the
        // pressed button name.
        tester.ClickSelectButton(0);
        // A right-stick axis value of 1 for 30 frames should leave the cursor at unit distance.
        Input.SetAxis(JoystickManager.rhAxesName, 1);
        Frames(30);
        Assert.Equal(1f, cursor.transform.position.magnitude, 3);
        Assert.Equal(90f, tester.transform.eulerAngles.z, 1);  // cursor at (1,0)

        // Holding JoystickButton3 must both fill the field and log the pressed button.
        Input.SetKey(KeyCode.JoystickButton3, true);
        Frames(1);
        Assert.Equal("JoystickButton3", field.text);
        Assert.Contains(Logs, l => l.Contains("Pressed: <color=blue> JoystickButton3 </color>"));
        NoErrors();
    }
}
