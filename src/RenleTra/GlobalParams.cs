/*
 * Holds the game's tunable settings in one ScriptableObject asset, grouped into regions, with no
 * logic beyond read-only accessors. Other code reaches it through
 * Singleton<GameSettings>.Instance.GlobalParams: HUDMessager takes its message panel prefab from
 * here, and HeroWeaponSelector reads topWeapons. Field initializers are only defaults. Once the
 * asset is saved, the values stored in it win, so changing an initializer here leaves existing
 * assets as they are. Nested serializable classes and the LevelKoef struct group related settings
 * so the inspector shows them together.
 */
using UnityEngine;

namespace RenleTra
{
    /// <summary>
    /// This is an asset, not a scene object, so values written to it while playing in the editor
    /// stay in the asset after play stops.
    /// </summary>
    public class GlobalParams : ScriptableObject {
    

#region GAME_SETTINGS


	/// <summary>
	/// Header and Tooltip attributes throughout only label the inspector; they do not change how
	/// fields are stored or read.
	/// </summary>
	[Header("Game Settings")]
	public Vector3 GlobalMapSpawnPosition = new Vector3(-4.5f, 7.4f, 0f);
	[Tooltip("Is Speed Depend Of Weapon")]
	public bool isSpeedDependOfWeapon = true;
	public int initRublCount = 9000;
	public int rewardForEnemy = 100;
	public float exhangeRate = 15f;
	public int dollarsForSecond = 50;
	public int victorySum = 2000;
	public float enterCarCooldown = 2f;
	public float dmgFromDestroyedCar = 1f;
	public bool tutorial = true;
	public float slowTagValue = 0.5f;
	public float slowTagCarDragValue = 10f;
	public bool ignoreCollidersForLoot = true;
	public bool dualwield_feature = true;
	public float enemyAttackDelay = 0.1f;
	public string localizedName = "ru";
	public float enemyCarDamage = 5f;
	public float enemyMagicAimForce = 1f;
	public float splashDamageKoef = 1f;
	/// <summary>
	/// This field and parallaxUpdateRate are private but serialized. They stay editable in the
	/// inspector, while code can only read them through the AcidDamageKoef and ParallaxUpdateRate
	/// getters further down.
	/// </summary>
	[SerializeField]
	private float acidDamageKoef = 1f;
	[SerializeField]
	private float parallaxUpdateRate = 0.02f;

#endregion

#region CURSOR_AND_AIM_TYPES

	public int initDollarCount;
	public bool enableSteamWorks;
	[Header("Cursors")]
	public CursorType cursorType = CursorType.MY_AUTO;
	/// <summary>
	/// Unity stores enum fields by their numeric value. Inserting or reordering members here
	/// changes what every saved cursorType means, so new members belong at the end.
	/// </summary>
	public enum CursorType
	{
		FORCE_SOFTWARE,
		UNITY_AUTO,
		MY_AUTO
	}
	public GameObject endGameVideoPrefab;
	public bool autoSaveOnMainMenu;
	public bool heroInCarIsVisible;
	public Texture2D aimCursor;
	public LayerMask cameraCullingMaskForLoadImage;

#endregion

#region HERO_POPUP
	[Header("Hero Popup")]
	public float heroPopupHeight = 1f;
	public float heroPopupTime = 5f;
	
#endregion

#region START_GAME_FADING

	[Header("Start FadeInOut")]
	public bool startScenefadeOut = true;
	public float startScenefadeInTime = 0.1f;
	public float startScenefadeOutTime = 0.1f;
	public Color startScenefadeColor = Color.black;
	public float heroDieImagefadeInTime = 3f;

#endregion

#region DAMAGE_AND_HEAL_EFFECTS
	public bool useTrashmenForWeaponEffect = true;
	public bool showCritDamageAsText = true;
	[Header("Popup Damage and Heal")]
	public bool showMakeDamage;

	/// <summary>
	/// All six settings are private serialized fields with getters only. Each instance is tuned in
	/// the inspector and is read-only to code. enemyDmgEffect, heroDmgEffect and heroHealEffect are
	/// three separately tuned instances of it.
	/// </summary>
	[System.Serializable]
    public class DamageHealEffect
	{
		[SerializeField] private Color infoColor = Color.red;
		[SerializeField] private Color critDamageInfoColor = new Color(1f, 0.5f, 0f);
		[SerializeField] private float fontSize = 12f;
		[SerializeField] private float startHeight = 1f;
		[SerializeField] private float duration = 0.5f;
		[SerializeField] private bool showEffect = true;

		public Color InfoColor
		{
			get { return infoColor; }
		}

		public Color CritDamageInfoColor
		{
			get { return critDamageInfoColor; }
		}

