using UnityEngine;
using System.Collections;

public class UseActions : MonoBehaviour {

    public GameObject testActionsObject;

	// Use this for initialization
	IEnumerator Start () {

        // The 0.1 s delay lets TestActions.Start assign sayHello first. This then replaces it, so
        // TestActions' later calls log "Hello from use".
        yield return new WaitForSeconds(0.1f);
        var testActions = testActionsObject.GetComponent<TestActions>();
        testActions.sayHello = () => {
            Debug.Log("Hello from use");
            UseTest();
        };

    }

    void UseTest()
    {
    }

	// Update is called once per frame
	void Update () {
	
	}
}
