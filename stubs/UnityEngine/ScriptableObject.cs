// Stand-in for Unity's ScriptableObject (the Unity engine is not here): a data asset made with CreateInstance (Awake, OnEnable) and destroyed with OnDisable, OnDestroy.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal bool m_soAwoken, m_soEnabled;

        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError("Instance of " + type + " couldn't be created because it is not a non-abstract ScriptableObject type.");
                return null;
            }
            var so = (ScriptableObject)Serialization.Create(type);
            so.Register();
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        internal void Register()
        {
            EngineLoop.s_scriptableObjects.Add(this);
            m_soAwoken = true;
            Messages.Call(this, "Awake");
            m_soEnabled = true;
            Messages.Call(this, "OnEnable");
        }

        internal void DestroySelf()
        {
            if (m_destroyed) return;
            if (m_soEnabled)
            {
                m_soEnabled = false;
                Messages.Call(this, "OnDisable");
            }
            if (m_soAwoken) Messages.Call(this, "OnDestroy");
            m_destroyed = true;
            EngineLoop.s_scriptableObjects.Remove(this);
        }
    }
}
