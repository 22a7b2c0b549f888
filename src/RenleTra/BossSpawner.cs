/*
 * Spawns one boss prefab near this spawner's own position, using the base class's placement search
 * and falling back to the spawner's position when no spot passes. Start points the spawn target at
 * this transform and the despawn target at the hero object, and starts spawning at once when
 * activateOnStart is set.
 */
using UnityEngine;
using System.Collections;

namespace RenleTra
{
    public class BossSpawner : BaseEnemySpawner<BaseEnemy>
    {

        public Boss bossPrefab;

        public bool activateOnStart = false;

        public float activateDist =0.1f;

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

            if (activateOnStart)
            {
                ActivateSpawn();
            }
        }

        /// <summary>
        /// A horizontal despawn distance of 10000 keeps the base ReleaseEnemy from releasing the
        /// boss at ordinary distances from the hero.
        /// </summary>
        protected override float GetDespawnHDist(BaseEnemy enemy)
        {
            return 10000.0f;
        }


        public void ActivateSpawn()
        {
            StartCoroutine(Spawn());
        }

        public void DeActivateSpawn()
        {
            StopAllCoroutines();
        }

        IEnumerator Spawn()
        {
            {
                Vector2 XY = Vector2.zero;
                {
                    // activateDist is passed as both the minimum and the maximum distance, and up
                    // to 100 positions are tried before Vector2.zero is returned.
                    XY = FindEnemyPos(new Vector2(activateDist, activateDist), 100);
                }
                if (XY == Vector2.zero)
                {
                    // Without this fallback, SpawnEnemy would treat the zero vector as a bad spawn
                    // and not spawn the boss.
                    XY = transform.position;
                }
                SpawnEnemy(bossPrefab.gameObject, XY);
                yield return 0;
            }
        }
    }
}
