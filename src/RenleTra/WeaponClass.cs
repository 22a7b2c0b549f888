using UnityEngine;

namespace RenleTra
{
	/// <summary>
	/// Weapon stats asset. The hero's upgrade sequence, the stages' weapon lists and the enemies'
	/// weapons each name one; Weapon.Equip makes it the current class.
	/// </summary>
	public class WeaponClass : ScriptableObject
	{
		[Header("Bullet")]
		public GameObject bulletPrefab;
		public float damage = 5f;
		public float speed = 12f;
		public float pathLength = 10f;
		// Degrees either way, and the range spread in percent of pathLength (see Bullet.init).
		public int dispersion;
		public float vertDispersion = 1f;
		// Bullets explode at Weapon.smartPos.
		public bool bombAiming;

		[Header("Fire")]
		// Shots per second.
		public float fireRate = 1f;
		public int ammoCount = 30;
		// Seconds to refill the magazine.
		public float timeRecharge = 1f;
		public bool cutoffAtRecharge;

		[Header("Effects")]
		public GameObject shootEffectPrefab;
		public GameObject smokeEffectPrefab;
		public int shootSound_id = -1;
		public string shootAnimName;

		[Header("Hero")]
		public float walkSpeed = 3f;
		public float upgradeCost;
		public int heropopup_id;
		public Sprite w_uiSprite;
	}
}
