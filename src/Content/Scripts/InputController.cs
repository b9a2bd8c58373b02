/*
 * Turns HUD button taps and single-finger swipes into combat commands for the player. Button
 * handlers add typed entries to a queue for the current touch and skip types already queued.
 * Update follows the first touch and adds a Scratch entry when a swipe is recognised. Each frame,
 * ProcessInput sends queued entries that pass inputRuleResolver. When the touch ends, a
 * short-travel touch is sent once more with the timer rule bypassed, then clearInput sends release
 * calls, applies potions and skip, and empties the queue. SetPlayerInterface must be called before
 * any button fires, and Awake must run before Start wires the buttons.
 */
using UnityEngine;
using System.Collections;

public class InputController : MonoBehaviour, IInputInterface
{
    private const int MAX_TOUCHES = 5;
    /// <summary>
    /// Kinds of queued entries; in the shown code, None serves only as the "no previous entry"
    /// marker in inputRuleResolver.
    /// </summary>
    public enum PossibleInputs
    {
        DodgeLeft,
        DodgeRight,
        Block,
        SpecialAttack,
        Scratch,
        Pause,
        Skip,
        PotionMenu,
        HealthPotion,
        PowerAttackBuffPotion,
        StaminaBuffPotion,
        None
    }

    /// <summary>
    /// A queue entry. Because it is a struct, reading it from the ArrayList gives a copy, so a
    /// change to inputHandled counts only once it is stored back with _inputsPressed[i] = info.
    /// </summary>
    private struct InputInfo
    {
        public InputInfo(PossibleInputs input)
        {
            inputHandled = false;
            inputType = input;
        }

        public bool inputHandled;
        public PossibleInputs inputType;
    }

    public delegate void pauseDelegate();
    public delegate void skipDelegate();

    /// <summary>
    /// Passed to Gesture.Recognize as the amplitude argument when testing whether a moving touch
    /// forms a swipe.
    /// </summary>
    public float _minimumGestureAmplitude = 15f;
    /// <summary>
    /// Seconds a button entry must wait, measured by _buttonPressMicroTimmer, before ProcessInput
    /// sends it during a held touch.
    /// </summary>
    public float _buttonDelay = .025f;
    public float _touchMovementThresholdEditor = .1f;
    /// <summary>
    /// Screen distance within which a touch that ends counts as a tap; it is compared squared, so 7
    /// gives 49 and a travel of (3,4), squared length 25, is a tap.
    /// </summary>
    public float _touchMovementThresholdDevice = 7f;

    /// <summary>
    /// Time since the current touch began, advanced only while a button entry is queued; dividing
    /// by timeScale keeps slow motion from stretching the delay.
    /// </summary>
    private float _buttonPressMicroTimmer;

    public GameObject _objectRootHudNode;
    public BoxCollider _inputBlocker;
    public BoxCollider InputBlocker
    {
        get { return _inputBlocker; }
    }

    // Buttons
    public UIButton _objectLeftButton;
    public UIButton _objectRightButton;
    public UIButton _objectBlockButton;
    public UIButton _objectSpecialAttackButton;
    public UIButton _objectPauseButton;
    public UIButton _objectSkipButton;

    public AudioClip _potionButtonSfx;

    // Potion Buttons
    public UIButton _objectPotionMenuButton;
    public UIButton[] _objectPotionButtons;

    private Vector3 _touchStartPosition, _touchEndPosition;

    // Internal References
    private UIButton _buttonLeft;
    private UIButton _buttonRight;
    private UIButton _buttonBlock;
    private UIButton _buttonSpecialAttack;
    private UIButton _buttonPause;
    private UIButton _buttonSkip;
    private UIButton _buttonPotionMenu;

    // Internal Potion References
    private ArrayList _buttonsPotion;
    private ItemPotion.PotionType _potionTypePressed;

    // Potion UI
    public GameObject _imagePotionMenu;
    public GameObject[] _imagePotionButtons;

    /// <summary>
    /// True only when the last pointer event's hit collider was the button that handled it; reset
    /// at each new touch.
    /// </summary>
    private bool _isInsideButton = false;
    /// <summary>
    /// Set by setGestureData, and Update stops recognising swipes once it is set, so each touch
    /// queues at most one Scratch entry.
    /// </summary>
    private bool _swipeHappened = false;

    // Input Check
    private bool _inputDown = false;
    private bool _buttonPressed = false;

