/*
 * Game state that introduces a UFO boss fight. On entry, a coroutine subscribes to the boss-death
 * event, finds the mini-boss HUD bar and the distance text, and plays the start sound after
 * delaySound. After delaySpawnBoss it spawns the UFO, binds its health bar and optional patrol
 * route, and enables per-frame updates. While the boss lives, Update points an arrow from the hero
 * toward the UFO. When the matching boss dies, the arrow and text are hidden, active enemy bullets
 * are despawned, and a frame later the event is removed and the state finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace RenleTra
{
	public class UFOStartState : GameState 
	{
		public GameObject arrow;

		public GameObject ufoPrefab;
		public Transform ufoSpawnPos;
		public int startSoundId;

		public float arrowToUFODistance = 1f;
		public int routeId = -1;
		public float delaySound = 1f;
		public float delaySpawnBoss = 1f;

		GameObject _ufo;
		bool _canUpdate = false;
		GameObject _hero;

		Text distText;

		Slider hpBar;
		Boss boss;

		void SetBossEvent()
		{
			SceneEvents.instance.onBossDeaded += OnBossDeaded;
		}

		void RemoveBossEvent()
		{
			SceneEvents.instance.onBossDeaded -= OnBossDeaded;
		}



		void OnBossDeaded(GameObject go)
		{
			// A null object, or a death reported before the boss is spawned, is treated as this
			// boss; otherwise the names must match.
			if (go != null)
			{
				if (boss != null)
				{
					if (go.name != boss.name)
						return;
				}
			}
			
			if (arrow != null)
				arrow.SetActive(false);

			if (distText != null)
				distText.gameObject.SetActive(false);

			StartCoroutine(ProtectHero());

		}

		System.Collections.IEnumerator ProtectHero()
		{
			HideBullets();

			// StartCoroutine runs up to this point synchronously inside the death handler, so the
			// unsubscribe and the state finish happen a frame later.
			yield return 0;
			RemoveBossEvent();

			StateFinish(0, string.Empty);
		}

		void HideBullets()
		{
			Bullet[] bullets = FindObjectsOfType<Bullet>();

			int count = 0;
			foreach (Bullet b in bullets)
			{
				// Only active enemy bullets are despawned; hero bullets remain.
				if (b.gameObject.activeSelf && b.IsEnemyBullet)
				{
					TrashMan.despawn(b.gameObject);
					count++;
				}
			}
		}


		void FindBar(string barName)
		{
			// The slider is looked up only once; later calls keep the first result.
			if (hpBar == null)
				hpBar = GameManager.instance.FindHudSlider(barName, false);
		}

		
		System.Collections.IEnumerator Init()
		{
			SetBossEvent();

			yield return new WaitForSeconds(0.3f);

			FindBar(Singleton<GameSettings>.Instance.GlobalParams.miniBossHealthBar);

			Transform distPanel = GameManager.instance.hud.FindPanel("ToBankDistText");
			distText = distPanel.GetComponent<Text>();
			_hero = GameManager.instance.hero;

			// The 0.3 s already waited counts toward delaySound: delaySound 1 waits 0.7 s more,
			// and any value under 0.3 waits none.
			float delay = delaySound - 0.3f;
			if (delay < 0)
				delay = 0;
			yield return new WaitForSeconds(delay);

			SoundManager.instance.PlaySelfSound(startSoundId, 0, 0, null, false);

			yield return new WaitForSeconds(delaySpawnBoss);

			_ufo = TrashMan.SafeSpawn(ufoPrefab, ufoSpawnPos.position, ufoSpawnPos.rotation, 0);
			boss = _ufo.GetComponent<Boss>();
			boss.initPosition(new float[]{ufoSpawnPos.position.x, ufoSpawnPos.position.y});
			// Binds the boss health to the bar found earlier, which may be null if the lookup
			// failed.
			boss.health.SetValueBar(hpBar);

			PatrolFlyer pf = _ufo.GetComponent<PatrolFlyer>();

			// A negative routeId keeps the prefab's own patrol route.
			if (routeId >= 0) {
				pf.patrolRouteId = routeId;
			}
			
			_ufo.SetActive(true);
			_canUpdate = true;
		}

		public override void StateEnter ()
		{
			StartCoroutine(Init());
		}



		void DrawArrow()
		{
			// Stops moving the arrow once the boss is dead; the death handler hides it.
			if (boss.IsDead)
				return;
			float dist = arrowToUFODistance;

			if (arrow != null && _hero != null)
			{
				Camera cam = Camera.main;
				Bounds b = cam.OrthographicBounds();
		
				b.center = new Vector3(b.center.x, b.center.y, 0);
				// Distance from the UFO to the nearest point of the camera's bounds flattened to z
				// 0, which is zero while the UFO is inside them.
				float ufoOuterBound = Mathf.Sqrt(b.SqrDistance(_ufo.transform.position));

				// The arrow distance grows with how far off-screen the UFO is: with the default 1
				// and a UFO 3 units outside, dist is 1 + 3 + 1.44 = 5.44.
				dist = arrowToUFODistance + ufoOuterBound + 1.44f;

				if (distText != null && !distText.gameObject.activeSelf)
				{
					distText.gameObject.SetActive(true);
				}

				CommonFuncs.DrawArrowAndText(arrow.transform, _hero.transform, _ufo.transform, dist, distText, "dist", 2f);
			}
		}

		void Update()
		{
			// Nothing draws until Init has spawned the UFO, so boss and _ufo are set whenever
			// DrawArrow runs.
			if (!_canUpdate)
				return;

			
			DrawArrow();
			
		}

		
	}
}
