/*
 * Defines the shared contract for talent assets. Each concrete talent stores its bought level
 * elsewhere and implements level access, save and load, apply, and per-frame regen. This base
 * class turns that level into data from the serialized levels array. A level is an index into
 * levels, -1 means nothing is bought, and ResetTalent clears the level before it removes the
 * effect.
 */
using System;
using UnityEngine;

namespace RenleTra
{
    public abstract class BaseTalent : ScriptableObject
    {
        /// <summary>
        /// One step of a talent, with localization keys for the UI and up to five numbers whose
        /// meaning depends on the concrete talent.
        /// </summary>
        [Serializable]
        public class TalentLevel
        {
            public string description_id;
            public Sprite talentImage;
            public Color imgColor;
            public string talentName_id;

            public float baseModValue;
            public float modValue2;
            public float modValue3;
            public float modValue4;
            public float modValue5;

            public string TalentName
            {
                get { return LocalizManager.Instance.GetLocalizedValue(talentName_id); }
            }

            public string Description
            {
                get { return LocalizManager.Instance.GetLocalizedValue(description_id); }
            }
        }

        public TalentLevel[] levels;

        public abstract void OpenLevel(int level);
        public abstract int GetCurLevel();
        public abstract void Save();
        public abstract void LoadTalent();

        public abstract void ApplyTalent(bool reset = false);
        public abstract void UpdateRegenTalent();

        public bool ValidLevel(int l)
        {
            return l >= 0 && l < levels.Length;
        }

        /// <summary>
        /// True while a next level exists: with 3 entries, levels -1, 0 and 1 can still buy, but
        /// level 2 cannot.
        /// </summary>
        public bool CanBuyLevel()
        {
            return GetCurLevel() < (levels.Length - 1);
        }

        public virtual TalentLevel GetCurTalentLevel()
        {
            if (ValidLevel(GetCurLevel()))
            {
                return levels[GetCurLevel()];
            }

            return null;
        }

        public TalentLevel GetNextTalentLevel()
        {
            if (ValidLevel(GetCurLevel() + 1))
            {
                return levels[GetCurLevel() + 1];
            }

            return null;
        }

        public virtual string GetInfo()
        {
            return string.Format("{0} level:{1}", name, GetCurLevel());
        }

        /// <summary>
        /// Returns 0 for the unbought level -1 instead of indexing; unlike GetCurTalentLevel, a
        /// level at or beyond levels.Length is not range-checked here.
        /// </summary>
        public float GetCurModValue()
        {
            var curLevel = GetCurLevel();
            if (curLevel < 0)
            {
                return 0f;
            }

            return levels[curLevel].baseModValue;
        }

        public float GetCurModValue2()
        {
            var curLevel = GetCurLevel();
            if (curLevel < 0)
            {
                return 0f;
            }

            return levels[curLevel].modValue2;
        }

        public float GetCurModValue3()
        {
            var curLevel = GetCurLevel();
            if (curLevel < 0)
            {
                return 0f;
            }

            return levels[curLevel].modValue3;
        }

        public float GetCurModValue4()
        {
            var curLevel = GetCurLevel();
            if (curLevel < 0)
            {
                return 0f;
            }

            return levels[curLevel].modValue4;
        }

        public float GetCurModValue5()
        {
            var curLevel = GetCurLevel();
            if (curLevel < 0)
            {
                return 0f;
            }

            return levels[curLevel].modValue5;
        }

        /// <summary>
        /// The level is cleared before ApplyTalent(true) so that the stored level and the removed
        /// effect agree.
        /// </summary>
        public virtual void ResetTalent()
        {
            OpenLevel(-1);
            ApplyTalent(true);
        }
    }
}
