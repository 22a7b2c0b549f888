using System;
using System.Collections;
using UnityEngine;

namespace RenleTra
{
    /// <summary>
    /// AudioSource helpers: play a clip now (the returned routine waits for its end and then calls
    /// onEnd), and fade a source out.
    /// </summary>
    public static class AudioSourceExtensions
    {
        public static IEnumerator PlayClip(this AudioSource source, AudioClip clip, Action onEnd = null)
        {
            source.clip = clip;
            source.Play();
            return WaitClipEnd(clip.length, onEnd);
        }

        static IEnumerator WaitClipEnd(float length, Action onEnd)
        {
            yield return new WaitForSeconds(length);
            if (onEnd != null)
                onEnd();
        }

        /// <summary>Lowers the volume to 0 over time, stops, restores the volume and calls onEnd.</summary>
        public static IEnumerator FadeOut(this AudioSource source, float time, Action onEnd)
        {
            float volume = source.volume;
            for (float t = 0; t < time; t += Time.unscaledDeltaTime)
            {
                source.volume = Mathf.Lerp(volume, 0f, t / time);
                yield return null;
            }
            source.Stop();
            source.volume = volume;
            if (onEnd != null)
                onEnd();
        }
    }
}
