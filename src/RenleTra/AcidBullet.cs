/*
 * Bullet that enables hole-making on damage before base Awake runs.
 */
using UnityEngine;

namespace RenleTra
{
	public class AcidBullet : Bullet 
	{
		protected override void Awake ()
		{
			_makeHoleAtDamage = true;
			base.Awake();
		}
	}
}
