using UnityEngine;

namespace RenleTra
{
	/// <summary>
	/// Base of the components that fire the hero's weapon; the aim angle can be handed in.
	/// </summary>
	public abstract class BaseHeroWeaponController : MonoBehaviour
	{
		public virtual void SetAngle(float angle)
		{
		}
	}
}
