/*
 * Drives a physics car around a PatrolRoute's points in a loop. Init registers the car with the
 * route, starts it running and targets the closest point. On each FixedUpdate while running,
 * CheckPoint advances the target and sets the near flag, DoAngularVelocity turns the car toward
 * the target, and DoAddForce pushes it along its up axis. StopCar stops the loop and zeroes both
 * velocities.
 */
using UnityEngine;


namespace RenleTra
{
    public class PatrolCar : MonoBehaviour
    {

        public float speed = 1.0f;
        public float turnSpeed = 8.0f;
        public float smoothedDirectionSpeed = 3.0f;


        [HideInInspector]
        public PatrolRoute patrolRoute;

        public float pointRadius = 0.5f;

        public float nearRadius = 1.5f;

        public float nearRadius2 = 0.1f;

        public void Init(PatrolRoute route)
        {
            _run = false;
            patrolRoute = route;
            patrolRoute.Register(this.gameObject);

            RunCar();

            pointIndex = patrolRoute.GetClosestPatrolPoint(this.transform.position);
        }

        int pointIndex;

        Vector3 smoothedDirection = Vector3.zero;

        bool _run;

        bool _nearPoint;
        void DoAddForce()
        {
            float coef = 1.0f;
            if (_nearPoint)
            {
                // Near a point the thrust drops to a tenth; for example, a speed of 1 gives a
                // force of 0.1.
                coef = 0.1f;
            }
            GetComponent<Rigidbody2D>().AddForce(transform.up * speed * coef);
        }

        void DoAngularVelocity(Vector3 targetPos)
        {

            Vector3 directionToRun = targetPos - transform.position;
            directionToRun.Normalize();
            // The heading eases toward the target direction at a rate of smoothedDirectionSpeed
            // times the frame time, so turns are gradual rather than instant.
            smoothedDirection = Vector3.Slerp(smoothedDirection, directionToRun, Time.deltaTime * smoothedDirectionSpeed);
            Vector3 targetDirection = smoothedDirection;
            if (targetDirection == Vector3.zero)
            {
                GetComponent<Rigidbody2D>().angularVelocity = 0.0f;
            }
            else
            {
                // Angular velocity is the signed angle between the car's up axis and the smoothed
                // heading, scaled by turnSpeed; for example, an angle of 10 with a turnSpeed of 8
                // gives 80.
                float angle = CommonFuncs.AngleAroundAxis(transform.up, targetDirection, Vector3.forward);
                GetComponent<Rigidbody2D>().angularVelocity = angle * turnSpeed * 1.0f;
            }
        }

        private void CheckPoint()
        {
            _nearPoint = false;
            Vector3 toPoint = patrolRoute.patrolPoints[pointIndex].position - this.transform.position;
            if (toPoint.magnitude < nearRadius)
            {
                _nearPoint = true;
            }

            if (_nearPoint == false)
            {
                // The car also counts as near while it is within nearRadius2 of the previous
                // point, so it stays slow just after passing that point.
                if (pointIndex > 0)
                {
                    Vector3 toPrevPoint = patrolRoute.patrolPoints[pointIndex - 1].position - this.transform.position;
                    if (toPrevPoint.magnitude < nearRadius2)
                    {
                        _nearPoint = true;
                    }

                }
            }


            // Inside pointRadius the target moves to the next point, wrapping to index 0 after the
            // last, so the route loops.
            if ((patrolRoute.patrolPoints[pointIndex].position - transform.position).magnitude < pointRadius)
            {
                pointIndex++;
                if (pointIndex >= patrolRoute.patrolPoints.Count)
                {
                    pointIndex = 0;
                }
            }

        }

        public void RunCar()
        {
            _run = true;
        }

        public void StopCar()
        {
            _run = false;
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            GetComponent<Rigidbody2D>().angularVelocity = 0.0f;
        }

        void FixedUpdate()
        {
            if (_run)
            {
                CheckPoint();
                DoAngularVelocity(patrolRoute.patrolPoints[pointIndex].position);
                DoAddForce();
            }
        }
    }
}
