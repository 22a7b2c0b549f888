/*
 * A SpaceHeroController variant that uses continuous collision detection. After first touching a
 * collider flagged forHoverHero, it stops colliding with it. Ramming is limited to Enemy-tagged
 * objects whose names are not listed in taranIgnoreNames.
 */
using UnityEngine;

namespace RenleTra
{
    public class HoverHeroController : SpaceHeroController
    {
        public string[] taranIgnoreNames;

        protected override void InitInStart()
        {
            GetComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            base.InitInStart();
        }

        /// <summary>
        /// The base handler still runs for the first contact. After that, every child collider of
        /// the hero ignores the flagged collider.
        /// </summary>
        public override void OnCollisionEnter2D(Collision2D coll)
        {
            base.OnCollisionEnter2D(coll);
            var ic = coll.collider.GetComponent<IgnoreCollisionFor>();
            if (ic != null && ic.forHoverHero)
            {
                var cols = GetComponentsInChildren<Collider2D>();
                foreach (var col in cols)
                {
                    Physics2D.IgnoreCollision(col, coll.collider, true);
                }
            }
        }

        /// <summary>
        /// Names must match exactly, and taranIgnoreNames must not be null, since Array.IndexOf
        /// throws on a null array.
        /// </summary>
        public override bool CanPressObject(GameObject other)
        {
            int index = System.Array.IndexOf(taranIgnoreNames, other.name);
            if(index >= 0) return false;
            return other.CompareTag("Enemy");
        }
  
    }
}
