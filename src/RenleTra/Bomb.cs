/*
 * A timed bomb enemy: once enabled, it shows each phase sprite for one second, then detonates. The
 * blast pushes nearby rigidbodies and damages the hero. A short pause then lets the effects start
 * before the bomb hands itself back to the enemy generator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace RenleTra{
	public class Bomb : BaseEnemy {
		public float splashRadius = 3;
		public float splashPower = 500;
		public float splashDamage;
		public int denotateSound_id;
		public List<Sprite> phases = new List<Sprite> ();
		public GameObject splashParticlesPrefab;

		public int debug_step;

		void OnEnable (){
			StartCoroutine (StartTimer ());
		}

		/// <summary>
		/// The bomb cannot be damaged, so both HP values report zero.
		/// </summary>
		public override float GetCurHP(){
			return 0;
		}

		public override float GetMaxHP(){
			return 0;
		}

		/// <summary>
		/// Each phase sprite shows for one second, so three phases detonate three seconds after
		/// enable; a null entry keeps the current sprite but still waits.
		/// </summary>
		IEnumerator StartTimer (){
			debug_step++;
			foreach (Sprite phase in phases) {
				SpriteRenderer sr = (SpriteRenderer)GetComponent<Renderer>();
				if (phase != null) {
					sr.sprite = phase;
				}
				yield return new WaitForSeconds (1);
				debug_step++;
			}
			Detonate ();
			debug_step++;
			yield return new WaitForSeconds(0.1f);
			debug_step++;
			GameManager.instance.enemyGenerator.ReleaseEnemy (this, Vector3.zero, 0);
			debug_step++;
			yield return new WaitForSeconds (1);
			debug_step++;
		}

		void ApplyHeroDamage(float damage){
			HeroHealth heroHealth = GameManager.instance.GetHeroHealth();
			heroHealth.makeDamage(damage);
		}

		/// <summary>
		/// Pushes every rigidbody in splashRadius away from the bomb, looking on the collider's
		/// parent when the collider has none. Walls and bullets are skipped.
		/// </summary>
		void Detonate(){
			Vector2 bombPos = transform.position;
			Collider2D[] colliders = Physics2D.OverlapCircleAll(bombPos, splashRadius);

			if(splashParticlesPrefab != null){
				GameObject splash = GameObject.Instantiate(splashParticlesPrefab, bombPos, Quaternion.identity);
				splash.SetActive(true);
				splash.name = splashParticlesPrefab.name;
			}

			SoundManager.instance.PlayingSound(denotateSound_id, bombPos);

			foreach(Collider2D col in colliders){
				if(col.CompareTag ("Wall")) continue;
				if(col.CompareTag ("Bullet")) continue;
				
				Rigidbody2D rb = col.GetComponent<Rigidbody2D>();
				if(rb == null && col.gameObject.transform.parent != null) {
					rb = col.gameObject.transform.parent.GetComponent<Rigidbody2D>();
				}

				if(rb != null) {
					Vector2 pos = col.transform.position;
					// Not normalized, so objects farther out are pushed harder: an offset of
					// length 2 with splashPower 500 gives a force of 1000.
					var dir = pos - bombPos;
					rb.AddForce(dir * splashPower);

					// The hero is damaged only when a rigidbody was found for its collider.
					if(col.CompareTag("Player")){
						ApplyHeroDamage(splashDamage);
					}
				}
			}

		}

		void OnDrawGizmos(){
			Gizmos.color = Color.blue;
			Gizmos.DrawWireSphere(transform.position, splashRadius);
		}
	}
}
