using UnityEngine;
using System.Collections;
using RenleTra;

public class TestSoundManager : MonoBehaviour {
   

    // Use this for initialization
    IEnumerator Start () {
	    // Plays once, 2 seconds after start.
	    yield return new WaitForSeconds(2);
        SoundManager.instance.PlayingSound("ButtonClick");
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
