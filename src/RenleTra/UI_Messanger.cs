/*
 * Owns one message panel, the "MsgPanel" child of this object with a "Text" child, and lets other
 * scripts set its text, position and visibility or run timed popups as coroutines. Start finds the
 * panel, so setter calls made before Start return early, or warn, while msgPanel is null.
 * PopupColorMsg sets the panel width to 350 and recolors it for the delay, then restores both; a
 * flag drops a second colored popup while one is running.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace RenleTra
{
	public class UI_Messanger : MonoBehaviour
	{
		public Transform msgPanelPrefab;

        Transform msgPanel;

		Text msgText;
		GameObject canvas;
        bool _colorMsgActive = false;


        Transform FindPanel(string pname)
		{
			Transform p = canvas.transform.Find(pname);
			if (p == null)
			{
				Debug.LogError(pname + "is not founded");
			}
			return p;
		}	

		void Start()
		{
			canvas = gameObject;

			if(msgPanel == null)
			{
				msgPanel = FindPanel ("MsgPanel");
			}
			else
			{
				Debug.LogError("msgPanel is not founded " + this.name);
			}

			msgText = msgPanel.FindChild ("Text").GetComponent<Text>();
			if(msgText == null)
			{
				Debug.LogError("MsgText is not founded");
			}
		}

		public IEnumerator PopupColorMsg(string msg, float delay, Color backColor)
		{
			if (_colorMsgActive)
				yield break;
        
			_colorMsgActive = true;

			if(msgPanel == null)
				yield break;

			RectTransform rt = (RectTransform)(msgPanel.transform);
			// Width and color are saved here so they can be restored after the wait.
			float saveWidth = rt.rect.width;
			rt.sizeDelta = new Vector2(350, rt.rect.height);

			Image img = msgPanel.GetComponent<Image>();
			Color saveColor = img.color;
			img.color = backColor;
			msgPanel.gameObject.SetActive(true);
        
			if(msgText != null)
			{
				msgText.text = msg;
			}
			// During the wait other callers can change the text or hide the panel; the restore
			// runs anyway.
			yield return new WaitForSeconds(delay);

			if(msgPanel != null)
			{
				msgPanel.gameObject.SetActive(false);
				img.color = saveColor;
				rt.sizeDelta = new Vector2(saveWidth, rt.rect.height);
			}
     
			_colorMsgActive = false;
		}

		public void SetMsgText(string msg)
		{
			if(msgPanel == null)
				return;

			if(msgText != null)
			{
				msgText.text = msg;
			}
		}

		public void SetMsgPos(Vector3 pos)
		{
			if(msgPanel == null)
				return;

			msgPanel.transform.position = pos;
		}

		public void ShowMsg(bool show)
		{
		    if(msgPanel == null)
		    {
		        Debug.LogWarning("msgPanel not found " + this.name);
		        return;
		    }
			// CommonFuncs.ShowObject handles the actual showing or hiding.
			CommonFuncs.ShowObject(msgPanel.gameObject, show);
		}

		/// <summary>
		/// Keeps the current color and width and ignores the colored-popup flag, so overlapping
		/// popups can hide each other early.
		/// </summary>
		public IEnumerator PopupMsg(string msg, float delay)
		{
			SetMsgText(msg);
			msgPanel.gameObject.SetActive(true);
			yield return new WaitForSeconds(delay);
			msgPanel.gameObject.SetActive(false);
		}

		public IEnumerator PopupMsg(Vector3 pos, string msg, float delay)
		{
			SetMsgText(msg);

			// pos is in world space and converted to screen coordinates with the main camera,
			// whereas SetMsgPos uses its position as given.
			msgPanel.gameObject.transform.position = Camera.main.WorldToScreenPoint(pos);
			msgPanel.gameObject.SetActive(true);
			yield return new WaitForSeconds(delay);
			msgPanel.gameObject.SetActive(false);
		}
	}
}
