using System;
using UnityEngine;

/// <summary>
/// State used to manager the flag battle 01 tutorial.
/// </summary>
public class TutorialStateFlag01 : TutorialManager.TutorialState
{
	
	#region MEMBER_PROPERTIES
	private bool _waitOpenBattle = false;
	private bool _waitEnterBattle = false;
	
	private UnityEngine.GameObject _handObject;
	
	private UnityEngine.Object _currentTutorialScreen;
	
	#endregion
	
	#region OVERRIDED_METHODS
	
    /// <summary>
    /// This function resets the state of this object when the state starts.
    /// </summary>
    public override void OnEnterState()
    {
        //This set the initial state of the tutorial flag battle.
        this.InitTutorial();
    }
	
    /// <summary>
    /// This function shuts down the state when its time to exit it.
    /// </summary>
    public override void OnExitState()
    {
        this.FinishTutorial();
    }
	
    /// <summary>
    /// Override of the update function from the parent.
    /// </summary>
    public override void Update()
    {
		// Acts only on the first frame after InitTutorial, while _waitOpenBattle is true. It then
		// switches to _waitEnterBattle.
		this.ProcessOpenBattle();
		if(this._waitOpenBattle == true || this._waitEnterBattle == true)
		{
			UnityEngine.Vector3 position = new UnityEngine.Vector3();
			if(this._waitEnterBattle == true)
			{
				position = this._owner.WorldMapControllerWrapper.GetEventInfoPosition();
			}
			if(this._handObject != null)
			{
				// Redone every frame so the flag buttons stay one z step above the input blocker
				// while the tutorial screen is up.
				this._owner.WorldMapControllerWrapper.EnableFlagButtons(this._owner.WorldMapUIControllerWrapper.InputBlockerZ() + 1);
				this._handObject.transform.position = position;
				UnityEngine.Vector3 newPos = this._handObject.transform.position;
				// Offsets the hand slightly in front of and down-left of the event info position,
				// so the pointer does not cover its target.
				newPos.z -= 0.1f;
				newPos.x -= 0.15f;
				newPos.y -= 0.05f;
				
				this._handObject.transform.position = newPos;
				this._owner.WorldMapControllerWrapper.LockEnemyInfo();
			}
		}
    }
	
    #endregion
	
    #region STATE_RELATED

    /// <summary>
    /// This function restarts variables and deactivates input to show the tutorial.
    /// </summary>
    public void InitTutorial()
    {
        this._owner.WorldMapUIControllerWrapper.DisableAllButtons();
        this._owner.WorldMapCameraControllerWrapper.DisableInput();
        // Removed in FinishTutorial. Entering any combat ends the wait, but only the tutorial
        // enemy completes it.
        this._owner.WorldMapControllerWrapper.EventGotoCombat += this.ProcessEnterBattle;
        this._waitOpenBattle = true;
    }
    /// <summary>
    /// This function closes the tutorial and removes pendencies.
    /// </summary>
    public void FinishTutorial()
    {
        this._owner.WorldMapControllerWrapper.EventGotoCombat -= this.ProcessEnterBattle;
		if(this._currentTutorialScreen != null)
		{
			UnityEngine.Object.Destroy(this._currentTutorialScreen);
			this._currentTutorialScreen = null;
		}
        FlurryManager.Instance.Caller.TutorialWorldMapCompleted(
            1,
            2);
    }
	
    /// <summary>
    /// Processes the go to flag battle.
    /// </summary>
    public void ProcessOpenBattle()
    {
		if(this._waitOpenBattle == true)
		{
			if(this._currentTutorialScreen != null)
			{
				UnityEngine.Object.Destroy(this._currentTutorialScreen);
				this._currentTutorialScreen = null;
			}
			this._currentTutorialScreen = UnityEngine.GameObject.Instantiate(_owner.TutorialData.Quest[ 0 ]);
			UnityEngine.GameObject currentObject = (UnityEngine.GameObject)this._currentTutorialScreen;
			// The Quest[0] prefab must have a direct child named "pivot". Otherwise Find returns
			// null and reading gameObject throws.
			this._handObject = currentObject.transform.Find("pivot").gameObject;
			// Iterating a Transform visits direct children only. "tutorial" children get z -7.7
			// and "black" ones -7.6, so their order along z stays fixed.
			foreach(UnityEngine.Transform child in currentObject.transform)
			{
				if(child.gameObject.name.StartsWith("tutorial"))
				{
					UnityEngine.Vector3 pos = child.localPosition;
					pos.z = -7.7f;
					child.localPosition = pos;
				}
				else if(child.gameObject.gameObject.name.StartsWith("black"))
				{
					UnityEngine.Vector3 pos = child.localPosition;
					pos.z = -7.6f;
					child.localPosition = pos;
				}
			}
			this._owner.WorldMapControllerWrapper.DisableFlagButtons();
			// Event info is placed at the blocker's z, while the flag buttons use blocker z + 1.
			this._owner.WorldMapControllerWrapper.EnableEventInfoUI(this._owner.WorldMapUIControllerWrapper.InputBlockerZ());
			this._waitOpenBattle = false;
			this._waitEnterBattle = true;
		}
    }
	
    /// <summary>
    /// Processes the go to flag battle.
    /// </summary>
    public void ProcessEnterBattle()
    {
		UnityEngine.Object.Destroy(this._currentTutorialScreen);
		this._currentTutorialScreen = null;
		this._waitOpenBattle = false;
        this._waitEnterBattle = false;
		this._owner.WorldMapControllerWrapper.DisableEventInfoUI();
		this._owner.WorldMapControllerWrapper.UnlockEnemyInfo();
        //Verify if the current enemy is the tutorial battle fight, to advance and save the tutorial.
        if(this._owner.WorldMapManagerWrapper.GetCombatData().EnemyData.Id == this._owner.TutorialData.Combat[ 2 ].EnemyID)
        {
            this._owner.FinishedFlagTutorial = true;

            // Saved immediately, so the completion survives even if the game stops before the next
            // regular save.
            GameManager.Instance.SaveImmediately();
        }
    }
	
    #endregion
}
