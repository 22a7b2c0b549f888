using UnityEngine;

public class TestProfile : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		// The "Game" section opens in Awake and closes on quit, so it spans the whole session.
		// Results print after it closes.
		Profile.StartProfile("Game");
	}
	
	// Use this for initialization
	void Start () {
		Profile.StartProfile("Start");
		
		int sum = 2 + 2;
		print("2 + 2 = " + sum);
		Profile.EndProfile("Start");
	}

	void OnApplicationQuit () {
		Profile.EndProfile("Game");
		Profile.PrintResults();
	}
}
