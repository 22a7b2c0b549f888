// Replaces the pathfinding package's base for path-following agents: FindPath fills Path with the waypoints from Pathfinder2D.Instance.
using System.Collections.Generic;
using UnityEngine;

public class Pathfinding2D : MonoBehaviour
{
    public List<Vector3> Path = new List<Vector3>();

    public void FindPath(Vector3 startPosition, Vector3 endPosition)
    {
        Path = Pathfinder2D.Instance.FindPath(startPosition, endPosition);
    }
}
