/*
 * Moves a 2D hero every frame from the keyboard axes by setting its Rigidbody2D velocity directly,
 * and turns it toward the mouse cursor. Both happen in the same Update call, with the turn running
 * even while the hero stands still.
 */
using UnityEngine;

namespace ZenriVex
{
    public class PHeroController : MonoBehaviour
    {
        public float heroSpeed = 2f;
        public float turnSpeed = 2f;
        float angle;

        void Start()
        {
        }

        /// <summary>
        /// Останавливает движение.
        /// </summary>
        public void StopMoveHero()
        {
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        }

        void HeroMotorV2(float speed)
        {
            Vector3 velocity = Vector3.zero;

            float yMov = Input.GetAxis("Vertical");
            velocity += new Vector3 { y = yMov };
            float xMov = Input.GetAxis("Horizontal");
            velocity += new Vector3 { x = xMov };

            // Raw axes are tested so the hero stops the moment the keys are released; the smoothed
            // axes used for the direction can still be non-zero then.
            if (Input.GetAxisRaw("Horizontal") == 0 &&
                (Input.GetAxisRaw("Vertical") == 0))
            {
                StopMoveHero();
            }
            else if (velocity.magnitude > 0.001)
            {
                Vector3 moveDir = Vector3.Normalize(velocity);
                // The normalized input is used, so a diagonal press moves no faster than a
                // straight one.
                velocity = moveDir * speed;
                GetComponent<Rigidbody2D>().velocity = velocity;
            }

            // Turn hero
            Vector3 dir = Input.mousePosition;
            Vector3 heroScreenPos = Camera.main.WorldToScreenPoint(transform.position);

            dir.x -= heroScreenPos.x;
            dir.y -= heroScreenPos.y;

            // Atan2 gives the cursor's screen angle around the hero, measured from +x. Adding 90
            // makes the hero's local -Y face the cursor; a cursor straight to the right gives 0 +
            // 90 = 90 degrees.
            angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg + 90;
            // Slerp clamps its factor to 1, so each frame covers that fraction of the remaining
            // turn: turnSpeed 2 at 60 fps turns about 3% per frame and eases in, while a factor of
            // 1 or more snaps at once.
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, 0, angle), turnSpeed * Time.deltaTime);
        }

        void Update()
        {
            HeroMotorV2(heroSpeed);
        }

    }
}
