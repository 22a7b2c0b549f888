/*
 * Plays a list of comic slides in order and then loads the start scene. Start launches a coroutine
 * that runs each slide's Play coroutine to completion before the next. Pressing Escape, Space,
 * Enter or Return at any time loads the start scene at once. Both exits first call
 * GameSettings.OnLeaveScene, with code 9 after the last slide and 10 on a skip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace RenleTra
{
    public class ComicsPlayer : MonoBehaviour
    {
        public List<ComicsSlide> slides;
        public string startScene = "StartScene";

        IEnumerator PlaySlides()
        {
            // A zero wait still yields, so the first slide begins on a later frame.
            yield return new WaitForSeconds(0.0f);
            foreach (ComicsSlide slide in slides)
            {
                // Waiting on the nested coroutine keeps the slides strictly sequential.
                yield return StartCoroutine(slide.Play());
            }
            Singleton<GameSettings>.Instance.OnLeaveScene(9);
            SceneManager.LoadScene(startScene);
        }

        /// <summary>
        /// Returns the clip length so a caller can wait for the sound; returns 0 when there is no
        /// AudioSource or no clip.
        /// </summary>
        public float PlaySound(AudioClip clip)
        {
            if ((GetComponent<AudioSource>() != null) && (clip != null))
            {
                GetComponent<AudioSource>().PlayClip(clip);
                return clip.length;
            }
            return 0;
        }

        // Use this for initialization
        void Start()
        {
            StartCoroutine(PlaySlides());
        }

        void Update()
        {
            // Each key counts only on the frame it is pressed, so holding one skips once.
            if (Input.GetKeyDown(KeyCode.Escape) ||
                 Input.GetKeyDown(KeyCode.Space) ||
                 Input.GetKeyDown(KeyCode.KeypadEnter) ||
                 Input.GetKeyDown("enter") ||
                 Input.GetKeyDown(KeyCode.Return)
                )
                skip();
        }

        void skip()
        {
            Singleton<GameSettings>.Instance.OnLeaveScene(10);
            SceneManager.LoadScene(startScene);
        }
    }
}
