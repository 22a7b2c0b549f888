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
			Despawner dspr = gameObject.AddComponent<Despawner>();
			dspr.secBeforeDissapear = secBeforeDissapear;
			dspr.dissapearDuration = dissapearDuration;
			dspr.useObjectPool = false; 
		}

		void DamageHero(){
			HeroHealth heroh = GameManager.instance.GetHeroHealth();
			heroh.makeDamage(damage);
		}

		/// <summary>
		/// Deals damage on every physics step the hero stays inside the trigger.
		/// </summary>
		void OnTriggerStay2D(Collider2D other){
			bool trigger_is_h = other.CompareTag("Player");
			if(trigger_is_h){
				DamageHero();
			}
		}

		void OnCollisionEnter2D(Collision2D coll){
			bool trigger_is_h = coll.gameObject.CompareTag("Player");
			if(trigger_is_h){
				DamageHero();
			} else {
				// Anything that is not the player stops colliding with the barrier for good, so
				// only the hero is blocked.
				Physics2D.IgnoreCollision(GetComponent<Collider2D>(), coll.collider, true);
			}
		}
	}
}
