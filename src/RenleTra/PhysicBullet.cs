/*
 * Bullet that also deals damage through physical collisions. A non-enemy bullet touching an
 * Enemy-tagged body damages the BaseEnemy on that collider or its parents, wounding and pushing it
 * first and detonating afterwards when checkDetonate is set.
 */
using UnityEngine;

namespace RenleTra
{
	public class PhysicBullet : Bullet 
	{
		protected override void EnemyDamage(Collider2D other, float dmg, bool checkDetonate = true)
		{
			BaseEnemy enemy = other.gameObject.GetComponent<BaseEnemy>();
			if (enemy == null)
			{
				enemy = other.gameObject.GetComponentInParent<BaseEnemy>();
			}
			
			// Without a BaseEnemy on the object or its parents, nothing is applied.
			if (enemy == null)
			{
				return;
			}



			MakeWound(other);
			PushEnemy(enemy);
			ApplyEnemyDamage(enemy, dmg);

			if (checkDetonate)
				Detonate();
		}

		void OnCollisionEnter2D(Collision2D coll)
		{
			if (!IsEnemyBullet && coll.gameObject.tag.Equals("Enemy"))
			{
				EnemyDamage(coll.collider, damage);
			}
		}
	}
}
