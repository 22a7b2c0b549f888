/*
 * Enemy weapon with inspector settings for smart aiming, a local aim force and the owning boss.
 */
using UnityEngine;

namespace RenleTra
{
	public class BossWeapon : EnemyWeapon 
	{
		[Header("Smart Shoot")]
		public bool useSmartShoot = true;
		public bool useLocalMagicAimForce = true;
		public float localMagicAimForce = 1;

		public BaseEnemy boss;
	}
}
