/*
 * Swaps a SpriteRenderer's sprite by remaining health, choosing from a list of health-percent
 * thresholds. Awake saves the renderer's starting sprite and, if the last state has no sprite,
 * turns that state into a 100% state that shows the saved sprite. OnEnable puts the saved sprite
 * back unless TrashManRecycleBin.Allocated is set. ChangeHP turns health into a percent, and
 * GetSprite maps that percent to a state.
 */
using System;
using UnityEngine;

namespace RenleTra
{
    public class DamagedImage : Damaged
    {
        [Serializable]
        public class DamageState
        {
            public float hpPercent;
            public Sprite sprite;
        }

        public DamageState[] states;

        public SpriteRenderer spriteRenderer;

        Sprite sprite;
        Sprite saveSprite;

        void Awake()
        {
            if (spriteRenderer == null)
            {
                spriteRenderer = GetComponent<SpriteRenderer>();
            }

            if (spriteRenderer == null)
            {
                Debug.LogError("not finded SpriteRenderer");
                return;
            }

            sprite = spriteRenderer.sprite;
            saveSprite = sprite;

            if (states.Length > 0)
            {
                // Filling an empty last entry lets full health show the sprite the renderer
                // started with.
                DamageState dstate = states[states.Length - 1];
                if (dstate != null && dstate.sprite == null)
                {
                    dstate.hpPercent = 100.0f;
                    dstate.sprite = saveSprite;
                }
            }
        }

        void OnEnable()
        {
            if (TrashManRecycleBin.Allocated)
            {
                return;
            }

            if (spriteRenderer != null)
            {
                spriteRenderer.sprite = saveSprite;
            }
        }

        void Start()
        {

        }

        float GetPercent(float hp, float maxHp)
        {
            return hp / maxHp * 100.0f;
        }

        /// <summary>
        /// States must be in ascending hpPercent order: each state covers the range from the
        /// previous threshold up to its own, and the first state starts at 0. With thresholds 30
        /// and 100, a percent of 45 fails state 0 (0–30) and returns state 1. Both ends of a range
        /// are inclusive, so a percent equal to a threshold matches the lower state first. A
        /// percent above the last threshold, or an empty array, gives null.
        /// </summary>
        public Sprite GetSprite(float percent)
        {

            for (int i = 0; i < states.Length; ++i)
            {
                DamageState state = states[i];
                float left = 0.0f;
                float right = states[i].hpPercent;

                if (i > 0)
                {
                    left = states[i - 1].hpPercent;
                }

                if (percent >= left && percent <= right)
                {
                    return state.sprite;
                }
            }
            return null;
        }

        public override void ChangeHP(float hp, float maxHp)
        {
            float percent = GetPercent(hp, maxHp);

            Sprite newSprite = GetSprite(percent);

            // A null result leaves the shown sprite as it is.
            if (newSprite == null)
            {
                return;
            }

            // This compares against the sprite currently shown, so a rise back to the original
            // sprite's range shows it again.
            if (newSprite != spriteRenderer.sprite)
            {
                spriteRenderer.sprite = newSprite;
            }
        }
    }
}
