/*
 * Combines the hero's base weapon and movement stats with weapon-mod bonuses, the hero perk,
 * rage-level modifiers and cheat multipliers, and rolls a bloodlust heal when an enemy dies. It is
 * a lazily created singleton whose private constructor registers itself through Init. Each call
 * reads GameSettings, RageManager, WeaponModsManager or TalentsManager2 afresh, so those must
 * exist when the methods run.
 */
using System;
using RenleTra;
using UnityEngine;

 namespace RenleTra
 {
     public class BonusManager
     {
         static BonusManager _instance;
		/// <summary>
		/// Instance discards the constructed object and relies on this constructor storing itself
		/// in _instance through Init.
		/// </summary>
		private BonusManager()
		{
			if (_instance != null)
				return;

			Init();
		
		}

		public static BonusManager Instance()
		{
			if (_instance == null)
				new BonusManager();

			return _instance;
		}

		void Init()
		{
			BonusManager._instance = this;
		}

		 /// <summary>
		 /// A percent bonus lengthens the shot interval rather than raising the rate. For example,
		 /// a rate of 10 gives 0.1 s; a bonus of 20 adds 0.02 s, making 0.12 s and about 8.33 shots
		 /// per second. A negative bonus shortens the interval.
		 /// </summary>
		 private float ApplyBonusPercentFireRate(float fireRate, float bonus)
		 {
			 float shotInterval = 1.0f / fireRate;
			 var bonusTime = shotInterval * (bonus / 100);
			 float modTime = shotInterval + bonusTime;
			 float modFireRate = 1.0f / modTime;
			 return modFireRate;
		 }

		 private float GetHeroPerkFireRate()
		 {
			 return Singleton<GameSettings>.Instance.heroWeaponFireRateBonus;
		 }

		 private float GetHeroWeaponmodFireRate()
		 {
			 return WeaponModsManager.Instance().GetFireRateModValue();
		 }

		 /// <summary>
		 /// The recharge time is divided by the active rage level's modHeroWeaponFireRate, and a
		 /// value of 0 counts as 1. For example, 3 s with a modifier of 2 gives 1.5 s. Without
		 /// active rage or a current level, the time is returned unchanged.
		 /// </summary>
		 public float ApplyHeroRagemodTimeRecharge(float baseTimeRecharge)
		 {
			 float r = 1.0f;

			 if (!Singleton<RageManager>.Instance.RageIsActivated) return baseTimeRecharge/r;

			 var curRageLevel = Singleton<RageManager>.Instance.GetCurRageLevel();
			 if (curRageLevel == null) return baseTimeRecharge/r;

			 r = curRageLevel.modHeroWeaponFireRate;
			 if (r == 0) r = 1.0f;
			 return baseTimeRecharge/r;
		 }

		 /// <summary>
		 /// The weapon-mod percent is applied before the perk percent, and each uses the interval
		 /// model above. A nonzero rage fire rate then divides the result, so a rage value of 2
		 /// halves the shots per second; a value of 0 means no rage effect.
		 /// </summary>
		 public float GetHeroWeaponFireRate(float baseFireRate)
		 {
			 float modFireRate = ApplyBonusPercentFireRate(baseFireRate, GetHeroWeaponmodFireRate());
			 modFireRate = ApplyBonusPercentFireRate(modFireRate, GetHeroPerkFireRate());
			 float rageFireRate = Singleton<RageManager>.Instance.GetRageFireRate();
			 if (rageFireRate == 0) return modFireRate;

			 modFireRate /= rageFireRate;
			 return modFireRate;
		 }

		 public float GetHeroWeaponCrit()
		 {
             return WeaponModsManager.Instance().GetCritBonus();
		 }

         /// <summary>
         /// crit is reset first, so callers see false whenever no crit happens. Random.Range with
         /// int bounds returns 0 to 99, and the test is inclusive, so a chance of 25 crits on 26 of
         /// the 100 values. The cheat factor multiplies after the crit multiplier.
         /// </summary>
         public float GetHeroWeaponDamage(float baseDamage, ref bool crit, bool useCrit = true)
         {
             crit = false;
			 float cheatFactor = 1.0f;
			 if (Singleton<GameSettings>.Instance.cheat_codes.cheatDamage)
				 cheatFactor = 100;
			 float baseModDamage = baseDamage + WeaponModsManager.Instance().GetDamageBonus(baseDamage);
			 if (useCrit)
			 {
				 var crit_chance = GetHeroWeaponCrit();
				 if (UnityEngine.Random.Range(0, 100) <= crit_chance)
				 {
					 crit = true;
					 var critMod = WeaponModsManager.Instance().GetCritMod();
					 baseModDamage = baseModDamage * critMod.modValue1;
				 }
			 }

			 return baseModDamage * cheatFactor;
         }

		 public float GetHeroWeaponRange(float baseRange)
		 {
			 return baseRange + WeaponModsManager.Instance().GetRangeBonus(baseRange);
		 }

		 public float GetHeroWeaponBulletSpeed(float baseBulletSpeed)
		 {
			 return baseBulletSpeed + WeaponModsManager.Instance().GetBulletSpeedBonus(baseBulletSpeed);
		 }
		 /// <summary>
		 /// The speed cheat doubles the speed before rage applies. Rage multiplies by the level's
		 /// modHeroSpeed only while rage is active and a level exists.
		 /// </summary>
		 public float GetHeroRealSpeed(float curSpeed)
		 {
			 float cheatFactor = 1;
			 if (Singleton<GameSettings>.Instance.cheat_codes.cheatSpeed) cheatFactor = 2;

			 float speed = curSpeed * cheatFactor;
			 if (!Singleton<RageManager>.Instance.RageIsActivated) return speed;

			 var curRageLevel = Singleton<RageManager>.Instance.GetCurRageLevel();
			 if (curRageLevel == null) return speed;

			 float rageMod = curRageLevel.modHeroSpeed;
             speed = speed * rageMod;
             return speed;
		 }

		 /// <summary>
		 /// The int overload of Random.Range gives 0 to 99, and heals happen on rolls up to and
		 /// including bloodlustChance. The game object argument is not read.
		 /// </summary>
		 public void OnEnemyDeaded(GameObject go)
		 {
			 var heal = TalentsManager2.Instance().bloodlustValue;
			 var healChance = TalentsManager2.Instance().bloodlustChance;
			 float roll = UnityEngine.Random.Range(0, 100);
			 if (roll <= healChance)
			 {
				 var hc = GameManager.instance.GetHeroHealth();
				hc.Heal(heal);
			 }
		 }
	}
}
