// Stand-in for Unity's SceneManager and Scene (the Unity engine is not here): scenes by name; a load destroys the old scene's objects (not DontDestroyOnLoad ones or prefabs) and raises the scene events, in whose sceneLoaded handler the host builds the new scene.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneRecord
    {
        internal string name;
        internal bool isAsset;
    }

    public struct Scene
    {
        internal readonly SceneRecord m_record;

        internal Scene(SceneRecord record) { m_record = record; }

        public string name => m_record?.name;
    }

    public static class SceneManager
    {
        internal static SceneRecord s_activeScene = NewRecord("");
        internal static readonly SceneRecord s_dontDestroyScene = NewRecord("DontDestroyOnLoad");
        internal static readonly SceneRecord s_assetScene = new SceneRecord { name = "", isAsset = true };
        static readonly List<SceneRecord> s_loaded = new List<SceneRecord> { s_activeScene };
        static readonly List<string> s_buildScenes = new List<string>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> s_pending = new List<(string, LoadSceneMode, AsyncOperation)>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        static SceneRecord NewRecord(string name) => new SceneRecord { name = name };

        /// <summary>Host-facing: the scenes of the build settings, in build-index order. While none are set, any name loads.</summary>
        public static void SetBuildScenes(params string[] names)
        {
            s_buildScenes.Clear();
            s_buildScenes.AddRange(names ?? new string[0]);
        }

        public static Scene GetActiveScene() => new Scene(s_activeScene);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Request(sceneName, mode, null);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Request(sceneName, mode, new AsyncOperation());

        // A load asked for inside a frame happens at the frame's end; outside a frame a plain LoadScene happens at once.
        static AsyncOperation Request(string name, LoadSceneMode mode, AsyncOperation op)
        {
            if (!Resolve(ref name)) return null;
            if (op == null && !EngineLoop.s_inFrame) Load(name, mode);
            else s_pending.Add((name, mode, op));
            return op;
        }

        // The name of a scene that can be loaded; an error when it is not in the build settings.
        static bool Resolve(ref string name)
        {
            string wanted = name;
            int index = s_buildScenes.FindIndex(s => s == wanted || System.IO.Path.GetFileNameWithoutExtension(s) == wanted);
            if (index >= 0) { name = System.IO.Path.GetFileNameWithoutExtension(s_buildScenes[index]); return true; }
            if (s_buildScenes.Count == 0) return true;
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        internal static void ProcessPendingLoads()
        {
            while (s_pending.Count > 0)
            {
                var (name, mode, op) = s_pending[0];
                if (op != null && !op.allowSceneActivation) return;
                s_pending.RemoveAt(0);
                Load(name, mode);
                op?.Complete();
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            var scene = NewRecord(name);
            if (mode == LoadSceneMode.Additive)
            {
                s_loaded.Add(scene);
                Raise(sceneLoaded, new Scene(scene), mode);
                return;
            }
            List<SceneRecord> old = s_loaded.ToList();
            foreach (GameObject go in EngineLoop.s_gameObjects.ToArray())
                if (!go.m_destroyed && go.m_transform.m_parent is null && old.Contains(go.m_scene)) go.DestroyTree();
            SceneRecord previous = s_activeScene;
            s_loaded.Clear();
            s_loaded.Add(scene);
            s_activeScene = scene;
            foreach (SceneRecord r in old) Raise(sceneUnloaded, new Scene(r));
            Raise(activeSceneChanged, new Scene(previous), new Scene(scene));
            Raise(sceneLoaded, new Scene(scene), mode);
        }

        // Each handler in turn; one that throws is logged and the others still run.
        static void Raise(Delegate handlers, params object[] args)
        {
            if (handlers == null) return;
            foreach (Delegate h in handlers.GetInvocationList())
            {
                try { h.DynamicInvoke(args); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        internal static void Reset()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
            s_pending.Clear();
            s_buildScenes.Clear();
            s_loaded.Clear();
            s_activeScene = NewRecord("");
            s_loaded.Add(s_activeScene);
        }
    }
}
