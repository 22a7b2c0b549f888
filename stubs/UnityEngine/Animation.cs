// Stand-in for Unity's Animator and state machine behaviours (the Unity engine is not here): parameters held by name, and a current state set by Play; nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // Parameter values and behaviours belong to the running animator: a copy starts without them.
        [NonSerialized] Dictionary<string, float> _floats;
        [NonSerialized] Dictionary<string, bool> _bools;
        [NonSerialized] List<StateMachineBehaviour> _behaviours;
        Dictionary<string, float> floats => _floats ??= new Dictionary<string, float>();
        Dictionary<string, bool> bools => _bools ??= new Dictionary<string, bool>();

        string _state;

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;

        // Triggers stay set: there are no transitions here to consume them.
        public void SetTrigger(string name) => bools[name] = true;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;

        // Host-facing: a behaviour on the base layer's state machine, told of every state entered and left.
        public void AddBehaviour(StateMachineBehaviour behaviour) => (_behaviours ??= new List<StateMachineBehaviour>()).Add(behaviour);

        // Switches to the state from its start (a current state goes on unless normalizedTime is given);
        // state machine behaviours get OnStateExit for the old state, then OnStateEnter.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (stateName == _state && float.IsNegativeInfinity(normalizedTime)) return;
            AnimatorStateInfo old = GetCurrentAnimatorStateInfo(0);
            bool had = _state != null;
            _state = stateName;
            if (_behaviours == null) return;
            if (had)
                foreach (StateMachineBehaviour b in _behaviours.ToArray())
                    b.OnStateExit(this, old, 0);
            AnimatorStateInfo now = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour b in _behaviours.ToArray())
                b.OnStateEnter(this, now, 0);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();
    }

    public struct AnimatorStateInfo
    {
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SharedBetweenAnimatorsAttribute : Attribute
    {
    }
}
