/*
 * Tracks combat statistics and turns them into achievement unlocks, achievement progress reports
 * and leaderboard scores through GameCenterControl. Awake sizes the per-fight-style counters at
 * five entries and registers every configured achievement title as locked, and Start publishes the
 * singleton if none is set yet and caches the player profile. During a fight, CombatStarted
 * records the enemy fight style and clears the per-fight counters, SpecialAttack and LastAttack
 * add to counters indexed by that style, and CombatEnded checks the achievement tables on a
 * victory and reports scores. Save and Load round-trip the counters and unlocked flags, and Load
 * then re-reports every unlocked achievement.
 */
using UnityEngine;
using System.Collections.Generic;


public class AchievementsManager : MonoBehaviour
{
	
	/// <summary>
	/// Keys under which Save writes each value and Load reads it back; both methods must use the
	/// same key for a value to survive a save.
	/// </summary>
	private const string	SAVE_TAG_ACHIEV_UNLOCKEDS	= "UnlockedAchievs";
	private const string	SAVE_TAG_SPECIAL_ATTACK		= "SpecialAttack";
	private const string	SAVE_TAG_LAST_ATTACK		= "LastAttack";
	private const string	SAVE_TAG_COMBAT_VICTORIES_FS	= "CombatVictoriesFs";
	private const string	SAVE_TAG_COMBAT_VICTORIES	= "CombatVictories";
	private const string	SAVE_TAG_COMBAT_UNIQUE_VICTORIES= "CombatUniqueVictories";
	private const string	SAVE_TAG_TOTAL_XP 			= "TotalXp";

	//Achievemens Maps
	public AchievementNonRegularAttackData [] _achievSpecialAttackData;		//_specialAttack;
	/// <summary>
	/// Achievement definition tables. Awake adds every title from all five tables to one dictionary
	/// with Add, so a title repeated anywhere across them throws there.
	/// </summary>
	public AchievementNonRegularAttackData [] _achievLastAttackData;		//_lastAttack;
	public AchievementFightStyleVictoryData [] _achievFightStyleVictoryData;//_enemyFightStyleVictories and _enemyFightStyleUniqueVictories
	public AchievementDefeatEnemyData [] _achievDefeatEnemyData;
	public AchievementLevelUpData [] _achievLevelUpData;					//_totalXp;
	/// <summary>
	/// Searched by title in GetLeaderboardGameCenterId; CombatEnded asks for "GloryLevel",
	/// "Victories", "UniqueVictories" and "MasteredCombats".
	/// </summary>
	public LeaderboardData [] _leaderboardTable;

	/// <summary>
	/// Set only in Start, on the component that becomes the instance; VerifyItemEquiped and LevelUp
	/// read it.
	/// </summary>
	private PlayerProfile _playerProfile;

	//Registers
	private CombatEnums.FightStyles		_currentEnemyfightStyle;
	/// <summary>
	/// One entry per fight style, indexed by the style cast to int, so the five entries made in
	/// Awake must cover every style value used as an index.
	/// </summary>
	private NonRegularAttackData [] 	_specialAttack;
	private NonRegularAttackData [] 	_lastAttack;
	/// <summary>
	/// Every configured title is present from Awake with false; Load overwrites flags and also adds
	/// any saved title that is not configured.
	/// </summary>
	private Dictionary <string, bool>	_unlockedAchievs;


	/// <summary>
	/// Filled by UnlockAchievement only when a title goes from locked to unlocked, and emptied by
	/// ResetCombatValues.
	/// </summary>
	private List<AchievementData>		_achievementQueue;

	/// <summary>
	/// Counts every victory, replays included; _enemyFightStyleUniqueVictories below counts only
	/// wins that are not replays.
	/// </summary>
	private int 						_combatVictories;
	private int [] 						_enemyFightStyleVictories;
	private int [] 						_enemyFightStyleUniqueVictories;
	/// <summary>
	/// Grows by the reward XP at the end of every combat, won or lost.
	/// </summary>
	private int 						_totalXp;

	//Singleton pattern
	private static AchievementsManager _instance = null;
	/// <summary>
	/// Null until Start runs on a component, and again after OnDestroy.
	/// </summary>
	public static AchievementsManager Instance
	{
		get
		{
			return _instance;
		}
	}



