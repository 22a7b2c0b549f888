/*
 * Holds camera settings as a ScriptableObject asset: background, size, bounds and clamping for the
 * main camera, plus margins, offset, lead power and a speed curve for the second camera.
 */
using UnityEngine;
using RenleTra;

namespace RenleTra
{
    public class CameraData : ScriptableObject
    {
        [Header("MainCamera")]
        public Color background;
        public float size;
        public float m_faceLead;
        public BoxCollider2D bounds;
        public bool m_clampEnabled;

        [Header("APCamera")]
        public float m_marginX = 1f;
        public float m_marginY = 2f;
        public Vector2 m_offset = Vector2.zero;
        public float m_faceLeadPower = 5f;
        /// <summary>
        /// Default curve runs from value 15 at key 0 to value 50 at key 15.
        /// </summary>
        public AnimationCurve m_speed = new AnimationCurve(new Keyframe(0f, 15f), new Keyframe(15f, 50f));
    }
}
