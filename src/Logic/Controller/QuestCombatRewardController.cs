/*
 * Shows one quest description per text field and hides the whole object when the list is null or
 * empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestCombatRewardController : MonoBehaviour {
	
	public SpriteText[] _questTextFields;
	
	public void SetQuestList(List<Quest> questList)
	{
		if( questList != null && questList.Count > 0 )
		{
			gameObject.SetActiveRecursively(true);
			// Hides all text fields
			for (int i = 0; i < _questTextFields.Length; ++i)
			{
				_questTextFields[i].gameObject.SetActiveRecursively(false);
			}
			
			// Quests beyond the number of text fields are not shown; unused fields stay hidden.
			for (int j = 0; j < questList.Count; ++j)
			{
				if(j < _questTextFields.Length){
					_questTextFields[j].Text = QuestsManager.Instance.GetParsedQuestDescription(questList[j]);
					_questTextFields[j].gameObject.SetActiveRecursively(true);
				}
			}			
		}
		else
		{
			gameObject.SetActiveRecursively(false);
		}
	}
}
