/*
 * After a half-second delay, finds the mini-boss HUD slider and spawns the current stage's bank
 * mini-boss. It uses the scene-1 position when the active scene name contains "1" and the scene-2
 * position otherwise. It then wires the boss's health bar and its turning toward the hero.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using RenleTra;
using UnityEngine.EventSystems;

namespace RenleTra{
	public class MiniBossSpawner : MonoBehaviour {
		public Vector2 bankScene1Position;
		public Vector2 bankScene2Position;

		Slider hpBar;
		public Sprite bankomatRuines;
		public int destroyedSoundID = -1;

		void FindBar(string barName){
			if(hpBar == null){
				hpBar = GameManager.instance.FindHudSlider(barName);
			}
		}

		void DefineMiniBoss(){
			Vector2 position = bankScene2Position;

			StagesDataV2.StageData stageData = StageManager.GetStageByIndex(StageManager.CurrentStageId);
			// A prefab of another type makes this cast throw; only a null prefab reaches the log
			// below.
			var mb = (BankMiniBoss)stageData.bossPrefab;
			if(mb == null){
				Debug.LogError("BankMiniBoss not founded in StageData2 by index:"+StageManager.CurrentStageId);
				return;
			}

			if(SceneManager.GetActiveScene().name.Contains("1")){
				position = bankScene1Position;
			}

			SpawnMiniBoss(mb.gameObject, position);
		}

		/// <summary>
		/// The spawned object must carry a TurnToTarget, since its target is set without a null
		/// check.
		/// </summary>
		void SpawnMiniBoss(GameObject enemyGO, Vector2 XY){
			GameObject enemy = TrashMan.SafeSpawn(enemyGO);
			var mb = enemy.GetComponent<BankMiniBoss>();
			if(mb == null){
				Debug.LogError("TrashMan cannot spawn enemy "+enemyGO.name);
				return;
			}
			mb.initPosition(new float[] {XY.x, XY.y});
			mb.health.SetValueBar(hpBar);

			var turnToTarget = mb.transform.GetComponent<TurnToTarget>();
			turnToTarget.target = GameManager.instance.hero.transform;
		}

		IEnumerator Start () {
			yield return new WaitForSeconds(0.5f);
			FindBar(Singleton<GameSettings>.Instance.GlobalParams.miniBossHealthBar);
			DefineMiniBoss();
		}

		void OnDisable(){
		}
	}
}
