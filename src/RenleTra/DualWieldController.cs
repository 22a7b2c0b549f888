/*
 * Switches the hero's single Weapon component between a base and an alt weapon class, depending on
 * which fire input is held, and fires from the gun or car-gun transform. The weapon choice lives
 * in static fields, so it survives scene reloads. NewHeroWeapon picks drop weapons for the current
 * stage, Start picks the stage's starting weapons one second in only when none are kept, and
 * ResetWeapons clears them. NewHeroWeapon works through the instance set in Awake, so a controller
 * must already exist.
 */
using UnityEngine;
using System.Collections;

namespace RenleTra 
{
    public class DualWieldController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in every Awake, so the most recently awakened controller is the one
        /// NewHeroWeapon uses.
        /// </summary>
        public static DualWieldController instance = null;
        
        void Awake()
        {
            instance = this;
            // The static active weapon may name the last scene's weapon; the first press equips.
            _activeWeapon = null;
            hc = GetComponent<HeroController>();
            _weaponController = GetComponent<Weapon>();
        }

        private HeroController hc;
        private bool _canFire = false;
        private Weapon _weaponController;
        private static WeaponClass _baseNewWeapon;
        private static WeaponClass _altNewWeapon;
        private static WeaponClass _baseWeapon;
        private static WeaponClass _altWeapon;
        private static WeaponClass _activeWeapon;
        private static bool _wasNewHeroWeapon;

        /// <summary>
        /// Each drop list is used only when it is non-empty. The popup and the equipped weapon are
        /// the base pick if any, otherwise the alt pick. If both lists are empty, the earlier
        /// _baseWeapon and _altWeapon stay and w falls back to the earlier base. The flag stops the
        /// next StartHeroWeapon2 from replacing these picks.
        /// </summary>
        public static void NewHeroWeapon()
        {
            Debug.Log("NewHeroWeapon");
            _wasNewHeroWeapon = true;

            Debug.Log("CurrentStageId: " + StageManager.CurrentStageId);
            var stage = StageManager.GetStageByIndex(StageManager.CurrentStageId);
            Debug.Log("stage: " + stage.stageName);
            var heroWeaponData = stage.heroWeapon;
            WeaponClass w = null;
            if (heroWeaponData.baseDropWeapons != null && heroWeaponData.baseDropWeapons.Length > 0)
            {
                _baseWeapon = heroWeaponData.SelectWeapon(heroWeaponData.baseDropWeapons);
                Debug.Log("baseWeapon: " + _baseWeapon.name);
                w = _baseWeapon;
            }
            if (heroWeaponData.altDropWeapons != null && heroWeaponData.altDropWeapons.Length > 0)
            {
                _altWeapon = heroWeaponData.SelectWeapon(heroWeaponData.altDropWeapons);
                Debug.Log("altWeapon: " + _altWeapon.name);
                if (w == null) w = _altWeapon;
            }

            _baseNewWeapon = _baseWeapon;
            _altNewWeapon = _altWeapon;
            
            if (w == null) w = _baseWeapon;

            GameManager.instance.RunNewWeaponPopup(w);

            // Equips w and enables firing right away, without waiting for a press.
            instance.InitWeapon(w);
        }
        
        void DebugStartCheck()
        {
        }

        /// <summary>
        /// The new-weapon flag is consumed once. Starting weapons are chosen only when both slots
        /// are empty, as after ResetWeapons. Clearing _activeWeapon makes the first press go
        /// through InitWeapon and enable firing.
        /// </summary>
        void StartHeroWeapon2()
        {
            _activeWeapon = null;
            if (_wasNewHeroWeapon)
            {
                Debug.Log("StartHeroWeapon 4");
                _wasNewHeroWeapon = false;
            }
            else
            {
                if (_baseWeapon == null && _altWeapon == null)
                {
                    var stage = StageManager.GetStageByIndex(StageManager.CurrentStageId);
                    var heroWeaponData = stage.heroWeapon;
                    _baseWeapon = heroWeaponData.SelectWeapon(heroWeaponData.baseStartWeapons);
                    _altWeapon = heroWeaponData.SelectWeapon(heroWeaponData.altStartWeapons);
                }
                else
                {
                    Debug.Log("StartHeroWeapon 2 3");
                }
            }

            EquipWeapon(_baseWeapon);
        }