	/// <summary>
	/// Clears the static reference so Instance does not keep returning a destroyed component.
	/// </summary>
	public void OnDestroy()
	{
		_instance = null;
	}

	
	/// <summary>
	/// Unlocked flags are written as an array of two-element arrays, title then flag, which is the
	/// layout Load reads back. Each attack entry writes itself into a shared array, and Load treats
	/// element i of that array as the SaveArray for entry i. The document parameter is not read.
	/// </summary>
	public void Save(SaveObject saveObject, SaveDocument document)
	{
		SaveArray arrayUnlocked = new SaveArray();
		foreach (var unlockedAchievsEntry in _unlockedAchievs)
		{
			SaveArray temp = new SaveArray();
			temp.Add(unlockedAchievsEntry.Key);
			temp.Add(unlockedAchievsEntry.Value);
			arrayUnlocked.Add(temp);
		}
		saveObject[SAVE_TAG_ACHIEV_UNLOCKEDS] = arrayUnlocked;

		SaveArray specialAttackSave = new SaveArray();
		foreach (NonRegularAttackData specialAttackData in _specialAttack)
		{
			specialAttackData.Save(specialAttackSave);
		}
		saveObject[SAVE_TAG_SPECIAL_ATTACK] =  specialAttackSave;

		SaveArray lastAttackSave = new SaveArray();
		foreach (NonRegularAttackData lastAttackData in _lastAttack)
		{
			lastAttackData.Save(lastAttackSave);
		}
		saveObject[SAVE_TAG_LAST_ATTACK] = lastAttackSave;


		SaveArray combatVictoriesFsSave = new SaveArray();
		foreach (int victories in _enemyFightStyleVictories)
		{
			combatVictoriesFsSave.Add(victories);
		}
		saveObject[SAVE_TAG_COMBAT_VICTORIES_FS] = combatVictoriesFsSave;

		SaveArray combatVictoriesUniqueFsSave = new SaveArray();
		foreach (int victories in _enemyFightStyleUniqueVictories)
		{
			combatVictoriesUniqueFsSave.Add(victories);
		}
		saveObject[SAVE_TAG_COMBAT_UNIQUE_VICTORIES] = combatVictoriesUniqueFsSave;

		saveObject[SAVE_TAG_COMBAT_VICTORIES] = _combatVictories;
		saveObject[SAVE_TAG_TOTAL_XP] = _totalXp;
	}


	/// <summary>
	/// Must run after Awake, since it fills the arrays Awake creates. For the attack and
	/// fight-style victory arrays, a saved count larger than the current array is rejected whole
	/// with a warning, while a smaller count fills only the leading entries and leaves the rest as
	/// they were. Unique victories are instead cut off at the shorter length without a warning.
	/// </summary>
	public void Load( SaveObject saveObject, SaveDocument document )
	{
		SaveArray arrayUnlocked = (SaveArray)saveObject[SAVE_TAG_ACHIEV_UNLOCKEDS];
		foreach (SaveArray temp in arrayUnlocked)
		{
			_unlockedAchievs[(string)temp[0]] = (bool)temp[1];
		}

		SaveArray specialAttackSave = (SaveArray)saveObject[SAVE_TAG_SPECIAL_ATTACK];
		if (specialAttackSave.Count <= _specialAttack.Length)
		{
			for (int i = 0; i < specialAttackSave.Count; i++)
			{
				_specialAttack[i].Load((SaveArray)specialAttackSave[i]);
			}
		}
		else
		{
			Debug.LogWarning("AchievementManager: Wrong number of saved fields at specialAttackSave!");
		}

		SaveArray lastAttackSave = (SaveArray)saveObject[SAVE_TAG_LAST_ATTACK];
		if (lastAttackSave.Count <= _lastAttack.Length)
		{
			for (int i = 0; i < lastAttackSave.Count; i++)
			{
				_lastAttack[i].Load((SaveArray)lastAttackSave[i]);
			}
		}
		else
		{
			Debug.LogWarning("AchievementManager: Wrong number of saved fields at lastAttackSave!");
		}

		SaveArray combatVictoriesFsSave = (SaveArray)saveObject[SAVE_TAG_COMBAT_VICTORIES_FS];
		if (combatVictoriesFsSave.Count <= _enemyFightStyleVictories.Length)
		{
			for (int i = 0; i < combatVictoriesFsSave.Count; i++)
			{
				_enemyFightStyleVictories[i] = (int)combatVictoriesFsSave[i];
			}
		}
		else
		{
			Debug.LogWarning("AchievementManager: Wrong number of saved fields at combatVictoriesFsSave!");
		}
		SaveArray combatVictoriesUniqueFsSave = (SaveArray)saveObject[SAVE_TAG_COMBAT_UNIQUE_VICTORIES];
		for (int i = 0; i < combatVictoriesUniqueFsSave.Count && i < _enemyFightStyleUniqueVictories.Length; i++)
		{
			_enemyFightStyleUniqueVictories[i] = (int)combatVictoriesUniqueFsSave[i];
		}
		_combatVictories = (int)saveObject[SAVE_TAG_COMBAT_VICTORIES];
		_totalXp = (int)saveObject[SAVE_TAG_TOTAL_XP];

		// Re-reports each unlocked achievement without queuing it, so loading does not show them
		// as new.
		SyncAchievements();
	}

