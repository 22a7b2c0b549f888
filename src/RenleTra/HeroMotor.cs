/*
 * Drives the controlled object from the keyboard and mouse. WASD builds a direction that is
 * normalized, so diagonals are not faster, then scaled by speed into the Rigidbody2D velocity. The
 * mouse position relative to the object's screen point sets angle and the z rotation.
 */
using UnityEngine;

namespace RenleTra
{
	public class HeroMotor : Motor
	{
        public override void FixedUpdateRun()
        {
            base.FixedUpdateRun();

            Vector3 vec = new Vector3();

            // W takes priority over S, and A takes priority over D, when both keys are held.
            if (Input.GetKey (KeyCode.W)) {
    
                vec += new Vector3 (0, 1, 0);

            } else if (Input.GetKey (KeyCode.S)) {
            
                vec += new Vector3 (0, -1, 0);

            }

            if (Input.GetKey (KeyCode.A)) {
            
                vec += new Vector3 (-1, 0, 0);

            } else if (Input.GetKey (KeyCode.D)) {
            
                vec += new Vector3 (1, 0, 0);

            }

            // With no key held, the velocity is left as it was rather than set to zero.
            if (vec.magnitude > 0.001) {
                vec.Normalize();

                vec*= speed;

                controllerObj.GetComponent<Rigidbody2D>().velocity = vec;

            }

            Vector3 direction = Input.mousePosition;
            Vector3 screenPos = Camera.main.WorldToScreenPoint(controllerObj.position);
            direction.x -= screenPos.x;
            direction.y -= screenPos.y;

            // Adds 90 to the screen angle: a mouse directly to the right gives 0 + 90 = 90, and
            // one directly above gives 180.
            angle = Mathf.Atan2(direction.y,direction.x) * Mathf.Rad2Deg + 90;
            controllerObj.rotation = Quaternion.Euler(new Vector3(0,0,angle));

        }
	}

}
