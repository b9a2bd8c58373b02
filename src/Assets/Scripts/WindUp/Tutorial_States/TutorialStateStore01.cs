using System;
using UnityEngine;

/// <summary>
/// State used to manage the store 01 tutorial.
/// </summary>
public class TutorialStateStore01 : TutorialManager.TutorialState
{

    #region MEMBER_PROPERTIES

    private bool _waitOpenStore = false;

    private UnityEngine.Object _currentTutorialScreen = null;

    #endregion

    #region OVERRIDED_METHODS

    /// <summary>
    /// This function resets the state of this object when the state starts.
    /// </summary>
    public override void OnEnterState()
    {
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
    }

    /// <summary>
    /// Called when the EnemySelectionController Tapped on store.
    /// </summary>
    public void EnemySelectionControllerGoToStore()
    {
        if (this._waitOpenStore)
        {
            this.ProcessEnemySelectionControllerGoToStore();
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
        // Subscribes the Process method directly, so the store tap is handled even without the
        // _waitOpenStore check in EnemySelectionControllerGoToStore. It stays subscribed until
        // FinishTutorial.
        this._owner.WorldMapUIControllerWrapper.EventGoToStore += this.ProcessEnemySelectionControllerGoToStore;

        this.ProcessTapScreen();
    }

    /// <summary>
    /// Show the Tap tutorial confirmation screen to the player.
    /// </summary>
    private void ProcessTapScreen()
    { 
        UnityEngine.Object.Destroy(this._currentTutorialScreen);
        this._currentTutorialScreen = null;
        // Store[1] is the tap-the-store prompt. Only the store button is re-enabled, so it is the
        // one available action.
        this._currentTutorialScreen = UnityEngine.GameObject.Instantiate(_owner.TutorialData.Store[ 1 ]);
        this._owner.WorldMapUIControllerWrapper.EnableStoreButton();
        this._waitOpenStore = true;
    }

    /// <summary>
    /// This function closes the tutorial and removes pendencies.
    /// </summary>
    public void FinishTutorial()
    {
        this._waitOpenStore = false;
        this._owner.WorldMapUIControllerWrapper.EventGoToStore -= this.ProcessEnemySelectionControllerGoToStore;
        if (this._currentTutorialScreen != null)
        {
            UnityEngine.Object.Destroy(this._currentTutorialScreen);
            this._currentTutorialScreen = null;
        }

        // Analytics report sent on every exit of this state, whether or not the store was opened.
        FlurryManager.Instance.Caller.TutorialStoreCompleted(
            1, 
            3);
    }

    /// <summary>
    /// Committing an action when the player selects the store button.
    /// </summary>
    public void ProcessEnemySelectionControllerGoToStore()
    {
        // Only hides the prompt. Leaving the state and unsubscribing happen in FinishTutorial.
        UnityEngine.Object.Destroy(this._currentTutorialScreen);
        this._waitOpenStore = false;
    }

    #endregion
}
