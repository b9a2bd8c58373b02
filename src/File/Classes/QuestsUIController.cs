/*
 * Drives a quest panel. Start reads the story quests from QuestsManager, hooks the close button
 * and the panel's dismiss event, then either brings the panel in or keeps it hidden at zero scale.
 * Update runs every frame: it refreshes the countdown and the new-challenge tag from the manager's
 * queue flags, and only while the panel is shown does it fill the objective items and the reward
 * label. ShowHideQuests switches between dismissing and bringing in the panel. OnDismiss records
 * the dismiss time so a show request within 100 ms is ignored. _showingQuests, _firstFill and the
 * manager's queue flags, which this class both reads and clears, are the state these steps share.
 */
using UnityEngine;

public class QuestsUIController : MonoBehaviour
{
	public QuestUIItemController[] _objectiveItems;
	public SpriteText _counter;
	public SpriteText _reward;
	public GameObject _rewardGlow;
	public SpriteText _lblCompleteAll;
	
	
	public UIButton _addButton;
	public UIButton _closeButton;
	public UIButton _questButton;
	public GameObject _newChallengeTag;
	
	public GameObject _questChallengesStatusControllerPrefab;
	private QuestChallengesStatusController _challengesStatusBanner;
	
	public AudioClip _openQuestPopup;
	public AudioClip _closeQuestPopup;
	
	[TextId]
	public string _labelAllClearCompletedId = "LabelAllClearCompleted";
	[TextId]
	public string _labelAllClearId = "LabelAllClear";
	
	public System.Action EventQuestButtonPressed;
	
	private Quest[] _storyQuests;
	private Quest[] _randomQuests;
	
	private bool _playSound = true;
	
	/// <summary>
	/// Update moves this from Disabled to Running, and only while quests are shown; every other
	/// change comes through State.
	/// </summary>
	private RandomQuestState _state;
	private UIPanelBase _panel;
	private bool _showingQuests;
	/// <summary>
	/// Stays true until the first bring-in transition ends, so Update passes false to UpdateQuest
	/// during the first fill and true after it.
	/// </summary>
	private bool _firstFill;
	
	/// <summary>
	/// Starting at MinValue lets the first show request pass the 100 ms check.
	/// </summary>
	private System.DateTime _lastDismiss = System.DateTime.MinValue;
	
	public enum RandomQuestState
	{
		None,
		Disabled,
		Running,
		PreCompleted,
		Completed
	}
	
	#region Properties
	
	public RandomQuestState State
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
	
	public UIPanelBase Panel
	{
		get
		{
			return _panel;
		}
	}
	
	#endregion
	
	private void Start()
	{
		_storyQuests = QuestsManager.Instance.GetStoryQuests();
		
		if(_closeButton != null)
		{
			_closeButton.AddInputDelegate(OnShowHide);
		}
		
		_panel = gameObject.GetComponent<UIPanelBase>();
		_panel.AddDismissDelegate(OnDismiss);
		
		_showingQuests = QuestsManager.Instance.ShowQuestUI;
		QuestsManager.Instance.ChecksEnabled = true;
		
		_firstFill = true;
		_newChallengeTag.SetActiveRecursively(false);
		
		if(_showingQuests)
		{
			_panel.AddTempTransitionDelegate(EndBringIn);
			_panel.BringIn();
		}
		else
		{
			// When the panel starts hidden, one Update call sets the counter and tag. Because
			// _showingQuests is false, Update returns before filling the quests, so the first fill
			// ends here.
			transform.localScale = Vector3.zero;
			
			Update();
			_firstFill = false;
		}
		
		// The manager's request is consumed once, so later starts stay hidden unless it is set
		// again.
		QuestsManager.Instance.ShowQuestUI = false;
	}
	
	public void EnableQuestButton(float Zpos)
	{
		Vector3 pos = _questButton.transform.position;
		// Puts the button one unit below Zpos on the z axis; DisableQuestButton mirrors this with
		// one unit above.
		pos.z = Zpos - 1;
		_questButton.transform.position = pos;
	}
	
	public void DisableQuestButton(float Zpos)
	{
		Vector3 pos = _questButton.transform.position;
		pos.z = Zpos + 1;
		_questButton.transform.position = pos;
	}
	
	private void Destroy()
	{
		// Removes the delegates that Start registered.
		if(_closeButton != null)
		{
			_closeButton.RemoveInputDelegate(OnShowHide);
		}
		
		if(_panel != null)
		{
			_panel.RemoveDismissDelegate(OnDismiss);
		}
	}
	
