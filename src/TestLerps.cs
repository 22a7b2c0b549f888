using UnityEngine;

public class TestLerps : MonoBehaviour {

    private float _trottle;

    public float timeMove = 5f;

    public float maxTrottle = 500f;

    // Use this for initialization
    void Start()
    {
        
    }
	
	// Update is called once per frame
	void Update ()
	{
	    // Rises timeMove units per second without overshooting. With 5 and 500 it takes 100 s.
	    _trottle = Mathf.MoveTowards(_trottle, maxTrottle, Time.deltaTime * timeMove);
	}

    void OnGUI()
    {
        GUI.color = new Color(0.0f, 0.0f, 0.0f);
        GUILayout.Label("_trottle \t" + _trottle.ToString("F2"));
    }
}
