/*
 * Asks the Pathfinding base for a new path to player once per second, while Update calls Move
 * every frame to follow it.
 */
using UnityEngine;
using System.Collections;

public class SimpleAI : Pathfinding {
	public GameObject player;
	void Start () {
		StartCoroutine (FindPlayer ());
	}
	
	// Update is called once per frame
	void Update () {
		Move();
	}
	
	IEnumerator FindPlayer(){
		if(player != null){
			FindPath(transform.position, player.transform.position);
		}
		yield return new WaitForSeconds (1);
		StartCoroutine (FindPlayer ());
	}
}