    // Pause Event
    private bool _handledPause = false;

    // Input Queue
    private ArrayList _inputsPressed;

    // Special Input Event Handlers
    public System.Action<PotionMenuController.PotionMenuState> EventHandlePotionMenu;
    public System.Action EventPauseButtonPressed;

    private Gesture.GestureData _gestureData;

    private GuiController _guiController;
    private IPlayerInput playerInterface;

    /// <summary>
    /// Invoked by ProcessInput without a null check, so registerPauseEvent must have run before a
    /// pause tap is sent.
    /// </summary>
    public pauseDelegate _pauseFunction;
    public skipDelegate EventSkipFunction;

    public void EnableBlocker(bool enabled)
    {
        _inputBlocker.enabled = enabled;
    }

    public void SetPlayerInterface( IPlayerInput playerInterface )
    {
        this.playerInterface = playerInterface;
    }

    /// <summary>
    /// Copies inspector references into private fields and builds the potion button list; SetupHud
    /// in Start relies on both.
    /// </summary>
    public void Awake()
    {
        _inputsPressed = new ArrayList();
        _buttonsPotion = new ArrayList();

        _buttonLeft = _objectLeftButton;
        _buttonRight = _objectRightButton;
        _buttonBlock = _objectBlockButton;
        _buttonSpecialAttack = _objectSpecialAttackButton;
        _buttonPause = _objectPauseButton;
        _buttonSkip = _objectSkipButton;
        _buttonPotionMenu = _objectPotionMenuButton;

        for ( int i = 0; i < _objectPotionButtons.Length; ++i )
        {
            _buttonsPotion.Add( _objectPotionButtons[ i ] );
        }
    }

    /// <summary>
    /// Turns off each HUD button's Renderer so it is not drawn; each button object needs a Renderer
    /// component, or GetComponent returns null here.
    /// </summary>
    private void RemoveButtonsRenders()
    {
        _buttonLeft.gameObject.GetComponent< Renderer >().enabled = false;
        _buttonRight.gameObject.GetComponent< Renderer >().enabled = false;
        _buttonBlock.gameObject.GetComponent< Renderer >().enabled = false;
        _buttonSpecialAttack.gameObject.GetComponent< Renderer >().enabled = false;
        _buttonPause.gameObject.GetComponent< Renderer >().enabled = false;
        _buttonSkip.gameObject.GetComponent< Renderer >().enabled = false;
        _buttonPotionMenu.gameObject.GetComponent< Renderer >().enabled = false;

        for ( int i = 0; i < _objectPotionButtons.Length; ++i )
        {
            _objectPotionButtons[ i ].GetComponent< Renderer >().enabled = false;
        }
    }

    /// <summary>
    /// Needs a GuiController on the same object, registers this controller with it, and routes each
    /// button's pointer events to its handler. The potion loop indexes _buttonsPotion by the array
    /// length, which matches because Awake filled it from that array.
    /// </summary>
    private void SetupHud()
    {
        _guiController = gameObject.GetComponent< GuiController >();
        _guiController.SetInputInterface( this );

        _buttonLeft.AddInputDelegate( onDodgeLeft );
        _buttonRight.AddInputDelegate( onDodgeRight );
        _buttonBlock.AddInputDelegate( onBlock );
        _buttonSpecialAttack.AddInputDelegate( onSpecialAttack );
        _buttonPause.AddInputDelegate( onPause );
        _buttonSkip.AddInputDelegate( onSkip );

        RemoveButtonsRenders();

        _buttonPotionMenu.AddInputDelegate( onPotionMenu );

        for ( int i = 0; i < _objectPotionButtons.Length; i++ )
        {
            ( (UIButton) _buttonsPotion[ i ] ).AddInputDelegate( onPotionUse );
        }
    }

	void Start()
    {
        // Setup HUD
        SetupHud();
    }

    /// <summary>
    /// Resets only pause permission; the queue and touch state are left as they are.
    /// </summary>
    public void Restart()
    {
        _canPause = true;
    }

    /// <summary>
    /// Looks the component up again instead of returning the cached _guiController, so it works
    /// before Start has run.
    /// </summary>
    public GuiController getGuiController()
    {
        return GetComponent<GuiController>();
    }

