/*
 * Forwards game events to the SOAStatsAchivesManager singleton. Its public methods report a state
 * change (active, cash collected with its amount, win, stage finished, enemy killed), reset stats
 * and achievements, show stats or achievement text through HudManager, open the Steam overlay, or
 * quit. Start reports the game active and, only when SteamManager is initialized, registers a
 * Steam overlay callback. Every method except ExitGame and TestOverlay goes through Instance, so
 * the singleton must exist before they run.
 */
namespace FenvoLio
{
    using UnityEngine;
    using Steamworks;

    public class TestSOAManager : MonoBehaviour {
	
        /// <summary>
        /// Kept in a field so the callback registration stays referenced after Start returns.
        /// </summary>
        protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;
		private void Start ()
		{
			if (SOAStatsAchivesManager.Instance == null)
            {
                Debug.LogError("error");
            }

			SOAStatsAchivesManager.Instance.OnGameStateChange (SOAStatsAchivesManager.EGameState.k_EGameActive, 0);
		    if (SteamManager.Initialized)
		    {
		        // Created only when SteamManager reports Steam initialized; without it no overlay
		        // callback exists.
		        m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
		    }
        }

        private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
        {
            // m_bActive is nonzero when the overlay opens and zero when it closes; both branches
            // are empty.
            if (pCallback.m_bActive != 0)
            {
            }
            else
            {
            }

        }

	    private void OnEnable()
	    {
	    }
		
		public void SetGameActive()
	    {
		    SOAStatsAchivesManager.Instance.OnGameStateChange(SOAStatsAchivesManager.EGameState.k_EGameActive, 0);
	    }

        public void ResetAll ()
        {
		    SOAStatsAchivesManager.Instance.ResetStatsAndAchievements();
        }
        
        public void CollectMoney (int money)
        {
		    // money travels as the event's value; the other state changes pass 0.
		    SOAStatsAchivesManager.Instance.OnGameStateChange( SOAStatsAchivesManager.EGameState.k_EGameCollectCash, money);
        }

        public void GameWin ()
        {
		    SOAStatsAchivesManager.Instance.OnGameStateChange( SOAStatsAchivesManager.EGameState.k_EGameWinner, 0);
        }

        public void FinishState()
        {
            SOAStatsAchivesManager.Instance.OnGameStateChange(SOAStatsAchivesManager.EGameState.k_EGameFinishStage, 0);
        }

        public void StatsInfo()
        {
            HudManager.SetMsg(SOAStatsAchivesManager.Instance.GetStatsInfo(), string.Empty);
        }

        public void AllInfo()
        {
            HudManager.SetMsg(SOAStatsAchivesManager.Instance.GetAvInfo(), string.Empty);
        }

        public void DebugLogStatsInfo()
        {
        }

        public void DebugLogAvInfo()
        {
        }

        public void KillEnemy()
        {
            SOAStatsAchivesManager.Instance.OnGameStateChange(SOAStatsAchivesManager.EGameState.k_EGameKillEnemy, 0);
        }

        public void TestOverlay()
        {
            // "Achievements" selects which Steam overlay dialog opens.
            SteamFriends.ActivateGameOverlay("Achievements");
        }

        public void ExitGame()
        {
            // Application.Quit does nothing in the Editor.
            Application.Quit();
        }
	    
	}

}
