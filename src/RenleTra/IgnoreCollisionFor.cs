/*
 * Flags per actor kind; HoverHeroController reads forHoverHero to ignore collisions.
 */
using UnityEngine;

namespace RenleTra {
    public class IgnoreCollisionFor : MonoBehaviour
    {
        public bool forHero;
        public bool forHoverHero;
        public bool forEnemy;
        public bool forBoss;
    }
}
