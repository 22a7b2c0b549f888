using UnityEngine;

namespace RenleTra
{
    /// <summary>
    /// Lazy singleton over the TalentsData2 talents: holds each talent's bought level (-1 = not
    /// bought) and the values the talents hand to the game. A point is earned at each hero level
    /// listed in pointLevels, and each bought talent level spends one.
    /// </summary>
    public class TalentsManager2
    {
        static TalentsManager2 _instance;

        public static TalentsManager2 Instance()
        {
            if (_instance == null)
                _instance = new TalentsManager2();

            return _instance;
        }

        public int AddHPTalentLevel { get; set; } = -1;
        public int AddRageLLevel { get; set; } = -1;
        public int AddSpeedTalentLevel { get; set; } = -1;
        public int BloodlustLevel { get; set; } = -1;
        public int KarateTalentLevel { get; set; } = -1;
        public int RegenHPTalentLevel { get; set; } = -1;

        public float bloodlustValue;
        public float bloodlustChance;
        public float karateDamage;
        public float karateImpulse;

        TalentsData2 Data
        {
            get { return Singleton<GameSettings>.Instance.GlobalParams.talentsData2; }
        }

        public BaseTalent[] Talents
        {
            get { return Data.talents; }
        }

        public int TotalTalents()
        {
            int total = 0;
            foreach (var t in Talents)
                total += t.GetCurLevel() + 1;

            return total;
        }

        // pointLevels holds hero levels as the player sees them (session level + 1).
        public int GetFreePoints()
        {
            int heroLevel = GamerController.Session.Level + 1;
            int points = 0;
            foreach (var l in Data.pointLevels)
            {
                if (l <= heroLevel)
                    points++;
            }

            return points - TotalTalents();
        }

        /// <summary>The next hero level that gives a point, or -1 when none is left.</summary>
        public int GetNextPointsLevel()
        {
            int heroLevel = GamerController.Session.Level + 1;
            foreach (var l in Data.pointLevels)
            {
                if (l > heroLevel)
                    return l;
            }

            return -1;
        }

        public bool CanLearn(BaseTalent talent)
        {
            return GetFreePoints() > 0 && talent.CanBuyLevel();
        }

        public bool LearnTalent(BaseTalent talent)
        {
            if (!CanLearn(talent))
                return false;

            talent.OpenLevel(talent.GetCurLevel() + 1);
            talent.ApplyTalent();
            return true;
        }

        public void ApplyTalents()
        {
            foreach (var t in Talents)
                t.ApplyTalent();
        }

        public void SaveTalents()
        {
            foreach (var t in Talents)
                t.Save();
        }

        public void LoadTalents()
        {
            foreach (var t in Talents)
                t.LoadTalent();

            ApplyTalents();
        }

        public void ResetData()
        {
            foreach (var t in Talents)
                t.ResetTalent();
        }

        public BaseTalent FindTalent<T>() where T : BaseTalent
        {
            foreach (var t in Talents)
            {
                if (t is T)
                    return t;
            }

            return null;
        }

        public void Update()
        {
            foreach (var t in Talents)
                t.UpdateRegenTalent();
        }
    }
}
