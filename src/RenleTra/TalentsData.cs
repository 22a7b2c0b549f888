/*
 * Defines a self-contained talent record and an asset that lists such records with point
 * thresholds. A Talent holds its own opened flag, mod type and target attribute. ApplyTalent
 * routes its baseModValue to an HP or SPEED RPGAttribute as a flat or percent modifier, to the
 * global weapon fire-rate bonus, or to RageManager's RageCurLevel. REGEN_VALUE_IN_SEC talents
 * instead heal their attribute on a timer driven by UpdateRegenTalent, and nothing happens for an
 * unopened talent.
 */
using System;
using UnityEngine;

namespace RenleTra
{
    [Serializable]
    public class Talent
    {
        public enum ModType
        {
            ADD_VALUE,
            REGEN_VALUE_IN_SEC,
            ADD_PERCENT,
        }

        public enum AttributeParent
        {
            HERO,
            WEAPON
        }

        public enum AttributeType
        {
            HP,
            SPEED,
            FIRE_RATE,
            RAGE_LEVEL
        }
        
        public int					id;
        public int					parentId;
        public ModType				modType;
        public float				baseModValue;

        /// <summary>
        /// Seconds between heals for REGEN_VALUE_IN_SEC talents; GetInfo also shows it.
        /// </summary>
        public float				regenInterval;

        public AttributeParent		attributeParent;
        public AttributeType		attributeType;

        public Sprite				talentImage;
        public Color				imgColor;
        
        public string				talentName;
        [Multiline]
        public string				description;

        [Range(1, 10)]
        public int					talentLevel;
        public float				levelMultiplicator;

        /// <summary>
        /// Hidden from the Inspector; ApplyTalent and UpdateRegenTalent do nothing while it is
        /// false.
        /// </summary>
        [HideInInspector]
        public bool opened;

        private float _regenTime;

        /// <summary>
        /// Example: base 5, multiplicator 0.5 and level 4 give 5 * (0.5 * 4) = 10.
        /// </summary>
        public float ModValue
        {
            get { return baseModValue * (levelMultiplicator * talentLevel);}
        }

        public string GetInfo()
        {
            string result = string.Empty;
            // ADD_VALUE keeps the plain baseModValue text, while the other listed types replace
            // it.
            string modValue = baseModValue.ToString();
            
            switch (modType)
            {
                case ModType.ADD_VALUE:
                    break;

                case ModType.REGEN_VALUE_IN_SEC:
                    modValue = string.Format("{0} in {1} sec", baseModValue, regenInterval);
                    break;

                case ModType.ADD_PERCENT:

                    // FIRE_RATE shows the hero weapon's current rate rather than the talent's own
                    // value.
                    if (attributeType == AttributeType.FIRE_RATE)
                    {
                        HeroWeapon heroWeapon = GameManager.instance.hero.GetComponent<HeroWeapon>();
                        modValue = "FireRate: " + heroWeapon.GetCurWeaponFireRate();
                    }
                    else
                    {
                        var attr = GetRPGAttribute();
                        modValue = string.Format("attr: {0} percent: {1}", attr.BaseValue, attr.PercentBaseValue(baseModValue));
                    }

                    break;
            }

            result = string.Format("{0} level:{1} {2}", talentName, talentLevel, modValue);

            return result;
        }
        
        private void ApplyAttrMod(RPGAttribute attr, float modValue)
        {
            // regen ends up false only for an HP attribute while entering the bank; every other
            // attribute is applied with regen true.
            var regen = true;

            if (GameSettings.gameStatus == GameStatus.ENTER_TO_BANK)
            {
                regen = false;
            }

            if (attr.Type != ERPGAttributeType.HP)
            {
                regen = true;
            }

            switch (modType)
            {
                case ModType.ADD_VALUE:
                    attr.SetMod(modValue, regen);
                    break;

                // Regen talents set no modifier here; applying them only restarts their timer.
                case ModType.REGEN_VALUE_IN_SEC:
                    _regenTime = 0;
                    break;

                case ModType.ADD_PERCENT:
                    attr.SetModPercent(modValue, regen);
                    break;
            }
        }

        public void ApplyTalent(bool reset = false)
        {
            if (opened == false)
                return;

            // A reset sends 0 through the same path, so each target gets the value 0.
            var mod = baseModValue;

            if (reset)
            {
                mod = 0f;
            }

            switch (attributeType)
            {
                case AttributeType.HP:
                    var attrHP = GamerController.Session.AttributeByType(ERPGAttributeType.HP);
                    ApplyAttrMod(attrHP, mod);
                    break;

                case AttributeType.SPEED:
                    var attrSpeed = GamerController.Session.AttributeByType(ERPGAttributeType.SPEED);
                    ApplyAttrMod(attrSpeed, mod);
                    break;

                case AttributeType.FIRE_RATE:
                    Singleton<GameSettings>.Instance.heroWeaponFireRateBonus = mod;
                    break;

                case AttributeType.RAGE_LEVEL:
                    // The cast truncates toward zero, so a baseModValue of 2.7 sets level 2.
                    Singleton<RageManager>.Instance.RageCurLevel = (int)mod;
                    break;
            }
        }

        /// <summary>
        /// Has no effect on unopened talents, because ApplyTalent returns early for them.
        /// </summary>
        public void Reset()
        {
            ApplyTalent(true);
        }

        /// <summary>
        /// FIRE_RATE and RAGE_LEVEL have no RPG attribute and give null.
        /// </summary>
        private RPGAttribute GetRPGAttribute()
        {
            RPGAttribute result = null;
            switch (attributeType)
            {
                case AttributeType.HP:
                    result = GamerController.Session.AttributeByType(ERPGAttributeType.HP);
                    break;

                case AttributeType.SPEED:
                    result = GamerController.Session.AttributeByType(ERPGAttributeType.SPEED);
                    break;

                case AttributeType.FIRE_RATE:
                    break;

                default:
                    break;
            }

            return result;
        }

        private void UpdateAttrRegenMod(RPGAttribute attr)
        {
            attr.HealDamage(baseModValue);
        }
        
        public void UpdateRegenTalent()
        {
            if (opened && (modType == ModType.REGEN_VALUE_IN_SEC))
            {
                _regenTime += Time.deltaTime;
                // The test is strictly greater and the timer restarts at 0, so time past the
                // interval is dropped. With a regenInterval of 0, the heal fires on every frame
                // with a positive deltaTime.
                if (_regenTime > regenInterval)
                {
                    _regenTime = 0;

                    switch (attributeType)
                    {
                        // Heals by baseModValue rather than ModValue, so talentLevel and
                        // levelMultiplicator do not scale regeneration.
                        case AttributeType.HP:
                            var attrHP = GamerController.Session.AttributeByType(ERPGAttributeType.HP);
                            UpdateAttrRegenMod(attrHP);
                            break;

                        case AttributeType.SPEED:
                            var attrSpeed = GamerController.Session.AttributeByType(ERPGAttributeType.SPEED);
                            UpdateAttrRegenMod(attrSpeed);
                            break;

                        case AttributeType.FIRE_RATE:
                            break;

                        default:
                            break;
                    }
                }
            }
        }
     }

    /// <summary>
    /// Asset container with no behaviour of its own.
    /// </summary>
    public class TalentsData : ScriptableObject
    {
        public Talent[]	talents;
        public int[]	pointLevels;
    }
}
