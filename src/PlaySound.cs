/*
 * Plays audio on an AudioSource when signalled.
 */
using UnityEngine;

[AddComponentMenu("Small Actions/Play Sound")]
public class PlaySound : MonoBehaviour
{
    public AudioSource audioSource;

    public AudioClip sound;

    void Awake()
    {
        // Without an assigned source, one on this object is used if present.
        if (!audioSource && GetComponent<AudioSource>())
        {
            audioSource = GetComponent<AudioSource>();
        }
    }

    public void OnSignal()
    {
        // With no sound set, the source's existing clip plays.
        if (sound)
            audioSource.clip = sound;

        audioSource.Play();
    }
}
