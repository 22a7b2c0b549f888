using System.Collections;
using UnityEngine;

namespace RenleTra
{
	/// <summary>
	/// Fires the current WeaponClass: one pooled bullet per shot at most GetCurWeaponFireRate()
	/// times a second, from a magazine of ammoCount that refills over GetTimeRecharge() seconds when
	/// it runs out or when the trigger is released (UpdateFire). Set weaponClass, then Equip.
	/// </summary>
	public class Weapon : MonoBehaviour
	{
		public WeaponClass weaponClass;

		[HideInInspector] public Transform gunSlot;
		[HideInInspector] public Transform smokeSlot;
		[HideInInspector] public Vector2 smartPos;
		[HideInInspector] public int currentBulletCount;

		protected WeaponClass currentWeapon;
		GameObject _owner;
		float _nextFireTime;
		Coroutine _recharge;

		public WeaponClass CurrentWeapon
		{
			get { return currentWeapon; }
		}

		public virtual void Start()
		{
			// A class set in the inspector is equipped unless someone equipped first.
			if (currentWeapon == null && weaponClass != null)
				Equip(gameObject);
		}

		public virtual void ChangeCurrentWeaponClass()
		{
			currentWeapon = weaponClass;
		}

		public void Equip(GameObject owner)
		{
			_owner = owner;
			ChangeCurrentWeaponClass();
			StopRecharge();
			currentBulletCount = currentWeapon.ammoCount;
			_nextFireTime = 0f;

			if (!IsEnemy())
				GameEvents.PublishHeroEquip();
		}

		public void SetSmokeSlot(Transform slot)
		{
			smokeSlot = slot;
		}

		public bool IsNextFire()
		{
			return currentWeapon != null && _recharge == null && Time.time >= _nextFireTime;
		}

		/// <summary>
		/// The angle is in degrees from +X, as Bullet.init takes it.
		/// </summary>
		public void Fire(float angle, Transform gun)
		{
			if (!IsNextFire())
				return;

			_nextFireTime = Time.time + 1f / GetCurWeaponFireRate();
			Shoot(angle, gun, currentWeapon.dispersion);
			PlayEffect(currentWeapon.shootEffectPrefab, gun);
			if (smokeSlot != null)
				PlayEffect(currentWeapon.smokeEffectPrefab, smokeSlot);
			SoundManager.instance.PlaySelfSound(currentWeapon.shootSound_id, 0f, 0f, _owner);

			currentBulletCount--;
			if (currentBulletCount <= 0)
				StartRecharge();
		}

		/// <summary>
		/// Trigger released: a part-spent magazine starts refilling.
		/// </summary>
		public void UpdateFire()
		{
			if (currentWeapon != null && _recharge == null && currentBulletCount < currentWeapon.ammoCount)
				StartRecharge();
		}

		/// <summary>
		/// Spawns and launches one bullet; returns its real angle after dispersion.
		/// </summary>
		public virtual float Shoot(float angle, Transform gun, int dispersionCoef)
		{
			Vector2 pos = GetGunPos(gun, 0f);
			GameObject go = TrashMan.SafeSpawn(currentWeapon.bulletPrefab, pos, Quaternion.Euler(0f, 0f, angle), 10);
			go.transform.parent = GameManager.instance.bulletCollection.transform;

			Bullet bullet = go.GetComponent<Bullet>();
			bool crit = false;
			bullet.damage = GetCurDamage(ref crit);
			bullet.SetCrit(crit);
			bullet.speed = GetCurBulletSpeed();
			bullet.setIsEnemy(IsEnemy());
			bullet.bombaiming = currentWeapon.bombAiming;
			bullet.smartPos = smartPos;
			bullet.init(angle, pos, Mathf.RoundToInt(GetCurRange()), dispersionCoef, currentWeapon.vertDispersion);
			return bullet.GetRealAngle();
		}

		public virtual void PlayEffect(GameObject goPrefab, Transform gun)
		{
			if (goPrefab == null || gun == null)
				return;

			GameObject effect = Singleton<GameSettings>.Instance.GlobalParams.useTrashmenForWeaponEffect
				? TrashMan.SafeSpawn(goPrefab, gun.position, gun.rotation, 5)
				: Instantiate(goPrefab, gun.position, gun.rotation);
			effect.transform.SetParent(gun, true);
		}

		protected virtual Vector2 GetGunPos(Transform gun, float angle)
		{
			return gun.position;
		}

		public virtual bool IsEnemy()
		{
			return false;
		}

		public virtual float GetCurDamage(ref bool crit, bool useCrit = true)
		{
			crit = false;
			return currentWeapon.damage;
		}

		public virtual float GetCurRange()
		{
			return currentWeapon.pathLength;
		}

		public virtual float GetCurBulletSpeed()
		{
			return currentWeapon.speed;
		}

		public virtual float GetCurWeaponFireRate()
		{
			return currentWeapon.fireRate;
		}

		public virtual float GetTimeRecharge()
		{
			return currentWeapon.timeRecharge;
		}

		void StartRecharge()
		{
			_recharge = StartCoroutine(Recharge());
		}

		void StopRecharge()
		{
			if (_recharge != null)
				StopCoroutine(_recharge);
			_recharge = null;
		}

		IEnumerator Recharge()
		{
			yield return new WaitForSeconds(GetTimeRecharge());
			currentBulletCount = currentWeapon.ammoCount;
			_recharge = null;
		}

		void OnDisable()
		{
			// Coroutines stop with the component; a magazine caught mid-refill is full again.
			if (_recharge != null && currentWeapon != null)
				currentBulletCount = currentWeapon.ammoCount;
			_recharge = null;
		}
	}
}