		public float FontSize
		{
			get { return fontSize; }
		}

		public float StartHeight
		{
			get { return startHeight; }
		}

		public float Duration
		{
			get { return duration; }
		}

		public bool ShowEffect
		{
			get { return showEffect; }
		}
	}

	/// <summary>
	/// Unlike DamageHealEffect, these fields are public. The only instance here is exposed through
	/// the getter-only EnemyDmgTintEffect, but that getter returns the object itself, so callers
	/// can still change its fields.
	/// </summary>
	[System.Serializable]
	public class DamageTintEffect
	{
		public float delay;
		public Color tintColor = Color.blue;
		public float fadeInDuration = 0.2f;
		public float fadeOutDuration = 0.2f;
	}

	[System.Serializable]
	public class WoundEffect
	{
		public bool doWoundEffect;
		public GameObject woundEffectPrefab;
		public GameObject crithitWoundEffectPrefab;
		public GameObject woundSpotsEffectPrefab;
		public float spotEffectDelay;
	}

	public EmptyCarPlan emptyCarPlan;
	public DamageHealEffect enemyDmgEffect;
	public DamageHealEffect heroDmgEffect;
	public DamageHealEffect heroHealEffect;
	/// <summary>
	/// Private and serialized, so the inspector sets it and code reads it through
	/// EnemyDmgTintEffect below.
	/// </summary>
	[SerializeField] private DamageTintEffect enemyDmgTintEffect;
	public DamageTintEffect EnemyDmgTintEffect
	{
		get
		{
			return enemyDmgTintEffect;
		}
	}
	/// <summary>
	/// Same pattern as enemyDmgTintEffect. The getters below hand out the WoundEffect object
	/// itself, so edits through them change the shared instance.
	/// </summary>
	[SerializeField] private WoundEffect heroWoundEffect;
	[SerializeField] private WoundEffect enemyDefaultWoundEffect;

	public WoundEffect HeroWoundEffect
	{
		get { return heroWoundEffect; }
	}

	public WoundEffect EnemyDefaultWoundEffect
	{
		get { return enemyDefaultWoundEffect; }
	}

	public bool spawnUseHeroAngle;

	public float AcidDamageKoef
	{
		get { return acidDamageKoef; }
	}

	public float ParallaxUpdateRate
	{
		get { return parallaxUpdateRate; }
	}

	#endregion

	#region DEBUG_INFO
	[Header("Debug")]
	public bool showDebugPanel;
	public bool enemySelfLogs;
	public bool soundsOFF;
	public bool useSafeSpawn;
	public bool enabledChitcodes;
	[Header("Debug Info")]
	public DebugInfo gmDebugInfo;
	public DebugInfo bankDebugInfo;
	public DebugInfo startDebugInfo;
	#endregion
	
	#region HUD
	public Sprite button_image;
	[Header("Strings")]
	public string pauseKey = "Cancel";
	public string bossLevelName = "BossLair";
	public string globalMapName = "GlobalMap";
	public string endGameName = "EndGame";
	[Header("Tags")]
	public string tagUniqueDrop = "UniqueDrop";
	public string heroObjName = "PlayerCombined";
	[Header("HUD")]
	public string heroDamageImage = "DamageImage";
	public HUD newHudPrefab;
	public Canvas screenFadingPrefab;
	public string miniBossHealthBar = "MiniBossHealthBar";
	public string bossHealthBar = "BossHealthBar";
	public float screenWidthForShortNames = 820f;
	public bool anarchyLevelInfoEnable;
	public Color barFrameColor = Color.blue;
	public Color heroHPBarColor = Color.green;
	public Color miniBossHPBarColor = Color.red;
	public Color heroLevelBarColor = Color.green;
	public Color anarchyLevelBarColor = Color.magenta;
	public Color heroHPBarBackColor = Color.gray;
	public Color miniBossHPBarBackColor = Color.gray;
	public Color heroLevelBarBackColor = Color.gray;
	public Color anarchyLevelBarBackColor = Color.gray;
	#endregion
	
	#region PREFABS
	[Header("Prefabs")]
	public GameObject heroDataPrefab;
	public SoundManager soundManagerPrefab;
	public HeroWeaponUpgradeManager heroWeaponUpgradeManagerPrefab;
	public GameObject HeroCarTirePrefab;
	public GameObject loadingImagePrefab;
	public BonusCanvasManager BonusCanvasManagerPrefab;
	public GameObject bankArrowPrefab;
	public GameObject spaceArrowPrefab;
	public GameObject chaseArrowPrefab;
	public GameObject msgPanelPrefab;
	public UI_Messanger messangerPrefab;
	#endregion
	
	#region PRELOADER
	[Header("Preloader")]
	public ScenePreloader scenePreloaderPrefab;
	public float hideAfterLoadDelay = 1f;

