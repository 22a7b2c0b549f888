/*
 * Plays a comic as a timeline of slides in array order, creating a child object per slide and then
 * fading sprites or driving audio according to the slide's type. A shared screen sprite built in
 * Awake is the fade target for screen slides and for the skip fade. Enabling resets state and,
 * with auto play on, starts Play about 0.1 s later. Input in Update raises a skip flag that Play
 * checks between slides, handing off to Skip, which fades out the last music and the screen and
 * ends playback.
 */
using UnityEngine;
using System.Collections;

namespace RenleTra
{
  public class ComicsPlayer2 : MonoBehaviour
  {
    public Slide[] slides;
    public Sprite screenSprite;
    public Vector2 screenScale = new Vector2(100, 100);
    public int sortingOrder;
    public string sortingLayerName;

    private GameObject _screenGo;
    private Slide _lastImageSlide;
    private Slide _lastMusicSlide;
    
    private bool autoPlay = true;
    private bool _playing;
    private bool _pressSkip;
    private bool _canSkip = true;

    /// <summary>
    /// autoPlay is read in OnEnable and again when DelayPlay fires, so turning it off within the
    /// 0.1 s delay cancels the start.
    /// </summary>
    public void SetAutoPlay(bool auto)
    {
      autoPlay = auto;
    }

    void Awake()
    {
      GameObject screenGo = new GameObject("Screen");
      screenGo.transform.SetParent(transform);
      screenGo.transform.localScale = screenScale;

      SpriteRenderer sr = screenGo.AddComponent<SpriteRenderer>();
      sr.sprite = screenSprite;
      sr.sortingOrder = sortingOrder;
      if(!string.IsNullOrEmpty(sortingLayerName))
        sr.sortingLayerName = sortingLayerName;

      _screenGo = screenGo;
    }

    /// <summary>
    /// Returns the sprite of the first enabled SHOW_SCREEN slide, or null if there is none.
    /// </summary>
    private Sprite FindScreen()
    {
      foreach(var slide in slides)
      {
        if(slide.enabled && slide.slideType == Slide.SlideType.SHOW_SCREEN)
        {
          return slide.sprite;
        }
      }

      return null;
    }

    void DelayPlay()
    {
      if(autoPlay)
        StartCoroutine(Play());
    }

    /// <summary>
    /// Skip and playing state are reset on every enable so a replay does not start already
    /// skipped or refused.
    /// </summary>
    void OnEnable()
    {
      _playing = false;
      _pressSkip = false;
      _canSkip = true;

      if(autoPlay)
        Invoke("DelayPlay", 0.1f);
    }

    /// <summary>
    /// Builds the slide's object, then runs its action. Image slides, WAIT and PLAY_SOUND block
    /// until done, while music, async sound and STOP_MUSIC return at once and leave their fades
    /// running.
    /// </summary>
    IEnumerator PlaySlide(Slide slide)
    {
      PrepareSlide(slide);

      AudioSource audio = null;

      switch(slide.slideType)
      {
        case Slide.SlideType.SHOW_SLIDE:
        {
          yield return StartCoroutine(FadeIn(slide.go, slide.startFadingColor, slide.endFadingColor, slide.fadingDuration));
          _lastImageSlide = slide;
          break;
        }
        case Slide.SlideType.SHOW_SLIDE_FROMSCREEN:
        {
          // This type fades the shared screen rather than its own new sprite object, yet it still
          // becomes the last image slide.
          yield return StartCoroutine(FadeIn(_screenGo, slide.startFadingColor, slide.endFadingColor, slide.fadingDuration));
          _lastImageSlide = slide;
          break;
        }
        case Slide.SlideType.SHOW_SCREEN:
        {
          yield return StartCoroutine(FadeIn(_screenGo, slide.startFadingColor, slide.endFadingColor, slide.fadingDuration));
          break;
        }
        case Slide.SlideType.SHOW_SLIDE_FROMSLIDE:
        {
          // Fades the previous image slide's object, so an earlier image slide must have played.
          yield return StartCoroutine(FadeIn(_lastImageSlide.go, slide.startFadingColor, slide.endFadingColor, slide.fadingDuration));
          _lastImageSlide = slide;
          break;
        }
        case Slide.SlideType.WAIT:
        {
          yield return new WaitForSeconds(slide.duration);
          break;
        }
        case Slide.SlideType.START_MUSIC:
        {
          audio = slide.go.GetComponent<AudioSource>();
          StartCoroutine(CommonFuncs.FadeInMusic(audio, slide.endVolume, slide.fadingDuration));
          
          audio.PlayClip(slide.clip);
          _lastMusicSlide = slide;
          break;
        }
        case Slide.SlideType.PLAY_ASYNC_SOUND:
        {
          audio = slide.go.GetComponent<AudioSource>();
          StartCoroutine(CommonFuncs.FadeInMusic(audio, slide.endVolume, slide.fadingDuration));
          audio.PlayClip(slide.clip);
          break;
        }
        case Slide.SlideType.PLAY_SOUND:
        {
          audio = slide.go.GetComponent<AudioSource>();
          StartCoroutine(CommonFuncs.FadeInMusic(audio, slide.endVolume, slide.fadingDuration));
          audio.PlayClip(slide.clip);
          yield return new WaitForSeconds(slide.clip.length);
          break;
        }
        case Slide.SlideType.STOP_MUSIC:
        {
          // Stops whichever music slide started most recently; a STOP_MUSIC with no earlier
          // START_MUSIC has no source to read.
          audio = _lastMusicSlide.go.GetComponent<AudioSource>();
          StartCoroutine(CommonFuncs.FadeOutMusic(audio, slide.fadingDuration));
          break;
        }
      }
    }

