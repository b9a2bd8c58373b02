/// <summary>
/// Base of the quest objectives. It holds the objective's data, its quest's id, its state and a
/// changed flag, each behind a plain getter and setter. Each kind picks its target from a random
/// factor, clears its count, and writes or reads its values as one SaveArray entry. Only kinds that
/// count a battle apart override the in-battle methods, which otherwise do nothing.
/// </summary>
public abstract class QuestObjective
{
    private QuestObjectiveData _data = null;
    private string _questId = string.Empty;
    private QuestObjectiveData.QuestObjectiveState _state = QuestObjectiveData.QuestObjectiveState.Inactive;
    private bool _changed = false;

    public QuestObjectiveData Data
    {
        get
        {
            return _data;
        }
        set
        {
            _data = value;
        }
    }

    public string QuestId
    {
        get
        {
            return _questId;
        }
        set
        {
            _questId = value;
        }
    }

    public QuestObjectiveData.QuestObjectiveState State
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;
        }
    }

    public bool Changed
    {
        get
        {
            return _changed;
        }
        set
        {
            _changed = value;
        }
    }

    public abstract void RandomizeTarget(float rdmFactor);

    public abstract void ResetObjective();

    // Only objectives that count apart during a battle keep in battle values
    public virtual void ResetInBattleObjective()
    {
    }

    public virtual void ConvertInBattleValues()
    {
    }

    public abstract void Save(SaveArray objectiveList);

    public abstract void Load(SaveArray objective);
}