    /// <summary>
    /// Linear scan; the button handlers use it so each type is queued at most once per touch.
    /// </summary>
    private bool containsInput(PossibleInputs input)
    {
        for(int i = 0; i < _inputsPressed.Count; ++i)
        {
            if(((InputInfo)_inputsPressed[i]).inputType == input)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Leaves _isInsideButton true only when the pointer's hit collider belongs to currentButton;
    /// no collider, or another one, sets it false.
    /// </summary>
    public void checkInsideButton(UIButton currentButton, ref POINTER_INFO inf)
    {
        _isInsideButton = true;

        if(inf.hitInfo.collider == null || inf.hitInfo.collider.gameObject != currentButton.gameObject)
        {
            _isInsideButton = false;
        }
    }
  
    /// <summary>
    /// Ignored while the dodge component is Inactive. On a tap it calls the dodge at once with
    /// (true, true), then queues it so ProcessInput can repeat the press with (true, false) and
    /// clearInput can send the release.
    /// </summary>
    public void onDodgeLeft(ref POINTER_INFO inf)
    {
        if(_guiController.GetDodgeComponentState(CombatEnums.DodgeDirection.Left) != GUISubComponentWrapper.ComponentState.Inactive)
        {
            checkInsideButton(_buttonLeft, ref inf);
            if(inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
            {
                playerInterface.HandleDodge(CombatEnums.DodgeDirection.Left, true, true);
            }
            if(!containsInput(InputController.PossibleInputs.DodgeLeft) && inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
            {
                _buttonPressed = true;
                _inputsPressed.Add(new InputInfo(InputController.PossibleInputs.DodgeLeft));
            }
        }
    }

    /// <summary>
    /// Same flow as onDodgeLeft, for the right direction.
    /// </summary>
    public void onDodgeRight(ref POINTER_INFO inf)
    {
        if(_guiController.GetDodgeComponentState(CombatEnums.DodgeDirection.Right) != GUISubComponentWrapper.ComponentState.Inactive)
        {
            checkInsideButton(_buttonRight, ref inf);
            if(inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
            {
                playerInterface.HandleDodge(CombatEnums.DodgeDirection.Right, true, true);
            }
            if(!containsInput(InputController.PossibleInputs.DodgeRight) && inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
            {
                _buttonPressed = true;
                _inputsPressed.Add(new InputInfo(InputController.PossibleInputs.DodgeRight));
            }
        }
    }

    /// <summary>
    /// Only queues the block; the press and the release reach the player from ProcessInput and
    /// clearInput.
    /// </summary>
    public void onBlock(ref POINTER_INFO inf)
    {
        if(_guiController.GetBlockComponentState() != GUISubComponentWrapper.ComponentState.Inactive)
        {
            checkInsideButton(_buttonBlock, ref inf);
            if(!containsInput(InputController.PossibleInputs.Block) && inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
            {
                _buttonPressed = true;
                _inputsPressed.Add(new InputInfo(InputController.PossibleInputs.Block));
            }
        }
    }

    public void onSpecialAttack(ref POINTER_INFO inf)
    {
        if(_guiController.GetSpecialAttackComponentState() != GUISubComponentWrapper.ComponentState.Inactive)
        {
            checkInsideButton(_buttonSpecialAttack, ref inf);
            if(!containsInput(InputController.PossibleInputs.SpecialAttack) && inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
            {
                _buttonPressed = true;
                _inputsPressed.Add(new InputInfo(InputController.PossibleInputs.SpecialAttack));
            }
        }
    }

    private bool _canPause = true;
    public bool CanPause
    {
        get { return _canPause; }
        set { _canPause = value; }
    }

    public void onPause(ref POINTER_INFO inf)
    {
        if( _guiController.GetPauseComponentState() != GUISubComponentWrapper.ComponentState.Inactive )
        {
            // EventPauseButtonPressed fires on any tap while the pause component is active, even
            // when _canPause is false; only the queued entry that calls _pauseFunction depends on
            // _canPause.
            if ( inf.evt == POINTER_INFO.INPUT_EVENT.TAP && EventPauseButtonPressed != null )
            {
                if (EventPauseButtonPressed != null)
                    EventPauseButtonPressed( );
            }

            if( _canPause )
            {
                checkInsideButton( _buttonPause, ref inf );

                if( !containsInput( InputController.PossibleInputs.Pause ) && inf.evt == POINTER_INFO.INPUT_EVENT.TAP )
                {
                    _buttonPressed = true;
                    // Clearing _handledPause lets this new entry trigger _pauseFunction once.
                    _handledPause = false;
                    _inputsPressed.Add( new InputInfo( InputController.PossibleInputs.Pause ) );
                }
            }
        }
    }


    /// <summary>
    /// Unlike the combat buttons, this runs without checking any GUI component state.
    /// </summary>
    public void onSkip(ref POINTER_INFO inf)
    {
        checkInsideButton(_buttonSkip, ref inf);
        if(!containsInput(InputController.PossibleInputs.Skip) && inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            _buttonPressed = true;
            _inputsPressed.Add(new InputInfo(InputController.PossibleInputs.Skip));
        }
    }

    /// <summary>
    /// Queues a request to raise the potion panel, which ProcessInput turns into RaisingPanel on
    /// EventHandlePotionMenu, and plays the button sound when one is assigned.
    /// </summary>
    public void onPotionMenu( ref POINTER_INFO inf )
    {
        checkInsideButton( _buttonSkip, ref inf );

        if ( !containsInput( InputController.PossibleInputs.PotionMenu ) && ( inf.evt == POINTER_INFO.INPUT_EVENT.TAP ) )
        {
            _buttonPressed = true;
            _inputsPressed.Add( new InputInfo( InputController.PossibleInputs.PotionMenu ) );

            if ( _potionButtonSfx != null )
                SoundManager.Instance.PlaySoundEffect( _potionButtonSfx );
        }
    }
    
    /// <summary>
    /// Reads only the first touch: Began resets per-touch state, Moved may add a swipe, Ended or
    /// Canceled finishes the touch; ProcessInput then runs every frame regardless.
    /// </summary>
    public void Update()
    {
        // Skipping timeScale 0 freezes the timer while paused and avoids dividing by zero. For
        // example, a deltaTime of 0.008 at timeScale 0.5 adds 0.016.
        if ( _buttonPressed && Time.timeScale > 0 )
            _buttonPressMicroTimmer += Time.deltaTime/Time.timeScale;

        if ( Input.touches.Length > 0 )
        {
            if ( Input.GetTouch( 0 ).phase == TouchPhase.Began )
            {
                _buttonPressMicroTimmer = 0f;
                _swipeHappened = false;
                _inputDown = true;

                _touchStartPosition.x = Input.GetTouch( 0 ).position.x;
                _touchStartPosition.y = Input.GetTouch( 0 ).position.y;
                _touchStartPosition.z = 0f;

                // Every new touch asks the potion menu to lower.
                if ( EventHandlePotionMenu != null )
                    EventHandlePotionMenu( PotionMenuController.PotionMenuState.LoweringPanel );

                _isInsideButton = false;
            }
        }

        // Once setGestureData sets _swipeHappened, no further swipe is recognised for this touch.
        if ( Input.touches.Length > 0 && Input.GetTouch( 0 ).phase == TouchPhase.Moved && _inputDown && !_swipeHappened && Gesture.Recognize( _touchStartPosition, Input.GetTouch( 0 ).position, _minimumGestureAmplitude, out _gestureData ) )
            setGestureData( _gestureData );

        if ( Input.touches.Length > 0 )
        {
            if ( Input.GetTouch( 0 ).phase == TouchPhase.Ended || Input.GetTouch( 0 ).phase == TouchPhase.Canceled )
            {
                _touchEndPosition.x = Input.GetTouch( 0 ).position.x;
                _touchEndPosition.y = Input.GetTouch( 0 ).position.y;
                _touchEndPosition.z = 0f;

                Vector3 touchDelta = _touchEndPosition - _touchStartPosition;
                // A near-stationary release counts as a tap. Pushing the timer past _buttonDelay
                // and passing true lets queued buttons be sent even if the delay has not passed
                // yet.
                if ( touchDelta.sqrMagnitude < _touchMovementThresholdDevice * _touchMovementThresholdDevice )
                {
                    _buttonPressMicroTimmer = _buttonDelay + 1f;
                    ProcessInput( true );
                }

                // Must come after the dispatch above, so release calls and potion use follow the
                // press.
                clearInput();
                _inputDown = false;
                _buttonPressed = false;
            }
        }

        // After a release the queue is empty and _inputDown is false, so this call does nothing in
        // that frame.
        ProcessInput( false );
    }
    
    /**
    * @brief Processes a potion button being touched
    */
    public void onPotionUse( ref POINTER_INFO inf )
    {
        checkInsideButton( _buttonSkip, ref inf );

        // Potions are only queued here; ProcessInput has no case for them, so they reach the
        // player through clearInput when the touch ends.
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            /* Only use the potions when the panel is up */
            PotionMenuController.PotionMenuState currentState = _guiController.GetPotionMenuController.CurrentState;
        	if (currentState == PotionMenuController.PotionMenuState.PanelUp || currentState == PotionMenuController.PotionMenuState.LockedUp)
            {
                _buttonPressed = true;

                /* Find which of the potion buttons we pressed */
				for (int i = 0 ; i < _objectPotionButtons.Length; ++i)
				{
					// The button's index selects the potion: 0 is health, 1 attack power, 2
					// stamina. Further buttons queue nothing, so the inspector order must match.
					if (_objectPotionButtons[i].gameObject.Equals(inf.hitInfo.collider.gameObject) )
					{
						/* Health */
						if (i == 0)
						{
							_inputsPressed.Add ( new InputInfo(InputController.PossibleInputs.HealthPotion) );
						}
						/* Power attack */
						else if (i == 1)
						{
							_inputsPressed.Add ( new InputInfo(InputController.PossibleInputs.PowerAttackBuffPotion) );
						}
						/* Defence (Stamina) */
						else if (i == 2)
						{
							_inputsPressed.Add ( new InputInfo(InputController.PossibleInputs.StaminaBuffPotion) );
						}
					}
				}
			}
		}
	}

    /// <summary>
    /// Replaces any earlier handler rather than adding to it.
    /// </summary>
    public void registerPauseEvent( pauseDelegate pause )
    {
        _pauseFunction = pause;
    }
    public void registerSkipStageEvent(skipDelegate skip)
    {
        EventSkipFunction = skip;
    }
    
    /// <summary>
    /// Sends the release for each dodge and block entry, calls skip and applies queued potions,
    /// then empties the queue. A Skip entry calls EventSkipFunction with no null check, so a skip
    /// handler must be registered first.
    /// </summary>
    public void clearInput()
    {
		for(int i = 0 ; i < _inputsPressed.Count; ++i)
		{
			switch(((InputInfo)_inputsPressed[i]).inputType)
			{
				case PossibleInputs.DodgeLeft:
					playerInterface.HandleDodge(CombatEnums.DodgeDirection.Left, false, false);
					break;
				case PossibleInputs.DodgeRight:
					playerInterface.HandleDodge(CombatEnums.DodgeDirection.Right, false, false);
					break;
				case PossibleInputs.Block:
					playerInterface.HandleBlock(false);
					break;
				case PossibleInputs.Skip:
					EventSkipFunction();
					break;
				case PossibleInputs.HealthPotion:
					playerInterface.HandlePotion(ItemPotion.PotionType.Health);
					break;
				case PossibleInputs.PowerAttackBuffPotion:
					playerInterface.HandlePotion(ItemPotion.PotionType.AttackPowerBuff);
					break;
				case PossibleInputs.StaminaBuffPotion:
					playerInterface.HandlePotion(ItemPotion.PotionType.StaminaBuff);
					break;
				default:
				    break;
			}
		}
		_inputsPressed.Clear();
    }
    
	/// <summary>
	/// Acts only during a touch that has queued a button or a swipe. Only Scratch marks itself
	/// handled here, so a held button entry is sent again every frame once its rule passes, unless
	/// handledInput marks it.
	/// </summary>
	private void ProcessInput(bool ignoreTimmerRule)
  	{  
        /* Process button stuff */
     
        // Only manage inputs if buttons are pressed                    
        if (_inputDown)
        {
            if (_buttonPressed || _swipeHappened)
            {
                for (int i = 0; i < _inputsPressed.Count; ++i)
                {
                    InputController.InputInfo info = (InputController.InputInfo) _inputsPressed[i];
                    if (!info.inputHandled && inputRuleResolver(info.inputType, ignoreTimmerRule))
                    {
						// Marking Scratch before the switch means the gesture reaches the player
						// once per touch.
						if(info.inputType == InputController.PossibleInputs.Scratch)                        
						{
							info.inputHandled = true;
							_inputsPressed[i] = info;
						}
						
                        switch (info.inputType)
                        {
                            case PossibleInputs.DodgeLeft:
                                playerInterface.HandleDodge(CombatEnums.DodgeDirection.Left, true, false);
                                break;
                            case PossibleInputs.DodgeRight:
                                playerInterface.HandleDodge(CombatEnums.DodgeDirection.Right, true, false);
                                break;
                            case PossibleInputs.Block:
                                playerInterface.HandleBlock(true);
                                break;
                            case PossibleInputs.SpecialAttack:
                                playerInterface.HandleSpecialAttack();
                                break;
                            case PossibleInputs.Scratch:
                                playerInterface.HandleGesture(_gestureData);
                                break;
                            case PossibleInputs.Pause:
                                // Also needs the GUI to be visible; _handledPause keeps this to
                                // one pause call per press.
                                if (!_handledPause && _guiController.GetVisible())
                                {
                                    _handledPause = true;
                                    _pauseFunction();
                                }
                                break;
                            case PossibleInputs.Skip:
                                EventSkipFunction();
                                break;
                            case PossibleInputs.PotionMenu:
                                EventHandlePotionMenu(PotionMenuController.PotionMenuState.RaisingPanel);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
		}
	}

    /// <summary>
    /// Lets other code stop entries of this type from being sent again by ProcessInput; it marks
    /// every queued entry of that type.
    /// </summary>
    public void handledInput(PossibleInputs input)
    {
        for (int i = 0; i < _inputsPressed.Count; ++i)
        {
            InputController.InputInfo info = (InputController.InputInfo)_inputsPressed[i];
            if (info.inputType == input)
            {
                info.inputHandled = true;
                _inputsPressed[i] = info;
            }
        }
    } 

    /// <summary>
    /// Decides whether a queued entry may be sent now. Button and potion entries pass once the
    /// timer exceeds _buttonDelay or ignoreTimmerRule is set; for example, a timer of 0.03 against
    /// a delay of 0.025 passes.
    /// </summary>
    private bool inputRuleResolver(PossibleInputs inputType, bool ignoreTimmerRule)
    {
        bool result = false;

        switch (inputType)
        {
            case PossibleInputs.DodgeLeft:
            case PossibleInputs.DodgeRight:
            case PossibleInputs.Block:
            case PossibleInputs.SpecialAttack:
            case PossibleInputs.Pause:
            case PossibleInputs.PotionMenu:
            case PossibleInputs.HealthPotion:
            case PossibleInputs.PowerAttackBuffPotion:
            case PossibleInputs.StaminaBuffPotion:
                if(_swipeHappened && _isInsideButton)
                {
                    result = false;
                }


                if (_buttonPressMicroTimmer > _buttonDelay || ignoreTimmerRule)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                break;
            case PossibleInputs.Scratch:
                // A swipe counts as a scratch only if it did not end on a button and the
                // second-to-last queued entry is not a pause or dodge. With fewer than two entries
                // the previous type stays None and the check passes.
                if (_swipeHappened && !_isInsideButton)
                {
                    PossibleInputs previousTouch = PossibleInputs.None;

                    if (_inputsPressed.Count > 1)
                    {
                        previousTouch = ((InputInfo)_inputsPressed[_inputsPressed.Count - 2]).inputType;
                    }

                    if (previousTouch != PossibleInputs.Pause && previousTouch != PossibleInputs.DodgeLeft && previousTouch != PossibleInputs.DodgeRight)
                    {
                        result = true;
                    }
                }
                break;
			default:
				break;
                        
        }
        
        return result;
    }

    /// <summary>
    /// Called from Update when a gesture is recognised; it stores the data that ProcessInput passes
    /// to HandleGesture and queues Scratch.
    /// </summary>
    public void setGestureData(Gesture.GestureData data)
    {
        _swipeHappened = true;
        _gestureData = data;
        _inputsPressed.Add(new InputInfo(InputController.PossibleInputs.Scratch));        
    }

    /// <summary>
    /// This method and those after it have empty bodies, so calling them has no effect.
    /// </summary>
    public void buttonPressed(CombatEnums.Buttons buttonType)
    {
    }

    public void buttonReleased()
    {
    }

    public void StaminaChangedHandler(float curStamina, float maxStamina)
    {
    }

    public void EnableButtons(bool enable)
    {
    }

    public void EnableDodge(CombatEnums.DodgeDirection direction, bool enable)
    {       
    }

    public void EnableBlock(bool enable)
    {
    }

    public void DodgePressed(CombatEnums.DodgeDirection direction, bool pressed)
    {
    }

    public void BlockPressed(bool pressed)
    {
    }

    public void BlockDamage()
    {
    }    
}
