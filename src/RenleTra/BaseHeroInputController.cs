/*
 * Drives the HeroController from Unity's update loops. Each frame, once the game manager has
 * initialised and the hero is not dead, it checks car use, and it checks firing when the new
 * weapon HUD setting is on. Each physics step updates the motor. Disabling the HeroController
 * stops both loops.
 */
using UnityEngine;

namespace RenleTra
{
	public class BaseHeroInputController : MonoBehaviour
	{
		protected HeroController	heroController;
		
		void Awake()
		{
			heroController = GetComponent<HeroController>();
		}

		void Update()
		{
			if(heroController.enabled == false) return;
			
			if(GameManager.instance.Inited == false) return;
			
			HeroHealth heroHealth = GameManager.instance.GetHeroHealth();
			if(heroHealth != null)
			{
				if(heroHealth.IsDead) return;
			}
			
			if(Singleton<GameSettings>.Instance.useNewWeaponHUD)
				heroController.CheckFire();
			
			heroController.CheckCar();
		}

		
		void FixedUpdate ()
		{
			if(heroController.enabled == false) return;
			heroController.UpdateMotor();
		}
	}
}