	/// <summary>
	/// txtColor and outlineColor have no initializer, so a new instance starts with both at (0, 0,
	/// 0, 0), which is fully transparent.
	/// </summary>
	[System.Serializable]
	public class PreloadHint
	{
		public int fonsize = 24;
		public Color txtColor;
		public Color outlineColor;
		public Vector2 textSize = new Vector2(800f, 400f);
		public FontStyle fontStyle;
	}
	#endregion
	
	#region HUD_INTERFACE
	[Header("HUD Interface")]
	public Font mainFont;
	#endregion
	
	#region BOSS_INTERFACE
	[Header("Boss")]
	public float boss_hpBarHeight = 1.5f;
	public bool smartHPBar = true;
	public float showHPBarAtHeroDist = 2f;
	#endregion
	
	#region HERO
	public float HeroCarTireTimeSpace = 0.1f;
	public float minSpeedForTire = 1f;
	public float changePivotCameraSpeed = 1f;
	[Header("Hero")]
	public LevelUpTable easyXpTable;
	public LevelUpTable hardXpTable;
	public Color heroGoodTimeEndBlinkColor = Color.red;
	
	public float defaultHP;
	public float defaultSpeed;
	public float defaultCarHP;
	public RPGAttributeTable hpTable;
	public RPGAttributeTable speedTable;
	public RPGAttributeTable carHpTable;
	/// <summary>
	/// HeroWeaponSelector reads this array by order. FindLesser walks it from the start, and
	/// FindGreater reads the entry at a position taken from the upgrade sequence. Reordering it
	/// therefore changes which weapon those methods pick.
	/// </summary>
	public int[] topWeapons;
	#endregion
	
	#region HERO_BARS
	[Header("Hero Bars")]
	public Vector2 sizeBars = new Vector2(100f, 10f);
	public float heroHpBar_y = 1f;
	public float heroAmmoBar_y = 0.8f;
	#endregion
	
	#region SAVE_SYSTEM
	[Header("Save System")]
	public bool saveAllXp;
	#endregion
	
	#region DIALOGS
	#endregion
	
	#region STAGES
	[Header("Stages")]
	public StagesData stagesData;
	public StagesDataV2 stagesDataV2;
	public bool showStageBtnTooltip;
	public bool showHeroAmmoBar;

	#endregion
	
	#region HEROSPAWN_RULES
	[Header("HeroSpawn Rules")]
	public GameRules[] startPosRules;
	public GameRules[] nearBankPosRules;
	#endregion
	
	#region DIFFICULT
	public DifficultyOptions normalDifficultyOptions;
	public DifficultyOptions hardcoreDifficultyOptions;
	#endregion

#region TALENTS
	[Header("Talents")]	
	public TalentsData talentsData;
	public TalentsData2 talentsData2;
	public int talentLevels = 5;
	public int learnTalentSoundId = -1;
#endregion

#region CONFIRMS
	public bool comfirmClosePauseScreen = true;	
#endregion

	
	#region MODS
	[Header("Weapon Mods")]	
	public WeaponMods weaponModsData;
	public int maxModLevel = 10;
	public int applyModSoundId = -1;
	#endregion
	
	#region UFO_SPAWN
	[Header("Routs")]
	public float minSpawnDist = 10f;
	#endregion
	
	#region SOUNDS
	[Header("Sounds")]
	public int carHitObjWithTagCan = -1;
	public int heroHitMovingObjectSoundId = -1;
	public int normalBtnSoundId = -1;
	#endregion	
	#region DEAD_BODY
	[Header("Dead Body Physics")]
	public float deadBodyMass = 0.4f;
	public float deadBodyAngularDrag = 0.5f;
	public float deadBodyDrag = 0.1f;
	public float deadBodyDelayStopMoving = 1f;
	public string[] staticDeadBodyFilters = new string[] {"Car", "Turret", "Generator"};
	#endregion
	
	#region BULLET_SPAWN_SYSTEM
	[Header("Bullets")]
	public bool activeInDespawnTime = true;
	public float bulletDespawnDelay = 0.001f;
	#endregion
	#region ENEMY_SPAWN_SYSTEM
	[Header("Enemy Spawn System")]
	[Tooltip("Weight Reduction Factor")]
	public float w_ReductFactor = 1f;
	[Tooltip("Weight Multiplying Factor")]
	public float w_multiplyFactor = 1f;
	public bool es_wsumLog = true;
	public bool es_spawnRealChanceLog = true;
	public bool es_diceLog = true;
	public bool es_diceMobWeightLog = true;
	public bool es_rangeLog = true;
	public bool es_spawnLog = true;
	public bool es_mobNewW = true;
	#endregion
	
