// Tests of the "enemies" area: enemies, AI, spawners, patrols and loot.
using System.Collections.Generic;
using System.Linq;
using RenleTra;
using UnityEngine;
using Xunit;

public class EnemiesTests : EngineTest
{
    static PatrolRoute Route(params Vector2[] points)
    {
        var route = Make<PatrolRoute>("Route");
        foreach (var p in points) route.patrolPoints.Add(Child(route.gameObject, "Point").transform);
        for (int i = 0; i < points.Length; i++) route.patrolPoints[i].position = points[i];
        return route;
    }

    // The route indexes the body passes within radius of, in the order it reaches them.
    static List<int> Visits(Transform body, PatrolRoute route, float seconds, float radius)
    {
        var seen = new List<int>();
        for (float t = 0; t < seconds; t += 1f / 60f)
        {
            Frames(1);
            int near = route.GetClosestPatrolPoint(body.position);
            if ((route.patrolPoints[near].position - body.position).magnitude < radius && (seen.Count == 0 || seen[^1] != near))
                seen.Add(near);
        }
        return seen;
    }

    [Fact]
    public void DestroyObjectRemovesItselfAfterItsDelay()
    {
        var go = Make("Smoke", default, typeof(DestroyObject));
        go.GetComponent<DestroyObject>().delay = 0.5f;
        Seconds(0.4f);
        Assert.True(go != null);
        Seconds(0.2f);
        Assert.True(go == null);
    }

    [Fact]
    public void MonsterSpawnerRefillsWhenAMonsterEndsItsLife()
    {
        var prefab = EngineLoop.NewPrefab("Monster");
        prefab.AddComponent<Monster>().SecondsToLive = 1f;
        var spawner = Make<MonsterSpawner>("Spawner", new Vector3(2, 3));
        spawner.monsterPrefab = prefab;
        spawner.maxMonsters = 2;
        spawner.spawnInterval = 0.1f;

        Seconds(0.5f);
        var monsters = Object.FindObjectsOfType<Monster>();
        Assert.Equal(2, monsters.Length);
        Assert.Equal(new Vector3(2, 3), monsters[0].transform.position);
        Seconds(0.75f); // the first monster's life is over, a new one takes its place
        Assert.True(monsters[0] == null);
        Assert.Equal(2, Object.FindObjectsOfType<Monster>().Length);
        NoErrors();
    }

    [Fact]
    public void PatrolCarDrivesItsRoutePointsInOrder()
    {
        var route = Route(new Vector2(0, 0), new Vector2(8, 0), new Vector2(8, 8), new Vector2(0, 8));
        var car = Make("PatrolCar", new Vector3(-1, -2), typeof(Rigidbody2D)).AddComponent<PatrolCar>();
        var rb = car.GetComponent<Rigidbody2D>();
        rb.drag = 2f;
        rb.angularDrag = 2f;
        car.speed = 10f;
        car.pointRadius = 0.7f;
        car.Init(route);

        var seen = Visits(car.transform, route, 40f, car.pointRadius);
        Assert.True(seen.Count >= 5, string.Join(",", seen));
        Assert.Equal(new[] { 0, 1, 2, 3, 0 }, seen.Take(5));
        NoErrors();
    }

    [Fact]
    public void TurnToTargetFacesItsTarget()
    {
        var turner = Make<TurnToTarget>("Gun");
        turner.target = Make("Hero", new Vector3(0, 5)).transform;
        Seconds(1f);
        Assert.True(Vector3.Angle(turner.transform.right, Vector3.up) < 1f);
    }

    [Fact]
    public void SeekTargetArrivesAtThePlayer()
    {
        var seeker = Make("Seeker", new Vector3(-6, 0), typeof(Rigidbody2D)).AddComponent<SeekTarget>();
        seeker.playerGO = Make("Hero", new Vector3(4, 3));
        Seconds(10f); // it swings past the player and settles on it
        Assert.True(Vector3.Distance(seeker.transform.position, new Vector3(4, 3)) < 0.2f);
        Assert.True(seeker.GetComponent<Rigidbody2D>().velocity.magnitude < 0.2f);
    }

    [Fact]
    public void RoomGeneratorSwitchesItsColliderOff()
    {
        var room = Make("Room", default, typeof(BoxCollider2D), typeof(RoomGenerator));
        Assert.False(room.GetComponent<BoxCollider2D>().enabled);
    }

    [Fact]
    public void BordersColliderRemovesTheCollidersItOverlaps()
    {
        var border = Make("Border", default, typeof(PolygonCollider2D), typeof(BordersCollider));
        border.GetComponent<PolygonCollider2D>().points = new[] { new Vector2(-2, -2), new Vector2(2, -2), new Vector2(2, 2), new Vector2(-2, 2) };
        var inside = Make("Crate", new Vector3(1, 1), typeof(BoxCollider2D), typeof(Rigidbody2D));
        var outside = Make("Wall", new Vector3(9, 9), typeof(BoxCollider2D));
        border.SendMessage("RemoveColliders");
        Assert.True(inside.GetComponent<BoxCollider2D>() == null && inside.GetComponent<Rigidbody2D>() == null);
        Assert.True(outside.GetComponent<BoxCollider2D>() != null);
        Assert.True(border.GetComponent<PolygonCollider2D>() != null);
    }
}
