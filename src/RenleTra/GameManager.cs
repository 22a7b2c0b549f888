/*
 * Sets up and runs a gameplay scene. Awake registers this component as the static instance,
 * creates the scene event hub, the HUD, the level data and helper managers, finds the hero and the
 * scene collections, and subscribes handlers to scene events. Start makes sure hero data exists
 * and launches DelayedStart, which initialises the stage, the HUD and the hero bars before raising
 * the inited flag that Update and LateUpdate wait for. After that, per-frame code drives pausing,
 * the game and stage timers, the HUD text and the HP bar over the hero. HUD callbacks lead into
 * the death, revive, restart and exit flows, and stage teleports optionally save, play a comic and
 * load a scene asynchronously.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ObrotroCommon;
using FenvoLio;

using Object = UnityEngine.Object;

namespace RenleTra
{
	public class GameManager : MonoBehaviour
	{
		/// <summary>
		/// Assigned in Awake with no check for an existing value, so the most recently awakened
		/// manager replaces any earlier one.
		/// </summary>
		public static GameManager instance = null;

		public bool resetToDefaults = false;

		public enum SceneType { GLOBAL_MAP, BANK };
		public SceneType sceneType = SceneType.GLOBAL_MAP;

		// go с музыкой (чтобы устанавливать для всех одинаковую громкость)
		public GameObject[] musicsHolders;

		/// <summary>
		/// An inspector reference takes precedence: FindHero searches by the configured hero name
		/// only while this field is still null.
		/// </summary>
		[Header("Components References")]
		public GameObject hero = null;

		// references to levels
		public LifeLevels easylifeLevels = null;
		public LifeLevels hardlifeLevels = null;
		/// <summary>
		/// Instantiated in Awake from the prefab chosen by the active scene name and parented under
		/// this object; it stays null when no prefab matches, and in that case Awake stops before
		/// caching the hero components.
		/// </summary>
		private LifeLevels _baseLifeLevels = null;
		public LifeLevels BaseLifeLevels { get { return _baseLifeLevels; } }

		// reference to new HUD
		public HUD hud = null;

		// reference to BulletCollection object
		public GameObject bulletCollection;
		// reference to EnemyCollection object
		public GameObject enemyCollection;
		// reference to PickupCollection
		public GameObject pickupCollection;
		// reference to DespawnerCollection
		public GameObject despawnerCollection;

		/// <summary>
		/// Applied in Awake to every AudioSource that has a clip under musicsHolders, inactive
		/// children included.
		/// </summary>
		[Header("Music")]
		public float musicVolume = 0.5f;

		/// <summary>
		/// When Awake gets this far, it replaces whatever the inspector held with a new instance of
		/// the configured prefab, parented to this object.
		/// </summary>
		public HeroWeaponUpgradeManager heroWeaponUpgradeManager;

		/// <summary>
		/// Looked up by the object name "EnemyGenerator" when unassigned; ShowDebugInfo reads its
		/// available enemy count every frame.
		/// </summary>
		public EnemyGenerator enemyGenerator;
		/// <summary>
		/// Falls back to GlobalParams.emptyCarPlan in AddHeroComponents; FindEmptyCarProfile
		/// returns null while this is null.
		/// </summary>
		public EmptyCarPlan emptyCarPlan;

		[Header("Prefabs")]
		public GameObject trashManPrefab = null;

		[Header("Debug")]
		public bool showDebugLogs = false;
		/// <summary>
		/// When true, Awake stops right after InitGameSettings and Start stops after FindHeroData.
		/// DelayedStart then never runs, _inited stays false, and Update and LateUpdate do nothing.
		/// </summary>
		public bool skipAllReferences = false;
		/// <summary>
		/// When unassigned, taken from the HUD child "DieHeroImage". DieHero fades it in;
		/// ReviveHero and RestartSequence fade it out.
		/// </summary>
		public UnityEngine.UI.Image dieHeroImage = null;
		/// <summary>
		/// Copied into GameSettings only while gameTime is under 2 seconds (see InitGameSettings).
		/// </summary>
		public BankEnterType bankEnter = BankEnterType.AFTER_CARTOON;
		/// <summary>
		/// Selects which DebugInfo prefab MakeDebugInfo instantiates.
		/// </summary>
		public DebugInfoType debugInfoType = DebugInfoType.GLOBAL_MAP_INFO;

		public int debugStageId = -1;
		public int debugWeaponId = -1;
		public float debugSoundVol = -1;
		/// <summary>
		/// Filled in Awake from debugInfoType. ShowDebugInfo asks it, per line type, whether and
		/// how to append each line.
		/// </summary>
		DebugInfo debugInfo;

		/// <summary>
		/// Set by LockGame, UnlockGame and PauseGame. Update reads it to decide whether the pause
		/// key opens or closes pause.
		/// </summary>
		private bool _paused = false;
		/// <summary>
		/// False from Start until DelayedStart completes, and again during RestartSequence; Update
		/// and LateUpdate return early while it is false.
		/// </summary>
		private bool _inited = false;

		public bool Paused { get { return _paused; } }
		public bool Inited { get { return _inited; } }

		/// <summary>
		/// START_INFO is pinned to 3, so no member has the value 2. MakeDebugInfo has a case for
		/// each of the three members.
		/// </summary>
		public enum DebugInfoType
		{
			GLOBAL_MAP_INFO,
			BANK_INFO,

			START_INFO = 3
		}

		/// <summary>
		/// These three are cached from the hero in Awake, after FindHero, and are used without null
		/// checks by the per-frame code.
		/// </summary>
		private HeroController _heroController = null;
		private Weapon _heroWeapon = null;
		private HeroHealth _heroHealth = null;
		/// <summary>
		/// Captured in Awake before any tint is applied; RestoreHeroColor returns the hero sprite
		/// and legs to it.
		/// </summary>
		private Color _heroColor;

		[Header("Patrol Routs")]
		public PatrolRoute[] patrolRouts;

		private Action<GameObject, float> onMakeDamage = null;

		/// <summary>
		/// Reused every frame by ShowDebugInfo; the initial capacity of 2048 characters keeps it
		/// from regrowing for the usual panel size.
		/// </summary>
		private StringBuilder dbgTextBuffer;
		/// <summary>
		/// Records GlobalParams.showMakeDamage at subscription time, which decides whether damage
		/// popups are hooked up.
		/// </summary>
		private bool _subscribedMakeDamage = false;

		// Awake is called at the first time the prefab is activated
		private void Awake()
		{
			// Set first so that anything reached through GameManager.instance during the rest of
			// Awake already sees this object.
			instance = this;
			// SubscribeToEvents later reads SceneEvents.instance, so the hub object is created
			// here first, as a child of this manager.
			MakeSceneEvents();

			dbgTextBuffer = new StringBuilder(2048);

			// Cleared to Vector3.zero on every scene start.
			Singleton<GameSettings>.Instance.uniqueDropPosition = Vector3.zero;

			if (Singleton<SOAStatsAchivesManager>.Instance == null)
			{
				Debug.LogError("error");
			}
			Singleton<SOAStatsAchivesManager>.Instance.OnGameStateChange(SOAStatsAchivesManager.EGameState.k_EGameActive, 0);

			// Load runs before the callbacks are attached. The two callbacks show or hide the aim
			// cursor when the active input switches between mouse and joystick.
			Singleton<JoystickManager>.Instance.Load();
			Singleton<JoystickManager>.Instance.OnJoystickActivate = OnJoystickActivate;
			Singleton<JoystickManager>.Instance.OnMouseActivate = OnMouseActivate;

			foreach (GameObject holder in musicsHolders)
			{
				SetMusicVolume(holder);
			}

			// Runs before the skipAllReferences check, so the OnLeaveScene callback and the
			// bankEnter value are set even in a stripped scene.
			InitGameSettings();

			if (skipAllReferences)
				return;

			// The debug info object is built before the HUD, and DebugInfoInit runs right after
			// creation.
			MakeDebugInfo();
			debugInfo.DebugInfoInit();

			//--------------------------------------------- hud -------------
			if (Singleton<GameSettings>.Instance.GlobalParams.newHudPrefab == null)
			{
				Debug.LogError("Object newHudPrefab is not founded");
			}
			// The HUD is created inactive and DelayedStart shows it after init; its die image is looked
			// up below only when none was assigned.
			hud = Instantiate(Singleton<GameSettings>.Instance.GlobalParams.newHudPrefab, Vector3.zero, Quaternion.identity);
			hud.gameObject.SetActive(false);

			// Other code in this class reaches the HUD through the hud field; the name only labels
			// the instance in the hierarchy.
			hud.name = "NewHUD";
			var p = Singleton<GameSettings>.Instance.GlobalParams;
			// Bar colours come from GlobalParams, in pairs of fill and background for the hero
			// level, anarchy, hero HP and mini-boss HP bars.
			hud.InitBarsColors(p.barFrameColor, 
				p.heroLevelBarColor, p.heroLevelBarBackColor, 
				p.anarchyLevelBarColor, p.anarchyLevelBarBackColor, 
				p.heroHPBarColor, p.heroHPBarBackColor,
                p.miniBossHPBarColor, p.miniBossHPBarBackColor);

			// hide image for die
			if (dieHeroImage == null)
			{
				var im = hud.transform.Find("DieHeroImage");
				if (im == null)
				{
					Debug.LogError("Object DieHeroImage is not founded");
				}
				else
				{
					dieHeroImage = im.GetComponent<Image>();
				}
			}

			// FindHero may spawn the scene's hero prefab. It must run before AddHeroComponents and
			// before the GetComponent calls further down, all of which dereference hero.
			FindHero();

			AddHeroComponents();

			// LifeLevels.difficultyKoefs is static, so it keeps its value across scene loads; a
			// difficulty other than NORMAL or HARDCORE leaves whatever an earlier scene set.
			switch (GamerController.Session.Difficulty)
			{
				case GameSettings.EGameDifficulty.NORMAL:
					LifeLevels.difficultyKoefs = Singleton<GameSettings>.Instance.GlobalParams.easyLevelKoefs;
					break;
				case GameSettings.EGameDifficulty.HARDCORE:
					LifeLevels.difficultyKoefs = Singleton<GameSettings>.Instance.GlobalParams.hardcoreLevelKoefs;
					break;
				default:
					break;
			}

			// Returning here skips the collections, the upgrade manager, the cached hero
			// components, the event subscriptions and the bonus canvas.
			var levelsPrefab = Singleton<GameSettings>.Instance.SelectSceneLifeLevelsPrefab(SceneManager.GetActiveScene().name);
			if (levelsPrefab == null)
			{
				Debug.LogError("cant find baseLevels for " + SceneManager.GetActiveScene().name);
				return;
			}
			_baseLifeLevels = Instantiate(levelsPrefab);
			_baseLifeLevels.transform.SetParent(this.transform, false);
			_baseLifeLevels.name = levelsPrefab.name;

			// reference to BulletCollection object
			if (bulletCollection == null)
			{
				var found = GameObject.Find("BulletCollection");
				if (found == null)
				{
					Debug.LogError("Object BulletCollection is not founded");
				}
				bulletCollection = found;
			}
			// reference to EnemyCollection object
			if (enemyCollection == null)
			{
				var found = GameObject.Find("EnemyCollection");
				if (found == null)
				{
					Debug.LogError("Object EnemyCollection is not founded");
				}
				enemyCollection = found;
			}
			// reference to PickupCollection object
			if (pickupCollection == null)
			{
				var found = GameObject.Find("PickupCollection");
				if (found == null)
				{
					Debug.LogError("Object PickupCollection is not founded");
				}
				pickupCollection = found;
			}

			// DespawnerCollection is optional: no error is logged when it is absent.
			if (despawnerCollection == null)
			{
				GameObject found = GameObject.Find("DespawnerCollection");
				despawnerCollection = found;
			}

			if (enemyGenerator == null)
			{
				GameObject found = GameObject.Find("EnemyGenerator");
				if (found == null)
				{
					Debug.LogError("Object EnemyGenerator is not founded");
				}

				enemyGenerator = found.GetComponent<EnemyGenerator>();
			}
			// reference to HeroWeaponUpgradeManager
			if (Singleton<GameSettings>.Instance.GlobalParams.heroWeaponUpgradeManagerPrefab == null)
			{
				Debug.LogError("Prefab heroWeaponUpgradeManagerPrefab is not setted");
			}
			// A new instance is made on every Awake and parented without keeping world position,
			// so its local transform comes from the prefab.
			heroWeaponUpgradeManager = Instantiate(Singleton<GameSettings>.Instance.GlobalParams.heroWeaponUpgradeManagerPrefab);
			heroWeaponUpgradeManager.transform.SetParent(this.transform, false);

			_heroController = hero.GetComponent<HeroController>();
			_heroHealth = hero.GetComponent<HeroHealth>();
			_heroWeapon = hero.GetComponent<Weapon>();
			// The legs are a child named "Legs" under the hero sprite; SetHeroSpriteColor tints
			// them together with the sprite.
			_legsSprite = _heroController.HeroSprite.transform.FindChild("Legs").gameObject;
			_heroColor = GetHeroSpriteColor();

			// This runs after the hero components are cached, because the handlers read
			// _heroHealth and hero.
			SubscribeToEvents();

			// RageManager's delayed init runs only after the hero is fully wired.
			Singleton<RageManager>.Instance.DelayedInit();

			// SetParent is called here without the worldPositionStays argument, so the canvas
			// manager keeps its world position under this object; Init runs after parenting.
			var bcmInstance = Instantiate(Singleton<GameSettings>.Instance.GlobalParams.BonusCanvasManagerPrefab);
			bcmInstance.transform.SetParent(this.transform);
			bcmInstance.Init();

			// Invoke finds CheckDebugWeaponId by name on this component and calls it 5 scaled
			// seconds later.
			Invoke("CheckDebugWeaponId", 5.0f);
			CheckDebugSoundVol();

			// The weapon selector is added last, once the hero, the weapon and the upgrade manager
			// are in place.
			gameObject.AddComponent<HeroWeaponSelector>();
		}

		/// <summary>
		/// Subscribed only when the difficulty option autoSaveXpandMoneyOnBossDeath is set; both
		/// this handler and the mini-boss one write a full save of the session.
		/// </summary>
		private void OnBossDeaded(GameObject go)
		{
			// call this for full save game session
			SavesManager.Save(GamerController.Session);
		}

		private void OnMinibossDeaded()
		{
			// call this for full save game session
			SavesManager.Save(GamerController.Session);
		}

		/// <summary>
		/// Instantiates the debug info prefab for the selected type; each prefab reference is taken
		/// from GlobalParams.
		/// </summary>
		void MakeDebugInfo()
		{
			switch(debugInfoType)
			{
				case DebugInfoType.GLOBAL_MAP_INFO:
					debugInfo = Instantiate(Singleton<GameSettings>.Instance.GlobalParams.gmDebugInfo);
					break;
				case DebugInfoType.BANK_INFO:
					debugInfo = Instantiate(Singleton<GameSettings>.Instance.GlobalParams.bankDebugInfo);
					break;
				case DebugInfoType.START_INFO:
					debugInfo = Instantiate(Singleton<GameSettings>.Instance.GlobalParams.startDebugInfo);
					break;
			}
		}

		private void OnApplicationQuit()
		{
		}

		// Called when this object is destroyed
		private void OnDestroy()
		{
			UnsubscribeFromEvents();
		}

		/// <summary>
		/// OnLevelUp is assigned with "=" and so replaces any earlier handler, while the other
		/// events are added with "+=". Damage popups are hooked only when showMakeDamage is set,
		/// and boss autosaves only when the difficulty option asks for them.
		/// </summary>
		private void SubscribeToEvents()
		{
			SceneEvents.instance.OnLevelUp = OnHeroLevelUp;
			_subscribedMakeDamage = Singleton<GameSettings>.Instance.GlobalParams.showMakeDamage;
			if (_subscribedMakeDamage)
				SceneEvents.instance.onMakeDamage += OnMakeDamage;
			SceneEvents.instance.onHealing += OnHealing;
			if (GamerController.Session.GetDifficultyOptions().autoSaveXpandMoneyOnBossDeath)
			{
				SceneEvents.instance.onBossDeaded += OnBossDeaded;
				SceneEvents.instance.onMiniBossDeaded += OnMinibossDeaded;
			}
			SceneEvents.instance.onEnemyDeaded += OnEnemyDeaded;
		}

		private void UnsubscribeFromEvents()
		{
		}

		void CheckDebugStageId(int stageId)
		{
		}

		void CheckDebugWeaponId()
		{
		}

		void CheckDebugSoundVol()
		{
		}

		/// <summary>
		/// Adopts the stage mapped to this scene only while the current stage id is 0, so a stage
		/// already chosen by a teleport wins. For example, a scene mapped to stage 2 with current
		/// id 0 sets id 2; with current id 3, the id stays 3. A new session loads stage data,
		/// clears statistics and applies the difficulty's save options; a running session only
		/// reloads its life levels.
		/// </summary>
		void InitStage()
		{
			var existsStage = true;
			// define stage
			var defStageId = StageManager.DefineCurrentStageByLocation(SceneManager.GetActiveScene().name);
			if(StageManager.CurrentStageId==0 && defStageId>=0)
				StageManager.SetCurrentStageId(defStageId);

			// An unmapped scene reports -1. The stage data still comes from the current id, but a
			// running session's LoadData receives false.
			if (defStageId < 0)
			{
				existsStage = false;
				Debug.LogWarningFormat("not define stage in scene {0}!", SceneManager.GetActiveScene().name);
			}

			CheckDebugStageId(defStageId);    //  debug

			// init stage params
			var sd = StageManager.GetStageByIndex(StageManager.CurrentStageId);
			Singleton<RageManager>.Instance.RageEnabled = sd.enableRage;
			if (!GamerController.Session.IsSessionStarted)
			{
				StageManager.LoadStageData(sd);
				GamerController.Statistics.Reset();
				GamerController.Session.LifeLevels.LoadData(sd, true);
				// The option order matters: a reset runs before a load when both are set, and the
				// RPG reset runs last, so it overrides any level and experience just loaded.
				if (GamerController.Session.GetDifficultyOptions().ResetSaveDataOnStart)
				{
					SavesManager.Reset();
				}
				if (GamerController.Session.GetDifficultyOptions().LoadSaveDataOnStart)
				{
					SavesManager.SoftReset();
					SavesManager.Load(GamerController.Session);
				}

				if(GamerController.Session.GetDifficultyOptions().ResetRPGDataOnStart)
				{
					GamerController.Session.SetLevelAndExp(0);
				}
			}
			else
			{
				GamerController.Session.LifeLevels.LoadData(sd, existsStage);
			}
		}

		/// <summary>
		/// Both the car HP and the hero HP attributes are bound to the same "HealthBar" slider,
		/// with HP bound last; SetupHeroBars then sizes the bars.
		/// </summary>
		void InitHeroHPBars()
		{
			Slider heroBar_Car = hud.transform.Find("HealthBar").GetComponent<Slider>();
			var carHpAtt = GetHeroAttribute(ERPGAttributeType.CAR_HP);
			carHpAtt.SetValueBar(heroBar_Car);

			var atHP = GetHeroAttribute(ERPGAttributeType.HP);
			atHP.SetValueBar(heroBar_Car);

			SetupHeroBars();
		}

		/// <summary>
		/// The waits use scaled time, so they would stall at a time scale of 0; the restart and
		/// exit paths call UnlockGame first, which sets it back to 1. Steps run in this order:
		/// stage, HUD callbacks, HP bars, session start, _inited, start-position event, preloader
		/// hide, stage-time reset, HUD shown.
		/// </summary>
		IEnumerator DelayedStart()
		{
			// wait some time "for right render and save position"
			yield return new WaitForSeconds(0.1f);

			// init stage
			InitStage();

			yield return new WaitForSeconds(0.1f);

			// init hud values
			InitHud();

			InitHeroHPBars();

			GamerController.Session.StartSession();

			// From here Update runs, so the HUD and debug panel refresh every frame even while the
			// HUD object is still inactive.
			_inited = true;
			GameEvents.PublishHeroStartPosition();

			yield return StartCoroutine(Singleton<GameSettings>.Instance.HidePreloader2());
			// Update adds to stageTime while the preloader hides; zeroing it here makes the stage
			// clock start when the HUD appears.
			Singleton<GameSettings>.Instance.stageTime = 0;
			hud.gameObject.SetActive(true);
			yield return 0;
		}

		// Use this for initialization
		void Start()
		{
			// Reset here as well as in the restart sequence so per-frame HUD updates stay off
			// until DelayedStart finishes.
			_inited = false;
			// This runs before the skipAllReferences check, so the session always has a HeroData
			// object.
			FindHeroData();
			if (skipAllReferences)
				return;

			// FindTrashMan runs before DelayedStart.
			FindTrashMan();

			StartCoroutine(DelayedStart());
		}

		/// <summary>
		/// Connects each HUD button callback to the handler in this class. The font is changed only
		/// when the HUD panel and its right text exist.
		/// </summary>
		void InitHud()
		{
			hud.InitDebugPanel(Singleton<GameSettings>.Instance.GlobalParams.showDebugPanel);

			hud.OnRevive = OnReviveHero;
			hud.OnContinue = OnContinueGame;
			hud.OnExit = OnExitGame;
			hud.OnRestart = OnRestartGame;
			hud.OnTalents = ShowTalents;
			hud.OnMods = ShowMods;

			// fix text style
			if (hud.hudPanel != null && hud.hudPanel.rightText != null)
			{
				hud.hudPanel.rightText.font = Singleton<GameSettings>.Instance.GlobalParams.mainFont;
				hud.hudPanel.leftText.font = Singleton<GameSettings>.Instance.GlobalParams.mainFont;
			}
		}

		/// <summary>
		/// level is zero-based, so the popup shows level + 1; for example, level 4 is shown as "5".
		/// The optional save comes before the popup.
		/// </summary>
		void OnHeroLevelUp(int level)
		{
			if (GamerController.Session.GetDifficultyOptions().autoSaveOnLevelUp)
			{
				SavesManager.Save(GamerController.Session);
			}

			var hl = hero.GetComponent<HeroPopup>();
			if (hl != null)
			{
				var txt = Singleton<LocalizManager>.Instance.GetLocalizedValue("heroNewLevel");
				hl.PopupMsg(string.Format(txt, level + 1), Singleton<GameSettings>.Instance.GlobalParams.heroPopupTime);
			}
		}

		/// <summary>
		/// Installed as GameSettings.OnLeaveScene by InitGameSettings. Ids 0 and 1 reset
		/// GameSettings, 5 to 8 save the life levels, and any other id does nothing. For example,
		/// CheckEndGame passes 7, which saves the life levels before the teleport.
		/// </summary>
		void OnLeaveScene(int leave_id)
		{
			switch (leave_id)
			{
				case 0: //Main
					Singleton<GameSettings>.Instance.Reset();
					break;
				case 1: //Anarhy
					Singleton<GameSettings>.Instance.Reset();
					break;
				case 5: //Level 1
					GamerController.Session.LifeLevels.SaveData();
					break;
				case 6: //Level 2
					GamerController.Session.LifeLevels.SaveData();
					break;
				case 7: //Level 3
					GamerController.Session.LifeLevels.SaveData();
					break;
				case 8: //Level 4
					GamerController.Session.LifeLevels.SaveData();
					break;
				case 9: //(unused)
					break;
				case 10: //(unused)
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// firstLoadedScene is recorded once, on the first load while it is still empty. The hint
		/// defaults to the current stage's hint, and a non-empty hint from the scene data replaces
		/// it. The preload image comes only from the scene data and is null when the scene has
		/// none.
		/// </summary>
		public IEnumerator LoadLevel(string levelName)
		{
			// define first stage if not defined to reset counters to default
			if (Singleton<GameSettings>.Instance.firstLoadedScene == string.Empty)
			{
				Singleton<GameSettings>.Instance.firstLoadedScene = levelName;
			}

			ScenesData.SceneData sd = Singleton<GameSettings>.Instance.GlobalParams.scenesData.FindScene(levelName);
			Sprite preloadImage = null;
			string hint = string.Empty;

			StagesDataV2.StageData stage = StageManager.GetStageByIndex(StageManager.CurrentStageId);
			hint = Singleton<LocalizManager>.Instance.GetLocalizedValue(stage.preloadHintId);

			if (sd != null)
            {
				preloadImage = sd.preloadImage;

				string localHint = Singleton<GameSettings>.Instance.local.FindHintValue(sd.preloadHintId);
				if (!string.IsNullOrEmpty(localHint)) {
					hint = localHint;
				}
			}

			// Fade in screen
			yield return StartCoroutine(Singleton<GameSettings>.Instance.ShowPreloader2(preloadImage, hint));

			//Load Level
			yield return SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Single);
		}

		// create fade-in image
		public void CreateLoadingImage()
		{
			// The loading image is instantiated at the origin and activated; nothing here keeps a
			// reference to it.
			var g = Instantiate(Singleton<GameSettings>.Instance.GlobalParams.loadingImagePrefab, Vector3.zero, Quaternion.identity);
			g.SetActive(true);
		}

		public void OnChangeCurrency(float delay = 2f)
		{
			if (!Singleton<GameSettings>.Instance.useNewWeaponHUD) return;
		}

		// lock gameplay - set timescale=0 but no show pause panel
		public void LockGame(bool changeTimeScale=true)
		{
			// LockGame hides the hero damage overlay, optionally freezes time, disables hero input
			// and marks the game paused. It sets _paused even when the time scale is left
			// unchanged.
			_heroHealth.damageImage.gameObject.SetActive(false);
			if(changeTimeScale)
				Time.timeScale = 0;
			HeroController heroController = hero.GetComponent<HeroController>();
			heroController.enabled = false;
			_paused = true;
		}

		/// <summary>
		/// Returns at once when the requested state matches _paused, so repeated calls do not
		/// toggle the pause panel. LockGame and UnlockGame already update _paused; the final
		/// assignment agrees with them.
		/// </summary>
		public void PauseGame(bool pause, bool changeTimeScale=true, bool usePausePanel = true)
		{
			if(_paused == pause) return;

			if (pause)
			{
				LockGame(changeTimeScale);
			}
			else
			{
				UnlockGame();
			}

			if (usePausePanel)
			{
				hud.ShowPausePanel(pause);
			}

			_paused = pause;
		}

		public void UnlockGame()
		{
			// Always restores the time scale to exactly 1, whatever it was before the lock.
			Time.timeScale = 1;
			HeroController heroController = hero.GetComponent<HeroController>();
			heroController.enabled = true;
			_paused = false;
		}

		public HeroController GetHeroController()
		{
			return _heroController;
		}

		public HeroHealth GetHeroHealth()
		{
			return _heroHealth;
		}

		public Weapon GetHeroWeapon()
		{
			return _heroWeapon;
		}

		public void DebugLog(string msg)
		{
		}

		// Create an object with audiosource for prevent conflict
		public void CreateAndPlayClip(Transform obj, Vector3 pos, AudioClip clip, bool destroyAfterPlay)
		{
			// Each call creates its own child "sound" object, positioned relative to obj, so
			// overlapping clips do not share one AudioSource.
			var snd = new GameObject("sound");
			var audiosource = snd.AddComponent<AudioSource>();
			snd.transform.parent = obj;
			snd.transform.localPosition = pos;

			if (!destroyAfterPlay)
			{
				audiosource.PlayClip(clip);
			}
			else
			{
				// Priority 0 is the highest AudioSource priority. The object is destroyed by the
				// callback once PlayClip finishes; without destroyAfterPlay it stays in the scene.
				audiosource.priority = 0;
				StartCoroutine(audiosource.PlayClip(clip, () => { Object.Destroy(snd); }));
			}
		}

		/// <summary>
		/// The tint is cleared and the HP and rage bars are hidden before the fade. Time is frozen
		/// only after the die image has faded in, and then the die panel appears.
		/// </summary>
		public IEnumerator DieHero()
		{
			// return color to normal
			RestoreHeroColor();

			GetHeroAttribute(ERPGAttributeType.HP).ShowBar(false, gameObject);
			Singleton<RageManager>.Instance.ShowBar(false);

			// gui
			yield return StartCoroutine(CommonFuncs.FadeInImage(dieHeroImage,
				Singleton<GameSettings>.Instance.GlobalParams.heroDieImagefadeInTime));

			// hide all, pause game and screen
			LockGame(true);
			ShowDiePanel(true);
		}

		// resurrect after death
		public IEnumerator ReviveHero()
		{
			// Unlocks first, so the time scale is back at 1 for the good-time period and the fade
			// that follows.
			UnlockGame();
			instance.GetHeroController().SetAnimatorEnabled(true);

			// 0) show hero sprite
			GameObject heroSprite = GetHeroController().HeroSprite;
			heroSprite.SetActive(true);

			// hide die panel
			ShowDiePanel(false);

			// set goodtime block
			_heroHealth.StartGoodTime(_heroHealth.goodtimeAfterResurrect);

			yield return StartCoroutine(CommonFuncs.FadeOutImage(dieHeroImage, 1));

			GetHeroAttribute(ERPGAttributeType.HP).ShowBar(true, gameObject);
			Singleton<RageManager>.Instance.ShowBar(true);
		}

		/// <summary>
		/// Returns whatever the session holds for the type; CAR_HP can be null, which LateUpdate
		/// and ShowDebugInfo check for.
		/// </summary>
		public RPGAttribute GetHeroAttribute(ERPGAttributeType at)
		{
			return GamerController.Session.AttributeByType(at);
		}

		//--------------- debuginfo
		const string dfmt1 = "Enemies:\t{0}\\{1}\n";
		const string dfmt2 = "Hero level:\t{0}\n";
		const string dfmt3 = "Hero exp:\t{0}\n";
		const string dfmt4 = "Hero speed:\t{0:0.00}\n";
		const string dfmt5 = "FirePerSec:\t{0:0.00}{1:0.00}\n";
		const string dfmt6 = "FPS:\t<b>{0}</b>\n";
		const string dfmt7 = "X: {0:0} Y: {1:0}\n";
		const string dfmt8 = "Total time:{0:D2}:{1:D2}\n";
		const string dfmt9 = "Game level:\t{0}\n";
		const string dfmt10 = "Idle time:\t{0:0.00}\n";
		const string dfmt11 = "Bad spawns:\t{0}\n";
		const string dfmt12 = "Damage:\t{0}\n";
		const string dfmt13 = "Money:\t{0}\n";
		const string dfmt14 = "CurSpeed:\t{0}\n";
		const string dfmt15 = "Stage:\t{0} ({1})\n";
		const string dfmt16 = "LL:\t{0} L:({1})\n";
		const string dfmt17 = "Stage time:{0:D2}:{1:D2}\n";
		const string dfmt18 = "HeroCar HP:<b>{0}/{1}</b>\n";

		/// <summary>
		/// Builds the same kind of panel by joining separate strings from GetStr, with some inline
		/// formats, and passes true to GetCurDamage where ShowDebugInfo passes false.
		/// </summary>
		void ShowDebugInfoOrg()
		{
			if (!Singleton<GameSettings>.Instance.GlobalParams.showDebugPanel) return;

			var levelData = GamerController.Session.LifeLevels.GetCurrentLevelData();

			var s0 = debugInfo.GetStr(DebugInfo.DebugInfoType.AVAILABLE_ENEMIES, dfmt1, enemyGenerator.availableEnemies.Count, levelData.MaxEnemies);
			var s1 = debugInfo.GetStr(DebugInfo.DebugInfoType.HERO_LEVEL, dfmt2, GamerController.Session.Level);
			var s2 = debugInfo.GetStr(DebugInfo.DebugInfoType.HERO_EXP, dfmt3, GamerController.Session.Exp);
			var s3 = debugInfo.GetStr(DebugInfo.DebugInfoType.HERO_SPEED, "Hero speed:\t{0:0.00}({1:0.00})\n", BonusManager.Instance().GetHeroRealSpeed(GetHeroAttribute(ERPGAttributeType.SPEED).CurValue), GetHeroAttribute(ERPGAttributeType.SPEED).CurValue);
			var s4 = debugInfo.GetStr(DebugInfo.DebugInfoType.FIRE_RATE, dfmt5, (1.0f / GetHeroRealFireSpace()), _heroWeapon.GetCurWeaponFireRate());

			var s5 = debugInfo.GetStr(DebugInfo.DebugInfoType.FPS, "FPS:\t{0}\n", CommonHelper.instance.fpsString);
			var s6 = debugInfo.GetStr(DebugInfo.DebugInfoType.HERO_XY, dfmt7, hero.transform.position.x, hero.transform.position.y);

			// Convert.ToInt32 rounds the float seconds to the nearest integer, and
			// TimeSpan.Minutes covers only 0 to 59, so 3725 seconds (1:02:05) prints as 02:05.
			var ts = System.TimeSpan.FromSeconds(System.Convert.ToInt32(Singleton<GameSettings>.Instance.gameTime));
			var s7 = debugInfo.GetStr(DebugInfo.DebugInfoType.GAME_TIME, "{0:D2}:{1:D2}\n", ts.Minutes, ts.Seconds);

			var s8 = debugInfo.GetStr(DebugInfo.DebugInfoType.LEVELDATA_LEVEL, dfmt9, levelData.level);
			var s8_1 = debugInfo.GetStr(DebugInfo.DebugInfoType.SPAWN_IDLETIME, "Idle time:\t{0}\n", levelData.TimeIdle);

			var s9 = debugInfo.GetStr(DebugInfo.DebugInfoType.BAD_SPAWNS, dfmt11, Singleton<GameSettings>.Instance.BadSpawns);
			string s10 = string.Empty;
			if (debugInfo.GetDebugLine(DebugInfo.DebugInfoType.WEAPON_MODS) != null)
			{
				s10 = WeaponModsManager.Instance().GetInfo();
			}

			bool bNormalize = false;
			var s11 = debugInfo.GetStr(DebugInfo.DebugInfoType.WEAPON_DAMAGE,
				dfmt12, instance.GetHeroWeapon().GetCurDamage(ref bNormalize, true));

			int val = Mathf.RoundToInt(Singleton<GameSettings>.Instance.heroDollars);
			var s12 = debugInfo.GetStr(DebugInfo.DebugInfoType.HERO_MONEY, dfmt13, val);

			float speedCar = _heroController.CurrentSpeed;
			var s13 = debugInfo.GetStr(DebugInfo.DebugInfoType.CURRENT_SPEED, dfmt14, speedCar);

			string s = s0 + s1 + s2 + s3 + s4 + s5 + s6 + s7;
			s += (s8 + s8_1 + s9 + s11 + s12 + s10 + s13);
			hud.ShowDebugText(s);
		}

		/// <summary>
		/// Called every frame from Update once the scene is inited, and returns at once when the
		/// debug panel is off. Each line is appended only if debugInfo handles its type.
		/// </summary>
		void ShowDebugInfo()
		{
			if (!Singleton<GameSettings>.Instance.GlobalParams.showDebugPanel) return;

			// Clears the text while keeping the buffer's capacity.
			dbgTextBuffer.Remove(0, dbgTextBuffer.ToString().Length);
			LifeLevel levelData = GamerController.Session.LifeLevels.GetCurrentLevelData();
			debugInfo.AppendStr(dbgTextBuffer, DebugInfo.DebugInfoType.AVAILABLE_ENEMIES, dfmt1, enemyGenerator.availableEnemies.Count, levelData.MaxEnemies);
			debugInfo.AppendStr(dbgTextBuffer, DebugInfo.DebugInfoType.HERO_LEVEL, dfmt2, GamerController.Session.Level);
			debugInfo.AppendStr(dbgTextBuffer, DebugInfo.DebugInfoType.HERO_EXP, dfmt3, GamerController.Session.Exp);
			debugInfo.AppendStr(dbgTextBuffer, DebugInfo.DebugInfoType.HERO_SPEED, dfmt4, BonusManager.Instance().GetHeroRealSpeed(GetHeroAttribute(ERPGAttributeType.SPEED).CurValue));
			// GetHeroRealFireSpace returns seconds between shots, so its inverse is shots per
			// second; a spacing of 0.25 gives 4.00.
			debugInfo.AppendStr(dbgTextBuffer, DebugInfo.DebugInfoType.FIRE_RATE, dfmt5, (1.0f / GetHeroRealFireSpace()), _heroWeapon.GetCurWeaponFireRate());

			debugInfo.AppendStr(dbgTextBuffer, DebugInfo.DebugInfoType.FPS, dfmt6, CommonHelper.instance.fpsString);
			debugInfo.AppendStr(dbgTextBuffer, DebugInfo.DebugInfoType.HERO_XY, dfmt7, hero.transform.position.x, hero.transform.position.y);

			var ts = System.TimeSpan.FromSeconds(System.Convert.ToInt32(Singleton<GameSettings>.Instance.gameTime));
			debugInfo.AppendStr(dbgTextBuffer, DebugInfo.DebugInfoType.GAME_TIME, dfmt8, ts.Minutes, ts.Seconds);

			var ts2 = System.TimeSpan.FromSeconds(System.Convert.ToInt32(Singleton<GameSettings>.Instance.stageTime));
			debugInfo.AppendStr(dbgTextBuffer, DebugInfo.DebugInfoType.STAGE_TIME, dfmt17, ts2.Minutes, ts2.Seconds);

			debugInfo.AppendStr(dbgTextBuffer, DebugInfo.DebugInfoType.LEVELDATA_LEVEL, dfmt9, levelData.level);
			debugInfo.AppendStr(dbgTextBuffer, DebugInfo.DebugInfoType.SPAWN_IDLETIME, dfmt10, levelData.TimeIdle);
			debugInfo.AppendStr(dbgTextBuffer, DebugInfo.DebugInfoType.BAD_SPAWNS, dfmt11, Singleton<GameSettings>.Instance.BadSpawns);

			// The weapon mods text is appended as is, without a format, when a WEAPON_MODS line is
			// configured.
			if (debugInfo.GetDebugLine(DebugInfo.DebugInfoType.WEAPON_MODS) != null)
			{
				dbgTextBuffer.Append(WeaponModsManager.Instance().GetInfo());
			}

			bool bNormalize = false;
			debugInfo.AppendStr(dbgTextBuffer, DebugInfo.DebugInfoType.WEAPON_DAMAGE, dfmt12,
				instance.GetHeroWeapon().GetCurDamage(ref bNormalize, false));

			int val = Mathf.RoundToInt(Singleton<GameSettings>.Instance.heroDollars);
			debugInfo.AppendStr(dbgTextBuffer, DebugInfo.DebugInfoType.HERO_MONEY, dfmt13, val);

			float speedCar = _heroController.CurrentSpeed;
			debugInfo.AppendStr(dbgTextBuffer, DebugInfo.DebugInfoType.CURRENT_SPEED, dfmt14, speedCar);

			var stg = StageManager.GetStageByIndex(StageManager.CurrentStageId);
			// Stage ids are zero-based, so the panel shows id + 1.
			debugInfo.AppendStr(dbgTextBuffer, DebugInfo.DebugInfoType.STAGE_NAME, dfmt15, stg.stageName, StageManager.CurrentStageId + 1);
			debugInfo.AppendStr(dbgTextBuffer, DebugInfo.DebugInfoType.LIFE_LEVELS, dfmt16, GamerController.Session.LifeLevels.gameObject.name, levelData.level);

			var carAtt = GetHeroAttribute(ERPGAttributeType.CAR_HP);
			if (carAtt != null)
			{
				debugInfo.AppendStr(dbgTextBuffer, DebugInfo.DebugInfoType.HERO_CAR_HP, dfmt18, carAtt.CurValue, carAtt.BaseValue);
			}
			hud.ShowDebugText(dbgTextBuffer.ToString());
		}

		/// <summary>
		/// The money penalty follows heroResurrectionType. ERASE_MONEY always clears dollars,
		/// NOT_ERASE_MONEY never does, and NOT_ERASE_MONEY_AT_EASY clears them only on HARDCORE.
		/// The revive coroutine then handles the visuals.
		/// </summary>
		private void OnReviveHero()
		{
			Debug.Log("OnReviveHero");
			_heroHealth.Revive();

			switch (Singleton<GameSettings>.Instance.heroResurrectionType)
			{
				case GameSettings.HeroResurrectionType.ERASE_MONEY:
					Singleton<GameSettings>.Instance.heroDollars = 0;
					break;
				case GameSettings.HeroResurrectionType.NOT_ERASE_MONEY:
					break;
				case GameSettings.HeroResurrectionType.NOT_ERASE_MONEY_AT_EASY:
					if (GamerController.Session.Difficulty == GameSettings.EGameDifficulty.HARDCORE)
					{
						Singleton<GameSettings>.Instance.heroDollars = 0;
					}
					break;
				default:
					break;
			}

			StartCoroutine(ReviveHero());
		}

		/// <summary>
		/// Unpauses and hides the pause panel.
		/// </summary>
		private void OnContinueGame()
		{
			PauseGame(false, true, true);
		}

		/// <summary>
		/// Chooses the restart status from the status at death, so that PlayVideoAndLoadStage later
		/// sees a restart. Then it unfreezes time, parks the camera, fades out, saves what the
		/// difficulty options ask for, resets the session and managers, and teleports to the
		/// current stage. doSave is !saveAll, so a full save made here is not repeated by
		/// StageTeleport.
		/// </summary>
		private IEnumerator RestartSequence()
		{
			if (GameSettings.gameStatus == GameStatus.ENTER_TO_BANK || GameSettings.gameStatus == GameStatus.BANK_BOSS_DEAD)
			{
				SetGameStatus(GameStatus.RESTART_AFTER_DEAD_INBANK);
			}
			else
			{
				SetGameStatus(GameStatus.RESTART_AFTER_DEAD);
			}
			Singleton<GameSettings>.Instance.tutorialAbort = true;

			UnlockGame();
			ShowDiePanel(false);

			// hide all content
			var apCam = Camera.main.GetComponent<APCamera>();
			apCam.enabled = false;
			Camera.main.cullingMask = (int)Singleton<GameSettings>.Instance.GlobalParams.cameraCullingMaskForLoadImage;
			Camera.main.transform.position = new Vector3(0, 0, -10);
			Camera.main.orthographicSize = 5f;
			// Show fade
			yield return StartCoroutine(CommonFuncs.FadeOutImage(dieHeroImage,
				Singleton<GameSettings>.Instance.GlobalParams.startScenefadeOutTime));
			hud.gameObject.SetActive(false);

			// save all talents
			if(GamerController.Session.GetDifficultyOptions().restartTalentsAndPoints)
			{
				TalentsManager2.Instance().SaveTalents();
			}

			// save xp and money
			if (GamerController.Session.GetDifficultyOptions().restartXPAndMoney)
			{
				SavesManager.SaveXPandMoney(GamerController.Session);
			}

			// full save
			bool saveAll = GamerController.Session.GetDifficultyOptions().restartAll;
			if (saveAll)
			{
				SavesManager.Save(GamerController.Session);
			}


			// ------- reset ------
			// reset session data
			GamerController.Session.ResetSession();
			Singleton<GameSettings>.Instance.Reset();

			SavesManager.SoftReset();
			StageManager.Reset();

			Singleton<RageManager>.Instance.Reset();

			//Reset talents
            TalentsManager2.Instance().ResetData();

			// Destroys the HeroData object; FindHeroData in the next Start then builds a fresh one
			// from the prefab.
			Object.Destroy(GamerController.Session.CurrentGO);

			// Start all from default - like first time from Start on awake
			_inited = false;

			// With restartMapScene set, the active scene is reloaded instead of the stage's own
			// location.
			ScenesData.SceneData sd = GameSettings.FindActiveSceneData();
			if (sd != null && sd.restartMapScene == true)
			{
				StageTeleport(StageManager.CurrentStageId, 
					true,
					!saveAll,		// just load saved data
					true
					);
			}
			else
			{
				StageTeleport(StageManager.CurrentStageId,
					true,				 
					!saveAll,		// just load saved data
					false
					);
			}

		}

		// called by PAUSE canvas
		private void OnRestartGame()
		{
			StartCoroutine(RestartSequence());
		}

		/// <summary>
		/// After a death, the status becomes RESTART_AFTER_DEAD with no save; otherwise the session
		/// is saved when autoSaveOnMainMenu is set, and the status becomes EXIT_GAME. The rest
		/// matches the restart reset, followed by a synchronous load of "StartScene".
		/// </summary>
		private void OnExitGame()
		{
			Debug.Log("OnExitGame");

			// save state
			if (GameSettings.gameStatus == GameStatus.HERO_DEAD)
			{
				SetGameStatus(GameStatus.RESTART_AFTER_DEAD);
			}
			else
			{
				if (Singleton<GameSettings>.Instance.GlobalParams.autoSaveOnMainMenu)
				{
					SavesManager.Save(GamerController.Session);
				}
				SetGameStatus(GameStatus.EXIT_GAME);
			}

			Singleton<GameSettings>.Instance.tutorialAbort = true;

			UnlockGame();

			// 3) reset parameters
			Singleton<GameSettings>.Instance.Reset();

			GamerController.Session.ResetSession();

			// Global destroy
			Object.Destroy(GamerController.Session.CurrentGO);

			// 5) change scene to
			SceneManager.LoadScene("StartScene");
		}

		// returns data for this level or null
		public EmptyCarProfile FindEmptyCarProfile(int level)
		{
			if (emptyCarPlan == null)
			{
				return null;
			}

			for (int i= 0; i < emptyCarPlan.profile.Length; i++)
			{
				EmptyCarProfile profile = emptyCarPlan.profile[i];
				if (profile.levelAppearence == level)
				{
					return profile;
				}
			}

			return null;
		}

		/// <summary>
		/// Per-frame order: talents update, debug panel, pause and back input, timers, HUD values.
		/// The timers use scaled deltaTime, so they stop while the time scale is 0.
		/// </summary>
		void Update()
		{
			if (!_inited)
			{
				return;
			}

			TalentsManager2.Instance().Update();
			ShowDebugInfo();

			// A garbage collection is forced as pause opens, so its stall happens while play is
			// frozen. While the hero is dead the game stays locked behind the die panel, so pause
			// and back do nothing.
			if (!_heroHealth.IsDead && Singleton<JoystickManager>.Instance.CheckPressPause())
			{
				if (!_paused)
				{
					GC.Collect();
					PauseGame(true, true, true);
				}
				else
				{
					PauseGame(false, true, true);
				}
			}

			// Back can only close pause, never open it.
			if (!_heroHealth.IsDead && Singleton<JoystickManager>.Instance.CheckPressBack() && _paused)
			{
				PauseGame(false, true, true);
			}

			// Both clocks advance together; only DelayedStart resets stageTime.
			Singleton<GameSettings>.Instance.gameTime += Time.deltaTime;
			Singleton<GameSettings>.Instance.stageTime += Time.deltaTime;

			LifeLevel levelData = GamerController.Session.LifeLevels.GetCurrentLevelData();
			RPGAttribute hpAtt = GetHeroAttribute(ERPGAttributeType.HP);
			// The hero level and the anarchy level are passed one-based; level time and duration
			// are rounded to whole seconds.
			SetHudValues(hpAtt.CurValue, hpAtt.BaseValue,
				GamerController.Session.Level + 1,
				GamerController.Session.GetCurrentExpForLevelUp(),
				GamerController.Session.GetTotalExpForLevelUp(),
				GamerController.Statistics.GetTotalKills(),
				levelData.level + 1,
				Mathf.RoundToInt(levelData.levelTime),
				Mathf.RoundToInt(levelData.Duration));
		}

		/// <summary>
		/// Runs after movement, so the HP bar follows the hero's position for the current frame. In
		/// a car, the CAR_HP attribute is selected and its world bar hidden. On foot, the HP bar is
		/// shown and placed at the hero with the heroHpBar_y offset. A missing attribute skips
		/// both.
		/// </summary>
		void LateUpdate()
		{
			if (!_inited)
			{
				return;
			}

			if (_heroHealth.IsDead) return;

			RPGAttribute at = _heroController.IsInCar ? GetHeroAttribute(ERPGAttributeType.CAR_HP) : GetHeroAttribute(ERPGAttributeType.HP);
			if (at == null) return;

			if (_heroController.IsInCar)
			{
				at.ShowBar(false, gameObject);
			}
			else
			{
				at.ShowBar(true, gameObject);
				at.UpdateBar(_heroController.transform.position, Singleton<GameSettings>.Instance.GlobalParams.heroHpBar_y);
			}
		}

		private delegate void Task();

		/// <summary>
		/// Invoke resolves the method by name on this component, so the task has to be a
		/// parameterless method of GameManager.
		/// </summary>
		private void MyInvoke(Task task, float time)
		{
			Invoke(task.Method.Name, time);
		}

		public void ShowDiePanel(bool show)
		{
			// Remembered so that UpdatePanel shows the die panel again only while it is up.
			wasdiePanel = show;
			// hasFreePoints and canBuyMod are computed here, but hud.ShowDiePanel gets CanBuyAnyMod
			// called again.
			var hasFreePoints = TalentsManager2.Instance().GetFreePoints() > 0;
			var canBuyMod = WeaponModsManager.Instance().CanBuyAnyMod();
			hud.ShowDiePanel(show, hasFreePoints, WeaponModsManager.Instance().CanBuyAnyMod());
		}

		/// <summary>
		/// Calls ShowDiePanel again, recomputing the talent and mod flags, but only while the die
		/// panel is up.
		/// </summary>
		public void UpdatePanel()
		{
			if (wasdiePanel)
			{
				ShowDiePanel(true);
			}
		}

		//-------------------------- messanger
		private UI_Messanger messanger;

		public UI_Messanger Messanger
		{
			get
			{   //lazy addition
				if(messanger == null)
				{
					messanger = Instantiate(Singleton<GameSettings>.Instance.GlobalParams.messangerPrefab);
				}
				return messanger;
			}
		}

		/// <summary>
		/// Hides the current message; goes through Messanger, so it can create the messenger
		/// instance.
		/// </summary>
		public void HideTooltips()
		{
			Messanger.ShowMsg(false);
		}

		/// <summary>
		/// Looks only among the HUD's direct children by name; returns null when there is no such
		/// child or it has no Image.
		/// </summary>
		public Image FindHudImage(string img_name)
		{
			Image img = null;
			var tr = instance.hud.transform.FindChild(img_name);
			if (tr != null)
			{
				img = tr.GetComponent<Image>();
			}
			return img;
		}

		/// <summary>
		/// Same direct-child lookup for a Slider; a warning is logged only when showError is true.
		/// </summary>
		public Slider FindHudSlider(string s_name, bool showError=false)
		{
			Slider slider = null;
			var tr = instance.hud.transform.FindChild(s_name);
			if (tr != null)
			{
				slider = tr.GetComponent<Slider>();
			}
			if(slider==null && showError)
			{
				Debug.LogWarning(s_name + " no found Slider!");
			}
			return slider;
		}

		public void FindMessanger()    // startup only
		{
			// The Messanger property creates the prefab instance if none exists yet; the scene
			// search below is reached only when that returns null.
			UI_Messanger olm = Messanger;
			if(olm!=null)
			{
				return;
			}

			messanger = FindObjectOfType<UI_Messanger>();
			if (messanger == null)
			{
				Debug.LogWarning("cant find UI_Messanger");
			}
		}

		/// <summary>
		/// An active object from an earlier call is renamed and deactivated before Destroy, which
		/// takes effect only at the end of the frame. A name lookup in the meantime cannot find it.
		/// The new FSM instance takes the name inactive and is activated by the caller.
		/// </summary>
		UnityEngine.GameObject GetBankTutorPrefab()
		{
			FindMessanger();

			var bktutor_prefab_name = "xxxShowTalents";
			var bt = GameObject.Find(bktutor_prefab_name);
			if (bt != null)
			{
				bt.name = "xxxShowTalentsdel";
				bt.SetActive(false);
				Destroy(bt);
			}

			var bankTutorFSM_Prefab = Singleton<GameSettings>.Instance.GlobalParams.bankTutorFSMPrefab;
			var bankTutorFSM = Instantiate(bankTutorFSM_Prefab);
			bankTutorFSM.name = bktutor_prefab_name;
			bankTutorFSM.SetActive(false);

			return bankTutorFSM;
		}

		/// <summary>
		/// Every state is removed from the new FSM, and a child "unpause" object with an
		/// unpauseState is added. The method returns the FSM's child transform named sname, which
		/// is null when there is none.
		/// </summary>
		Transform GetTutorStateAndMakeUnpause(string sname, ref GameObject result, ref unpauseState us)
		{
			result = GetBankTutorPrefab();
			BaseFSM prefab_fsm = result.GetComponent<BaseFSM>();
			prefab_fsm.states.Clear();

			// add unpause state
			var go = new GameObject("unpause");
			us = go.AddComponent<unpauseState>();
			us.transform.SetParent(result.transform);

			// add talents state
			var st = prefab_fsm.transform.FindChild(sname);
			return st;
		}

		/// <summary>
		/// Also read by show_talents and show_upgrades: while the die panel is up, their screens
		/// close without unpausing.
		/// </summary>
		bool wasdiePanel = false;

		const string tname = "xxxShowTalents";
		/// <summary>
		/// The FSM holds the talents state first and the unpause state second. The time scale is
		/// set to 1 so the short waits can elapse. After the panel's tooltips are enabled, the time
		/// scale is dropped to 0.0001; at that scale, one scaled second lasts 10000 real seconds.
		/// </summary>
		IEnumerator show_talents()
		{   // talents
			GameObject result = null;

			unpauseState unpause = null;
			var st = GetTutorStateAndMakeUnpause("TutorTalents", ref result, ref unpause);
			BaseFSM prefab_fsm = result.GetComponent<BaseFSM>();

			TutorStateTalents state = st.GetComponent<TutorStateTalents>();
			state.hideResetButton = true;
			if(wasdiePanel || !Singleton<GameSettings>.Instance.GlobalParams.comfirmClosePauseScreen)
			{
				state.SetNotUnPause();
			}

			prefab_fsm.states.Add(state);
			prefab_fsm.states.Add(unpause);

			Time.timeScale = 1;
			result.SetActive(true);
			yield return new WaitForSeconds(0.01f);

			Messanger.ShowMsg(false);

			yield return new WaitForSeconds(0.1f);
			Image popupImage = BonusCanvasManager.instance.TalenstPanel;
			TalentsPanelUI2 panel = popupImage.gameObject.GetComponent<TalentsPanelUI2>();
			panel.SetCanTooltip();

			Time.timeScale = 0.0001f;
		}

		public void ShowTalents()
		{
			StartCoroutine(show_talents());
		}

		// MODS
		IEnumerator show_upgrades()
		{
			GameObject result = null;

			unpauseState unpause = null;
			Transform st = GetTutorStateAndMakeUnpause("TutorMods", ref result, ref unpause);
			BaseFSM prefab_fsm = result.GetComponent<BaseFSM>();

			TutorStateMods state = st.GetComponent<TutorStateMods>();
			state.hideResetButton = true;
			if (wasdiePanel || !Singleton<GameSettings>.Instance.GlobalParams.comfirmClosePauseScreen)
			{
				state.SetNotUnPause();
			}

			prefab_fsm.states.Add(state);
			prefab_fsm.states.Add(unpause);

			Time.timeScale = 1;
			result.SetActive(true);
			yield return new WaitForSeconds(0.01f);

			Messanger.ShowMsg(false);

			yield return new WaitForSeconds(0.1f);
			Image popupImage = BonusCanvasManager.instance.WeaponModsPanel;
			WeaponModsPanelUI panel = popupImage.gameObject.GetComponent<WeaponModsPanelUI>();
			panel.SetCanTooltip();

			Time.timeScale = 0.0001f;
		}

		public void ShowMods()
		{
			StartCoroutine(show_upgrades());
		}

		/// <summary>
		/// With level 7, HP 85 of 100 and the labels "LV" and "HP", format_s1 gives "LV  7  HP
		/// 85/100". Widths are minimums, so a value such as 85.5 is printed in full.
		/// </summary>
		const string format_s1 = "{3} {0,2}  {4} {1,3}/{2,3}";
		const string format_s2 = "{2} {0,6}  {3} {1,3}";

		/// <summary>
		/// Each label switches to its short localized form when Screen.width is below
		/// screenWidthForShortNames. The experience and anarchy values go to the HUD unformatted.
		/// </summary>
		public void SetHudValues(float heroHealth, float heroMaxHealth, 
			int heroLevel, int heroExpToLevel, int maxLevelValue,
			int kills, int anarchyLevel, int anarchyLevelValue, int maxAnarchyLevel)
		{
			var levelLabel = Singleton<LocalizManager>.Instance.HeroLevel;
			if(Screen.width < Singleton<GameSettings>.Instance.GlobalParams.screenWidthForShortNames)
			{
				levelLabel = Singleton<LocalizManager>.Instance.ShortheroLevel;
			}

			var hpLabel = Singleton<LocalizManager>.Instance.HeroHp;
			if (Screen.width < Singleton<GameSettings>.Instance.GlobalParams.screenWidthForShortNames)
			{
				hpLabel = Singleton<LocalizManager>.Instance.ShortHeroHp;
			}

			var killsLabel = Singleton<LocalizManager>.Instance.HeroKills;
			if (Screen.width < Singleton<GameSettings>.Instance.GlobalParams.screenWidthForShortNames)
			{
				killsLabel = Singleton<LocalizManager>.Instance.ShortheroKills;
			}

			var anarchyLabel = Singleton<LocalizManager>.Instance.AnarchyLevel;
			if (Screen.width < Singleton<GameSettings>.Instance.GlobalParams.screenWidthForShortNames)
			{
				anarchyLabel = Singleton<LocalizManager>.Instance.ShortAnarchyLevel;
			}

			string s1 = string.Format(format_s1, heroLevel, heroHealth, heroMaxHealth, levelLabel, hpLabel);
			string s2 = string.Format(format_s2, kills, anarchyLevel, killsLabel, anarchyLabel);
			hud.SetHUDPanelValues(s1, s2, heroExpToLevel, maxLevelValue, anarchyLevelValue, maxAnarchyLevel);
		}

		public void RunNewWeaponPopup(WeaponClass wc)
		{
			StartCoroutine(NewWeaponPopup(wc));
		}

		/// <summary>
		/// The localization key is "new_weapon" plus heropopup_id + 1; for example, id 0 reads
		/// "new_weapon1" for both the text and the sound id. The coroutine waits for the sound's
		/// length only when PlaySelfSound reports a positive length.
		/// </summary>
		public IEnumerator NewWeaponPopup(WeaponClass wc)
		{
			if (wc == null)
			{
				yield break;
			}

			string txt = Singleton<LocalizManager>.Instance.GetLocalizedValue("new_weapon" + (wc.heropopup_id + 1));
			int snd = Singleton<LocalizManager>.Instance.GetLocalizedSoundValue("new_weapon" + (wc.heropopup_id + 1));

			var hl = hero.GetComponent<HeroPopup>();
			if(hl!=null)
			{
				hl.PopupMsg(txt, Singleton<GameSettings>.Instance.GlobalParams.heroPopupTime);
			}

			var len = SoundManager.instance.PlaySelfSound(snd, 0f, 0f, null, false);
			if(len > 0)
			{
				yield return new WaitForSeconds(len);
			}

			yield return 0;
		}

		/// <summary>
		/// Forwards to GameSettings; RestartSequence, OnExitGame and PlayVideoAndLoadStage read the
		/// result through GameSettings.gameStatus.
		/// </summary>
		public void SetGameStatus(GameStatus gs)
		{
			Singleton<GameSettings>.Instance.SetGameStatus(gs);
		}

		/// <summary>
		/// Requires the hero weapon to be a HeroWeapon; the cast throws otherwise. Rage divides the
		/// spacing between shots: 0.5 s with a modifier of 2 becomes 0.25 s. A modifier of 0 is
		/// treated as 1.
		/// </summary>
		public float GetHeroRealFireSpace()
		{
			HeroWeapon heroWeapon = (HeroWeapon)_heroWeapon;
			float cur_weapon_fire_rate = heroWeapon.GetNormalCurWeaponFireRate();
			float rage = 1.0f;

			if (Singleton<RageManager>.Instance.RageIsActivated)
			{
				rage = Singleton<GameSettings>.Instance.GlobalParams.RageModHeroWeaponFireRate;
			}
			if (rage == 0f) { rage = 1.0f; }	// protection
			cur_weapon_fire_rate = cur_weapon_fire_rate / rage;
			return cur_weapon_fire_rate;
		}

		/// <summary>
		/// Scales a speed: base times RageModHeroSpeed while rage is active, and otherwise the base
		/// unchanged.
		/// </summary>
		public float GetHeroRealSpeed(float baseSpeed)
		{
			float heroRealSpeed = baseSpeed;

			float rageMod = 1.0f;
			if (Singleton<RageManager>.Instance.RageIsActivated)
			{
				rageMod = Singleton<GameSettings>.Instance.GlobalParams.RageModHeroSpeed;
			}
			heroRealSpeed *= rageMod;

			return heroRealSpeed;
		}

		/// <summary>
		/// Same rage scaling as the parameterless overload, applied to the given base instead of
		/// the current weapon's rate.
		/// </summary>
		public float GetHeroRealFireSpace(float baseFireRate)
		{
			float heroRealFireSpace = baseFireRate;

			float rageMod = 1.0f;
			if (Singleton<RageManager>.Instance.RageIsActivated)
			{
				rageMod = Singleton<GameSettings>.Instance.GlobalParams.RageModHeroWeaponFireRate;
			}
			if (rageMod == 0f) { rageMod = 1.0f; }	// protection
			heroRealFireSpace /= rageMod;

			return heroRealFireSpace;
		}

		private GameObject _legsSprite = null;

		/// <summary>
		/// Tints the hero sprite and the legs cached in Awake together.
		/// </summary>
		public void SetHeroSpriteColor(Color spriteColor)
		{
			CommonFuncs.SetSpriteColor(_heroController.HeroSprite, spriteColor);
			CommonFuncs.SetSpriteColor(_legsSprite, spriteColor);
		}

		public Color GetHeroSpriteColor()
		{
			return CommonFuncs.GetSpriteColor(_heroController.HeroSprite);
		}

		// сетим обратный цвет
		public void RestoreHeroColor()
		{
			SetHeroSpriteColor(_heroColor); // цвет дефолтный загружен из персонажа
		}

		// Returns color for backlight of hero when his goodtime has ended
		public Color GetHeroGoodTimeEndBlinkColor()
		{
			if (Singleton<RageManager>.Instance.RageIsActivated)
			{
				return Singleton<GameSettings>.Instance.GlobalParams.RageHeroGoodTimeEndBlinkColor;
			}
			return Singleton<GameSettings>.Instance.GlobalParams.heroGoodTimeEndBlinkColor;
		}

		/// <summary>
		/// Does nothing when the hero has no HeroPopup.
		/// </summary>
		public void ShowHeroPopup(string msg, float duration)
		{
			var hl = hero.GetComponent<HeroPopup>();
			if (hl != null)
			{
				hl.PopupMsg(msg, duration);
			}
		}

		/// <summary>
		/// The cry plays only while rage is active; a negative RageHeroCrySound id disables it.
		/// </summary>
		public void PlayHeroWarCray()
		{
			if(!Singleton<RageManager>.Instance.RageIsActivated)
			{
				return;
			}

			if(Singleton<GameSettings>.Instance.GlobalParams.RageHeroCrySound >= 0)
			{
				SoundManager.instance.PlaySelfSound(Singleton<GameSettings>.Instance.GlobalParams.RageHeroCrySound, 0f, 0f, null, true);
			}
		}

		/// <summary>
		/// Forwards hero damage to RageManager.
		/// </summary>
		public void OnHeroDamage()
		{
			Singleton<RageManager>.Instance.OnHeroDamage();
		}

		// Returns display size coefficient
		public float GetDisplaySizeCoef()
		{
			// Height over width; for example, 1080/1920 gives 0.5625 on a landscape screen.
			return ((float)Screen.height)/((float)Screen.width);
		}

		// Random point hMin..hMax from center (vertical range scaled by the display coefficient
		// when useDisplayCoef); wh is the width and height of the area searched.
		public Vector2 CalcMobPos(float hMin, float hMax, Vector3 center, out Vector2 wh, bool useDisplayCoef)
		{
			// x and y take separate random radii, so the point lies anywhere inside the box wh
			// centred on center. For example, hMin 2, hMax 4 and coef 0.5625 give |x| up to 4, |y|
			// up to 2.25 and wh = (8, 4.5).
			float coef = useDisplayCoef ? GetDisplaySizeCoef() : 1f;
			float angle = UnityEngine.Random.Range(0f, 360f) * Mathf.Deg2Rad;
			float x = UnityEngine.Random.Range(hMin, hMax) * Mathf.Sin(angle);
			float y = UnityEngine.Random.Range(hMin * coef, hMax * coef) * Mathf.Cos(angle);
			wh = new Vector2(hMax * 2f, hMax * coef * 2f);
			return new Vector2(center.x + x, center.y + y);
		}

		/// <summary>
		/// Reuses an object named "HeroData" or creates one from the prefab, then registers it as
		/// the session's current object. After that it applies talents and touches the mods and
		/// bonus managers.
		/// </summary>
		private void FindHeroData()
		{
			GameObject hd = GameObject.Find("HeroData");
			if (hd == null)
			{
				if (Singleton<GameSettings>.Instance.GlobalParams.heroDataPrefab == null)
				{
					Debug.LogError("Object heroDataPrefab is not founded");
				}
				
				hd = Instantiate(Singleton<GameSettings>.Instance.GlobalParams.heroDataPrefab);
				hd.name = "HeroData";
			}

			GamerController.Session.SetCurrentGO(hd);
			FindTalentsManager();
			FindWeaponModsManager();
			BonusManager.Instance();
		}

		/// <summary>
		/// Adds a KarateController only when the hero has none, so repeated calls do not stack
		/// components.
		/// </summary>
		private void AddHeroComponents()
		{
			// add components to hero
			KarateController kc = hero.GetComponent<KarateController>();
			if (kc == null)
			{
				kc = hero.AddComponent<KarateController>();
			}

			if (emptyCarPlan == null)
			{
				emptyCarPlan = Singleton<GameSettings>.Instance.GlobalParams.emptyCarPlan;
			}
		}

		/// <summary>
		/// Applies the saved talents through the manager instance.
		/// </summary>
		private void FindTalentsManager()
		{
			TalentsManager2.Instance().ApplyTalents();
		}

		/// <summary>
		/// Calls Instance() and discards its return value.
		/// </summary>
		private void FindWeaponModsManager()
		{
			WeaponModsManager.Instance();
		}

		/// <summary>
		/// An existing "TrashMan" is left in place; otherwise the prefab is instantiated as a child
		/// of this manager.
		/// </summary>
		private void FindTrashMan()
		{
			GameObject tm = GameObject.Find("TrashMan");
			if (tm == null)
			{
				if (trashManPrefab == null)
				{
					Debug.LogError("Object trashManPrefab is not founded");
				}
				
				tm = Instantiate(trashManPrefab);
				tm.name = "trashMan";
				tm.transform.parent = gameObject.transform;
			}
		}
		private void PreparePlayVideo()
		{   // подготовка к воспроизведению комиксов
			// The hero is locked with LockGame(false), which disables input without freezing time,
			// so the comic's own waits still run. The camera is recentred at its current depth
			// with size 5.
			var ac = Camera.main.GetComponent<APCamera>();
			if (ac != null)
			{
				ac.enabled = false;
			}

			Camera.main.transform.position = new Vector3(0, 0, Camera.main.transform.position.z);

			if (hero != null)
			{
				LockGame(false);
				hero.SetActive(false);
			}

			Camera.main.orthographicSize = 5f;
		}

		/// <summary>
		/// A prefab without ComicsPlayer2 is still instantiated, but nothing is played and the
		/// coroutine ends.
		/// </summary>
		private IEnumerator PlayVideo(GameObject videoPrefab)
		{
			if (videoPrefab == null)
			{
				yield break;
			}

			GameObject videoInstance = Instantiate(videoPrefab);
			ComicsPlayer2 cp = videoInstance.GetComponent<ComicsPlayer2>();
			videoInstance.transform.position = Vector2.zero;

			if (cp != null)
			{
				cp.SetAutoPlay(false);
				PreparePlayVideo();
				yield return new WaitForSeconds(0.1f);
				yield return StartCoroutine(cp.Play());
			}
		}

		/// <summary>
		/// The music fades for 0.5 s first. On a restart after death the comic plays only when
		/// cp_showAtRestart is set. keepActiveScene reloads the current scene instead of the
		/// stage's location.
		/// </summary>
		private IEnumerator PlayVideoAndLoadStage(StagesDataV2.StageData stage, bool keepActiveScene=false)
		{   
			float fadeTime = 0.5f;
			Singleton<GameSettings>.Instance.StopCurrentMusic(fadeTime);
			yield return new WaitForSeconds(fadeTime);

			bool sceneRestart = (GameSettings.gameStatus == GameStatus.RESTART_AFTER_DEAD || 
				GameSettings.gameStatus == GameStatus.RESTART_AFTER_DEAD_INBANK);
			bool checkRestart = true;

			if(sceneRestart)
			{
				checkRestart = Singleton<GameSettings>.Instance.GlobalParams.cp_showAtRestart;
			}

			if (checkRestart && stage.videoPrefab != null)
			{
				yield return StartCoroutine(PlayVideo(stage.videoPrefab));
			}

			var sceneName = stage.location;
			if (keepActiveScene)
			{
				sceneName = SceneManager.GetActiveScene().name;
			}

			yield return StartCoroutine(LoadLevel(sceneName));
		}

		// Загружает уровень (сцену) с переданым sceneData (а также комикс если задан)
		public void StageTeleport(int newStageId, bool resetLevels = true, bool doSave = true, bool keepActiveScene = false)
		{   // через задержку - очистить все, воспроизвести комикс и загрузить следующий уровень
			// Levels are reset and the new stage id is set before the optional save, so the save
			// runs with the new id already in place.
			if (resetLevels)
			{
				GamerController.Session.LifeLevels.ResetData();
			}

			StageManager.SetCurrentStageId(newStageId);

			if (doSave && GamerController.Session.GetDifficultyOptions().autoSaveLeaveScene)
			{
				SavesManager.Save(GamerController.Session);
			}

			StagesDataV2.StageData sd = StageManager.GetStageByIndex(StageManager.CurrentStageId);

			StartCoroutine(PlayVideoAndLoadStage(sd, keepActiveScene));
		}

		/// <summary>
		/// Advances to the next stage id with the default flags: reset levels, allow the save, load
		/// the stage's own scene.
		/// </summary>
		public void StageTeleport()
		{
			StageTeleport(StageManager.CurrentStageId + 1);
		}

		public bool IsEndGame()
		{
			return Singleton<GameSettings>.Instance.levelEndPressContinue;
		}

		/// <summary>
		/// When the level end has been confirmed, it reports the win and calls OnLeaveScene(7),
		/// which saves the life levels, before teleporting to the next stage.
		/// </summary>
		public void CheckEndGame()
		{
			if (IsEndGame())
			{
				Singleton<SOAStatsAchivesManager>.Instance.OnGameStateChange(SOAStatsAchivesManager.EGameState.k_EGameWinner, 0);
				Singleton<GameSettings>.Instance.OnLeaveScene(7);
				StageTeleport();
            }
		}
	
		// music
		private void SetMusicVolume(GameObject holder)
		{
			// GetComponentsInChildren(true) includes inactive objects; sources without a clip are
			// left unchanged.
			if (holder == null) return;
			
			AudioSource[] sources = holder.GetComponentsInChildren<AudioSource>(true);
			foreach (var source in sources)
			{
				if (source != null && source.clip != null)
				{
					source.volume = musicVolume;
				}
			}
		}

		private void InitGameSettings()
		{
			// The inspector's bankEnter reaches GameSettings only during the first two seconds of
			// game time, so scenes loaded later keep the earlier value.
			if (Singleton<GameSettings>.Instance.gameTime < 2)
			{
				Singleton<GameSettings>.Instance.bankEnter = bankEnter;
			}

			Singleton<GameSettings>.Instance.OnLeaveScene = (int arg) => { OnLeaveScene(arg); };
		}

		/// <summary>
		/// The three sliders are found as direct HUD children by name; all three get the same
		/// sizeBars size, and a missing child makes the GetComponent call throw.
		/// </summary>
		void SetupHeroBars()
		{
			Slider fuelBar = instance.hud.transform.Find("AmmoBar").GetComponent<Slider>();
			Slider healthBar = instance.hud.transform.Find("HealthBar").GetComponent<Slider>();
			Slider rageBar = instance.hud.transform.Find("RageBar").GetComponent<Slider>();

			RectTransform barHUD = (RectTransform)fuelBar.transform;
			barHUD.sizeDelta = Singleton<GameSettings>.Instance.GlobalParams.sizeBars;
			RectTransform barHP = (RectTransform)healthBar.transform;
			barHP.sizeDelta = Singleton<GameSettings>.Instance.GlobalParams.sizeBars;
			RectTransform barRage = (RectTransform)rageBar.transform;
			barRage.sizeDelta = Singleton<GameSettings>.Instance.GlobalParams.sizeBars;
		}

		void ShowDamage(bool crit, float dmg, GlobalParams.DamageHealEffect effect, GameObject go)
		{
			var p = Singleton<GameSettings>.Instance.GlobalParams;
			string s = string.Empty;
			// The popup uses rich text. For 37.6 damage, white and size 24 it reads
			// "<size=24><color=#FFFFFFFF><b>-</b>38</color></size>", since {1:0} rounds. With
			// showCritDamageAsText, a crit shows the localized text instead of the number.
			var color = effect.InfoColor;
			if(crit)
			{
				color = effect.CritDamageInfoColor;
			}
			string fmt = "<size={2}><color=#{0}><b>-</b>{1:0}</color></size>";
			s = string.Format(fmt, ColorUtility.ToHtmlStringRGBA(color), dmg, effect.FontSize);
			if(crit && p.showCritDamageAsText)
			{
				var localStr = Singleton<LocalizManager>.Instance.GetLocalizedValue("critText");
				s = string.Format(fmt, ColorUtility.ToHtmlStringRGBA(color), localStr, effect.FontSize);
			}

			StartCoroutine(hud.Messanger.PopupMsg(go.transform.position, s,
				effect.Duration, effect.StartHeight, 0.7f));
		}

		/// <summary>
		/// An enemy is always tinted, even when no number follows. Its popup is skipped for a
		/// non-crit hit while the effect is off, and whenever the enemy is already dead. The hero
		/// follows the same popup rule without the tint. Any other object gets nothing.
		/// </summary>
		public void OnMakeDamage(GameObject go, GameObject who, float damage, bool crit)
		{
			HUD h = instance.hud;
			BaseEnemy benemy = go.GetComponent<BaseEnemy>();
			var p = Singleton<GameSettings>.Instance.GlobalParams;
			if (benemy != null)
			{
				StartCoroutine(benemy.TintEnemy(p.EnemyDmgTintEffect.tintColor,
					p.EnemyDmgTintEffect.fadeInDuration, 
					p.EnemyDmgTintEffect.delay, 
					p.EnemyDmgTintEffect.fadeOutDuration));
				if(!crit && !p.enemyDmgEffect.ShowEffect)
				{
					return;
				}

				if(benemy.IsEnemyDead())
				{
					return;		// cancel damage here
				}

				ShowDamage(crit, damage, p.enemyDmgEffect, go);
			}
			else if (go == hero.gameObject)
			{
				if (!crit && !p.heroDmgEffect.ShowEffect) {
					return;
                }

				ShowDamage(crit, damage, p.heroDmgEffect, go);
			}
		}

		/// <summary>
		/// With the heal effect enabled, an enemy shows "+N". The hero shows "MAX HP" instead once
		/// current HP is within 0.1 of base HP; for example, 99.95 of 100 counts as full.
		/// </summary>
		public void OnHealing(GameObject go, float heal, float hpBefore)
		{
			var p = Singleton<GameSettings>.Instance.GlobalParams;
			var eff = p.heroHealEffect;
			if(!eff.ShowEffect)
				return;

			float fontSize = eff.FontSize;
			float duration = eff.Duration;

			HUD h = instance.hud;

			BaseEnemy benemy = go.GetComponent<BaseEnemy>();
			string s = string.Empty;
			float z = eff.StartHeight;
			if(benemy!=null)
			{
				s = string.Format("<size={2}><color=#{0}><b>+</b>{1:0}</color></size>",
					ColorUtility.ToHtmlStringRGBA(eff.InfoColor), heal, fontSize);
			}
			else if (go == hero.gameObject)
			{
				RPGAttribute rpg = GetHeroAttribute(ERPGAttributeType.HP);

				s = string.Format("<size={2}><color=#{0}><b>+</b>{1:0}</color></size>",
					ColorUtility.ToHtmlStringRGBA(eff.InfoColor), heal, fontSize);
				if (Math.Abs(rpg.CurValue - rpg.BaseValue) < 0.1f)
				{
					s = string.Format("<size={1}><color=#{0}><b>MAX HP</b></color></size>",
						ColorUtility.ToHtmlStringRGBA(eff.InfoColor), fontSize);
				}
			}

			StartCoroutine(h.Messanger.PopupMsg(go.transform, s, duration, z, 0.7f));
		}

		/// <summary>
		/// Passes the dead enemy on to BonusManager; a null object is ignored.
		/// </summary>
		public void OnEnemyDeaded(GameObject go)
		{
			if (go != null)
			{
				BonusManager.Instance().OnEnemyDeaded(go);
			}
		}

		// change AimCursor when joystick active
		private void OnMouseActivate()
		{
			// Expects an AimCursor on the main camera; the joystick callback below hides the
			// cursor the same way.
			AimCursor cur = Camera.main.GetComponent<AimCursor>();
			cur.ShowCursor();
		}

		private void OnJoystickActivate()
		{
			AimCursor cur = Camera.main.GetComponent<AimCursor>();
			cur.HideCursor();
		}
		private void MakeSceneEvents()
		{
			// Created as a child of the manager, keeping the local transform.
			var go = new GameObject("SceneEvents");
			go.AddComponent<SceneEvents>();
			go.transform.SetParent(transform, false);
		}

		private void FindHero()
		{
			// The scene's hero prefab is spawned under the configured hero name whenever one is
			// set. The name lookup runs only while hero is unassigned, so it can return that new
			// instance.
			ScenesData.SceneData activeSD = Singleton<GameSettings>.Instance.GlobalParams.scenesData.FindScene(
				SceneManager.GetActiveScene().name);
			if (activeSD != null && activeSD.heroPrefab != null)
			{
				GameObject obj = Instantiate(activeSD.heroPrefab);
				obj.name = Singleton<GameSettings>.Instance.GlobalParams.heroObjName;
			}

			if (hero == null)
			{
				hero = GameObject.Find(Singleton<GameSettings>.Instance.GlobalParams.heroObjName);
			}
		}
	}
}
