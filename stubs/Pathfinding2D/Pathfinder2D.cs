// Replaces the 2D grid pathfinding package the game imports (no registry serves it): a grid of nodes over MapStartPosition..MapEndPosition, a cell blocked where a solid static collider covers it, searched with A*.
using System.Collections.Generic;
using UnityEngine;

public class Pathfinder2D : MonoBehaviour
{
    public static Pathfinder2D Instance { get; private set; }
    public Vector2 MapStartPosition = new Vector2(-50f, -50f);
    public Vector2 MapEndPosition = new Vector2(50f, 50f);
    public float Tilesize = 1f;
    Node[,] map;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        Create();
    }

    // Solid colliders without a rigidbody (walls, buildings) block a cell; triggers and moving bodies do not.
    public void Create()
    {
        int w = (int)System.MathF.Floor((MapEndPosition.x - MapStartPosition.x) / Tilesize) + 1;
        int h = (int)System.MathF.Floor((MapEndPosition.y - MapStartPosition.y) / Tilesize) + 1;
        map = new Node[w, h];
        for (int x = 0; x < w; x++)
            for (int y = 0; y < h; y++)
            {
                var p = new Vector2(MapStartPosition.x + x * Tilesize, MapStartPosition.y + y * Tilesize);
                bool walkable = true;
                foreach (var c in Physics2D.OverlapCircleAll(p, Tilesize * 0.5f))
                    if (!c.isTrigger && c.attachedRigidbody == null) walkable = false;
                map[x, y] = new Node { x = x, y = y, xCoord = p.x, yCoord = p.y, walkable = walkable };
            }
    }

    Node[,] Map
    {
        get
        {
            if (map == null) Create();
            return map;
        }
    }

    public Vector2 NormalizeXY(Vector2 pos)
    {
        return new Vector2(Mathf.Clamp(pos.x, MapStartPosition.x, MapEndPosition.x), Mathf.Clamp(pos.y, MapStartPosition.y, MapEndPosition.y));
    }

    public Node FindClosestNode(Vector3 pos)
    {
        var m = Map;
        int x = Mathf.Clamp(Mathf.RoundToInt((pos.x - MapStartPosition.x) / Tilesize), 0, m.GetLength(0) - 1);
        int y = Mathf.Clamp(Mathf.RoundToInt((pos.y - MapStartPosition.y) / Tilesize), 0, m.GetLength(1) - 1);
        return m[x, y];
    }

    public bool isWalkable(Vector2 pos)
    {
        return FindClosestNode(pos).walkable;
    }

    // A* over 8 neighbours (no cutting past a blocked corner): the node centres between the start and end cells, then the end itself, at the start's z. Empty when the end cell is blocked or unreachable.
    internal List<Vector3> FindPath(Vector3 start, Vector3 end)
    {
        var m = Map;
        var path = new List<Vector3>();
        Node from = FindClosestNode(start), to = FindClosestNode(end);
        if (!to.walkable) return path;
        var cost = new Dictionary<Node, float> { { from, 0f } };
        var cameFrom = new Dictionary<Node, Node>();
        var open = new PriorityQueue<Node, float>();
        open.Enqueue(from, 0f);
        while (open.Count > 0)
        {
            var n = open.Dequeue();
            if (n == to)
            {
                for (n = cameFrom.ContainsKey(to) ? cameFrom[to] : from; n != from; n = cameFrom[n]) path.Insert(0, new Vector3(n.xCoord, n.yCoord, start.z));
                path.Add(new Vector3(end.x, end.y, start.z));
                return path;
            }
            for (int dx = -1; dx <= 1; dx++)
                for (int dy = -1; dy <= 1; dy++)
                {
                    int x = n.x + dx, y = n.y + dy;
                    if ((dx == 0 && dy == 0) || x < 0 || y < 0 || x >= m.GetLength(0) || y >= m.GetLength(1)) continue;
                    var next = m[x, y];
                    if (!next.walkable || (dx != 0 && dy != 0 && (!m[n.x + dx, n.y].walkable || !m[n.x, n.y + dy].walkable))) continue;
                    float c = cost[n] + (dx != 0 && dy != 0 ? 1.4142f : 1f);
                    float old;
                    if (cost.TryGetValue(next, out old) && old <= c) continue;
                    cost[next] = c;
                    cameFrom[next] = n;
                    int ax = Mathf.Abs(to.x - x), ay = Mathf.Abs(to.y - y);
                    open.Enqueue(next, c + Mathf.Max(ax, ay) + 0.4142f * Mathf.Min(ax, ay));
                }
        }
        return path;
    }
}
