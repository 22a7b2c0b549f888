using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using RenleTra;

/// <summary>
/// The run's shared state, kept across scene loads: game status, money, bank and stage
/// counters, music, cheats and the settings assets. Reset() starts a new run from GlobalParams.
/// </summary>
public class GameSettings : Singleton<GameSettings>
{
    public enum EGameDifficulty { NORMAL, HARDCORE }

    public enum HeroResurrectionType { ERASE_MONEY, NOT_ERASE_MONEY, NOT_ERASE_MONEY_AT_EASY }

    [Serializable]
    public class CheatCodes
    {
        // OFF (the default) leaves enemies as the levels set them; NO stops generation, FEW thins it.
        public enum EasyEnemyType { OFF, NO, FEW }

        public EasyEnemyType easy_enemies;
        public bool next_anarchy_level;
        public bool prev_anarchy_level;
        public bool activateNexBank;
        public bool supermedkit;
        public bool cheatDamage;
        public bool cheatSpeed;
    }

    [Serializable]
    public class BankInfo
    {
        public Vector3 exit1;
        public Vector3 exit2;
    }

    public static GameStatus gameStatus = GameStatus.BEFORE;
    public static GameStatus PrevGameStatus = GameStatus.BEFORE;

    public GlobalParams GlobalParams;
    public Localization local;
    public CheatCodes cheat_codes = new CheatCodes();
    public HeroResurrectionType heroResurrectionType;
    public bool useNewWeaponHUD = true;
    public float exitCarDist = 1f;

    [Header("Run state")]
    public float heroDollars;
    public float heroRubles;
    public int dollarsInBankomat;
    public int currentWeaponIndex;
    public float heroWeaponFireRateBonus;
    public Vector3 GlobalMapSpawnPosition;
    public bool useGlobalMapSpawnPos;
    public BankEnterType bankEnter;
    public BankInfo curBankInfo = new BankInfo();
    public int bankCount;
    public int finishedBankCount;
    public int LastGeneratedBankIndex;
    public int currentLevel;
    public float currentTotalTime;
    public float currentLevelTime;
    public float gameTime;
    public float stageTime;
    public Vector3 uniqueDropPosition;
    public GameObject lastCar;
    public float lastCarHP;
    public bool levelEndPressContinue;
    public bool tutorialAbort;
    public bool tutorialFinished;
    public string firstLoadedScene = string.Empty;

    /// <summary>
    /// The current scene's handler for leaving it, with the id of the way out; GameManager sets
    /// its own on each scene's Awake.
    /// </summary>
    public Action<int> OnLeaveScene = delegate { };

    public int CurMusicId { get; private set; } = -1;
    public bool IsPause { get; private set; }
    public int BadSpawns { get; private set; }

    // Settings that come straight from the GlobalParams asset.
    public int rewardForEnemy { get { return GlobalParams.rewardForEnemy; } }
    public float exhangeRate { get { return GlobalParams.exhangeRate; } }
    public int dollarsForSecond { get { return GlobalParams.dollarsForSecond; } }
    public bool isSpeedDependOfWeapon { get { return GlobalParams.isSpeedDependOfWeapon; } }
    public float enterCarCooldown { get { return GlobalParams.enterCarCooldown; } }
    public float slowTagValue { get { return GlobalParams.slowTagValue; } }
    public float slowTagCarDragValue { get { return GlobalParams.slowTagCarDragValue; } }
    public bool ignoreCollidersForLoot { get { return GlobalParams.ignoreCollidersForLoot; } }
    public string heroObjName { get { return GlobalParams.heroObjName; } }

    private ScenePreloader _preloader;

    public static ScenesData.SceneData FindActiveSceneData()
    {
        return Instance.GlobalParams.scenesData.FindScene(SceneManager.GetActiveScene().name);
    }

    public void SetGameStatus(GameStatus status)
    {
        PrevGameStatus = gameStatus;
        gameStatus = status;
    }

    public void SetPause(bool pause)
    {
        IsPause = pause;
    }

    public void AddBadSpawn()
    {
        BadSpawns++;
    }

    /// <summary>
    /// Starts a new run: money from the asset's initial amounts, counters, timers and the stored
    /// car and drop cleared. The game status is kept.
    /// </summary>
    public void Reset()
    {
        heroDollars = GlobalParams.initDollarCount;
        heroRubles = GlobalParams.initRublCount;
        dollarsInBankomat = 0;
        currentWeaponIndex = 0;
        heroWeaponFireRateBonus = 0;
        GlobalMapSpawnPosition = GlobalParams.GlobalMapSpawnPosition;
        useGlobalMapSpawnPos = false;
        bankCount = 0;
        finishedBankCount = 0;
        LastGeneratedBankIndex = 0;
        currentLevel = 0;
        currentTotalTime = 0;
        currentLevelTime = 0;
        gameTime = 0;
        stageTime = 0;
        BadSpawns = 0;
        uniqueDropPosition = Vector3.zero;
        lastCar = null;
        lastCarHP = 0;
        levelEndPressContinue = false;
        firstLoadedScene = string.Empty;
        IsPause = false;
    }

    /// <summary>
    /// Scene level prefab: the difficulty's prefab for the global map and banks, else the
    /// scene's own levels; null for a scene not in the scenes data.
    /// </summary>
    public LifeLevels SelectSceneLifeLevelsPrefab(string sceneName)
    {
        ScenesData.SceneData sd = GlobalParams.scenesData.FindScene(sceneName);
        if (sd == null)
            return null;
        bool hard = GamerController.Session.Difficulty == EGameDifficulty.HARDCORE;
        LifeLevels prefab = null;
        if (sd.s_type == ScenesData.SceneData.SceneType.GLOBAL_MAP)
            prefab = hard ? GlobalParams.GlobalMapHardPrefab : GlobalParams.GlobalMapEasyPrefab;
        else if (sd.s_type == ScenesData.SceneData.SceneType.BANK)
            prefab = hard ? GlobalParams.BankHardPrefab : GlobalParams.BankEasyPrefab;
        return prefab != null ? prefab : sd.levels;
    }

    public void StartMusic(int musicId, float fadeIn, float volume = 0, float pit = 0)
    {
        CurMusicId = musicId;
        SoundManager.instance.PlayFadeIn(musicId, fadeIn, volume, pit);
    }

    public void StopCurrentMusic(float fadeOut)
    {
        if (CurMusicId >= 0)
        {
            SoundManager.instance.PlayFadeOut(CurMusicId, fadeOut);
        }
        CurMusicId = -1;
    }

    /// <summary>
    /// Shows the loading screen (made once from GlobalParams.scenePreloaderPrefab and kept under
    /// this object) with the scene's image and hint.
    /// </summary>
    public IEnumerator ShowPreloader2(Sprite image, string hint)
    {
        if (_preloader == null)
        {
            if (GlobalParams.scenePreloaderPrefab == null)
                yield break;
            _preloader = Instantiate(GlobalParams.scenePreloaderPrefab);
            _preloader.transform.SetParent(transform, false);
        }
        _preloader.ShowScreen(image, hint);
        yield return null;
    }

    public IEnumerator HidePreloader2()
    {
        if (_preloader == null)
            yield break;
        yield return new WaitForSecondsRealtime(GlobalParams.hideAfterLoadDelay);
        _preloader.HideScreen();
    }
}
