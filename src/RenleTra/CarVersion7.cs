/*
 * Pushes a 2D car body along its local up axis with a force that ramps from zero to maxForce. Each
 * Run call runs the base step first. It then restarts the ramp when the throttle takes a new
 * nonzero value and advances the ramp while throttle is held. Finally it picks a case from the
 * throttle sign and current speed. The _braking flag persists between calls, so StartBraking fires
 * once when braking begins and EndBraking fires once when a non-braking case follows.
 */
using UnityEngine;

namespace RenleTra
{
    public class CarVersion7 : BasePhysCar2D
    {
		[Header("Advanced")]
		public float maxForce;
		public float timeToMax;
		
		/// <summary>
		/// Stays true across calls while a braking case repeats, which keeps StartBraking from
		/// being called every frame.
		/// </summary>
		private bool _braking;
		private bool _reverse;
		private bool _idleMoving;
		private bool _isLerping;

		private float _startForce;
		private float _endForce;
		private float _timeStartedLerping;
		private float _curForce;
		/// <summary>
		/// Throttle seen on the previous Run; a nonzero value that differs from it restarts the
		/// ramp.
		/// </summary>
		private float _lastTrottle;
		
		public void StartLerping(float start, float end)
		{
			_isLerping = true;
			_timeStartedLerping = Time.time;

			_startForce = start;
			_endForce = end;
		}

		public void UpdateForceLerp()
		{
			if(_isLerping)
			{
				// Elapsed time counts from StartLerping, and Mathf.Lerp clamps its t: with
				// timeToMax 2 and a 0-to-10 ramp, 1 s gives 5 and 3 s stays at 10.
				var timeSinceStarted = Time.time - _timeStartedLerping;
				// A timeToMax of zero counts as complete, so the ramp ends at once at the end force.
				var percentageComplete = timeToMax > 0 ? timeSinceStarted / timeToMax : 1f;

				_curForce = Mathf.Lerp(_startForce, _endForce, percentageComplete);

				if(percentageComplete >= 1.0f)
				{
					_isLerping = false;
				}
			}
		}
				 
        private float PressingForwardWhileMovingForward(float trottle)
        {
			if(CurSpeed < this.maxSpeed)
			{
				gameObject.GetComponent<Rigidbody2D>().AddRelativeForce( Vector2.up * _curForce );
			}

            return 0;
        }

        private float PressingForwardWhileMovingBackward(float trottle)
        {
            if (!_braking)
            {
				Debug.Log("StartBraking01");
				this.StartBraking();
            }

            _braking = true;
			
            return 0;
        }

        private float PressingBackwardWhileMovingForward(float trottle)
        {
            if (!_braking)
            {
				Debug.Log("StartBraking02");
				this.StartBraking();
            }
			
			_braking = true;

			return 0;
        }

        private float PressingBackwardWhileMovingBackward(float trottle)
        {
			_reverse = true;

            // Reverse drive reuses the same ramped _curForce, negated, and adds nothing once the
            // speed magnitude reaches maxReverseSpeed.
            if (Mathf.Abs(CurSpeed) < this.maxReverseSpeed)
            {
				gameObject.GetComponent<Rigidbody2D>().AddRelativeForce( Vector2.up * -_curForce );
            }

            return 0; 
        }

        private float Idle(float trottle)
        {
			_idleMoving = true;

			return 0;
        }

        private float IdleReverse(float trottle)
        {
            return 0;
        }
		
        /// <summary>
        /// Every branch returns 0; the effect comes from the forces and flags set by the chosen
        /// case.
        /// </summary>
        protected override float CalcVelocity(float trottle)
        {
			float flowForce = CurSpeed;

			_reverse = false;
			_idleMoving = false;
			
			if (trottle > 0.0f)
            {
                if (CurSpeed > -this.SmallSpeed)
                {
					_reverse = false;

					flowForce = PressingForwardWhileMovingForward(trottle);
                }
                else
                {
					_reverse = true;

					flowForce = PressingForwardWhileMovingBackward(trottle);
					
					// Braking cases return early, so EndBraking is skipped and _braking stays set
					// for the next frame.
					return flowForce;
                }
            }
            else
            {
                if (CurSpeed > this.SmallSpeed)
                {
                    if (trottle == 0.0f)
                    {
						flowForce = Idle(trottle);
                    }
                    else
                    {
						flowForce = PressingBackwardWhileMovingForward(trottle);
						
						return flowForce;
                    }
                }
                else
                {
                    // At or below SmallSpeed, including a slow forward roll, negative throttle
                    // goes straight to reverse drive instead of braking.
                    if (trottle == 0.0f)
                    {
						flowForce = IdleReverse(trottle);
                    }
                    else
                    {
						flowForce = PressingBackwardWhileMovingBackward(trottle);
                    }
                }
            }
			
			if (_braking)
			{
				this.EndBraking();
			}

			_braking = false;
			
			return flowForce;
        }
		
		private void StartTrottle()
		{
			this.StartLerping(0, maxForce);
		}
		
		private void CheckStartTrottle()
		{
			// With analog input, a value that changes between frames, say 0.5 then 0.6, restarts
			// the ramp from zero each time.
			if(V_input != 0 && V_input != _lastTrottle)
			{
				this.StartTrottle();
			}
			
			_lastTrottle = V_input;
		}
		
		
		public override void Run()
		{
			base.Run();

			CheckStartTrottle();

			if(V_input != 0.0f)
			{
				UpdateForceLerp();
			}
			
			CalcVelocity(V_input);
		}
		
		public override void ShowGUI()
		{
			base.ShowGUI();
			
			GUI.color = new Color(0, 0, 0);
			GUILayout.Label("CurrentSpeed \t" + CurSpeed.ToString("F2"));
			GUILayout.Label("CurrentForce \t" + _curForce.ToString("F2"));


			GUILayout.Label("Velocity \t" + gameObject.GetComponent<Rigidbody2D>().velocity.ToString());
			GUILayout.Label("Braking \t" + _braking.ToString());
			GUILayout.Label("Reverse \t" + _reverse.ToString());
			GUILayout.Label("IdleMoving \t" + _idleMoving.ToString());
			GUILayout.Label("Trottle \t" + V_input.ToString("F2"));
			
			GUILayout.Label("H Input \t" + H_input.ToString("F2"));
			GUILayout.Label("Angle \t" + transform.localEulerAngles.z.ToString("F2"));
		}
    }
}
