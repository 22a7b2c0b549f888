// Stand-in for Unity's coroutines, yield instructions and Invoke timers (the Unity engine is not here): run by EngineLoop's frame phases.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>
    /// This stub does no rendering, so a coroutine yielding this resumes right after LateUpdate and
    /// OnGUI. In Unity it resumes only after the cameras and GUI have rendered the frame.
    /// </summary>
    public class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>Waits while keepWaiting is true, checked once a frame after Update.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntilTime = -1f;

        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntilTime < 0f) m_WaitUntilTime = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_WaitUntilTime;
                if (!wait) m_WaitUntilTime = -1f;
                return wait;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    /// <summary>A scene load in progress (SceneManager.LoadSceneAsync); a coroutine yielding it waits until isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// This is a plain event, so a handler added after Complete is never called. Unity's
        /// completed accessor instead calls a handler at once when it is added to an operation that
        /// is already done.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            isDone = true;
            Action<AsyncOperation> handler = completed;
            if (handler == null) return;
            try { handler(this); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, NextFrame, Seconds, EndOfFrame, Fixed, Routine, Async }

        internal MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal readonly List<Coroutine> m_waiters = new List<Coroutine>();
        internal Wait m_wait;
        internal float m_until;
        internal int m_frame;
        internal AsyncOperation m_op;
        internal bool m_done, m_stopped;

        internal Coroutine() { }
    }

    // Runs the coroutines and the Invoke timers.
    internal static class Scheduler
    {
        static readonly List<Coroutine> s_running = new List<Coroutine>();

        sealed class Timer
        {
            public MonoBehaviour owner;
            public string name;
            public float due;
        }

        static readonly List<Timer> s_timers = new List<Timer>();

        internal static void Clear()
        {
            foreach (Coroutine c in s_running) c.m_stopped = true;
            s_running.Clear();
            s_timers.Clear();
        }

        // ---- coroutines ----

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_owner = owner };
            co.m_stack.Push(routine);
            s_running.Add(co);
            Advance(co);   // the first part runs at once
            return co;
        }

        // Runs the coroutine to its next yield and records what it waits for.
        static void Advance(Coroutine co)
        {
            while (true)
            {
                if (co.m_stopped || co.m_done) return;
                IEnumerator top = co.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_stopped) return;
                if (!more)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                co.m_frame = EngineLoop.s_frame;
                switch (y)
                {
                    case null:
                        co.m_wait = Coroutine.Wait.NextFrame;
                        return;
                    case WaitForSeconds w:
                        co.m_wait = Coroutine.Wait.Seconds;
                        co.m_until = Time.time + w.m_Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.m_wait = Coroutine.Wait.EndOfFrame;
                        return;
                    case WaitForFixedUpdate _:
                        co.m_wait = Coroutine.Wait.Fixed;
                        return;
                    case Coroutine other:
                        if (other.m_done) continue;
                        co.m_wait = Coroutine.Wait.Routine;   // resumed when the other one ends
                        other.m_waiters.Add(co);
                        return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        co.m_wait = Coroutine.Wait.Async;
                        co.m_op = op;
                        return;
                    case IEnumerator nested:
                        co.m_stack.Push(nested);             // a nested routine (or CustomYieldInstruction) runs inside this one
                        continue;
                    default:
                        co.m_wait = Coroutine.Wait.NextFrame;
                        return;
                }
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_done = true;
            s_running.Remove(co);
            foreach (Coroutine waiter in co.m_waiters.ToArray())
                if (!waiter.m_stopped && waiter.m_wait == Coroutine.Wait.Routine)
                {
                    waiter.m_wait = Coroutine.Wait.None;
                    Advance(waiter);
                }
            co.m_waiters.Clear();
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in s_running.ToArray())
                if (ReferenceEquals(co.m_owner, owner) && which(co))
                {
                    co.m_stopped = true;
                    s_running.Remove(co);
                }
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine co in s_running.ToArray())
            {
                if (co.m_stopped || co.m_done || co.m_wait == Coroutine.Wait.None || !ready(co)) continue;
                co.m_wait = Coroutine.Wait.None;
                co.m_op = null;
                Advance(co);
            }
        }

        // After Update: null, WaitForSeconds (scaled time), CustomYieldInstruction and AsyncOperation waits.
        internal static void ResumeFrame()
        {
            int frame = EngineLoop.s_frame;
            float now = Time.time;
            Resume(co =>
                (co.m_wait == Coroutine.Wait.NextFrame && co.m_frame < frame) ||
                (co.m_wait == Coroutine.Wait.Seconds && co.m_frame < frame && now >= co.m_until) ||
                (co.m_wait == Coroutine.Wait.Async && co.m_op.isDone));
        }

        internal static void ResumeFixed() => Resume(co => co.m_wait == Coroutine.Wait.Fixed);

        internal static void ResumeEndOfFrame() => Resume(co => co.m_wait == Coroutine.Wait.EndOfFrame);

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string name, float time)
        {
            s_timers.Add(new Timer { owner = owner, name = name, due = Time.time + Math.Max(0f, time) });
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name) => s_timers.Exists(t => ReferenceEquals(t.owner, owner) && t.name == name);

        internal static void CancelInvokes(MonoBehaviour owner) => s_timers.RemoveAll(t => ReferenceEquals(t.owner, owner));

        // The timers due by now call their method (even on a disabled behaviour, as in Unity).
        internal static void RunInvokes()
        {
            float now = Time.time;
            foreach (Timer t in s_timers.ToArray())
            {
                if (!s_timers.Contains(t)) continue;
                MonoBehaviour mb = t.owner;
                if (mb.m_destroyed || mb.m_gameObject is null || !mb.m_gameObject.activeInHierarchy) { s_timers.Remove(t); continue; }
                if (now < t.due) continue;
                s_timers.Remove(t);
                if (Messages.Find(mb.GetType(), t.name) == null)
                    Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + t.name + " couldn't be called.");
                else
                    Messages.Call(mb, t.name);
            }
        }
    }
}