	/// <summary>
	/// Must run before Load and ResetCombatValues, which both use the arrays and collections
	/// created here.
	/// </summary>
	public void Awake()
	{
		_specialAttack = new NonRegularAttackData[5];
		_lastAttack = new NonRegularAttackData[5];
		for (int i = 0; i < 5; i++)
		{
			_specialAttack[i] = new NonRegularAttackData();
			_lastAttack[i] = new NonRegularAttackData();
		}

		_enemyFightStyleVictories = new int[5];
		_enemyFightStyleUniqueVictories = new int[5];

		_unlockedAchievs = new Dictionary<string, bool>();

		// All titles start locked; Load later flips the saved ones.
		foreach (AchievementData achiev in _achievSpecialAttackData)
		{
			_unlockedAchievs.Add(achiev.Title, false);
		}
		foreach (AchievementData achiev in _achievLastAttackData)
		{
			_unlockedAchievs.Add(achiev.Title, false);
		}
		foreach (AchievementData achiev in _achievFightStyleVictoryData)
		{
			_unlockedAchievs.Add(achiev.Title, false);
		}
		foreach (AchievementData achiev in _achievDefeatEnemyData)
		{
			_unlockedAchievs.Add(achiev.Title, false);
		}
		foreach (AchievementData achiev in _achievLevelUpData)
		{
			_unlockedAchievs.Add(achiev.Title, false);
		}

		_achievementQueue = new List<AchievementData>();

		// Called after the queue exists, because ResetCombatValues clears it.
		ResetCombatValues();
	}

	/// <summary>
	/// The `!_instance` test also catches a destroyed Unity object, which compares equal to null
	/// though the reference is set. A second component keeps the first as instance and never gets a
	/// profile. GameManager.Instance must already exist when this runs.
	/// </summary>
	public void Start()
	{
		if (_instance == null || !_instance)
		{
			_instance = this;
			_playerProfile = GameManager.Instance.PlayerProfile;
		}

	}

	/// <summary>
	/// Zeros only the per-fight counters; the lifetime AttackCounter and AttackCounterFinisher
	/// totals are kept.
	/// </summary>
	public void ResetCombatValues()
	{
		foreach (NonRegularAttackData specialAttack in _specialAttack)
		{
			for (int i = 0; i < specialAttack.AttackCounterInTheSameFight.Length; i++)
			{
				specialAttack.AttackCounterInTheSameFight[i] = 0;
			}
		}
		foreach (NonRegularAttackData lastAttack in _lastAttack)
		{
			for (int i = 0; i < lastAttack.AttackCounterInTheSameFight.Length; i++)
			{
				lastAttack.AttackCounterInTheSameFight[i] = 0;
			}
		}
		_achievementQueue.Clear();
	}

	/// <summary>
	/// Returns the live list itself, which the next CombatStarted clears.
	/// </summary>
	public List<AchievementData> GetCurrentUnlockedAchievements()
	{
		return _achievementQueue;
	}

	/// <summary>
	/// Searches the five tables in the same order Awake registered them and returns the first title
	/// match, or null after a warning.
	/// </summary>
	private AchievementData GetAchievementData(string title)
	{
		foreach (AchievementData achiev in _achievSpecialAttackData)
		{
			if (achiev.Title == title)
			{
				return achiev;
			}
		}
		foreach (AchievementData achiev in _achievLastAttackData)
		{
			if (achiev.Title == title)
			{
				return achiev;
			}
		}
		foreach (AchievementData achiev in _achievFightStyleVictoryData)
		{
			if (achiev.Title == title)
			{
				return achiev;
			}
		}
		foreach (AchievementData achiev in _achievDefeatEnemyData)
		{
			if (achiev.Title == title)
			{
				return achiev;
			}
		}
		foreach (AchievementData achiev in _achievLevelUpData)
		{
			if (achiev.Title == title)
			{
				return achiev;
			}
		}

		Debug.LogWarning("Achievement Mananger: Achievement " + title + " not found!");
		return null;
	}

	/// <summary>
	/// Reports progress as a whole percent or unlocks at 100%. For example, current 3 and total 10
	/// give 0.3, so 30 is reported; current 10 and total 10 give 1.0, so the achievement unlocks.
	/// </summary>
	private void UpdateAchievement(AchievementData achiev, int current, int total)
	{
		float percent = (float)current / (float)total;
		if (percent >= 1f)
		{
			UnlockAchievement(achiev);			
		}
		else
		{
			GameCenterControl.Instance.ReportAchievement(achiev.GameCenterId, (int)(percent*100));
		}
	}

