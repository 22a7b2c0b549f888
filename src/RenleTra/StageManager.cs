/*
 * Tracks the current stage index and applies a stage's starting weapon, life level and bank count
 * to game state once, until Reset clears the guard. Stages are looked up by index, or by matching
 * a scene name against each stage's location.
 */
using System;
using UnityEngine;

namespace RenleTra
{
    public static class StageManager
    {
        static int _currentStageId = 0;


        public static int CurrentStageId
        {
            get
            {
                return _currentStageId;
            }

        }
        public static void SetCurrentStageId(int sid)
        {
            _currentStageId = sid;            
        }


        public static void Reset()
        {
			_loaded = false;
		}

		/// <summary>
		/// Returns the index of the first stage whose location equals sceneName, or -1 if none
		/// does.
		/// </summary>
		public static int DefineCurrentStageByLocation(string sceneName)
        {
            GlobalParams gp = Singleton<GameSettings>.Instance.GlobalParams;
            for (int i = 0; i < gp.stagesDataV2.stages.Length; ++i)
            {
                StagesDataV2.StageData stage = gp.stagesDataV2.stages[i];
                if (stage.location.CompareTo(sceneName) == 0)
                    return i;
            }
            return -1;            
        }


        static bool _loaded = false;
        public static void LoadStageData(int selectedStage)
        {
			if (_loaded)
				return;

			StagesDataV2.StageData stage = GetStageByIndex(selectedStage);
            LoadStageData(stage);

			// Only this overload sets _loaded; calling the StageData overload directly applies the
			// stage every time until the flag is set.
			_loaded = true;
		}

        public static void LoadStageData(StagesDataV2.StageData stage)
        {
			if (_loaded)
				return;

			if (stage == null)
                return;
            

            // load weapon
            GameManager.instance.heroWeaponUpgradeManager.SilenceCheckUpgradeWeapon(stage.weaponIndex, 0);


            // load life count            
            GamerController.Session.LifeLevels.SetNewCurrentLevel(stage.anarchyLevel);

            // load bank count
            Singleton<GameSettings>.Instance.finishedBankCount = stage.minibossCount;
		}


		public static StagesDataV2.StageData GetStageByIndex(int idx)
        {
            // An index outside the stages array, such as -1 from a failed lookup, throws.
            return Singleton<GameSettings>.Instance.GlobalParams.stagesDataV2.stages[idx];
        }

    }
}
