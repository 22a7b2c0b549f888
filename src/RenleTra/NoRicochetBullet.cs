/*
 * Bullet that replaces the ricochet check without calling the base version. Hits on Player or
 * Enemy colliders, or on their direct children, are ignored. Any other collider with a detonate
 * tag spawns the collision effect prefab at the bullet's position and rotation.
 */
using UnityEngine;

namespace RenleTra
{
	public class NoRicochetBullet : Bullet 
	{
		public GameObject colisionEffectPrefab;

		protected override void CheckRicochet(Collider2D other)
		{
			bool isDetonateTag = false;

			
			// The tag scan runs before the Player and Enemy early returns, but its result is used
			// only after them.
			foreach (string s in detonateTags)
			{
				if (other.CompareTag(s))
				{
					isDetonateTag = true;
					break;
				}
			}

			if (other.CompareTag("Player") || other.CompareTag("Enemy"))
				return;

			if (other.transform.parent != null)
			{
				if (other.transform.parent.CompareTag("Player") || other.transform.parent.CompareTag("Enemy"))
					return;
			}

			Debug.Log(other.tag);
			if (isDetonateTag && colisionEffectPrefab != null)
			{
				TrashMan.SafeSpawn(colisionEffectPrefab, transform.position, transform.rotation, 10);
			}
		}
	}
}
