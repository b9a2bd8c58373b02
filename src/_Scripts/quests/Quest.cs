/*
 * Holds the runtime state of one quest built from its QuestData: id and state are copied at
 * construction, and the objective array is sized to the number of Active objective definitions.
 */
using UnityEngine;

public class Quest
{
	private QuestData 				_questData;
	private string					_id;
	private QuestData.QuestState	_state;
	private QuestObjective[]		_objectives;
	private Reward					_randomReward;
	private bool					_rewarded;
	private bool					_queueCompletedAnim;
	
	public Quest(QuestData questData)
	{
		_questData = questData;
		_id = questData.Id;
		_state = questData.State;
		_rewarded = false;
		// Only the length is set here; every slot starts null until filled through Objectives.
		_objectives = new QuestObjective[System.Array.FindAll(questData.Objectives, o => o.State == QuestObjectiveData.QuestObjectiveState.Active).Length];
	}

	public QuestData QuestData
	{
		get{return _questData;}
	}

	public QuestData.QuestState State
	{
		get{return _state;}
		set{_state = value;}
	}

	public string Id
	{
		get{return _id;}
		set{_id = value;}
	}
	public QuestObjective[] Objectives
	{
		get{return _objectives;}
		set{_objectives = value;}
	}

	public Reward RandomReward
	{
		get{return _randomReward;}
		set{_randomReward = value;}
	}
	
	public bool Rewarded
	{
		get{return _rewarded;}
		set{_rewarded = value;}
	}
	
	public bool QueueCompletedAnim
	{
		get{return _queueCompletedAnim;}
		set{_queueCompletedAnim = value;}
	}
}
