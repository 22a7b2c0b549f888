/*
 * Base for components that are told an object's current and maximum health.
 */
using UnityEngine;

namespace RenleTra
{
    public abstract class Damaged : MonoBehaviour
    {
        public abstract void ChangeHP(float hp, float maxHp);
    }
}
