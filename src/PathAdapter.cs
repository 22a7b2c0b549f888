/*
 * Publishes the most recently awakened instance through Instance. Its spawn check accepts a point
 * only if it lies inside the pathfinder's inclusive map rectangle and the pathfinder reports it
 * walkable.
 */
using UnityEngine;
public class PathAdapter : MonoBehaviour
{
    private static PathAdapter instance;
    public Pathfinder2D pathfinder;
    public static PathAdapter Instance
    {
        get { return instance; }
        // The setter is empty, so only Awake changes the stored instance.
        private set { }
    }
    // Use this for initialization
    void Awake ()
    {
        instance = this;
    }
	void Start ()
    {
	    
	}
    void Update()
    {
       
    }
    public bool canSpawn(Vector2 position)
    {
        // Because && short-circuits, isWalkable is only queried for points inside the bounds.
        if (position.x >= pathfinder.MapStartPosition.x && position.x <= pathfinder.MapEndPosition.x &&
            position.y >= pathfinder.MapStartPosition.y && position.y <= pathfinder.MapEndPosition.y &&
            pathfinder.isWalkable(position))
        {
            return true;
        }
        return false;
    }
}
