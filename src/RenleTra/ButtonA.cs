/*
 * Invokes onPress with itself whenever any 3D or 2D collider enters its trigger.
 */
using UnityEngine;

namespace RenleTra
{
	public class ButtonA : MonoBehaviour
	{
		public Signal onPress = new Signal(typeof(ButtonA));

		void OnTriggerEnter(Collider other)
		{
			onPress.Invoke(this);
		}

		void OnTriggerEnter2D(Collider2D other)
		{
			onPress.Invoke(this);
		}



	}
}
