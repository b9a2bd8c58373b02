/*
 * Keeps the shield button's look in step with blocking, stamina and global GUI activity by pushing
 * a ComponentState to the assigned GUIComponent whenever a state is entered. Requests go through
 * ChangeState, which enters a state only if ExitState releases the current one; a refused request
 * stays in _nextState and Update retries it each frame. ExitState may also rewrite _nextState, and
 * ChangeState enters whatever _nextState holds afterwards, so the stamina rules can redirect a
 * request. Update ends a block by returning to Idle once the block timer runs out.
 */
using UnityEngine;

public class ShieldButtonController : MonoBehaviour 
{
	
	/// <summary>
	/// Dereferenced in EnterState whenever _allGuiElementsInactive is false, so it must be assigned
	/// through ShieldGuiComponent before such a transition.
	/// </summary>
	private GUIComponent _shieldGuiComponent = null;
	private float _currentBlockInProgressTimmer;
	private bool _staminaOut;
	private bool _allGuiElementsInactive;
    public float _blockInProgressTimmer = 0.5f;

	private UIPanel _potionPanel;
	
	public enum ShieldState
    { 
        Idle, 
        Pressed,
		BlockInProgress,
		StaminaOut,
		Inactive,
		StaminaOutInactive,
        None
	}
	
	private ShieldState _currentState = ShieldState.Idle;
    private ShieldState _nextState = ShieldState.None;
	
	public ShieldState CurrentState
    {
        get
        {
            return _currentState;
        }
    }
	
	public GUIComponent ShieldGuiComponent 
	{
		get
		{
			return _shieldGuiComponent;
		}
		set
		{
			_shieldGuiComponent = value;
		}
	}
	
	public bool StaminaOut
	{
		get
		{
			return _staminaOut;
		}
		set
		{
			_staminaOut = value;
		}
	}

	public bool AllGuiElementsInactive
	{
		get
		{
			return _allGuiElementsInactive;
		}
		set
		{
			_allGuiElementsInactive = value;
		}
	}
	
	void Awake ()
	{
	}
	
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		if(_nextState != ShieldState.None)
		{
			ChangeState(_nextState);
		}

		if(CurrentState == ShieldState.BlockInProgress)
		{
			// With the default 0.5 s, the button returns to Idle on the first frame after roughly
			// half a second of frame times has been subtracted.
			if(_currentBlockInProgressTimmer <= 0)
			{
				ChangeState(ShieldState.Idle);
			}
			else
			{
				_currentBlockInProgressTimmer -= Time.deltaTime;
			}
		}
	}
	
	public void EnterState(ShieldState stateToEnter)
	{
		switch(stateToEnter)
		{
			case ShieldState.Idle:
			
				// While all GUI elements are inactive, the visual update is skipped but the state
				// itself still changes.
				if(!_allGuiElementsInactive)
					_shieldGuiComponent.ChangeComponentState(GUISubComponentWrapper.ComponentState.Active);
				break;
			case ShieldState.Pressed:
			
				if(!_allGuiElementsInactive)
					_shieldGuiComponent.ChangeComponentState(GUISubComponentWrapper.ComponentState.Pressed);
				break;
			case ShieldState.BlockInProgress:
			
				// The timer is armed even when GUI updates are suppressed, so a block still ends
				// on time.
				_currentBlockInProgressTimmer = _blockInProgressTimmer;
				if(!_allGuiElementsInactive)
					_shieldGuiComponent.ChangeComponentState(GUISubComponentWrapper.ComponentState.ActionInProgress);
				break;
			case ShieldState.StaminaOut:
					
				if(!_allGuiElementsInactive)
					_shieldGuiComponent.ChangeComponentState(GUISubComponentWrapper.ComponentState.TemporarelyBlocked);
				break;
			case ShieldState.Inactive:
			case ShieldState.StaminaOutInactive:
			
				if(!_allGuiElementsInactive)
					_shieldGuiComponent.ChangeComponentState(GUISubComponentWrapper.ComponentState.Inactive);
				break;
		}
	}
	
	public bool ExitState(ShieldState stateToExit)
	{
		// We assume, we're not going to exit the state
        bool exit = false; 
		
		switch(stateToExit)
		{
			case ShieldState.Idle:
			
				exit = true;
				break;
			case ShieldState.Pressed:
			
				exit = true;
				break;
			case ShieldState.BlockInProgress:
			
				// A block may end early only when the request is to show stamina running out.
				if(_currentBlockInProgressTimmer <= 0 || _nextState == ShieldState.StaminaOut)
				{
					exit = true;
				}
				break;
			case ShieldState.StaminaOut:
			
				// While stamina is out this state holds every request except Inactive.
				if(!_staminaOut)
				{
					exit = true;
				}
				else
				{
					// A request for Inactive while stamina is out is redirected to
					// StaminaOutInactive, so the stamina condition is remembered while the GUI is
					// off.
					if(_nextState == ShieldState.Inactive)
					{
						_nextState = ShieldState.StaminaOutInactive;
						exit = true;
					}
				}
				break;
			case ShieldState.Inactive:
			
				if(!_allGuiElementsInactive)
				{
					exit = true;
				}
				break;
			case ShieldState.StaminaOutInactive:
			
				if(!_allGuiElementsInactive)
				{
					if(!_staminaOut)
					{
						exit = true;
					}
					else
					{
						// Once GUI elements come back with stamina still out, a request for Idle
						// becomes StaminaOut; any other request passes through unchanged.
						if(_nextState == ShieldState.Idle)
						{
							_nextState = ShieldState.StaminaOut;
						}
						exit = true;
					}
				}
				break;
		}
		
		return exit;
	}
	
	//state change helper function
    public void ChangeState(ShieldState nextState)
    {
        _nextState = nextState;

        if (ExitState(_currentState))
        {
            // Uses _nextState rather than the argument so that redirections made inside ExitState
            // take effect.
            EnterState(_nextState);
            _currentState = _nextState;
            _nextState = ShieldState.None;
        }
	}
}
