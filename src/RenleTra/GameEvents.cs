/*
 * Static hub for hero and weapon events: listeners attach handlers to the static delegates, and
 * any code raises an event by calling its Publish method, which runs every handler attached at
 * that moment.
 */
using UnityEngine;

namespace RenleTra
{
	    public class GameEvents : MonoBehaviour {
	
		public static event System.Action onDropWeapon;
		public static System.Action onPickupWeapon;
		public static event System.Action onHeroDeath;
		public static event System.Action onHeroRevive; 
		public static event System.Action onHeroShoot;
		public static event System.Action onHeroEquip;
		public static System.Action onSetHeroStartPosition;
		
		/// <summary>
		/// Each Publish method checks for null first, because a delegate with no handlers is null
		/// and calling it would throw.
		/// </summary>
		public static void PublishDropWeapon() {
			if (onDropWeapon != null) 
				onDropWeapon();
		}
		
		public static void PublishPickupWeapon() {
			if (onPickupWeapon != null) 
				onPickupWeapon ();
		}

		public static void PublishHeroDeath() {
			if (onHeroDeath != null) 
				onHeroDeath();
		}

		public static void PublishHeroRevive() {
			if (onHeroRevive != null) 
				onHeroRevive ();
		}

		public static void PublishHeroShoot() {
			if (onHeroShoot != null) 
				onHeroShoot ();
		}

		public static void PublishHeroEquip() {
			if (onHeroEquip != null)
				onHeroEquip ();
		}

		public static void PublishHeroStartPosition() {
			if (onSetHeroStartPosition != null)
				onSetHeroStartPosition ();
		}						
	}
}
