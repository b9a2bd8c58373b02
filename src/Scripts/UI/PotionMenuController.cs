/*
 * Drives a sliding potion panel through raise, hold, lock and lower states, asking the UIPanel to
 * BringIn or Dismiss as each state is entered. A transition goes through ChangeState, which enters
 * the new state only once ExitState lets the current one go. A refused request stays in _nextState
 * and Update retries it every frame. Update also finishes the raising and lowering states once the
 * panel stops transitioning. LockPanelUp goes through the same exit check, while UnlockPanelUp,
 * CancelMenuDrop and ForceState set the state without asking ExitState for permission.
 */
using UnityEngine;

public class PotionMenuController : MonoBehaviour {

    /// <summary>
    /// Seconds the panel must stay in PanelUp before it may be left; EnterState arms the countdown
    /// on entering PanelUp.
    /// </summary>
    public float _timmerBeforeDropping = 0.1f;
    private float _currentDropTimmer;
	
	public enum PotionMenuState
    { 
        RaisingPanel, 
        PanelUp, 
        LockedUp,
        LoweringPanel, 
        PanelDown,
        None
	}

    private PotionMenuState _currentState = PotionMenuState.PanelDown;
    /// <summary>
    /// None means no transition is pending; any other value is a request that ExitState refused and
    /// that Update retries.
    /// </summary>
    private PotionMenuState _nextState = PotionMenuState.None;

    private UIPanel _potionPanel;

    public PotionMenuState CurrentState
    {
        get
        {
            return _currentState;
        }
    }

	// Use this for initialization
	void Awake () {
        _potionPanel = gameObject.GetComponent<UIPanel>();
	}
	
    void Start()
    {

    }
	// Update is called once per frame
	void Update () {

        // Retrying a refused request here is also what advances the PanelUp countdown inside
        // ExitState.
        if (_nextState != PotionMenuState.None)
        {
            ChangeState(_nextState);
        }

        // LoweringPanel and RaisingPanel are left automatically once the panel reports that its
        // Dismiss or BringIn movement has finished.
        if (CurrentState == PotionMenuState.LoweringPanel && !_potionPanel.IsTransitioning)
        {
            ChangeState(PotionMenuState.PanelDown);
        }
        else if (CurrentState == PotionMenuState.RaisingPanel && !_potionPanel.IsTransitioning)
        {
            ChangeState(PotionMenuState.PanelUp);
        }
    }

    /// <summary>
    /// LockedUp never lets ExitState succeed, so once entered it can only be left through
    /// UnlockPanelUp or ForceState.
    /// </summary>
    public void LockPanelUp()
    {
        ChangeState(PotionMenuState.LockedUp);
    }

    public void UnlockPanelUp()
    {
        _potionPanel.Dismiss();
        // Sets PanelDown directly without EnterState, and leaves any pending _nextState in place
        // for Update to retry.
        _currentState = PotionMenuState.PanelDown;
    }

    //Potion Controller enters state
    public void EnterState(PotionMenuState stateToEnter)
    {
        switch (stateToEnter)
        {
            case PotionMenuState.RaisingPanel:
                _potionPanel.BringIn();
                break;
            case PotionMenuState.PanelUp:
                _currentDropTimmer = _timmerBeforeDropping;
                break;
            case PotionMenuState.LockedUp:
                _potionPanel.BringIn();
                break;
            case PotionMenuState.PanelDown:
                break;
            case PotionMenuState.LoweringPanel:
                _potionPanel.Dismiss();
                break;
            default:
                break;
        }
    }

    //Potion Controller exits state
    public bool ExitState(PotionMenuState stateToExit)
    {
        bool exit = false; //We assume, we're not going to exit the state

        switch (stateToExit)
        {
            case PotionMenuState.RaisingPanel:
                exit = true;
                break;
            case PotionMenuState.LoweringPanel:
                if (!_potionPanel.IsTransitioning)
                {
                    exit = true;
                }
                break;
            case PotionMenuState.PanelDown:
                exit = true;
                break;
            // The countdown only moves when ExitState is called, which is once per frame while
            // Update retries a pending request; with 0.1 s at 60 frames per second the panel
            // leaves PanelUp after about six retries.
            case PotionMenuState.PanelUp:
                if (_currentDropTimmer <= 0)
                    exit = true;
                else
                    _currentDropTimmer -= Time.deltaTime;
                break;
            case PotionMenuState.LockedUp:
                break;
        }

        return exit;
    }

    public void CancelMenuDrop()
    {
        // Reverses a drop in progress by bringing the panel back in and setting PanelUp directly;
        // EnterState is bypassed, so the drop timer is not re-armed.
        if (_currentState == PotionMenuState.PanelUp || _currentState == PotionMenuState.LoweringPanel)
        {
            _potionPanel.BringIn();
            _currentState = PotionMenuState.PanelUp;
            _nextState = PotionMenuState.None;
        }
    }

    //state change helper function
    public void ChangeState(PotionMenuState nextState)
    {
        _nextState = nextState;


        // On refusal _nextState keeps the request, so the transition is tried again on the next
        // frame.
        if (ExitState(_currentState))
        {
            EnterState(nextState);
            _currentState = nextState;
            _nextState = PotionMenuState.None;
        }
    }

    public void ForceState(PotionMenuState nextState)
    {
        _nextState = nextState;
        // The result is ignored, so the switch always happens, even out of LockedUp, but ExitState
        // still runs its side effects such as the PanelUp countdown.
        ExitState(_currentState);
        EnterState(nextState);
        _currentState = nextState;
        _nextState = PotionMenuState.None;
    }
}