	#region SCREEN_RESOLUTION
	[Header("Screen Resulutin")]
	public bool useAutoNativeResolution = true;
	public bool useFullscreenMode = true;
	#endregion
	#region BANKDATA
	[Header("Banks")]
	public float minBankDistToSearch = 30f;
	#endregion
	public GameObject bankTutorFSMPrefab;
	
	#region LIFE LEVELS================
	
	[Header("Life Levels")]
	public LifeLevels GlobalMapEasyPrefab;
	public LifeLevels GlobalMapHardPrefab;
	public LifeLevels BankEasyPrefab;
	public LifeLevels BankHardPrefab;
	#endregion
	
	#region LIFE LEVELS KOEFS
	/// <summary>
	/// Because this is a struct, reading newGamePlusKoefs, easyLevelKoefs or hardcoreLevelKoefs
	/// into a local copies all eight values, and changing that copy leaves the asset unchanged.
	/// None of the fields has an initializer, so a freshly created asset starts with every factor
	/// at 0.
	/// </summary>
	[System.Serializable]
	public struct LevelKoef
	{
		public float maxEnemiesKoef;
		public float respTimeKoef;
		public float idleTimeKoef;
		public float durationKoef;
		public float hpKoef;
		public float damageKoef;
		public float enemyDamageKoef;
		public float enemyFireRateKoef;
	}
	[Header("Life Levels Koefs")]
	public LevelKoef newGamePlusKoefs;
	public LevelKoef easyLevelKoefs;
	public LevelKoef hardcoreLevelKoefs;
	#endregion
	
	#region SCENES DATA
	[Header("Scenes Data")]
	public ScenesData scenesData;
	#endregion
	
	
	#region HERO_RAGE
	/// <summary>
	/// RageBarColor has no initializer, unlike the other rage colors, so a new asset starts it at
	/// transparent (0, 0, 0, 0).
	/// </summary>
	[Header("Hero Rage")]
	public Color RageBarColor;
	public float RageBarHeight = 1f;
	public Color RageHeroColor = Color.red;
	public Color RageHeroGoodTimeEndBlinkColor = Color.red;
	public int RageReadyHintSound = -1;
	public int RageHeroCrySound = -1;
	public float RageReadyHintTime = 1f;
	public int RageStartLevel = 1;
	public int RageRiseRate = 100;
	public int RageFallRate = 300;
	public int RageMaxPoints = 6000;
	public RageLevels rageLevels;
	public float RageEffectDuration = 5f;
	public float RageModHeroSpeed = 2f;
	public float RageModHeroWeaponFireRate = 2f;
	public float RageModHeroWeaponReload = 2f;
	#endregion
	#region CHECKPOINTS
	public bool cp_showAtRestart; 
	#endregion
	
	#region JOYSTICKS
	[Header("Joystick")]
	public float joyDeadZone = 0.01f;
	public float joyHeroRotateSpeed = 100;
	/// <summary>
	/// Stored by numeric value like CursorType. Adding drivers anywhere but the end shifts the
	/// meaning of every saved joystickDriver.
	/// </summary>
	public enum JButtonsDriver
	{
		V1_CROWN_WIN,
		V1_CROWN_MAC,
		V1_F310_WIN,
		
		V2_CROWN_WIN,
		V2_CROWN_MAC,
		V2_F310_WIN,
		
		V2_F310_MAC,
		
		V2_F310_WIN_CONSOLE,
		V2_F310_MAC_CONSOLE,
		
		V2_CROWN_WIN_CONSOLE,
		V2_CROWN_MAC_CONSOLE
	}
	
	public JButtonsDriver joystickDriver = JButtonsDriver.V2_F310_WIN;
	#endregion
	
	#region OPTIONS
	[Header("Options")]
	[Range(0f, 1f)]
	public float o_musicVolume;
	[Range(0f, 1f)]
	public float o_totalVolume;
	public string modifyVersion = "0";
	public PreloadHint preloadHintOptions;
	#endregion
	
	#region ACHIVES
	[Header("Achives")]
	public int a_collectMoneyProgress = 100;
	public int a_killEnemyProgress = 10;
	public int a_pickupMedKitProgress = 2;
	public int a_heroWoundedProgress = 2;
	public int a_heroLevelProgress = 1;
	public int a_buyWeaponModProgress = 1;
	public int a_learnTalentProgress = 1;
	#endregion
	
	#region COMICS_PLAYER
	[Header("ComicsPlayer")]
	public Color cp_skipStartFadingColor = new Color(0f, 0f, 0f, 0f);
	public Color cp_skipEndFadingColor = Color.black;
	public float cp_skipFadingDuration = 1f;
	#endregion
}
}
