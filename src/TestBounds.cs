using UnityEngine;

public class TestBounds : MonoBehaviour
{
    public GameObject testObject;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
        // testObject must be assigned, since this runs every frame.
        if(!RenleTra.CommonFuncs.IsVisibled(testObject.transform))
        {

        }
	}
}
