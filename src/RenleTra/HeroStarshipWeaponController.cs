/*
 * Fires the hero's current upgraded weapon from the child "Car/carGun" every frame that fire input
 * is given, aiming along the object's local down direction. Update does nothing before the game
 * manager is initialised or while the hero is dead. It works only when the new weapon HUD setting
 * is on, and otherwise logs an error on each frame.
 */
using UnityEngine;

namespace RenleTra
{
    public class HeroStarshipWeaponController : BaseHeroWeaponController
    {
        private float angle;
        private Transform carGunTransform;
        private Transform _tr;
        private void Awake()
        {
            _tr = transform;
            carGunTransform = transform.FindChild("Car/carGun");
            if (carGunTransform == null)
            {
                Debug.LogError("Car/carGun is not founded!");
            }
        }

        public override void SetAngle(float angle)
        {
            this.angle = angle;
        }

        void Update()
        {
            if (!GameManager.instance.Inited) return;

            var hh = GameManager.instance.GetHeroHealth();
            if (hh != null && hh.IsDead)
            {
                return;
            }

            if (Singleton<GameSettings>.Instance.useNewWeaponHUD)
            {
                CheckFire();
            }
            else
            {
                Debug.LogError("use newWeapon");
            }
        }

        /// <summary>
        /// The fireSpot argument is ignored. The angle points from the object toward a point one
        /// unit along its negative up axis.
        /// </summary>
        private float GetFSAngle(Transform fireSpot)
        {
            return CommonFuncs.GetAngleToPos(_tr.position, _tr.position - _tr.up);
        }

        /// <summary>
        /// The stick counts only at full deflection, when an axis is exactly ±1. With a joystick
        /// active, the fire button alone does not fire and only the stick does. Releasing the
        /// button calls UpdateFire.
        /// </summary>
        private void CheckFire()
        {
            var weapon = GameManager.instance.heroWeaponUpgradeManager.CurrentWeapon(); 
            bool stick = false;
            if (JoystickManager.Actived)
            {
                var rstick = new Vector2(Input.GetAxis(JoystickManager.rhAxesName), Input.GetAxis(JoystickManager.rvAxesName));
                stick = Mathf.Abs(rstick.x) == 1 || Mathf.Abs(rstick.y) == 1;
            }

            if (Input.GetButton(JoystickManager.fireButtonName) || stick)
            {
                if (JoystickManager.Actived && !stick) return;
                var fSpot = carGunTransform;

                var fsAngle = GetFSAngle(fSpot);
                weapon.Fire(fsAngle - 90, fSpot);
                GameManager.instance.PlayHeroWarCray();
            }

            if (Input.GetButtonUp(JoystickManager.fireButtonName))
            {
                weapon.UpdateFire();
            }
        }

        /// <summary>
        /// The sphere marks one unit along local up, which is the opposite of the direction firing
        /// aims.
        /// </summary>
        public void OnDrawGizmos()
        {
            if (_tr != null)
            {
                Gizmos.color = Color.blue;
                Gizmos.DrawSphere(_tr.position + _tr.up, .1f);
            }
        }
    }
}
