/*
 * Keeps a dictionary tally per event kind that OnGameStateChange updates. GetStatsInfo prints
 * every enum member with its count, and GetAvInfo puts a line on Steam's state in front of that.
 * ResetStatsAndAchievements empties the tally so every stat reads 0 again.
 */
using System.Collections.Generic;
using System.Text;
using Steamworks;

namespace FenvoLio
{
    /// <summary>
    /// Counts the game's statistics from game-state events: totals (level, mods, talents) keep
    /// their highest value, collected cash adds the event's value, every other event counts one.
    /// Achievements are Steam's: without Steam running they are not available.
    /// </summary>
    public class SOAStatsAchivesManager : Singleton<SOAStatsAchivesManager>
    {
        public enum EGameState
        {
            k_EGameActive,
            k_EGameWinner,
            k_EGameFinishStage,
            k_EGameCollectCash,
            k_EGameKillEnemy,
            k_EGameDestroyCar,
            k_EGameKillAlien,
            k_EGameKillUFO,
            k_EGameDestroyTurret,
            k_EGameKillMiniboss,
            k_EGameTaranEnemy,
            k_EGamePickupMedkit,
            k_EGameHeroLevel,
            k_EGameWeaponMods,
            k_EGameTalents,
        }

        /// <summary>
        /// Holds only states that have had an event; a missing key reads as 0 through GetStat.
        /// </summary>
        private readonly Dictionary<EGameState, int> _stats = new Dictionary<EGameState, int>();

        int GetStat(EGameState state)
        {
            int value;
            return _stats.TryGetValue(state, out value) ? value : 0;
        }

        public void OnGameStateChange(EGameState state, int value)
        {
            int cur = GetStat(state);
            switch (state)
            {
                case EGameState.k_EGameHeroLevel:
                case EGameState.k_EGameWeaponMods:
                case EGameState.k_EGameTalents:
                    // Level events of 3 then 2 leave 3.
                    _stats[state] = value > cur ? value : cur;
                    break;
                case EGameState.k_EGameCollectCash:
                    // Cash events of 10 and 25 give 35; a negative value lowers the total.
                    _stats[state] = cur + value;
                    break;
                default:
                    // The value is ignored here: two kill events give 2, whatever values they
                    // carry.
                    _stats[state] = cur + 1;
                    break;
            }
        }

        public void ResetStatsAndAchievements()
        {
            _stats.Clear();
        }

        public string GetStatsInfo()
        {
            StringBuilder sb = new StringBuilder();
            // Substring(7) strips the seven-character "k_EGame" prefix, so k_EGameKillUFO prints
            // as "KillUFO: 0" before any event.
            foreach (EGameState state in System.Enum.GetValues(typeof(EGameState)))
                sb.Append(state.ToString().Substring(7)).Append(": ").Append(GetStat(state)).Append('\n');
            return sb.ToString();
        }

        public string GetAvInfo()
        {
            // Steam's state is read at each call, and the stats follow in either case.
            string achievements = SteamManager.Initialized ? "Achievements: on Steam\n" : "Achievements: Steam is not running\n";
            return achievements + GetStatsInfo();
        }
    }
}
