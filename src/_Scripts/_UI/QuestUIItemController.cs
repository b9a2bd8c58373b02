/*
 * Fills one quest row of the UI from a Quest. UpdateQuest builds the description, picks a currency
 * and an XP reward string, writes them to whichever SpriteText controls are assigned, and starts
 * the completion animation when the quest state calls for it. ParseDescription localizes the
 * description and, by the objective's concrete type, passes its target and progress counts to
 * FillData, which substitutes %1 and adds progress text. BringInComplete shows the completion
 * panel, after a one-second delay when an animation is queued. EndBringIn runs after the panel
 * transition to clear that flag, save, and flag the challenges-finished notice.
 */
using UnityEngine;
using System.Collections;

public class QuestUIItemController : MonoBehaviour
{
	public SpriteText 			_descriptionControl;
	public SpriteText 			_currencyControl;
	public SpriteText 			_xpControl;
	public PackedSprite 		_completitionControl;
	public SpriteText 			_completitionText;
	public UIPanelBase 			_completePanel;
	/// <summary>
	/// Locale key looked up through LocaleManager for the remaining-count suffix.
	/// </summary>
	[TextId]
	public string 				_questsToCompleteMessageId = "questsToCompleteMessage";
	
	/// <summary>
	/// Set to true here and never changed in this class, so the reward currency is appended to the
	/// description rather than written to _currencyControl.
	/// </summary>
	private bool 				_showCurrencyInFront = true;
	/// <summary>
	/// When no _completitionText is assigned, chooses the "N remaining" suffix over the
	/// "(current/num)" suffix; left at its default false here.
	/// </summary>
	private bool 				_showToGo;
	
	/// <summary>
	/// Last non-null quest given to UpdateQuest; EndBringIn reads it.
	/// </summary>
	private Quest				_quest;
	
	/// <summary>
	/// Rich-text color tags spliced into SpriteText strings; each tag colors the text that follows
	/// it.
	/// </summary>
	private string 				_yellowColor = "[#ffdc6e]";
	private string 				_strongYellowColor = "[#ffc100]";
	private string 				_whiteColor = "[#ffffff]";
	
	public PackedSprite CompletitionControl
	{
		get{return _completitionControl;}
	}
	
	public SpriteText DescriptionControl
	{
		get{return _descriptionControl;}
	}
	
	public SpriteText XPControl
	{
		get{return _xpControl;}
	}
	
	public SpriteText CurrencyControl
	{
		get{return _currencyControl;}
	}
	
	public UIPanelBase CompletePanel
	{
		get{return _completePanel;}
	}
	
	void Start ()
	{
	}
	
	public void UpdateQuest(Quest quest)
	{
		UpdateQuest(quest, true);
	}
	
