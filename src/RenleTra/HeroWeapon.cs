/*
 * Hero-side weapon. Damage, range and fire rate go through BonusManager, bullet speed adds a
 * weapon-mod bonus, and recharge time goes through the rage-mod adjustment. A HUD ammo slider is
 * looked up half a second after each weapon-class change, hidden on hero death, shown again on
 * revive according to the global setting, and updated every LateUpdate at the hero's position.
 * Shooting publishes a hero-shoot event before the base shot.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenleTra
{
	public class HeroWeapon : Weapon 
	{
		Slider ammoBar;
		public float heightBar;

		public override float GetCurDamage(ref bool crit, bool useCrit = true)
		{
			return BonusManager.Instance().GetHeroWeaponDamage(currentWeapon.damage, ref crit, useCrit);
		}

		public override float GetCurRange()
		{
			return BonusManager.Instance().GetHeroWeaponRange(currentWeapon.pathLength);
		}

		public override float GetCurBulletSpeed()
		{
			return currentWeapon.speed + WeaponModsManager.Instance().GetBulletSpeedBonus(currentWeapon.speed);
		}

		void Awake () 
		{
			// Requires a child named Hero, which holds the Gun and SmokeSlot transforms.
			Transform body = transform.Find("Hero");
			gunSlot = body.Find("Gun");
			smokeSlot = body.Find("SmokeSlot");

		}

		public override void Start()
		{
			base.Start();

			// ShowBar does nothing while ammoBar is unassigned, and it stays unassigned until
			// InitAmmoBar runs.
			ShowBar(false);

			// Both handlers are removed again in OnDestroy.
			GameEvents.onHeroDeath += OnHeroDeath;

			GameEvents.onHeroRevive += OnHeroRevive;
		}

		/// <summary>
		/// Adds the weapon-mod fire-rate bonus, computed from the base rate, to that base rate.
		/// </summary>
		float GetModFireRate()
		{
			return currentWeapon.fireRate + WeaponModsManager.Instance().GetFireRateBonus(currentWeapon.fireRate);
		}

		/// <summary>
		/// Converts the rate to a period, lengthens that period by bonus percent, and converts
		/// back: fireRate 2 with bonus 50 gives period 0.5 plus 0.25, so 1 / 0.75 ≈ 1.33 shots per
		/// second; a negative bonus shortens the period and raises the rate.
		/// </summary>
		float ApplyBonusFireRate(float bonus)
		{
			float rechargePeriodSec = 1f / currentWeapon.fireRate;
			float concreteBonus = rechargePeriodSec * (bonus / 100f);
			rechargePeriodSec += concreteBonus;

			float result = 1f / rechargePeriodSec;
			
			return result;
		}

		/// <summary>
		/// Base seconds between shots of the current weapon, with no bonuses.
		/// </summary>
		public float GetNormalCurWeaponFireRate()
		{
			return 1f / currentWeapon.fireRate;
		}

		public override float GetTimeRecharge()
		{
			float timeRecharge = BonusManager.Instance().ApplyHeroRagemodTimeRecharge(currentWeapon.timeRecharge);

			return timeRecharge;
		}

		public override float GetCurWeaponFireRate()
		{
			// Before the GameManager is initialised, a fixed rate of 1 is returned without
			// querying BonusManager.
			if (!GameManager.instance.Inited)
				return 1f;

			float fireRate = BonusManager.Instance().GetHeroWeaponFireRate(currentWeapon.fireRate);

			return fireRate;
		}

		public override void PlayEffect(GameObject goPrefab, Transform gun)
		{
			// Skips the effect when the hero is in a car and the global settings say the hero in a
			// car is not visible.
			if (Singleton<GameSettings>.Instance.GlobalParams.heroInCarIsVisible == false
			    && GameManager.instance.GetHeroController().IsInCar)
				return;

			base.PlayEffect(goPrefab, gun);
		}

		public override float Shoot(float angle, Transform gun, int dispersionCoef)
		{
			// Published before the base shot runs.
			GameEvents.PublishHeroShoot();

			return base.Shoot(angle, gun, dispersionCoef);
		}


		public void OnHeroDeath()
		{
			ShowBar(false);
		}

		public void OnHeroRevive()
		{
			ShowBar(Singleton<GameSettings>.Instance.GlobalParams.showHeroAmmoBar);
		}

		void OnDestroy()
		{
			GameEvents.onHeroDeath -= OnHeroDeath;
			
			GameEvents.onHeroRevive -= OnHeroRevive;
		}

		void InitAmmoBar()
		{			
			// Looks up the AmmoBar child of the HUD by name; its visibility then follows the
			// showHeroAmmoBar setting.
			ammoBar = GameManager.instance.hud.transform.Find("AmmoBar").GetComponent<Slider>();

			if (Singleton<GameSettings>.Instance.GlobalParams.showHeroAmmoBar)
				ShowBar(true);
			else
				ShowBar(false);
		}

		public override void ChangeCurrentWeaponClass()
		{
			base.ChangeCurrentWeaponClass();

			// Invoke calls by name after half a second, so the string must stay equal to the
			// method name.
			Invoke("InitAmmoBar", 0.5f);
		}

		public void ShowBar(bool show)
		{
			if (ammoBar != null)
			{
				CommonFuncs.ShowObject(ammoBar.gameObject, show);
			}
		}

		public void UpdateBar(Vector3 actorPos, float height)
		{
			if (Singleton<GameSettings>.Instance.GlobalParams.showHeroAmmoBar
				&& ammoBar != null && ammoBar.gameObject.activeSelf)
			{
				// Fill comes from currentBulletCount against the class's ammoCount, and the
				// vertical offset is taken from heroAmmoBar_y.
				CommonFuncs.SetActorHPBarValues (ammoBar, actorPos, currentBulletCount, currentWeapon.ammoCount, Singleton<GameSettings>.Instance.GlobalParams.heroAmmoBar_y);

			}
		}

		void LateUpdate()
		{

			// Skipped until the GameManager is initialised, since the hero transform is read next.
			if (!GameManager.instance.Inited)
				return;
			UpdateBar(GameManager.instance.hero.transform.position, heightBar);
		}
	}
}
