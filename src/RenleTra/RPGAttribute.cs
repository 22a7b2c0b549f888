/*
 * Tracks one hero or upgrade stat. BaseValue is the raw base plus a flat mod. The current value is
 * kept between 0 and BaseValue plus the temporary buff by ApplyDamage and HealDamage. Changing the
 * buff re-clamps the current value. LevelUp takes a new base from the attribute table, and an
 * optional Slider shows the value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RenleTra
{

    //Hero and upgrades attributes 

    public class RPGAttribute
    {
        public ERPGAttributeType Type { get; private set; }

        private RPGAttributeTable valuesTable;
        private Slider valueBar;

        //heroParams
        private float baseValue;
        // cur state (includes modifiers )
        private float curValue;
        // buffs and debuffs 
        private float tempValue;

        /// <summary>
        /// A flat bonus added to baseValue in BaseValue, set through SetMod or SetModPercent.
        /// </summary>
        private float _mod;

        public float BaseValue
        {
            get { return baseValue + _mod; }
        }

        public float CurValue
        {
            get { return curValue; }
            set { curValue = value; }
        }

        /// <summary>
        /// Uses the raw base and ignores the mod; for example, base 200 at 15 percent gives 30.
        /// </summary>
        public float PercentBaseValue(float percent)
        {
            return baseValue * (percent / 100f);
        }

        /// <summary>
        /// The percentage is taken of the raw base; for example, base 100 at 20 percent gives a mod
        /// of 20, so BaseValue becomes 120.
        /// </summary>
        public void SetModPercent(float percent, bool heal = false)
        {
            SetMod(baseValue * (percent / 100f), heal);
        }

        public void SetMod(float modValue, bool heal = false)
        {
            // An unchanged mod returns early, so heal is ignored when the value is the same.
            if (_mod != modValue)
            {
                _mod = modValue;

                if (heal)
                {
                    HealFull();
                }
            }
        }
       
        public void SetBaseValue(float baseValue)
        {
            this.baseValue = baseValue;
            // Setting the base also refills the current value to the new cap.
            curValue = BaseValue + TempValue;
        }

        bool restoreByLevelUp = true;

        /// <summary>
        /// Starts at base 0 with no table, so LevelUp has no effect on this attribute.
        /// </summary>
        public RPGAttribute(ERPGAttributeType type, bool restoreByLevelUp) : this(type, 0.0f, restoreByLevelUp, null)
        {
        }

        public RPGAttribute(ERPGAttributeType type, float baseValue, bool restoreByLevelUp, RPGAttributeTable valuesTable)
        {
            Type = type;
            this.baseValue = baseValue;
            curValue = baseValue + TempValue;

            this.restoreByLevelUp = restoreByLevelUp;
            this.valuesTable = valuesTable;
            _mod = 0f;
        }

        public RPGAttribute(ERPGAttributeType type, bool restoreByLevelUp, RPGAttributeTable valuesTable)
        {
            Type = type;
            // valuesTable must not be null here, since its StartValue is read at once.
            baseValue = valuesTable.StartValue;
            curValue = baseValue + TempValue;

            this.restoreByLevelUp = restoreByLevelUp;
            this.valuesTable = valuesTable;

            _mod = 0f;
        }

        public void HealFull()
        {
            curValue = BaseValue + TempValue;
        }

        /// <summary>
        /// Runs only when iterated as a coroutine. After the delay it lowers the buff by val,
        /// stopping at 0; for example, a buff of 5 with val 8 ends at 0.
        /// </summary>
        public IEnumerator Debuff(int val, float delay)
        {
            yield return new WaitForSeconds(delay);
            if (TempValue - val < 0)
            {
                TempValue = 0;
            }
            else
            {
                TempValue -= val;
            }
        }

        public float TempValue
        {
            get { return tempValue; }
            set
            {
                tempValue = value;
                // Healing by 0 re-clamps the current value to the new cap; raising the buff does
                // not raise the current value.
                HealDamage(0);
            }
        }

        /// <summary>
        /// Raises only the cap; the current value grows only when healed.
        /// </summary>
        public void Buff(int val)
        {
            TempValue += val;
        }

        public void ApplyDamage(float val)
        {
            curValue -= val;
            if (curValue < 0)
            {
                curValue = 0;
            }
        }

        public void HealDamage(float val)
        {
            curValue += val;
            // For example, BaseValue 100, buff 10 and current 105 healed by 20 ends at 110.
            if (curValue > BaseValue + tempValue)
            {
                curValue = BaseValue + tempValue;
            }
        }

        //When hero upgrades his level - we upgrade params for each Attribute
        public void LevelUp(int level)
        {
            // The level must be below LevelsCount, and a table value of 0 is skipped.
            if (valuesTable != null && level < valuesTable.LevelsCount)
            {
                float newBaseValue = valuesTable.GetValueByLevel(level);
                if (newBaseValue == 0f) //protect for old forms EV
                    return;

                baseValue = newBaseValue;

                // Refills to BaseValue, which includes the mod but not the buff.
                if (restoreByLevelUp)
                    CurValue = BaseValue;
            }
        }

        /// <summary>
        /// This is a float division, so a BaseValue of 0 gives Infinity or NaN rather than
        /// throwing.
        /// </summary>
        public float Percent01 { get { return CurValue / BaseValue; } }
        public float PercentValue { get { return Percent01 * 100; } }

        public void ShowBar(bool show, GameObject go)
        {
            if (valueBar != null)
            {
                CommonFuncs.ShowObject(valueBar.gameObject, show);
            }
        }

        public void UpdateBar(Vector3 actorPos, float height)
        {
            // The bar is updated only while its object is active.
            if (valueBar != null && valueBar.gameObject.activeSelf)
            {
                CommonFuncs.SetActorHPBarValues(valueBar, actorPos, CurValue, BaseValue, height);
            }
        }

        public void SetValueBar(Slider slider)
        {
            valueBar = slider;
        }

        public Slider GetValueBar()
        {
            return valueBar;
        }
    }
     
}
