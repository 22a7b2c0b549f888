// Stand-in for Unity's Transform (the Unity engine is not here): parent/children and local/world position, rotation, scale.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Only Self is declared; Rotate treats any other value as world space, the role Unity's
    /// Space.World (0) plays.
    /// </summary>
    public enum Space { Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        protected internal Transform() { }

        // ---- hierarchy ----

        public Transform parent
        {
            get => m_parent;
            set => SetParent(value, true);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p is not null && p.m_destroyed) p = null;
            if (ReferenceEquals(p, m_parent)) return;
            if (p is not null && p.IsChildOf(this))
            {
                Debug.LogError("Cannot set the parent of '" + name + "' to one of its own children.");
                return;
            }
            GameObject go = m_gameObject;
            bool wasLive = go.activeInHierarchy && !go.IsAsset;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            SceneRecord scene = go.Root.m_scene;

            Detach();
            if (p is null) go.m_scene = scene;
            else AttachTo(p);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                SetLossyScale(ws);
            }

            // Moving under an inactive object (or into a prefab) sends OnDisable; the reverse, Awake/OnEnable.
            bool nowLive = go.activeInHierarchy && !go.IsAsset;
            if (wasLive == nowLive) return;
            if (nowLive) go.ActivateTree();
            else go.DeactivateTree();
        }

        internal void AttachTo(Transform p)
        {
            m_parent = p;
            p.m_children.Add(this);
        }

        internal void Detach()
        {
            m_parent?.m_children.Remove(this);
            m_parent = null;
        }

        // A new Transform (e.g. a RectTransform) replaces the old one in the hierarchy.
        internal void TakeOver(Transform old)
        {
            m_localPosition = old.m_localPosition;
            m_localRotation = old.m_localRotation;
            m_localScale = old.m_localScale;
            m_parent = old.m_parent;
            if (m_parent is not null) m_parent.m_children[m_parent.m_children.IndexOf(old)] = this;
            m_children.AddRange(old.m_children);
            foreach (Transform child in m_children) child.m_parent = this;
            old.m_children.Clear();
            old.m_parent = null;
        }

        public int childCount => m_children.Count;

        public Transform GetChild(int index) => m_children[index];

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t is not null; t = t.m_parent)
                if (ReferenceEquals(t, parent)) return true;
            return false;
        }

        /// <summary>A direct child by name, or a path of names "a/b/c" under this transform; inactive children too.</summary>
        public Transform Find(string n)
        {
            if (n == null) return null;
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform child in current.m_children)
                    if (child.name == part) { next = child; break; }
                if (next is null) return null;
                current = next;
            }
            return current;
        }

        public Transform FindChild(string n) => Find(n);

        /// <summary>
        /// A root transform gives 0 here, while Unity gives its place among the scene's root
        /// objects.
        /// </summary>
        public int GetSiblingIndex() => m_parent is null ? 0 : m_parent.m_children.IndexOf(this);

        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();

        // ---- local and world values ----

        public Vector3 localPosition
        {
            get => m_localPosition;
            set => m_localPosition = value;
        }

        public Quaternion localRotation
        {
            get => m_localRotation;
            set => m_localRotation = value;
        }

        public Vector3 localScale
        {
            get => m_localScale;
            set => m_localScale = value;
        }

        public Vector3 position
        {
            get => m_parent is null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => m_localPosition = m_parent is null ? value : m_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_parent is null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = m_parent is null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        /// <summary>
        /// Multiplies local scales up the chain and ignores rotation, so under a rotated, unevenly
        /// scaled parent it differs from Unity, which derives it from the world matrix.
        /// </summary>
        public Vector3 lossyScale => m_parent is null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

        internal void SetLossyScale(Vector3 world)
        {
            if (m_parent is null) { m_localScale = world; return; }
            Vector3 ps = m_parent.lossyScale;
            m_localScale = new Vector3(ps.x != 0 ? world.x / ps.x : m_localScale.x, ps.y != 0 ? world.y / ps.y : m_localScale.y, ps.z != 0 ? world.z / ps.z : m_localScale.z);
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => m_localRotation.eulerAngles;
            set => m_localRotation = Quaternion.Euler(value);
        }

        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = FromTo(Vector3.right, value);
        }

        public Vector3 up
        {
            get => rotation * Vector3.up;
            set => rotation = FromTo(Vector3.up, value);
        }

        // The shortest rotation taking direction a to direction b.
        static Quaternion FromTo(Vector3 a, Vector3 b)
        {
            a = a.normalized;
            b = b.normalized;
            float dot = Vector3.Dot(a, b);
            if (dot > 0.999999f) return Quaternion.identity;
            if (dot < -0.999999f)
            {
                Vector3 axis = Vector3.Cross(Vector3.right, a);
                if (axis.sqrMagnitude < 1e-6f) axis = Vector3.Cross(Vector3.up, a);
                return Quaternion.AngleAxis(180f, axis.normalized);
            }
            return Quaternion.AngleAxis((float)(Math.Acos(dot) * (180.0 / Math.PI)), Vector3.Cross(a, b).normalized);
        }

        // ---- moving ----

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) m_localRotation = m_localRotation * q;
            else rotation = q * rotation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);

        // ---- space conversions (the whole parent chain: translation, rotation, scale) ----

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, point);
            return m_parent is null ? p : m_parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = m_parent is null ? point : m_parent.InverseTransformPoint(point);
            return Unscale(Quaternion.Inverse(m_localRotation) * (p - m_localPosition), m_localScale);
        }

        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

        static Vector3 Unscale(Vector3 v, Vector3 s) =>
            new Vector3(s.x != 0 ? v.x / s.x : 0f, s.y != 0 ? v.y / s.y : 0f, s.z != 0 ? v.z / s.z : 0f);
    }
}
