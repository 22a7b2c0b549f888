/*
 * Serializable description of one comic step. slideType picks the action, and the other fields
 * give its sprite, sort order, fade colours and timing, audio clip with start and end volume, and
 * scale. enabled is a plain flag stored with the step.
 */
using UnityEngine;

namespace RenleTra
{
    [System.Serializable]
    public class Slide
    {
        public bool enabled = true;
        public enum SlideType
        {
            /// <summary>
            /// WAIT is 0, so a newly created Slide defaults to waiting.
            /// </summary>
            WAIT = 0,
            SHOW_SLIDE,
            SHOW_SLIDE_FROMSLIDE,
            SHOW_SLIDE_FROMSCREEN,
            SHOW_SCREEN,
            START_MUSIC,
            STOP_MUSIC,
            PLAY_ASYNC_SOUND,
            PLAY_SOUND,
        };
        public SlideType slideType;
        public float duration;
        public Sprite sprite;
        public int sortOrder;
        public Color startFadingColor;
        public Color endFadingColor;
        public float fadingDuration;

        //outputs
        [HideInInspector]
        public GameObject go;

        //sound
        public AudioClip clip;
        public float startVolume;
        public float endVolume;

        //general
        public Vector2 scale = new Vector2(1f, 1f);
    };
}
