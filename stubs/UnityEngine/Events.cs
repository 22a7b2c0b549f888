// Stand-in for Unity's UnityEvent (the Unity engine is not here): runtime listeners called in the order added; no persistent (inspector) listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        // Runtime listeners are not serialized, so a copied event starts without them (as in Unity).
        [NonSerialized] List<UnityAction> _calls;

        public void AddListener(UnityAction call) => (_calls ??= new List<UnityAction>()).Add(call);

        public void RemoveListener(UnityAction call) => _calls?.RemoveAll(c => c == call);

        // Calls a snapshot: listeners added during Invoke run next time.
        public void Invoke()
        {
            if (_calls == null) return;
            foreach (UnityAction call in _calls.ToArray()) call();
        }
    }
}
