/*
 * Moves one body from input each physics step; with no vertical input, 40% of its forward speed is
 * fed back as forward force, so it keeps rolling.
 */
using UnityEngine;

public class TestWeel01 : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
       
    }


    void FixedUpdate()
    {
		float v = Input.GetAxis("Vertical");
		float h = Input.GetAxis("Horizontal");
		
		if(v == 0)
		{
			v = this.transform.InverseTransformDirection(GetComponent<Rigidbody2D>().velocity).y * 0.4f;
		}

		GetComponent<Rigidbody2D>().angularVelocity = h * (-1.0f) * 45 * 1.0f;
		
		GetComponent<Rigidbody2D>().AddRelativeForce
		(  
		   Vector2.up * v * 0.9f
		 	+ Vector2.right * h
 		);
   	}
}
