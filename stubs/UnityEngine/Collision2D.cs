// Stand-in for Unity's Collision2D (the Unity engine is not here): the other side of a contact, passed to OnCollisionEnter2D/Stay2D/Exit2D.
namespace UnityEngine
{
    public class Collision2D
    {
        /// <summary>The incoming (other) collider.</summary>
        public Collider2D collider { get; }

        /// <summary>The incoming GameObject: the other collider's rigidbody's object, or the collider's own when it has none.</summary>
        public GameObject gameObject { get; }

        internal Collision2D(Collider2D other, Rigidbody2D otherBody)
        {
            collider = other;
            gameObject = otherBody != null ? otherBody.gameObject : other.gameObject;
        }
    }
}
