using UnityEngine;

namespace RenleTra
{
	/// <summary>
	/// A message that pops up above the hero (GlobalParams.heroPopupHeight) and follows him for
	/// the given seconds, through the HUD's messager.
	/// </summary>
	public class HeroPopup : MonoBehaviour
	{
		public void PopupMsg(string msg, float duration)
		{
			HUDMessager m = GameManager.instance.hud.Messanger;
			StartCoroutine(m.PopupMsg(transform, msg, duration, Singleton<GameSettings>.Instance.GlobalParams.heroPopupHeight));
		}
	}
}
