/*
 * A HeroController variant for a ship. It always fires from the car-gun transform, aiming along
 * the local down direction, and it turns off car checks and slow movement. It applies 2000 damage
 * to the hero after StopCar. The current CheckFire drives two WeaponMan wrappers, each holding its
 * own added HeroWeapon component, with weapon2 on alt fire and weapon1 on base fire. CheckFireOld
 * and CheckFireOld2 instead drive the Weapon component found on the object. InitInAwake creates
 * the wrappers, so it must run before InitInStart.
 */
using UnityEngine;

namespace RenleTra
{
    public class SpaceHeroController : HeroController
    {
        public WeaponClass weapon1;
        public WeaponClass weapon2;
        private Weapon weapon;
        private WeaponMan wm1;
        private WeaponMan wm2;
        private bool _canFire = false;
        private bool _newWeapon = false;
        public bool useAvCamera = true;

        /// <summary>
        /// With useAvCamera false, the base camera switch is skipped entirely.
        /// </summary>
        protected override void ChangeGlobalMapCamera(bool car)
        {
            if(useAvCamera) base.ChangeGlobalMapCamera(car);
        }

        public override void StopCar()
        {
            base.StopCar();
            var hh = GameManager.instance.GetHeroHealth();
            hh.MakeHeroDmg(2000);
        }
        /// <summary>
        /// The Weapon found here is kept for the old fire routines. Each wrapper adds its own
        /// HeroWeapon component instead of using it.
        /// </summary>
        protected override void InitInAwake()
        {
            weapon = GetComponent<Weapon>();
            wm1 = new WeaponMan(weapon, weapon1, gameObject);
            wm2 = new WeaponMan(weapon, weapon2, gameObject);
        }

        /// <summary>
        /// Each wrapper equips its class on its own component here, so later ActivateWeapon calls
        /// return false unless the class changed.
        /// </summary>
        protected override void InitInStart()
        {
            wm1.ActivateWeapon();
            wm2.ActivateWeapon();
        }

        public override void CheckCar()
        {
            /* do nothing */
        }

        /// <summary>
        /// An unchanged class returns early. A switch sets _newWeapon, which CheckFireOld reads in
        /// the same call.
        /// </summary>
        private void InitWeapon(WeaponClass wc)
        {
            if (wc == weapon.weaponClass) return;
            _newWeapon = true;
            weapon.weaponClass = wc;
            weapon.Equip(gameObject);
        }

        private bool IsPressedBaseWeapon()
        {
            return Singleton<JoystickManager>.Instance.CheckPressBaseFire();
        }

        private bool IsPressedAltWeapon()
        {
            return Singleton<JoystickManager>.Instance.CheckPressAltFire();
        }

        /// <summary>
        /// Nothing fires while paused. Alt takes priority over base. Fire(WeaponMan) does not check
        /// _canFire, so any held input fires straight away.
        /// </summary>
        public override void CheckFire()
        {
            if (GameManager.instance.Paused) return;

            _newWeapon = false;
            if (IsPressedAltWeapon())
            {
                Fire(wm2);
            }
            else if (IsPressedBaseWeapon())
            {
                Fire(wm1);
            }

            bool stick = false;
            if (JoystickManager.Actived)
            {
                stick = Singleton<JoystickManager>.Instance.CheckRStick();
                if (stick)
                {
                    if (IsPressedAltWeapon())
                    {
                        Fire(wm2);
                    }
                    else
                    {
                        Fire(wm1);
                    }
                }
            }
        }

        /// <summary>
        /// Presses re-equip through the wrappers, but the shot goes through the Weapon component
        /// found on the object. The stick counts only at full deflection, ±1 on an axis.
        /// </summary>
        public void CheckFireOld2()
        {
            if (GameManager.instance.Paused) return;

            _newWeapon = false;
            bool firePressed = false;
            if (Input.GetButton(JoystickManager.altFireButtonName))
            {
                firePressed = true;
                _newWeapon = wm2.ActivateWeapon();
            }
            else if (Input.GetButton(JoystickManager.fireButtonName))
            {
                firePressed = true;
                _newWeapon = wm1.ActivateWeapon();
            }

            bool stick = false;
            if (JoystickManager.Actived)
            {
                var rstick = new Vector2(Input.GetAxis(JoystickManager.rhAxesName), Input.GetAxis(JoystickManager.rvAxesName));
                stick = Mathf.Abs(rstick.x) == 1 || Mathf.Abs(rstick.y) == 1;
                if (stick)
                {
                    firePressed = true;
                }
            }

            if (firePressed)
            {
                _canFire = true;
                Fire(weapon);
            }
        }

