/*
 * Maps gamepad input to Unity input axis and button names, and switches the game between joystick
 * and mouse modes. Load applies a controller profile chosen by the driver in GameSettings, and
 * queries such as CheckPressBaseFire and GetCarInput then read input through whichever names are
 * current. Once per second, Update polls the connected joysticks and recent input, and flips the
 * static actived flag, the cursor and the Action callbacks. In joystick mode, a window registered
 * through RegisterUIWindow has its chosen button selected in the EventSystem a frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using UnityRandom = UnityEngine.Random;
namespace RenleTra
{
	public class JoystickManager : Singleton<JoystickManager>
	{
		/// <summary>
		/// These initial values match the LoadV1F310Win profile. Because they are static, every
		/// caller shares one mapping.
		/// </summary>
		public static string fireButtonName = "Fire5_A3";
		public static string altFireButtonName = "Fire4_A3";
		public static string rageButtonName = "Rage4_A3";
		public static string pauseButtonName = "Cancel";
		public static string submitButtonName = "Submit";
		public static string rhAxesName = "R Axes 4";
		public static string rvAxesName = "R Axes 5 Invert";
		public static string lhAxesName = "L XAxes";
		public static string lvAxesName = "L YAxes";
		public static string fireAxesName = "R Axes 3";
		public static string altFireAxesName = "R Axes 3";
		public static string backButtonName = "Back1";
		public static string carTrottleButtonName = "R Axes 3";
		public static string carBreakButtonName = "R Axes 3";
		/// <summary>
		/// connected stays true while Input.GetJoystickNames returns at least one name. actived
		/// stays true while joystick mode is on and the cursor is hidden.
		/// </summary>
		static bool connected;
		static bool actived;
		public Action OnJoystickActivate;
		public Action OnMouseActivate;
		const string FIRE_BUTTON = "FIRE_BUTTON";
		const string ALT_FIRE_BUTTON = "ALT_FIRE_BUTTON";
		const string RAGE_BUTTON = "RAGE_BUTTON";
		const string PAUSE_BUTTON = "PAUSE_BUTTON";
		const string SUBMIT_BUTTON = "SUBMIT_BUTTON";
		const string RH_AXES = "RH_AXES";
		const string RV_AXES = "RV_AXES";
		/// <summary>
		/// When true, fire and alt fire also read an analog axis split by sign, and GetCarInput
		/// reads buttons instead of axes.
		/// </summary>
		public static bool fireIsTrigger;
		public static bool Connected {
			get { return connected; }
		}

		public static bool Actived {
			get { return actived; }
		}

		/// <summary>
		/// Stores only the seven names that Load reads back. Fire axes, car, back and left stick
		/// names are not saved.
		/// </summary>
		public void Save()
		{
			PlayerPrefs.SetString(FIRE_BUTTON, fireButtonName);
			PlayerPrefs.SetString(ALT_FIRE_BUTTON, altFireButtonName);
			PlayerPrefs.SetString(RAGE_BUTTON, rageButtonName);
			PlayerPrefs.SetString(PAUSE_BUTTON, pauseButtonName);
			PlayerPrefs.SetString(SUBMIT_BUTTON, submitButtonName);
			PlayerPrefs.SetString(RH_AXES, rhAxesName);
			PlayerPrefs.SetString(RV_AXES, rvAxesName);
			
		}


		/// <summary>
		/// Sets every mapped name, including fireIsTrigger and the fire and car axes, so it also
		/// serves as the base that LoadDriver applies before any other profile.
		/// </summary>
		void LoadV1F310Win()
		{
			fireIsTrigger = false;
			rhAxesName = "R Axes 4";
			rvAxesName = "R Axes 5 Invert";
			fireButtonName = "Fire5_A3";
			altFireButtonName = "Fire4_A3";
			fireAxesName = "R Axes 3";
			altFireAxesName = "R Axes 3";
			rageButtonName = "Rage4_A3";
			pauseButtonName = "Cancel";
			submitButtonName = "Submit";
			carTrottleButtonName = "R Axes 3";
			carBreakButtonName = "R Axes 3";
		}

		/// <summary>
		/// Leaves fireIsTrigger, alt fire, the fire axes and the car names as they are, which after
		/// LoadDriver means the LoadV1F310Win values.
		/// </summary>
		void LoadV1CrownMac()
		{
			rhAxesName = "R Axes 3";
			rvAxesName = "R Axes 4 Invert";
			fireButtonName = "Fire5_7";
			rageButtonName = "Rage6_8";
			pauseButtonName = "Cancel";
			submitButtonName = "Submit";			
		}

		void LoadV1CrownWin()
		{
			Debug.LogError("V1CrownWin not implemented");
		}


		void LoadV2F310WinSpecial()
		{
			// V2_F310_WIN_CONSOLE
			fireIsTrigger = true;
			rhAxesName = "R Axes 4";
			rvAxesName = "R Axes 5 Invert";
			fireButtonName = "Fire5_A3";
			altFireButtonName = "Fire4_A3";
			fireAxesName = "R Axes 3";
			altFireAxesName = "R Axes 3";
			rageButtonName = "Rage2_A3";
			pauseButtonName = "Cancel7";
			submitButtonName = "Submit";
			carTrottleButtonName = "Fire5_A3";
			carBreakButtonName = "Fire4_A3";
		}

		void LoadV2CrownWinSpecial()
		{
			fireIsTrigger = false;
			rhAxesName = "R Axes 3";
			rvAxesName = "R Axes 4 Invert";
			fireButtonName = "Fire5_A3";
			altFireButtonName = "Fire4_A3";
			fireAxesName = "R Axes 3";
			altFireAxesName = "R Axes 3";
			rageButtonName = "Rage2_A3";
			pauseButtonName = "Cancel9";
			submitButtonName = "Submit";
			carTrottleButtonName = "Fire5_7";
			carBreakButtonName = "Fire6_A3";
		}

		void LoadV2F310WinStd()
		{
			fireIsTrigger = false;
			rhAxesName = "R Axes 4";
			rvAxesName = "R Axes 5 Invert";
			fireButtonName = "Fire5_A3";
			altFireButtonName = "Fire4_A3";
			rageButtonName = "Rage2_A3";
			pauseButtonName = "Cancel7";
			submitButtonName = "Submit";
			carTrottleButtonName = "R Axes 3";
			carBreakButtonName = "R Axes 3";			
		}

		/// <summary>
		/// GetButtonUp is true only on the frame the button is released, so a held button reports
		/// once.
		/// </summary>
		public bool CheckPressBack()
		{
			return Input.GetButtonUp(backButtonName);
		}
		public bool CheckPressPause()
		{
			return Input.GetButtonUp(pauseButtonName);
		}

		public bool CheckRStick()
		{
			// True when either axis is at full deflection, or when both reach 0.1. For example,
			// (1, 0) and (0.3, 0.2) count, but (0.5, 0.05) does not.
			Vector2 result = new Vector2(Input.GetAxis(rhAxesName), Input.GetAxis(rvAxesName));
			return (Mathf.Abs(result.x) == 1f || Mathf.Abs(result.y) == 1f || Mathf.Abs(result.x) >= 0.1f && Mathf.Abs(result.y) >= 0.1f);
		}

		public bool CheckPressBaseFire()
		{
			// In trigger mode a negative axis value fires and a positive one alt fires; the
			// profiles point both at R Axes 3, so one trigger axis serves both. The button check
			// still applies as a fallback.
			if (fireIsTrigger)
			{
				float fireAxis = Input.GetAxis(fireAxesName);
				if (fireAxis < 0)
				{
					return true;
				}
			}
			return Input.GetButton(fireButtonName);
		}
		
		public bool CheckPressAltFire()
		{
			if (fireIsTrigger)
			{
				float altFireAxis = Input.GetAxis(altFireAxesName);
				if (altFireAxis > 0)
				{
					return true;
				}
			}
			return Input.GetButton(altFireButtonName);
		}

		public float GetCarInput()
		{
			if (fireIsTrigger)
			{
				if (Input.GetButton(carTrottleButtonName))
				{
					return 1f;
				}
				else
				{
					if (Input.GetButton(carBreakButtonName))
					{
						return -1f;
					}
				}
			}
			else
			{
				// Without trigger mode the names are read as axes: a negative throttle axis gives
				// 1 and a positive brake axis gives -1. Throttle is checked first, so it wins when
				// both apply.
				float axisValue = Input.GetAxis(carTrottleButtonName);
				if (axisValue < 0f)
				{
					return 1f;
				}
				axisValue = Input.GetAxis(carBreakButtonName);
				if (axisValue > 0f)
				{
					return -1f;
				}
			}
			return 0f;
		}

		void LoadDriver(GlobalParams.JButtonsDriver jdriver)
		{
			// Resetting to the base profile first means that names the chosen profile does not set
			// never keep values from an earlier profile. A driver with no case keeps just the
			// base.
			LoadV1F310Win();
			switch(jdriver)
			{
				case GlobalParams.JButtonsDriver.V1_F310_WIN: LoadV1F310Win(); break;
				case GlobalParams.JButtonsDriver.V1_CROWN_MAC: LoadV1CrownMac(); break;
				case GlobalParams.JButtonsDriver.V1_CROWN_WIN: LoadV1CrownWin(); break;
				case GlobalParams.JButtonsDriver.V2_F310_WIN: LoadV2F310WinStd(); break;
				case GlobalParams.JButtonsDriver.V2_F310_WIN_CONSOLE: LoadV2F310WinSpecial(); break;
				case GlobalParams.JButtonsDriver.V2_CROWN_WIN_CONSOLE: LoadV2CrownWinSpecial(); break;
			}
		}
		public void Load()
		{
			fireButtonName = PlayerPrefs.GetString(FIRE_BUTTON, fireButtonName);
			altFireButtonName = PlayerPrefs.GetString(ALT_FIRE_BUTTON, altFireButtonName);
			rageButtonName = PlayerPrefs.GetString(RAGE_BUTTON, rageButtonName);
			pauseButtonName = PlayerPrefs.GetString(PAUSE_BUTTON, pauseButtonName);
			submitButtonName = PlayerPrefs.GetString(SUBMIT_BUTTON, submitButtonName);
			rhAxesName = PlayerPrefs.GetString(RH_AXES, rhAxesName);
			rvAxesName = PlayerPrefs.GetString(RV_AXES, rvAxesName);
			LoadDriver(Singleton<GameSettings>.Instance.GlobalParams.joystickDriver);
		}




		/// <summary>
		/// A controller count going from zero to nonzero turns joystick mode on, and the reverse
		/// turns mouse mode on. While a controller stays connected, mouse movement or clicks switch
		/// to mouse mode, and any joystick key or stick movement switches back.
		/// </summary>
		void CheckForControllers()
		{
			string[] controllers = Input.GetJoystickNames();

			if (!connected && controllers.Length > 0)
			{
				connected = true;
				JoyActivate();
			}

			if (connected && controllers.Length == 0)
			{
				connected = false;
				MouseActivate();
			}

			if (connected)
			{
				if (actived)
				{
					if (CheckUseMouse())
					{
						MouseActivate();
					}
				}
				else if (CheckUseJoystick())
				{
					JoyActivate();
				}
			}
		}
		void JoyActivate()
		{
			Cursor.visible = false;
			actived = true;
			StartCoroutine(ActivateUI());
			if (OnJoystickActivate != null)
			{
				OnJoystickActivate();
			}
		}
		void MouseActivate()
		{
			Cursor.visible = true;
			actived = false;
			if (OnMouseActivate != null)
			{
				OnMouseActivate();
			}
		}


		bool CheckUseMouse()
		{
			if (CheckAxes("Mouse X") || CheckAxes("Mouse Y"))
			{
				return true;
			}


			if (Input.GetMouseButton(0))
			{
				return true;
			}


			if (Input.GetMouseButton(1))
			{
				return true;
			}

			if (Input.GetMouseButton(2))
			{
				return true;
			}

			if (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2))
			{
				return true;
			}

			return false;
		}


		/// <summary>
		/// Scans every KeyCode held this frame and treats any whose enum name contains Joystick,
		/// such as JoystickButton0, as gamepad use. It then tests both sticks against the 0.1 dead
		/// zone used by CheckAxes.
		/// </summary>
		public bool CheckUseJoystick()
		{
			Array keyCodes = Enum.GetValues(typeof (KeyCode));

			for (int i = 0; i < keyCodes.Length; i++)
			{
				if (Input.GetKey((KeyCode) keyCodes.GetValue(i)))
				{
					string keyName = keyCodes.GetValue(i).ToString();

					if (keyName.Contains("Joystick"))
					{
						return true;
					}
				}
			}

			if (CheckAxes(rhAxesName))
			{
				return true;
			}

			if (CheckAxes(rvAxesName))
			{
				return true;
			}

			if (CheckAxes(lhAxesName))
			{
				return true;

			}

			if (CheckAxes(lvAxesName))
			{
				return true;

			}
			return false;
		}

		bool CheckAxes(string axisName)
		{
			float axis = Input.GetAxis(axisName);

			if (Mathf.Abs(axis) > 0.1f)
			{

				return true;
			}

			return false;
		}
		public override void Init()
		{

		}
		public void UpdateUI()
		{
			if (Actived)
			{
				base.StartCoroutine(Singleton<JoystickManager>.Instance.ActivateUI());
			}
		}

		/// <summary>
		/// Frame time accumulates here. Once it passes one second, CheckForControllers runs and the
		/// count restarts at zero, dropping any excess.
		/// </summary>
		float checkTime;
		void Update()
		{
			checkTime += Time.deltaTime;
			if (checkTime > 1)
			{
				checkTime = 0;
				CheckForControllers();
			}
		}

		/// <summary>
		/// Sends OnPointerExit to each Button under the mouse, on the hit object or its parent, so
		/// a hover highlight left by the mouse clears before gamepad selection.
		/// </summary>
		public void ClearPointerMess()
		{
			PointerEventData pointerData = new PointerEventData(EventSystem.current);
			pointerData.position = Input.mousePosition;
			List<RaycastResult> hits = new List<RaycastResult>();
			EventSystem.current.RaycastAll(pointerData, hits);
			if (hits.Count > 0)
			{
				foreach (var hit in hits)
				{
					GameObject go = hit.gameObject;
					Button button = go.GetComponent<Button>();
					if (button)
					{
						button.OnPointerExit(pointerData);
					}
					else
					{
						go = go.transform.parent.gameObject;
						button = go.GetComponent<Button>();
						if (button)
						{
							button.OnPointerExit(pointerData);
						}
					}
				}
			}
		}
		IEnumerator ActivateUI()
		{
			if (_activeUI == null)
			{
				yield break;
			}
			yield return 0;//ждем один фрейм чтобы Mouse hovering отвалился
			if (_selectedButton != null)
			{
				ClearPointerMess();
				// Clearing first makes the next call a real selection change even when that button
				// is already selected, so its selected state is applied again.
				EventSystem.current.SetSelectedGameObject(null);
				EventSystem.current.SetSelectedGameObject(_selectedButton.gameObject, null);
			}
			yield return 0;
		}

		/// <summary>
		/// Static, so the registration is shared by all callers, and each RegisterUIWindow call
		/// replaces the previous one.
		/// </summary>
		static GameObject _activeUI;
		static Button _selectedButton;
		public void RegisterUIWindow(GameObject window, Button selectedButton)
		{
			_activeUI = window;
			_selectedButton = selectedButton;
			if (actived)
			{
				StartCoroutine(ActivateUI());
			}
		}

	}
}
