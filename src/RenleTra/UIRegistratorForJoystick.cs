/*
 * Registers its window and default button with JoystickManager each time it is enabled, and
 * invokes pressBackEvent on every frame the manager reports the back input.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace RenleTra
{
    public class UIRegistratorForJoystick : MonoBehaviour
    {
        public Button selectedButton;
        public UnityEvent pressBackEvent;
        void OnEnable()
        {
            Singleton<JoystickManager>.Instance.RegisterUIWindow(this.gameObject, this.selectedButton);
        }

        void Update()
        {
            if (Singleton<JoystickManager>.Instance.CheckPressBack())
            {

                pressBackEvent.Invoke();
            }
        }
    }

}
