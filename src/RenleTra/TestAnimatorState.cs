/*
 * On every animator state enter and exit, reports the state to an IChangeStateInfo component on
 * the animator's object, then invokes the matching UnityEvent set in the inspector.
 */
using UnityEngine;
using UnityEngine.Events;

namespace RenleTra
{
	/// <summary>
	/// One instance serves every Animator using this state, so it must keep no per-animator data.
	/// </summary>
	[SharedBetweenAnimators]
	public class TestAnimatorState : StateMachineBehaviour {

		public UnityEvent eventsOnEnter;
		public UnityEvent eventsOnExit;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			animator.GetComponent<IChangeStateInfo>()?.ChangeAnimatorStateInfo(ChangeStateInfoType.STATE_ENTER, stateInfo);
			eventsOnEnter.Invoke();
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{

			animator.GetComponent<IChangeStateInfo>()?.ChangeAnimatorStateInfo(ChangeStateInfoType.STATE_EXIT, stateInfo);
			eventsOnExit.Invoke();
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
		{
			
		}

		public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			
		}

		public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			
		}
	}

}
