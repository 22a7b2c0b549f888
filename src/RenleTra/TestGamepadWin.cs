/*
 * After ButtonClick picks a UI button, each frame scans all KeyCodes and writes the name of a held
 * joystick key into that button's child Text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenleTra
{
	public class TestGamepadWin : MonoBehaviour {


		public Button[] buttons;
		private Button activeButton;



		private string _pressedButton;

		public void ButtonClick(int buttonIndex)
		{
			// buttonIndex must be within the buttons array.
			activeButton = buttons [buttonIndex];

		}

		public bool CheckUseJoystick()
		{
			var keyCodes = System.Enum.GetValues(typeof(KeyCode));
			for (int i = 0; i < keyCodes.Length; i++) {
				if (Input.GetKey((KeyCode)keyCodes.GetValue(i))) {
					this._pressedButton = keyCodes.GetValue (i).ToString ();
					// Returns at the first held joystick key in enum order; held non-joystick keys
					// still overwrite _pressedButton before it.
					if (this._pressedButton.Contains ("Joystick")) {
						return true;
					}
				}
			}
			
			return false;
		}

		void Update () {

			if (activeButton && CheckUseJoystick()) 
			{
				var text = activeButton.GetComponentInChildren<Text> ();
				text.text = this._pressedButton;

			}
		}
	}

}
