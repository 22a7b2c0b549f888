/*
 * Boots a scene. It waits for localization data, spawns startPrefabs under itself, and starts the
 * scene music after a short pause. It then spawns prefabs, including extra ones listed for the
 * active scene in scene data, and finally activates the objects in other. Every spawned or
 * activated object gets an "Init" message, which it need not handle. A SoundManager among the
 * start prefabs gets its volumes from global settings before that message, because its Init fixes
 * the volume of each sound entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Linq;
using RenleTra;

namespace RenleTra
{


	public class Starter : MonoBehaviour
	{
		public int musicId;
		public List<GameObject> prefabs = new List<GameObject>();
		public GameObject[] startPrefabs;
		public GameObject[] other;
		public float fadeInMusic = 0.5f;

		void Awake()
		{
			// Spawned objects are parented with worldPositionStays false, so they keep their
			// prefab positions relative to this origin.
			transform.position = Vector3.zero;
		}

		void CheckDebugSoundVol()
		{
			SoundManager.instance.volume = Singleton<GameSettings>.Instance.GlobalParams.o_totalVolume;
			SoundManager.instance.musicVolume = Singleton<GameSettings>.Instance.GlobalParams.o_musicVolume;
		}

		bool HasPrefab(GameObject prefab)
		{
			// Matches by name, so a scene prefab is skipped if any listed prefab has the same
			// name, even when it is a different asset.
			return prefabs.Any(p => p.name == prefab.name);

		}
		void CheckScenesDataPrefabs()
		{
			ScenesData.SceneData data = Singleton<GameSettings>.Instance.GlobalParams.scenesData.FindScene(SceneManager.GetActiveScene().name);
			foreach (var starterPrefab in data.starterPrefabs)
			{
				if (!HasPrefab(starterPrefab))
					prefabs.Add(starterPrefab);
			}

		}


		void StartWalkMusic()
		{
			// A musicId above 0 takes priority and fades in over fadeInMusic; otherwise the
			// scene's startMusikId, if above 0, replaces the current music with 0.1 s fades.
			if(this.musicId > 0)
			{
				Singleton<GameSettings>.Instance.StartMusic(this.musicId, this.fadeInMusic);
				return;
            }

			ScenesData.SceneData data = Singleton<GameSettings>.Instance.GlobalParams.scenesData.FindScene(SceneManager.GetActiveScene().name);
			if(data.startMusikId > 0)
			{
				Singleton<GameSettings>.Instance.StopCurrentMusic(0.1f);
				Singleton<GameSettings>.Instance.StartMusic (data.startMusikId, 0.1f);

			}
		}

		IEnumerator Start()
		{
			Singleton<LocalizManager>.Instance.LoadData();
			// Polls once per frame until the localization data is ready.
			while(!Singleton<LocalizManager>.Instance.GetIsReady())
			{
				yield return null;
			}


			foreach (var prefab in startPrefabs)
			{
				GameObject spawned = Instantiate(prefab);
				spawned.transform.SetParent(transform, false);

				SoundManager sm = spawned.GetComponent<SoundManager>();
				if(sm != null)
				{
					CheckDebugSoundVol();
				}


				spawned.SendMessage("Init", SendMessageOptions.DontRequireReceiver);
			}

			yield return new WaitForSeconds(0.2f);

			StartWalkMusic();

			CheckScenesDataPrefabs();
			foreach (var prefab in prefabs)
			{				
				GameObject spawned = Instantiate(prefab);
				spawned.transform.SetParent(transform, false);
				spawned.SendMessage("Init", SendMessageOptions.DontRequireReceiver);
			}

			
			foreach (var o in other)
			{
				o.SetActive(true);				
				// The object is activated first, because SendMessage does not reach scripts on
				// inactive objects.
				o.SendMessage("Init", SendMessageOptions.DontRequireReceiver);				
			}
		}
	}
}
