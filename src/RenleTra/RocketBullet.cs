/*
 * Bullet whose speed follows a curve over its lifetime. init stores the launch velocity, and each
 * update sets the velocity to that stored vector scaled by speedCoef at the elapsed time, e.g. a
 * curve value of 0.5 halves the launch speed.
 */
using UnityEngine;

namespace RenleTra
{
	public class RocketBullet : Bullet 
	{
		public AnimationCurve speedCoef;
		float time;
		Vector3 _saveVelocity;

		protected override void BulletUpdate()
		{
			time += Time.deltaTime;

			rb2d.velocity = _saveVelocity * speedCoef.Evaluate(time);

			
			base.BulletUpdate();
		}

		public override void init (float angle, Vector3 objectPos, int maxPath, int dispersionCoeff, float verDispersion = 1f)
		{
			time = 0;

			calcOnTime = false;

			base.init (angle, objectPos, maxPath, dispersionCoeff, verDispersion);

			_saveVelocity = rb2d.velocity;
		}
	}
}
