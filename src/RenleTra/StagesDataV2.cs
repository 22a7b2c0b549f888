/*
 * Stage definitions asset in which each StageData names its scene, type, next scene, boss and hero
 * weapon pools. A weapon pool is an array of WeaponChance entries whose weights SelectWeapon turns
 * into percentage bands before picking one with a random roll.
 */
using System;
using UnityEngine;

namespace RenleTra
{
  [Serializable]
  public class WeaponChance
  {
    public WeaponClass prefab;
    [SerializeField]
    private float chanceWeight;

    public float realChance = 100;

    public float ChanceWeight
    {
      get
      {
        // Weights below Epsilon read as Epsilon, so every entry keeps a tiny share and the sum for
        // a non-empty pool is never zero.
        return chanceWeight < Mathf.Epsilon ? Mathf.Epsilon : chanceWeight;
      }
    }
  }

  public class StagesDataV2 : ScriptableObject
  {
    [Serializable]
    public class StageData
    {      
      public enum StageType
      {
        /// <summary>
        /// FINAL_BOSS shares UFO's value, 4.
        /// </summary>
        BANK=0,CHASE,BOSS,BATTLE,UFO,FINAL_BOSS = UFO
      }

      [Serializable]
      public class HeroWeapon
      {
        public WeaponChance[] baseStartWeapons;
        public WeaponChance[] altStartWeapons;
        public WeaponChance[] baseDropWeapons;
        public WeaponChance[] altDropWeapons;

        private void CalcRealChances(WeaponChance[] weapons)
        {
          float sum = 0;
          for(int j = 0; j < weapons.Length; j++)
          {
            WeaponChance curWeapon = weapons[j];
            sum += curWeapon.ChanceWeight;
          }

          // The sum is zero only for an empty pool.
          if(sum == 0)
            sum = 1;

          for(int j = 0; j < weapons.Length; j++)
          {
            WeaponChance curWeapon = weapons[j];
            // Weights 1 and 3 give realChance values of 25 and 75.
            curWeapon.realChance = curWeapon.ChanceWeight * 100 / sum;
          }
        }

        /// <summary>
        /// Recomputes every entry's realChance on each call, so the pool's WeaponChance objects
        /// hold the latest percentages.
        /// </summary>
        public WeaponClass SelectWeapon(WeaponChance[] weapons)
        {
          CalcRealChances(weapons);

          // Range(int, int) is the integer overload, so roll is a whole number from 0 to 99.
          float roll = UnityEngine.Random.Range(0, 100);
          float bandStart = 0;

          for(int j = 0; j < weapons.Length; j++)
          {
            WeaponChance curWeapon = weapons[j];
            
            float bandEnd = bandStart + curWeapon.realChance;

            if(roll >= bandStart && roll <= bandEnd)
            {
              if(curWeapon.prefab == null)
              {
                var stage = StageManager.GetStageByIndex(StageManager.CurrentStageId);
                Debug.LogErrorFormat("Error: weapon prefab in stage{0}({1}) cannot be null", StageManager.CurrentStageId, stage.stageName);
                // A null prefab is logged and skipped without moving bandStart, so the next
                // entry's band starts where the null one did. With weights 1 and 3, the first
                // prefab null and a roll of 10, the second weapon is returned.
                continue;
              }
              return weapons[j].prefab;
            }

            // Each band starts where the previous band ends; a roll on the shared end belongs to
            // the earlier band.
            bandStart = bandEnd;
          }

          // Returns null for an empty pool, or when skipped null entries leave no later band
          // containing the roll.
          return null;
        }
      }


      //Information
      public string stageName;
      public string stageDescription;

      [SceneName(true)]
      public string location;
      public StageType stageType;

      public int weaponIndex;

      [SceneName(true)]
      public string nextScene;
      public GameObject startEffect;

      public int anarchyLevel;

      public bool nearBank;

      public int minibossCount;

      public Sprite icon;

      public BaseEnemy bossPrefab;

      public Vector2 bossSpawnPos;

      public bool enableRage;

      public GameObject videoPrefab;

      public string preloadHintId;

      public HeroWeapon heroWeapon;

      public override string ToString()
      {
        return string.Format("weaponIndex={0}, anarchyLevel={1}, nearBank={2}, minibossCount={3}", weaponIndex, anarchyLevel, nearBank, minibossCount);
      }
    }

    public StageData[] stages;
  }
}
