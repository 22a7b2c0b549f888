/*
 * Spawns enemies around the hero, removes those that drift too far away, and refills the gap.
 * Update checks that the game is inited, not paused and that life levels are not stopped, then
 * GenerateEnemy lets the current level data decide whether the enemy count and respawn timing
 * allow a spawn. SpawnEnemy takes a name from the level and records a matching special element.
 * Vehicles use a road and pathfinding search; other enemies use a horizontal distance search. When
 * ReleaseEnemy reports removals, the FastRespawn coroutine replaces them one at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RenleTra;
using FenvoLio;

public class EnemyGenerator : BaseEnemySpawner<BaseEnemy>
{
	public float lastGenerateTime = 0;
	public int maxEnemies         = 20;
	public float generateTime     = 1000.0f;

	public float enemySpawnHorDistMin;
	public float enemySpawnHorDistMax;

	public float enemyCarSpawnHorDistMin;
	public float enemyCarSpawnHorDistMax;

	public bool needCars = true;

	public float minSpawnSpace = 0.1f;
	
	public bool fastRespawnFarEnemies = true;
	public float fastRespawnInterval = 0.01f; // секундный интервал для спавна. Создаем пачку врагов - по очереди. Избавляемся от фриза из-за создания пачки допкадров за раз...
	
	public bool spawnCarOnRoudsOnly = true; // пока включено - машин будет значительно меньше...

	public float enemyDespawnHorDist = 10 + 4;
	public float enemyCarDespawnHorDist = 11 + 4;
	// специальное спавнящееся элементы: 
	public SpecialSpawnElement[] specialSpawnElements = new SpecialSpawnElement[0];
	private bool _fastRespawnedProcess = false; //вспомог флаг быстрого респауна - смотрим за его завершением перед запуском нового
	/// <summary>
	/// Set by SpawnEnemy(LifeLevel) before the position search and read by FindEnemyPos, so the
	/// lookup must come first; it keeps the last match, or null, between spawns.
	/// </summary>
	private SpecialSpawnElement _specialSpawnElement;
	public bool despawnFarEnemies = true;

	
	// Use this for initialization
	void Start () {
		GameObject hero = GameObject.Find(Singleton<GameSettings>.Instance.heroObjName);
		if (hero == null) {
			Debug.LogError("Enemy generator: PlayerCombined is undefined");
			return;
		}
		SetTarget(hero.transform);
		SetTargetForDespawn(hero.transform);
		
		availableEnemies = new List<BaseEnemy>();
	}

	/// <summary>
	/// Spawns `deleted` enemies, waiting fastRespawnInterval seconds after each. For example, 5
	/// removals at 0.01 s are spread over about 0.05 s. With no level data it exits before setting
	/// the flag.
	/// </summary>
	IEnumerator FastRespawn(int deleted){
		LifeLevel levelData = GamerController.Session.LifeLevels.GetCurrentLevelData();
		if (levelData == null) {
			yield break;
		}
		_fastRespawnedProcess = true;
		for (int i = 0; i < deleted; ++i) {
			SpawnEnemy(levelData);
			yield return new WaitForSeconds(fastRespawnInterval);
		}
		_fastRespawnedProcess = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (!GameManager.instance.Inited) {
			return;
		}
		if (GameManager.instance.Paused) {
			return;
		}
		
		if (GamerController.Session.LifeLevels.Stopped) {
			return;
		}
		GenerateEnemy();

		if (despawnFarEnemies) {
			// The return value is treated as the number of enemies removed this frame. A new batch
			// starts only if no batch is already running.
			int deleted = ReleaseEnemy(_fastRespawnedProcess);
			// быстрый перезапуск по количеству удаленных:
			if ( deleted > 0 && fastRespawnFarEnemies && !_fastRespawnedProcess) {
				StartCoroutine(FastRespawn(deleted));
			}
		}
	}

	// спец элемент - если в имени противника есть такая подстрока:
	private SpecialSpawnElement FindSpawnElement(string enemyName) {
		// The first element in array order wins. subname1 is always tested, while subname2 is
		// tested only when it is longer than one character: "a" is ignored and "ab" is checked.
		for (int i = 0; i < specialSpawnElements.Length; ++i) {
			SpecialSpawnElement sse = specialSpawnElements[i];
			if ( enemyName.Contains(sse.subname1) || ((sse.subname2.Length > 1) && enemyName.Contains(sse.subname2))) {
				return sse;
			}
		}
		return null;
	}
	
	private void SpawnEnemy(LifeLevel levelData) {
		string entityName = levelData.RandomedEnemyName ();
		if (entityName == null) {
			return;
		}
		_specialSpawnElement = FindSpawnElement(entityName);
		Vector2 pos;
		if (spawnCarOnRoudsOnly && ( entityName.Contains("Car") || entityName.Contains("car") ) ) { 
			// спавним машину только на участке дороги
			pos = FindCarEnemyPos();
			// Vector2.zero is FindCarEnemyPos's result when every attempt fails. It is logged, and
			// the spawn still goes ahead with that position.
			if (pos == Vector2.zero) {
				Debug.Log("car not founded");
			}
		} else {
			// ищем просто точку за экраном по горизонтали:
			pos = FindEnemyPos();
		}
		SpawnEnemy(entityName, pos);
	}
	
	private void GenerateEnemy()
	{
		if (GamerController.Session.LifeLevels == null) {
			return;
		}
		if (!GamerController.Session.LifeLevels.IsInited()) {
			return;
		}
		
		if (Singleton<GameSettings>.Instance.cheat_codes.easy_enemies == GameSettings.CheatCodes.EasyEnemyType.NO)
		{
			return;
		}

		LifeLevel levelData = GamerController.Session.LifeLevels.GetCurrentLevelData();
		if (levelData == null) {
			return; // no level loaded... just skip it
		}
		
		if (!levelData.CheckMaxEnemies(availableEnemies.Count)) {
			return;
		}

		if (levelData.IsRespawnTime()) {
			SpawnEnemy(levelData);
		}
		
	}
	

	private bool CheckMinSpace(Vector2 XY) {
		foreach (Enemy enemy in availableEnemies) {
			float dist = Vector3.Distance(enemy.transform.position, XY);
			if (dist < minSpawnSpace) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Makes up to `times` attempts. A candidate must pass CheckSpawnCar and PathAdapter.canSpawn,
	/// and its closest node must exist and be walkable. The result is snapped to that node's
	/// coordinates.
	/// </summary>
	private Vector2 FindCarEnemyPos(int times = 10) {
		for (int i = 0;  i < times; ++i) {
			Vector2 pos = CalcEnemyPos (enemyCarSpawnHorDistMin, enemyCarSpawnHorDistMax);
			if (!CheckSpawnCar(pos) ) {
				continue;
			}

			bool canSpawn = PathAdapter.Instance.canSpawn(pos);
			if (canSpawn) {
				Node node = Pathfinder2D.Instance.FindClosestNode(new Vector3(pos.x, pos.y));
				if (node != null && node.walkable) {
					pos.x = node.xCoord;
					pos.y = node.yCoord;
					return pos;
				}
			}
		}
		return Vector2.zero; 
	}
	
	private Vector2 FindEnemyPos(int times = 10) {
		Vector2 hDist = new Vector2(enemySpawnHorDistMin, enemySpawnHorDistMax);
		if (_specialSpawnElement != null) {
			hDist = _specialSpawnElement.spawnDist;
		}
		return FindEnemyPos(hDist, 10);
	}

	/// <summary>
	/// Precedence: base distance 14, then 15 for names containing the case-sensitive "Car", then a
	/// matching special element's horDespawnDist, which overrides both.
	/// </summary>
	protected override float GetDespawnHDist(BaseEnemy enemy) {
		// расст-е на котором удаляем врага
		float despawnHDist = enemyDespawnHorDist;
		if (enemy.name.Contains("Car") ) {
			despawnHDist = enemyCarDespawnHorDist;
		}

		SpecialSpawnElement ssePos = FindSpawnElement(enemy.name);
		if (ssePos != null) {
			despawnHDist = ssePos.horDespawnDist;
		}
		return despawnHDist;
	}

	/// <summary>
	/// The returned count is ignored here, so no fast respawn follows the level-end release.
	/// </summary>
	public void LevelEnd() {
		ReleaseEnemy(_fastRespawnedProcess, true); // полное освобождение...
	}

	private void OnApplicationQuit() {
	}

	private void GetRoadSprites() {
	}
}
