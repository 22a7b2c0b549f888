/*
 * Keeps a list of configured sound entries, looked up by name or id, and plays each one either as
 * a detached clip at a point or through an AudioSource that the entry creates for itself. Start
 * calls Init once, which scales each entry's volume by the general or music volume and builds
 * sources for entries that ask for them. Awake stores the first active manager in a static field
 * that CreateSource and other classes rely on. Play requests pass three checks: the global
 * sound-off setting, a cap of 16 entries counted as playing, and a minimum gap since the entry's
 * last play. Each entry estimates whether it is playing from its last play time and its clip
 * length, rather than asking the audio system.
 */
using UnityEngine;
using System.Collections.Generic;
using RenleTra;
using UnityEngine.SceneManagement;

namespace RenleTra
{
	public class SoundManager : MonoBehaviour
	{
		/// <summary>
		/// One configured sound: its clip, its lookup keys, the settings for its own source, and
		/// the timing state used to throttle and count its plays.
		/// </summary>
		[System.Serializable]
		public class SoundGroup
		{
			public int sound_id;
			public string soundName;
			public AudioClip audioClip;

			public int sourcePriority = 128;
			[Range(0,1)]
			public float volumeCoef = 1;	

			[Range(0,2)]
			public float sourcePitch = 1;	

			public bool isMusic;
			public bool createSource;
			public float minDistance = 5;
			public float maxDistance = 50;

			public Vector2 pitchSpread;

			[Range(0, 1)]
			public float spatialBlend;

			/// <summary>
			/// Every play path increments this on a successful play, and nothing here resets it.
			/// </summary>
			public int playTimes = 0;

			public void AddPlayTimes()
			{
				++playTimes;
			}
			public AudioSource Source { get { return source; } }

			public float Volume { get { return volume; } }

			private AudioSource source;
			private float volume;
			/// <summary>
			/// Time.time of the last MarkTime call; 0 means never marked, which CheckDeltaTime and
			/// IsPlay detect with the 0.001 threshold.
			/// </summary>
			private float _lastTime = 0;

			public void MarkTime()
			{
				_lastTime = Time.time;
			}

			public float DeltaTime()
			{
				return Time.time - _lastTime;
			}

			public bool CheckDeltaTime(float maxDeltaTime = 0)
			{
				// True if the entry was never played, or if at least maxDeltaTime seconds have
				// passed; with the default of 0 every marked entry passes too, e.g. last play at
				// 3.0 and now 3.0 gives 0 >= 0.
				return _lastTime < 0.001f || DeltaTime() >= maxDeltaTime;
			}			

			public bool IsPlay()
			{				
				if (audioClip == null)
					return false;

				if (_lastTime < 0.001f)
					return false;

				// Estimate only: a 2.5 s clip marked at 10.0 counts as playing until Time.time
				// reaches 12.5, whatever the pitch and even if the source was stopped.
				return DeltaTime() < audioClip.length;
			}

			public void Init(float aVolume, int index)
			{
				// Volume is fixed here as the group volume times the entry's coefficient, e.g. 0.8
				// * 0.5 = 0.4, so later changes to SoundManager.volume do not reach entries that
				// are already initialized.
				volume = aVolume * volumeCoef;

				// Source stays null without createSource, so any caller that touches Source
				// depends on this flag.
				if(createSource)
					CreateSource(index);
			}

			private void CreateSource(int index)
			{
				string clipName = soundName;
				if(string.IsNullOrEmpty(clipName)) // for old level files.
				{
					// The fallback needs audioClip to be set whenever soundName is empty.
					clipName = audioClip.name;
				}

				string name = string.Format("AudioSource_{0}_{1}", index, clipName);
				GameObject sourceObject = new GameObject(name);

				source = sourceObject.AddComponent<AudioSource>();
				// Needs SoundManager.instance, which Awake sets before Start calls Init.
				source.transform.parent = SoundManager.instance.transform;
				source.playOnAwake = false;
				source.clip = audioClip;
				source.volume = volume;
				source.loop = isMusic;
				source.priority = sourcePriority;
				source.pitch = sourcePitch;
				source.minDistance = minDistance;
				source.maxDistance = maxDistance;
				source.spatialBlend = spatialBlend;
			}

			public void PlaySound(Vector3 atPosition, float v = 0, float pit = 0)
			{				
				// The gap is read before MarkTime so it measures the time back to the previous
				// play.
				float deltaTime = DeltaTime();
				MarkTime();
				source.transform.position = atPosition;
				// A music source that is already playing is left alone. A one-shot whose source is
				// busy ignores a repeat within 45 ms of its last play, so rapid triggers do not
				// stack.
				if (source.isPlaying)
				{
					if (isMusic)
						return;

					if (deltaTime < 0.045f)
						return;
				}

				// A nonzero v overrides the volume: music sets it on the source and restarts,
				// while one-shots pass v as the PlayOneShot scale. Pitch changes only when v and
				// pit are both nonzero, and the new pitch stays on the source.
				if(v != 0)
				{
					if(pit != 0)
						source.pitch = pit;

					if(isMusic)
					{
						source.volume = v;
						source.Stop();
						source.Play();
					}
					else
						source.PlayOneShot(audioClip, v);
				}
				else
				{
					// Without v the source keeps its current volume and pitch.
					if(isMusic)
					{
						source.Stop();
						source.Play();
					}
					else
						source.PlayOneShot(audioClip);
				}

				AddPlayTimes();
			}
		}
		
