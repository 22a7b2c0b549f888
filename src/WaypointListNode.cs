/*
 * Plain data record for a waypoint in a path search list. It holds a position, ID, parent link,
 * F/G/H scores, neighbor components and an active flag. The constructor fills everything except
 * active and sortedIndex.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaypointListNode
{

    public Vector3 position;
    public int ID;
    public WaypointListNode parent;
    public float F;
    public float H;
    public float G;
    public List<WaypointNode> neighbors;
    public bool active;
    /// <summary>
    /// -1 until some caller assigns a sorted position.
    /// </summary>
    public int sortedIndex = -1;

    public WaypointListNode()
    {

    }


    public WaypointListNode(Vector3 p, int id, WaypointListNode wpParent = null, List<WaypointNode> n = null, float f = 0, float g = 0, float h = 0)
    {
        position = p;
        ID = id;
        parent = wpParent;
        neighbors = n;
        this.F = f;
        this.G = g;
        this.H = h;
    }


    void Start()
    {

    }

}
