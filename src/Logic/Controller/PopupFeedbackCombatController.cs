/*
 * Queues the descriptions of quests completed in battle and shows them one at a time through a
 * single TextFeedback. Each frame, the next one is taken once the previous one is no longer
 * playing. While disabled or paused, nothing is queued or shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupFeedbackCombatController : MonoBehaviour 
{
	private List<string> _popupTitle;
	public TextFeedback _popUp;
	private bool _enable = true;
	
	public void Awake()
	{
		_popupTitle = new List<string>();
	}

	public void Update() 
	{
		// Oldest first; an entry is removed only once it is shown.
		if(_enable && _popupTitle.Count > 0)
		{
			if(!_popUp.IsPlaying())
			{
				_popUp.SetText(_popupTitle[0]);
				_popUp.Show();
				_popupTitle.RemoveAt(0);
			}
		}
	}
	
	public void ShowQuestPopup(Quest quest)
	{
		if(_enable && quest.State == QuestData.QuestState.CompletedInBattle)
		{
			_popupTitle.Add(QuestsManager.Instance.GetParsedQuestDescription(quest));
		}
	}
	
	public void Pause()
	{
		_enable = false;
		_popUp.Pause();
	}

	public void Resume()
	{
		_enable = true;
		_popUp.Resume();
	}
	
	public void Hide()
	{
		_popUp.HideNow();
	}
	
	public void Enable(bool enable)
	{
		_enable = enable;
		if(!enable)
		{
			Hide();
		}
	}
	
	public void Restart()
	{
		Hide();
		Resume();
	}
}
