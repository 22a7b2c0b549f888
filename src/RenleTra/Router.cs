/*
 * Keeps patrol enemies present on every route listed in a RouteMap. Init starts a coroutine that
 * waits one second, then picks the normal or hardcore map from the session difficulty. From then
 * on, every five seconds it checks each route and spawns a new group where none of its earlier
 * enemies is still active. The group is chosen by comparing the player's life level with each
 * entry's anarchyLevel. Its enemies are placed on consecutive points of the matching PatrolRoute
 * and recorded by route id.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



namespace RenleTra
{
    /// <summary>
    /// Ties a route id to its enemy groups, which FindInfo expects in ascending anarchyLevel order.
    /// </summary>
    [System.Serializable]
    public class RouteData
    {
        public int routeId;
        public PatrolEnemyInfo[] patrolEnemyInfo;
    }


    public class RouteMap : ScriptableObject
    {
        public RouteData[] maps;
    }


	public class Router : MonoBehaviour 
	{
		[Header("Routs")]
		public RouteMap normalRouteMap;
		public RouteMap hardcoreRouteMap;
        public PatrolRoute[] routs;      

        private RouteMap _curRouteMap;

       private bool _canSpawn = false;

        System.Collections.IEnumerator DelayedInit()
        {
            _canSpawn = false;
            yield return new WaitForSeconds(1);
            _curRouteMap = normalRouteMap;
            if (GamerController.Session.Difficulty == GameSettings.EGameDifficulty.HARDCORE)
            {
                _curRouteMap = hardcoreRouteMap;
            }

            if (_curRouteMap == null)
                Debug.LogError("Route Map is null");
            _canSpawn = true;
            bool ok = true;
            // Keeps looping until the coroutine is stopped or the object is disabled or destroyed.
            while (ok)
            {
				if(_canSpawn)
					CheckSpawn();
                yield return new WaitForSeconds(5);
            }                        
        }

        /// <summary>
        /// True only if at least one tracked enemy on the route is non-null and active. A missing,
        /// empty or fully gone list means the route needs a new group. Destroyed Unity objects
        /// compare equal to null here.
        /// </summary>
        private bool CheckSpawnRoute(int routeId)
        {
            List<BaseEnemy> enemies;
            if (_spawnedEnemies.TryGetValue(routeId, out enemies))
            {
                if (enemies == null)
                    return false;
                if (enemies.Count == 0)
                    return false;
                foreach (var enemy in enemies)
                {
                    if (enemy != null && enemy.gameObject.activeSelf)
                        return true;
                }
            }
            return false;
        }

        private void CheckSpawn()
        {
            foreach (var map in _curRouteMap.maps)
            {
                if (!CheckSpawnRoute(map.routeId))
                {
                    SpawnMap(map);
                }
            }
        }

        /// <summary>
        /// The lists only grow. Entries for destroyed enemies stay in them and are skipped as null
        /// by CheckSpawnRoute.
        /// </summary>
        private Dictionary<int, List<BaseEnemy>> _spawnedEnemies = new Dictionary<int, List<BaseEnemy>>(); 

        private void AddSpawn(int routeId, BaseEnemy enemy)
        {
            List<BaseEnemy> enemies;
            if (!_spawnedEnemies.TryGetValue(routeId, out enemies))
            {
                enemies = new List<BaseEnemy>();
                _spawnedEnemies.Add(routeId, enemies);
            }
            enemies.Add(enemy);             
        }

		public void Init()
		{
			StartCoroutine(DelayedInit());
		}

        /// <summary>
        /// Returns the first route with this id, or null.
        /// </summary>
        private PatrolRoute FindPatrolRoute(int id)
        {
            foreach (var route in routs)
            {
                if (route.routeId == id)
                {
                    return route;
                }
            }
            return null;
        }

        /// <summary>
        /// Takes the last entry whose anarchyLevel is at or below the current level and stops at
        /// the first higher one. E.g. with levels 0, 5, 10 and current level 7 it returns the 5
        /// entry. A level below the first entry gives null.
        /// </summary>
        private PatrolEnemyInfo FindInfo(RouteData map)
        {
            var lifeLevel = GamerController.Session.LifeLevels.GetCurrentLevelData();
            int curLevel = lifeLevel.level;
            PatrolEnemyInfo targetInfo = null; 
            foreach (var info in map.patrolEnemyInfo)
            {
                if (curLevel >= info.anarchyLevel) 
                {
                    targetInfo = info;
                }
                if (curLevel < info.anarchyLevel) 
                {
                    return targetInfo;
                }
            }

            return targetInfo;
        }

        void SpawnEnemies(PatrolEnemyInfo info, PatrolRoute route)
        {
            // Spawning starts at a random point, and each later entry goes to the next point.
            // Entries past the last point are skipped. E.g. with 5 points, start 3 and four
            // entries, points 3 and 4 get enemies and two entries are dropped.
            int nextPointIdx = UnityEngine.Random.Range(0, route.patrolPoints.Count);
            Transform currPoint = route.patrolPoints[nextPointIdx];

            foreach (var enemyInfo in info.spawnInfo)
            {
                if (nextPointIdx < route.patrolPoints.Count)
                {
                    currPoint = route.patrolPoints[nextPointIdx];
                    nextPointIdx++;
                    var go = Instantiate(enemyInfo.enemyPrefab, currPoint.position, Quaternion.identity);
                    var patrol = go.GetComponent<PatrolCar>();                 
                    // Hands the route to the new patrol and records its enemy under the route id,
                    // so CheckSpawn can see it.
                    patrol.Init(route);
                    AddSpawn(route.routeId, patrol.GetComponent<BaseEnemy>());
                }
            }
        }

        private void SpawnMap(RouteData map)
        {
            PatrolRoute route = FindPatrolRoute(map.routeId);
            if (route == null)
            {
                Debug.LogError("route " + map.routeId + " cant find");
                return;
            }

            PatrolEnemyInfo info = FindInfo(map);
            if (info == null)
            {
                Debug.LogError("info " + map.routeId + " cant find");
                return;
            }

            SpawnEnemies(info, route);
        }

		void Update () {
			
		}
	}
}
