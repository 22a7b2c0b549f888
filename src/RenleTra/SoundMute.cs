/*
 * Toggles game-wide audio mute through one static flag that every SoundMute instance shares. Press
 * flips the flag, updates the button sprite on each instance it finds, and applies the result to
 * the AudioListener. Start and the focus and pause callbacks reapply the current state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenleTra
{
	public class SoundMute: MonoBehaviour
	{
		public Sprite originalSprite;
		public Sprite pressedSprite;

		/// <summary>
		/// Static, so every instance reads and writes the same value; true means sound on.
		/// </summary>
		private static bool isActive = true;

		Image image;

	    void SetSprite(SoundMute mute)
	    {
	        if (mute.image == null)
	            return;

	        // True shows originalSprite and false shows pressedSprite. A missing sprite leaves the
	        // image unchanged.
	        if (isActive)
	        {
	            if (mute.originalSprite)
	                mute.image.sprite = mute.originalSprite;
	        }
	        else
	        {
	            if (mute.pressedSprite)
	                mute.image.sprite = mute.pressedSprite;
	        }
	    }

	    void Start ()
	    {
	        image = GetComponent<Image>();

	        SetSprite(this);

	        MuteSound(!isActive);
	    }

	    void OnEnable()
	    {
	    }

	    void OnDisable()
	    {
	    }

	    void OnApplicationFocus(bool focusStatus)
	    {
	        SetSprite(this);
	        // Reapplies the stored state when the application gains or loses focus.
	        MuteSound(!isActive);
	    }

	    void OnApplicationPause(bool pauseStatus)
	    {
	        SetSprite(this);
	        MuteSound(!isActive);
	    }

	    public void Press()
	    {
	        isActive = !isActive;

	        // Inactive objects are not returned, so inactive buttons update only through their own
	        // Start or focus and pause callbacks.
	        SoundMute[] sound_mutes = FindObjectsOfType(typeof(SoundMute)) as SoundMute[];

	        foreach (SoundMute mute in sound_mutes)
	            SetSprite(mute);

	        MuteSound(!isActive);
	    }

		void MuteSound(bool mute)
	    {
	        // Muting both pauses the listener and sets volume to 0; unmuting unpauses it and
	        // restores volume 1.
	        AudioListener.pause = mute;

	        if (mute)
	        {
	            AudioListener.volume = 0;
	        }
	        else
	        {
	            AudioListener.volume = 1;
	        }
	    }
	}

}