	private void Update()
	{
		if(_counter != null)
		{
			_counter.Text = QuestsManager.Instance.GetRandomQuestTime();
		}
		
		if(QuestsManager.Instance.QueueShowChallengesReset)
		{
			_newChallengeTag.SetActiveRecursively(true);
			QuestsManager.Instance.QueueShowChallengesReset = false;
		}
		
		if(QuestsManager.Instance.QueueHideChallengesReset)
		{
			_newChallengeTag.SetActiveRecursively(false);
			QuestsManager.Instance.QueueHideChallengesReset = false;
		}
		
		if(!_showingQuests)
		{
			return;
		}
		
		if(_lblCompleteAll != null)
		{
			if(QuestsManager.Instance.AllRandomQuestsCompleted())
			{
				_lblCompleteAll.Text = LocaleManager.GetString(_labelAllClearCompletedId);
				_rewardGlow.SetActiveRecursively(false);
			}
			else
			{
				_lblCompleteAll.Text = LocaleManager.GetString(_labelAllClearId);
				_rewardGlow.SetActiveRecursively(true);
			}
		}
		
		// Queued on every shown frame, so the next Update hides the new-challenge tag and clears
		// the flag again.
		QuestsManager.Instance.QueueHideChallengesReset = true;
		
		// check available space to display quests
		int storySpace = 0;
		int randomSpace = 0;
		
		if(_storyQuests != null)
		{
			for(int i = 0; i < QuestsManager.Instance.MaxStoryQuests; i++)
			{
				storySpace++;
			}
		}
		
		// Quests are fetched again while the array is missing or its first slot is empty.
		if(_randomQuests == null || _randomQuests[0] == null)
		{
			_randomQuests = QuestsManager.Instance.GetRandomQuests();
			
			// The close button is hidden when there is no random quest, the timer reads zero and
			// the timer has never fired.
			if(_randomQuests[0] == null &&
				QuestsManager.Instance.GetRandomQuestTimeInSeconds() == 0 &&
				QuestsManager.Instance.RandomQuestTimerLastEvent == System.DateTime.MinValue &&
				_closeButton != null)
			{
				_closeButton.gameObject.SetActiveRecursively(false);
			}
			
			// The check at the top of Update already cleared this flag. It is seen here only if it
			// was set again after that point, and then it shows the restarted banner instead.
			if(QuestsManager.Instance.QueueShowChallengesReset)
			{
				QuestsManager.Instance.QueueShowChallengesReset = false;
				ShowChallengesRestarted();
			}
		}
		else if(_counter != null)
		{
			_counter.Text = QuestsManager.Instance.GetRandomQuestTime();
		}
		
		if(State == RandomQuestState.Disabled)
		{
			State = RandomQuestState.Running;
		}
		
		// skip the story quests section
		int startIndex = 0;
		
		// The first MaxStoryQuests items hold story quests, and random quests fill the rest in
		// order. For example, with 5 items and 2 story slots, items 2, 3 and 4 take random quests
		// 0, 1 and 2.
		if(_storyQuests != null)
		{
			startIndex = QuestsManager.Instance.MaxStoryQuests;
		}
		
		// fill in the random quests section
		for(int i = startIndex; i < _objectiveItems.Length; i++)
		{		
			_objectiveItems[i].UpdateQuest(_randomQuests[randomSpace], !_firstFill);
			randomSpace++;
		}
		
		if(_reward != null)
		{
			if(_reward.Text != QuestsManager.Instance.RandomQuestGroupReward.HardCurrency.ToString())
			{
				_reward.Text = "<x" + QuestsManager.Instance.RandomQuestGroupReward.HardCurrency.ToString();
			}
		}
	}
	
	private void OnShowHide(ref POINTER_INFO inf)
	{
		if(inf.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			ShowHideQuests();
		}
	}
	
	public void ShowHideQuests()
	{
		ShowHideQuests(true);
	}
	
	public void ShowHideQuests(bool playSound)
	{
		if(_panel)
		{
			if(_showingQuests)
			{
				// dismiss
				_playSound = playSound;
				_panel.Dismiss();
			}
			else
			{
				// show
				System.DateTime timeStamp = System.DateTime.UtcNow;
				// A show request less than 100 ms after the last dismiss is dropped, and the
				// timestamp is renewed. A press that arrives right as the panel closes therefore
				// does not reopen it.
				timeStamp = timeStamp.Subtract(System.TimeSpan.FromMilliseconds(100));
				
				if(_lastDismiss < timeStamp)
				{
					if(playSound)
					{
						SoundManager.Instance.PlaySoundEffect(_openQuestPopup);
					}
					
					_showingQuests = true;
					_panel.AddTempTransitionDelegate(EndBringIn);
					_panel.BringIn();

					if(EventQuestButtonPressed != null)
					{
						EventQuestButtonPressed();
					}
				}
				else
				{
					_lastDismiss = System.DateTime.UtcNow;
				}
			}
		}
	}
	
	private void OnDismiss(UIPanelBase panel)
	{
		_showingQuests = false;
		// EndTransition registers OnDismiss again once the dismiss transition ends, so the next
		// dismissal is handled too.
		_panel.AddTempTransitionDelegate(EndTransition);
		
		_lastDismiss = System.DateTime.UtcNow;
		
		if(_playSound)
		{
			SoundManager.Instance.PlaySoundEffect(_closeQuestPopup);
		}
		
		// A completion banner queued by the manager appears only when the panel closes.
		if(QuestsManager.Instance.QueueShowChallengesFinished)
		{
			QuestsManager.Instance.QueueShowChallengesFinished = false;
			ShowChallengesCompleted();
		}
		
		_playSound = true;
	}
	
	private void EndBringIn(UIPanelBase panel, EZTransition trans)
	{
		_firstFill = false;
	}
	
	private void EndTransition(UIPanelBase panel, EZTransition trans)
	{
		_panel.AddDismissDelegate(OnDismiss);
	}
	
	private QuestChallengesStatusController GetChallengesStatusBanner()
	{
		// Creates the banner from the prefab on the first call and caches it. The result is null
		// if the prefab is unset or lacks the component.
		if(_challengesStatusBanner == null && _questChallengesStatusControllerPrefab != null)
		{
			GameObject go = Instantiate(_questChallengesStatusControllerPrefab) as GameObject;
			
			if(go != null)
			{
				_challengesStatusBanner = go.GetComponent<QuestChallengesStatusController>();
			}
		}
		
		return _challengesStatusBanner;
	}
	
	private void ShowChallengesCompleted()
	{
		QuestChallengesStatusController statusBanner = GetChallengesStatusBanner();
		
		if(statusBanner != null)
		{
			statusBanner.Show(QuestsManager.Instance.RandomQuestGroupReward);
		}
	}
	
	private void ShowChallengesRestarted()
	{
		QuestChallengesStatusController statusBanner = GetChallengesStatusBanner();
		
		if(statusBanner != null)
		{
			statusBanner.Show();
		}
	}
}
