/*
 * Plays a sound by id through the shared SoundManager after a short delay. Playback starts
 * automatically at Awake, Start or OnEnable, as autorunType selects, or by calling Play.
 */
using System.Collections;
using UnityEngine;

namespace RenleTra
{
    public class PlaySoundID : MonoBehaviour
    {
        public enum AutorunType {
            NONE, ON_EVENT, ON_AWAKE, ON_START
        }
        public AutorunType autorunType;
        public int id;
        public float volume, pit;
		public float fadeIn = 0.01f;
        public float startDelay = 0.1f;
        public bool locateToGo = true;

        void Awake() {
            if (autorunType == AutorunType.ON_AWAKE) {
                Play(id);
            }
        }

        void Start() {
            if (autorunType == AutorunType.ON_START) {
                Play(id);
            }
        }

        void OnEnable() {
            // While TrashManRecycleBin.Allocated is true, ON_EVENT playback on enable is skipped.
            if(TrashManRecycleBin.Allocated) {
                return;
            }

            if (autorunType == AutorunType.ON_EVENT) {
                Play(id);
            }
        }

        /// <summary>
        /// Waits startDelay seconds. If fadeIn is positive it fades the sound in; otherwise it
        /// plays the sound at volume and pit, positioned at this object when locateToGo is set.
        /// </summary>
        IEnumerator DelayPlay(int id) {
            yield return new WaitForSeconds(startDelay);
            if (fadeIn > 0) {
                // The fade path passes fixed 1f values, so volume and pit take effect only when
                // fadeIn is zero or less.
                SoundManager.instance.PlayFadeIn(id, fadeIn, 1f, 1f, null);
            } else {
                GameObject locator = null;
                if(locateToGo) {
                    locator = gameObject;
                }
                SoundManager.instance.PlaySelfSound(id, volume, pit, locator, false);
            }
        }

        /// <summary>
        /// Each call starts its own coroutine, so repeated calls overlap rather than restart.
        /// </summary>
        public void Play(int id) {
            StartCoroutine(DelayPlay(id));
        }
    }
}