	/// <summary>
	/// With updateCompleted false the completion panel is still hidden, but no completion animation
	/// starts and no reward is paid.
	/// </summary>
	public void UpdateQuest(Quest quest, bool updateCompleted)
	{
		if(quest != null)
		{
			_quest = quest;
			
			// reset completitiong panel
			if(_completePanel != null)
			{
				// Hidden on every refresh; BringInComplete unhides it when the quest state calls
				// for it.
				PackedSprite ps = _completePanel.GetComponent<PackedSprite>();
				if(ps != null)
				{
					ps.Hide(true);
				}
			}
			
			string questDescription = string.Empty;
			string rewardCurrency = string.Empty;
			string rewardXP = string.Empty;
			
			// update description control
			questDescription = quest.QuestData.Description;
			
			// Only the first objective with UseMinMaxOnDescription or ShowCompletition formats the
			// description, and objectives before it clear leftover progress text. If none
			// qualifies, the description is used without the LocaleManager lookup.
			foreach(QuestObjective quests in quest.Objectives)
			{
				if(quests.Data.UseMinMaxOnDescription || quests.Data.ShowCompletition)
				{
					questDescription = ParseDescription(questDescription, quests);
					break;
				}
				else
				{
					if(_completitionText != null && _completitionText.Text != string.Empty)
					{
						_completitionText.Text = string.Empty;											
					}
				}
			}
			
			// update currency control
			if(quest.QuestData.QuestMode == QuestData.QuestType.Story)
			{
				// update reward description
				if(quest.QuestData.Reward.SoftCurrency > 0)
				{
					// Story quests use the fixed reward: soft currency when positive, otherwise
					// hard currency even if that is zero, e.g. Soft 0 and Hard 5 give "<5".
					rewardCurrency = ">" + quest.QuestData.Reward.SoftCurrency.ToString();
				}
				else
				{
					rewardCurrency = "<" + quest.QuestData.Reward.HardCurrency.ToString();
				}
				// For story quests XP always comes from the fixed reward.
				rewardXP = "~" + quest.QuestData.Reward.XP.ToString();
			}
			else
			{
				// update reward description
				if(quest.QuestData.Reward.SoftCurrency > 0 || quest.QuestData.Reward.HardCurrency > 0)
				{
					// Other modes use the fixed reward if it has any currency, and fall back to
					// RandomReward only when both amounts are zero or less.
					if(quest.QuestData.Reward.SoftCurrency > 0)
					{
						rewardCurrency = ">" + quest.QuestData.Reward.SoftCurrency.ToString();
					}
					else
					{
						rewardCurrency = "<" + quest.QuestData.Reward.HardCurrency.ToString();						
					}
				}
				else
				{
					if(quest.RandomReward.SoftCurrency > 0)
					{
						rewardCurrency = ">" + quest.RandomReward.SoftCurrency.ToString();
					}
					else
					{
						rewardCurrency = "<" + quest.RandomReward.HardCurrency.ToString();							
					}
				}
	
				// XP is chosen separately from currency, so a quest can show fixed currency beside
				// random XP.
				if(quest.QuestData.Reward.XP > 0)
				{
					rewardXP = "~" + quest.QuestData.Reward.XP.ToString();
				}
				else
				{
					rewardXP = "~" + quest.RandomReward.XP.ToString();
				}
			}
			
			if(_showCurrencyInFront)
			{
				// E.g. description "Win" and currency ">50" give _yellowColor + " Win " +
				// _whiteColor + ">50".
				questDescription = _yellowColor + " " + questDescription + " " + _whiteColor + rewardCurrency;
			}
			else
			{
				if(_currencyControl != null)
				{
					// Text is assigned only when it differs from the current value.
					if(_currencyControl.Text != rewardCurrency)
					{
						_currencyControl.Text = rewardCurrency;						
					}
				}
				else
				{
					// Without a currency control, only Random-mode quests get the currency
					// appended.
					if(quest.QuestData.QuestMode == QuestData.QuestType.Random)
					{
						questDescription = questDescription + " - " + rewardCurrency;
					}
				}
			}
			
			if(_descriptionControl != null)
			{
				if(_descriptionControl.Text != questDescription)
				{
					_descriptionControl.Text = questDescription;
				}
			}
			
			// update xp control
			if(_xpControl != null)
			{
				if(_xpControl.Text != rewardXP)
				{
					_xpControl.Text = rewardXP;
				}
			}
			
			// update completition control
			if(updateCompleted && _completitionControl != null)
			{
				// In battle the panel is shown for Completed or CompletedInBattle; outside battle
				// PendingComplete is shown and paid through PayQuestsReward, while Completed is
				// only shown.
				if(QuestsManager.Instance.BattleStarted)
				{
					if(quest.State == QuestData.QuestState.Completed || quest.State == QuestData.QuestState.CompletedInBattle)
					{
						StartCoroutine(BringInComplete(quest));
					}
				}
				else
				{
					if(quest.State == QuestData.QuestState.PendingComplete)
					{
						StartCoroutine(BringInComplete(quest));
						QuestsManager.Instance.PayQuestsReward();	
					}
					else if(quest.State == QuestData.QuestState.Completed)
					{
						StartCoroutine(BringInComplete(quest));
					}
				}
			}
		}
		else
		{
			// A null quest blanks the reward and completion texts and sets the completion sprite
			// to animation 0; _quest and the description keep their previous values.
			string rewardCurrency = string.Empty;
			string rewardXP = string.Empty;
			int anim = 0;
	
			if (_currencyControl != null)
			{
				_currencyControl.Text = rewardCurrency;
			}	
			if (_xpControl != null)
			{
				_xpControl.Text = rewardXP;	
			}	
			if (_completitionControl != null)
			{
				_completitionControl.DoAnim (anim);
			}
			if(_completitionText != null)
			{
				_completitionText.Text = string.Empty;
			}
		}
	}
	
