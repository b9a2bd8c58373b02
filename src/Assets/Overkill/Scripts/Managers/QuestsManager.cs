/*
 * Keeps two sets of quests for the player: story quests, taken in order from the Enabled story
 * entries, and timed random quests, drawn for the player's level in cycles of a set number of
 * minutes, with randomized targets and rewards. Init builds both quest databases from the
 * configured list. AcquireQuest turns each Active objective into an objective object and files it
 * in a per-type list, and game events (combat actions, potions, level-ups, skill points, item
 * purchases, victories) are passed to a handler that updates the matching list. CheckObjectives,
 * run from Update and after some events, marks quests whose objectives are done; GetQuestsReward
 * turns them into reward cards, and Save and Load write and restore slots, progress and objective
 * lists. Most work is gated by ChecksEnabled, and progress made during combat is held as in-battle
 * values that are converted on victory or discarded on defeat.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// QuestsManager.cs
/// </summary>
public class QuestsManager : MonoBehaviour 
{
    #region EXPOSED_VARIABLES

    /// <summary>
    /// Source list of quest definitions; Init reads every entry and skips null ones with a warning.
    /// </summary>
    public QuestsDataList       _quests;

    /// <summary>
    /// Number of story quest slots. Awake sizes the story slot array with it and fills each slot,
    /// and CompleteQuest treats indices below it as story slots.
    /// </summary>
    public int                  _maxStoryQuests;
    /// <summary>
    /// Number of random quest slots filled each cycle. CompleteQuest maps indices from
    /// MaxStoryQuests up to MaxStoryQuests plus this value onto random slots.
    /// </summary>
    public int                  _maxRandomQuests;
    /// <summary>
    /// Length of a random quest cycle in minutes, turned into a TimeSpan at the end of Awake; for
    /// example 90 gives a cycle of one hour and thirty minutes.
    /// </summary>
    public int                  _randomQuestMinutesDuration;

    /// <summary>
    /// Bounds of the bonus paid when every random quest of a cycle is done. The value used is
    /// interpolated between them with the cycle's random factor, as traced in Update.
    /// </summary>
    public Reward               _minRandomQuestGroupReward;
    public Reward               _maxRandomQuestGroupReward;

    #endregion

    #region CONSTANTS
    
    /// <summary>
    /// Keys under which Save writes each block and Load reads it back; renaming one means Load no
    /// longer finds data saved under the old key.
    /// </summary>
    private const string		SAVE_STORY_QUEST						= "StoryQuests";
    private const string		SAVE_STORY_QUEST_PROGRESS               = "StoryQuestsProgress";
    private const string		SAVE_RANDOM_QUEST						= "RandomQuests";
    private const string		SAVE_RANDOM_QUEST_GROUP_REWARD			= "RandomQuestGroupRewardSave";
    private const string		SAVE_QUEST_OBJECTIVE_VICTORIES			= "QuestVictoriesObjective";
    private const string		SAVE_QUEST_OBJECTIVE_POTIONS			= "QuestPotionsObjective";
    private const string		SAVE_QUEST_OBJECTIVE_LVLUP				= "QuestLevelUpsObjective";
    private const string		SAVE_QUEST_OBJECTIVE_SKILLPOINTS		= "QuestSkillPointsObjective";
    private const string		SAVE_QUEST_OBJECTIVE_ITEMS				= "QuestItemsObjective";
    private const string		SAVE_QUEST_OBJECTIVE_BATTLE				= "QuestBattlesObjective";
    private const string		SAVE_RANDOM_QUEST_START_TIME			= "RandomQuestStartTime";

    #endregion

    #region READ_ONLY_PROPERTIES
    // -----------------------------------------
    // READ ONLY
    // -----------------------------------------
    public int MaxStoryQuests { get { return _maxStoryQuests; } }
    public int MaxRandomQuests { get { return _maxRandomQuests; } }
    public Reward MinRandomQuestGroupReward { get { return _minRandomQuestGroupReward; } }
    public Reward MaxRandomQuestGroupReward { get { return _maxRandomQuestGroupReward; } }
    //-------
    public bool IsRandomQuestRunning { get { return _randomQuestTimerLastEvent + _randomQuestsDuration > TimeWrapper.Instance.UtcNow(true); } }
    /// <summary>
    /// Both properties compare the cycle end (last start plus duration) with the current time from
    /// TimeWrapper. Because both comparisons are strict, neither is true at the exact end instant.
    /// Before any cycle the start is DateTime.MinValue, so Available is true and Running is false.
    /// </summary>
    public bool IsRandomQuestAvailable { get { return _randomQuestTimerLastEvent + _randomQuestsDuration < TimeWrapper.Instance.UtcNow(true); } }
    #endregion

    #region PRIVATE_VARIABLES

    /// <summary>
    /// Raised from SetQuestCompleted only when the completed quest sits in a random quest slot,
    /// after its state and completion animation flag are set; story quest completions do not raise
    /// it.
    /// </summary>
    public System.Action<Quest> EventQuestCompleted;

    private static QuestsManager _instance = null;
    /// <summary>
    /// Points at the first QuestsManager to run Awake and is null until then; a later instance does
    /// not replace it while the first one is alive.
    /// </summary>
    public static QuestsManager Instance
    {
        get
        {
            return _instance;
        }
    }

    // CONTROLLERS
    // -----------------------------------------
    private bool                _checksEnabled;
    /// <summary>
    /// While false, Update, CheckObjectives, the On... handlers and the battle state helpers do
    /// nothing. A new instance starts with it false, so nothing progresses until a caller sets it.
    /// </summary>
    public bool ChecksEnabled {
        get { return _checksEnabled; }
        set { _checksEnabled = value; }
    }

    private bool                _showQuestUI;
    public bool ShowQuestUI {
        get { return _showQuestUI; }
        set { _showQuestUI = value; }
    }

    private bool _processOnBattle = true;
    /// <summary>
    /// When true, combat actions reach the battle objectives at once and Update runs
    /// CheckObjectives every frame. When false, the Player... methods only count actions and
    /// OnVictory replays the counts. It defaults to true.
    /// </summary>
    public bool ProcessOnBattle {
        get { return _processOnBattle; }
        set { _processOnBattle = value; }
    }

    private bool _battleStarted;
    /// <summary>
    /// True between StartCombat and EndCombat. While it is set, completions are recorded as
    /// CompletedInBattle instead of PendingComplete or Completed, so a lost battle can undo them.
    /// </summary>
    public bool BattleStarted { get { return _battleStarted; } }

    private bool                _queueShowChallengesFinished;
    public bool QueueShowChallengesFinished {
        get { return _queueShowChallengesFinished; }
        set { _queueShowChallengesFinished = value; }
    }

    private bool                _queueShowChallengesReset;
    /// <summary>
    /// Set by Update when a new random cycle replaces an earlier one, but not on the very first
    /// cycle; nothing else in this class reads or clears it.
    /// </summary>
    public bool QueueShowChallengesReset {
        get { return _queueShowChallengesReset; }
        set { _queueShowChallengesReset = value; }
    }

    private bool                _queueHideChallengesReset;
    public bool QueueHideChallengesReset {
        get { return _queueHideChallengesReset; }
        set { _queueHideChallengesReset = value; }
    }



    private int                 _numStoryQuests;
    private int                 _numRandomQuests;
    private TimeSpan            _randomQuestsDuration;
    /// <summary>
    /// DateTime.MinValue marks that no random cycle has started yet. Update and the time helpers
    /// treat the cycle as ending at this value plus the duration.
    /// </summary>
    private DateTime            _randomQuestTimerLastEvent      = DateTime.MinValue;
    private DateTime            _randomQuestFinishedTimer;
    /// <summary>
    /// Bonus for completing a whole random cycle. It is rebuilt on each refill and on Load, and
    /// GetQuestsReward hands it out as an extra card.
    /// </summary>
    private Reward              _randomQuestGroupReward;
    
    public Reward RandomQuestGroupReward { get { return _randomQuestGroupReward; } }
    public DateTime RandomQuestTimerLastEvent { get { return _randomQuestTimerLastEvent; } }

    /// <summary>
    /// Random value in [0.01, 1] drawn by each AcquireRandomQuest call, even a call that finds no
    /// quest. It scales objective targets and rewards, and the group reward uses whatever the last
    /// call of a refill drew.
    /// </summary>
    private float               _randomFactor;
    
    /// <summary>
    /// Maps a quest id to a saved state, for story quests paid through GetQuestsReward and for
    /// progress restored by Load. Init writes these states onto the quest data before building the
    /// story database.
    /// </summary>
    private Dictionary<string, int>    _savedStoryDatabase;
    /// <summary>
    /// Built by Init from Enabled entries only. Slots hold references to these same Quest objects,
    /// since AcquireQuest returns the list element, so a state change made through either one shows
    /// in both.
    /// </summary>
    private List<Quest>                _storyQuestsDatabase;
    private List<Quest>                _randomQuestsDatabase;
    /// <summary>
    /// Fixed-size slot arrays, MaxStoryQuests and MaxRandomQuests long, created in Awake. A slot is
    /// null when no quest could be acquired or after a random cycle has expired, and a null random
    /// slot 0 is what makes Update start a new cycle.
    /// </summary>
    private Quest[]                    _acquiredStoryQuests;
    private Quest[]                    _acquiredRandomQuests;

    //// -----------------------------------------
    //// OBJECTIVE DATABASES
    //// -----------------------------------------
    private List<QuestObjective>       _databaseVictories;
    /// <summary>
    /// Per-type lists of the objective objects of acquired quests. AcquireQuest creates each list
    /// on the first objective of its type, so a list stays null until then and every user checks
    /// for null. Quest.Objectives references the same objects.
    /// </summary>
    private List<QuestObjective>       _databasePotions;
    private List<QuestObjective>       _databaseLevelUps;
    private List<QuestObjective>       _databaseSkillPoints;
    private List<QuestObjective>       _databaseItems;
    private List<QuestObjective>       _databaseBattles;

    /// <summary>
    /// One handler per objective type, created by Init. Each On... method passes the matching list
    /// to its handler, which updates the objectives in it and reports whether anything changed.
    /// </summary>
    private QuestVictoriesObjectiveHandler  _victoriesHandler;
    private QuestPotionsObjectiveHandler    _potionsHandler;
    private QuestLevelUpsObjectiveHandler   _levelUpsHandler;
    private QuestSkillPointsObjectiveHandler _skillPointsHandler;
    private QuestItemsObjectiveHandler      _itemsHandler;
    private QuestBattlesObjectiveHandler    _battlesHandler;

    #endregion

    //======================================================================================
    #region MONOBEHAVIOUR
    //======================================================================================

    private void Awake()
    {
        // The !_instance test uses Unity's object comparison, so a destroyed previous instance
        // also counts as absent. Init runs even when this object does not become the singleton.
        if(_instance == null || !_instance)
        {
            _instance = this;
        }


        Init();
        
        // The slots must exist before story quests are acquired. Each AcquireMainQuest call takes
        // the first story quest still Enabled. AcquireQuest moves that quest to Active only when
        // it has an Active objective, and that state change is what lets the next slot take a
        // different quest.
        _acquiredStoryQuests = new Quest[_maxStoryQuests];
        _acquiredRandomQuests = new Quest[_maxRandomQuests];

        for (int i = 0; i < _maxStoryQuests; ++i)
        {
            _acquiredStoryQuests[i] = AcquireMainQuest();
        }

        // Computed after the slots, so IsRandomQuestRunning and the time helpers give meaningful
        // values only once Awake has finished.
        _randomQuestsDuration = new TimeSpan(0, _randomQuestMinutesDuration, 0);
    }

    private void Update()
    {
        if (_checksEnabled)
        {
            // A story slot whose quest reached Completed, which GetQuestsReward sets, is refilled
            // with the next Enabled story quest, or with null when none is left. count tracks the
            // slot index that matches the foreach position.
            int count = 0;
            foreach (Quest quest in _acquiredStoryQuests)
            {
                if (quest != null && quest.State == QuestData.QuestState.Completed)
                {
                    _acquiredStoryQuests[count] = AcquireMainQuest();
                }
                count++;
            }

            // While a cycle is running, has never started, or has no quest in slot 0, a new cycle
            // is filled only if slot 0 is empty. Once the cycle has expired with quests still in
            // the slots, the else branch empties them so that a later frame refills.
            if (IsRandomQuestRunning || _randomQuestTimerLastEvent == DateTime.MinValue || _acquiredRandomQuests[0] == null)
            {
                if (_acquiredRandomQuests[0] == null)
                {
                    // Only a cycle that replaces an earlier one asks for the reset notice; the
                    // first fill, with the timer still at DateTime.MinValue, does not.
                    if (_randomQuestTimerLastEvent != DateTime.MinValue)
                        _queueShowChallengesReset = true;

                    // The new cycle starts now. The loop below counts Enabled random quests and
                    // returns finished ones, such as Completed, to Enabled, while Disabled, Active
                    // and Failed quests keep their state.
                    _randomQuestTimerLastEvent = TimeWrapper.Instance.UtcNow(true);
                    _numRandomQuests = 0;
                    foreach (Quest quest in _randomQuestsDatabase)
                    {
                        if (quest.State == QuestData.QuestState.Enabled)
                        {
                            _numRandomQuests++;
                        }
                        else
                        {
                            if (quest.State != QuestData.QuestState.Disabled
                            && quest.State != QuestData.QuestState.Active
                            && quest.State != QuestData.QuestState.Failed)
                            {
                                quest.State = QuestData.QuestState.Enabled;
                            }
                        }
                    }
                    
                    // Objectives of any quest still in a slot are taken off the per-type lists
                    // before the slot is overwritten, so the handlers stop updating them.
                    for (int i = 0; i < _maxRandomQuests; ++i)
                    {
                        if (_acquiredRandomQuests[i] != null)
                        {
                            RemoveObjectivesFromLists(_acquiredRandomQuests[i]);
                        }
                        _acquiredRandomQuests[i] = AcquireRandomQuest();
                    }

                    if (_randomQuestGroupReward == null)
                    {
                        _randomQuestGroupReward = new Reward();
                    }

                    // Each component is min + ceil((max - min) * factor), using the factor from
                    // the last draw. For example, XP bounds of 100 and 300 give 100 + ceil(200 *
                    // 0.5) = 200 with factor 0.5, and 100 + 50 = 150 with factor 0.25.
                    _randomQuestGroupReward.XP = _minRandomQuestGroupReward.XP + Mathf.CeilToInt((_maxRandomQuestGroupReward.XP - _minRandomQuestGroupReward.XP) * _randomFactor);
                    _randomQuestGroupReward.SoftCurrency = _minRandomQuestGroupReward.SoftCurrency + Mathf.CeilToInt((_maxRandomQuestGroupReward.SoftCurrency - _minRandomQuestGroupReward.SoftCurrency) * _randomFactor);
                    _randomQuestGroupReward.HardCurrency = _minRandomQuestGroupReward.HardCurrency + Mathf.CeilToInt((_maxRandomQuestGroupReward.HardCurrency - _minRandomQuestGroupReward.HardCurrency) * _randomFactor);

                    // When slot 0 received a quest, Failed and Completed quests are made Enabled
                    // again for later cycles and the game is saved. When no eligible quest was
                    // found, slot 0 stays null, so the next frame repeats this refill and restarts
                    // the timer.
                    if (_acquiredRandomQuests[0] != null)
                    {
                        // Start another cycle
                        foreach (Quest quest in _randomQuestsDatabase)
                        {
                            if (quest != null)
                            {
                                if (quest.State == QuestData.QuestState.Failed || quest.State == QuestData.QuestState.Completed)
                                {
                                    quest.State = QuestData.QuestState.Enabled;
                                }
                            }
                        }

                        GameManager.Instance.SaveImmediately();
                    }
                }
            }
            else
            {
                // Quest is finished so reset
                if (_acquiredRandomQuests[0] != null)
                {
                    // When a cycle expires, quests still Active are marked Failed and, like
                    // Completed ones, lose their objectives from the per-type lists; then every
                    // slot is emptied. Quests in other states, such as PendingComplete, leave
                    // their slot with their objectives still listed.
                    for (int i = 0; i < _maxRandomQuests; ++i)
                    {
                        if (_acquiredRandomQuests[i] != null && _acquiredRandomQuests[i].State == QuestData.QuestState.Active)
                        {
                            _acquiredRandomQuests[i].State = QuestData.QuestState.Failed;

                            RemoveObjectivesFromLists(_acquiredRandomQuests[i]);
                        }
                        else if (_acquiredRandomQuests[i] != null && _acquiredRandomQuests[i].State == QuestData.QuestState.Completed)
                        {
                            RemoveObjectivesFromLists(_acquiredRandomQuests[i]);
                        }
                        _acquiredRandomQuests[i] = null;
                    }
                }   
            }

            // Runs every frame while checks are on and actions are processed immediately, so
            // objectives that complete outside a victory sequence are picked up here.
            if(_processOnBattle)
                CheckObjectives();
        }
    }

    private void Destroy()
    {
        _victoriesHandler = null;
        _potionsHandler = null;
        _levelUpsHandler = null;
        _skillPointsHandler = null;
        _itemsHandler = null;
        _battlesHandler = null;

        _instance = null;
    }
    #endregion
    //======================================================================================
    #region INIT
    //======================================================================================
    public void Init()
    {
        // Rebuilds both databases from scratch, so calling it again replaces the earlier Quest
        // objects while any filled slots keep the old ones. Story entries first take their state
        // from the progress dictionary, so a story quest whose saved state is not Enabled is left
        // out of the database.
        _numStoryQuests = _numRandomQuests = 0;
        _storyQuestsDatabase = new List<Quest>();
        _randomQuestsDatabase = new List<Quest>();

        foreach (QuestData questData in _quests.Quests)
        {
            if (questData == null)
            {
                Debug.LogWarning("Missing item at: " + _quests.name);
                continue;
            }

            if (questData.QuestMode == QuestData.QuestType.Story)
            {
                int state;
                if (_savedStoryDatabase != null && _savedStoryDatabase.TryGetValue(questData.Id, out state))
                {
                    // Writes the saved state into the QuestData entry itself, before the Enabled
                    // test below reads it.
                    questData.State = (QuestData.QuestState)state;
                }

                if (questData.State == QuestData.QuestState.Enabled)
                {
                    // Any exception thrown while building the Quest is caught, logged as a
                    // duplicate, and that entry is skipped; the random branch below works the same
                    // way.
                    try
                    {
                        Quest quest = new Quest(questData);
                        _storyQuestsDatabase.Add(quest);
                        _numStoryQuests++;
                    }
                    catch
                    {
                        Debug.LogWarning("Duplicated item found in database: " + questData.Id);
                    }
                }
            }
            else
            {
                if (questData.State == QuestData.QuestState.Enabled)
                {
                    try
                    {
                        Quest quest = new Quest(questData);
                        _randomQuestsDatabase.Add(quest);
                        _numRandomQuests++;
                    }
                    catch
                    {
                        Debug.LogWarning("Duplicated item found in database: " + questData.Id);
                    }
                }
            }
        }

        // The handlers are recreated on every Init call, so state held in the previous handler
        // objects does not carry over.
        _victoriesHandler = new QuestVictoriesObjectiveHandler();
        _potionsHandler = new QuestPotionsObjectiveHandler();
        _levelUpsHandler = new QuestLevelUpsObjectiveHandler();
        _skillPointsHandler = new QuestSkillPointsObjectiveHandler();
        _itemsHandler = new QuestItemsObjectiveHandler();
        _battlesHandler = new QuestBattlesObjectiveHandler();
    }

    /// <summary>
    /// Returns the first story quest, in database order, whose state is Enabled, after AcquireQuest
    /// has built its objectives; returns null when no Enabled story quest is left.
    /// </summary>
    private Quest AcquireMainQuest()
    {
        if(_storyQuestsDatabase == null)
        {
			// this could hapen if someone calls this function before the GameController is initialized
			return null;
        }
        
        Quest quest = null;
        foreach (Quest questData in _storyQuestsDatabase)
        {
            if (questData.State == QuestData.QuestState.Enabled)
            {
                quest = AcquireQuest(questData.Id, _storyQuestsDatabase);
                return quest;
            }
        }
        return null;
    }

    /// <summary>
    /// Picks evenly among random quests that are Enabled and whose MinLevel..MaxLevel range, both
    /// ends inclusive, contains the player's current level. The first loop counts them, and the
    /// second walks to the eligible entry at the drawn position.
    /// </summary>
    private Quest AcquireRandomQuest()
    {
        if(_randomQuestsDatabase == null)
        {
			// this could hapen if someone calls this function before the GameController is initialized
			return null;
        }

        int numQuests = 0;
        foreach(Quest questData in _randomQuestsDatabase)
        {
            if (questData.State == QuestData.QuestState.Enabled && questData.QuestData.MinLevel <= GameManager.Instance.PlayerProfile.CurrentLevel && questData.QuestData.MaxLevel >= GameManager.Instance.PlayerProfile.CurrentLevel)
            {
                numQuests++;
            }
        }

        // Random.Range with int bounds returns a value below numQuests; with no eligible quest,
        // Range(0, 0) returns 0, the second loop finds no match and the method returns null.
        // Example: eligible quests A, B and C give numQuests = 3, and rand = 1 selects B.
        var rand = UnityEngine.Random.Range(0, numQuests);
        int count = 0;
        Quest quest = null;

        // Drawn before the match, so the factor changes even when no quest is returned; Update
        // also uses it for the group reward after the last slot is filled.
        _randomFactor = UnityEngine.Random.Range(0.01f, 1f);

        foreach (Quest questData in _randomQuestsDatabase)
        {
            if (questData.State == QuestData.QuestState.Enabled && questData.QuestData.MinLevel <= GameManager.Instance.PlayerProfile.CurrentLevel && questData.QuestData.MaxLevel >= GameManager.Instance.PlayerProfile.CurrentLevel)
            {
                if (count == rand)
                {
                    quest = AcquireQuest(questData.Id, _randomQuestsDatabase);

                    // The same factor scales every objective target and each reward component, so
                    // a quest with a higher target also pays more. Reward: SoftCurrency 50 to 150
                    // with factor 0.5 gives 50 + ceil(100 * 0.5) = 100, and factor 1 gives the
                    // maximum of 150.
                    foreach (QuestObjective objective in quest.Objectives)
                    {
                        objective.RandomizeTarget(_randomFactor);
                    }

                    Reward reward = new Reward();
                    reward.XP = quest.QuestData.RandomRewardMin.XP + Mathf.CeilToInt((quest.QuestData.RandomRewardMax.XP - quest.QuestData.RandomRewardMin.XP) * _randomFactor);
                    reward.SoftCurrency = quest.QuestData.RandomRewardMin.SoftCurrency + Mathf.CeilToInt((quest.QuestData.RandomRewardMax.SoftCurrency - quest.QuestData.RandomRewardMin.SoftCurrency) * _randomFactor);
                    reward.HardCurrency = quest.QuestData.RandomRewardMin.HardCurrency + Mathf.CeilToInt((quest.QuestData.RandomRewardMax.HardCurrency - quest.QuestData.RandomRewardMin.HardCurrency) * _randomFactor);
                    quest.RandomReward = reward;

                    _numRandomQuests--;

                    return quest;
                }
                else
                {
                    count++;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Looks the quest up by id in the given list. For each objective definition whose State is
    /// Active, it creates the object for its type, appends it to the matching per-type list and
    /// stores it in the quest's Objectives at the next free index i; other definitions get no
    /// object. Returns the list element itself, or null when the id is not there.
    /// </summary>
    private Quest AcquireQuest(string id, List<Quest> database)
    {
        int i = 0;
        Quest _quest;
        if(TryGetQuestById(id, database, out _quest))
        {
            foreach (QuestObjectiveData questObjectiveData in _quest.QuestData.Objectives)
            {
                try
                {
                    if (questObjectiveData.State == QuestObjectiveData.QuestObjectiveState.Active)
                    {
                        // The quest becomes Active as soon as one objective is Active. Without an
                        // Active objective the quest keeps its state, so an Enabled quest stays
                        // selectable by the acquire methods.
                        _quest.State = QuestData.QuestState.Active;

                        QuestObjective objective = null;

                        // Each call creates new objects, so acquiring the same quest twice puts
                        // two sets of its objectives into the per-type lists; Load clears those
                        // lists before acquiring the saved quests again.
                        switch (questObjectiveData.QuestType)
                        {
                            case QuestObjectiveData.QuestObjectiveType.Victory:
                                objective = new QuestVictoriesObjective();
                                if (_databaseVictories == null)
                                {
                                    _databaseVictories = new List<QuestObjective>();
                                }
                                _databaseVictories.Add(objective);
                                break;
                            case QuestObjectiveData.QuestObjectiveType.Potions:
                                objective = new QuestPotionsObjective();
                                if (_databasePotions == null)
                                {
                                    _databasePotions = new List<QuestObjective>();
                                }
                                _databasePotions.Add(objective);
                                break;
                            case QuestObjectiveData.QuestObjectiveType.LevelUp:
                                objective = new QuestLevelUpsObjective();
                                if (_databaseLevelUps == null)
                                {
                                    _databaseLevelUps = new List<QuestObjective>();
                                }
                                _databaseLevelUps.Add(objective);
                                break;
                            case QuestObjectiveData.QuestObjectiveType.SkillPoints:
                                objective = new QuestSkillPointsObjective();
                                if (_databaseSkillPoints == null)
                                {
                                    _databaseSkillPoints = new List<QuestObjective>();
                                }
                                _databaseSkillPoints.Add(objective);
                                break;
                            case QuestObjectiveData.QuestObjectiveType.Item:
                                objective = new QuestItemsObjective();
                                if (_databaseItems == null)
                                {
                                    _databaseItems = new List<QuestObjective>();
                                }
                                _databaseItems.Add(objective);
                                break;
                            case QuestObjectiveData.QuestObjectiveType.Battle:
                                objective = new QuestBattlesObjective();
                                if (_databaseBattles == null)
                                {
                                    _databaseBattles = new List<QuestObjective>();
                                }
                                _databaseBattles.Add(objective);
                                break;
                        }

                        if (objective != null)
                        {
                            // The quest id lets ResetQuest and LoadObjective trace a listed
                            // objective back to its quest, and the object starts in the
                            // definition's state.
                            objective.Data = questObjectiveData;
                            objective.QuestId = _quest.Id;
                            objective.State = questObjectiveData.State;
                            _quest.Objectives[i] = objective;

                            i++;
                        }
                    }
                }
                catch
                {
                    // An exception while building one objective is logged as a duplicate and skips
                    // only that objective; the quest is still returned.
                    Debug.LogWarning("Duplicated item found in database: " + questObjectiveData.Id);
                }
            }

            return _quest;
        }
        return null;
    }

    /// <summary>
    /// Both getters return the live slot arrays, not copies, so callers see later refills and null
    /// slots, and a caller that writes into them changes the manager's slots.
    /// </summary>
    public Quest[] GetStoryQuests()
    {
        return _acquiredStoryQuests;
    }

    public Quest[] GetRandomQuests()
    {
        return _acquiredRandomQuests;
    }

    /// <summary>
    /// Resets quest state to Active with its respective objectives to Active
    /// </summary>
    /// <param name="id"></param>
    private void ResetQuest(string id)
    {
        // Looks in the story quests first, then in the random ones. An id found in neither leaves
        // _quest null from TryGetQuestById, so nothing is reset. Every objective of the quest
        // loses both its stored and its in-battle progress and goes back to Active.
        if(_storyQuestsDatabase == null || _randomQuestsDatabase == null)
        {
			// this could hapen if someone calls this function before the GameController is initialized
            return;
        }

        Quest _quest;
        if(TryGetQuestById(id, _storyQuestsDatabase, out _quest))
        {
            _quest.State = QuestData.QuestState.Active;
        }
        else if (TryGetQuestById(id, _randomQuestsDatabase, out _quest))
        {
            _quest.State = QuestData.QuestState.Active;
        }

        if (_quest != null)
        {
            foreach (QuestObjective questObjective in _quest.Objectives)
            {
                questObjective.ResetObjective();
                questObjective.ResetInBattleObjective();
                questObjective.Changed = false;
                questObjective.State = QuestObjectiveData.QuestObjectiveState.Active;
            }
        }
    }

    /// <summary>
    /// During a battle a completion is recorded as CompletedInBattle, so a defeat can undo it or a
    /// victory can confirm it; outside a battle it becomes PendingComplete and waits for
    /// GetQuestsReward. Slots and databases share Quest objects, so the slot loops set the same
    /// objects again, and the random slot loop is where EventQuestCompleted is raised.
    /// </summary>
    private void SetQuestCompleted(string id)
    {
        if(_storyQuestsDatabase == null)
        {
			// this could hapen if someone calls this function before the GameController is initialized
            return;
        }

        Quest _quest;
        QuestData.QuestState state = QuestData.QuestState.PendingComplete;
		// Reads the registered singleton rather than this object, so the state chosen follows that
		// instance's battle flag.
		if(Instance.BattleStarted)
            state = QuestData.QuestState.CompletedInBattle;
        
        if(TryGetQuestById(id, _storyQuestsDatabase, out _quest))
        {
            _quest.State = state;
        }
        if(TryGetQuestById(id, _randomQuestsDatabase, out _quest))
        {
            _quest.State = state;
            _quest.QueueCompletedAnim = true;
        }

        foreach (Quest quest in _acquiredStoryQuests)
        {
            if (quest != null && quest.Id == id)
            {
                quest.State = state;
                break;
            }
        }

        foreach (Quest quest in _acquiredRandomQuests)
        {
            if (quest != null && quest.Id == id)
            {
                quest.State = state;
                quest.QueueCompletedAnim = true;

                if (EventQuestCompleted != null)
                    EventQuestCompleted(quest);
                break;
            }
        }
    }

    /// <summary>
    /// Forces a state onto the quest with this id in both databases and in every slot holding it;
    /// Load uses it to reapply saved story progress. Unlike SetQuestCompleted, it raises no event
    /// and does not stop at the first matching slot.
    /// </summary>
    private void SetQuestState(string id, QuestData.QuestState state)
    {
        if(_storyQuestsDatabase == null)
        {
			// this could hapen if someone calls this function before the GameController is initialized
            return;
        }

        Quest _quest;
        if(TryGetQuestById(id, _storyQuestsDatabase, out _quest))
        {
            _quest.State = state;
        }

        if(TryGetQuestById(id, _randomQuestsDatabase, out _quest))
        {
            _quest.State = state;
        }

        foreach (Quest quest in _acquiredStoryQuests)
        {
            if (quest != null && quest.Id == id)
            {
                quest.State = state;
            }
        }

        foreach (Quest quest in _acquiredRandomQuests)
        {
            if (quest != null && quest.Id == id)
            {
                quest.State = state;
            }
        }
    }

    /// <summary>
    /// Run first on a victory: every objective folds its in-battle values into its stored progress,
    /// then quests completed during the battle become PendingComplete so that GetQuestsReward pays
    /// them.
    /// </summary>
    private void UpdateBattleCompletedQuestsStates()
    {
        if (_checksEnabled)
        {
            foreach (Quest quest in _acquiredStoryQuests)
            {
                if (quest != null)
                {
                    foreach (QuestObjective objective in quest.Objectives)
                    {
                        objective.ConvertInBattleValues();
                    }

                    if (quest != null && quest.State == QuestData.QuestState.CompletedInBattle)
                    {
                        quest.State = QuestData.QuestState.PendingComplete;
                    }
                }
            }

            foreach (Quest quest in _acquiredRandomQuests)
            {
                if (quest != null)
                {
                    foreach (QuestObjective objective in quest.Objectives)
                    {
                        objective.ConvertInBattleValues();
                    }

                    if (quest != null && quest.State == QuestData.QuestState.CompletedInBattle)
                    {
                        quest.State = QuestData.QuestState.PendingComplete;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Discards in-battle progress for every slotted quest and sets all its objectives back to
    /// Active, including objectives finished earlier, and quests completed during the battle return
    /// to Active. Quests already PendingComplete or Completed keep their quest state, and
    /// CheckDatabaseObjectives skips them.
    /// </summary>
    private void ResetBattleCompletedQuestsStates()
    {
        if (_checksEnabled)
        {
            foreach (Quest quest in _acquiredStoryQuests)
            {
                if (quest != null)
                {
                    foreach (QuestObjective objective in quest.Objectives)
                    {
                        objective.ResetInBattleObjective();
                        objective.Changed = false;
                        objective.State = QuestObjectiveData.QuestObjectiveState.Active;
                    }
                }

                if (quest != null && quest.State == QuestData.QuestState.CompletedInBattle)
                {
                    quest.State = QuestData.QuestState.Active;
                }
            }

            foreach (Quest quest in _acquiredRandomQuests)
            {
                if (quest != null)
                {
                    foreach (QuestObjective objective in quest.Objectives)
                    {
                        objective.ResetInBattleObjective();
                        objective.Changed = false;
                        objective.State = QuestObjectiveData.QuestObjectiveState.Active;
                    }
                }

                if (quest != null && quest.State == QuestData.QuestState.CompletedInBattle)
                {
                    quest.State = QuestData.QuestState.Active;
                }
            }
        }
    }

    /// <summary>
    /// Records a story quest's state under its id, for Save and for Init. Dictionary.Add throws if
    /// the id is already recorded, and GetQuestsReward calls this once for each story quest it
    /// pays.
    /// </summary>
    private void AddQuestToSavedList(Quest quest)
    {
        if (quest != null)
        {
            if (_savedStoryDatabase == null)
            {
                _savedStoryDatabase = new Dictionary<string, int>();
            }
            _savedStoryDatabase.Add(quest.Id, (int)quest.State);
        }
    }

    #endregion
    //======================================================================================
    #region QUESTS LOGIC
    //======================================================================================
    [TextId]
    public string _storyQuestRewardNameId = "storyQuestRewardName";
    /// <summary>
    /// Localization ids passed to LocaleManager.GetString to name the story, random and
    /// all-challenges reward cards.
    /// </summary>
    [TextId]
    public string _randomQuestRewardNameId = "randomQuestRewardName";
    [TextId]
    public string _allChallengesCompletedRewardNameId = "allChallengesCompletedRewardName";

    /// <summary>
    /// Makes two passes over the slots. The first sizes the card array and the second fills it in
    /// the same order (story cards, then random cards, then the bonus), so both passes must use the
    /// same conditions. Paid quests become Completed and Rewarded, and the game is saved before the
    /// cards are returned.
    /// </summary>
    public RewardCardData[] GetQuestsReward()
    {
        bool allCompleted = true;
        bool shouldAddRandomQuests = true;
        int numQuests = 0;
        foreach (Quest quest in _acquiredStoryQuests)
        {
            // Counts only quests that wait for payment and are not yet paid; a PendingComplete
            // quest that is already Rewarded is skipped.
            if (quest != null && quest.State == QuestData.QuestState.PendingComplete && !quest.Rewarded)
            {
                numQuests++;
            }
        }
        foreach (Quest quest in _acquiredRandomQuests)
        {
            // allCompleted stays true only if every non-null random slot is PendingComplete or
            // Completed. shouldAddRandomQuests turns false once a random quest pays in this call,
            // so the bonus is paid in the call that finishes the last random quest and not in
            // later calls.
            if(quest != null && quest.State == QuestData.QuestState.PendingComplete)
            {
                if (!quest.Rewarded)
                {
                    numQuests++;
                    shouldAddRandomQuests = false;
                }
            }
            else if(quest != null && quest.State != QuestData.QuestState.Completed)
            {
                allCompleted = false;
            }
        }

        // Example: two random slots already Completed, the third PendingComplete and unpaid, plus
        // one unpaid story quest give numQuests = 1 + 1 + 1 for the bonus = 3 cards.
        if (allCompleted && !shouldAddRandomQuests && numQuests > 0)
        {
            numQuests++;
        }

        RewardCardData[] _rewardData = new RewardCardData[numQuests];

        // Reset so that the second pass recomputes it from the quests it actually pays.
        shouldAddRandomQuests = true;

        int rewardIndex = 0;

        string objectiveDescription = string.Empty;

        foreach (Quest quest in _acquiredStoryQuests)
        {
            if (quest != null && quest.State == QuestData.QuestState.PendingComplete && !quest.Rewarded)
            {
                //Parsing quest description
                objectiveDescription = quest.QuestData.Description;
                foreach (QuestObjective questObjective in quest.Objectives)
                {
                    if (questObjective.Data.ShowCompletition)
                    {
                        objectiveDescription = ParseDescription(objectiveDescription, questObjective);
                        break;
                    }
                }

                // A story quest is finished here: its state goes into the saved progress, its
                // objectives leave the per-type lists, and Update refills its slot because the
                // state is now Completed.
                quest.State = QuestData.QuestState.Completed;
                AddQuestToSavedList(quest);

                RemoveObjectivesFromLists(quest);

                _rewardData[rewardIndex] = new RewardCardData();
                _rewardData[rewardIndex].RewardName = LocaleManager.GetString(_storyQuestRewardNameId);
                _rewardData[rewardIndex].RewardData = quest.QuestData.Reward;
                _rewardData[rewardIndex].EnumType = (int)quest.QuestData.QuestMode;
                quest.Rewarded = true;

                rewardIndex++;
            }
        }

        foreach (Quest quest in _acquiredRandomQuests)
        {
            if (quest != null && quest.State == QuestData.QuestState.PendingComplete && !quest.Rewarded)
            {
                //Parsing quest description
                objectiveDescription = quest.QuestData.Description;
                _showQuestUI = true;
                foreach (QuestObjective questObjective in quest.Objectives)
                {
                    if (questObjective.Data.ShowCompletition)
                    {
                        objectiveDescription = ParseDescription(objectiveDescription, questObjective);

                        break;
                    }
                }
                // Random quests keep their objectives in the lists until the cycle ends. The card
                // pays the fixed Reward when that reward gives any hard or soft currency, and
                // otherwise pays the RandomReward rolled when the quest was acquired; ShowQuestUI
                // is set whenever a random quest pays.
                quest.State = QuestData.QuestState.Completed;
                _rewardData[rewardIndex] = new RewardCardData();
                if(quest.QuestData.Reward.HardCurrency > 0 || quest.QuestData.Reward.SoftCurrency > 0)
                {
                    _rewardData[rewardIndex].RewardData = quest.QuestData.Reward;
                }
                else
                {
                    _rewardData[rewardIndex].RewardData = quest.RandomReward;
                }
                _rewardData[rewardIndex].RewardName = LocaleManager.GetString(_randomQuestRewardNameId);
                _rewardData[rewardIndex].EnumType = (int)quest.QuestData.QuestMode;
                quest.Rewarded = true;
                rewardIndex++;

                shouldAddRandomQuests = false;
            }
        }

        // Uses the same condition as the first pass, so the extra place reserved there is at
        // rewardIndex, just after the last filled card.
        if (allCompleted && !shouldAddRandomQuests && numQuests > 0)
        {
            _rewardData[rewardIndex] = new RewardCardData();
            _rewardData[rewardIndex].RewardData = _randomQuestGroupReward;
			_rewardData[rewardIndex].RewardName = LocaleManager.GetString(_allChallengesCompletedRewardNameId);
		}

        GameManager.Instance.SaveImmediately();

        return _rewardData;
    }

    // Pays the finished quests outside a fight (the quest panel shows one done): the rewards the victory screen would apply
    public void PayQuestsReward()
    {
        // Applies every card from GetQuestsReward to the profile: XP, soft and hard currency, and
        // the card's item only when the inventory has no matching equippable item. GetQuestsReward
        // marks the quests as paid, so calling this again pays nothing more for them.
        PlayerProfile profile = GameManager.Instance.PlayerProfile;
        foreach (RewardCardData card in GetQuestsReward())
        {
            if (card != null && card.RewardData != null)
            {
                profile.AddXP(card.RewardData.XP);
                profile.AddSoftCurrency(card.RewardData.SoftCurrency);
                profile.AddHardCurrency(card.RewardData.HardCurrency, "Quest", "CREDIT_IN_GAME_AWARD");
                if (card.RewardData.Item != null && !profile.PlayerInventory.HasEquippableItem(card.RewardData.Item))
                {
                    profile.AddRewardItem(card.RewardData.Item);
                }
            }
        }
        GameManager.Instance.SaveImmediately();
        GameManager.Instance.UpdateWorldMapCurrencies();
    }

    /// <summary>
    /// Removes each of the quest's objectives, by reference, from the list for its type, so the
    /// handlers stop updating it. The list for a type exists once AcquireQuest has added an
    /// objective of that type, and List.Remove does nothing for an objective that is not in it.
    /// </summary>
    private void RemoveObjectivesFromLists(Quest quest)
    {
        foreach (QuestObjective objective in quest.Objectives)
        {
            switch (objective.Data.QuestType)
            {
                case QuestObjectiveData.QuestObjectiveType.Battle:
                    _databaseBattles.Remove(objective);
                    break;
                case QuestObjectiveData.QuestObjectiveType.Item:
                    _databaseItems.Remove(objective);
                    break;
                case QuestObjectiveData.QuestObjectiveType.LevelUp:
                    _databaseLevelUps.Remove(objective);
                    break;
                case QuestObjectiveData.QuestObjectiveType.Potions:
                    _databasePotions.Remove(objective);
                    break;
                case QuestObjectiveData.QuestObjectiveType.SkillPoints:
                    _databaseSkillPoints.Remove(objective);
                    break;
                case QuestObjectiveData.QuestObjectiveType.Victory:
                    _databaseVictories.Remove(objective);
                    break;
            }
        }
    }

    /// <summary>
    /// Returns the description unchanged when it has no %1. Otherwise it replaces every %1 with the
    /// count of the objective when its exact type is one of those below and it has
    /// UseMinMaxOnDescription set. Types are compared exactly with GetType, so a subclass of one of
    /// these objectives matches none of them.
    /// </summary>
    private string ParseDescription(string description, QuestObjective objective)
    {
        if (!description.Contains("%1"))
            return description;

        Type type = objective.GetType();

        if(type == typeof(QuestBattlesObjective))
        {
            QuestBattlesObjective instance = (QuestBattlesObjective)objective;
            if(objective.Data.UseMinMaxOnDescription)
            {
                description = description.Replace("%1", instance.NumEvents.ToString());
            }
        }
        else if(type == typeof(QuestItemsObjective))
        {
            QuestItemsObjective instance = (QuestItemsObjective)objective;
            if (objective.Data.UseMinMaxOnDescription)
            {
                description = description.Replace("%1", instance.NumItems.ToString());
            }
        }
        else if(type == typeof(QuestLevelUpsObjective))
        {
            QuestLevelUpsObjective instance = (QuestLevelUpsObjective)objective;
            if (objective.Data.UseMinMaxOnDescription)
            {
                description = description.Replace("%1", instance.NumLevelUps.ToString());
            }
        }
        else if(type == typeof(QuestPotionsObjective))
        {
            QuestPotionsObjective instance = (QuestPotionsObjective)objective;
            if (objective.Data.UseMinMaxOnDescription)
            {
                description = description.Replace("%1", instance.NumPotions.ToString());
            }
        }
        else if(type == typeof(QuestSkillPointsObjective))
        {
            QuestSkillPointsObjective instance = (QuestSkillPointsObjective)objective;
            if (objective.Data.UseMinMaxOnDescription)
            {
                description = description.Replace("%1", instance.NumSkillPoints.ToString());
            }
        }
        else if(type == typeof(QuestVictoriesObjective))
        {
            QuestVictoriesObjective instance = (QuestVictoriesObjective)objective;
            if (objective.Data.UseMinMaxOnDescription)
            {
                description = description.Replace("%1", instance.NumVictories.ToString());
            }
        }
        return description;
    }

    #endregion
    //======================================================================================
    #region ON_EVENTS
    //======================================================================================
    
    public void StartCombat(string enemyId)
    {
		// Set even while checks are off, so completions during this battle are marked
		// CompletedInBattle. With checks on, each Active objective flagged ResetsEveryBattle
		// resets its whole quest through ResetQuest; ResetQuest does not change the per-type
		// lists, so the loops can call it while iterating them.
		_battleStarted = true;
        if (_checksEnabled)
        {
            // Reset battles objectives that has to be only in battle
            if (_databaseVictories != null)
            {
                foreach (QuestObjective victoryObjective in _databaseVictories)
                {
                    if (victoryObjective.State == QuestObjectiveData.QuestObjectiveState.Active)
                    {
                        if (victoryObjective.Data.ResetsEveryBattle)
                        {
                            ResetQuest(victoryObjective.QuestId);
                        }
                    }
                }
            }

            if (_databasePotions != null)
            {
                foreach (QuestObjective potionsObjective in _databasePotions)
                {
                    if (potionsObjective.State == QuestObjectiveData.QuestObjectiveState.Active)
                    {
                        if (potionsObjective.Data.ResetsEveryBattle)
                        {
                            ResetQuest(potionsObjective.QuestId);
                        }
                    }
                }
            }

            if (_databaseLevelUps != null)
            {
                foreach (QuestObjective lvlUpObjective in _databaseLevelUps)
                {
                    if (lvlUpObjective.State == QuestObjectiveData.QuestObjectiveState.Active)
                    {
                        if (lvlUpObjective.Data.ResetsEveryBattle)
                        {
                            ResetQuest(lvlUpObjective.QuestId);
                        }
                    }
                }
            }

            if (_databaseSkillPoints != null)
            {
                foreach (QuestObjective skillPointObjective in _databaseSkillPoints)
                {
                    if (skillPointObjective.State == QuestObjectiveData.QuestObjectiveState.Active)
                    {
                        if (skillPointObjective.Data.ResetsEveryBattle)
                        {
                            ResetQuest(skillPointObjective.QuestId);
                        }
                    }
                }
            }

            if (_databaseItems != null)
            {
                foreach (QuestObjective itemObjective in _databaseItems)
                {
                    if (itemObjective.State == QuestObjectiveData.QuestObjectiveState.Active)
                    {
                        if (itemObjective.Data.ResetsEveryBattle)
                        {
                            ResetQuest(itemObjective.QuestId);
                        }
                    }
                }
            }

            if (_databaseBattles != null)
            {
                foreach (QuestObjective battleObjective in _databaseBattles)
                {
                    if (battleObjective.State == QuestObjectiveData.QuestObjectiveState.Active)
                    {
                        if (battleObjective.Data.ResetsEveryBattle)
                        {
                            ResetQuest(battleObjective.QuestId);
                        }
                    }
                }
            }
        }

        // The deferred action counters are zeroed only here, so OnVictory replays only the actions
        // counted since the last StartCombat.
        _playerDidBlock = 0;
        _playerDidDodge = 0;
        _playerDidGloriousBreak = 0;
        _playerDidHitCombo3 = 0;
        _playerDidHitCombo4 = 0;
        _playerDidHitCombo5 = 0;
        _playerDidParry = 0;
        _playerDidReceivedHit = 0;
        _playerDidRegularAttack = 0;
        _playerDidSpecial = 0;
    }

    /// <summary>
    /// Clears the battle flag. On a defeat it also discards in-battle progress and battle
    /// completions and applies the victories reset; on a victory nothing else happens here, since
    /// PlayerVictoryFeedback converts the battle values.
    /// </summary>
    public void EndCombat(WorldMapActData.CombatData.EventMasteryLevel level, bool victory)
    {
		_battleStarted = false;
        if (!victory)
        {
            PlayerLostBattle(true);
        }
    }

    public void PlayerVictory(PlayerVictoryStageData victoryStageData, string enemyId, WorldMapActData.CombatData.EventMasteryLevel mastery)
    {
        
    }

    /// <summary>
    /// The steps run in order: battle values are converted and battle completions confirmed,
    /// deferred actions and the victory are reported, objectives are checked,
    /// ResetsQuestWhenItHappens objectives go back to Active, and remaining in-battle progress is
    /// discarded before saving. If BattleStarted is still true here, quests completed by this check
    /// are CompletedInBattle and the last step returns them to Active; if EndCombat ran first, they
    /// are PendingComplete and stay that way.
    /// </summary>
    public void PlayerVictoryFeedback(string enemyId, bool isMasteryLevel, PerkController perkController)
    {
        if (_checksEnabled)
        {
            UpdateBattleCompletedQuestsStates();
            OnVictory(enemyId, isMasteryLevel, perkController);
            CheckObjectives();
            ClearResets();
            ResetBattleCompletedQuestsStates();
            GameManager.Instance.SaveImmediately();
        }
    }

    /// <summary>
    /// Unlike a defeat reported through EndCombat, this path keeps in-battle progress and battle
    /// completions and only applies the victories reset before saving.
    /// </summary>
    public void PlayerLost(PlayerLostStageData lostStageData, string enemyId)
    {
        PlayerLostBattle(false);
    }

    private void PlayerLostBattle(bool reset)
    {
        if(reset)
            ResetBattleCompletedQuestsStates();
        OnResetVictory();
        GameManager.Instance.SaveImmediately();
    }

    /// <summary>
    /// After a loss, Active victory objectives flagged ResetsOnFail lose their progress; objectives
    /// of other types are not touched.
    /// </summary>
    public void OnResetVictory()
    {
        if(_checksEnabled && _databaseVictories != null)
            UpdateObjectivesReset(_databaseVictories);
    }

    /// <summary>
    /// Replays the actions counted while ProcessOnBattle was false, one OnBattleEvent per
    /// occurrence, so three counted blocks give three Block events. Then the victories handler
    /// updates victory objectives for this enemy. Completion is detected by a later
    /// CheckObjectives, from the caller or from Update.
    /// </summary>
    public void OnVictory(string enemyDataId, bool isMasteryLevel, PerkController perkController)
    {
        if (_checksEnabled)
        {
            for (int index = 0; index < _playerDidBlock; index++)
            {
                OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType.Block);
            }
            for (int index = 0; index < _playerDidDodge; index++)
            {
                OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType.Dodge);
            }
            for (int index = 0; index < _playerDidGloriousBreak; index++)
            {
                OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType.GloriousBreak);
            }
            for (int index = 0; index < _playerDidHitCombo3; index++)
            {
                OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType.HitCombo3);
            }
            for (int index = 0; index < _playerDidHitCombo4; index++)
            {
                OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType.HitCombo4);
            }
            for (int index = 0; index < _playerDidHitCombo5; index++)
            {
                OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType.HitCombo5);
            }
            for (int index = 0; index < _playerDidParry; index++)
            {
                OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType.Parry);
            }
            for (int index = 0; index < _playerDidReceivedHit; index++)
            {
                OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType.ReceivedHit);
            }
            for (int index = 0; index < _playerDidRegularAttack; index++)
            {
                OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType.RegularAttack);
            }
            for (int index = 0; index < _playerDidSpecial; index++)
            {
                OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType.Special);
            }

            if (_databaseVictories != null)
            {
                if (_victoriesHandler.UpdatedObjectives(enemyDataId, isMasteryLevel, perkController, ref _databaseVictories))
                {
                }
            }
            GameManager.Instance.SaveImmediately();

        }
    }

    public void PlayerPotion(ItemPotion.PotionType type)
    {
        OnPotion(type);
    }

    /// <summary>
    /// Potions and skill points check objectives right after the handler reports a change. The game
    /// is saved whenever the list exists, whether or not anything changed.
    /// </summary>
    public void OnPotion(ItemPotion.PotionType type)
    {
        if (_checksEnabled)
        {
            if (_databasePotions != null)
            {
                if (_potionsHandler.UpdatedObjectives(type, ref _databasePotions))
                {
                    CheckObjectives();
                }
                GameManager.Instance.SaveImmediately();
            }
        }
    }

    /// <summary>
    /// Level-ups and item purchases save after the handler runs but do not check objectives here;
    /// completion is found by the next CheckObjectives from Update or from a victory.
    /// </summary>
    public void OnLevelUp()
    {
        if (_checksEnabled)
        {
            if (_databaseLevelUps != null)
            {
                if (_levelUpsHandler.UpdatedObjectives(ref _databaseLevelUps))
                {
                }
                GameManager.Instance.SaveImmediately();
            }
        }
    }

    public void OnSkillPoints(int amount)
    {
        if (_checksEnabled)
        {
            if (_databaseSkillPoints != null)
            {
                if (_skillPointsHandler.UpdatedObjectives(amount, ref _databaseSkillPoints))
                {
                    CheckObjectives();
                }
                GameManager.Instance.SaveImmediately();
            }
        }
    }

    public void OnItemBought(string itemDataId)
    {
        if (_checksEnabled)
        { 
            if (_databaseItems != null)
            {
                if (_itemsHandler.UpdatedObjectives(itemDataId, ref _databaseItems))
                {
                }
                GameManager.Instance.SaveImmediately();
            }
        }
    }

    /// <summary>
    /// Counts battle actions that were not reported at once because ProcessOnBattle was false;
    /// OnVictory replays these counts and StartCombat zeros them. Each action method below follows
    /// the same pattern with its own counter.
    /// </summary>
    int _playerDidBlock = 0;
    public void PlayerRegularBlockSuccessful()
    {
        if (_processOnBattle)
            OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType.Block);
        else
            _playerDidBlock++;
    }
    public void PlayerRegularBlockFailed()
    {
    }
    public void PlayerLastAttackBlockSuccessful()
    {
        if (_processOnBattle)
            OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType.Block);
        else
            _playerDidBlock++;
    }
    public void PlayerLastAttackBlockFailed()
    {
    }

    int _playerDidDodge = 0;
    public void PlayerRegularDodgeSuccessful()
    {
        if (_processOnBattle)
            OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType.Dodge);
        else
            _playerDidDodge++;
    }
    public void PlayerRegularDodgeFailed()
    {

    }
    public void PlayerLastAttackDodgeSuccessful()
    {
        if (_processOnBattle)
            OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType.Dodge);
        else
            _playerDidDodge++;
    }
    
    public void PlayerLastAttackDodgeFailed()
    {
    }

    int _playerDidGloriousBreak = 0;
    public void PlayerPerfectBreak()
    {
        if (_processOnBattle)
            OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType.GloriousBreak);
        else
            _playerDidGloriousBreak++;
    }

    int _playerDidParry = 0;
    public void PlayerRegularParrySuccessful()
    {
        if (_processOnBattle)
            OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType.Parry);
        else
            _playerDidParry++;
    }
    public void PlayerRegularParryFailed()
    {
    }
    public void PlayerLastAttackParrySuccessful()
    {
        if (_processOnBattle)
            OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType.Parry);
        else
            _playerDidParry++;
    }
    public void PlayerLastAttackParryFailed()
    {
    }

    int _playerDidRegularAttack = 0;
    public void PlayerScratch(bool critical)
    {
        if (_processOnBattle)
            OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType.RegularAttack);
        else
            _playerDidRegularAttack++;
    }
    public void PlayerRegularAttack(float hitCount, bool critical)
    {
        if (_processOnBattle)
            OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType.RegularAttack);
        else
            _playerDidRegularAttack++;
    }
    int _playerDidHitCombo3 = 0;
    int _playerDidHitCombo4 = 0;
    int _playerDidHitCombo5 = 0;
    /// <summary>
    /// Only finishing attacks of size 3, 4 or 5 count as combos; any other size is ignored.
    /// </summary>
    public void PlayerLastAttack(int lastAttackSize, int hitCount, bool isEnemyAlive, bool critical)
    {
        switch (lastAttackSize)
        {
            case 3:
                if (_processOnBattle)
                    OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType.HitCombo3);
                else
                    _playerDidHitCombo3++;
                break;
            case 4:
                if (_processOnBattle)
                    OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType.HitCombo4);
                else
                    _playerDidHitCombo4++;
                break;
            case 5:
                if (_processOnBattle)
                    OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType.HitCombo5);
                else
                    _playerDidHitCombo5++;
                break;
        }
    }
    public void PlayerAttackMissed()
    {

    }
    public void PlayerAttackBlocked()
    {
    }

    int _playerDidSpecial = 0;
    public void PlayerSpecialAttack(int specialLevel)
    {
        if (_processOnBattle)
            OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType.Special);
        else
            _playerDidSpecial++;
    }
    
    int _playerDidReceivedHit = 0;
    /// <summary>
    /// amount is passed by reference but left unchanged, and each call counts as one received hit
    /// whatever its size.
    /// </summary>
    public void PlayerReduceHitPoints(ref float amount)
    {
        if (_processOnBattle)
            OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType.ReceivedHit);
        else
            _playerDidReceivedHit++; 
    }

    /// <summary>
    /// Entry point for all battle action objectives. With checks off, or with no battle objective
    /// acquired, the event is dropped, not queued.
    /// </summary>
    public void OnBattleEvent(QuestBattlesObjectiveData.BattlesEventType battleEventType)
    {
        if (_checksEnabled)
        {
            if (_databaseBattles != null)
            {
                if (_battlesHandler.UpdatedObjectives(battleEventType, ref _databaseBattles))
                {
                }    
            }
        }
    }

    #endregion
    //======================================================================================
    #region SAVE
    //======================================================================================
    public void Save(SaveObject saveObject, SaveDocument document)
    {
        // Writes each non-null story slot as [id, state, rewarded, completion animation flag].
        // Null slots are skipped, so Load fills slots from index 0 in the saved order.
        SaveArray storyQuestsSave = new SaveArray();
        foreach (Quest _quest in _acquiredStoryQuests)
        {
            if (_quest != null)
            {
                SaveArray questSaved = new SaveArray();
                questSaved.Add(_quest.Id);
                questSaved.Add((int)_quest.State);
                questSaved.Add(_quest.Rewarded);
                questSaved.Add(_quest.QueueCompletedAnim);
                storyQuestsSave.Add(questSaved);
            }
        }
        saveObject[SAVE_STORY_QUEST] = storyQuestsSave;

        // Story progress is saved as [id, state] pairs from the dictionary filled by
        // GetQuestsReward and Load.
        SaveArray storyQuestsProgress = new SaveArray();
        if(_savedStoryDatabase != null)
        {
            foreach (KeyValuePair<string, int> entry in _savedStoryDatabase)
            {
                SaveArray questFinished = new SaveArray();
                questFinished.Add(entry.Key);
                questFinished.Add(entry.Value);
                storyQuestsProgress.Add(questFinished);
            }
        }
        saveObject[SAVE_STORY_QUEST_PROGRESS] = storyQuestsProgress;

        // Random slots are saved as [id, state, hard, soft and XP of the rolled reward, rewarded,
        // animation flag], and Load reads the same positions, so new fields must go at the end. A
        // quest placed in a random slot by AcquireRandomQuest or Load has a RandomReward.
        SaveArray randomQuestsSave = new SaveArray();
        foreach (Quest _quest in _acquiredRandomQuests)
        {
            if (_quest != null)
            {
                SaveArray questSaved = new SaveArray();
                questSaved.Add(_quest.Id);
                questSaved.Add((int)_quest.State);
                questSaved.Add(_quest.RandomReward.HardCurrency);
                questSaved.Add(_quest.RandomReward.SoftCurrency);
                questSaved.Add(_quest.RandomReward.XP);
                questSaved.Add(_quest.Rewarded);
                questSaved.Add(_quest.QueueCompletedAnim);
                randomQuestsSave.Add(questSaved);
            }
        }
        saveObject[SAVE_RANDOM_QUEST] = randomQuestsSave;

        // The group reward is saved as [hard, soft, XP], or as an empty array when no group reward
        // exists yet.
        SaveArray randomQuestsGroupRewardSave = new SaveArray();
        if (_randomQuestGroupReward != null)
        {
            randomQuestsGroupRewardSave.Add(_randomQuestGroupReward.HardCurrency);
            randomQuestsGroupRewardSave.Add(_randomQuestGroupReward.SoftCurrency);
            randomQuestsGroupRewardSave.Add(_randomQuestGroupReward.XP);
        }
        saveObject[SAVE_RANDOM_QUEST_GROUP_REWARD] = randomQuestsGroupRewardSave;

        SaveObjective(saveObject, SAVE_QUEST_OBJECTIVE_VICTORIES, _databaseVictories);
        SaveObjective(saveObject, SAVE_QUEST_OBJECTIVE_POTIONS, _databasePotions);
        SaveObjective(saveObject, SAVE_QUEST_OBJECTIVE_LVLUP, _databaseLevelUps);
        SaveObjective(saveObject, SAVE_QUEST_OBJECTIVE_SKILLPOINTS, _databaseSkillPoints);
        SaveObjective(saveObject, SAVE_QUEST_OBJECTIVE_ITEMS, _databaseItems);
        SaveObjective(saveObject, SAVE_QUEST_OBJECTIVE_BATTLE, _databaseBattles);

        // Stored as DateTime.ToString text in the current culture and read back with
        // DateTime.TryParse. DateTime.MinValue is saved as well and means no cycle yet.
        saveObject[SAVE_RANDOM_QUEST_START_TIME] = _randomQuestTimerLastEvent.ToString();
    }

    /// <summary>
    /// Each objective appends its own entry through QuestObjective.Save, and a null list is saved
    /// as an empty array.
    /// </summary>
    private void SaveObjective(SaveObject saveObject, string saveTag, List<QuestObjective> objectiveList)
    {
        SaveArray objectivesSave = new SaveArray();
        if (objectiveList != null)
        {
            foreach (QuestObjective questObjective in objectiveList)
            {
                questObjective.Save(objectivesSave);
            }
        }
        saveObject[saveTag] = objectivesSave;
    }

    public void Load(SaveObject saveObject, SaveDocument rdoc)
    {
        // The per-type lists are emptied only when a story block exists, because the saved story
        // and random quests are acquired again below and AcquireQuest appends fresh objective
        // objects.
        SaveArray storyQuestsSaved = (SaveArray)saveObject[SAVE_STORY_QUEST];
        if(storyQuestsSaved != null)
        {
            if (_databaseVictories != null)
            {
                _databaseVictories.Clear();
            }

            if (_databasePotions != null)
            {
                _databasePotions.Clear();
            }

            if (_databaseLevelUps != null)
            {
                _databaseLevelUps.Clear();
            }

            if (_databaseSkillPoints != null)
            {
                _databaseSkillPoints.Clear();
            }

            if (_databaseItems != null)
            {
                _databaseItems.Clear();
            }

            if (_databaseBattles != null)
            {
                _databaseBattles.Clear();
            }
        }

        for (int i = 0; storyQuestsSaved != null && i < storyQuestsSaved.Count; ++i)
        {
            SaveArray questSaved = (SaveArray)storyQuestsSaved[i];
            string questId = (string)questSaved[0];

            // The saved id is acquired again from the current database. An id no longer in it
            // leaves that slot as Awake filled it and logs a warning. Fields past the state are
            // read only when present, so shorter saves still load.
            Quest _quest = AcquireQuest(questId, _storyQuestsDatabase);

            if (_quest != null)
            {
                _acquiredStoryQuests[i] = _quest;
                _acquiredStoryQuests[i].State = (QuestData.QuestState)(int)questSaved[1];

                if (questSaved.Count > 2)
                {
                    _acquiredStoryQuests[i].Rewarded = (bool)questSaved[2];
                }

                if (questSaved.Count > 3)
                {
                    _acquiredStoryQuests[i].QueueCompletedAnim = (bool)questSaved[3];
                }
            }
            else
            {
                Debug.LogWarning("QuestsManager: (" + questId + ") - Story QuestId not found!");
            }
        }
        
        SaveArray storyQuestsProgress = (SaveArray)saveObject[SAVE_STORY_QUEST_PROGRESS];
        // The dictionary is rebuilt from the save, replacing whatever was recorded before, and
        // each saved state is pushed onto the matching quests; a repeated id in the save would
        // make Add throw.
        _savedStoryDatabase = new Dictionary<string, int>();
        for (int i = 0; storyQuestsProgress != null && i < storyQuestsProgress.Count; ++i)
        {
            SaveArray questSaved = (SaveArray)storyQuestsProgress[i];
            _savedStoryDatabase.Add((string)questSaved[0], (int)questSaved[1]);
            SetQuestState((string)questSaved[0], (QuestData.QuestState)(int)questSaved[1]);
        }


        SaveArray randomQuestsSaved = (SaveArray)saveObject[SAVE_RANDOM_QUEST];

        for (int i = 0; randomQuestsSaved != null && i < randomQuestsSaved.Count; ++i)
        {
            SaveArray questSaved = (SaveArray)randomQuestsSaved[i];
            string questId = (string)questSaved[0];

            // Entries need at least five fields (id, state and the three reward values); shorter
            // ones are skipped with the same not-found warning.
            Quest _quest = AcquireQuest(questId, _randomQuestsDatabase);

            if (_quest != null && questSaved.Count >= 5)
            {
                _acquiredRandomQuests[i] = _quest;
                _acquiredRandomQuests[i].State = (QuestData.QuestState)(int)questSaved[1];
                _acquiredRandomQuests[i].RandomReward = new Reward();
                _acquiredRandomQuests[i].RandomReward.HardCurrency = (int)questSaved[2];
                _acquiredRandomQuests[i].RandomReward.SoftCurrency = (int)questSaved[3];
                _acquiredRandomQuests[i].RandomReward.XP = (int)questSaved[4];

                if (questSaved.Count > 5)
                {
                    _acquiredRandomQuests[i].Rewarded = (bool)questSaved[5];
                }

                if (questSaved.Count > 6)
                {
                    _acquiredRandomQuests[i].QueueCompletedAnim = (bool)questSaved[6];
                }
            }
            else
            {
                Debug.LogWarning("QuestsManager: (" + questId + ") - Random QuestId not found!");
            }
        }

        SaveArray randomQuestsGroupRewardSave = (SaveArray)saveObject[SAVE_RANDOM_QUEST_GROUP_REWARD];
        // Replaced with a new Reward on every load, which stays at its defaults when the saved
        // block is missing or has fewer than three values.
        _randomQuestGroupReward = new Reward();
        if (randomQuestsGroupRewardSave != null && randomQuestsGroupRewardSave.Count >= 3)
        {
            _randomQuestGroupReward.HardCurrency = (int)randomQuestsGroupRewardSave[0];
            _randomQuestGroupReward.SoftCurrency = (int)randomQuestsGroupRewardSave[1];
            _randomQuestGroupReward.XP = (int)randomQuestsGroupRewardSave[2];
        }

        // Objective progress is loaded last, after the slots above have refilled the per-type
        // lists with fresh objectives to receive it.
        LoadObjective(saveObject, SAVE_QUEST_OBJECTIVE_VICTORIES, _databaseVictories);
        LoadObjective(saveObject, SAVE_QUEST_OBJECTIVE_POTIONS, _databasePotions);
        LoadObjective(saveObject, SAVE_QUEST_OBJECTIVE_LVLUP, _databaseLevelUps);
        LoadObjective(saveObject, SAVE_QUEST_OBJECTIVE_SKILLPOINTS, _databaseSkillPoints);
        LoadObjective(saveObject, SAVE_QUEST_OBJECTIVE_ITEMS, _databaseItems);
        LoadObjective(saveObject, SAVE_QUEST_OBJECTIVE_BATTLE, _databaseBattles);

        string randomQuestTimeEvent = (string)saveObject[SAVE_RANDOM_QUEST_START_TIME];

        if (!string.IsNullOrEmpty(randomQuestTimeEvent))
        {
            // When parsing fails, TryParse sets the field to DateTime.MinValue, so Update treats
            // the random cycle as never started. An empty or missing value leaves the timer
            // unchanged.
            bool retrieve = DateTime.TryParse(randomQuestTimeEvent, out _randomQuestTimerLastEvent);

            if (!retrieve)
            {
                Debug.LogWarning("QuestsManager: Error on retrieve QuestRandomTimer");
            }
        }
    }

    /// <summary>
    /// Loads nothing, with a warning, when the save has more entries than the list. An entry with
    /// more than two fields is matched by its third field against QuestId, and matching stops at
    /// the first objective with that id; shorter entries load by position.
    /// </summary>
    private void LoadObjective(SaveObject saveObject, string saveTag, List<QuestObjective> objectiveList)
    {
        SaveArray objectivesSave = (SaveArray)saveObject[saveTag];
        if (objectivesSave != null && objectiveList != null)
        {
            if (objectivesSave.Count <= objectiveList.Count)
            {
                for (int i = 0; i < objectivesSave.Count; ++i)
                {
                    SaveArray objectiveArray = (SaveArray)objectivesSave[i];
                    if (objectiveArray.Count > 2)
                    {
                        for(int j = 0; j < objectiveList.Count; ++j)
                        {
                            if((string)objectiveArray[2] == objectiveList[j].QuestId)
                            {
                                objectiveList[j].Load((SaveArray)objectivesSave[i]);
                                break;
                            }
                        }
                    }
                    else
                    {
                        objectiveList[i].Load((SaveArray)objectivesSave[i]);
                    }
                }
            }
            else
            {
                Debug.LogWarning("QuestsManager: objectiveSave can't have more elements (" + objectivesSave.Count + ") than objectiveList (" + objectiveList.Count + ")!");
            }
        }
    }

    #endregion
    //======================================================================================
    #region UTILS
    //======================================================================================

    public string GetRandomQuestTime()
    {
        // The remaining time is the cycle end minus now, clamped to zero after expiry. It is
        // formatted as H:MM:SS when there are hours, M:SS with minutes only, or bare seconds: 1 h
        // 5 min 7 s gives 1:05:07, 5 min 7 s gives 5:07 and 42 s gives 42. Hours is the TimeSpan
        // hour component, without whole days.
        string time = string.Empty;

        TimeSpan ts = (TimeWrapper.Instance.UtcNow(true) - (_randomQuestTimerLastEvent + _randomQuestsDuration)).Negate();
        if(ts.TotalSeconds < 0)
        {
            ts = System.TimeSpan.Zero;
        }
        if (ts.Hours > 0)
        {
            time += ts.Hours.ToString();
            time += ":";
        }
        if (ts.Minutes > 0)
        {
            if (time.Length > 0)
            {
                time += ts.Minutes.ToString().PadLeft(2, '0');
                time += ":";
                time += ts.Seconds.ToString().PadLeft(2, '0');
            }
            else
            {
                time += ts.Minutes.ToString();
                time += ":";
                time += ts.Seconds.ToString().PadLeft(2, '0');

            }
        }
        else
        {
            time += ts.Seconds.ToString();
        }
        return time;
    }

    /// <summary>
    /// Same clamped remaining time as GetRandomQuestTime, given as fractional seconds; it is 0 once
    /// the cycle has ended.
    /// </summary>
    public double GetRandomQuestTimeInSeconds()
    {
        TimeSpan ts = (TimeWrapper.Instance.UtcNow(true) - (_randomQuestTimerLastEvent + _randomQuestsDuration)).Negate();
        if (ts.TotalSeconds < 0)
        {
            ts = System.TimeSpan.Zero;
        }
        return ts.TotalSeconds;
    }

    /// <summary>
    /// Linear search by id that returns the first match; quest is null whenever the method returns
    /// false.
    /// </summary>
    private bool TryGetQuestById(string id, List<Quest> list, out Quest quest)
    {
        quest = null;
        foreach(Quest _quest in list)
        {
            if(_quest.Id == id)
            {
                quest = _quest;
                return true;
            }
        }
        return false;
    }

    // -----------------------------------------
    // CHECK OBJECTIVES RELATED
    // -----------------------------------------
    private void CheckObjectives()
    {
        // Only slotted quests are checked; the database null tests skip a manager whose Init has
        // not run.
        if (_checksEnabled)
        {
            //Check objectives in active quests
            if (_storyQuestsDatabase != null)
            {
                CheckDatabaseObjectives(_acquiredStoryQuests);
            }

            if (_randomQuestsDatabase != null)
            {
                CheckDatabaseObjectives(_acquiredRandomQuests);
            }
        }
    }

    /// <summary>
    /// A quest counts as finished when none of its ordinary objectives (those with neither
    /// ResetsQuestWhenItHappens nor AutoCompleteWithOtherObjectives) is Inactive or Active. Active
    /// auto-complete objectives are marked completed every time the quest is checked, even while
    /// other objectives keep it open. Quests already Completed, CompletedInBattle or
    /// PendingComplete are skipped.
    /// </summary>
    private void CheckDatabaseObjectives(Quest[] quests)
    {
        if (quests != null)
        {
            bool finishedQuest = true;
            foreach (Quest quest in quests)
            {
                if (quest != null && quest.State != QuestData.QuestState.Completed && quest.State != QuestData.QuestState.CompletedInBattle && quest.State != QuestData.QuestState.PendingComplete)
                {
                    // Example: with objective A done and auto-complete objective B Active, B is
                    // marked completed and the quest completes. With A still Active, B is marked
                    // all the same but the quest stays open. A quest with only reset or
                    // auto-complete objectives completes at once.
                    finishedQuest = true;
                    foreach (QuestObjective questObjective in quest.Objectives)
                    {
                        if (!questObjective.Data.ResetsQuestWhenItHappens)
                        {
                            if (!questObjective.Data.AutoCompleteWithOtherObjectives)
                            {
                                if (questObjective.State == QuestObjectiveData.QuestObjectiveState.Inactive
                                    || questObjective.State == QuestObjectiveData.QuestObjectiveState.Active)
                                {
                                    finishedQuest = false;
                                }
                            }
                            else
                            {
                                if (questObjective.State == QuestObjectiveData.QuestObjectiveState.Active)
                                {
                                    questObjective.Changed = true;
                                    // Uses the singleton's battle flag, as SetQuestCompleted does,
                                    // so ResetBattleCompletedQuestsStates can later set this
                                    // objective back to Active.
                                    if(QuestsManager.Instance.BattleStarted)
                                        questObjective.State = QuestObjectiveData.QuestObjectiveState.CompletedInBattle;
                                    else
                                        questObjective.State = QuestObjectiveData.QuestObjectiveState.Completed;
                                }
                            }
                        }
                    }

                    if (finishedQuest)
                    {
                        SetQuestCompleted(quest.Id);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets objectives flagged ResetsQuestWhenItHappens back to Active on every slotted quest;
    /// PlayerVictoryFeedback runs it after its objective check.
    /// </summary>
    private void ClearResets()
    {
        if (_checksEnabled)
        {
            //Check objectives in active quests
            if (_storyQuestsDatabase != null)
            {
                ClearDatabaseResets(_acquiredStoryQuests);
            }

            if (_randomQuestsDatabase != null)
            {
                ClearDatabaseResets(_acquiredRandomQuests);
            }
        }
    }

    private void ClearDatabaseResets(Quest[] quests)
    {
        if (quests != null)
        {
            foreach (Quest quest in quests)
            {
                if (quest != null)
                {
                    foreach (QuestObjective questObjective in quest.Objectives)
                    {
                        if (questObjective.Data.ResetsQuestWhenItHappens)
                        {
                            questObjective.State = QuestObjectiveData.QuestObjectiveState.Active;
                        }
                    }
                }
            }
        }
    }

    private void UpdateObjectivesReset(List<QuestObjective> _database)
    {        
        foreach (QuestObjective objective in _database)
        {
            if (objective.State == QuestObjectiveData.QuestObjectiveState.Active)
            {
                objective.Changed = false;
                if (objective.Data.ResetsOnFail)
                {
                    objective.ResetObjective();
                    objective.Changed = false;
                }
            }
        }
    }

    /// <summary>
    /// Moves the cycle start so that the cycle ends the given number of seconds from now: start =
    /// now - duration + seconds. With 60 minutes and 30 seconds, the start becomes 59 min 30 s ago;
    /// 0 or less makes the cycle expire, so Update empties the slots on a following frame.
    /// </summary>
    public void SetRemainingRandomQuestTimer(int seconds)
    {
        _randomQuestTimerLastEvent = TimeWrapper.Instance.UtcNow(true) - _randomQuestsDuration + System.TimeSpan.FromSeconds(seconds);
    }

    /// <summary>
    /// index counts story slots first, then random slots: with 2 story and 3 random slots, indices
    /// 0 and 1 are story slots and indices 2 to 4 map to random slots 0 to 2. Indices at or past
    /// the total are ignored, and the quest is marked through SetQuestCompleted like a real
    /// completion.
    /// </summary>
    public void CompleteQuest(int index)
    {
        if (index < _maxStoryQuests + _maxRandomQuests)
        {
            if(index > _maxStoryQuests - 1)
            {
                SetQuestCompleted(_acquiredRandomQuests[index - _maxStoryQuests].Id);
            }
            else
            {
                SetQuestCompleted(_acquiredStoryQuests[index].Id);
            }
        }
    }

    /// <summary>
    /// Unlike GetRandomQuestTimeInSeconds, this is not clamped, so it turns negative after the
    /// cycle ends. The cast drops the fraction toward zero: 2.9 s gives 2 and -2.9 s gives -2.
    /// </summary>
    public int GetSecondsUntilQuestEnd()
    {
        DateTime dateTime = _randomQuestTimerLastEvent.Add(_randomQuestsDuration);
        TimeSpan timeSpan = dateTime - TimeWrapper.Instance.UtcNow(true);

        return (int)timeSpan.TotalSeconds;
    }

    /// <summary>
    /// Looks in the story quests, then the random ones, and answers from the first objective
    /// flagged ResetsQuestWhenItHappens: true when that objective is completed, in or out of
    /// battle. A quest without such an objective, or an unknown id, gives false.
    /// </summary>
    public bool QuestResetsOnSuccess(string questId)
    {
        Quest quest = null;
        if(!TryGetQuestById(questId, _storyQuestsDatabase, out quest) && !TryGetQuestById(questId, _randomQuestsDatabase, out quest))
        {
            return false;
        }
        if (quest == null)
        {
            return false;
        }
        foreach (QuestObjective questObjective in quest.Objectives)
        {
            if (questObjective.Data.ResetsQuestWhenItHappens)
            {
                return questObjective.State == QuestObjectiveData.QuestObjectiveState.Completed || questObjective.State == QuestObjectiveData.QuestObjectiveState.CompletedInBattle;
            }
        }
        return false;
    }

    /// <summary>
    /// Unlike ParseDescription, this localizes the description first and fills %1 only for battle
    /// and potion objectives, wrapping the count in the colour tags shown; for other objective
    /// types %1 stays in the text. The first matching objective replaces every %1, so it alone
    /// decides the value shown.
    /// </summary>
    public string GetParsedQuestDescription(Quest quest)
    {
        string description = LocaleManager.GetString(quest.QuestData.Description);
        foreach (QuestObjective objective in quest.Objectives)
        {
            if (objective.Data.UseMinMaxOnDescription)
            {

                Type type = objective.GetType();

                if (type == typeof(QuestBattlesObjective))
                {
                    QuestBattlesObjective instance = (QuestBattlesObjective)objective;

                    description = description.Replace("%1", "[#ffdc6e]" + instance.NumEvents.ToString() + "[#ffffff]");

                }
                else if (type == typeof(QuestPotionsObjective))
                {
                    QuestPotionsObjective instance = (QuestPotionsObjective)objective;

                    description = description.Replace("%1", "[#ffdc6e]" + instance.NumPotions.ToString() + "[#ffffff]");
                }
            }
        }
        return description;
    }

    /// <summary>
    /// Null slots are ignored, so a cycle with every slot empty also counts as all completed, and a
    /// PendingComplete quest counts even before it is paid.
    /// </summary>
    public bool AllRandomQuestsCompleted()
    {
        bool allCompleted = true;
        foreach (Quest quest in _acquiredRandomQuests)
        {
            if (quest != null &&
                quest.State != QuestData.QuestState.PendingComplete &&
                quest.State != QuestData.QuestState.Completed)
            {
                allCompleted = false;
            }
        }
        return allCompleted;
    }

    #endregion
}
