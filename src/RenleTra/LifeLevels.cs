/*
 * Defines the timed difficulty levels that drive enemy spawning. LifeLevels holds the list,
 * advances the current index when a level's scaled duration runs out, and saves or restores
 * progress through GameSettings. Each LifeLevel decides when to spawn, how many enemies may be
 * alive and which prefab name to use, all scaled by the static difficultyKoefs. A level spawns
 * either in bursts with idle pauses or, when its SpawnIntensity is enabled, at an interval that
 * shrinks while the cap grows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace RenleTra
{
	[Serializable]
	public class SpawnIntensity
	{
		public bool enabled;
		public float changeInterval = 5;
		public int incrementMobCount = 1;
		public float decrementSpawnTime = 0.5f;
		public int maxEnemies = 100;
		public float minSpawnInterval = 0.5f;
		public int startMaxEnemies = 1;
		public float startSpawnInterval = 10;
		float timeIntensity;//текущее время зарядки
		float timeSpawn;//текущее время спавна

		[HideInInspector]
		public int curMaxEnemies = 1;//макс количество монстров
		[HideInInspector]
		public float curSpawnInterval = 10;//интервал между спавнами


		/// <summary>
		/// Copies the start values into the current ones and clears both timers. Both Check methods
		/// add Time.deltaTime, so they expect one call per frame.
		/// </summary>
		public void Init()
		{
			timeIntensity = 0;
			timeSpawn = 0;
			curMaxEnemies = startMaxEnemies;
			curSpawnInterval = startSpawnInterval;
		}
		/// <summary>
		/// Изменяем настройки интенсивности появления
		/// </summary>
		void ChangeIntensity()
		{
			// Each change moves both values one step toward their bounds. With the defaults, the
			// interval falls from 10 by 0.5 every 5 seconds and stops at 0.5 after 19 changes,
			// about 95 seconds.
			if (curMaxEnemies < maxEnemies) curMaxEnemies+=incrementMobCount;
			if (curSpawnInterval > minSpawnInterval) curSpawnInterval-=decrementSpawnTime;
		}
		/// <summary>
		/// Проверяет время на смену сложности
		/// </summary>
		public bool CheckTime()
		{
			if (!enabled) return false;
			timeIntensity+= Time.deltaTime;
			if (timeIntensity > changeInterval)
			{
				timeIntensity = 0;
				ChangeIntensity();
				return true;
			}
			return false;
		}
		/// <summary>
		/// Проверяет время на появление монстра
		/// </summary>
		public bool CheckTimeSpawn()
		{
			timeSpawn+=Time.deltaTime;
			if (timeSpawn > curSpawnInterval)
			{
				timeSpawn = 0;
				return true;
			}
			return false;
		}
	}
	/// <summary>
	/// weight is the live value used by SearchRandomIndexByWeight. It starts at spawnChance, and
	/// the two adjusters keep it between 0 and spawnChance.
	/// </summary>
	[Serializable]
	public class EnemySpawnInfo
	{
		public GameObject enemyPrefab;
		[HideInInspector]
		public float weight;
		public float spawnChance = 100;
		public float spawnRealChance = 100;

		public void Init()
		{
			weight = spawnChance;
		}

		public void ReductW()
		{
			GlobalParams gp = Singleton<GameSettings>.Instance.GlobalParams;
			weight = weight - gp.w_ReductFactor;
			if(weight < 0) weight = 0;
		}

		/// <summary>
		/// Adds w_multiplyFactor rather than multiplying, capped at spawnChance, so a type that was
		/// not picked recovers toward its configured chance.
		/// </summary>
		public void MuliplyW()
		{
			GlobalParams gp = Singleton<GameSettings>.Instance.GlobalParams;
			weight = weight + gp.w_multiplyFactor;
			if(weight > spawnChance) weight = spawnChance;
		}
	}

	[Serializable]
	public class LifeLevel
	{
		public string lName;
		[SerializeField] int maxEnemies;
		[SerializeField] float respawn_time;
		[SerializeField] float idle_time;
		[SerializeField] float duration;

		/// <summary>
		/// Getters scale the serialized values by LifeLevels.difficultyKoefs. For example, 7
		/// enemies with maxEnemiesKoef 1.2 give 8.4, which rounds to 8.
		/// </summary>
		public int MaxEnemies {
			get {
				int result = Mathf.RoundToInt(LifeLevels.difficultyKoefs.maxEnemiesKoef * maxEnemies);
				return result;
			}
		}
		public float Respawn_time {
			get {
				float result = respawn_time * LifeLevels.difficultyKoefs.respTimeKoef;
				return result;
			}
		}
		public float Idle_time {
			get {
				float result = idle_time * LifeLevels.difficultyKoefs.idleTimeKoef;
				return result;
			}
		}
		public float Duration {
			get {
				float result = duration * LifeLevels.difficultyKoefs.durationKoef;
				return result;
			}
		}

		public SpawnIntensity autoIntensity;
		public List<EnemySpawnInfo> enemyInfos;

		[HideInInspector]
		public float levelTime;
		[HideInInspector]
		public int level;
		bool _lastLevel;
		float _respawn_timer;
		int origMax;
		int respawn_count;

		void CheckInfos()
		{
			foreach(EnemySpawnInfo info in enemyInfos)
			{
				if (info.enemyPrefab == null)
				{
					Debug.LogError("LiveLevel error in level:"+level+" prefab cannot be null");
					continue;
				}
				if (info.spawnChance <= 0 || info.spawnChance > 100)
				{
					Debug.LogError("LiveLevel error in level:"+level+" spawnChance is out range: [0..100] " + info.spawnChance);
					continue;
				}
				if (info.enemyPrefab.GetComponent<BaseEnemy>() == null)
				{
					Debug.LogError("LiveLevel error in level:"+level+" prefab "+info.enemyPrefab.name+" is not enemy");
					continue;
				}
			}
		}

		public void InitWeights ()
		{
			foreach(EnemySpawnInfo e in enemyInfos)
			{
				e.Init();
			}			
		}
		public void InitLevel(int l, bool last)
		{
			// Starting _timeIdle at Idle_time makes the idle check in IsRespawnTime pass at once,
			// so the first burst has no pause.
			_timeIdle = Idle_time;
			this.level = l;
			_lastLevel = last;
			CheckInfos();
			origMax = maxEnemies;
			// A missing duration becomes one full burst plus 2 seconds. For example, respawn_time
			// 3 and maxEnemies 10 give 32, which durationKoef then scales.
			if (duration <= 0)
			{
				duration = respawn_time*maxEnemies+2;
			}
			InitWeights();
		}

		public bool IsLastLevel()
		{
			return _lastLevel;
		}

		public float TimeIdle
		{
			get { return		GetTimeIdle();
			}
		}

		float _timeIdle = 100;

		float GetTimeIdle()
		{
			float result= _timeIdle;
			if (_timeIdle > Idle_time)
			{
				result = 0;
			}
			return result;
		}


		/// <summary>
		/// Changes the raw cap, so it affects MaxEnemies and the FEW cheat but not the auto
		/// intensity cap.
		/// </summary>
		public void TempModifyMaxEnemies(float coeff)
		{
			maxEnemies = Mathf.RoundToInt(maxEnemies*coeff);
		}
		public void RestoreMaxEnemies()
		{
			maxEnemies = origMax;
		}
		/// <summary>
		/// Tells whether one more enemy may spawn given the total alive. The FEW cheat takes a
		/// tenth of the raw cap by integer division, so a cap of 25 allows 2 and any cap below 10
		/// allows none.
		/// </summary>
		public bool CheckMaxEnemies(int total)
		{
			if (Singleton<GameSettings>.Instance.cheat_codes.easy_enemies == GameSettings.CheatCodes.EasyEnemyType.FEW)
			{
				return total < maxEnemies/10;
			}
			if (autoIntensity.enabled)
			{
				return total < autoIntensity.curMaxEnemies;
			}
			return total < MaxEnemies;
		}
		/// <summary>
		/// Adds frame time on each call, so it belongs in one call per frame, as LifeLevels.Update
		/// makes.
		/// </summary>
		public bool IsEndDuration()
		{
			levelTime += Time.deltaTime;
			return levelTime >= Duration;

		}

		/// <summary>
		/// Without auto intensity, spawning runs in bursts: after MaxEnemies spawns the idle timer
		/// resets and spawning pauses for Idle_time.
		/// </summary>
		public bool IsRespawnTime()
		{
			if (autoIntensity.enabled)
			{
				autoIntensity.CheckTime();
				return autoIntensity.CheckTimeSpawn();
			}

			// The respawn timer keeps running during the idle pause. Once the pause ends, a spawn
			// follows on the next frame if Respawn_time has already passed.
			_respawn_timer+= Time.deltaTime;
			_timeIdle+=Time.deltaTime;
			// Compares against the coefficient-scaled Idle_time, as GetTimeIdle does.
			if (_timeIdle < Idle_time)
			{
				return false;
			}
			if (_respawn_timer > Respawn_time)
			{
				_respawn_timer = 0;
				respawn_count++;
				if (respawn_count >= MaxEnemies)
				{
					respawn_count = 0;
					_timeIdle = 0;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Converts spawnChance into percentages of the total and draws an integer from 0 to 99. It
		/// then walks ranges that each start one above the previous end, so two equal entries cover
		/// 0 to 50 and 51 to 101.
		/// </summary>
		int SearchRandomIndexByChance()
		{
			float total = 0;
			int i;
			EnemySpawnInfo info;
			for (i=0;i<enemyInfos.Count;i++)
			{
				info = enemyInfos[i];
				total += info.spawnChance;
			}
			for (i=0;i<enemyInfos.Count;i++)
			{
				info = enemyInfos[i];
				info.spawnRealChance = (info.spawnChance * 100) / total;
			}
			// The Random number is between the sums
			int realTotal = Random.Range(0, 100);
			// reset current to 0
			float current = 0;
			for (i=0;i<enemyInfos.Count;i++)
			{
				info = enemyInfos[i];
				// define the range
				float max = current + info.spawnRealChance;
				// use this object if it is in range
				if (realTotal >= current && realTotal <= max)
				{
					return i;
				}
				current = max + 1;
			}
			return -1;
		}

		/// <summary>
		/// Uses the same range walk over the live weights, and also adjusts them: the picked entry
		/// loses weight and every other entry gains. For weights 60 and 40, a draw of 30 picks the
		/// first, while a draw of 75 moves the second range to 61 to 101 and picks it.
		/// </summary>
		int SearchRandomIndexByWeight()
		{
			GlobalParams gp = Singleton<GameSettings>.Instance.GlobalParams;
			//попытка реализовать более корректный рандом
			float total = 0;
			int i;
			EnemySpawnInfo info;
			for (i=0;i<enemyInfos.Count;i++)
			{
				info = enemyInfos[i];
				total += info.weight;
			}
			for (i=0;i<enemyInfos.Count;i++)
			{
				info = enemyInfos[i];
				info.spawnRealChance = (info.weight * 100) / total;
				if (gp.es_spawnRealChanceLog)
				{
					Debug.LogFormat("{0} <b>spawnRealChance</b> {1:.0} ",i ,info.spawnRealChance);
				}
			}
			// The Random number is between the sums
			int realTotal = (int)Random.Range(0f, 100f);
			// reset current to 0
			float current = 0;
			int result = -1;
			for (i=0;i<enemyInfos.Count;i++)
			{
				info = enemyInfos[i];
				// define the range
				float max = current + info.spawnRealChance;
				// use this object if it is in range
				if ((result<0) && realTotal >= current && realTotal <= max)
				{
					info.ReductW();
					result = i;
				}
				else
				{
					info.MuliplyW();
					current = (int)max + 1;
				}
			}
			return result;
		}



		/// <summary>
		/// Rolls once per entry in order and returns the first entry whose roll falls below its
		/// spawnChance. If none passes, it returns the entry with the highest spawnChance, the
		/// earliest one on ties.
		/// </summary>
		int SearchRandomIndexPerEntry()
		{
			float minCh = -1;
			int minChIdx = -1;
			for (int i=0;i<enemyInfos.Count;i++)
			{
				EnemySpawnInfo info = enemyInfos[i];
				int rnd = Random.Range(0,100);
				if (info.spawnChance > minCh)
				{
					minCh = info.spawnChance;
					minChIdx = i;
				}
				if (rnd < info.spawnChance)
				{
					return i;
				}
			}
			return minChIdx;
		}

		/// <summary>
		/// Picks a random entry and accepts it with a spawnChance percent probability, retrying up
		/// to maxIterations times.
		/// </summary>
		int SearchRandomIndex(int maxIterations)
		{
			int idx = 100;
			for (int it=0;it < maxIterations; it++)
			{
				idx = Random.Range(0,enemyInfos.Count);
				EnemySpawnInfo info = enemyInfos[idx];
				int rnd = Random.Range(0,100);
				if (rnd < info.spawnChance)
				{
					return idx;
				}
			}
			return -1;
		}

		public string RandomedEnemyName()
		{
			if (enemyInfos == null || enemyInfos.Count<=0)
			{
				Debug.LogError("LifeLevels:enemyInfos cannot be empty. level: "+level);
				return null;
			}
			// When no range matched, falls back to the first entry.
			int idx = SearchRandomIndexByWeight();
			if (idx < 0)
			{
				Debug.LogWarning("SearchRandomIndex not founded index");
				idx = 0;
			}

			return enemyInfos[idx].enemyPrefab.name;
		}
	}
	public class LifeLevels : MonoBehaviour
	{
		public List<LifeLevel> levels;
		int currentLevel;
		static public GlobalParams.LevelKoef difficultyKoefs;
		float currentTime;
		bool _inited;


		bool _stop;
		public bool Stopped { get { return _stop;
			}
		}
		/// <summary>
		/// Pausing stops Update entirely, so neither the total time nor the level time advances.
		/// </summary>
		public void StopTimer()
		{
			_stop = true;
		}
		public void ResumeTimer()
		{
			_stop = false;
		}

		public bool IsInited()
		{
			return _inited;
		}

		public void ResetData()
		{
			Singleton<GameSettings>.Instance.currentLevel = 0;
			Singleton<GameSettings>.Instance.currentTotalTime = 0;
			Singleton<GameSettings>.Instance.currentLevelTime = 0;
		}

		public void SaveData()
		{
			if (levels == null || currentLevel >= levels.Count)
			{
				return;
			}
			Singleton<GameSettings>.Instance.currentLevel = currentLevel;
			Singleton<GameSettings>.Instance.currentTotalTime = currentTime;
			Singleton<GameSettings>.Instance.currentLevelTime = levels[currentLevel].levelTime;
		}

		public void LoadData(StagesDataV2.StageData stageData, bool useStageData)
		{
			// Cleared first so Update stays idle if a check returns early. Every level is then
			// initialised with its index, and the last one is marked final.
			_inited = false;
			if (stageData == null)
			{
				return;
			}
			if (levels == null || currentLevel >= levels.Count)
			{
				return;
			}
			currentLevel = useStageData? stageData.anarchyLevel: Singleton<GameSettings>.Instance.currentLevel;
			currentTime = Singleton<GameSettings>.Instance.currentTotalTime;
			levels[currentLevel].levelTime = Singleton<GameSettings>.Instance.currentLevelTime;
			if (levels == null)
			{
				Debug.LogError("levels cant be null");
				return;
			}
			for (int i = 0; i < levels.Count; i++)
			{
				levels[i].InitLevel(i, i + 1 == levels.Count);
			}
			_inited = true;
		}

		public LifeLevel GetCurrentLevelData()
		{
			if (levels == null || currentLevel >=levels.Count)
			{
				return null;
			}
			return levels[currentLevel];
		}

		public void SetNewCurrentLevel(int newLevel)
		{
			currentLevel = newLevel;
		}

		void Update ()
		{
			if (!IsInited() || levels == null || currentLevel >= levels.Count)
			{
				return;
			}
			if (_stop)
			{
				return;
			}
			currentTime += Time.deltaTime;

			// The next-level cheat stops at the last level. The previous-level cheat stops at 0
			// and restarts that level's timer. Each flag is cleared after one use.
			if (Singleton<GameSettings>.Instance.cheat_codes.next_anarchy_level)
			{
				currentLevel++;
				if (currentLevel >= levels.Count)
				{
					currentLevel = levels.Count - 1;
				}
				Singleton<GameSettings>.Instance.cheat_codes.next_anarchy_level = false;
			}
			if (Singleton<GameSettings>.Instance.cheat_codes.prev_anarchy_level)
			{
				currentLevel--;
				if (currentLevel < 0) currentLevel = 0;
				levels[currentLevel].levelTime = 0;
				Singleton<GameSettings>.Instance.cheat_codes.prev_anarchy_level = false;
			}
			// The last level never ends. Every other level advances the index once its scaled
			// duration has passed.
			if (levels[currentLevel].IsLastLevel()) return;

			//проверяем на окончание уровня
			if (levels[currentLevel].IsEndDuration())
			{
				currentLevel++;
			}



		}

	}
}
