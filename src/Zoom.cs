using UnityEngine;

public class Zoom : MonoBehaviour {

    public GameObject HeroObgj;
    
    public float Far;
    public float Near;
    float delta;

    private HeroController hero;

    // Use this for initialization
    void Start()
    {

        hero = HeroObgj.GetComponent<HeroController>();
        
        // This is negative when Near is larger than Far.
        delta = Near - Far;
    }
	
	// Update is called once per frame
	void Update () {
            // The scale is Near at speed factor 0 and Far at 1. With Near 2, Far 1 and factor 0.5,
            // it is 1.5.
            float z = Near - delta * hero.GetSpeedFactor ();
            transform.localScale = new Vector3(z, z, z);
    }
}
