/*
 * Runs a list of timed waves that temporarily change the enemy cap of the current life level. Once
 * GameManager reports it is initialised, the waves run one after another. Each waits its delay
 * after the previous wave ends, then for modifyDuration seconds applies its change to each newly
 * reached level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RenleTra
{
	[Serializable] public class Wafe
	{
		public float  delay;
		public ModifyCountType modifyType;
		public int id;
		public float coeff = 1;
		public float modifyDuration = 100;
		public enum ModifyCountType	{APPLY_COEFFICIENT,RESTORE_NORMAL}
	}
	public class LevelWaves : MonoBehaviour 
	{
		public List <Wafe> waves;

		LifeLevels levels;
		void ModifyLevel(LifeLevel l, Wafe w)
		{
			switch(w.modifyType)
			{
				// Restoring before applying keeps coefficients from compounding: a cap of 20 with
				// coeff 1.5 becomes 30 every time, never 45.
				case Wafe.ModifyCountType.APPLY_COEFFICIENT:
				l.RestoreMaxEnemies();
				l.TempModifyMaxEnemies(w.coeff);
				break;
				case Wafe.ModifyCountType.RESTORE_NORMAL:
				l.RestoreMaxEnemies();
				break;
			}
		}
		IEnumerator ProcessWave(Wafe w)
		{
			if (Singleton<GameSettings>.Instance.GlobalParams.showDebugPanel)
			{
			}
			yield return new WaitForSeconds(w.delay);
			levels = GamerController.Session.LifeLevels;
			float startTime = Time.time;
			LifeLevel levelData = null;
			int lastLevel = -1;
			// Clamped in place, so the wave keeps the new value.
			if (w.modifyDuration < 0.1f) w.modifyDuration = 0.1f;
			while(Time.time - startTime < w.modifyDuration)
			{
				levelData = levels.GetCurrentLevelData();
				if (levelData == null)
				{
					yield break;
				}
				if (levelData.level > lastLevel)
				{
					lastLevel = levelData.level;
					ModifyLevel(levelData,w);
				}
				yield return new WaitForSeconds(1);
			}
		}
		IEnumerator WaitGameManager()
		{
			while(!GameManager.instance.Inited)
			{
				yield return new WaitForSeconds(0.05f);				
			}
		}


		IEnumerator Start(){
			yield return StartCoroutine(WaitGameManager());
			foreach(Wafe w in waves)
			{
				yield return StartCoroutine(ProcessWave(w));
			}
		}
	}
}
