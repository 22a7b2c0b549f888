/*
 * Turns a 2D rigidbody about z from the mouse position each physics step and pushes it along its
 * up vector by the Vertical axis.
 */
using UnityEngine;

namespace CommonTests
{
    public class TestPlayer : MonoBehaviour
    {
        public float speed;

        private void FixedUpdate()
        {
            var mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Quaternion rot = Quaternion.LookRotation(this.transform.position - mousePos, Vector3.forward);
            this.transform.rotation = rot;
            // Keeping only the z angle removes any tilt LookRotation produced, so the object
            // rotates only in the 2D plane.
            this.transform.eulerAngles = new Vector3(0, 0, this.transform.eulerAngles.z);
            // Zeroing spin stops physics torque from fighting the rotation set each step.
            GetComponent<Rigidbody2D>().angularVelocity = 0f;

            float acceleration = Input.GetAxis("Vertical");
            // Vertical is -1..1, so negative input pushes backwards along up.
            GetComponent<Rigidbody2D>().AddForce(gameObject.transform.up * speed * acceleration);
        }


        private void Enemy(Transform player, float spd)
        {
            // look at player
            float angle = Mathf.Atan2(player.transform.position.y - transform.position.y, player.transform.position.x - transform.position.x) * Mathf.Rad2Deg - 90;
            // The -90 makes transform.up point at the player: a player straight to the right gives
            // 0 - 90 = -90, which turns up onto +x.
            transform.eulerAngles = new Vector3(0, 0, angle);

            // speed acceleration
            GetComponent<Rigidbody2D>().AddForce(gameObject.transform.up * speed);
        }
    }
}
