/*
 * Waypoint component that also runs in edit mode. It stores a position, ID, parent, F/G/H scores,
 * a neighbor list and an active flag. In play mode it switches off its collider. When selected in
 * the editor, it draws a cube at its stored position and a line to each non-null neighbor, yellow
 * if active and red otherwise.
 */
using UnityEngine;
using System.Collections.Generic;


[ExecuteInEditMode()]
public class WaypointNode : MonoBehaviour
{
	public Vector3 position;
	public int ID;
	public WaypointNode parent;
	public float F;
	public float H;
	public float G;
	public List<WaypointNode> neighbors;
	public bool isActive;

	public WaypointNode()
	{

	}


	public WaypointNode(Vector3 p, int id, WaypointNode wpParent = null, List<WaypointNode> n = null, float f = 0, float g = 0, float h = 0)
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
		if (Application.isPlaying) {
			// Needs a Collider on the GameObject.
			gameObject.GetComponent<Collider> ().enabled = false;
		}
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = isActive ? Color.yellow : Color.red;
		// Drawn at the stored position field, not the transform position.
		Gizmos.DrawCube(position, new Vector3(1, 1, 1));
			
		foreach (WaypointNode point in neighbors)
		{
			if (point != null) {
				Gizmos.color = isActive ? Color.yellow : Color.red;
				// Lines are raised half a unit above both points.
				Gizmos.DrawLine(position + Vector3.up * 0.5f, point.position + Vector3.up * 0.5f);
			}
		}
	}



}
