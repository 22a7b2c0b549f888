/*
 * Keeps the player's level, experience, difficulty and RPG attributes for one play session.
 * Experience thresholds come from an easy or a hardcore table, chosen by difficulty. RewardExp
 * adds experience and may raise the level, which re-levels every attribute, heals HP, publishes an
 * event and plays a sound. Start and end flags are plain setters, and life levels are fetched
 * lazily from GameManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using RenleTra;
using FenvoLio;

public class GamerSession {
    public GamerSession() : this(0, 0, GameSettings.EGameDifficulty.NORMAL) {}

    private LifeLevels lifeLevels;
    private int levelUpSound_id = 17;
    private float levelUpHPBonus = 10f;
        
    public GamerSession(int level, int exp, GameSettings.EGameDifficulty difficulty) {
        Level = level;
        Exp = exp;
        Difficulty = difficulty;
        attributes = new Dictionary<ERPGAttributeType, RPGAttribute>();
        // The same three attributes are always present, so AttributeByType(HP) in LevelUp finds an
        // entry.
        attributes.Add(ERPGAttributeType.HP, new RPGAttribute(ERPGAttributeType.HP, true, Singleton<GameSettings>.Instance.GlobalParams.hpTable));
        attributes.Add(ERPGAttributeType.SPEED, new RPGAttribute(ERPGAttributeType.SPEED, false, Singleton<GameSettings>.Instance.GlobalParams.speedTable));
        attributes.Add(ERPGAttributeType.CAR_HP, new RPGAttribute(ERPGAttributeType.CAR_HP, false, Singleton<GameSettings>.Instance.GlobalParams.carHpTable));

        IsSessionStarted = IsSessionEnded = false;
    }
    
    public int Level { get; private set; }
    public int Exp { get; private set; }
    public GameSettings.EGameDifficulty Difficulty { get; private set; }
    public GameObject CurrentGO { get; private set; }
    private Dictionary<ERPGAttributeType, RPGAttribute> attributes { get; set; }
    public LevelUpTable ExpTable {
        get {
            // HARDCORE uses hardXpTable; every other difficulty uses easyXpTable.
            return (Difficulty == GameSettings.EGameDifficulty.HARDCORE) ? Singleton<GameSettings>.Instance.GlobalParams.hardXpTable : Singleton<GameSettings>.Instance.GlobalParams.easyXpTable;
        }
    }
    
    public LifeLevels LifeLevels {
        get
        {
            if (lifeLevels == null)
            {
                // Cached on first access. If GameManager still returns null, the lookup is retried
                // on the next read.
                lifeLevels = GameManager.instance.BaseLifeLevels;
            }
            return lifeLevels;
        }
    }

    public bool IsSessionStarted { get; private set; }
    public bool IsSessionEnded { get; private set; }
        
    //-------------------------------------------------------------------------------------
    public DifficultyOptions GetDifficultyOptions() {
        // Only NORMAL gets the normal options; every other value gets hardcore options.
        // IsNormalDifficulty, by contrast, is true for every value except HARDCORE.
        if(Difficulty == GameSettings.EGameDifficulty.NORMAL) {
            return Singleton<GameSettings>.Instance.GlobalParams.normalDifficultyOptions;
        }
        return Singleton<GameSettings>.Instance.GlobalParams.hardcoreDifficultyOptions;
    }
        
    public void ResetSession() {
        IsSessionStarted = IsSessionEnded = false;
    }
        
    public void StartSession() {
        IsSessionStarted = true;
    }
        
    public void EndSession() {
        IsSessionEnded = true;
    }
        
    public void SetDifficulty(GameSettings.EGameDifficulty difficulty) {
        Difficulty = difficulty;
    }
        
    public void SetLevelAndExp(int level) {
        int exp = ExpTable.GetExpByLevel(level);
        SetLevelAndExp(level, exp);
    }
        
    /// <summary>
    /// Exp is raised to at least the threshold of the passed `level`, not of the recalculated
    /// Level. Example: level 3 has threshold 300 and exp is 250, so Exp becomes 300. All attributes
    /// are then re-levelled to Level.
    /// </summary>
    public void SetLevelAndExp(int level, int exp, bool recalcLevel = false) {
        Level = level;
        if(recalcLevel) {
            Level = ExpTable.GetLevelByExp(exp);
        }
        Exp = Mathf.Max(exp, ExpTable.GetExpByLevel(level));

        string str = string.Format("ActorClass.Init: level={0}, exp={1}, ", Level, Exp);
        foreach(RPGAttribute attribute in attributes.Values) {
            attribute.LevelUp(Level);
            str += string.Format("{0}={1}, ", attribute.Type, attribute.CurValue);
        }
    }
        
    /// <summary>
    /// Does nothing for a type that is not in the dictionary.
    /// </summary>
    public void SetAttribute(ERPGAttributeType type, float value) {
        RPGAttribute attribute = AttributeByType(type);
        if(attribute != null) {
            attribute.SetBaseValue(value);
        }
    }

    public void SetCurrentGO(GameObject go) {
        CurrentGO = go;
    }

    public bool IsNormalDifficulty() {
        return !(Difficulty == GameSettings.EGameDifficulty.HARDCORE);
    }

    public RPGAttribute AttributeByType(ERPGAttributeType rpgType) {
        if(attributes.ContainsKey(rpgType)) {
            return attributes[rpgType];
        }
        return null;
    }
        
    //-------------------------------------------------------------------------------------
    public void RewardExp(int reward) {
        // CheckLevelUp raises at most one level per call, even if the reward crosses several
        // thresholds.
        Exp += reward;
        CheckLevelUp();
    }
        
    private void CheckLevelUp() {
        if(ExpTable == null) {
            Debug.LogError("CheckLevelUp: xp_Table is null!");
            return;
        }
        int nextLevel = (Level + 1);
        // Example: with LevelsCount 10 and Level 9, nextLevel 10 is out of range, so the call logs
        // an error and experience keeps accumulating without a level-up.
        if(nextLevel >= ExpTable.LevelsCount) {
            Debug.LogError(string.Format("CheckLevelUp: cant find nextLevel={0} in xp_Table (count={1})", nextLevel, GamerController.Session.ExpTable.LevelsCount));
            return;
        }
        int nextLevelExp = ExpTable.GetExpByLevel(nextLevel);
        if(Exp >= nextLevelExp) {
            Level++;
            LevelUp();
        }
    }
        
    private void LevelUp() {
        SceneEvents.PublishOnLevelUp(Level);   
        
        // The achievement manager receives Level + 1, while the event above receives Level itself.
        Singleton<SOAStatsAchivesManager>.Instance.OnGameStateChange(SOAStatsAchivesManager.EGameState.k_EGameHeroLevel, Level + 1);
        
        string str = "ActorClass.LevelUp: ";
        foreach(RPGAttribute attribute in attributes.Values) {
            attribute.LevelUp(Level);
            str += string.Format("{0}={1}, ", attribute.Type, attribute.CurValue);
        }

        RPGAttribute hp = AttributeByType(ERPGAttributeType.HP);
        hp.HealDamage(levelUpHPBonus);
        SoundManager.instance.PlayingSound(levelUpSound_id);
    }

    /// <summary>
    /// Returns the span between the current and next thresholds. Example: thresholds 200 and 350
    /// give 150. Returns 0 at the last level or when there is no table.
    /// </summary>
    public int GetTotalExpForLevelUp() {
        if(ExpTable == null) {
            Debug.LogError("CheckLevelUp: xp_Table is null!");
            return 0;
        }
        int nextLevel = (Level + 1);
        if(nextLevel < ExpTable.LevelsCount) {
            return ExpTable.GetExpByLevel(nextLevel) - ExpTable.GetExpByLevel(Level);
        }
        return 0;
    }

    public int GetCurrentExpForLevelUp() {
        if(ExpTable == null) {
            Debug.LogError("CheckLevelUp: xp_Table is null!");
            return 0;
        }
        int nextLevel = (Level + 1);
        if(nextLevel < ExpTable.LevelsCount) {
            // Progress within the current level. With threshold 200 and Exp 260, this returns 60.
            return Exp - ExpTable.GetExpByLevel(Level);
        }
        return 0;
    }
}
