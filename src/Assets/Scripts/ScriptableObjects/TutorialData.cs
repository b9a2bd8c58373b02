/*
 * Serializable container for tutorial prompt data: an array of combat tutorial entries, each
 * pairing a name, an enemy ID and a TutorialUI, plus one TutorialUI each for the store and quest
 * tutorials. The data is exposed through read-only properties.
 */
using UnityEngine;
using System;

/// <summary>
/// Data Object of the tutorials.
/// </summary>
[Serializable]
public class TutorialData
{
    
    #region Properties
    [Serializable]
    public class CombatTutorialData
    {
        public string _tutorialName;
        /// <summary>
        /// Compared with the current combat enemy's Id to mark the flag tutorial as finished.
        /// </summary>
        public string _enemyID;
        public TutorialUI _tutorialUI;

        public string EnemyID
        {
            get
            {
                return this._enemyID;
            }
        }
        
        public TutorialUI TutorialUI
        {
            get
            {
                return this._tutorialUI;
            }
        }
    }
	
	public CombatTutorialData[] _combat;
	public TutorialUI _store;
	public TutorialUI _quest;
	
	public CombatTutorialData[] Combat
	{
		get
		{
			return this._combat;
		}
	}
	
	public TutorialUI Store
	{
		get
		{
			return this._store;
		}
	}

	public TutorialUI Quest
	{
		get
		{
			return this._quest;
		}
	}
	#endregion
}
