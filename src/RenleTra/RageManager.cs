/*
 * Tracks the hero's rage meter as a singleton. Once per second the meter rises until it reaches
 * RageMaxPoints; the player then activates it with the rage button, and while active it drains so
 * that a full meter lasts RageEffectDuration seconds. Rage only works when RageLevelIndex selects
 * an entry in GlobalParams.rageLevels, and the fire-rate and effect-duration getters read that
 * entry only while rage is active. DelayedInit must run once the HUD exists, to find the bar and
 * compute the drain rate; until then Update does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace RenleTra
{
    public class RageManager : Singleton<RageManager>
    {
        private	Slider	rageBar;
        private	bool	canUpdate = false;
        /// <summary>
        /// Kept between 0 and RageMaxPoints by Update, FallRage and OnHeroDamage.
        /// </summary>
        [SerializeField] private float currentRage = 0;
        private	float	secTimer = 0;
        private	bool	rageIsActivated = false;
        /// <summary>
        /// Points drained per one-second tick while rage is active; set in DelayedInit.
        /// </summary>
        private	float	activeRageRate = 0;
        /// <summary>
        /// Lets the ready popup show once per charge. It is cleared when the popup is shown and set
        /// again by DelayedInit and by activation.
        /// </summary>
        private	bool	canHint = true;
        private	bool	rageEnabled = true;
        
        //--------------------------
        public bool	RageIsReady {
            get
            {
                return currentRage >= Singleton<GameSettings>.Instance.GlobalParams.RageMaxPoints;
            }
        }
        //--------------------------
        public int	RageCurLevel
        {
            get;
            set;
        }
		//--------------------------
		public bool RageIsActivated
		{
			get
			{
				return rageIsActivated;
			}
		}

        public bool RageEnabled {
            get {
                return rageEnabled;
            }
            set {
                rageEnabled = value;
            }
        }
        public int RageLevelIndex { get; set; }

        /// <summary>
        /// Indexes out of range in either direction, such as the -1 that AddRageLevelTalent sets
        /// when unbought, give null, which hides the bar and stops rage updates.
        /// </summary>
        public RageLevels.RageLevel	GetCurRageLevel()
		{
			if(RageLevelIndex < 0)
			    return null;
			if(RageLevelIndex >= Singleton<GameSettings>.Instance.GlobalParams.rageLevels.levels.Length)
			    return null;
			return Singleton<GameSettings>.Instance.GlobalParams.rageLevels.levels[RageLevelIndex];
		}
        public void Reset()
        {
            currentRage = 0;
        }
		//--------------------------
        public void DelayedInit()
		{
			secTimer = 0;
			canHint = true;

			rageBar = GameManager.instance.hud.transform.Find("RageBar").GetComponent<Slider>();
			if(rageBar != null)
			{
				Transform	go;
				Image		img;
				go = rageBar.transform.Find("Background/Fill Area/Fill");
				img = go.GetComponent<Image>();
				img.color = Singleton<GameSettings>.Instance.GlobalParams.RageBarColor;

			}
			else
			{
				Debug.LogError("cant find RageBar in NewHud!");
				return;
			}
			// Example: 100 max points and a 10-second duration drain 10 points per tick, so a full
			// meter lasts 10 one-second ticks.
			activeRageRate = Singleton<GameSettings>.Instance.GlobalParams.RageMaxPoints / Singleton<GameSettings>.Instance.GlobalParams.RageEffectDuration;
			ShowBar(false);

            // Entering the bank empties the meter; otherwise the rage value carries over this
            // re-initialisation.
            if (GameSettings.gameStatus == GameStatus.ENTER_TO_BANK)
            {
                currentRage = 0;
            }
			canUpdate = true;
		}
		//--------------------------
		public	float	GetRageDuration()
		{
			// Falls back to the global duration when no rage level is selected, whereas
			// GetRageEffectDuration returns 0 in that case.
			RageLevels.RageLevel	RLevel = GetCurRageLevel();
			if(RLevel == null) {
				return Singleton<GameSettings>.Instance.GlobalParams.RageEffectDuration;
            }
			return RLevel.effectDuration;
		}
		//--------------------------
		public	float	GetRageFireRate()
		{
            if (!Singleton<RageManager>.Instance.RageIsActivated)
            {
				return 0;
            }
			RageLevels.RageLevel	RLevel = GetCurRageLevel();
			if(RLevel == null)
				return 0;
			
			return RLevel.modHeroWeaponFireRate;
		}
		//--------------------------
		public	float	GetRageEffectDuration()
		{
            if (!Singleton<RageManager>.Instance.RageIsActivated)
            {
				return 0;
            }
			RageLevels.RageLevel	RLevel = GetCurRageLevel();
			if(RLevel == null)
				return 0;
			
			return RLevel.effectDuration;
		}

        public override void Init()
        {
            base.Init();
            SceneManager.activeSceneChanged += SceneChanged;
            SceneManager.sceneUnloaded += SceneUnloaded;
            SceneManager.sceneLoaded += SceneLoaded;
            // Update stays idle until DelayedInit has found the bar.
            canUpdate = false;
        }

        private void OnDestroy()
        {
            SceneManager.activeSceneChanged -= SceneChanged;
            SceneManager.sceneUnloaded -= SceneUnloaded;
            SceneManager.sceneLoaded -= SceneLoaded;
        }

        private void SceneChanged(Scene scene1, Scene scene2)
        {
        }

        private void SceneUnloaded(Scene scene)
        {
        }

        private void SceneLoaded(Scene scene, LoadSceneMode mode)
        {
        }

        public void	ShowBar(bool	show)
		{
			if(rageBar != null)
				CommonFuncs.ShowObject(rageBar.gameObject, show);
		}
		void	Start()
		{
		}
		//--------------------------
		private	bool	CheckShowBar()
		{
			RageLevels.RageLevel	RLevel = GetCurRageLevel();
			if(RLevel != null)
			{
				ShowBar(true);
				return true;
			}
			else
			{
				ShowBar(false);
				return false;
			}
		}
		//--------------------------
		public void UpdateBar(Vector3 actorPos, float height)
    	{
			if(rageBar != null)
			{
				if(rageBar.gameObject.activeSelf)
				{
					CommonFuncs.SetActorHPBarValues(rageBar, actorPos, currentRage,
						Singleton<GameSettings>.Instance.GlobalParams.RageMaxPoints,
						height);
				}
			}
    	}
		//--------------------------
		public	void	FallRage()
		{
			currentRage -= Singleton<GameSettings>.Instance.GlobalParams.RageFallRate;
			if(currentRage < 0)
				currentRage = 0;
		}
		//--------------------------
		private	void	HintRageReadyPopup()
		{
			if(canHint)
			{
				canHint = false;
				GameManager.instance.ShowHeroPopup(
					Singleton<LocalizManager>.Instance.GetLocalizedValue("hintRageReady"),
					Singleton<GameSettings>.Instance.GlobalParams.RageReadyHintTime);
				SoundManager.instance.PlaySelfSound(
					Singleton<GameSettings>.Instance.GlobalParams.RageReadyHintSound, 0, 0, null);
			}
		}
		//--------------------------
		public	void	OnHeroDamage()
		{
			if(RageIsReady)
				return ;
			
			// Damage drains rage only while the meter is not yet full, so a ready charge is not
			// lost to hits.
			currentRage -= Singleton<GameSettings>.Instance.GlobalParams.RageFallRate;
			if(currentRage < 0)
				currentRage = 0;
		}
		//--------------------------

		void Update()
		{
            if (!rageEnabled) return;
			if(!canUpdate)
				return ;
			if(GameManager.instance.GetHeroHealth() == null)
				return ;
			
			if(GameManager.instance.GetHeroHealth().IsDead)
			{
				ShowBar(false);
				GameManager.instance.RestoreHeroColor();
				return ;
			}

			RageLevels.RageLevel	RLevel = GetCurRageLevel();
			if(RLevel == null)
			{
				ShowBar(false);
				secTimer = 0;
				return ;
			}
			
			// Rise and drain happen in whole one-second steps, and frame time between ticks only
			// accumulates.
			secTimer += Time.deltaTime;
			if(secTimer >= 1)
			{
				secTimer = 0;
				
				if(!rageIsActivated)
				{
					// While hero control is disabled the meter does not rise, and this return also
					// skips the bar update for that frame.
					if(!GameManager.instance.GetHeroController().enabled)
						return ;
					currentRage += Singleton<GameSettings>.Instance.GlobalParams.RageRiseRate;
					if(RageIsReady)
					{
						// Snaps to the maximum, so any overshoot from RageRiseRate is discarded.
						currentRage = Singleton<GameSettings>.Instance.GlobalParams.RageMaxPoints;
						HintRageReadyPopup();
					}
					
				}
				
				// The block above never sets rageIsActivated, so only one of the two blocks runs
				// per tick.
				if(rageIsActivated)
				{
					currentRage -= activeRageRate;
					if(currentRage <= 0)
					{
						rageIsActivated = false;
						currentRage = 0;
						GameManager.instance.RestoreHeroColor();
					}
					
				}
			}
			
			// UPDATE BAR
			if(!CheckShowBar())
				return ;

			UpdateBar(GameManager.instance.hero.transform.position,
				Singleton<GameSettings>.Instance.GlobalParams.RageBarHeight);
			
			// Activation needs a full, inactive meter and a release of the rage button. It re-arms
			// the ready popup and tints the hero until the drain reaches zero.
			if(!RageIsReady)
				return ;
				
			if(rageIsActivated)
				return ;
				
			if(Input.GetButtonUp(JoystickManager.rageButtonName))
			{
				HeroController	HController = GameManager.instance.GetHeroController();

				canHint = true;
				rageIsActivated = true;
				GameManager.instance.SetHeroSpriteColor(Singleton<GameSettings>.Instance.GlobalParams.RageHeroColor);

				return ;
			}
		}
	}
}
