/*
 * Self-configuring bullet: each time the object is enabled it copies its inspector fields for
 * damage, side, speed, dispersion and hole-making into the base Bullet state, clears the despawn,
 * detonation and bomb-aiming flags, and calls init from its current position.
 */
using UnityEngine;

namespace RenleTra
{
	public class AloneBullet : Bullet
	{
		[Header("AloneBullet")]
		public float Damage;
		
		public float Angle;
		public int DespawnDistance;
		public bool IsEnemy;
		
		public int DispersionCoef = 1;
		public float VertDispersionCoef = 1f;
		public bool MakeHoleAtDamage = true;

		public float Speed = 1f;
		
		private void OnEnable()
		{
			_makeHoleAtDamage = MakeHoleAtDamage;
			
			damage = Damage;
			despawning = false;
			_detonating = false;
			
			
			setIsEnemy(IsEnemy);
			
			
			speed = Speed;
			
			// A zero Speed only logs a warning; init still runs with it.
			if (Speed == 0)
 	    		UnityEngine.Debug.LogWarning("AloneBullet: Speed = 0, set speed!", this);
			
			bombaiming = false;
			init(Angle, transform.position, DespawnDistance, DispersionCoef, VertDispersionCoef);
		}
	}
}
