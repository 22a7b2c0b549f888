/*
 * Steps the hero through an ordered list of weapon classes. An upgrade runs as a coroutine guarded
 * by a flag: after a delay it stores the new index both locally and in GameSettings, then assigns
 * that class to the hero's weapon and equips it. For indices above zero it can show a new-weapon
 * popup, and it keeps the flag set for two more seconds, so overlapping requests are dropped. The
 * checked path advances only when the hero's dollars cover the next class's upgradeCost; the other
 * entry points skip that check or jump silently to a given index.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RenleTra
{
	/// <summary>
	/// Apply new weapon to hero.
	/// </summary>
	public class HeroWeaponUpgradeManager : MonoBehaviour
	{
		public List<WeaponClass> upgradeSequence;

		[HideInInspector]
		public int currentIndex;

		bool _isUpgrading;

		Weapon _heroWeapon;

		public int weaponUpgradeSoundId = -1;

		System.Collections.IEnumerator UpgradeWeapon(int newIndex, float delay, bool popup = true)
		{
			// A request made while another upgrade is running is discarded, not queued.
			if (_isUpgrading)
				yield break;

			_isUpgrading = true;

			yield return new WaitForSeconds(delay);
			currentIndex = newIndex;
			Singleton<GameSettings>.Instance.currentWeaponIndex = newIndex;
			// Waits for initWeapon to finish, so the popup reads the class that was just equipped.
			yield return StartCoroutine(this.initWeapon(0.1f));

			// UI popup
			if (popup && currentIndex > 0)
				yield return StartCoroutine(GameManager.instance.NewWeaponPopup(CurrentWeaponClass()));

			// Keeps the guard set for two seconds after the popup, so calls in that window are
			// ignored.
			yield return new WaitForSeconds(2f);
			_isUpgrading = false;
		}

		public void CheckUpgradeWeapon(float delay)
		{
			//if is last
			if (currentIndex + 1 >= upgradeSequence.Count)
				return;

			WeaponClass nextWeapon = NextWeaponClass();

			if (nextWeapon != null && Singleton<GameSettings>.Instance.heroDollars >= nextWeapon.upgradeCost)
			{
				StartCoroutine(UpgradeWeapon(currentIndex + 1, delay, true));
			}
		}

		public void CheckUpgradeWeapon_2(float delay)
		{
			// Skips the cost check; the last weapon stays.
			if (currentIndex + 1 >= upgradeSequence.Count)
				return;

			StartCoroutine(UpgradeWeapon(currentIndex + 1, delay, true));
		}

		public void SilenceCheckUpgradeWeapon(int index, float delay)
		{
			// The index is used as given, without the range check the other entry points make, and
			// no popup is shown.
			StartCoroutine(UpgradeWeapon(index, delay, false));
		}

		public Weapon CurrentWeapon()
		{
			// Refetches from GameManager on every call, so a value set through SetHeroWeapon is
			// replaced here.
			_heroWeapon = GameManager.instance.GetHeroWeapon();

			return _heroWeapon;
		}

		public WeaponClass CurrentWeaponClass()
		{
			// Past the end this returns null rather than throwing.
			if (currentIndex < upgradeSequence.Count)
			{
				return upgradeSequence[currentIndex];
			}

			return null;
		}

		public WeaponClass NextWeaponClass()
		{
			if (currentIndex + 1 < upgradeSequence.Count)
			{
				return upgradeSequence[currentIndex + 1];
			}
			
			return null;
		}

		System.Collections.IEnumerator NewWeaponPopup(WeaponClass wc)
		{
			SoundManager.instance.PlayingSound(weaponUpgradeSoundId);

			yield return 0;
		}

		public System.Collections.IEnumerator initWeapon(float delay)
		{

			yield return new WaitForSeconds(delay);

			_heroWeapon = GameManager.instance.GetHeroWeapon();
			HeroController hc = GameManager.instance.GetHeroController();

			if (Singleton<GameSettings>.Instance.isSpeedDependOfWeapon)
				hc.WalkSpeed = CurrentWeaponClass().walkSpeed;

			CurrentWeapon().weaponClass = CurrentWeaponClass();
			CurrentWeapon().Equip(hc.gameObject);

			GameManager.instance.hud.SetWeaponImage(CurrentWeaponClass().w_uiSprite);
		}

		public void SetHeroWeapon(Weapon w)
		{
			_heroWeapon = w;
		}

		System.Collections.IEnumerator Start()
		{
			// Restores the saved index at startup; the weapon itself is not equipped here.
			currentIndex = Singleton<GameSettings>.Instance.currentWeaponIndex;

			yield return new WaitForSeconds(0.01f);
		}

		void Update()
		{
		}

	}
}