        /// <summary>
        /// Weapons are set up one second after Start begins; until then _activeWeapon is null and
        /// Fire returns early.
        /// </summary>
        IEnumerator Start()
        {
            yield return new WaitForSeconds(1.0f);

            DebugStartCheck();
            StartHeroWeapon2();

            yield return null;
        }

        private WeaponClass GetBaseWeapon()
        {
            return _baseWeapon;
        }

        private WeaponClass GetAltWeapon()
        {
            return _altWeapon;
        }

        /// <summary>
        /// The class is assigned even when null, but Equip runs only for a real class.
        /// </summary>
        private void EquipWeapon(WeaponClass wc)
        {
            _weaponController.weaponClass = wc;
            if (wc == null) return;
            _weaponController.Equip(gameObject);
        }
        /// <summary>
        /// Firing needs both _canFire and an active weapon. The spot is the car gun while in the
        /// car, unless the hero is visible in the car. The fire spot's angle is passed reduced by
        /// 90 degrees.
        /// </summary>
        private void Fire()
        {
            if (!_canFire || _activeWeapon == null) return;

            var fSpot = hc.IsInCar ? hc.carGunTransform : hc.gunTransform;
            if (hc.HeroInCarIsVisible())
            {
                fSpot = hc.gunTransform;
            }

            var fsAngle = hc.GetFSAngle(fSpot);
            _weaponController.Fire(fsAngle - 90, fSpot);
            GameManager.instance.PlayHeroWarCray();
        }

        /// <summary>
        /// A null class clears the active weapon, which makes Fire return. Equip runs only when the
        /// class changes, so holding the same button does not re-equip each frame.
        /// </summary>
        private void InitWeapon(WeaponClass w)
        {
            if (w == null)
            {
                _activeWeapon = null;
                return;
            }

            if (_activeWeapon != w)
            {
                _canFire = false;
                _activeWeapon = w;
                EquipWeapon(_activeWeapon);
            }
            _canFire = true;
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
        /// Alt takes priority over base when both are held. With a joystick, a right-stick push
        /// also fires, using alt if its button is held and base otherwise.
        /// </summary>
        public void CheckFire()
        {

            if (IsPressedAltWeapon())
            {
                InitWeapon(GetAltWeapon());
                Fire();
            }
            else if (IsPressedBaseWeapon())
            {
                InitWeapon(GetBaseWeapon());
                Fire();
            }

            bool stick = false;
            if (JoystickManager.Actived)
            {
                stick = Singleton<JoystickManager>.Instance.CheckRStick();
                if (stick)
                {
                    if (IsPressedAltWeapon())
                    {
                        InitWeapon(GetAltWeapon());
                    }
                    else
                    {
                        InitWeapon(GetBaseWeapon());
                    }
                    Fire();
                }
            }


        }

        /// <summary>
        /// Leaves _activeWeapon alone; Awake and StartHeroWeapon2 clear it. The next
        /// StartHeroWeapon2 then picks starting weapons again.
        /// </summary>
        public static void ResetWeapons()
        {
            _baseWeapon = null;
            _altWeapon = null;
            _wasNewHeroWeapon = false;

        }

        public static bool CheckReset()
        {
            return GameSettings.gameStatus == GameStatus.EXIT_GAME ||
                   GameSettings.gameStatus == GameStatus.HERO_DEAD ||
                   GameSettings.gameStatus == GameStatus.RESTART_AFTER_DEAD;
        }
    }
}