	/// <summary>
	/// With updateList false, only the 100% report is sent and neither the flag nor the queue is
	/// touched, which SyncAchievements relies on. Otherwise the achievement is queued only on its
	/// first unlock, so repeated calls never queue it twice, though every call reports it again.
	/// </summary>
	private void UnlockAchievement(AchievementData achiev, bool updateList = true)
	{
		if (achiev != null)
		{
			if (_unlockedAchievs.ContainsKey(achiev.Title))
			{
				if (updateList)
				{
					if (!_unlockedAchievs[achiev.Title])
					{
						//Si não estava desbloqueado, guarda ele para daqui a pouco mostrar o achievement durante a win screen!
						_achievementQueue.Add(achiev);
					}
					_unlockedAchievs[achiev.Title] = true;
				}

				GameCenterControl.Instance.ReportAchievement(achiev.GameCenterId, 100f);
			}
			else
			{
				Debug.LogWarning("Achievement Mananger: Achievement "+ achiev.Title + " not found!");
			}
		}
		else
		{
			Debug.LogWarning("Achievement Mananger: Trying to unlock a null achievement!");
		}

	}

	/// <summary>
	/// Iterates the dictionary while UnlockAchievement runs with updateList false, which does not
	/// write to the dictionary, so the enumeration stays valid.
	/// </summary>
	public void SyncAchievements()
	{
		foreach (KeyValuePair<string, bool> unlockedAchiev in _unlockedAchievs)
		{
			if (unlockedAchiev.Value)
			{
				UnlockAchievement(GetAchievementData(unlockedAchiev.Key), false);
			}
		}
	}

	/// <summary>
	/// Returns the id of the first leaderboard with this title, or null after a warning.
	/// </summary>
	private string GetLeaderboardGameCenterId(string title)
	{
		foreach (LeaderboardData leaderboard in _leaderboardTable)
		{
			if (leaderboard.Title == title)
			{
				return leaderboard.GameCenterId;
			}
		}
		
		Debug.LogWarning("Achievement Mananger: Leaderboard " + title + " not found!");
		return null;
	}

	/// <summary>
	/// The level is checked against entry 0's counter length, but the entry written is the one for
	/// the fight style set by CombatStarted. A hit that left the enemy dead also counts as a
	/// finisher.
	/// </summary>
	public void SpecialAttack(int specialLevel, bool enemyAlive)
	{
		if (specialLevel < _specialAttack[0].AttackCounter.Length)
		{
			_specialAttack[(int)_currentEnemyfightStyle].AttackCounter[specialLevel]++;
			_specialAttack[(int)_currentEnemyfightStyle].AttackCounterInTheSameFight[specialLevel]++;


			if (!enemyAlive)
			{
				_specialAttack[(int)_currentEnemyfightStyle].AttackCounterFinisher[specialLevel]++;
			}
		}
		else
		{
			Debug.LogWarning("Achievement Mananger: SpecialAttack level out of bounds");
		}
	}

	/// <summary>
	/// Sizes start at 3, so size 3 maps to index 0 and size 5 to index 2; sizes below 3 or past the
	/// array end only log a warning.
	/// </summary>
	public void LastAttack(int lastAttackSize, int hits, bool enemyAlive, bool critical)
	{
		lastAttackSize -= 3;
		if (lastAttackSize >= 0 && lastAttackSize < _lastAttack[0].AttackCounter.Length)
		{
			_lastAttack[(int)_currentEnemyfightStyle].AttackCounter[lastAttackSize]++;
			_lastAttack[(int)_currentEnemyfightStyle].AttackCounterInTheSameFight[lastAttackSize]++;
			
			if (!enemyAlive)
			{
				_lastAttack[(int)_currentEnemyfightStyle].AttackCounterFinisher[lastAttackSize]++;
			}
		}
		else
		{
			Debug.LogWarning("Achievement Mananger: LastAttack Size out of bounds");
		}
	}

