/*
 * Awake stores the HUD in a static field, and SetMsg formats text into its label through it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HudManager : MonoBehaviour
{
	public static HudManager instance;
	public Text msgText;
	public Image image1;

	private void Awake()
	{
		instance = this;
	}

	public static void SetMsg(string format, params object[] args)
	{
		instance.msgText.text = string.Format (format, args);
	}
}
