/*
 * Holds hand-assigned localization assets as a ScriptableObject: new-weapon popup messages with
 * sound ids, town and bank sprites, loading hints and weapon names. FindHintValue looks up a
 * loading hint by its id.
 */
using System;
using UnityEngine;

namespace RenleTra
{
    public class Localization : ScriptableObject
    {
        [Header("New Weapon")]
        public NewWeaponPopup[] newWeaponPopups;

        [Header("Sprites")]
        public Sprite town_food;
        public Sprite town_gastronom;
        public Sprite bank_long;
        public Sprite bank_tall;

        public Hints loadhints;

        /// <summary>
        /// A value of -1 marks an unassigned sound.
        /// </summary>
        public int soundNeedCar_id = -1;
        public int soundGoToBank_id = -1;
        public int soundVictoryCray_id = -1;

        [Header("WeaponNames")]
        public string[] w_names = new string[20];




        [Serializable]
        public class NewWeaponPopup
        {
            public int sound_id;
            [Multiline]
            public string msg;
        }
        [Serializable]
        public class Hints
        {
            public LocItem[] hints;
        }

        /// <summary>
        /// A linear search that returns the first hint whose Id_txt equals id. A null or empty id,
        /// or no match, returns an empty string.
        /// </summary>
        public string FindHintValue(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return string.Empty;
            }
            for (int i = 0; i < loadhints.hints.Length; i++)
            {
                if(loadhints.hints[i].Id_txt.CompareTo(id) == 0)
                {
                    return loadhints.hints[i].value_txt;
                }
            }
            return string.Empty;
        }
    }
}