	/// <summary>
	/// Counts the listed items that the profile reports as equipped and succeeds only when that
	/// count equals the list length, so every item must be equipped. An empty list gives 0 == 0 and
	/// returns true, but callers only call with at least one item.
	/// </summary>
	private bool VerifyItemEquiped(AchievementFightStyleVictoryData fightStyleVictoryData)
	{
		int equipedItemCount = 0;

		if (fightStyleVictoryData.UsingItem.Length >= 1)
		{
			foreach (ItemData item in fightStyleVictoryData.UsingItem)
			{
				if (_playerProfile.IsEquipped(item))
				{
					equipedItemCount++;
				}
			}
		}
		
		if (equipedItemCount == fightStyleVictoryData.UsingItem.Length)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Each entry takes one of three paths. With items listed, it unlocks outright when the items
	/// are equipped and the fight style is either unlisted or the single listed one. With styles
	/// listed, it reports capped progress across those styles. With only a victory count, it
	/// compares all victories, or all unique victories, to that count.
	/// </summary>
	private void VerifyFightStyleVictories(AchievementFightStyleVictoryData [] achievFightStyleVictoryData)
	{
		foreach(AchievementFightStyleVictoryData archiev in achievFightStyleVictoryData)
		{
			if(archiev.UsingItem.Length >= 1 /*Neste Caso o FightStyle não importa, pois não importa qual combate o jogador use enquanto combater no item especifico*/)
			{
				if(archiev.FightStyle.Length >= 1)
				{
					if(archiev.FightStyle.Length == 1)
					{
						// Compares against the style stored by CombatStarted, not the style of the
						// enemy passed to CombatEnded.
						if(_currentEnemyfightStyle == archiev.FightStyle[0] && VerifyItemEquiped(archiev))
						{
							UnlockAchievement(archiev);
						}
					}
					else
					{
						Debug.LogWarning("Achievement Mananger: Achievement " + archiev.Title + " - For now this Achievement only works with One Fight. It can be any fightStyle (Array size: 0), or ONE specific fightstyle.");
					}
				}
				else if (VerifyItemEquiped(archiev))
				{
					UnlockAchievement(archiev);
				}
			}
			else if(archiev.FightStyle.Length >= 1)
			{
				// FightStyle and VictoryCount are parallel lists: entry i needs VictoryCount[i]
				// wins against style FightStyle[i].
				if(archiev.FightStyle.Length == archiev.VictoryCount.Length)
				{
					int length = archiev.FightStyle.Length;
					int currentCount = 0;	//Acumulador de Vitórias com esse FightStyle
					int totalCount = 0;		//Acumulador dos necessários para a troca de Achievement

					//Verifica se é para usar a Array enemyFightStyleUniqueVictories
					for (int i = 0; i < length; i++)
					{
						int temp;
						if (archiev.UniqueVictory)
						{
							temp = _enemyFightStyleUniqueVictories[(int)archiev.FightStyle[i]];
						}
						else
						{
							temp = _enemyFightStyleVictories[(int)archiev.FightStyle[i]];
						}

						int condition = archiev.VictoryCount[i];
						// Capping keeps extra wins against one style from covering a shortfall
						// against another.
						if(temp > condition)
						{	//Se ele venceu mas o number de vitórias com esse FightStyle é maior que a condição vai ser usado a condição!
							temp = condition;
						}
						currentCount += temp;
						totalCount += condition;
					}
					// For example, styles A and B need 3 and 2 wins, and the player has A=5 and
					// B=1. A is capped at 3, giving current 4 and total 5, so 80 is reported.
					UpdateAchievement(archiev, currentCount, totalCount);
				}
				else
				{
					Debug.LogWarning("Achievement Mananger: Achievement " + archiev.Title + " - AchievementFightStyleVictoryData inconsistency");
				}
			}
			else if(archiev.VictoryCount.Length >= 1)
			{
				// Only the first VictoryCount element is used here.
				if(archiev.UniqueVictory)
				{
					//Número total de combats completados, tanto faz o FightStyle
					int numOfVictories = System.Linq.Enumerable.Sum(_enemyFightStyleUniqueVictories);
					UpdateAchievement(archiev, numOfVictories, archiev.VictoryCount[0]);
				}
				else
				{
					//Número total de combats vitoriosos, tanto faz o FightStyle
					UpdateAchievement(archiev, _combatVictories, archiev.VictoryCount[0]);
				}
			}
			else
			{
				Debug.LogWarning("Achievement Mananger: Achievement " + archiev.Title + " - AchievementFightStyleVictoryData inconsistency");
			}
		}
	}

	/// <summary>
	/// Unlocks every entry whose enemy id equals the defeated enemy's id, so several achievements
	/// can unlock for one enemy.
	/// </summary>
	private void VerifyDefeatEnemy(AchievementDefeatEnemyData [] achievDefeatEnemyData, string enemyId)
	{
		foreach (AchievementDefeatEnemyData archiev in achievDefeatEnemyData)
		{
			if (archiev.Enemy != null)
			{
				if (archiev.Enemy.Id == enemyId)
				{
					UnlockAchievement(archiev);
				}
			}
			else
			{
				Debug.LogWarning("Achievement Mananger: Achievement " + archiev.Title + " - You must specify an enemyData!");
			}
		}
	}

	/// <summary>
	/// Three counter sources are tried in order. InTheSameFight uses the per-fight counters and
	/// unlocks only when fully met, with no partial report. Finisher uses the finisher counters.
	/// Any other entry uses the lifetime counters. The last two support three shapes: styles with
	/// parallel levels and counts, levels only summed across all styles, or a single count summed
	/// over every level and style. Each pair is capped at its requirement.
	/// </summary>
	private void VerifyNonRegularAttack(AchievementNonRegularAttackData[] achievAttackData, NonRegularAttackData[] _nonRegularAttackData)
	{
		foreach(AchievementNonRegularAttackData archiev in achievAttackData)
		{

			int currentCounter = 0;
			int totalCounter = 0;
			int oneOfThem = 0;
			int conditionVal = 0;

			if(archiev.InTheSameFight)
			{
				if(archiev.AttackCounter.Length >= 1)																		//Counter mínimo é 1, caso contrário dá erro.
				{
					// With no style listed, the current enemy style is used. With several styles
					// listed, it warns and goes on with index 0.
					int fightStyle = 0;
					if(archiev.FightStyle.Length >= 1)
					{
						if(archiev.FightStyle.Length == 1)
						{
							fightStyle = (int)archiev.FightStyle[0];
						}
						else
						{
							Debug.LogWarning("Achievements " + archiev.Title + " - For now this Achievement only works with One Fight. It can be any fightStyle (Array size: 0), or ONE specific fightstyle.");
						}
					}
					else
					{
						fightStyle = (int)_currentEnemyfightStyle;
					}
					// The loop runs over AttackCounter but reads AttackLevel[i], so AttackLevel
					// must be at least as long. For example, levels [1,2] need [2,1] uses, and
					// this fight had 3 and 0. Level 1 is capped at 2, giving current 2 and total
					// 3, so nothing unlocks.
					if(archiev.AttackLevel.Length >= 1)
					{
						for(int i = 0, count = archiev.AttackCounter.Length; i < count; i++)
						{
							oneOfThem = _nonRegularAttackData[fightStyle].AttackCounterInTheSameFight[archiev.AttackLevel[i]];
							conditionVal = archiev.AttackCounter[i];
							if(oneOfThem > conditionVal)
							{	//Se ele usou o ataque várias vezes mas a condição é menor, vou considerar a condição!
								oneOfThem = conditionVal;
							}
							currentCounter += oneOfThem;
							totalCounter += conditionVal;
						}
					}
					else if (archiev.AttackCounter.Length == 1)
					{
						// Sums this fight's uses of every level of the chosen style against the
						// single required count.
						for(int i = 0, count = _nonRegularAttackData[fightStyle].AttackCounterInTheSameFight.Length; i < count; i++)
						{
							oneOfThem += _nonRegularAttackData[fightStyle].AttackCounterInTheSameFight[i];
						}
						currentCounter = oneOfThem;
						totalCounter = archiev.AttackCounter[0];
					}
					else
					{
						Debug.LogWarning("Achievements " + archiev.Title + " - If AttackLevel is empety than AttackCounter must have only one element!");
					}
					if(currentCounter >= totalCounter)
					{
						UnlockAchievement(archiev);
					}
				}
				else
				{
					Debug.LogWarning("Achievements " + archiev.Title +" - AchievementNonRegularAttackData inconsistency");
				}
				
			}
			else if (archiev.Finisher)
			{
				// FightStyle, AttackLevel and AttackCounter are parallel: entry j needs
				// AttackCounter[j] finishers at level AttackLevel[j] against style FightStyle[j].
				if(archiev.FightStyle.Length >= 1)
				{
					if(archiev.FightStyle.Length == archiev.AttackLevel.Length && archiev.FightStyle.Length == archiev.AttackCounter.Length)
					{
						for(int i = archiev.FightStyle.Length, j = 0; j < i; j++)
						{
							oneOfThem = _nonRegularAttackData[(int)archiev.FightStyle[j]].AttackCounterFinisher[archiev.AttackLevel[j]];
							conditionVal = archiev.AttackCounter[j];
							if(oneOfThem > conditionVal)
							{	//Se ele usou o ataque várias vezes mas a condição é menor, vou considerar a condição!
								oneOfThem = conditionVal;
							}
							currentCounter += oneOfThem;
							totalCounter += conditionVal;
						}
						// Progress is reported only once at least one counted use exists, so
						// untouched achievements send no 0% report.
						if(currentCounter > 0)
						{
							UpdateAchievement(archiev, currentCounter, totalCounter);	//Como esse achievement pode ser feito conjuntamente, é melhor deixar a porcentagem salva!
						}
					}
					else
					{
						Debug.LogWarning("Achievements " + archiev.Title +" AchievementNonRegularAttackData inconsistency");
					}
				}
				else if(archiev.AttackLevel.Length >= 1)
				{
					if(archiev.AttackLevel.Length == archiev.AttackCounter.Length)
					{
						for(int i = archiev.AttackLevel.Length, j = 0; j < i; j++)
						{
							oneOfThem = 0;
							// Adds the finisher count for this level across every fight style.
							for(int w = 0; w < _nonRegularAttackData.Length; w++)
							{
								oneOfThem += _nonRegularAttackData[w].AttackCounterFinisher[archiev.AttackLevel[j]];
							}
							conditionVal = archiev.AttackCounter[j];
							if(oneOfThem > conditionVal)
							{	//Se ele usou o ataque várias vezes mas a condição é menor, vou considerar a condição!
								oneOfThem = conditionVal;
							}
							currentCounter += oneOfThem;
							totalCounter += conditionVal;
						}
						if(currentCounter > 0)
						{
							UpdateAchievement(archiev, currentCounter, totalCounter);	//Como esse achievement pode ser feito conjuntamente, é melhor deixar a porcentagem salva!
						}
					}
					else
					{
						Debug.LogWarning("Achievements " + archiev.Title +" AchievementNonRegularAttackData inconsistency");
					}
				}
				else if(archiev.AttackCounter.Length == 1)
				{
					oneOfThem = 0;
					for(int i = 0; i < _nonRegularAttackData.Length; i++)
					{
						// Sums the finisher counts at every level for every style against the
						// single required count.
						for(int j = 0; j < _nonRegularAttackData[i].AttackCounterFinisher.Length; j++)
						{
							oneOfThem += _nonRegularAttackData[i].AttackCounterFinisher[j];	//Comparo com todos os quatro ataques, podem ter sido quatro ataques diferentes...
						}
					}
					conditionVal = archiev.AttackCounter[0];
					if(oneOfThem > conditionVal)
					{																			//Se ele usou o ataque várias vezes mas a condição é menor, vou considerar a condição!
						oneOfThem = conditionVal;
					}
					currentCounter += oneOfThem;
					totalCounter += conditionVal;
					if(currentCounter > 0)
					{
						UpdateAchievement(archiev, currentCounter, totalCounter);			//Como esse achievement pode ser feito conjuntamente, é melhor deixar a porcentagem salva!
					}
				}
				else
				{
					Debug.LogWarning("Achievements " + archiev.Title + " - If AttackLevel is empety than AttackCounter must have only one element!");
				}
			}
			else if(archiev.FightStyle.Length >= 1)
			{
				// Same parallel-list rule as the finisher case, but it reads lifetime use counts
				// instead of finisher counts.
				if(archiev.FightStyle.Length == archiev.AttackLevel.Length && archiev.FightStyle.Length == archiev.AttackCounter.Length)
				{
					for(int i = archiev.FightStyle.Length, j = 0; j < i; j++)
					{
						oneOfThem = _nonRegularAttackData[(int)archiev.FightStyle[j]].AttackCounter[archiev.AttackLevel[j]];
						conditionVal = archiev.AttackCounter[j];
						if(oneOfThem > conditionVal)
						{	//Se ele usou o ataque várias vezes mas a condição é menor, vou considerar a condição!
							oneOfThem = conditionVal;
						}
						currentCounter += oneOfThem;
						totalCounter += conditionVal;
					}
					if(currentCounter > 0)
					{
						UpdateAchievement(archiev, currentCounter, totalCounter);	//Como esse achievement pode ser feito conjuntamente, é melhor deixar a porcentagem salva!
					}
				}
				else
				{
					Debug.LogWarning("Achievements " + archiev.Title +" AchievementNonRegularAttackData inconsistency");
				}
			}
			else if(archiev.AttackLevel.Length >= 1)
			{
				if(archiev.AttackLevel.Length == archiev.AttackCounter.Length)
				{
					for(int i = archiev.AttackLevel.Length, j = 0; j < i; j++)
					{
						oneOfThem = 0;
						// Adds the lifetime use count for this level across every fight style.
						for(int w = 0; w < _nonRegularAttackData.Length; w++)
						{
							oneOfThem += _nonRegularAttackData[w].AttackCounter[archiev.AttackLevel[j]];
						}
						conditionVal = archiev.AttackCounter[j];
						if(oneOfThem > conditionVal)
						{	//Se ele usou o ataque várias vezes mas a condição é menor, vou considerar a condição!
							oneOfThem = conditionVal;
						}
						currentCounter += oneOfThem;
						totalCounter += conditionVal;
					}
					if(currentCounter > 0)
					{
						Debug.Log(archiev.Title + " " + currentCounter + " " + totalCounter);
						UpdateAchievement(archiev, currentCounter, totalCounter);	//Como esse achievement pode ser feito conjuntamente, é melhor deixar a porcentagem salva!
					}
				}
				else
				{
					Debug.LogWarning("Achievements " + archiev.Title +" AchievementNonRegularAttackData inconsistency");
				}
			}
			else if(archiev.AttackCounter.Length == 1)
			{
				oneOfThem = 0;
				// Sums the lifetime use counts at every level for every style against the single
				// required count.
				for(int i = 0; i < _nonRegularAttackData.Length; i++)
				{
					for(int j = 0; j < _nonRegularAttackData[i].AttackCounter.Length; j++)
					{
						oneOfThem += _nonRegularAttackData[i].AttackCounter[j];	//Comparo com todos os quatro ataques que ele não usa, claro, mas para não bugar o código, vou deixar assim mesmo...
					}
				}
				conditionVal = archiev.AttackCounter[0];
				if(oneOfThem > conditionVal)
				{															//Se ele usou o ataque várias vezes mas a condição é menor, vou considerar a condição!
					oneOfThem = conditionVal;
				}
				currentCounter += oneOfThem;
				totalCounter += conditionVal;
				if(currentCounter > 0)
				{
					UpdateAchievement(archiev, currentCounter, totalCounter);			//Como esse achievement pode ser feito conjuntamente, é melhor deixar a porcentagem salva!
				}
			}
			else
			{
				Debug.LogWarning("Achievements " + archiev.Title + " - If AttackLevel is empety than AttackCounter must have only one element!");
			}
		}
	
	}

	/// <summary>
	/// Must be called before the fight's SpecialAttack and LastAttack calls, so counts go to the
	/// right style and start from zero. It also empties the queue of newly unlocked achievements.
	/// </summary>
	public void CombatStarted(CombatEnums.FightStyles enemyfightStyle)
	{
		_currentEnemyfightStyle = enemyfightStyle;
		ResetCombatValues();
	}

	/// <summary>
	/// On a victory, the attack achievements are checked first. The victory counters are then
	/// raised before the fight-style check, so the current win counts toward it. A replay adds to
	/// the total and per-style victories but not to the unique ones. XP is added and the glory
	/// score reported on every outcome, while the victory leaderboards are reported only on a win.
	/// </summary>
	public void CombatEnded(bool victory, EnemyData enemy, RewardInfo rewardInfo, bool isCombatReplay)
	{
		CombatEnums.FightStyles enemyFightStyle = enemy.EnemyFightStyle.FightStyle;
		string enemyId = enemy.Id;


		if (victory)
		{
			VerifyNonRegularAttack(_achievSpecialAttackData, _specialAttack);
			VerifyNonRegularAttack(_achievLastAttackData, _lastAttack);

			_combatVictories++;
			// Indexed by the defeated enemy's own style, which may differ from the style stored by
			// CombatStarted.
			_enemyFightStyleVictories[(int)enemyFightStyle]++;
			if (!isCombatReplay)
			{
				_enemyFightStyleUniqueVictories[(int)enemyFightStyle]++;
			}

			VerifyFightStyleVictories(_achievFightStyleVictoryData);

			VerifyDefeatEnemy(_achievDefeatEnemyData, enemyId);
		}

		_totalXp += rewardInfo.TotalXp;

		GameCenterControl.Instance.ReportScore(_totalXp, GetLeaderboardGameCenterId("GloryLevel"));
		if (victory)
		{
			GameCenterControl.Instance.ReportScore(_combatVictories, GetLeaderboardGameCenterId("Victories"));

			int uniqueVictories = System.Linq.Enumerable.Sum(_enemyFightStyleUniqueVictories);
			GameCenterControl.Instance.ReportScore(uniqueVictories, GetLeaderboardGameCenterId("UniqueVictories"));

			// Counts combats at mastery level three as reported by WorldMapManager.
			int masteredCombats = WorldMapManager.Instance.GetMasteryLevelCount(WorldMapActData.CombatData.EventMasteryLevel.LevelThree);
			GameCenterControl.Instance.ReportScore(masteredCombats, GetLeaderboardGameCenterId("MasteredCombats"));
		}
	}

	public void ActEnded()
	{
		// Parece não ter nada relacionado...
	}

	/// <summary>
	/// Unlocks each level achievement whose LevelCount is at or below the current level. Ones
	/// already unlocked are reported again but not queued again.
	/// </summary>
	public void LevelUp()
	{
		//Verificar os nossos achievements LevelUp
		foreach (AchievementLevelUpData archiev in _achievLevelUpData)
		{
			if (_playerProfile.CurrentLevel >= archiev.LevelCount)
				UnlockAchievement(archiev);
		}
	}
}
