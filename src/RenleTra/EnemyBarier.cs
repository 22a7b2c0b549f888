/*
 * A barrier that damages the hero on every physics step of trigger contact and on collision. It
 * stops colliding with anything else after the first touch. It fades out through a Despawner when
 * deactivated.
 */
using UnityEngine;
using UnityEngine.Events;

namespace RenleTra{
	public class EnemyBarier : MonoBehaviour {
		public float damage;
		public float secBeforeDissapear = 0.1f;
		public float dissapearDuration = 1f;
		public UnityEvent OnDeactivate;

		void Awake(){
		}

		public void Deactivate(){
			OnDeactivate.Invoke();
			// Adds a Despawner with this barrier's timing and with pooling turned off.
			Despawner despawner = gameObject.AddComponent<Despawner>();
			despawner.secBeforeDissapear = secBeforeDissapear;
			despawner.dissapearDuration = dissapearDuration;
			despawner.useObjectPool = false; 
		}

		void DamageHero(){
			HeroHealth heroHealth = GameManager.instance.GetHeroHealth();
			heroHealth.makeDamage(damage);
		}

		void OnTriggerStay2D(Collider2D other){
			bool isHero = other.CompareTag("Player");
			if(isHero){
				DamageHero();
			}
		}

		void OnCollisionEnter2D(Collision2D coll){
			bool isHero = coll.gameObject.CompareTag("Player");
			if(isHero){
				DamageHero();
			} else {
				// Ignoring the pair after the first contact lets other objects pass through from
				// then on.
				Physics2D.IgnoreCollision(GetComponent<Collider2D>(), coll.collider, true);
			}
		}
	}
}
