/*
 * A push button built on SwitchPanel. The overrides ignore bActivate, so any collider entering
 * starts a press and any collider leaving starts a release. A press slides offObject by
 * buttonDist, waits timeMaxAnimation seconds, then switches on. A release switches off at once and
 * slides back by the opposite offset. startAnimation blocks new presses and releases while a slide
 * runs, and isOnState makes presses and releases alternate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace IXRIRIO
{

	// SWITCH BUTTON
	public class SwitchPhysButton : SwitchPanel
	{
		public Vector2 buttonDist;
		
		private bool startAnimation = false;
		public float timeMaxAnimation = 1.0f;
		
		private float time;
		
		private Vector2 dist;
		
		private bool isOnState = false;
		
		void Awake()
		{
			// A null key name keeps SwitchPanel's button check from ever toggling, so only trigger
			// contacts change state.
			actionKeyName = null;
		}
		
		public override void ObjectEnter(GameObject other, bool bActivate)
	    {
	    	if(startAnimation) return;
	    	
	        if(isOnState) return;
	    	
	        StartCoroutine(OnStateSequence());
	    }
	
	    public override void ObjectExit(GameObject other, bool bActivate)
	    {
	        if(startAnimation) return;
	    
	        if(!isOnState) return;
	        
	        StartCoroutine(OffStateSequence());
	    }

		private void OnAnimation()
		{
			if(startAnimation == false) return;
			
			if(time < timeMaxAnimation)
			{
				time += Time.deltaTime;
				
				Vector2 pos = offObject.transform.position;
				
				// Lerp moves dist scaled by timeMaxAnimation times deltaTime each frame; with 1 s
				// at 60 fps that is one sixtieth of dist per frame.
				pos.x = Mathf.Lerp(pos.x, pos.x + dist.x, timeMaxAnimation * Time.deltaTime); 
					
				pos.y = Mathf.Lerp(pos.y, pos.y + dist.y, timeMaxAnimation * Time.deltaTime); 
				
				offObject.transform.position = new Vector3(pos.x, pos.y, offObject.transform.position.z);
			}
		}
		
		void Update()
		{
			OnAnimation();
		}
		
		private IEnumerator OnStateSequence()
		{
			isOnState = true;
			
			startAnimation = true;
			
			time = 0.0f;
			
			dist = buttonDist;
			
			yield return new WaitForSeconds(timeMaxAnimation);
			
			MakeOnState();
			
			startAnimation = false;
		}
		
		private IEnumerator OffStateSequence()
		{
			isOnState = false;
			
			startAnimation = true;
			
			time = 0.0f;
			
			dist = -buttonDist;
			
			MakeOffState();
			
			yield return new WaitForSeconds(timeMaxAnimation);
			
			startAnimation = false;
		}
		
		public override void MakeOnState()
		{
			base.MakeOnState();
		}
	
		public override void MakeOffState()
		{
			base.MakeOffState();
		}
	}
}
