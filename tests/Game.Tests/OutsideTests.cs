using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs of the "stubs" area: the distribution test scripts, the path-following AIs and the path grid checks.
public class OutsideTests : EngineTest
{
    // Bar counts of a script's "Graph" child, by bar x (height = count + 1).
    static Dictionary<float, float> Bars(Component script)
    {
        var graph = script.transform.Find("Graph");
        var bars = new Dictionary<float, float>();
        for (int i = 0; i < graph.childCount; i++)
            bars[graph.GetChild(i).localPosition.x] = graph.GetChild(i).localScale.y - 1;
        return bars;
    }

    static float Sum(Dictionary<float, float> bars, float from, float to)
    {
        return bars.Where(b => b.Key >= from && b.Key <= to).Sum(b => b.Value);
    }

    // A walled map: the pathfinder over (-6,-6)..(6,6) and solid wall boxes (no rigidbody).
    static Pathfinder2D Map(params Rect[] walls)
    {
        foreach (var w in walls) Make<BoxCollider2D>("Wall", w.center).size = w.size;
        return Build<Pathfinder2D>("Pathfinder", p => { p.MapStartPosition = new Vector2(-6, -6); p.MapEndPosition = new Vector2(6, 6); });
    }

    [Fact]
    public void Distribution_scripts_plot_histograms_that_follow_their_distribution()
    {
        UnityEngine.Random.InitState(7);
        var normal = Build<NormalDistributionTestScript>("Normal", s => { s.min = -10; s.max = 10; s.repetitions = 5000; });
        var linear = Build<LinearTestScript>("Linear", s => { s.min = 0; s.max = 20; s.repetitions = 5000; s.slope = 1; });
        var expo = Build<ExponentialTestScript>("Exp", s => { s.min = 0; s.max = 20; s.repetitions = 5000; s.exponent = 2; s.direction = RandomFromDistribution.Direction_e.Right; });
        var curve = Build<CurveTestScript>("Curve", s => { s.min = 0; s.max = 20; s.repetitions = 5000; s.skew = 5; s.direction = RandomFromDistribution.Direction_e.Left; });
        Frames(1);
        NoErrors();

        var n = Bars(normal);
        Assert.Equal(20, n.Count); // -10..9: the bar for max is not drawn
        Assert.True(n[0] > 2 * n[-9] && n[0] > 2 * n[9]);
        Assert.True(Sum(n, -10, 9) > 4800);
        var l = Bars(linear);
        Assert.True(Sum(l, 15, 19) > 1.6f * Sum(l, 0, 4));
        var e = Bars(expo);
        Assert.True(Sum(e, 15, 19) > 3 * Sum(e, 0, 4));
        var c = Bars(curve);
        Assert.True(Sum(c, 0, 4) > 5 * Sum(c, 15, 19));
    }

    [Fact]
    public void Custom_pdf_script_plots_bars_in_proportion_to_the_weights()
    {
        UnityEngine.Random.InitState(3);
        var pdf = Build<CustomPDFTestScript>("Pdf", s => { s.distribution = new float[] { 1, 0, 3 }; s.repetitions = 4000; s.width = 2; });
        Frames(1);

        var bars = Bars(pdf);
        Assert.Equal(new float[] { 0, 2, 4 }, bars.Keys.OrderBy(k => k));
        Assert.Equal(0, bars[2]);
        Assert.InRange(bars[4] / bars[0], 2.6f, 3.4f);
        NoErrors();
    }

    [Fact]
    public void PathAdapter_allows_spawns_on_walkable_cells_inside_the_map_only()
    {
        var pathfinder = Map(new Rect(1.5f, -0.5f, 1, 1));
        var mover = Make("Car", new Vector3(-2, 0), typeof(Rigidbody2D), typeof(BoxCollider2D));
        Make<CircleCollider2D>("Zone", new Vector3(-3, 0)).isTrigger = true;
        var adapter = Build<PathAdapter>("PathAdapter", a => a.pathfinder = pathfinder);
        Frames(1);

        Assert.Same(adapter, PathAdapter.Instance);
        Assert.False(adapter.canSpawn(new Vector2(2, 0)));
        Assert.True(adapter.canSpawn(new Vector2(-2, 0)));  // bodies with a rigidbody move: not obstacles
        Assert.True(adapter.canSpawn(new Vector2(-3, 0)));  // triggers are not obstacles
        Assert.True(adapter.canSpawn(new Vector2(6, 6)));
        Assert.False(adapter.canSpawn(new Vector2(6.5f, 0)));
    }

    [Fact]
    public void SimpleAI_walks_a_found_path_around_a_wall_to_the_player()
    {
        Map(new Rect(-0.5f, -4, 1, 8));
        var player = Make("Player", new Vector3(4, 0));
        var ai = Build<SimpleAI>("Chaser", a => { a.player = player; a.Speed = 5; }, new Vector3(-4, 0));
        bool hitWall = false;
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
        Map(new Rect(2, -2, 4, 0.5f), new Rect(2, 1.5f, 4, 0.5f), new Rect(2, -2, 0.5f, 4), new Rect(5.5f, -2, 0.5f, 4));
        var player = Make("Player", new Vector3(4, 0));
        var ai = Build<SimpleAI>("Chaser", a => a.player = player, new Vector3(-4, 0));
        Seconds(2);
        Assert.Empty(ai.Path);
        Assert.Equal(new Vector3(-4, 0), ai.transform.position);
    }
}
