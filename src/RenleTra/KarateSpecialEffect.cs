/*
 * Hit effect that briefly stuns and knocks back enemies whose names contain one of the filter
 * strings. On a hit against an Enemy-tagged collider that matches the filter and has an active
 * SimpleAI2D and a BaseEnemy, it disables the AI and schedules its restore after stunningTime. It
 * then pushes the body away from the hero with a random torque from torqueRange.
 */
using UnityEngine;

namespace RenleTra
{
	public class KarateSpecialEffect : MonoBehaviour, IBulletSpecialHitEffect 
	{
		public string[] enemyFilter;

		public Vector2 torqueRange;
		public float stunningTime = 0.2f;
		public float pushImpulse = 5f;

		bool CheckFilter(string enemyName)
		{
			// Substring match, e.g. an entry Bat matches an enemy named BatRed(Clone).
			for (int i = 0; i < enemyFilter.Length; i++)
			{
				if (enemyName.Contains(enemyFilter[i]))
					return true;
			}

			return false;
		}

		protected void PushEnemy(GameObject enemy, float pushImpulse)
		{
			// A zero or negative impulse skips both the torque and the force.
			if (pushImpulse <= 0)
				return;
			
			GameObject hero = GameManager.instance.hero;
			Vector2 enemyPos = enemy.transform.position;
			
			// Direction runs from the hero to the enemy, so the enemy is pushed away from the
			// hero.
			Vector2 impulseDir = (enemyPos - (Vector2)hero.transform.position).normalized;

			Rigidbody2D rb2d = enemy.GetComponent<Rigidbody2D>();
			rb2d.AddTorque(Random.Range(torqueRange.x, torqueRange.y));
			rb2d.AddForce(impulseDir * pushImpulse);
		}

		#region Implementation of IBulletSpecialHitEffect

		public void MakeEffect(Bullet bullet, Collider2D other, float dmg)
		{
			if (other.CompareTag("Enemy"))
			{
				if (CheckFilter(other.name))
				{
					if (!CheckFilter(other.gameObject.name))
						return;

					SimpleAI2D ai = other.gameObject.GetComponent<SimpleAI2D>();
					if (ai == null)
						return;

					// An enemy that is already stunned is left alone, so its restore timer is not
					// restarted.
					if (ai.IsDisabledAI())
					{
						return;
					}

					BaseEnemy enemy = other.gameObject.GetComponent<BaseEnemy>();

					if (enemy == null)
						return;

					ai.DisableAI();
					ai.RestoreAIByDelay(stunningTime);
					PushEnemy(other.gameObject, pushImpulse);
				}
			}
		}
		#endregion
	}
}
