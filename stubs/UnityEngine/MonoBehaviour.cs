// Stand-in for Unity's Behaviour and MonoBehaviour (the Unity engine is not here): enabled, lifecycle messages found by reflection, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (!(this is MonoBehaviour mb) || m_destroyed || m_gameObject is null || !mb.m_awoken) return;
                if (!m_gameObject.activeInHierarchy || m_gameObject.IsAsset) return;
                if (value && !mb.m_enableCalled) mb.CallOnEnable();
                else if (!value && mb.m_enableCalled) mb.CallOnDisable();
            }
        }

        public bool isActiveAndEnabled => m_enabled && m_gameObject is not null && m_gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_enableCalled, m_started, m_destroyCalled;

        public static void print(object message) => Debug.Log(message);

        // ---- lifecycle calls (flags first, so a message that changes state sees it) ----

        internal void CallAwake()
        {
            m_awoken = true;
            Messages.Call(this, "Awake");
        }

        internal void CallOnEnable()
        {
            m_enableCalled = true;
            Messages.Call(this, "OnEnable");
        }

        internal void CallOnDisable()
        {
            m_enableCalled = false;
            Messages.Call(this, "OnDisable");
        }

        internal void CallStart()
        {
            m_started = true;
            if (Messages.Call(this, "Start") is IEnumerator routine) StartCoroutine(routine);
        }

        internal void CallOnDestroy()
        {
            if (m_destroyCalled) return;
            m_destroyCalled = true;
            Messages.Call(this, "OnDestroy");
        }

        // The object went inactive or away: its coroutines and invokes end.
        internal void StopEverything()
        {
            Scheduler.StopCoroutines(this, c => true);
            Scheduler.CancelInvokes(this);
        }

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_gameObject is null || m_destroyed || !m_gameObject.activeInHierarchy || m_gameObject.IsAsset)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Scheduler.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) Scheduler.StopCoroutines(this, c => ReferenceEquals(c, routine));
        }

        // Unity stops only the coroutines started by that method name (StartCoroutine(string)), and nothing here starts one so.
        public void StopCoroutine(string methodName) { }

        public void StopAllCoroutines() => Scheduler.StopCoroutines(this, c => true);

        // ---- invoke ----

        public void Invoke(string methodName, float time) => Scheduler.AddInvoke(this, methodName, time);

        public bool IsInvoking(string methodName) => Scheduler.IsInvoking(this, methodName);
    }

    // Finds and calls messages (Awake, Update, SendMessage targets...) by name on the game's classes, with the lookups cached per type.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), Func<object, object>> s_calls = new Dictionary<(Type, string), Func<object, object>>();
        static readonly Dictionary<(Type, string), MethodInfo[]> s_named = new Dictionary<(Type, string), MethodInfo[]>();

        static bool IsEngineBase(Type t) =>
            t == null || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);

        // Instance methods of that name, any visibility, most-derived first.
        static MethodInfo[] Named(Type type, string name)
        {
            lock (s_named)
            {
                if (s_named.TryGetValue((type, name), out MethodInfo[] found)) return found;
                var list = new List<MethodInfo>();
                for (Type t = type; !IsEngineBase(t); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
                return s_named[(type, name)] = list.ToArray();
            }
        }

        // The method a message with this value reaches: one taking the value, else one taking nothing
        // (without a value, one taking nothing first, else one taking a reference, passed null).
        internal static MethodInfo Pick(Type type, string name, object value)
        {
            MethodInfo none = null, one = null;
            foreach (MethodInfo m in Named(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) none ??= m;
                else if (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)) one ??= m;
            }
            return value == null ? none ?? one : one ?? none;
        }

        // A compiled call of the parameterless method of that name, or null when the class has none.
        internal static Func<object, object> Find(Type type, string name)
        {
            lock (s_calls)
            {
                if (s_calls.TryGetValue((type, name), out Func<object, object> f)) return f;
                MethodInfo m = Named(type, name).FirstOrDefault(x => x.GetParameters().Length == 0);
                if (m != null)
                {
                    ParameterExpression p = Expression.Parameter(typeof(object));
                    Expression call = Expression.Call(Expression.Convert(p, m.DeclaringType), m);
                    Expression body = m.ReturnType == typeof(void)
                        ? Expression.Block(call, Expression.Constant(null))
                        : (Expression)Expression.Convert(call, typeof(object));
                    f = Expression.Lambda<Func<object, object>>(body, p).Compile();
                }
                return s_calls[(type, name)] = f;
            }
        }

        // Calls a parameterless message if the class has it; an exception is logged and the caller goes on.
        internal static object Call(object target, string name)
        {
            Func<object, object> f = Find(target.GetType(), name);
            if (f == null) return null;
            try { return f(target); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        // SendMessage to one GameObject: every MonoBehaviour (enabled or not) with a matching method. True if any had one.
        internal static bool Send(GameObject go, string name, object value)
        {
            if (go is null || go.m_destroyed || !go.activeInHierarchy) return false;
            bool received = false;
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
                MethodInfo m = Pick(mb.GetType(), name, value);
                if (m == null) continue;
                received = true;
                try
                {
                    object result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { value });
                    if (result is IEnumerator routine) mb.StartCoroutine(routine);
                }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
            return received;
        }
    }
}
