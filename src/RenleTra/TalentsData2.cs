/*
 * Asset that holds the BaseTalent assets and an int array named pointLevels, with no behaviour of
 * its own.
 */
using UnityEngine;

namespace RenleTra
{
    [CreateAssetMenu(fileName = "TalentsData2", menuName = "SOA/Talents/TalentsData2")]
    public class TalentsData2 : ScriptableObject
    {
        public BaseTalent[] talents;
        public int[]	pointLevels;
    }
}
