// Stand-in for Unity's GameObject (the Unity engine is not here): components, tag, layer, active state with Awake/OnEnable/OnDisable, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public enum PrimitiveType { Cube = 3 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal string m_tag = "Untagged";
        internal int m_layer;
        internal bool m_activeSelf = true;
        internal SceneRecord m_scene;   // read on root objects only: the scene the hierarchy belongs to

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            m_transform = new Transform();
            AttachComponent(m_transform);
            m_scene = SceneManager.s_activeScene;
            EngineLoop.s_gameObjects.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;

        public string tag
        {
            get => m_tag;
            // Any string is accepted, and null or empty becomes Untagged. Unity throws a
            // UnityException for a tag not defined in the Tag Manager.
            set => m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        /// <summary>
        /// This stub only compares strings. Unity also logs an error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string tag) => m_tag == tag;

        public int layer
        {
            get => m_layer;
            // Any int is stored here. Unity rejects a value outside 0 to 31 with a logged error.
            set => m_layer = value;
        }

        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t is not null; t = t.m_parent)
                    if (!t.m_gameObject.m_activeSelf) return false;
                return true;
            }
        }

        internal GameObject Root
        {
            get
            {
                Transform t = m_transform;
                while (t.m_parent is not null) t = t.m_parent;
                return t.m_gameObject;
            }
        }

        // A prefab built by the host (EngineLoop.NewPrefab) or anything under one: no lifecycle, not found by Find.
        internal bool IsAsset => Root.m_scene?.isAsset == true;

        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            bool now = activeInHierarchy;
            if (was == now || IsAsset) return;
            if (now) ActivateTree();
            else DeactivateTree();
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType.IsInterface)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (m_transform.GetType() == componentType) return m_transform;
                if (componentType == typeof(Transform)) return null;
                var t = (Transform)Serialization.Create(componentType);
                ReplaceTransform(t);
                return t;
            }
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
            {
                Debug.LogWarning("Can't add component '" + componentType.Name + "' to " + name + " because such a component is already added to the game object!");
                return null;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);

            var c = (Component)Serialization.Create(componentType);
            AttachComponent(c);
            if (c is MonoBehaviour mb && activeInHierarchy && !IsAsset)
            {
                mb.CallAwake();
                if (mb.m_enabled && activeInHierarchy && !mb.m_destroyed) mb.CallOnEnable();
            }
            return c;
        }

        // Adds the component to this object without any lifecycle call.
        internal void AttachComponent(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is MonoBehaviour mb) EngineLoop.s_behaviours.Add(mb);
        }

        // AddComponent<RectTransform>: the new Transform takes over parent, children and local values.
        internal void ReplaceTransform(Transform t)
        {
            Transform old = m_transform;
            t.m_gameObject = this;
            t.TakeOver(old);
            m_components[m_components.IndexOf(old)] = t;
            m_transform = t;
            old.m_destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
                if (c is T t && !c.m_destroyed) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>() => m_components.Where(c => c is T && !c.m_destroyed).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (Component c in InChildren(includeInactive))
                if (c is T t) return t;
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => InChildren(includeInactive).OfType<T>().ToArray();

        public T GetComponentInParent<T>()
        {
            foreach (Component c in InParents())
                if (c is T t) return t;
            return default(T);
        }

        public Component GetComponentInParent(Type type) => InParents().FirstOrDefault(type.IsInstanceOfType);

        // Components of this object and its descendants, depth first; inactive objects only when asked.
        IEnumerable<Component> InChildren(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (Component c in m_components.ToArray())
                if (!c.m_destroyed) yield return c;
            foreach (Transform child in m_transform.m_children.ToArray())
                foreach (Component c in child.m_gameObject.InChildren(includeInactive))
                    yield return c;
        }

        IEnumerable<Component> InParents()
        {
            for (Transform t = m_transform; t is not null; t = t.m_parent)
            {
                GameObject go = t.m_gameObject;
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_components.ToArray())
                    if (!c.m_destroyed) yield return c;
            }
        }

        // ---- find ----

        // Active GameObjects of loaded scenes (assets excluded), in creation order.
        internal static IEnumerable<GameObject> Live()
        {
            foreach (GameObject go in EngineLoop.s_gameObjects.ToArray())
                if (!go.m_destroyed && go.activeInHierarchy && !go.IsAsset) yield return go;
        }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (!name.Contains("/")) return Live().FirstOrDefault(go => go.name == name);
            bool rooted = name.StartsWith("/");
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            if (slash < 0) return Live().FirstOrDefault(go => go.name == path && (!rooted || go.m_transform.m_parent is null));
            string first = path.Substring(0, slash), rest = path.Substring(slash + 1);
            foreach (GameObject go in Live())
            {
                if (go.name != first || (rooted && go.m_transform.m_parent is not null)) continue;
                Transform t = go.m_transform.Find(rest);
                if (t is not null && t.m_gameObject.activeInHierarchy) return t.m_gameObject;
            }
            return null;
        }

        /// <summary>
        /// Gives null for a tag that is not defined, where Unity throws a UnityException. The same
        /// holds for FindGameObjectsWithTag below.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Live().FirstOrDefault(go => go.m_tag == tag);

        public static GameObject[] FindGameObjectsWithTag(string tag) => Live().Where(go => go.m_tag == tag).ToArray();

        /// <summary>
        /// Makes a bare GameObject named after the type, with none of the mesh, renderer or
        /// collider that Unity adds. Cube is the only primitive type here.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) => new GameObject(type.ToString());

        // ---- messages ----

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Messages.Send(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- lifecycle ----

        // The object became active in the hierarchy: Awake (first time) and OnEnable, down the hierarchy.
        internal void ActivateTree()
        {
            foreach (Component c in m_components.ToArray())
            {
                if (!activeInHierarchy || m_destroyed) return;
                if (c is MonoBehaviour mb && !mb.m_destroyed)
                {
                    if (!mb.m_awoken) mb.CallAwake();
                    if (mb.m_enabled && !mb.m_enableCalled && !mb.m_destroyed && activeInHierarchy) mb.CallOnEnable();
                }
            }
            foreach (Transform child in m_transform.m_children.ToArray())
                if (child.m_gameObject.m_activeSelf && activeInHierarchy) child.m_gameObject.ActivateTree();
        }

        // The object became inactive in the hierarchy: OnDisable, and its coroutines and invokes stop.
        internal void DeactivateTree()
        {
            foreach (Component c in m_components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    if (mb.m_enableCalled) mb.CallOnDisable();
                    mb.StopEverything();
                }
            foreach (Transform child in m_transform.m_children.ToArray())
                if (child.m_gameObject.m_activeSelf) child.m_gameObject.DeactivateTree();
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.m_transform.m_children) Collect(child.m_gameObject, into);
        }

        internal void DestroyTree()
        {
            if (m_destroyed) return;
            var all = new List<GameObject>();
            Collect(this, all);
            var behaviours = all.SelectMany(g => g.m_components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour mb in behaviours)
                if (mb.m_enableCalled && !mb.m_destroyed) mb.CallOnDisable();
            foreach (MonoBehaviour mb in behaviours) mb.StopEverything();
            foreach (MonoBehaviour mb in behaviours)
                if (mb.m_awoken && !mb.m_destroyed) mb.CallOnDestroy();

            m_transform.Detach();
            all.Clear();
            Collect(this, all);
            foreach (GameObject g in all)
            {
                g.m_destroyed = true;
                foreach (Component c in g.m_components)
                {
                    c.m_destroyed = true;
                    if (c is MonoBehaviour mb) mb.StopEverything();
                }
            }
            EngineLoop.s_gameObjects.RemoveAll(g => g.m_destroyed);
            EngineLoop.s_behaviours.RemoveAll(b => b.m_destroyed);
        }

        internal void DestroyComponent(Component c)
        {
            if (c.m_destroyed || !m_components.Contains(c)) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.m_enableCalled) mb.CallOnDisable();
                mb.StopEverything();
                if (mb.m_awoken && !mb.m_destroyed) mb.CallOnDestroy();
                EngineLoop.s_behaviours.Remove(mb);
            }
            m_components.Remove(c);
            c.m_destroyed = true;
        }
    }
}
