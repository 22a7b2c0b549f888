/*
 * Applies per-tire physics to a Rigidbody2D: sideways velocity is damped, drive force is pushed
 * along the tire's local up axis, and turning is set directly as angular velocity.
 */
using UnityEngine;

public class TDTire : MonoBehaviour
{
    public float m_maxForwardSpeed;
    public float m_maxBackwardSpeed;
    public float m_maxDriveForce;
    public float m_maxLateralImpulse;
    public float m_currentTraction = 1;
   
    private void SetCharacteristics(float maxForwardSpeed, float maxBackwardSpeed, float maxDriveForce, float maxLateralImpulse)
    {
        m_maxForwardSpeed = maxForwardSpeed;
        m_maxBackwardSpeed = maxBackwardSpeed;
        m_maxDriveForce = maxDriveForce;
        m_maxLateralImpulse = maxLateralImpulse;
    }
	
    Vector2 GetLateralVelocity()
    {
        Vector2 rightAxis = GetComponent<Rigidbody2D>().GetRelativeVector(Vector2.right);
        // Projects the world velocity onto the tire's local right axis; GetForwardVelocity does
        // the same for local up.
        return Vector2.Dot(rightAxis, GetComponent<Rigidbody2D>().velocity) * rightAxis;
    }
    Vector2 GetForwardVelocity()
    {
        Vector2 forwardAxis = GetComponent<Rigidbody2D>().GetRelativeVector(Vector2.up);
        return Vector2.Dot(forwardAxis, GetComponent<Rigidbody2D>().velocity) * forwardAxis;
    }

    public void UpdateFriction(float drift)
    {
        //lateral
        Vector2 impulse = GetComponent<Rigidbody2D>().mass * GetLateralVelocity();
        Vector2 forward = GetForwardVelocity();
		
        // Keeps forward velocity and scales sideways velocity by mass times drift: with mass 1 and
        // drift 0.1, only a tenth of the slide remains after each call.
        GetComponent<Rigidbody2D>().velocity = forward + impulse * drift;
	   
    }

    public void UpdateDrive(float trottle)
    {
        float desiredSpeed = 0;
        if (trottle > 0)
        {
            desiredSpeed = m_maxForwardSpeed;
        }
        if (trottle < 0)
        {
            desiredSpeed = m_maxBackwardSpeed;
        }

        Vector2 forwardAxis = GetComponent<Rigidbody2D>().GetRelativeVector(Vector2.up);
		
        // Signed forward speed is compared to desiredSpeed: full drive force is applied toward the
        // target, and none when they match exactly. Zero throttle targets a stop.
        float currentSpeed = Vector2.Dot(GetForwardVelocity(), forwardAxis);

        float force = 0;
        if (desiredSpeed > currentSpeed)
        {
            force = m_maxDriveForce;
        }
        else if (desiredSpeed < currentSpeed)
        {
            force = -m_maxDriveForce;
        }
        else
        {
            return;
        } 
        GetComponent<Rigidbody2D>().AddForce(m_currentTraction * force * forwardAxis);
    }

	
	
	
	
    public void UpdateTurn(float h)
    {
        // Input 1 gives -45 degrees per second, a clockwise turn.
        GetComponent<Rigidbody2D>().angularVelocity = h * (-1.0f) * 45 * 1.0f;
    }
   
    // Use this for initialization
    void Start ()
    {
    }

    public void UpdateDrive2(float trottle)
    {
        GetComponent<Rigidbody2D>().AddRelativeForce( Vector2.up * (trottle) );
    }
}
