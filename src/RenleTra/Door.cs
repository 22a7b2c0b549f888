using UnityEngine;


namespace RenleTra
{
	/// <summary>
	/// Holds empty Open and Close handlers marked [Signal], each taking a ButtonA.
	/// </summary>
	public class Door : MonoBehaviour {


		[Signal]
		private void Open(ButtonA button)
		{
		}


		[Signal]
		private void Close(ButtonA button)
		{
		}

	

	}

}
