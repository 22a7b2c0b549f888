/*
 * Describes data-driven game conditions and game-start options. A Rule compares one live game
 * value, chosen by ruleType, with its own matching field using the chosen operation. GameRules is
 * true only when every rule in its list is true. DifficultyOptions is an asset of save and reset
 * flags plus an array of such rule groups.
 */
using UnityEngine;

namespace RenleTra
{
	[System.Serializable]
	public class Rule 
	{
		/// <summary>
		/// DISABLED has value 0, so a newly serialized Rule defaults to a rule that is always
		/// false.
		/// </summary>
		public enum RuleType
		{
			DISABLED = 0,
			FINISHED_BANK_COUNT,
			LEVEL,
            DIFFICULTY,
            GAME_STATUS,
            HERO_LEVEL,
            HERO_XP,
            CURRENT_STADE_ID,
		}

		public enum OperationType
        {
            LESS = 0,
            EQUAL,
            GREATER,
            NOT_EQUAL,
        }
		public string			comment;
		public RuleType			ruleType;
		public OperationType	operation;
		public int				finishedBankCountValue;
		public int				levelValue;
		public GameSettings.EGameDifficulty		difficultyValue;
		public GameStatus		gameStatusValue;
		public int				heroLevelValue;
		public int				heroXPValue;
		public int				currentStageId;
		//----------------------
		private bool IsTrueOper(int currentValue, int ruleValue)
		{
			bool	result = false;
			// The live value is on the left: with GREATER, current 5 and rule 3 give true. An
			// operation outside the four cases leaves the result false.
			switch (operation)
            {
                case OperationType.EQUAL: result = (currentValue == ruleValue); break;
                case OperationType.GREATER: result = (currentValue > ruleValue); break;
                case OperationType.LESS: result = (currentValue < ruleValue); break;
                case OperationType.NOT_EQUAL: result = (currentValue != ruleValue); break;
            }
			return result;
		}
		//----------------------
		public bool IsTrue()
		{
			// Each case reads one live value and the single field that belongs to that rule type,
			// and the other fields are ignored. DISABLED and any unlisted type return false, which
			// also makes the whole GameRules group false.
			switch (ruleType)
			{
				case RuleType.FINISHED_BANK_COUNT:
					return IsTrueOper(Singleton<GameSettings>.Instance.finishedBankCount, finishedBankCountValue);
				case RuleType.LEVEL:
                    return IsTrueOper(Singleton<GameSettings>.Instance.finishedBankCount, levelValue);
				case RuleType.DIFFICULTY:
					// Enums are compared as integers, so LESS and GREATER follow the enums'
					// numeric order.
					return IsTrueOper((int)GamerController.Session.Difficulty, (int)difficultyValue);
				case RuleType.GAME_STATUS:
					return IsTrueOper((int)GameSettings.gameStatus, (int)gameStatusValue);
				case RuleType.HERO_LEVEL:
                    return IsTrueOper(GamerController.Session.Level, heroLevelValue);
				case RuleType.HERO_XP:
                    return IsTrueOper(GamerController.Session.Exp, heroXPValue);
				case RuleType.CURRENT_STADE_ID:
                    return IsTrueOper(StageManager.CurrentStageId, currentStageId);
				default:
					return false;
			}
		}
		//----------------------
	}
	//----------------------------------------------------

	[System.Serializable]
	public class GameRules
	{
		[Multiline]
		public string description;
		public System.Collections.Generic.List<Rule>	rules;

		//----------------------
		public bool	IsTrueRules()
		{
			// Stops at the first false rule; an empty list counts as true.
			foreach(var r in rules)
			{
				if(!r.IsTrue())
					return false;
			}
			return true;
		}
	}
	//----------------------------------------------------
	public class DifficultyOptions : ScriptableObject
	{
        [Multiline]
        public string description;
		[Tooltip("Reset All Save Data On Start")]
		public	bool	ResetSaveDataOnStart = false;
		[Tooltip("Load Save Data On Start")]
		public	bool	LoadSaveDataOnStart = true;
		[Tooltip("SetLevelAndExp to 0 On Start")]
		public	bool	ResetRPGDataOnStart = false;
		
        public	bool	CheatSaveSHIFTF9 = true;

        public bool autoSaveOnLevelUp = true;
        public bool autoSaveOnMidbosDead = true;
        public bool autoSaveAfterMidibosDead = true;
        public bool autoSaveLeaveScene = true;
        public bool autoSaveXpandMoneyOnHeroDeath = true;
        public bool autoSaveXpandMoneyOnBossDeath = true;
    
        [Tooltip("Save Buy Talents And Points")]
        public bool savingTalentsAndPoints = true;
        public bool saveMoney = true;
        public bool saveAllXp = true;

        public bool restartTalentsAndPoints = true;
        public bool restartXPAndMoney = true;
        public bool restartAll = true;

        
        public GameRules[]	nearBankPosRules;
		//----------------------
	}
	//----------------------------------------------------
}
