// The host's frame driver, standing in for Unity's player loop (the Unity engine is not here): Start, fixed steps with physics, Update, coroutines, LateUpdate, destroys, scene loads.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> s_gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> s_scriptableObjects = new List<ScriptableObject>();
        internal static int s_frame;          // frames begun
        internal static bool s_inFrame;

        static readonly List<(Object obj, float at)> s_destroys = new List<(Object, float)>();
        static float s_fixedAccumulator;

        /// <summary>Runs one frame of <paramref name="seconds"/> real time (Time.deltaTime = seconds * Time.timeScale).</summary>
        public static void Step(float seconds)
        {
            if (s_inFrame) throw new InvalidOperationException("EngineLoop.Step called inside a frame.");
            s_frame++;
            s_inFrame = true;
            Time.BeginFrame(seconds);
            try
            {
                RunStarts();
                float fixedStep = Time.fixedDeltaTime;
                s_fixedAccumulator += Time.deltaTime;
                while (fixedStep > 0f && s_fixedAccumulator >= fixedStep - 1e-6f)
                {
                    s_fixedAccumulator -= fixedStep;
                    Time.BeginFixed();
                    try
                    {
                        CallAll("FixedUpdate");
                        try { Physics2D.Simulate(fixedStep); }
                        catch (Exception e) { Debug.LogException(e); }
                        Scheduler.ResumeFixed();
                    }
                    finally { Time.EndFixed(); }
                }
                RunStarts();
                CallAll("Update");
                Scheduler.ResumeFrame();
                Scheduler.RunInvokes();
                CallAll("LateUpdate");
                CallAll("OnGUI");
                Scheduler.ResumeEndOfFrame();
                try { Renderer.UpdateVisibilityAll(); }
                catch (Exception e) { Debug.LogException(e); }
                SceneManager.ProcessPendingLoads();
                ProcessDestroys();
                Input.EndFrame();
            }
            finally
            {
                s_inFrame = false;
                Time.EndFrame();
            }
        }

        /// <summary>Runs <paramref name="frames"/> frames of <paramref name="secondsPerFrame"/> each.</summary>
        public static void Run(int frames, float secondsPerFrame = 1f / 60f)
        {
            for (int i = 0; i < frames; i++) Step(secondsPerFrame);
        }

        /// <summary>A prefab asset built in code: not in any scene, no lifecycle calls for it or what is parented under it,
        /// not found by Find/FindObjectsOfType; survives scene loads. Instantiate makes live copies.
        /// Parent children under it before adding their components.</summary>
        public static GameObject NewPrefab(string name)
        {
            var go = new GameObject(name);
            go.m_scene = SceneManager.s_assetScene;
            return go;
        }

        /// <summary>A fresh engine: every object destroyed (scene, DontDestroyOnLoad, prefabs, ScriptableObjects), queues,
        /// coroutines, invokes and static event subscribers cleared; Time, Input, Screen, scenes and PlayerPrefs' memory reset.</summary>
        public static void Reset()
        {
            s_inFrame = false;
            for (int pass = 0; pass < 10 && s_gameObjects.Count > 0; pass++)
                foreach (GameObject go in s_gameObjects.ToArray())
                    if (!go.m_destroyed && go.m_transform.m_parent is null) go.DestroyTree();
            foreach (GameObject go in s_gameObjects)
            {
                go.m_destroyed = true;
                foreach (Component c in go.m_components) c.m_destroyed = true;
            }
            s_gameObjects.Clear();
            s_behaviours.Clear();
            foreach (ScriptableObject so in s_scriptableObjects.ToArray()) so.DestroySelf();
            s_scriptableObjects.Clear();
            s_destroys.Clear();
            Scheduler.Clear();
            s_fixedAccumulator = 0f;
            s_frame = 0;
            SceneManager.Reset();
            Application.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            PlayerPrefs.Reset();
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            s_destroys.Add((obj, t > 0f ? Time.time + t : float.NegativeInfinity));
        }

        static void ProcessDestroys()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                float now = Time.time;
                var due = s_destroys.Where(d => d.at <= now).ToList();
                if (due.Count == 0) return;
                s_destroys.RemoveAll(d => d.at <= now);
                foreach (var d in due) Object.DestroyNow(d.obj);
            }
        }

        // Start, once, for each enabled behaviour on an active object that has not started; again for ones those Starts create.
        static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in s_behaviours.ToArray())
                    if (!mb.m_started && mb.m_enableCalled && !mb.m_destroyed)
                    {
                        any = true;
                        mb.CallStart();
                    }
                if (!any) return;
            }
        }

        // A per-frame message on each started, enabled behaviour of an active object.
        static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (mb.m_started && mb.m_enableCalled && !mb.m_destroyed && Messages.Find(mb.GetType(), message) != null)
                    Messages.Call(mb, message);
        }
    }
}
