/*
 * Boss corpse loot table that stores itself in a static field when enabled and announces its loot
 * drop twice, 0.1 and 0.4 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RenleTra{
	public class BossLootTable : LootTable {
		public static GameObject deadBodyBoss;

		/// <summary>
		/// Defers to the base loot creation unchanged.
		/// </summary>
		protected override GameObject CreateLoot (LootInfo li){
			var lootGO = base.CreateLoot(li);

			return lootGO;
		}

		IEnumerator DelayPublish(){
			deadBodyBoss = gameObject;

			yield return new WaitForSeconds(0.1f);
			SceneEvents.PublishOnBossDropLoot(gameObject);

			yield return new WaitForSeconds(0.3f);
			SceneEvents.PublishOnBossDropLoot(gameObject);
		}

		void OnEnable(){
			deadBodyBoss = gameObject;
			StartCoroutine(DelayPublish());
		}
	}
}
