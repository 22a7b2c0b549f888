// Stand-in for Unity's audio (AudioSource, AudioClip, AudioListener, UnityEngine.Audio; the Unity engine is not here): sources keep their settings and play state over real (unscaled) time; no sound is made.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        int _samples, _frequency;

        public float length => _frequency > 0 ? (float)_samples / _frequency : 0f;

        AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, _samples = lengthSamples, _frequency = frequency };
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    // A MonoBehaviour here (a Behaviour in Unity) so that the engine loop's OnEnable/OnDisable reach it for playOnAwake.
    public class AudioSource : MonoBehaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;

        bool _playing;
        float _start, _oneShotsEnd;   // Time.unscaledTime marks

        // True from Play until Stop, or until the clip has run its length (never while looping);
        // also while a one-shot is sounding.
        public bool isPlaying =>
            (_playing && clip != null && (loop || Time.unscaledTime - _start < clip.length)) || Time.unscaledTime < _oneShotsEnd;

        void OnEnable()
        {
            if (playOnAwake) Play();
        }

        void OnDisable() => Stop();

        public void Play()
        {
            if (clip == null) return;
            _playing = true;
            _start = Time.unscaledTime;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null) _oneShotsEnd = Mathf.Max(_oneShotsEnd, Time.unscaledTime + clip.length);
        }

        public void Stop()
        {
            _playing = false;
            _oneShotsEnd = 0f;
        }

        // A temporary "One shot audio" object that plays the clip and is destroyed after its length.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.spatialBlend = 1f;
            source.volume = volume;
            source.Play();
            Object.Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
        }
    }
}

namespace UnityEngine.Audio
{
    // src imports this namespace and uses nothing from it; the mixer holds no state here.
    public class AudioMixer : Object
    {
    }
}
