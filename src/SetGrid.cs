/*
 * Tiles this renderer's main texture X by Y times, once, at Start.
 */
using UnityEngine;

public class SetGrid : MonoBehaviour {
	public int X = 1;
	public int Y = 1;

	// Use this for initialization
	void Start () {
		gameObject.GetComponent<Renderer>().material.mainTextureScale = new Vector2(X, Y);
	}
}
