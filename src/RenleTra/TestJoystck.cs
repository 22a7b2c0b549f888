/*
 * Test harness for gamepad input. Awake loads JoystickManager, logs its axis and button names,
 * moves the cursor onto this object and starts a controller poll that repeats each second. Each
 * frame logs nonzero axis values, moves the cursor by the right stick and rotates this object by
 * the chosen RotateType rule. It then writes the last joystick key pressed this frame into the
 * input field of the panel chosen with ClickSelectButton.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

namespace RenleTra
{

	public class TestJoystck : MonoBehaviour {

		public Transform cursor;

		public enum RotateType
		{
			CURSOR,
			HORIZONAL_AXIS,
			TRANSFORM
		}

		public RotateType rotateType;


		public float rotateSpeed = 5;


		private float hAngle = 0;

		public GameObject[] btnPanels;

		private string _pressedButton;

		private GameObject _pressedPanel;

		bool connected = false;

		/// <summary>
		/// connected turns true on the first poll that returns any joystick name and back to false
		/// when the list is empty.
		/// </summary>
		IEnumerator CheckForControllers ()
		{
			while(true)
			{
				string[] controllers = Input.GetJoystickNames ();
				if (!connected){
					if (controllers != null && controllers.Length > 0) {
						connected = true;
					}
				} else {
					if (controllers.Length <= 0)
					{
						connected = false;
					}
				}


				yield return new WaitForSeconds (1);
			}
		}

		void Awake()
		{
			JoystickManager.Instance.Load ();
			Debug.LogFormat ("{0} {1} {2}", JoystickManager.rhAxesName, JoystickManager.rvAxesName, JoystickManager.fireButtonName);

			// The cursor starts at this object's position before any stick input moves it.
			cursor.position = transform.position;
			StartCoroutine (CheckForControllers ());
		}


	
		void CheckAxes(string axisName)
		{
			float axisValue = Input.GetAxis (axisName);
			// 0.1 acts as a dead zone; the branch is empty.
			if (Mathf.Abs(axisValue) > 0.1f)
			{
			}
		}

		private void SetButtonInfo(string info)
		{
			// Nothing selected, or the selection was cleared because its toggle was off.
			if (_pressedPanel == null)
				return;
			
			var inputField = _pressedPanel.GetComponentInChildren<InputField> ();
			inputField.text = info;
		}

		public void ClickSelectButton(int buttonId)
		{
			// buttonId must index btnPanels; an unchecked Toggle clears the selection, so
			// SetButtonInfo then writes nothing.
			_pressedPanel = btnPanels [buttonId];
			var toggle = _pressedPanel.GetComponentInChildren <Toggle> ();
			if (!toggle.isOn) 
			{
				_pressedPanel = null;
			}

		}

		public void OnDrawGizmos()
		{
			if (JoystickManager.Connected)
			{
				
				Gizmos.color = Color.red;
				Gizmos.DrawSphere (cursor.position, 0.3f);
			}
		}

		public Vector3 ConvertJoystickToWorldSpace ()
		{
			Vector3 newInput;
			Vector2 input = new Vector2 (Input.GetAxis (JoystickManager.rhAxesName), Input.GetAxis (JoystickManager.rvAxesName));

			//convert to world space
			newInput= transform.rotation * input;
			// Rotating into this object's frame, dropping z and normalizing gives length 1 for any
			// real input and zero for none.
			newInput.z = 0;
			newInput.Normalize();

			return newInput;
		}

		public void ComputeSpeedDirection (Transform root, ref float speed, ref float direction)
		{
			Vector3 input = ConvertJoystickToWorldSpace();
		   
				// The input is already normalized, so speed is 0 or 1 here.
				speed = Mathf.Clamp(input.magnitude, 0, 1);

				if(speed > 0.01f){
					//computing the angle between the 'up' and the stick's inclination
					Vector3 cross = Vector3.Cross (root.up, input);
					// Vector3.Angle is unsigned (0..180), so the cross product's z sign picks the
					// side. With root.up (0,1,0) and input (1,0,0): angle 90, cross z = -1,
					// direction -90.
					direction = Vector3.Angle (root.up, input) * (cross.z < 0 ? -1 : 1);
				}else{
					direction = 0;
				}
		}

		void Update () {
		
			float axisValue = Input.GetAxis ("R Axes 3");
			if (axisValue != 0) 
			{
				Debug.Log ("R Axes 3"+axisValue);
			}
			axisValue = Input.GetAxis ("R Axes 4");
			if (axisValue != 0) 
			{
				Debug.Log ("R Axes 4" +axisValue);
			}

			axisValue = Input.GetAxis ("R Axes 5");
			if (axisValue != 0) 
			{
				Debug.Log ("R Axes 5" +axisValue);
			}
			Vector2 inputDir = new Vector2 (Input.GetAxis (JoystickManager.rhAxesName), Input.GetAxis (JoystickManager.rvAxesName));
			if (inputDir != Vector2.zero) 
			{
				Debug.Log (inputDir);
			}

			// After normalizing, inputSpeed is 0 with no input and 1 otherwise, so the 0.01 test
			// only checks for any stick input.
			inputDir.Normalize ();
			float inputSpeed = Mathf.Clamp01 (inputDir.magnitude);

			if (inputSpeed > 0.01f) 
			{
				Debug.Log ("sp " + inputSpeed);
				cursor.position += (Vector3)inputDir * Time.deltaTime * rotateSpeed;
				// Renormalizing keeps the cursor on the unit circle around the world origin.
				cursor.position = cursor.position.normalized;

				switch (rotateType) 
				{
				case RotateType.CURSOR:
					{
						// A cursor at (0,1) gives 90 + 90 = 180 degrees.
						float angle = Mathf.Atan2 (cursor.position.y, cursor.position.x) * Mathf.Rad2Deg + 90;
						transform.rotation = Quaternion.Euler (new Vector3 (0, 0, angle));
						break;
					}
				case RotateType.HORIZONAL_AXIS:
					{
						// hAngle adds up horizontal input across frames; with rotateSpeed 5, ten
						// frames of x = 1 give -50 degrees.
						hAngle += inputDir.x;
						transform.rotation = Quaternion.Euler (new Vector3 (0, 0, -hAngle * rotateSpeed));
						break;
					}
				case RotateType.TRANSFORM:
					{
						float speed = 0;
						float dir = 0;
						// Only dir is used, applied as an absolute z angle; speed is discarded.
						ComputeSpeedDirection (transform, ref speed, ref dir);

						transform.rotation = Quaternion.Euler (new Vector3 (0, 0,  dir));
						break;
					}
				}
			}
			float hor = Input.GetAxisRaw (JoystickManager.rhAxesName);
			if (Mathf.Abs (hor) > 0.001f) 
			{
			}


			float ver = Input.GetAxisRaw (JoystickManager.rvAxesName);
			if (Mathf.Abs (ver) > 0.001f) 
			{
				Debug.Log (ver + JoystickManager.rvAxesName);
			}


			// Cleared each frame so only keys pressed this frame are reported.
			_pressedButton = string.Empty;

			var keyCodes = System.Enum.GetValues(typeof(KeyCode));
			for (int i = 0; i < keyCodes.Length; i++) {
				if (Input.GetKeyDown((KeyCode)keyCodes.GetValue(i))) {
					this._pressedButton = keyCodes.GetValue (i).ToString ();
					// The result is the last key down this frame in KeyCode order, kept only if it
					// is a joystick key; a later non-joystick key erases an earlier joystick one.
					if (!this._pressedButton.Contains ("Joystick")) {
						this._pressedButton = string.Empty;
					}
				}
			}

			if (_pressedButton != string.Empty)
			{
				Debug.LogFormat ("Pressed: <color=blue> {0} </color>", _pressedButton);
				SetButtonInfo (_pressedButton);
			}

			float throttle = Input.GetAxis (JoystickManager.carTrottleButtonName);
			if (throttle != 0)
			{
				Debug.Log (throttle);
			}


			CheckAxes ("R Axes 1");
			CheckAxes ("R Axes 2");
			CheckAxes ("R Axes 3");
			CheckAxes ("R Axes 4");
			CheckAxes ("R Axes 5");
			CheckAxes ("R Axes 3 Invert");
			CheckAxes ("R Axes 4 Invert");
			CheckAxes ("R Axes 5 Invert");
			CheckAxes ("R Axes 6");
		}
	}
}
