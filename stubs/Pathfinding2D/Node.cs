// Replaces the pathfinding package's grid node: its world coordinates and whether it can be walked on.
public class Node
{
    public bool walkable;
    public float xCoord;
    public float yCoord;
    internal int x;
    internal int y;
}
