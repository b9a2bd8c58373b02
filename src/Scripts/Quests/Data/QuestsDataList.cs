/*
 * Asset that holds the array of quest definitions.
 */
using UnityEngine;

public class QuestsDataList : ScriptableObject
{
	public QuestData[] _quests;

    public QuestData[] Quests
    {
        get
        {
            return _quests;
        }
    }
}
