// Replaces the pathfinding package's agent that also walks its path: Move steps toward the next waypoint at Speed units per second.
using UnityEngine;

public class Pathfinding : Pathfinding2D
{
    public float Speed = 5f;

    public void Move()
    {
        if (Path.Count == 0) return;
        var target = new Vector3(Path[0].x, Path[0].y, transform.position.z);
        transform.position = Vector3.MoveTowards(transform.position, target, Speed * Time.deltaTime);
        if (transform.position == target) Path.RemoveAt(0);
    }
}