		/// <summary>
		/// Minimum seconds between plays of the same entry; CheckDeltaTime uses it on every play
		/// path.
		/// </summary>
		public float maxDeltaTime = 0f;
			
		public float volume = 1;
		public float musicVolume = 1;
		public float maxSoundRadius = 10;

		public List<SoundGroup> sound_List = new List<SoundGroup>();

		Camera _camera;
		
		/// <summary>
		/// Set by the first active manager's Awake; any later manager only logs a warning.
		/// </summary>
		public static SoundManager instance;
		
		bool _inited;

		/// <summary>
		/// showTime and maxPlay are used only by Update, which samples TotalPlay every 2 seconds.
		/// </summary>
		float showTime;
		float maxPlay;

		public void Init()
		{
			// Init must run only once, because a second pass would create another set of sources;
			// Starter also sends an "Init" message to spawned objects, and Start calls Init as
			// well.
			if (_inited)
				return;

			for (int i = 0; i < sound_List.Count; ++i)
			{
				SoundGroup s = sound_List[i];

				float groupVolume = volume;
				// Music entries are scaled by musicVolume instead of volume.
				if (s.isMusic)
					groupVolume = musicVolume;					

				s.Init(groupVolume, i);

			} //	for i

			_inited = true;

		}

		public void Awake()
		{			
			_camera = Camera.main;
			// An inactive manager never registers itself as instance.
			if (!gameObject.activeSelf)
				return;			

			if (instance != null)
			{
				Debug.LogWarning("Delete SoundManager dublicat! " + SceneManager.GetActiveScene().name);
			}
			else
			{
				instance = this;
			}
		}//Awake

		public void Start()
		{
			Init();			
		}

		/// <summary>
		/// Counts entries, not voices: an entry with several overlapping one-shots adds 1.
		/// </summary>
		int TotalPlay()
		{
			int sum = 0;
			for (int i = 0; i < sound_List.Count; ++i)
			{
				SoundGroup s = sound_List[i];
				if (s.IsPlay())
					++sum;
			}

			return sum;
		}

		/// <summary>
		/// PlayClipAtPoint plays on a temporary source at pos using the volume fixed in Init, so
		/// this path ignores any source the entry created.
		/// </summary>
		public void PlayingSound(string _soundName, Vector3 pos)
		{
			if (Singleton<GameSettings>.Instance.GlobalParams.soundsOFF)
				return;

			// Once 16 or more entries are estimated as playing, new requests are dropped without a
			// message.
			if (TotalPlay() >= 16)
				return;

			int i = FindSound(_soundName);
			if (i == -1)
			{
				Debug.LogWarning("SoudManager error: sound " + _soundName + " is not founded");
				return;					
			}

			SoundGroup s = sound_List[i];
			// MarkTime runs only after the checks pass, so rejected requests do not push back the
			// entry's timer.
			if(! s.CheckDeltaTime(maxDeltaTime))
				return;

			s.MarkTime();

			AudioSource.PlayClipAtPoint(s.audioClip, pos, s.Volume);
			s.AddPlayTimes();

		}
		public void PlayingSound(string _soundName)
		{
			// Uses the camera captured in Awake.
			PlayingSound(_soundName, _camera.transform.position);
		}

		public void PlayingSound(int _id, Vector3 pos)
		{
			if (Singleton<GameSettings>.Instance.GlobalParams.soundsOFF)
				return;

			if (TotalPlay() >= 16)
				return;

			int i = FindSound(_id);
			if (i == -1)
			{
				Debug.LogWarning("SoudManager error: sound " + _id + " is not founded");
				return;
			}
			
			SoundGroup s = sound_List[i];

			if (!s.CheckDeltaTime(maxDeltaTime))
				return;

			s.MarkTime();


			if (s == null || s.audioClip == null)
				return;

			AudioSource.PlayClipAtPoint(s.audioClip, pos, s.Volume);
			s.AddPlayTimes();
		}

		public void PlayingSound(int _soundid)
		{
			// Negative ids are ignored, so callers can pass -1 to mean no sound.
			if (_soundid < 0)
				return;

			PlayingSound(_soundid, _camera.transform.position);			
		}

		public void StopSound(int _soundid)
		{
			if (_soundid < 0)
				return;

			int i = FindSound(_soundid);
			if (i == -1)
			{
				Debug.LogWarning("SoudManager error: sound " + _soundid + " is not founded");
				return;
			}

			SoundGroup s = sound_List[i];
			// Only entries with their own source can be stopped; clips started with
			// PlayClipAtPoint cannot be reached here.
			if(s.createSource)
			{
				s.Source.Stop();
			}
		}

