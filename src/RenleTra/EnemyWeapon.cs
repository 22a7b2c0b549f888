/*
 * Enemy-side weapon. Fire rate and damage come from the current weapon class scaled by the
 * difficulty coefficients, and crit is always reported false. On any difficulty other than NORMAL,
 * a separate hardcore weapon class replaces the base choice when one is assigned. Shooting also
 * plays the owning enemy's fire animation when the class names one, then defers to the base shot.
 */
using UnityEngine;

namespace RenleTra
{
	public class EnemyWeapon : Weapon
	{
		public WeaponClass hardcoreWeaponClass;
		BaseEnemy _enemy;

		public override float GetCurWeaponFireRate()
		{
			float rate = currentWeapon.fireRate * LifeLevels.difficultyKoefs.enemyFireRateKoef;

			return rate;
		}

		public override float GetCurDamage(ref bool crit, bool useCrit = true)
		{
			float damage = 0.0f;

			crit = false;

			damage = currentWeapon.damage * LifeLevels.difficultyKoefs.enemyDamageKoef;

			return damage;
		}

		public override void ChangeCurrentWeaponClass()
		{
			if (GamerController.Session.Difficulty == GameSettings.EGameDifficulty.NORMAL)
			{
				base.ChangeCurrentWeaponClass();
			}
			else
			{
				// With no hardcore class assigned, the base selection runs instead.
				currentWeapon = hardcoreWeaponClass;

				if (currentWeapon == null)
					base.ChangeCurrentWeaponClass();
			}
		}

		public void SetCharacter (BaseEnemy character)
		{
			// Replaces the enemy found by GetComponent in Awake.
			_enemy = character;
		}

		void Awake ()
		{
			_enemy = GetComponent<BaseEnemy>();

			Transform body = transform.Find("Human");

			if (body != null)
			{
				smokeSlot = body.Find("SmokeSlot");
			}
		}

		protected override Vector2 GetGunPos(Transform gun, float angle)
		{			
			// Offsets from gun.position along the gun's negative up axis by the angle value, e.g.
			// angle 0.5 gives a point half a unit along -up.
			return gun.position - gun.up * angle; 
		}

		public override float Shoot(float angle, Transform gun, int dispersionCoef)
		{
			// The animation call needs both an enemy reference and a non-empty animation name.
			if(_enemy && !string.IsNullOrEmpty(currentWeapon.shootAnimName))
			{
				_enemy.SetAnimFire(currentWeapon.shootAnimName);
			}

			return base.Shoot(angle, gun, dispersionCoef);
		}

		public override bool IsEnemy()
		{
			return true;
		}
	}
}
