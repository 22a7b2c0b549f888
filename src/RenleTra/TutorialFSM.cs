/*
 * Tutorial state machine holding a bank arrow; Init is empty.
 */
using UnityEngine;

namespace RenleTra
{
	public class TutorialFSM : BaseFSM
	{
		public GameObject bank_arrow;

		void Awake()
		{

		}

		public override void Init ()
		{
			
		}

		public override void Update()
		{
			base.Update();

		}
	}
}
