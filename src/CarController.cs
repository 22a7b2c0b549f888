/*
 * Moves a top-down car with WASD by setting its Rigidbody2D velocity each physics step and turns
 * it to face the way it is moving. Start places it at the spawn position stored in the global
 * settings.
 */
using System;
using UnityEngine;

public class CarController : MonoBehaviour
{
    public float speed;

    private void FixedUpdate()
    {
        Vector3 direction = new Vector3();
        // W wins over S and A over D. A diagonal is normalised before it is scaled by speed, so
        // diagonal travel is not faster.
        if (Input.GetKey(KeyCode.W))
        {
            direction += new Vector3() { y = 1 };
        }
        else if (Input.GetKey(KeyCode.S))
        {
            direction += new Vector3() { y = -1 };
        }

        if (Input.GetKey(KeyCode.A))
        {
            direction += new Vector3() { x = -1 };
        }
        else if (Input.GetKey(KeyCode.D))
        {
            direction += new Vector3() { x = 1 };
        }

        // With no key held the velocity is left alone, so only physics changes it.
        if (direction.magnitude > 0.001)
        {
            direction = Vector3.Normalize(direction);
            direction *= speed;
            GetComponent<Rigidbody2D>().velocity = direction;
        }
    
        // Atan2(x, -y) measures from the downward axis: moving right (1,0) gives 90°, moving up
        // (0,1) gives 180°, and moving down gives 0°.
        float rotationZ = Mathf.Atan2(GetComponent<Rigidbody2D>().velocity.x, GetComponent<Rigidbody2D>().velocity.y * (-1)) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, rotationZ));
    }

    private void Start()
    {
        transform.position = Singleton<GameSettings>.Instance.GlobalMapSpawnPosition;
    }
}
