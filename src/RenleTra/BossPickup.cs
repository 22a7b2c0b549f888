/*
 * A Pickup whose movement can be switched off through canMove, and which starts moving on enable
 * unless TrashManRecycleBin.Allocated is set.
 */
using UnityEngine;

namespace RenleTra
{
    public class BossPickup : Pickup
    {
        public bool canMove = true;

        public override bool CanMove()
        {
            return canMove;
        }

        void OnEnable()
        {
            if (TrashManRecycleBin.Allocated)
                return;

            SetMoving();
        }
    }

}
