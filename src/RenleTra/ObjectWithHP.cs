/*
 * A destructible object with its own hit points. When they reach zero, it runs OnDead, can fire a
 * detonation bullet, and hands itself to the game's enemy generator for release. Its hit points
 * are reset to health in Awake and each time it is enabled.
 */
using UnityEngine;

namespace RenleTra
{
    public class ObjectWithHP : BaseEnemy
    {
        public float health;

        public bool useDetonateBulletPrefab = false;
        public Bullet detonateBulletPrefab;

        EnemyGenerator enemyGenerator;

        float _health;

        public override void Awake()
        {
            base.Awake();

            _health = health;

        }

        public override float GetCurHP()
        {
            return _health;
        }

        public override float GetMaxHP()
        {
            return health;
        }

        void OnEnable()
        {
            _health = health;
        }

        void Detonate()
        {
            GameObject go = TrashMan.SafeSpawn(detonateBulletPrefab.gameObject,
                        _transform.position, _transform.rotation, 0);

            Bullet bullet = go.GetComponent<Bullet>();

            bullet.init(0.0f, this.transform.position, 0, 0, 1.0f);
        }

        public override bool IsEnemyDead()
        {
            return (_health <= 0);
        }

        public override void makeDamage(float damage, GameObject who, Vector3 sourceImpulse, float impulse = 0.0f, bool crit = false)
        {
            // Once the object is dead, further hits are ignored.
            if (IsDead)
            {
                return;
            }

            // Hit points are lowered before the base hit handling runs.
            _health -= damage;

            base.makeDamage(damage, who, sourceImpulse, impulse, crit);

            if (_health <= 0)
            {
                OnDead();
                
                if (useDetonateBulletPrefab)
                {
                    // The detonation bullet spawns at the object's position and rotation before
                    // the object is released.
                    Detonate();
                }

                enemyGenerator = GameManager.instance.enemyGenerator;

                // The object is released with zero impulse, while the hit's source impulse is
                // still passed on.
                enemyGenerator.ReleaseEnemy(this, sourceImpulse, 0.0f);
            }
        }
    }
}
