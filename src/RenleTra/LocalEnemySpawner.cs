/*
 * Spawns packs of enemies around this object, picking each one by weight from enemyList, and
 * releases enemies once they are far from the hero. ActivateSpawn initialises every list entry and
 * starts a loop. The loop spawns packSize enemies with a delay between each, waits pauseTime and
 * repeats, until DeActivateSpawn stops all coroutines. Spawn distance comes from a
 * CircleCollider2D on the same object. While any enemies are alive, Update runs the base
 * distance-based release each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace RenleTra
{
    

    public class LocalEnemySpawner : BaseEnemySpawner<BaseEnemy>
    {
        public int packSize = 5;
        public float spawnSpace = 0.1f;
        public float spawnSpaceMax = 0.0f;
        public float pauseTime = 5.0f;
        public float despawnDist = 10.0f;

        public List<EnemySpawnInfo> enemyList;

        private float activateDist = 5.0f;

        void Awake()
        {
            CircleCollider2D circle = GetComponent<CircleCollider2D>();

            // The spawn distance is the circle's diameter; for example, a radius of 2.5 gives 5.
            activateDist = (circle.radius * 2);
            SetTarget(transform);

            // Update and the base spawn and release methods all read this list, so it is created
            // before any of them run.
            availableEnemies = new List<BaseEnemy>();

        }
        void Start()
        {
            GameObject player = GameObject.Find(Singleton<GameSettings>.Instance.heroObjName);

            if (player == null)
            {
                Debug.LogError("Enemy generator: PlayerCombined is undefined");
                return;
            }

            SetTarget(transform);
            SetTargetForDespawn(player.transform);
        }

        /// <summary>
        /// Normalises each spawnChance to a share of 100, logs each share, and returns the band
        /// that a whole-number roll from 0 to 99 falls in. For example, chances 1 and 3 give bands
        /// 0–25 and 25–100, so a roll of 30 returns index 1. A roll that falls in no band gives -1.
        /// </summary>
        int SearchRandomIndexByChance()
        {
            float maxSpawnChance = 0.0f;
            
            for (int i = 0; i < enemyList.Count; ++i)
            {
                EnemySpawnInfo esi = enemyList[i];
                maxSpawnChance += esi.spawnChance;
            }

            for (int i = 0; i < enemyList.Count; ++i)
            {
                EnemySpawnInfo esi = enemyList[i];
                esi.spawnRealChance = esi.spawnChance * 100 / maxSpawnChance;
                Debug.LogFormat("{0} spawnRealChance {1} ", i, esi.spawnRealChance);
            }

            float random =  UnityEngine.Random.Range(0, 100);
            float base_chance = 0.0f;

            for (int i = 0; i < enemyList.Count; ++i)
            {
                EnemySpawnInfo esi = enemyList[i];

                float current_chance = base_chance + esi.spawnRealChance;

                if (random >= base_chance && random <= current_chance)
                {
                    return i;
                }

                base_chance = current_chance;
            }
            
            return -1;
        }


        /// <summary>
        /// Rolls separately for each entry and returns the first entry whose roll from 0 to 99 is
        /// below its spawnChance, so earlier entries get the first chance. If no entry succeeds, it
        /// returns the entry with the highest spawnChance, the first one on ties, or -1 for an
        /// empty list.
        /// </summary>
        int SearchRandomIndexPerEntry()
        {
            int random = 0;
            float maxSpawnChance = -1.0f;
            int maxSpawnChanceIndex =-1;
            for (int i = 0; i < enemyList.Count; ++i)
            {
                EnemySpawnInfo esi = enemyList[i];
                random = UnityEngine.Random.Range(0, 100);

                if (esi.spawnChance > maxSpawnChance)
                {
                    maxSpawnChance = esi.spawnChance;
                    maxSpawnChanceIndex= i;
                }
                if (random < esi.spawnChance)
                {
                    return i;
                }
            }
            return maxSpawnChanceIndex;
        }


        GameObject RandomedEnemyPrefab()
        {
            if (enemyList == null || enemyList.Count <= 0)
            {
                Debug.LogError("LifeLevelsenemyListenemyInfos cannot be empty.");
                return null;
            }
            
            int findex = SearchRandomIndexByWeight();
            // When no index is found, the first entry is used.
            if (findex < 0)
            {
                Debug.LogWarning("SearchRandomIndex not founded index");
                findex = 0;
            }

            return enemyList[findex].enemyPrefab;
        }


        /// <summary>
        /// Works like the chance search but uses weight, recomputed from the current weights on
        /// every call. It also changes entries as it scans: every entry passed before the pick gets
        /// MuliplyW and the picked one gets ReductW. For example, weights 2 and 6 give bands 0–25
        /// and 25–100; a roll of 40 calls MuliplyW on entry 0 and then picks entry 1 with ReductW.
        /// </summary>
        int SearchRandomIndexByWeight()// с учетом весов
        {
            float maxSpawnChance = 0.0f;

            for (int i = 0; i < enemyList.Count; ++i)
            {
                EnemySpawnInfo esi = enemyList[i];
                maxSpawnChance += esi.weight;
            }

            for (int i = 0; i < enemyList.Count; ++i)
            {
                EnemySpawnInfo esi = enemyList[i];
                esi.spawnRealChance = esi.weight * 100 / maxSpawnChance;
                
            }

            float random = UnityEngine.Random.Range(0.0f, 100.0f);
          
            float base_chance = 0.0f;

            for (int i = 0; i < enemyList.Count; ++i)
            {
                EnemySpawnInfo esi = enemyList[i];

                float current_chance = base_chance + esi.spawnRealChance;

                if (random >= base_chance && random <= current_chance)
                {
                    esi.ReductW();
                    return i;
                }

                esi.MuliplyW();
                // Each later band starts where the previous band ends, so no roll falls between
                // two bands.
                base_chance = current_chance;
            }

            return -1;
        }

        public void SpawnEnemy(GameObject enemyPrefab)
        {
        }




        IEnumerator SpawnPacket()
        {
            for (int i = 0; i < packSize; ++i)
            {
                Vector2 XY = Vector2.zero;
                // If all ten tries fail, the zero vector is passed on, and SpawnEnemy records a
                // bad spawn instead of spawning.
                XY = FindEnemyPos(new Vector2(activateDist, activateDist), 10);

                GameObject enemyPrefab = RandomedEnemyPrefab();
                // The spawn is requested by the prefab's name, not by the prefab object.
                SpawnEnemy(enemyPrefab.name,XY);

                float space = spawnSpace;
                // A random delay between spawnSpace and spawnSpaceMax is used only when the
                // maximum is above spawnSpace; otherwise the delay is spawnSpace.
                if ( spawnSpaceMax > spawnSpace)
                {
                    space = UnityEngine.Random.Range(spawnSpace, spawnSpaceMax);
                }
                
                yield return new WaitForSeconds(space);
            }
        }

        IEnumerator SpawnPackets()
        {
            bool ok = true;
            while (ok)
            {
                yield return StartCoroutine(SpawnPacket());
                // A negative pauseTime ends the loop once the current pack and its wait are done.
                if (this.pauseTime < 0)
                {
                    ok = false;
                }
                yield return new WaitForSeconds(pauseTime);
            }
        }


        public void ActivateSpawn()
        {
            foreach (var info in enemyList)
            {
                // Each entry is initialised before the first pack is chosen.
                info.Init();
            }

            StartCoroutine(SpawnPackets());
        }

        public void DeActivateSpawn()
        {
            StopAllCoroutines();
        }

        protected override float GetDespawnHDist(BaseEnemy enemy)
        {
            return despawnDist;
        }


        void Update()
        {
            if (availableEnemies.Count > 0)
            {
                // With both flags false, nothing is forced or skipped: only enemies at least
                // despawnDist away from the hero horizontally, or past that distance times the
                // display coefficient vertically, are despawned.
                ReleaseEnemy( false,false);
            }
        }
    }
}
