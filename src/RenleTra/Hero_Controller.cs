/*
 * Switches the player between a hero motor and a car motor, and only the current one runs in
 * FixedUpdate. Touching an object tagged EmptyCar puts the player in the car and destroys that
 * object. Space leaves the car, switches back to the hero motor, and spawns a kinematic copy of
 * the car sprite tagged EmptyCar. A one-second cooldown then blocks getting back in. Update fires
 * the current weapon along the current motor's angle.
 */
using UnityEngine;
using System.Collections;

namespace RenleTra
{
	public class Hero_Controller : MonoBehaviour {

        public Motor heroMotor;
        public Motor carMotor;

        private bool _inCar;
        private Motor _currentMotor;
        private Transform gunTransform;
        private bool _isDead;
        private bool _canEnterCar = true;

        /// <summary>
        /// Stops the other motor before starting the chosen one, so only one sprite and one music
        /// track are active.
        /// </summary>
        void ChangeMotor()
        {
            if (_inCar)
            {
                heroMotor.StopMotor();
                carMotor.StartMotor();

                _currentMotor = carMotor;
            }
            else
            {
                carMotor.StopMotor();
                heroMotor.StartMotor();

                _currentMotor = heroMotor;
            }
        }

        /// <summary>
        /// Both motors are initialised before ChangeMotor, because FixedUpdateRunner does nothing
        /// until Init has run.
        /// </summary>
        IEnumerator Start()
        {
            _inCar = false;
            _currentMotor = null;

            carMotor.Init();
            heroMotor.Init();

            GunObject gunObj = GetComponentInChildren<GunObject>();
            gunTransform = gunObj.transform;

            ChangeMotor();

            yield return new WaitForSeconds(0.1f);
        }

        void FixedUpdate()
        {

            // _currentMotor stays null until Start has called ChangeMotor.
            if (_currentMotor != null)
            {
                _currentMotor.FixedUpdateRunner();

            }
        }
       
        /// <summary>
        /// Passing true only sets the flag; the spawn and cooldown run only when leaving the car.
        /// </summary>
        void EnterCar(bool enter)
        {
            _inCar = enter;

            if (!_inCar)
            {
                GameObject emptyCar = Instantiate(carMotor.sprite, this.transform.position, this.transform.rotation);
                emptyCar.transform.localScale = this.transform.localScale;
                emptyCar.transform.parent = this.transform.parent;
                emptyCar.SetActive(true);
                Rigidbody2D rigidBody = emptyCar.AddComponent<Rigidbody2D>();
                rigidBody.isKinematic = true;
                BoxCollider2D collider = emptyCar.AddComponent<BoxCollider2D>();

                emptyCar.tag = "EmptyCar";


                // The car is spawned at the hero's own position, so without this cooldown
                // OnCollisionStay2D would put the hero straight back in.
                _canEnterCar = false;

                StartCoroutine(EnterCarCooldown());
            }
        }

        /// <summary>
        /// Returns to the hero motor without spawning an empty car.
        /// </summary>
        void DestroyCar()
        {
            _inCar = false;
            ChangeMotor();
        }

        IEnumerator EnterCarCooldown()
        {
            yield return new WaitForSeconds(1);

            _canEnterCar = true;
        }

        void OnCollisionEnter2D(Collision2D coll)
        {
            CheckEnterCar(coll.gameObject);
        }

        void OnCollisionStay2D(Collision2D coll)
        {
            CheckEnterCar(coll.gameObject);
        }

        void CheckEnterCar(GameObject car)
        {
            // All three conditions are needed: the right tag, not already in a car, and the
            // cooldown finished.
            if(car.tag == "EmptyCar" && !_inCar && _canEnterCar)
            {
                _inCar = true;
                ChangeMotor();
                Destroy(car);
            }
            
        }
        void Update()
        {
            if (_isDead) {
				return;
			}

            var weapon = GameManager.instance.heroWeaponUpgradeManager.CurrentWeapon();
            if (Input.GetButton("Fire1"))
			{
				// Subtracts the 90 that HeroMotor adds, giving back the raw screen angle.
				weapon.Fire(_currentMotor.angle - 90, gunTransform);
			}
            if (Input.GetButtonUp("Fire1"))
			{
				weapon.UpdateFire();
			}

            // The order matters: clear the flag, restore the hero motor, then spawn the empty car
            // with its cooldown.
            if (Input.GetKeyDown(KeyCode.Space))
            {
                if(_inCar)
                {
                    _inCar = false;
                    ChangeMotor();
                    EnterCar(false);
                }
            }
        }
       
	}

}
