/*
 * Shows short text popups on this HUD object by spawning pooled copies of the GlobalParams message
 * panel through TrashMan and despawning them when done. PopupColorMsg shows one tinted panel at a
 * time, guarded by _colorMsgActive. The two PopupMsg overloads float a panel upward over a world
 * point or a moving Transform, and they share _count to stagger popups started close together.
 * Awake must run before any popup, because it loads the prefab.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace RenleTra
{
    public class HUDMessager : MonoBehaviour
    {
	    private GameObject msgPanelPrefab;
	    private bool _colorMsgActive;
	    /// <summary>
	    /// Counts the PopupMsg coroutines currently running. Each new one waits longer the more are
	    /// already running.
	    /// </summary>
	    private int _count;
	    
        /// <summary>
        /// transform.Find also accepts a slash-separated path below this object. When nothing
        /// matches, it logs an error and returns null.
        /// </summary>
        public Transform FindPanel(string pname)
        {
			Transform result = transform.Find(pname);
			if (result == null) 
			{
				Debug.LogError(pname + " is not founded");
			}
			return result;
        }

        public Text FindText(Transform msgPanel)
        {
			Text result = msgPanel.FindChild("Text").GetComponent<Text>();
			if (result == null) 
			{
				Debug.LogError("MsgText is not founded");
			}
			return result;
        }

		// Use this for initialization
		void Awake() 
		{
			msgPanelPrefab = Singleton<GameSettings>.Instance.GlobalParams.msgPanelPrefab;		
			_colorMsgActive = false;
		}
		
		public IEnumerator PopupColorMsg(string msg, float delay, Color backColor, float h = 0f)
		{
			if (_colorMsgActive) yield break;
			
			// Set before spawning so that a second call during the wait ends at once. Both exits
			// clear it again; otherwise no later color message could show.
			_colorMsgActive = true;
			var msgPanel = TrashMan.SafeSpawn(msgPanelPrefab, msgPanelPrefab.transform.position, msgPanelPrefab.transform.rotation, 10);
			if (msgPanel == null)
			{
				_colorMsgActive = false;
				yield break;
			}
			msgPanel.transform.SetParent(transform, false);
			
			var rt = ((RectTransform)msgPanel.transform);
			var saveWidth = rt.rect.width;
			var saveHeight = rt.rect.height;
			// An h of 0 keeps the panel's own height, while the width is always forced to 350.
			if (h == 0f) h = rt.rect.height;	
			rt.sizeDelta = new Vector2(350f, h);
			var img = msgPanel.GetComponent<Image>();
			var saveColor = img.color;
			img.color = backColor;
			gameObject.SetActive(true);			
			var msgText = FindText(msgPanel.transform);
			if (msgText != null) msgText.text = msg;
			yield return new WaitForSeconds(delay);
			
			if (msgPanel != null)
			{
				// The saved color and size are put back before despawn, so the panel returns with
				// the look it had when spawned.
				img.color = saveColor;
				rt.sizeDelta = new Vector2(saveWidth, saveHeight);
				TrashMan.despawn(msgPanel);
			}			
			_colorMsgActive = false;
		}

        public IEnumerator  PopupMsg(Vector3 pos, string msg, float delay, float height = 0f, float txtPopupDist = 0f)
        {
	        _count++;
	        // Stagger example: with two popups already running, the third waits 0.03 × 2 = 0.06 s
	        // before spawning.
	        yield return new WaitForSeconds(0.03f * (_count - 1));
	        var msgPanel = TrashMan.SafeSpawn(msgPanelPrefab, msgPanelPrefab.transform.position, msgPanelPrefab.transform.rotation, 10);
			msgPanel.transform.SetParent(transform, false);			
			var msgText = FindText(msgPanel.transform);
			if (msgText != null) msgText.text = msg;
	        msgPanel.gameObject.transform.position = Camera.main.WorldToScreenPoint(pos);
		    var startTime = Time.time;
		    var progress = 0f;
		    var dist = 0f;
		    // progress is elapsed time divided by delay. Mathf.Lerp clamps it, so on the last
		    // frame dist equals txtPopupDist. With a delay of 0, progress is not finite and fails
		    // the test, so the loop ends after its first frame.
		    while (progress <= 1f)
		    {
		    	progress = (Time.time - startTime) / delay;
		    	dist = Mathf.Lerp(0f, txtPopupDist, progress);
		    	msgPanel.transform.position = Camera.main.WorldToScreenPoint(pos + Vector3.up * (height + dist));
		    	yield return null;
		    }			
			TrashMan.despawn(msgPanel);
	        _count--;
        }
        
        public IEnumerator PopupMsg(Transform tr, string msg, float delay, float height, float txtPopupDist = 0f)
        {
	        _count++;
	        // Same stagger as the Vector3 overload but ten times longer: 0.3 s for each popup
	        // already running.
	        yield return new WaitForSeconds(0.3f * (_count - 1));
	        // A target destroyed during the wait gets no message.
	        if (tr == null)
	        {
		        _count--;
		        yield break;
	        }
	        var msgPanel = TrashMan.SafeSpawn(msgPanelPrefab, msgPanelPrefab.transform.position, msgPanelPrefab.transform.rotation, 10);
			msgPanel.transform.SetParent(transform, false);			
			var msgText = FindText(msgPanel.transform);
			if (msgText != null) msgText.text = msg;
	        msgPanel.transform.position = Camera.main.WorldToScreenPoint(tr.position + Vector3.up * height);
		    var startTime = Time.time;
		    var progress = 0f;
		    var dist = 0f;
		    while (progress <= 1f)
		    {
		    	progress = (Time.time - startTime) / delay;
		    	dist = Mathf.Lerp(0f, txtPopupDist, progress);
		    	// If the target is destroyed mid-flight, the panel stays where it was last placed
		    	// until the time runs out.
		    	if (tr != null) 
		    	{
		    		msgPanel.transform.position = Camera.main.WorldToScreenPoint(tr.position + Vector3.up * (height + dist));
		    	}
		    	yield return null;
		    }			
			TrashMan.despawn(msgPanel);			
	        _count--;
        }
    }
}
