// Stand-in for Unity's Rigidbody2D (the Unity engine is not here): velocity, forces and torque integrated by Physics2D.Simulate each fixed step; no solver.
using System;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
        /// <summary>Degrees per second about z.</summary>
        public float angularVelocity;
        public float drag;
        public float angularDrag = 0.05f;
        public float gravityScale = 1f;
        public bool isKinematic;
        public CollisionDetectionMode2D collisionDetectionMode = CollisionDetectionMode2D.Discrete;

        float _mass = 1f;
        Vector2 _force;
        float _torque;
        float _angle; // last known z angle, unwrapped (Unity's rotation is not kept within 0..360)

        public float mass
        {
            get => _mass;
            set => _mass = Math.Max(value, 0.0001f);
        }

        /// <summary>The body's z angle in degrees, read from and written to the transform.</summary>
        public float rotation
        {
            get
            {
                Vector3 right = transform.rotation * new Vector3(1f, 0f, 0f);
                float z = (float)(Math.Atan2(right.y, right.x) * 180.0 / Math.PI);
                _angle += WrapDegrees(z - _angle);
                return _angle;
            }
            set
            {
                _angle = value;
                transform.rotation = Quaternion.Euler(0f, 0f, value);
            }
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse)
            {
                if (!isKinematic) velocity += force / _mass;
            }
            else _force += force;
        }

        /// <summary>A force given in the body's local axes.</summary>
        public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode = ForceMode2D.Force)
        {
            AddForce(GetRelativeVector(relativeForce), mode);
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse)
            {
                if (!isKinematic) angularVelocity += torque / Inertia() * Mathf.Rad2Deg;
            }
            else _torque += torque;
        }

        /// <summary>A local-space vector turned into world space by the body's rotation.</summary>
        public Vector2 GetRelativeVector(Vector2 relativeVector)
        {
            return transform.rotation * new Vector3(relativeVector.x, relativeVector.y, 0f);
        }

        // Moment of inertia about the body's position from its colliders' shapes (area-weighted), times mass.
        float Inertia()
        {
            float area = 0f, sum = 0f;
            Vector2 origin = transform.position;
            foreach (Collider2D c in GetComponentsInChildren<Collider2D>())
            {
                if (!c.enabled || !ReferenceEquals(c.attachedRigidbody, this)) continue;
                Shape2D s = c.WorldShape();
                Vector2 size = s.max - s.min;
                float a, k; // area and inertia per unit mass about the shape's centre
                if (s.isCircle) { a = Mathf.PI * s.radius * s.radius; k = s.radius * s.radius / 2f; }
                else { a = size.x * size.y; k = (size.x * size.x + size.y * size.y) / 12f; }
                Vector2 centre = (s.min + s.max) / 2f;
                area += a;
                sum += a * (k + (centre - origin).sqrMagnitude);
            }
            float perMass = area > 0f ? sum / area : 1f;
            return Math.Max(_mass * perMass, 0.0001f);
        }

        internal struct Pose { public Vector3 position; public Quaternion rotation; public float angle; }

        // Advances velocity from the forces of this step and clears them; returns the pose the body reaches.
        internal Pose Integrate(float step)
        {
            if (!isKinematic)
            {
                velocity += (_force / _mass + Physics2D.gravity * gravityScale) * step;
                velocity *= 1f / (1f + drag * step);
                if (_torque != 0f) angularVelocity += _torque / Inertia() * Mathf.Rad2Deg * step;
                angularVelocity *= 1f / (1f + angularDrag * step);
            }
            _force = Vector2.zero;
            _torque = 0f;

            float turn = angularVelocity * step;
            Vector3 move = new Vector3(velocity.x * step, velocity.y * step, 0f);
            return new Pose
            {
                position = transform.position + move,
                rotation = Quaternion.Euler(0f, 0f, turn) * transform.rotation,
                angle = rotation + turn,
            };
        }

        internal void Apply(Pose pose)
        {
            if (!transform.position.Equals(pose.position)) transform.position = pose.position;
            if (!transform.rotation.Equals(pose.rotation)) transform.rotation = pose.rotation;
            _angle = pose.angle;
        }

        static float WrapDegrees(float d)
        {
            d %= 360f;
            if (d > 180f) d -= 360f;
            else if (d < -180f) d += 360f;
            return d;
        }
    }
}
