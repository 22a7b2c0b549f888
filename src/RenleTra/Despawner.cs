/*
 * Controls how OnlyFading objects start and end.
 */
using UnityEngine;



namespace RenleTra
{
    public class Despawner : OnlyFading
    {
        public bool useObjectPool = true;

        /// <summary>
        /// Returns false when pooling is on and TrashManRecycleBin.Allocated is set, or when
        /// _isDrop is set while the game is paused.
        /// </summary>
        protected override bool InitOnEnable()
        {
            if (useObjectPool && TrashManRecycleBin.Allocated)
            {
                return false;
            }

            if (_isDrop && Singleton<GameSettings>.Instance.IsPause)
                return false;
            return true;
        }

        protected override void DestroyObj()
        {
            // Pooled objects go back to TrashMan. Others are destroyed.
            if (useObjectPool)
            {
                TrashMan.despawn(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }


    }
}
