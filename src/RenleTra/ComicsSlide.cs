/*
 * Runs one comic panel as a fixed timeline: wait delay1, play the effect clips, wait delay2, stop
 * or fade the music, start music or a one-off sound, wait delay3, fade the sprite's alpha out or
 * in, then wait delay4. playType decides which audio steps run, while the delays and the sprite
 * fade apply to every type. Fades use fadeOutTime as their duration and Time.time for progress.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;


namespace RenleTra
{
  public class ComicsSlide : MonoBehaviour
  {
    public enum PlayType
    {
      EFFECTS, START_MUSIC, STOP_MUSIC, FADING_STOP_MUSIC, EFFECTS_AND_FADING_STOP_MUSIC, LONG_EFFECT, ONLY_SLIDE, THIS_SOUND
    }
    public PlayType playType;
    public float delay1;

    public AudioClip[] effectsSoundSequence;
    public float effectsDelay;

    public float delay2;

    public AudioClip playSound;

    public float delay3;

    public float delay4;
    
    public AudioSource musicSource;

    public bool fadingOut = true;
    public bool fadingIn = true;

    public float musicVolume = 1f;
    public float fadeOutTime = 1f;

    public IEnumerator Play()
    {
      yield return new WaitForSeconds(delay1);

      if(playType == PlayType.EFFECTS || playType == PlayType.EFFECTS_AND_FADING_STOP_MUSIC || playType == PlayType.LONG_EFFECT)
      {
        foreach(AudioClip effect in effectsSoundSequence)
        {
          float effectLength = PlaySound(effect);
          // LONG_EFFECT skips waiting for each clip, so clips overlap: two 1.5 s clips with
          // effectsDelay 0.5 take 4 s under EFFECTS but 1 s under LONG_EFFECT.
          if(playType != PlayType.LONG_EFFECT)
            yield return new WaitForSeconds(effectLength);

          yield return new WaitForSeconds(effectsDelay);
        }
      }

      yield return new WaitForSeconds(delay2);

      if(playType == PlayType.STOP_MUSIC && musicSource != null)
        musicSource.Stop();

      if(playType == PlayType.FADING_STOP_MUSIC || playType == PlayType.EFFECTS_AND_FADING_STOP_MUSIC)
        if(musicSource != null)
          yield return StartCoroutine(FadeOutMusic());

      // START_MUSIC plays playSound on musicSource. THIS_SOUND plays it on this object's
      // AudioSource through a coroutine that is not awaited, so its fade overlaps the steps after
      // it.
      if(playType == PlayType.START_MUSIC && playSound != null)
        PlayMusic(playSound);
      else
        if(playType == PlayType.THIS_SOUND && playSound)
          StartCoroutine(PlayThisSound(playSound));

      yield return new WaitForSeconds(delay3);

      // fadingOut wins when both flags are set; with both off, the sprite is left as it is.
      if(fadingOut)
        yield return StartCoroutine(FadeOut());
      else
        if(fadingIn)
          yield return StartCoroutine(FadeIn());

      yield return new WaitForSeconds(delay4);
    }

    /// <summary>
    /// Plays the clip, waits a third of its length, then lowers the volume from 1 to 0 over
    /// fadeOutTime; a 3 s clip starts fading at 1 s.
    /// </summary>
    IEnumerator PlayThisSound(AudioClip clip)
    {
      float clipLength = clip.length;

      GetComponent<AudioSource>().PlayClip(playSound);

      yield return new WaitForSeconds(clipLength / 3f);

      float startTime = Time.time;
      float progress = 0;

      while(progress <= 1)
      {
        progress = (Time.time - startTime) / fadeOutTime;
        GetComponent<AudioSource>().volume = Mathf.Lerp(1f, 0f, progress);
        yield return null;
      }

      GetComponent<AudioSource>().volume = 0;
    }

    IEnumerator FadeOut()
    {
      float startTime = Time.time;
      float progress = 0;

      SpriteRenderer sr = GetComponent<SpriteRenderer>();

      while(progress <= 1)
      {
        progress = (Time.time - startTime) / fadeOutTime;

        sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, Mathf.Lerp(1f, 0f, progress));

        yield return null;
      }

      // progress has passed 1 here and Mathf.Lerp clamps, so alpha ends at exactly 0.
      sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, Mathf.Lerp(1f, 0f, progress));
    }

    IEnumerator FadeIn()
    {
      float startTime = Time.time;
      float progress = 0;

      SpriteRenderer sr = GetComponent<SpriteRenderer>();

      while(progress <= 1)
      {
        progress = (Time.time - startTime) / fadeOutTime;

        sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, Mathf.Lerp(0f, 1f, progress));

        yield return null;
      }

      sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, 1f);
    }

    IEnumerator FadeOutMusic()
    {
      float startTime = Time.time;
      float progress = 0;

      // The fade always runs from volume 1 to 0 whatever the starting volume.
      while(progress <= 1)
      {
        progress = (Time.time - startTime) / fadeOutTime;
        musicSource.volume = Mathf.Lerp(1f, 0f, progress);
        yield return null;
      }

      musicSource.volume = 0;
      // The clip is swapped only once the fade is over, which stops the faded music.
      musicSource.clip = playSound;
    }

    public virtual float PlaySound(AudioClip clip)
    {
      // Returns the clip length so Play can wait it out; with no AudioSource or no clip it returns
      // 0 and nothing plays.
      if(GetComponent<AudioSource>() != null && clip != null)
      {
        GetComponent<AudioSource>().PlayClip(clip);
        return clip.length;
      }
      return 0;
    }

    public virtual float PlayMusic(AudioClip clip)
    {
      // musicVolume is applied even when no clip is given.
      if(musicSource != null)
        musicSource.volume = musicVolume;

      if(musicSource != null && clip != null)
      {
        musicSource.PlayClip(clip);
        return clip.length;
      }

      return 0;
    }

    void Start () 
    {
	
    }

  }
}
