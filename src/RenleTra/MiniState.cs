/*
 * Holds optional callbacks for entering, leaving and updating a state; each method calls its
 * callback only when one is set, so unset hooks do nothing.
 */
using System;

namespace RenleTra
{
    public class MiniState 
    {
        public Action onEnterState;
        public Action onExitState;
        public Action onUpdateState;

        public void EnterState()
        {
            if (onEnterState != null)
            {
                onEnterState();
            }
        }

        public void ExitState()
        {
            if (onExitState != null)
            {
                onExitState();
            }
        }

        public void UpdateState()
        {
            if (onUpdateState != null)
            {
                onUpdateState();
            }
        }
    }
}
