/*
 * A switch that the player toggles from inside its 2D trigger. A collider tagged Player entering
 * or leaving sets entered and fires the enter or exit signals. Releasing the action button while
 * entered flips onState. Each flip makes one of onObject and offObject active and hides the other,
 * then fires the matching on or off signals. Enter, exit and the state changes are virtual so
 * subclasses can operate the switch differently.
 */
using UnityEngine;

namespace IXRIRIO
{
	// SWITCH PANEL
	public class SwitchPanel : MonoBehaviour
	{
		public SignalSender enterSignals;
		public SignalSender exitSignals;
		
		public SignalSender onSignals;
		public SignalSender offSignals;
		
		public GameObject onObject;
		public GameObject offObject;
		
		private bool entered = false;
		public bool onState = false;
		
		public string actionKeyName = "Fire1";
		
		
		public virtual void ObjectEnter(GameObject other, bool bActivate)
	    {
	        if (bActivate)
	        {
	        	entered = true;
	            enterSignals.SendSignals(this);
	        }
	    }
	
	    public virtual void ObjectExit(GameObject other, bool bActivate)
	    {
	        if (bActivate)
	        {
	        	entered = false;
	            exitSignals.SendSignals(this);
	        }
	    }
	
	    void OnTriggerEnter2D(Collider2D other)
	    {
	        ObjectEnter(other.gameObject, other.gameObject.tag == "Player");
	    }
	
	    void OnTriggerExit2D(Collider2D other)
	    {
	        ObjectExit(other.gameObject, other.gameObject.tag == "Player");
	    }
	    
	    void Start()
	    {
	    	entered = false;
	    }
	
		public virtual void MakeOnState()
		{
			offObject.SetActive(false);
			onObject.SetActive(true);
	        onSignals.SendSignals(this);
		}
	
		public virtual void MakeOffState()
		{
			offObject.SetActive(true);
			onObject.SetActive(false);
	        offSignals.SendSignals(this);
		}
	
		void Update()
		{
			// A null or empty key name turns off button toggling, leaving state changes to other
			// code.
			if (entered && !string.IsNullOrEmpty(actionKeyName) && Input.GetButtonUp(actionKeyName))
			{
				onState = !onState;
				
				if(onState == true)
				{
					MakeOnState();
				}
				else
				{
					MakeOffState();
				}
			}
		}
	}
}