	private string ParseDescription(string description, QuestObjective objective)
	{
		// Types are compared exactly, so a subclass of these objective types matches no branch and
		// the description is only localized.
		System.Type type = objective.GetType();
		if (!string.IsNullOrEmpty(description))
		{
			// The description is treated as a locale key; if the lookup gives null or empty, the
			// key itself is kept.
			string str = LocaleManager.GetString(description);
			if(!string.IsNullOrEmpty(str))
			{
				description = str;
			}
		}
		if(type == typeof(QuestBattlesObjective))
		{
			QuestBattlesObjective battleQuest = (QuestBattlesObjective)objective;
			description = FillData(description, battleQuest.NumEvents, battleQuest.CurEvents, objective.Data.UseMinMaxOnDescription, objective.Data.ShowCompletition);
		}
		else if(type == typeof(QuestItemsObjective))
		{
			QuestItemsObjective itemsQuest = (QuestItemsObjective)objective;
			description = FillData(description, itemsQuest.NumItems, itemsQuest.CurItems, objective.Data.UseMinMaxOnDescription, objective.Data.ShowCompletition);
		}
		else if(type == typeof(QuestLevelUpsObjective))
		{
			QuestLevelUpsObjective levelUpsQuest = (QuestLevelUpsObjective)objective;
			description = FillData(description, levelUpsQuest.NumLevelUps, levelUpsQuest.CurLevelUps, objective.Data.UseMinMaxOnDescription, objective.Data.ShowCompletition);
		}
		else if(type == typeof(QuestPotionsObjective))
		{
			QuestPotionsObjective potionsQuest = (QuestPotionsObjective)objective;
			description = FillData(description, potionsQuest.NumPotions, potionsQuest.CurPotions, objective.Data.UseMinMaxOnDescription, objective.Data.ShowCompletition);
		}
		else if(type == typeof(QuestSkillPointsObjective))
		{
			QuestSkillPointsObjective skillPointsQuest = (QuestSkillPointsObjective)objective;
			description = FillData(description, skillPointsQuest.NumSkillPoints, skillPointsQuest.CurSkillPoints, objective.Data.UseMinMaxOnDescription, objective.Data.ShowCompletition);
		}
		else if(type == typeof(QuestVictoriesObjective))
		{
			QuestVictoriesObjective victoriesQuest = (QuestVictoriesObjective)objective;
			description = FillData(description, victoriesQuest.NumVictories, victoriesQuest.CurVictories, objective.Data.UseMinMaxOnDescription, objective.Data.ShowCompletition);
		}
		
		return description;
	}
	
	private string FillData(string description, int num, int current, bool useMinMax, bool showCompletion)
	{
		// %1 becomes the target count in strong yellow, then switches the color to yellow for the
		// text after it.
		if(useMinMax)
		{
			description = description.Replace("%1", _strongYellowColor + num.ToString() + _yellowColor);			
		}
		
		if(showCompletion)
		{
			// Progress is clamped to the target, e.g. 7 of 5 reads "- 5/5".
			if(current >= num)
			{
				current = num;
			}
			// With a completion text control, progress goes there; otherwise it is appended to the
			// description.
			if(_completitionText != null && _completitionText.Text != "- " + current.ToString() + "/" + num.ToString())
			{
				_completitionText.Text = "- " + current.ToString() + "/" + num.ToString();						
			}
			else if(_completitionText == null)
			{
				if(_showToGo)
				{
					// E.g. num 5 and current 2 append " - ", the strong yellow tag, "3 " and the
					// localized message.
					description = description + " - " + _strongYellowColor + (num - current).ToString() + " " + LocaleManager.GetString(_questsToCompleteMessageId);				
				}
				else
				{
					description = description + " " + _strongYellowColor + "(" + current.ToString() + "/" + num.ToString() + ")";
				}
			}
		}
		else
		{
			// With no completion control the same suffixes are appended as above, but current is
			// not clamped in this branch, so 7 of 5 reads "(7/5)".
			if(_completitionText != null && _completitionText.Text != string.Empty)
			{
				_completitionText.Text = string.Empty;
			}
			else if(_completitionText == null)
			{
				if(_showToGo)
				{
					description = description + " - " + _strongYellowColor + (num - current).ToString() + " " + LocaleManager.GetString(_questsToCompleteMessageId);				
				}
				else
				{
					description = description + " " + _strongYellowColor + "(" + current.ToString() + "/" + num.ToString() + ")";
				}
			}			
		}
		
		return description;
	}
	
	/// <summary>
	/// Waits one second only when the quest queued its animation, then unhides the panel sprite;
	/// BringIn and the EndBringIn callback run only in that queued case. The flag is cleared at the
	/// end either way.
	/// </summary>
	private IEnumerator BringInComplete(Quest quest)
	{
		float timer = 0.0f;
		if(_completePanel != null)
		{	
			PackedSprite sprite = _completePanel.GetComponent<PackedSprite>();
			if(quest.QueueCompletedAnim)
			{
				timer = 1.0f;
			}
	
			yield return new WaitForSeconds(timer);
		
			sprite.Hide(false);
			
			if(quest.QueueCompletedAnim)
			{
				_completePanel.BringIn();
				_completePanel.AddTempTransitionDelegate(EndBringIn);
			}
		}
		quest.QueueCompletedAnim = false;
		yield return null;
	}
		
	/// <summary>
	/// Called at the end of the BringIn transition: clears the flag on the last quest shown, saves
	/// at once, and queues the challenges-finished notice when all random quests are completed.
	/// </summary>
	private void EndBringIn(UIPanelBase panel, EZTransition trans)
	{
		if(_quest != null)
		{
			_quest.QueueCompletedAnim = false;
			GameManager.Instance.SaveImmediately();
		}
		
		if(QuestsManager.Instance.AllRandomQuestsCompleted())
		{
			QuestsManager.Instance.QueueShowChallengesFinished = true;
		}
	}
}
