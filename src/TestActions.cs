/*
 * Exercises delegates, events and coroutines. Start assigns sayHello, subscribes to sayHello2,
 * schedules Test1 after one second through Invoke, swaps sendToLog for a call to Test2, then calls
 * Test1 again after two seconds. waitThenCallback runs an action after a delay.
 */
using UnityEngine;
using System.Collections;
using System;

public class TestActions : MonoBehaviour {

    public Action sayHello;
    /// <summary>
    /// As an event, only this class can raise it or replace its handlers; others can only add or
    /// remove them, while sayHello can be reassigned from outside.
    /// </summary>
    public event Action sayHello2;

    public Action<int> sendToLog = (int arg) => {
        Debug.Log(arg);
    };

	void Test1 ()
    {
        // Both delegates must be set first; Start assigns them before Invoke schedules this.
        sayHello();
        sayHello2();

    }
    void Test2(int delay)
    {

    }

    IEnumerator Start ()
    {
        sayHello = () => {
            Debug.Log("Hello");
        };
        sayHello2 += () => {
            Debug.Log("Hello2");
        };

        Invoke("Test1", 1f);

        sendToLog = (int arg) => 
        {
            Test2(arg);
        };
        sendToLog(2);

        // YIELD
        yield return new WaitForSeconds(2f);
        Test1();
    }

    IEnumerator waitThenCallback(float time, Action callback)
    {
        yield return new WaitForSeconds(time);
        callback();
    }

    void StartShow()
    {
        StartCoroutine(waitThenCallback(5, () => { Debug.Log("Five seconds have passed!"); }));
        StartCoroutine(waitThenCallback(10, () => { Debug.Log("Ten seconds have passed!"); }));
    }

	// Update is called once per frame
	void Update () {
	
	}
}
