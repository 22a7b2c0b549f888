/*
 * Implements IChangeStateInfo with an empty handler, so animator state reports are ignored.
 */
using UnityEngine;

namespace RenleTra
{
	public class TestChangeState : MonoBehaviour, IChangeStateInfo {

		public void ChangeAnimatorStateInfo(ChangeStateInfoType stateType, AnimatorStateInfo stateInfo)
		{

			
		}
	}
}