    public IEnumerator Play()
    {
      // _playing is cleared only in OnEnable, so Play runs once per enable.
      if(_playing)
      {
        yield break;
      }

      _playing = true;
      
      int i = 0;
      foreach(var slide in slides)
      {
        // The skip flag is checked only before each slide, so a press takes effect once the
        // current slide finishes.
        if(_pressSkip)
        {
          yield return StartCoroutine(Skip());
          yield break;
        }

        if(slide.enabled)
        {
          i++;
          yield return StartCoroutine(PlaySlide(slide));
        }
      }
    }

    private void PrepareSlide(Slide slide)
    {
      // Every slide, including WAIT and STOP_MUSIC, gets a child object named after its type, and
      // that object stays under this player after the slide ends.
      GameObject go = new GameObject(slide.slideType.ToString());
      go.transform.SetParent(transform);
      go.transform.localScale = slide.scale;
      slide.go = go;

      SpriteRenderer sr = null;
      AudioSource audio = null;

      switch(slide.slideType)
      {
        case Slide.SlideType.SHOW_SLIDE:
        {
          sr = go.AddComponent<SpriteRenderer>();
          sr.sprite = slide.sprite;
          sr.sortingOrder = slide.sortOrder;
          // The layer comes from the player and the order from the slide, so slides stack within
          // one layer by sortOrder.
          if(!string.IsNullOrEmpty(sortingLayerName))
            sr.sortingLayerName = sortingLayerName;
          break;
        }
        case Slide.SlideType.SHOW_SLIDE_FROMSCREEN:
        {
          sr = go.AddComponent<SpriteRenderer>();
          sr.sprite = slide.sprite;
          sr.sortingOrder = slide.sortOrder;
          if(!string.IsNullOrEmpty(sortingLayerName))
            sr.sortingLayerName = sortingLayerName;
          break;
        }
        case Slide.SlideType.SHOW_SCREEN:
        {
          break;
        }
        case Slide.SlideType.SHOW_SLIDE_FROMSLIDE:
        {
          sr = go.AddComponent<SpriteRenderer>();
          sr.sprite = slide.sprite;
          sr.sortingOrder = slide.sortOrder;
          if(!string.IsNullOrEmpty(sortingLayerName))
            sr.sortingLayerName = sortingLayerName;
          break;
        }
        case Slide.SlideType.START_MUSIC:
        {
          // Music loops; the one-shot sounds below do not.
          audio = go.AddComponent<AudioSource>();
          audio.loop = true;
          audio.playOnAwake = false;
          break;
        }
        case Slide.SlideType.PLAY_ASYNC_SOUND:
        case Slide.SlideType.PLAY_SOUND:
        {
          audio = go.AddComponent<AudioSource>();
          audio.loop = false;
          audio.playOnAwake = false;
          break;
        }
      }
    }

    /// <summary>
    /// Lerps the sprite colour by elapsed time over duration each frame until progress passes 1,
    /// then sets the end colour. With a duration of 2, one second in gives the midpoint colour, and
    /// a duration of 0 or less jumps straight to the end. The object needs a SpriteRenderer.
    /// </summary>
    IEnumerator FadeIn(GameObject go, Color startFadingColor, Color endFadingColor, float fadingDuration)
    {
      float startTime = Time.time;
      float progress = 0;

      SpriteRenderer sr = go.GetComponent<SpriteRenderer>();

      if(fadingDuration > 0)
      {

        while(progress <= 1)
        {
          progress = (Time.time - startTime) / fadingDuration;
          sr.color = Color.Lerp(startFadingColor, endFadingColor, progress);
          yield return null;
        }
      }
      sr.color = endFadingColor;
    }

    IEnumerator Skip()
    {
      Color skipStartFadingColor = GameSettings.Instance.GlobalParams.cp_skipStartFadingColor;
      Color skipEndFadingColor = GameSettings.Instance.GlobalParams.cp_skipEndFadingColor;
      float skipFadingDuration = GameSettings.Instance.GlobalParams.cp_skipFadingDuration;

      // Stops Update from reacting to further input while the skip fade runs.
      _canSkip = false;

      AudioSource audio = null;

      if(_lastMusicSlide != null)
      {
        audio = _lastMusicSlide.go.GetComponent<AudioSource>();
        StartCoroutine(CommonFuncs.FadeOutMusic(audio, audio.volume, skipFadingDuration));
      }

      yield return StartCoroutine(FadeIn(_screenGo, skipStartFadingColor, skipEndFadingColor, skipFadingDuration));

      // The music object is deactivated only after the screen fade, which lasts as long as the
      // music fade started above.
      if(_lastMusicSlide != null)
        _lastMusicSlide.go.SetActive(false);
    }

    private void Update()
    {
      if(!_canSkip)
      {
        return;
      }

      // The pause button counts on release, while the keys and the left mouse button count on
      // press.
      if (Input.GetButtonUp(JoystickManager.pauseButtonName) || Input.GetKeyDown("space") || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown("enter") || Input.GetKeyDown(KeyCode.Return) || Input.GetMouseButtonDown(0))
      {
        _pressSkip = true;
      }
    }
  }
}