		/// <returns> time in secound </returns>
		public float PlaySelfSound(int _soundid, float volume = 0, float pit = 0, GameObject go = null, bool usePlay = false)
		{
			// Returns the clip length in seconds when a play is attempted and 0 when a check
			// rejects it; PlayFadeIn reads 0 as "not played".
			if (Singleton<GameSettings>.Instance.GlobalParams.soundsOFF)
				return 0;

			if (TotalPlay() >= 16)
				return 0;

			if (_soundid < 0)
				return 0;

			int i = FindSound(_soundid);
			if (i == -1)
			{
				Debug.LogWarning("SoudManager error: sound " + _soundid + " is not founded");
				return 0;
			}

			SoundGroup s = sound_List[i];

			if (!s.CheckDeltaTime(maxDeltaTime))
				return 0;

			Vector3 pos = _camera.transform.position;
			if(go != null)
			{
				pos = go.transform.position;
				Vector3 cam = _camera.transform.position;
				cam.z = go.transform.position.z;
				// Distance is measured with the camera's z replaced by the object's, so only x and
				// y count, e.g. camera (0,0,-10) and object (6,8,0) give 10, which is not above
				// the default radius of 10, so the sound plays.
				float distToCamera = (cam - pos).magnitude;				
				if(distToCamera > maxSoundRadius)
				{					
					return 0;
				}
			}

			if (s.createSource)
			{			
				// usePlay switches the entry to music mode for good, with looping off, so
				// PlaySound restarts the source instead of layering one-shots and skips it while
				// it is still playing.
				if(usePlay)
				{
					s.isMusic = true;
					s.Source.loop = false;
				}						
				s.PlaySound(pos, volume, pit);
			}
			else
			{
				// Without its own source the entry goes through PlayingSound at the camera's
				// depth, which runs its checks again and marks the time.
				pos.z = _camera.transform.position.z;
				PlayingSound(_soundid, pos);
			}
			
			// Returns the full length even when PlaySound itself skipped the play, as with music
			// already playing or a repeat within 45 ms.
			return s.audioClip.length;
		}

		public float PlayFadeIn(int _soundid, float fadeInTime, float volume = 0, float pit = 0, GameObject go = null)
		{
			// Starting at 0.001 means PlaySound takes its nonzero-volume branch with the source
			// almost silent, and the coroutine then raises the volume.
			float sndTimeInSec = PlaySelfSound(_soundid,0.001f, pit, go);
			if (sndTimeInSec < 0.001f) // was no played
				return 0;

			int i = FindSound(_soundid);
				
			SoundGroup s = sound_List[i];
			// Target volume is the explicit volume times volumeCoef, e.g. 0.6 * 0.5 = 0.3; a
			// volume of 0 falls back to the entry's Volume.
			float maxVol = volume * s.volumeCoef;
			if (Mathf.Approximately(volume, 0))
				maxVol = s.Volume;

			StartCoroutine(CommonFuncs.FadeInMusic(s.Source, maxVol, fadeInTime));			
			return s.audioClip.length;
		}
		public float PlayFadeOut(int _soundid, float fadeOutTime, float volume = 0, float pit = 0, GameObject go = null)
		{			
			// The index is used directly, so the id must exist in sound_List.
			int i = FindSound(_soundid);
			SoundGroup s = sound_List[i];

			float maxVol = volume * s.volumeCoef;
			if (Mathf.Approximately(volume, 0))
				maxVol = s.Volume;

			StartCoroutine(CommonFuncs.FadeOutMusic(s.Source, maxVol, fadeOutTime));			
			return s.audioClip.length;

		}

		public void FadeOutMusic(int musicId, float maxVol, float fadeOutTime)
		{
			int i = FindSound(musicId);			
			SoundGroup s = sound_List[i];
			// maxVol is passed to the coroutine unchanged, without volumeCoef.
			StartCoroutine(CommonFuncs.FadeOutMusic(s.Source, maxVol, fadeOutTime));
		}

		public void FadeInMusic(int musicId, float fadeInTime)
		{
			int i = FindSound(musicId);
			SoundGroup s = sound_List[i];
			StartCoroutine(CommonFuncs.FadeInMusic(s.Source, fadeInTime));
		}

		int FindSound(string _soundName)
		{
			for (int i = 0; i < sound_List.Count; ++i)
			{
				if (sound_List[i].soundName == _soundName)
					return i;
			}

			return -1;
		}

		/// <summary>
		/// Linear search that returns the first match, so among duplicate ids the earliest entry
		/// wins; -1 means not found.
		/// </summary>
		int FindSound(int _id)
		{
			for (int i = 0; i < sound_List.Count; ++i)
			{
				if (sound_List[i].sound_id == _id)
					return i;
			}

			return -1;
		}
		/// <summary>
		/// Every 2 seconds it samples TotalPlay and keeps the highest count in maxPlay.
		/// </summary>
		void Update()
		{	
			showTime += Time.deltaTime;			
			if(showTime > 2.0f)
			{
				showTime = 0;

				int sum = TotalPlay();
				if (sum > maxPlay)
					maxPlay = sum;

			}
		}
	}

}
