using System.Collections.Generic;
using UnityEngine;

namespace RenleTra
{
    public class BaseEnemySpawner<T> : MonoBehaviour where T : Component
    {
        [System.Serializable]
        public class SpecialSpawnElement
        {
            public string subname1;
            public string subname2;
            public Vector2 spawnDist;
            public float horDespawnDist;
        }

        [HideInInspector]
        public List<T> availableEnemies;

        private Transform target;

        public   Transform Target { get { return target; } }

        private Transform targetForDespawn;

        public  Transform TargetForDespawn { get { return targetForDespawn; } }

        private Vector2 spawnAreaSize;

        public   void SetTarget(Transform tar)
        {
            target = tar;
        }


        public void SetTargetForDespawn(Transform tar)
        {
            targetForDespawn = tar;
        }

        protected   bool CheckSpawnCar(Vector2 XY)
        {
            RaycastHit2D hit1 = Physics2D.Raycast(XY, Vector3.forward);
            if (hit1.collider != null)
            {
                if ((hit1.collider.CompareTag("Road")
                    || hit1.collider.CompareTag("road")))
                {
                    return true;
                }
            }
            return false;
        }

        protected Vector2 CalcEnemyPos(float hMin, float hMax)
        {
            return GameManager.instance.CalcMobPos(hMin, hMax, target.position, out spawnAreaSize,true);
        }

        
        protected    Vector2 FindEnemyPos(Vector2 spawnHorDist, int times = 10)
        {
            for (int i = 0; i < times; ++i)
            {
                Vector2 XY = CalcEnemyPos(spawnHorDist.x, spawnHorDist.y);

                bool ok = PathAdapter.Instance.canSpawn(XY);
                if (ok)
                {
                    var goodnode = Pathfinder2D.Instance.FindClosestNode(new Vector3(XY.x, XY.y));
                    if(goodnode!=null && goodnode.walkable)
                    {
                        XY.x = goodnode.xCoord;
                        XY.y = goodnode.yCoord;
                        return XY;
                    }
                }
            }
            return Vector2.zero;
        }

        
        protected virtual float GetDespawnHDist(T enemy)
        {
            return 0.0f;
        }

        bool _releaseProcess = false;

        protected int ReleaseEnemy( bool fastRespawnProcess, bool delAll = false )
        {
            if (!delAll)
            {
                if (fastRespawnProcess)
                { return 0; }
            }

            if (_releaseProcess)
            {
                return 0;
            }

            _releaseProcess = true;
            float hDespawnDist = 10.0f;
            float mult = GameManager.instance.GetDisplaySizeCoef();
            float vDespawnDist_mult = hDespawnDist * mult;
            List<T> tmp_deactList = new List<T>();

            foreach (T enemy in availableEnemies)
            {
                if (enemy == null)
                {
                    _releaseProcess = false;
                    Debug.LogError("availableEnemy error");
                    // A destroyed enemy is only dropped from the list.
                    tmp_deactList.Add(enemy);
                    continue;
                }

                hDespawnDist = GetDespawnHDist(enemy);
                float vDespawnDist = hDespawnDist * mult;
                vDespawnDist_mult = vDespawnDist;

                if (TargetForDespawn == null)
                {
                    _releaseProcess = false;
                    Debug.LogError("TargetForDespawn error");
                    return 0;
                }
                
                float hDist = Mathf.Abs(enemy.transform.position.x - TargetForDespawn.position.x);
                float vDist = Mathf.Abs(enemy.transform.position.y - TargetForDespawn.position.y);

                if ( delAll ||
                    (hDist >= hDespawnDist || vDist >= vDespawnDist_mult)  )
                {
                    tmp_deactList.Add(enemy);
                    TrashMan.despawn(enemy.gameObject);
                }
            }

            foreach (var it in tmp_deactList)
            {
                availableEnemies.Remove(it);
            }

            int ret = tmp_deactList.Count;
            tmp_deactList.Clear();
            _releaseProcess = false;
            return ret;
        }

        protected   System.Collections.IEnumerator DeactivateRigidBody(Rigidbody2D rb, float delay)
        {
            yield return new WaitForSeconds(delay);

            rb.velocity = Vector2.zero;
            rb.angularVelocity = 0;
            rb.GetComponent<Collider2D>().enabled = false;
            rb.isKinematic = true;
        }

        public   void ReleaseEnemy(T enemy, Vector3 sourceImpulse, float impulse = 0.0f)
        {
            BaseEnemy be = null;

            if (enemy is BaseEnemy)
            {
                be = enemy as BaseEnemy;

                be.MakeDeadBody(sourceImpulse, impulse);
            }

            TrashMan.despawn(enemy.gameObject);
            availableEnemies.Remove(enemy);
        }

        protected void SpawnEnemy(GameObject enemyPrefab, Vector2 XY)
        {
            if (enemyPrefab == null)
            {
                Debug.LogWarning("enemyPrefab is null!");
                return;
            }

            if (XY != Vector2.zero)
            {
                GameObject newEnemyGO = TrashMan.SafeSpawn(enemyPrefab, XY, Quaternion.identity, 5);

                if (newEnemyGO == null)
                {
                    Debug.LogWarning("TrashMan cannot spawn  " + enemyPrefab.name);
                    return;
                }

                T newEnemy = newEnemyGO.GetComponent<T>();

                if (newEnemy == null)
                {
                    Debug.LogError("cannot find component at " + enemyPrefab.name);
                    return;
                }

                newEnemy.transform.position = XY;

                if (GameManager.instance.enemyCollection != null)
                {
                    newEnemy.transform.parent = GameManager.instance.enemyCollection.transform;
                }

                availableEnemies.Add(newEnemy);
            }
            else
            {
                Singleton<GameSettings>.Instance.AddBadSpawn();
            }
        }


        protected void SpawnEnemy(string enemyName, Vector2 XY)
        {
            if (XY != Vector2.zero)
            {
                GameObject newEnemyGO = TrashMan.spawn(enemyName);

                if (newEnemyGO == null)
                {
                    Debug.LogWarning("TrashMan cannot spawn " + enemyName);
                    return;
                }

                T newEnemy = newEnemyGO.GetComponent<T>();

                if (newEnemy == null)
                {
                    Debug.LogError("cannot find component at " + enemyName);
                    return;
                }

                newEnemy.transform.position = XY;

                if (GameManager.instance.enemyCollection != null)
                {
                    newEnemy.transform.parent = GameManager.instance.enemyCollection.transform;
                }

                if (newEnemy.name.Contains("Car"))
                {
                    Debug.LogFormat("SpawnEnemy {0} id {1}", newEnemy.name, (newEnemy as BaseEnemy).debug_id);
                }

                availableEnemies.Add(newEnemy);
            }
            else
            {
                Singleton<GameSettings>.Instance.AddBadSpawn();
            }

        }



        #region Debug

#if UNITY_EDITOR
        void OnDrawGizmos()
        {
            Gizmos.color = Color.black;

            if (target == null)
            {
                target = transform;
            }

            Gizmos.DrawWireCube(Target.position, new Vector3(spawnAreaSize.x, spawnAreaSize.y, 0));
        }
#endif

        #endregion

    }
}