        /// <summary>
        /// When no input is held and the weapon is not cutoffAtRecharge, firing stops and
        /// UpdateFire runs. With cutoffAtRecharge, _canFire keeps its earlier value. An empty
        /// magazine clears _canFire, but the shot in this call still goes ahead.
        /// </summary>
        public void CheckFireOld()
        {
            if (GameManager.instance.Paused) return;

            _newWeapon = false;
            if (Input.GetButton(JoystickManager.altFireButtonName))
            {
                InitWeapon(weapon2);
            }
            else if (Input.GetButton(JoystickManager.fireButtonName))
            {
                InitWeapon(weapon1);
            }

            if (_newWeapon) _canFire = false;

            Weapon activeWeapon = weapon;

            bool stick = false;
            if (JoystickManager.Actived)
            {
                var rstick = new Vector2(Input.GetAxis(JoystickManager.rhAxesName), Input.GetAxis(JoystickManager.rvAxesName));
                stick = Mathf.Abs(rstick.x) == 1 || Mathf.Abs(rstick.y) == 1;
            }

            if (Input.GetButton(JoystickManager.fireButtonName) ||
                Input.GetButton(JoystickManager.altFireButtonName) ||
                stick)
            {
                _canFire = true;
            }
            else
            {
                if (!activeWeapon.CurrentWeapon.cutoffAtRecharge)
                {
                    _canFire = false;
                    activeWeapon.UpdateFire();
                }
            }

            if (_canFire)
            {
                if (activeWeapon.currentBulletCount == 0)
                {
                    _canFire = false;
                }
                Fire(activeWeapon);
            }
        }
        /// <summary>
        /// Ignores _canFire. carGunTransform and the angle helper come from the hero controller.
        /// </summary>
        private void Fire(WeaponMan wm)
        {
            var fSpot = carGunTransform;

            var fsAngle = GetFSAngle(fSpot);
            wm.Fire(fsAngle - 90, fSpot);
            GameManager.instance.PlayHeroWarCray();
        }

        /// <summary>
        /// Gated by _canFire, which only the old routines set.
        /// </summary>
        private void Fire(Weapon w)
        {
            if (!_canFire) return;

            var fSpot = carGunTransform;

            var fsAngle = GetFSAngle(fSpot);
            w.Fire(fsAngle - 90, fSpot);
            GameManager.instance.PlayHeroWarCray();
        }

        public override bool HeroInCarIsVisible()
        {
            return false;
        }

        /// <summary>
        /// The fireSpot argument is ignored, so every shot aims along the ship's negative up axis.
        /// </summary>
        public override float GetFSAngle(Transform fireSpot)
        {
            return CommonFuncs.GetAngleToPos(_tr.position, _tr.position - _tr.up);

        }

        public override void SetSlowMove(bool val)
        {
            /* do nothing */
        }

        public override void OnCollisionEnter2D(Collision2D coll)
        {
            base.OnCollisionEnter2D(coll);
        }

		/// <summary>
		/// Binds one WeaponClass to its own HeroWeapon component, which is added to go. The weapon
		/// passed to the constructor is replaced by that added component. ActivateWeapon returns
		/// true only when it actually re-equips.
		/// </summary>
		public class WeaponMan
		{
			private WeaponClass wc;
			private Weapon weapon;
			private GameObject go;

			public WeaponMan(Weapon weapon, WeaponClass wc, GameObject go)
			{
				this.wc = wc;
				this.weapon = weapon;
				this.go = go;
				this.weapon = go.AddComponent<HeroWeapon>();
			}

			public bool ActivateWeapon()
			{
				if (wc == weapon.weaponClass)
					return false;

				weapon.weaponClass = wc;
				weapon.Equip(go);
				return true;
			}

			public void Fire(float angle, Transform fireSpot)
			{
				weapon.Fire(angle, fireSpot);
			}
		}
    }
}
