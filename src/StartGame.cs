/*
 * Runs the title screen. Begin hides the start and exit buttons, and either power button starts
 * the intro coroutine. The intro fades the loading sprite, plays the attached AudioSource, waits,
 * fades the intro sprite, then invokes OnLeaveScene with 0 and loads the global map. Once the
 * intro has started, Escape, Space or Enter skips to the map, passing 1 instead.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.SceneManagement;


public class StartGame : MonoBehaviour
{

    public GameObject BtnStart;
    public GameObject BtnExit;
    public GameObject Power;
    public GameObject Loading;
    public GameObject Intro;

    public float loadingFadeOutTime = 1.0f;
    public float introFadeOutTime = 2.8f;

    bool _canSkip = false;

    public Action OnLeaveStartGame = () => { Debug.Log("Start Game"); return; };
    static Action ld;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        // Skip keys do nothing until a power is chosen and PlayIntro starts.
        if (!_canSkip)
            return;

        if (Input.GetKeyDown(KeyCode.Escape) ||
            Input.GetKeyDown(KeyCode.Space) ||
            Input.GetKeyDown(KeyCode.KeypadEnter) ||
            Input.GetKeyDown("enter") ||
            Input.GetKeyDown(KeyCode.Return))
        {
            skip();
        }

    }

    public void Begin()
    {
        SelectPower();
    }


    void SelectPower()
    {
        BtnStart.SetActive(false);
        BtnExit.SetActive(false);
    }

    public void Power01()
    {
        StartCoroutine(PlayIntro());
    }


    public void Power02()
    {
        StartCoroutine(PlayIntro());
    }

    IEnumerator PlayIntro()
    {

        // Set before the first fade, so skip keys work for the whole intro.
        _canSkip = true;

        yield return StartCoroutine(RenleTra.CommonFuncs.FadeOutSpriteRender(Loading, loadingFadeOutTime));

        // Needs an AudioSource on this same GameObject.
        gameObject.GetComponent<AudioSource>().Play();

        // With the default introFadeOutTime of 2.8, this waits 10 seconds. The intro fade then
        // ends 12.8 seconds after the audio starts.
        yield return new WaitForSeconds(12.8f - introFadeOutTime);
        yield return StartCoroutine(RenleTra.CommonFuncs.FadeOutSpriteRender(Intro, introFadeOutTime));

        // The argument tells listeners how the scene ended: 0 here, 1 from skip.
        Singleton<GameSettings>.Instance.OnLeaveScene.Invoke(0);
        SceneManager.LoadScene(Singleton<GameSettings>.Instance.GlobalParams.globalMapName);
    }

    public void Exit()
    {
        Application.Quit();
    }


    void skip()
    {
        Singleton<GameSettings>.Instance.OnLeaveScene.Invoke(1);
        SceneManager.LoadScene(Singleton<GameSettings>.Instance.GlobalParams.globalMapName);
    }

}
