// Stand-in for Unity's Object (the Unity engine is not here): names, Unity's null rule for destroyed objects, Destroy, Instantiate (a deep copy) and FindObjectsOfType.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        internal int m_id = NextId();
        internal bool m_destroyed;
        string m_name = "";

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => m_name;
        internal virtual void SetName(string value) => m_name = value;

        internal static int NextId() => ++s_nextId;

        public override string ToString() => m_destroyed ? "null" : name + " (" + GetType().FullName + ")";

        // Unity's null rule: a destroyed Object compares equal to null and is false as a bool.
        static bool IsNull(Object o) => o is null || o.m_destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => !IsNull(exists);

        /// <summary>
        /// Compares references only, unlike Unity, where Equals follows the same null rule as ==,
        /// so a destroyed Object there equals null; in this stub x.Equals(null) stays false after x
        /// is destroyed.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => m_id;

        // ---- Destroy ----

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        /// <summary>Destroys obj at the end of the current frame, or t seconds (scaled time) from now.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (obj is Transform tr)
            {
                Debug.LogError("Can't destroy Transform component of '" + tr.gameObject.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            if (IsAssetObject(obj)) return;
            EngineLoop.QueueDestroy(obj, t);
        }

        // A prefab built by the host is an asset: Unity refuses to destroy it (except DestroyImmediate(obj, true)).
        static bool IsAssetObject(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go is null || !go.IsAsset) return false;
            Debug.LogError("Destroying assets is not permitted to avoid data loss.\nIf you really want to remove an asset use DestroyImmediate (theObject, true);");
            return true;
        }

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            if (obj is Transform tr)
            {
                Debug.LogError("Can't destroy Transform component of '" + tr.gameObject.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            if (!allowDestroyingAssets && IsAssetObject(obj)) return;
            DestroyNow(obj);
        }

        // Runs the destruction: OnDisable then OnDestroy, detach, and mark destroyed.
        internal static void DestroyNow(Object obj)
        {
            if (IsNull(obj)) return;
            switch (obj)
            {
                case GameObject go: go.DestroyTree(); break;
                case Component c: c.gameObject?.DestroyComponent(c); c.m_destroyed = true; break;
                case ScriptableObject so: so.DestroySelf(); break;
                default: obj.m_destroyed = true; break;
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (IsNull(go)) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            if (!go.IsAsset) go.m_scene = SceneManager.s_dontDestroyScene;
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) => LiveObjects(type).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => LiveObjects(typeof(T)).Cast<T>().ToArray();

        /// <summary>The array's element type is <paramref name="type"/>, so `as T[]` works on the result as in Unity.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = LiveObjects(type).ToList();
            Array typed = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) typed.SetValue(found[i], i);
            return (Object[])typed;
        }

        // Active GameObjects of loaded scenes and their components (enabled ones for Behaviours); assets excluded.
        static IEnumerable<Object> LiveObjects(Type type)
        {
            foreach (GameObject go in EngineLoop.s_gameObjects.ToArray())
            {
                if (go.m_destroyed || !go.activeInHierarchy || go.IsAsset) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_components.ToArray())
                {
                    if (c.m_destroyed || !type.IsInstanceOfType(c)) continue;
                    if (c is Behaviour b && !b.enabled) continue;
                    yield return c;
                }
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(ScriptableObject)))
                foreach (ScriptableObject so in EngineLoop.s_scriptableObjects.ToArray())
                    if (!so.m_destroyed && type.IsInstanceOfType(so)) yield return so;
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, position, rotation);

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
    }

    // Unity's serialization rules, shared by Instantiate and JsonUtility.
    internal static class Serialization
    {
        internal static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        // Types whose own fields are engine internals, never copied.
        static readonly HashSet<Type> s_coreTypes = new HashSet<Type>
        {
            typeof(Object), typeof(GameObject), typeof(Component), typeof(Transform), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject)
        };

        internal static bool IsCore(Type t) => t == null || t == typeof(object) || t == typeof(ValueType) || s_coreTypes.Contains(t);

        static bool IsSystem(Type t) => t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System");

        static bool NotSerialized(FieldInfo f) => f.IsDefined(typeof(NonSerializedAttribute), false);

        // A field Unity serializes: public or [SerializeField], not static, readonly, const or [NonSerialized].
        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || NotSerialized(f)) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
            return IsSerializableType(f.FieldType);
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || t.IsPointer) return false;
            if (t.Assembly == EngineAssembly && t.IsValueType) return true;   // Unity's own structs (Vector3, Color, Rect...)
            return t.IsDefined(typeof(SerializableAttribute), false) && !IsSystem(t);   // [Serializable] classes: the game's, AnimationCurve, UnityEvent...
        }

        static bool IsElement(Type e) => !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(e);

        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        // The fields Instantiate copies: every instance field of engine (stand-in) types, the serialized ones of the game's types.
        internal static FieldInfo[] CopiedFields(Type type)
        {
            lock (s_fields)
            {
                if (s_fields.TryGetValue(type, out FieldInfo[] cached)) return cached;
                var list = new List<FieldInfo>();
                for (Type t = type; !IsCore(t); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (t.Assembly == EngineAssembly ? !NotSerialized(f) && !f.IsLiteral : IsSerializedField(f)) list.Add(f);
                return s_fields[type] = list.ToArray();
            }
        }

        // The fields JsonUtility reads and writes: the serialized ones, base classes first.
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; !IsCore(t); t = t.BaseType) chain.Insert(0, t);
            var list = new List<FieldInfo>();
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerializedField(f)) list.Add(f);
            return list;
        }

        static readonly Dictionary<Type, bool> s_plain = new Dictionary<Type, bool>();

        // A struct with no reference inside: its boxed value can be copied as is.
        static bool IsPlainStruct(Type t)
        {
            lock (s_plain)
            {
                if (s_plain.TryGetValue(t, out bool plain)) return plain;
                s_plain[t] = true; // guards recursion
                plain = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                         .All(f => f.FieldType.IsPrimitive || f.FieldType.IsEnum || (f.FieldType.IsValueType && IsPlainStruct(f.FieldType)));
                return s_plain[t] = plain;
            }
        }

        internal static object Create(Type t)
        {
            object o;
            try { o = Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { o = RuntimeHelpers.GetUninitializedObject(t); }
            if (o is Object obj && obj.m_id == 0) obj.m_id = Object.NextId();
            if (t.Assembly != EngineAssembly) FillNulls(o, 0);
            return o;
        }

        // As Unity's serializer leaves them: serialized strings, arrays, lists and [Serializable] classes are never null.
        static void FillNulls(object o, int depth)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in SerializedFields(o.GetType()))
            {
                Type ft = f.FieldType;
                if (f.GetValue(o) != null || typeof(Object).IsAssignableFrom(ft)) continue;
                object v = ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft, true);
                if (!ft.IsArray && ft != typeof(string) && !(v is System.Collections.IList)) FillNulls(v, depth + 1);
                f.SetValue(o, v);
            }
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in CopiedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        // A deep copy of a field's value; Unity Objects are pointed at their copy when they were copied, else kept.
        internal static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal || v is Type || v is MemberInfo) return v;
            if (v is Delegate d) return RemapDelegate(d, map);
            if (t.IsValueType)
            {
                if (IsPlainStruct(t)) return v;
                object box = Activator.CreateInstance(t);
                CopyFields(v, box, map);
                return box;
            }
            if (map.TryGetValue(v, out object done)) return done;
            if (v is Array arr)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                map[v] = copy;
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
                return copy;
            }
            if (IsSystem(t))
            {
                // Collections are rebuilt item by item; other system objects are shared.
                if (v is System.Collections.IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    var copy = (System.Collections.IDictionary)Activator.CreateInstance(t);
                    map[v] = copy;
                    foreach (System.Collections.DictionaryEntry e in dict) copy[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
                    return copy;
                }
                MethodInfo add = t.GetMethods().FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1);
                if (v is System.Collections.IEnumerable items && add != null && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    object copy = Activator.CreateInstance(t);
                    map[v] = copy;
                    foreach (object item in items) add.Invoke(copy, new[] { CopyValue(item, map) });
                    return copy;
                }
                return v;
            }
            if (!t.IsDefined(typeof(SerializableAttribute), false)) return v;   // not a serialized kind: shared, not copied
            object obj = Create(t);
            map[v] = obj;
            CopyFields(v, obj, map);
            return obj;
        }

        static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate part in d.GetInvocationList())
            {
                Delegate one = part;
                if (part.Target is Object target && map.TryGetValue(target, out object copy))
                    one = Delegate.CreateDelegate(part.GetType(), copy, part.Method);
                result = Delegate.Combine(result, one);
            }
            return result;
        }
    }

    // Instantiate: the copy of a GameObject hierarchy (or a ScriptableObject / other asset), as Unity makes it.
    internal static class Cloner
    {
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original is null || original.m_destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                Object copy = (Object)Serialization.Create(original.GetType());
                map[original] = copy;
                Serialization.CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) so.Register();
                return copy;
            }

            var pairs = new List<(Component src, Component dst)>();
            GameObject root = CloneTree(source, map, pairs);
            foreach (var (src, dst) in pairs)
            {
                Serialization.CopyFields(src, dst, map);
                if (src is Behaviour sb) ((Behaviour)dst).m_enabled = sb.m_enabled;
            }
            root.name = source.name + "(Clone)";

            Transform st = source.transform, rt = root.transform;
            rt.m_localPosition = position ?? st.position;
            rt.m_localRotation = rotation ?? st.rotation;
            rt.m_localScale = st.m_localScale;
            if (root.activeInHierarchy && !root.IsAsset) root.ActivateTree();
            return original is Component c ? (Object)map[c] : root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name) { m_tag = src.m_tag, m_layer = src.m_layer, m_activeSelf = src.m_activeSelf };
            map[src] = dst;
            Transform st = src.transform;
            if (st.GetType() != typeof(Transform)) dst.ReplaceTransform((Transform)Serialization.Create(st.GetType()));
            Transform dt = dst.transform;
            dt.m_localPosition = st.m_localPosition;
            dt.m_localRotation = st.m_localRotation;
            dt.m_localScale = st.m_localScale;
            map[st] = dt;
            pairs.Add((st, dt));
            foreach (Component c in src.m_components.ToArray())
            {
                if (c is Transform || c.m_destroyed) continue;
                var copy = (Component)Serialization.Create(c.GetType());
                dst.AttachComponent(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in st.m_children.ToArray())
                if (!child.m_destroyed) CloneTree(child.gameObject, map, pairs).transform.AttachTo(dt);
            return dst;
        }
    }
}
