using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Class responsible for instantiating and controlling basic combat GUI components
/// </summary>
public class GuiController : MonoBehaviour
{
    // constants
    private const int _potionMax = 99;
    private const string _potionMaxString = "  99+";
    
    //component instances
    public PackedSprite _objectLeftButton;
    public PackedSprite _objectRightButton;
    public PackedSprite _objectBlockButton;
    public PackedSprite _objectPauseButton;
    public GameObject _objectSkipButton;
    public UIProgressBar _objectsQteArrow;
    private bool _isQtePaused;
	public PackedSprite _objectPotionMenuButton;
    public GameObject _objectPotionMenuPanel;
    public GameObject[] _objectPotionButtons;
    public GameObject _playerLifeBarGroup;
    public GameObject _enemyLifeBarGroup;
    public GameObject _staminaLifeBarGroup;
    public GameObject _attackPowerIconObject;
    public GameObject _staminaIconObject;
    public GameObject[] _perkSlots;
    public PackedSprite _cinematicsStripTop;
    public PackedSprite _cinematicsStrioBottom;
    public GameObject _specialAttackGroup;

    /// <summary>
    /// The percentage where the icon should start bouncing
    /// </summary>
    public float _iconBouncePercentageStart = 0.7f;
    /// <summary>
    /// The setter only stores the value. It is copied into both BounceAlpha components once, in
    /// SetBuffIcons during Awake, so later changes do not reach icons that are already set up.
    /// </summary>
    public float IconBouncePercentageStart
    {
        get { return _iconBouncePercentageStart; }
        set { _iconBouncePercentageStart = value; }
    }

    private ArrayList _perkFrames;

    private GUIComponent _cinematicGUIComponent;
    private GUIComponent _leftArrowGUIComponent;
    private GUIComponent _rightArrowGUIComponent;
    private GUIComponent _blockGUIComponent;
    private GUIComponent _specialAttackGUIComponent;
    private GUIComponent _enemyLifeBarGUIComponent;
    private GUIComponent _playerLifeBarGUIComponent;
    private GUIComponent _playerAttackPowerBuffIcon;
    private GUIComponent _playerStaminaBuffIcon;
    private GUIComponent _pauseGUIComponent;
    private GUIComponent _potionButtonGUIComponent;
    private GUIComponent _healthPotionGUIComponent;
    private GUIComponent _staminaPotionGUIComponent;
    private GUIComponent _attackPotionGUIComponent;

    /// <summary>
    /// Enable, EnableType and SetVisible walk this list in creation order. Only components made
    /// through CreateNewComponent are in it.
    /// </summary>
    ArrayList _allGUIComponents;

    private PotionMenuController _potionMenuController;
    private ShieldButtonController _shieldButtonController;

    private BounceAlpha _attackPowerBounce;
    private BounceAlpha _staminaBounce;

    public PotionMenuController GetPotionMenuController
    {
        get
        {
            return _potionMenuController;
        }
    }

    private SpecialAttackButtonController _specialAttackController;

    private bool _tutorialOngoing = false;
	
	private bool _potionTutorial = false;
    public bool IsPotionTutorial
    {
        get { return _potionTutorial; }
        set { _potionTutorial = value; }
    }

    public bool IsTutorialOngoing
    {
        get { return _tutorialOngoing; }
        set { _tutorialOngoing = value; }
    }

    private ArrayList _buttonsPotion;

    public enum GUIUpdateType
    {
        GuiVisible,
        GuiInvisible,
        FullHealth,
        HealthPotionBarChange,
        StaminaBuff,
        AttackPowerBuff,
        PotionActive,
        PotionInactive,
        PotionVisible,
        PotionInvisible,
        PotionPressedButton,
        PotionAmount,
        PotionTimmer
    }

    #region Variables

    /// <summary>
    /// The class whose functions will be used to handle the input
    /// </summary>
    private IInputInterface _inputInterface;

    /// <summary>
    /// Variable used to show if the player's stamina has run out
    /// </summary>
    private bool _staminaOut;

    /// <summary>
    /// Variable used to show if the player is in a qte
    /// </summary>
    private bool _qteOngoing;

    /// <summary>
    /// A reference to the item controller
    /// </summary>
    private PlayerInventory _playerInventory;

    #endregion

    #region Setup Functions

    /// <summary>
    /// Creates a new component and adds it to the list of all components
    /// </summary>
    /// <param name="component"></param>
    private void CreateNewComponent(ref GUIComponent component)
    {
        // The ref parameter puts the new instance straight into the caller's field. The same
        // instance is added to the list, so both refer to one object.
        component = new GUIComponent();
        _allGUIComponents.Add(component);
    }

    /// <summary>
    /// Initializes all the class variables and components
    /// </summary>
    public void Awake()
    {
        // Both lists are created before anything else, because every setup call below adds
        // sprites, texts, bars or panels into components that already exist.
        _allGUIComponents = new ArrayList();
        _perkFrames = new ArrayList();

        #region UI Component Initialization

        // All fourteen components are created and listed here, before any Set... call fills them.
        // A component built any other way would be skipped by Enable, EnableType and SetVisible.
        CreateNewComponent(ref _cinematicGUIComponent);
        CreateNewComponent(ref _leftArrowGUIComponent);
        CreateNewComponent(ref _rightArrowGUIComponent);
        CreateNewComponent(ref _blockGUIComponent);
        CreateNewComponent(ref _specialAttackGUIComponent);
        CreateNewComponent(ref _enemyLifeBarGUIComponent);
        CreateNewComponent(ref _playerLifeBarGUIComponent);
        CreateNewComponent(ref _playerAttackPowerBuffIcon);
        CreateNewComponent(ref _playerStaminaBuffIcon);
        CreateNewComponent(ref _pauseGUIComponent);
        CreateNewComponent(ref _potionButtonGUIComponent);
        CreateNewComponent(ref _healthPotionGUIComponent);
        CreateNewComponent(ref _staminaPotionGUIComponent);
        CreateNewComponent(ref _attackPotionGUIComponent);

        #endregion

        // The shield controller receives the block component here. Block press, release, damage
        // and stamina-out states are then changed through this controller.
        _shieldButtonController = _objectBlockButton.GetComponent<ShieldButtonController>();
        _shieldButtonController.ShieldGuiComponent = _blockGUIComponent;

        // The stamina bar's first filled layer joins the block component before the block button
        // does. The block component then holds the Buffed/Unbuffed fill sprite as well as the
        // button sprite.
        SetStaminaShieldProgressBar(_staminaLifeBarGroup.GetComponentInChildren<LifeBar>());

        SetButton(_objectLeftButton, CombatEnums.Buttons.Left);
        SetButton(_objectRightButton, CombatEnums.Buttons.Right);
        SetButton(_objectBlockButton, CombatEnums.Buttons.Block);
        SetButton(_objectPauseButton, CombatEnums.Buttons.Pause);
        // The skip button must carry a SpriteText. It becomes the only text object of the
        // cinematic component, which SetSkipVisible toggles by element type.
        SetSkipButton(_objectSkipButton.GetComponent<SpriteText>());
        SetSpecialAttackButton(_specialAttackGroup);
        SetPotionMenuButton(_objectPotionMenuButton);
        // _objectPotionButtons needs at least three entries, in the order health, attack power,
        // stamina.
        SetPotionButton(_objectPotionButtons[0],ItemPotion.PotionType.Health);
        SetPotionButton(_objectPotionButtons[1],ItemPotion.PotionType.AttackPowerBuff);
        SetPotionButton(_objectPotionButtons[2],ItemPotion.PotionType.StaminaBuff);
        SetPlayerLifeBar(_playerLifeBarGroup);
        SetEnemyLifeBar(_enemyLifeBarGroup);
        SetStaminaBar(_staminaLifeBarGroup.GetComponentInChildren<LifeBar>(), _staminaLifeBarGroup.GetComponentInChildren<SpriteText>());
        SetBuffIcons(_attackPowerIconObject, _staminaIconObject);
        SetQteArrows();
        SetCinematicsStrip(_cinematicsStripTop.GetComponent<UIPanel>(), _cinematicsStrioBottom.GetComponent<UIPanel>());
	    // These two controllers are looked up last, so no setup call above may use them.
	    // HandlePotionMenu, SetActiveSpecialAttack and EnableButtons need Awake to have finished.
	    _potionMenuController = _objectPotionMenuPanel.GetComponent<PotionMenuController>();
        _specialAttackController = _specialAttackGroup.GetComponent<SpecialAttackButtonController>();
    }


    private void Start()
    {
    }

    #endregion

    #region Helper Functions

    /// <summary>
    /// Defines if a packed sprite animation is still playing
    /// (since each packed sprite has a single animation at a time, it is simpler
    /// for it to be bool)
    /// </summary>
    /// <param name="curPackedSprite">The packed sprite animation to check the value for</param>
    /// <returns>True if the animation was playing false otherwise</returns>
    private bool IsPlayingAnim(PackedSprite curPackedSprite)
    {
        // A sprite counts as playing whenever it reports any current animation.
        UVAnimation animation = curPackedSprite.GetCurAnim();
        if (animation != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Makes the item panel start its lower animation
    /// </summary>
    public void RestartPotionMenu()
    {
        // The button is hidden and its Visible flag is cleared in the same call. HandlePotionMenu
        // will not raise the panel again until the button renders and is Active.
        SetGUIComponentVisibility(ref _potionButtonGUIComponent, false, false);
        _potionMenuController.ForceState(PotionMenuController.PotionMenuState.PanelDown);
    }

    /// <summary>
    /// Resets all variables and components to default state
    /// </summary>
    public void Restart()
    {
        // Releasing both dodges and the block reports DodgeLeft, DodgeRight and Block as handled,
        // so SetInputInterface must be called before Restart. The dodge reports are skipped while
        // a tutorial is ongoing.
        DodgePressed(CombatEnums.DodgeDirection.Left, false);
        DodgePressed(CombatEnums.DodgeDirection.Right, false);
        BlockStaminaOut(false);
        BlockPressed(false);
        RestartPotionMenu();
        // Everything is set Active before being hidden. Each component then comes back in its
        // Active state the next time it is shown.
        Enable(true);
        // SetVisible(false) hides all renders but keeps each Visible flag. SetLogicallyVisible
        // then overwrites the flags of the combat components.
        SetVisible(false);
        SetLogicallyVisible(false);
        SetCinematicsStripVisibility(false);
        
        // Called with false, this leaves the pause button and both life bars Active and resumes an
        // ongoing QTE.
        TogglePause(false);
    }

    #endregion

    #region GUI Setup

    /// <summary>
    /// Insert all the needed elements into the GUIComponent
    /// </summary>
    /// <param name="bar"></param>
    public void SetStaminaShieldProgressBar(LifeBar bar)
    {
        UIProgressBar progress = bar.GetComponent<UIProgressBar>();
        // The first filled layer must be a PackedSprite, or the cast throws. Its "buffed" and
        // "normal" animations back the Buffed and Unbuffed states that BuffStaminaBar requests.
        PackedSprite sprite = (PackedSprite)progress.filledLayers[0];

        _blockGUIComponent.AddSpriteObject(sprite);
        _blockGUIComponent.AddStateToImage(sprite, GUISubComponentWrapper.ComponentState.Buffed, "buffed");
        _blockGUIComponent.AddStateToImage(sprite, GUISubComponentWrapper.ComponentState.Unbuffed, "normal");
    }

    /// <summary>
    /// Prepares the skip button for GUI management
    /// </summary>
    /// <param name="text"></param>
    public void SetSkipButton(SpriteText text)
    {
        _cinematicGUIComponent.AddTextObject(text);
    }


    
	/// <summary>
    /// Prepares a especific combat button for GUI toggles
    /// </summary>
    /// <param name="buttonToSet">The button to be formated</param>
    /// <param name="buttonType">The type of the button to be formated</param>
    public void SetButton(PackedSprite buttonToSet, CombatEnums.Buttons buttonType)
    {
        // Each case registers the animation name that the component plays for each state. Only the
        // states listed here have an image on that button.
        switch (buttonType)
        {
            case CombatEnums.Buttons.Left:

                //*** setup the component
                _leftArrowGUIComponent.AddSpriteObject(buttonToSet);
                _leftArrowGUIComponent.AddStateToImage(buttonToSet, GUISubComponentWrapper.ComponentState.Active, "Active");
                _leftArrowGUIComponent.AddStateToImage(buttonToSet, GUISubComponentWrapper.ComponentState.Pressed, "Pressed");
                _leftArrowGUIComponent.AddStateToImage(buttonToSet, GUISubComponentWrapper.ComponentState.Inactive, "Disabled");
                break;


            case CombatEnums.Buttons.Right:

                //*** setup the component
                _rightArrowGUIComponent.AddSpriteObject(buttonToSet);
                _rightArrowGUIComponent.AddStateToImage(buttonToSet, GUISubComponentWrapper.ComponentState.Active, "Active");
                _rightArrowGUIComponent.AddStateToImage(buttonToSet, GUISubComponentWrapper.ComponentState.Pressed, "Pressed");
                _rightArrowGUIComponent.AddStateToImage(buttonToSet, GUISubComponentWrapper.ComponentState.Inactive, "Disabled");
                break;


            case CombatEnums.Buttons.Block:

                //*** setup the component
                _blockGUIComponent.AddSpriteObject(buttonToSet);
                _blockGUIComponent.AddStateToImage(buttonToSet, GUISubComponentWrapper.ComponentState.Pressed, "Pressed");
                _blockGUIComponent.AddStateToImage(buttonToSet, GUISubComponentWrapper.ComponentState.ActionInProgress, "BlockInProgress");
                _blockGUIComponent.AddStateToImage(buttonToSet, GUISubComponentWrapper.ComponentState.TemporarelyBlocked, "StaminaOut");
                _blockGUIComponent.AddStateToImage(buttonToSet, GUISubComponentWrapper.ComponentState.Active, "Active");
                _blockGUIComponent.AddStateToImage(buttonToSet, GUISubComponentWrapper.ComponentState.Inactive, "Disabled");
                break;

            case CombatEnums.Buttons.Pause:

                //*** setup the component
                _pauseGUIComponent.AddSpriteObject(buttonToSet);
                _pauseGUIComponent.AddStateToImage(buttonToSet, GUISubComponentWrapper.ComponentState.Pressed, "Over");
                _pauseGUIComponent.AddStateToImage(buttonToSet, GUISubComponentWrapper.ComponentState.Active, "Pause");
                break;
        }
    }

    /// <summary>
    /// Prepares the potion menu button for GUI toggles
    /// </summary>
    /// <param name="buttonToSet">The button to be formated</param>
    public void SetPotionMenuButton(PackedSprite buttonToSet)
    {
        _potionButtonGUIComponent.AddSpriteObject(buttonToSet);
        _potionButtonGUIComponent.AddStateToImage(buttonToSet, GUISubComponentWrapper.ComponentState.Active, "active");
        _potionButtonGUIComponent.AddStateToImage(buttonToSet, GUISubComponentWrapper.ComponentState.Inactive, "deactive");
    }

	/// <summary>
	/// Prepares a potion button for GUI toggles
	/// </summary>
	/// <param name="buttonToSet">The button to be formated</param>
	/// <param name="type">The type of the potion of the button</param>
	public void SetPotionButton(GameObject buttonToSet, ItemPotion.PotionType type)
	{
        // Children are gathered recursively. Every nested sprite gets the same "active"/"deactive"
        // pair, and every nested bar is driven together by UpdatePotionTimer.
        PackedSprite[] controlledPackedSprite = buttonToSet.GetComponentsInChildren<PackedSprite>();
        UIProgressBar[] controlledBars = buttonToSet.GetComponentsInChildren<UIProgressBar>();
        SpriteText[] controlledSpriteText = buttonToSet.GetComponentsInChildren<SpriteText>();

        GUIComponent componentToSet = null;

        switch (type)
        {
            case ItemPotion.PotionType.Health:
                componentToSet = _healthPotionGUIComponent;
                break;

            case ItemPotion.PotionType.AttackPowerBuff:
                componentToSet = _attackPotionGUIComponent;
                break;

            case ItemPotion.PotionType.StaminaBuff:
                componentToSet = _staminaPotionGUIComponent;
                break;

            // Only the three listed types map to a component. For any other type componentToSet
            // stays null, and the first loop throws if the button has a sprite.
            default:
                break;
        }

        for (int i = 0; i < controlledPackedSprite.Length; ++i)
        {
            componentToSet.AddSpriteObject(controlledPackedSprite[i]);
            componentToSet.AddStateToImage(controlledPackedSprite[i], GUISubComponentWrapper.ComponentState.Active, "active");
            componentToSet.AddStateToImage(controlledPackedSprite[i], GUISubComponentWrapper.ComponentState.Inactive, "deactive");
        }

        for (int i = 0; i < controlledSpriteText.Length; ++i)
        {
            componentToSet.AddTextObject(controlledSpriteText[i]);
        }

        for (int i = 0; i < controlledBars.Length; ++i)
        {
            componentToSet.AddProgressBarObject(controlledBars[i]);
        }
	}
	
	/// <summary>
    /// Prepares the special attack button group for GUI toggles
    /// </summary>
    /// <param name="groupOfSpeciaAttack">The group holding the special attack button</param>
    public void SetSpecialAttackButton(GameObject groupOfSpeciaAttack)
    {
        // GetComponentInChildren registers only the first bar and the first text found in the
        // group.
        _specialAttackGUIComponent.AddProgressBarObject(groupOfSpeciaAttack.GetComponentInChildren<UIProgressBar>());
        _specialAttackGUIComponent.AddTextObject(groupOfSpeciaAttack.GetComponentInChildren<SpriteText>());

        PackedSprite[] controlledPackedSprite = groupOfSpeciaAttack.GetComponentsInChildren<PackedSprite>();

        for (int i = 0; i < controlledPackedSprite.Length; ++i)
        {
            _specialAttackGUIComponent.AddSpriteObject(controlledPackedSprite[i]);
            // Sprites without an "enable" or "disable" animation are still added, just without an
            // image for that state.
            if (controlledPackedSprite[i].GetAnim("enable") != null)
                _specialAttackGUIComponent.AddStateToImage(controlledPackedSprite[i], GUISubComponentWrapper.ComponentState.Active, "enable");
            
            if (controlledPackedSprite[i].GetAnim("disable") != null)
                _specialAttackGUIComponent.AddStateToImage(controlledPackedSprite[i], GUISubComponentWrapper.ComponentState.Inactive, "disable");
             
        }
    }
    /// <summary>
    /// Prepares the player life bar for GUI references
    /// </summary>
    /// <param name="barGroup"></param>
    public void SetPlayerLifeBar(GameObject barGroup)
    {
        // Everything under the group is registered, so SetText, ChangeLifeBar and state changes on
        // the component reach all of it. Perk frames and icons added later land in this same
        // component.
        PackedSprite[] controlledPackedSprite = barGroup.GetComponentsInChildren<PackedSprite>();

        for (int i = 0; i < controlledPackedSprite.Length; ++i)
        {
            _playerLifeBarGUIComponent.AddSpriteObject(controlledPackedSprite[i]);
        }

        UIProgressBar[] controlledBars = barGroup.GetComponentsInChildren<UIProgressBar>();

        for (int i = 0; i < controlledBars.Length; ++i)
        {
            _playerLifeBarGUIComponent.AddProgressBarObject(controlledBars[i]);
        }

        SpriteText[] controlledSpriteText = barGroup.GetComponentsInChildren<SpriteText>();

        for (int i = 0; i < controlledSpriteText.Length; ++i)
        {
            _playerLifeBarGUIComponent.AddTextObject(controlledSpriteText[i]);
        }

        LifeBar[] controlledLifeBar = barGroup.GetComponentsInChildren<LifeBar>();

        for (int i = 0; i < controlledLifeBar.Length; ++i)
        {
            _playerLifeBarGUIComponent.AddLifeBarObject(controlledLifeBar[i]);
        }
    }

    /// <summary>
    /// Prepares the perk icons for GUI management
    /// </summary>
    /// <param name="perkController">reference to the perk controller</param>
    public void SetPerkIcons(PerkController perkController)
    {
        //gets perk icons
        GameObject[] perkObjects = perkController.PerksOverlayController.GetActivePerkIcons();

        // _perkSlots needs at least as many entries as there are active perk icons; slot i
        // receives frame i.
        for (int i = 0; i < perkObjects.Length; i++)
        {
            // A frame is made even for a null icon entry, so that slot shows an empty frame.
            GameObject curPerkFrame = Instantiate(perkController.PerkCombatSlotFrame) as GameObject;
            _perkFrames.Add(curPerkFrame);
            curPerkFrame.transform.parent = _perkSlots[i].transform;
            curPerkFrame.transform.localPosition = Vector3.zero;

            // Frames and icons join the player life bar component, so they follow its visibility
            // and its Active/Inactive state, including TogglePause.
            _playerLifeBarGUIComponent.AddSpriteObject(curPerkFrame.GetComponent<PackedSprite>());

            if (perkObjects[i] != null)
            {
                GameObject curPerkIcon = Instantiate(perkObjects[i]) as GameObject;
                _playerLifeBarGUIComponent.AddSpriteObject(curPerkIcon.GetComponent<PackedSprite>());
                // The icon is parented under the frame's first child, so the frame prefab needs at
                // least one child. Destroying the frame later also destroys the icon.
                curPerkIcon.transform.parent = curPerkFrame.transform.GetChild(0).transform;
                curPerkIcon.transform.localPosition = Vector3.zero;
            }
        }
    }

    public void RemovePerkIcons(PerkController perkController)
    {
        for (int i = 0; i < _perkFrames.Count; i++)
        {
            // Destroy takes effect only after the current frame, so the sprite references held by
            // the player life bar component become null only then. CleanNullObjects runs as a
            // coroutine on this behaviour to drop them.
            Destroy((GameObject) _perkFrames[i]);
            _perkFrames[i] = null;
        }

        // Clearing the list lets a later SetPerkIcons start from empty.
        _perkFrames.Clear();

        StartCoroutine(_playerLifeBarGUIComponent.CleanNullObjects());
    }
	
	/// <summary>
    /// Prepares the buff icons for GUI management
    /// </summary>
    /// <param name="attackPowerIcon"></param>
    /// <param name="staminaIcon"></param>
    public void SetBuffIcons(GameObject attackPowerIcon, GameObject staminaIcon)
    {
        _playerAttackPowerBuffIcon.AddSpriteObject(attackPowerIcon.GetComponent<PackedSprite>());

        // Both icon objects must carry a BounceAlpha. The bounce start point is copied from the
        // inspector value at this moment.
        _attackPowerBounce = attackPowerIcon.GetComponent<BounceAlpha>();
        _attackPowerBounce.BounceStartPoint = _iconBouncePercentageStart;

        _playerStaminaBuffIcon.AddSpriteObject(staminaIcon.GetComponent<PackedSprite>());

        _staminaBounce = staminaIcon.GetComponent<BounceAlpha>();
        _staminaBounce.BounceStartPoint = _iconBouncePercentageStart;
    }

#region QTE Methods

    /// <summary>
    /// Gets the qte arrows and configures all the needed fields for the game to work
    /// </summary>
	public void SetQteArrows()
	{
        // The arrow starts hidden; StartPerfectBreakRandomQteSlash shows it again.
        _objectsQteArrow.gameObject.SetActiveRecursively(false);
	}

    /// <summary>
    /// Shows the qte arrow pointing to the given direction and fills it over the given time
    /// </summary>
    /// <param name="duration">The duration of the effect</param>
    /// <param name="direction">The direction the arrow points to</param>
    public void StartPerfectBreakRandomQteSlash(float duration, CombatEnums.Direction direction)
    {
        _objectsQteArrow.gameObject.SetActiveRecursively(true);

        // Angles are around the z axis, with Right as 0: UpRight 45, UpLeft 135, Left 180,
        // DownLeft 225 and DownRight -45 (the same as 315). Any other direction keeps the previous
        // rotation.
        if(direction == CombatEnums.Direction.UpLeft)
            _objectsQteArrow.transform.localEulerAngles = new Vector3(0, 0, 135);

        if (direction == CombatEnums.Direction.DownLeft)
            _objectsQteArrow.transform.localEulerAngles = new Vector3(0, 0, 225);

        if(direction == CombatEnums.Direction.Left)
            _objectsQteArrow.transform.localEulerAngles = new Vector3(0, 0, 180);

        if (direction == CombatEnums.Direction.UpRight)
            _objectsQteArrow.transform.localEulerAngles = new Vector3(0, 0, 45);

        if (direction == CombatEnums.Direction.DownRight)
            _objectsQteArrow.transform.localEulerAngles = new Vector3(0, 0, -45);

        if (direction == CombatEnums.Direction.Right)
            _objectsQteArrow.transform.localEulerAngles = Vector3.zero;
        
        // The fill is reset before the coroutine restarts, so each QTE starts empty.
        _objectsQteArrow.Value = 0;

        // StopCoroutine with a name only stops coroutines started with that name, so both calls
        // use the string form. Stopping first keeps two fills from running at once when a new QTE
        // starts before the last one ended.
        StopCoroutine("AnimateQteArrow");
        StartCoroutine("AnimateQteArrow", duration);

        // _qteOngoing lets TogglePause forward pause and resume to the arrow. _isQtePaused is not
        // reset here, so a QTE started while paused stays still until ResumePerfectBreakQte.
        _qteOngoing = true;
    }

    /// <summary>
    /// Fills the qte arrow over the given duration, halting while paused
    /// </summary>
    /// <param name="duration"></param>
    /// <returns></returns>
    protected IEnumerator AnimateQteArrow(float duration)
    {
        //fills the arrow completely over the given duration
        float moveSpeed = 1*(1/duration); 
        // moveSpeed is the fill per second. A duration of 2 gives 0.5, so the bar reaches 1 after
        // about 2 seconds of unpaused time (about 120 frames at 60 fps). The duration must be
        // positive: 0 gives an infinite speed that ends the fill on its first step.
        while (_objectsQteArrow.Value < 1)
        {
            // Paused frames still yield, so the coroutine stays alive and continues from the same
            // fill. Time.deltaTime follows Time.timeScale.
            if(!_isQtePaused)
                _objectsQteArrow.Value += Time.deltaTime*moveSpeed;
            yield return null;
        }
    }

    public void PausePerfectBreakQte()
    {
        _isQtePaused = true;
    }

    public void ResumePerfectBreakQte()
    {
        _isQtePaused = false;
    }

    public void EndPerfectBreakQte()
    {
        // This stops the fill, hides the arrow and clears _qteOngoing, so TogglePause stops
        // forwarding. The pause flag is left as it was.
        StopCoroutine("AnimateQteArrow");
        _objectsQteArrow.gameObject.SetActiveRecursively(false);
        _qteOngoing = false;
    }

#endregion


    /// <summary>
    /// Prepares a enemy life bar for GUI references
    /// </summary>
    /// <param name="barGroup"></param>
    public void SetEnemyLifeBar(GameObject barGroup)
    {
        PackedSprite[] controlledPackedSprite = barGroup.GetComponentsInChildren<PackedSprite>();

        for (int i = 0; i < controlledPackedSprite.Length; ++i)
        {
            _enemyLifeBarGUIComponent.AddSpriteObject(controlledPackedSprite[i]);
        }

        UIProgressBar[] controlledBars = barGroup.GetComponentsInChildren<UIProgressBar>();

        for (int i = 0; i < controlledBars.Length; ++i)
        {
            _enemyLifeBarGUIComponent.AddProgressBarObject(controlledBars[i]);
        }

        SpriteText[] controlledSpriteText = barGroup.GetComponentsInChildren<SpriteText>();

        for (int i = 0; i < controlledSpriteText.Length; ++i)
        {
            _enemyLifeBarGUIComponent.AddTextObject(controlledSpriteText[i]);
        }

        LifeBar[] controlledLifeBar = barGroup.GetComponentsInChildren<LifeBar>();

        for (int i = 0; i < controlledLifeBar.Length; ++i)
        {
            _enemyLifeBarGUIComponent.AddLifeBarObject(controlledLifeBar[i]);
        }
    }

    #region Stamina And Cinematics Setup

    /// <summary>
    /// Setup the stamina bar in the UI
    /// </summary>
    /// <param name="bar"></param>
    /// <param name="number"></param>
    public void SetStaminaBar(LifeBar bar, SpriteText number)
    {

        // The stamina bar's progress bar, LifeBar and number join the block component.
        // StaminaChangedHandler reaches them through SetText and ChangeLifeBar on that component.
        _blockGUIComponent.AddProgressBarObject(bar.gameObject.GetComponent<UIProgressBar>());

        _blockGUIComponent.AddLifeBarObject(bar.gameObject.GetComponent<LifeBar>());

        _blockGUIComponent.AddTextObject(number);
    }

    /// <summary>
    /// Setup the Cinematics strip in the UI
    /// </summary>
    /// <param name="stripTop"></param>
    /// <param name="stripBottom"></param>
    public void SetCinematicsStrip(UIPanel stripTop, UIPanel stripBottom)
    {
        // Both strips are panels of the cinematic component and follow its visibility together.
        _cinematicGUIComponent.AddPanelObject(stripTop);
        _cinematicGUIComponent.AddPanelObject(stripBottom);
    }

    #endregion


    /// <summary>
    /// Sets the script for input controlling
    /// </summary>
    /// <param name="inputInterface"></param>
    public void SetInputInterface(IInputInterface inputInterface)
    {
        _inputInterface = inputInterface;
    }


    #endregion

    #region GUI State Getters


    /// <summary>
    /// Gets the current state of the dodge component of the given direction
    /// </summary>
    /// <param name="direction">the direction of the dodge component</param>
    /// <returns>The current state of the dodge component</returns>
    public GUISubComponentWrapper.ComponentState GetDodgeComponentState(CombatEnums.DodgeDirection direction)
    {
        // Any direction other than Left reports the right arrow.
        if (direction == CombatEnums.DodgeDirection.Left)
        {
            return _leftArrowGUIComponent.CurrentState;
        }
        
        return _rightArrowGUIComponent.CurrentState;
    }


    /// <summary>
    /// Gets the current state of the block component
    /// </summary>
    /// <returns>The current state of the block component</returns>
    public GUISubComponentWrapper.ComponentState GetBlockComponentState()
    {
        return _blockGUIComponent.CurrentState;
    }

    /// <summary>
    /// Gets the current state of the special attack component
    /// </summary>
    /// <returns>The current state of the special attack component</returns>
    public GUISubComponentWrapper.ComponentState GetSpecialAttackComponentState()
    {
        return _specialAttackGUIComponent.CurrentState;
    }

    /// <summary>
    /// Gets the current state of the potion button component
    /// </summary>
    /// <returns>The current state of the potion button component</returns>
    public GUISubComponentWrapper.ComponentState GetPotionButtonComponentState()
    {
        return _potionButtonGUIComponent.CurrentState;
    }

    /// <summary>
    /// Gets the current state of the pause component
    /// </summary>
    /// <returns>The current state of the pause component</returns>
    public GUISubComponentWrapper.ComponentState GetPauseComponentState()
    {
        return _pauseGUIComponent.CurrentState;
    }

    #endregion

    #region Change Activation Methods

    /// <summary>
    /// Switches the dodge components between its active and inactive states
    /// </summary>
    /// <param name="direction">the direction of the dodge component</param>
    /// <param name="active">the bool indicating whether the component should be active or not (true for active)</param>
    public void EnableDodge(CombatEnums.DodgeDirection direction, bool active)
    {
        if (direction == CombatEnums.DodgeDirection.Left)
        {
            // Activating a dodge also reports the matching input as handled, which needs
            // SetInputInterface first. Deactivating reports nothing.
            if (active)
            {
                SetGUIComponentActive(ref _leftArrowGUIComponent, true);

                _inputInterface.handledInput(InputController.PossibleInputs.DodgeLeft);
            }
            else
                SetGUIComponentActive(ref _leftArrowGUIComponent, false);
        }
        else
        {
            if (active)
            {
                SetGUIComponentActive(ref _rightArrowGUIComponent, true);

                _inputInterface.handledInput(InputController.PossibleInputs.DodgeRight);
            }
        
            else
                SetGUIComponentActive(ref _rightArrowGUIComponent, false);
        }
        
    }


    /// <summary>
    /// Enables the attack power buff icon icon and start bouncing animation
    /// </summary>
    /// <param name="enable"></param>
    public void EnableAttackPowerBuffIcon(bool enable)
    {
        if (enable)
        {
            // The alpha is reset before the icon is shown, so the bounce restarts from its initial
            // alpha. Disabling leaves the alpha as it is.
            _attackPowerBounce.resetAlpha();    
        }
        SetGUIComponentVisibility(ref _playerAttackPowerBuffIcon, enable, enable);
    }

    /// <summary>
    /// Enables the stamina buff icon and start bouncing animation
    /// </summary>
    /// <param name="enable"></param>
    public void EnableStaminaBuffIcon(bool enable)
    {
        if (enable)
        {
            _staminaBounce.resetAlpha();
        }
        SetGUIComponentVisibility(ref _playerStaminaBuffIcon, enable, enable);
    }
   
    /// <summary>
    /// Switches the block component between its active and inactive states
    /// </summary>
    /// <param name="enable">the bool indicating whether the component should be active or not (true for active)</param>
    public void EnableBlock(bool enable)
    {
        SetGUIComponentActive(ref _blockGUIComponent, enable);
    }

    /// <summary>
    /// Switches the pause component between its active and inactive states
    /// </summary>
    /// <param name="enable">the bool indicating whether the component should be active or not (true for active)</param>
    public void EnablePause(bool enable)
    {
        SetGUIComponentActive(ref _pauseGUIComponent, enable);
    }


    /// <summary>
    /// Renders or not the skip button controls
    /// </summary>
    /// <param name="enable"></param>
    public void SetSkipVisible(bool enable)
    {
        // Only the text elements of the cinematic component change; the strip panels keep their
        // visibility.
        SetEspecificGUIComponentVisible(ref _cinematicGUIComponent, GUIComponentList.ComponentType.Text, enable);
        _skipVisible = enable;
    }

    /// <summary>
    /// Starts true and only records the last SetSkipVisible call, not the text's actual render.
    /// </summary>
    private bool _skipVisible = true;

    /// <summary>
    /// Returns whether the skip button controls are rendered
    /// </summary>
    public bool GetSkipVisible()
    {
        return _skipVisible;
    }

    /// <summary>
    /// Switches the special attack component between its active and inactive states
    /// </summary>
    /// <param name="active">the bool indicating whether the component should be active or not (true for active)</param>
    public void SetActiveSpecialAttack(bool active)
    {
        SetGUIComponentActive(ref _specialAttackGUIComponent, active);
        // The glow always follows the active state of the button.
        _specialAttackController.EnableSpecialGlow(active);
    }

    /// <summary>
    /// Switches the potion button between its active and inactive states
    /// </summary>
    /// <param name="active">the bool indicating whether the component should be active or not (true for active)</param>
    public void EnableButtonMenuPotion(bool active)
    {
        SetGUIComponentActive(ref _potionButtonGUIComponent, active);
    }

    /// <summary>
    /// Switches the potion button between its active and inactive states
    /// </summary>
    /// <param name="type">The potion type</param>
    /// <param name="active">the bool indicating whether the component should be active or not (true for active)</param>
    public void EnablePotion(ItemPotion.PotionType type, bool active)
    {
        switch (type)
        {
            case ItemPotion.PotionType.Health:
                SetGUIComponentActive(ref _healthPotionGUIComponent, active);
                break;

            case ItemPotion.PotionType.AttackPowerBuff:
                SetGUIComponentActive(ref _attackPotionGUIComponent, active);
                break;

            case ItemPotion.PotionType.StaminaBuff:
                SetGUIComponentActive(ref _staminaPotionGUIComponent, active);
                break;
        }
    }

    /// <summary>
    /// Switches the pause button, life bars and qte between paused and running
    /// </summary>
    public void TogglePause(bool valueToSet)
    {
        // true means pausing: the pause button and both life bars go Inactive. false returns them
        // to Active.
        SetGUIComponentActive(ref _pauseGUIComponent, !valueToSet);
        
        // The arrow is only paused or resumed while a QTE runs, so pausing outside one leaves
        // _isQtePaused untouched.
        if (_qteOngoing)
        {
            if(valueToSet)
                PausePerfectBreakQte();
            else
                ResumePerfectBreakQte();
        }

        SetGUIComponentActive(ref _enemyLifeBarGUIComponent, !valueToSet);
        SetGUIComponentActive(ref _playerLifeBarGUIComponent, !valueToSet);
    }

    #endregion

    #region Group Change Activation Methods

    /// <summary>
    /// Change the activation status of all gui components
    /// </summary>
    /// <param name="enable">True for activate components</param>
    public void Enable(bool enable)
    {
        // The shield controller is told through its own flag, in addition to the block component
        // receiving the state below.
        _shieldButtonController.AllGuiElementsInactive = !enable;

        for (int i=0; i < _allGUIComponents.Count; ++i)
        {
            GUIComponent comp = (GUIComponent) _allGUIComponents[i];
            SetGUIComponentActive(ref comp, enable);
        }
    }


    /// <summary>
    /// Change the activation status of the given type of element in all gui components
    /// </summary>
    /// <param name="enable">True for activate components</param>
    /// <param name="type">The type of element to change</param>
    public void EnableType(bool enable, GUIComponentList.ComponentType type)
    {
        // Only elements of the given type change; the other elements of each component keep their
        // state.
        for (int i=0; i < _allGUIComponents.Count; ++i)
        {
            GUIComponent comp = (GUIComponent) _allGUIComponents[i];
            SetEspecificGUIComponentActive(ref comp, type, enable);
        }
    }


    /// <summary>
    /// Enables or disables the buttons
    /// </summary>
    /// <param name="enable"></param>
    public void EnableButtons(bool enable)
    {
        // The block button is driven through the shield controller's states instead of
        // SetGUIComponentActive. Pause and the life bars are left unchanged here.
        SetGUIComponentActive(ref _leftArrowGUIComponent, enable);
        SetGUIComponentActive(ref _rightArrowGUIComponent, enable);
        SetGUIComponentActive(ref _specialAttackGUIComponent, enable);
        _specialAttackController.EnableSpecialGlow(enable);
        
        if (enable)
        {
            _shieldButtonController.ChangeState(ShieldButtonController.ShieldState.Idle);
        }
        else
        {
            _shieldButtonController.ChangeState(ShieldButtonController.ShieldState.Inactive);
        }
        
        SetGUIComponentActive(ref _potionButtonGUIComponent, enable);

        _shieldButtonController.AllGuiElementsInactive = !enable;
    }

    /// <summary>
    /// Gets the current visibility status of the UI
    /// </summary>
    /// <returns></returns>
    public bool GetVisible()
    {
        return true;
    }

    /// <summary>
    /// Returns if the Potion Panel is visible or not
    /// </summary>
    /// <returns></returns>
    public bool GetPotionMenuVisible()
    {
        return true;
    }

    /// <summary>
    /// Toggles a GUIComponent between visible and invisible
    /// </summary>
    /// <param name="component">the component to be changed</param>
    private void SetGUIComponentVisibility(ref GUIComponent component, bool show, bool visible)
    {
        // visible is the flag stored on the component, and show decides whether its elements
        // render now. The two can differ: SetVisible, SetLogicallyVisible and SetBuffIconRender
        // pass a stored flag for one of them.
        component.Visible = visible;

        if (show)
            component.ShowComponents();
        else
            component.HideComponents();       
    }

    /// <summary>
    /// Changes the state of the component between its active and its inactive state
    /// </summary>
    /// <param name="component">the component to be changed</param>
    private void SetGUIComponentActive(ref GUIComponent component, bool active)
    {
        // false always requests Inactive, which plays the images registered for that state.
        if (active)
        {
            component.ChangeComponentState(GUISubComponentWrapper.ComponentState.Active);
        }
        else
        {
            component.ChangeComponentState(GUISubComponentWrapper.ComponentState.Inactive);
        }
    }

    private void SetEspecificGUIComponentVisible(ref GUIComponent component, GUIComponentList.ComponentType type, bool visible)
    {
        component.ChangeEspecificComponentVisibility(type, visible); 
    }

    private void SetEspecificGUIComponentActive(ref GUIComponent component, GUIComponentList.ComponentType type, bool active)
    {
        if (active)
        {
            component.ChangeEspecificComponentState(GUISubComponentWrapper.ComponentState.Active, type);
        }
        else
        {
            component.ChangeEspecificComponentState(GUISubComponentWrapper.ComponentState.Inactive, type);
        }
    }

    #endregion

    #region Visibility Methods

    /// <summary>
    /// Changes all bits of the GUI visibility to be equal to the value passed in
    /// </summary>
    /// <param name="visible">the visibility status to be set</param>
    public void SetVisible(bool visible)
    {
        for (int i = 0; i < _allGUIComponents.Count; ++i)
        {
            GUIComponent comp = (GUIComponent)_allGUIComponents[i];
            // Rendering follows visible, while each component's own Visible flag is passed back
            // unchanged. The flags therefore survive a hide followed by a show.
            SetGUIComponentVisibility(ref comp, visible, comp.Visible);
        }
    }
    
    /// <summary>
    /// Changes the logical visibility status of all components
    /// </summary>
    /// <param name="visible">The new status to be set</param>
    public void SetLogicallyVisible(bool visible)
    {
        // Each call passes the component's current flag as show, read before the call. Rendering
        // follows the flag it had before, while the stored flag becomes visible.
        SetGUIComponentVisibility(ref _leftArrowGUIComponent, _leftArrowGUIComponent.Visible, visible);
        SetGUIComponentVisibility(ref _rightArrowGUIComponent, _rightArrowGUIComponent.Visible, visible);
        SetGUIComponentVisibility(ref _blockGUIComponent, _blockGUIComponent.Visible, visible);
        SetGUIComponentVisibility(ref _specialAttackGUIComponent, _specialAttackGUIComponent.Visible, visible);
        SetGUIComponentVisibility(ref _enemyLifeBarGUIComponent, _enemyLifeBarGUIComponent.Visible, visible);
        SetGUIComponentVisibility(ref _playerLifeBarGUIComponent, _playerLifeBarGUIComponent.Visible, visible);
        SetGUIComponentVisibility(ref _potionButtonGUIComponent, _playerLifeBarGUIComponent.Visible, visible);
    }

    /// <summary>
    /// Changes the visibility of the dodge button of the given direction
    /// </summary>
    /// <param name="visible">the visibility status to be set</param>
    public void SetDodgeButtonVisible(CombatEnums.DodgeDirection direction, bool visible)
    {
        if (direction == CombatEnums.DodgeDirection.Left)
            SetGUIComponentVisibility(ref _leftArrowGUIComponent, visible, visible);
        else
            SetGUIComponentVisibility(ref _rightArrowGUIComponent, visible, visible);
    }

    /// <summary>
    /// Changes the visibility of the player life bar
    /// </summary>
    /// <param name="visible">the visibility status to be set</param>
    public void SetPlayerLifeBarVisible(bool visible)
    {
        SetGUIComponentVisibility(ref _playerLifeBarGUIComponent, visible, visible);
    }

    /// <summary>
    /// Changes the visibility of the enemy life bar
    /// </summary>
    /// <param name="visible">the visibility status to be set</param>
    public void SetEnemyLifeBarVisible(bool visible)
    {
        SetGUIComponentVisibility(ref _enemyLifeBarGUIComponent, visible, visible);
    }

    /// <summary>
    /// Changes the visibility of both life bars
    /// </summary>
    /// <param name="visible">the visibility status to be set</param>
    public void SetLifeBarsVisible(bool visible)
    {
        SetGUIComponentVisibility(ref _playerLifeBarGUIComponent, visible, visible);
        SetGUIComponentVisibility(ref _enemyLifeBarGUIComponent, visible, visible);
    }

    /// <summary>
    /// Changes the visibility of the block button 
    /// </summary>
    /// <param name="visible">the visibility status to be set</param>
    public void SetBlockButtonVisible(bool visible)
    {
        SetGUIComponentVisibility(ref _blockGUIComponent, visible, visible);
    }

    /// <summary>
    /// Changes the visibility of the special attack button
    /// </summary>
    /// <param name="visible">the visibility status to be set</param>
    public void SetSpecialAttackButtonVisible(bool visible)
    {
        SetGUIComponentVisibility(ref _specialAttackGUIComponent, visible, visible);
    }

    /// <summary>
    /// Changes the visibility of the menu potion button
    /// </summary>
    /// <param name="visible">the visibility status to be set</param>
    public void SetMenuPotionButtonVisible(bool visible)
    {
        SetGUIComponentVisibility(ref _potionButtonGUIComponent, visible, visible);
    }

    /// <summary>
    /// Changes the visibility of the Pause button
    /// </summary>
    /// <param name="visible">the visibility status to be set</param>
    public void SetPauseVisible(bool visible)
    {
        SetGUIComponentVisibility(ref _pauseGUIComponent, visible, visible);
    }

    /// <summary>
    /// Changes the visibility of the potion buttons
    /// </summary>
    public void SetPotionButtonVisible(ItemPotion.PotionType type, bool visible)
    {
        switch (type)
        {
            case ItemPotion.PotionType.Health:
                SetGUIComponentVisibility(ref _healthPotionGUIComponent, visible, visible);
                break;

            case ItemPotion.PotionType.AttackPowerBuff:
                SetGUIComponentVisibility(ref _attackPotionGUIComponent, visible, visible);
                break;

            case ItemPotion.PotionType.StaminaBuff:
                SetGUIComponentVisibility(ref _staminaPotionGUIComponent, visible, visible);
                break;
        }
    }

    /// <summary>
    /// Changes the visibility of the buff icons
    /// </summary>
    public void SetBuffIconVisible(ItemPotion.PotionType type, bool visible)
    {
        switch (type)
        {
            case ItemPotion.PotionType.AttackPowerBuff:
                SetGUIComponentVisibility(ref _playerAttackPowerBuffIcon, visible, visible);
                break;

            case ItemPotion.PotionType.StaminaBuff:
                SetGUIComponentVisibility(ref _playerStaminaBuffIcon, visible, visible);
                break;
        }
    }

    /// <summary>
    /// Set the data for the render but dont change it value, so when it show up again
    /// it has the same visible and/or hide componentes it had before.
    /// </summary>
    /// <param name="type">Type of buff</param>
    /// <param name="visible">Visible state to be set</param>
    public void SetBuffIconRender(ItemPotion.PotionType type, bool visible)
    {
        // Rendering changes, but the stored flag is passed back unchanged.
        switch (type)
        {
            case ItemPotion.PotionType.AttackPowerBuff:
                SetGUIComponentVisibility(ref _playerAttackPowerBuffIcon, visible, _playerAttackPowerBuffIcon.Visible);
                break;

            case ItemPotion.PotionType.StaminaBuff:
                SetGUIComponentVisibility(ref _playerStaminaBuffIcon, visible, _playerStaminaBuffIcon.Visible);
                break;
        }
    }

    #endregion


    #region Press Methods

    public void DodgePressed(CombatEnums.DodgeDirection direction, bool pressed)
    {
        // While a tutorial is ongoing, dodge presses and releases change nothing and report
        // nothing.
        if(!_tutorialOngoing)
        {
            if(direction == CombatEnums.DodgeDirection.Left)
            {
                // A press only shows the Pressed image. The input is reported on release, after
                // the arrow returns to Active.
                if(pressed)
                    _leftArrowGUIComponent.ChangeComponentState(GUISubComponentWrapper.ComponentState.Pressed);
                else
                {
                    _leftArrowGUIComponent.ChangeComponentState(GUISubComponentWrapper.ComponentState.Active);
                    _inputInterface.handledInput(InputController.PossibleInputs.DodgeLeft);
                }
            }
            else
            {
                if(pressed)
                    _rightArrowGUIComponent.ChangeComponentState(GUISubComponentWrapper.ComponentState.Pressed);
                else
                {
                    _rightArrowGUIComponent.ChangeComponentState(GUISubComponentWrapper.ComponentState.Active);
                    _inputInterface.handledInput(InputController.PossibleInputs.DodgeRight);
                }
            }
        }
    }

    /// <summary>
    /// Changes the GUI as if the user pressed the block button, and passes on the input
    /// </summary>
    /// <param name="pressed">bool representing whether the button was pressed or released</param>
    public void BlockPressed(bool pressed)
    {
        // Press and release both go through the shield controller; only the release reports Block
        // as handled.
        if (pressed)
        {
            _shieldButtonController.ChangeState(ShieldButtonController.ShieldState.Pressed);
        }
        else if (!pressed)
        {
            _shieldButtonController.ChangeState(ShieldButtonController.ShieldState.Idle);
            _inputInterface.handledInput(InputController.PossibleInputs.Block);
        }
    }

    /// <summary>
    /// Switches the health potion button between its active and inactive states
    /// </summary>
    private void SetActiveHealthPotion(bool enabled)
    {
        SetGUIComponentActive(ref _healthPotionGUIComponent, enabled);
    }

    /// <summary>
    /// Switches the attack power potion button between its active and inactive states
    /// </summary>
    private void SetActiveAttackPowerPotion(bool enabled)
    {
        SetGUIComponentActive(ref _attackPotionGUIComponent, enabled);
    }

    /// <summary>
    /// Switches the stamina potion button between its active and inactive states
    /// </summary>
    private void SetActiveStaminaPotion(bool enabled)
    {
        SetGUIComponentActive(ref _staminaPotionGUIComponent, enabled);
    }

    /// <summary>
    /// Shows an animation to indicate that the attack power buff is up
    /// </summary>
    /// <param name="buff">The boolean to indicate whether to turn the buff up or down</param>
    public void BuffAttackPower(bool buff)
    {
        EnableAttackPowerBuffIcon(buff);
    }
    
    /// <summary>
    /// Changes the stamina color to indicate it is buffed (or isn't)
    /// </summary>
    /// <param name="buff">The boolean to indicate whether to turn the buff up or down</param>
    public void BuffStaminaBar(bool buff)
    {
        if (buff)
        {
            // Buffed and Unbuffed images are registered only on the stamina fill sprite, so this
            // recolours the fill while the buff icon is toggled.
            _blockGUIComponent.ChangeComponentState(GUISubComponentWrapper.ComponentState.Buffed);
            EnableStaminaBuffIcon(true);

        }
        else
        {
            _blockGUIComponent.ChangeComponentState(GUISubComponentWrapper.ComponentState.Unbuffed);
            EnableStaminaBuffIcon(false);
        }
    }


    /// <summary>
    /// Handles how the menu will go up and down
    /// </summary>
    /// <param name="state"></param>
    public void HandlePotionMenu(PotionMenuController.PotionMenuState state)
    {
        // Menu requests are accepted outside tutorials, and inside a tutorial only during the
        // potion tutorial.
        if(!_tutorialOngoing || _potionTutorial)
        {
            if(state == PotionMenuController.PotionMenuState.RaisingPanel)
            {
                // Raising is only accepted from PanelDown, with the button rendered and Active.
                // Requests while the panel is moving or already up are ignored, and the button
                // stays hidden while the panel is up.
                if(_potionMenuController.CurrentState == PotionMenuController.PotionMenuState.PanelDown)
                {
                    if(_potionButtonGUIComponent.RenderActive && _potionButtonGUIComponent.CurrentState == GUISubComponentWrapper.ComponentState.Active )
                    {
                        _potionMenuController.ChangeState(PotionMenuController.PotionMenuState.RaisingPanel);
                        SetGUIComponentVisibility(ref _potionButtonGUIComponent, false, false);
                    }
                }
            }
            else if(state == PotionMenuController.PotionMenuState.LoweringPanel)
            {
                // Lowering is only accepted from PanelUp, and it shows the button again with its
                // flag set.
                if(_potionMenuController.CurrentState == PotionMenuController.PotionMenuState.PanelUp)
                {
                    _potionMenuController.ChangeState(PotionMenuController.PotionMenuState.LoweringPanel);
                    SetGUIComponentVisibility(ref _potionButtonGUIComponent, true, true);
                }
            }
        }
    }

    /// <summary>
    /// Change values of the progessBars for potion cooldowns and pps
    /// </summary>
    /// <param name="potionWrapper"></param>
    public void UpdatePotionTimer(PotionWrapper potionWrapper)
    {
        float progressPercentage = 0.0f;

        switch (potionWrapper.Potion.Type)
        {
            case ItemPotion.PotionType.Health:

                // The bar shows elapsed cooldown as a fraction of the maximum. It is forced to 1
                // once the cooldown has run out, and also whenever no potions are left.
                progressPercentage = (potionWrapper.PotionCurrentCoolDownTimmer)/potionWrapper.PotionMaxCoolDownTimmer;

                if(potionWrapper.PotionCurrentCoolDownTimmer >= potionWrapper.PotionMaxCoolDownTimmer || potionWrapper.PotionAmount == 0)
                    progressPercentage = 1.0f;

                _healthPotionGUIComponent.ChangeProgressBarValue(progressPercentage);
                break;

            case ItemPotion.PotionType.AttackPowerBuff:

                progressPercentage = (potionWrapper.PotionCurrentCoolDownTimmer)/potionWrapper.PotionMaxCoolDownTimmer;
                // The bounce receives the ratio before it is forced to 1, so it follows the real
                // cooldown even when the count is 0.
                _attackPowerBounce.UpdatePotionTimmer(progressPercentage);

                               
                if(potionWrapper.PotionCurrentCoolDownTimmer >= potionWrapper.PotionMaxCoolDownTimmer || potionWrapper.PotionAmount == 0)
                    progressPercentage = 1.0f;

                _attackPotionGUIComponent.ChangeProgressBarValue( progressPercentage);
                break;

            case ItemPotion.PotionType.StaminaBuff:

                progressPercentage = (potionWrapper.PotionCurrentCoolDownTimmer)/potionWrapper.PotionMaxCoolDownTimmer;
                _staminaBounce.UpdatePotionTimmer(progressPercentage);
                
                if(potionWrapper.PotionCurrentCoolDownTimmer >= potionWrapper.PotionMaxCoolDownTimmer || potionWrapper.PotionAmount == 0)
                    progressPercentage = 1.0f;

                _staminaPotionGUIComponent.ChangeProgressBarValue(progressPercentage);
                break;
        }
    }

    /// <summary>
    /// Update potions amounts
    /// </summary>
    /// <param name="potionWrapper"></param>
    public void UpdatePotionAmount(PotionWrapper potionWrapper)
    {
        GUIComponent componentToSet = null;

        switch (potionWrapper.Potion.Type)
        {
            case ItemPotion.PotionType.Health:
                componentToSet = _healthPotionGUIComponent;
                break;

            case ItemPotion.PotionType.AttackPowerBuff:
                componentToSet = _attackPotionGUIComponent;
                break;

            case ItemPotion.PotionType.StaminaBuff:
                componentToSet = _staminaPotionGUIComponent;
                break;
        }


        // Outside the potion tutorial, the label shows the inventory count capped at 99: 150 gives
        // "99" and 4 gives "4". In the potion tutorial it always shows "99". The inventory is read
        // in both cases, so SetPlayerInventory must come first.
        int max = _potionMax;
        int actual = _playerInventory.GetItemAmount(potionWrapper.Potion.Id);

        if (!_potionTutorial)
        {
            max = Mathf.Min(_potionMax, actual);
        }
        // An unlisted potion type leaves componentToSet null, and this call throws.
        componentToSet.SetText(max.ToString());
    }

    public void PotionPressed(ItemPotion.PotionType type)
    {
        switch (type)
        {
            case ItemPotion.PotionType.Health:

                // ShowComponents is called directly, so the component's Visible flag is not
                // changed here.
                _healthPotionGUIComponent.ShowComponents();

                break;

            case ItemPotion.PotionType.AttackPowerBuff:

                _attackPotionGUIComponent.ShowComponents();
                
                break;

            case ItemPotion.PotionType.StaminaBuff:

                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Has no effect
    /// </summary>
    public void DisableBuffIconRender()
    {

    }
    /// <summary>
    /// Sets the block button state to its damages state and plays the corresponding animation
    /// </summary>
    public void BlockDamage()
    {
        _shieldButtonController.ChangeState(ShieldButtonController.ShieldState.BlockInProgress);
    }

    /// <summary>
    /// Fades the block bar into red when the stamina runs out
    /// </summary>
    public void BlockStaminaOut(bool isStaminaOut)
    {
        if (isStaminaOut)
        {
            // The controller gets the new state first and then the StaminaOut flag. Leaving
            // stamina-out always returns the shield to Idle.
            _shieldButtonController.ChangeState(ShieldButtonController.ShieldState.StaminaOut);
            _staminaOut = true;
        }
        else
        {
            _shieldButtonController.ChangeState(ShieldButtonController.ShieldState.Idle);
            _staminaOut = false;
        }

        _shieldButtonController.StaminaOut = _staminaOut;
    }

    /// <summary>
    /// Gets the hit input form the received special attack input event
    /// </summary>
    /// <param name="pressed"></param>
    public void SpecialAttackPressed(bool pressed)
    {
        // A press maps to Active and a release to Inactive.
        SetGUIComponentActive(ref _specialAttackGUIComponent, pressed);
    }

    /// <summary>
    /// Enables the Cinematice strip with or without Skip button
    /// </summary>
    /// <param name="enable"></param>
    /// <param name="skipButton"></param>
    public void EnableCinematicsStrip(bool enable, bool skipButton)
    {
        // The strip is always rendered here, even when enable is false; only the stored flag and
        // the state follow enable.
        SetGUIComponentVisibility(ref _cinematicGUIComponent, true, enable);
        SetGUIComponentActive(ref _cinematicGUIComponent, enable);
        // This runs after the strip is shown, so the skip text's visibility is applied last.
        SetSkipVisible(skipButton);
    }

    /// <summary>
    /// Enables the cinematic strip
    /// </summary>
    /// <param name="enable"></param>
    public void SetCinematicsStripVisibility(bool enable)
    {
        SetGUIComponentVisibility(ref _cinematicGUIComponent, enable, enable);
    }

    /// <summary>
    /// Updates the Stamina bar
    /// </summary>
    /// <param name="curStamina"></param>
    /// <param name="maxStamina"></param>
    public void StaminaChangedHandler(float curStamina, float maxStamina)
    {
        //update text only if necessary (for efficiency)
        if (curStamina > 0)
        {
            // The text shows the truncated value and is only rewritten when it changes: 12.7 gives
            // "12". Values at or below 0 show "0", so -3 is never displayed. The bar still
            // receives the raw value.
            if (_blockGUIComponent.GetText() != ((int)curStamina).ToString())
            {
                _blockGUIComponent.SetText(((int) curStamina).ToString());
            }
        }
        else
        {
            if (_blockGUIComponent.GetText() != 0.ToString())
            {
                _blockGUIComponent.SetText(0.ToString());
            }
        }
        // false means the stamina bar never uses the big text feedback.
        _blockGUIComponent.ChangeLifeBar(curStamina, maxStamina, false);
    }

    /// <summary>
    /// Updates the special attack bar
    /// </summary>
    /// <param name="curBarValue"></param>
    /// <param name="maxBarValue"></param>
    /// <param name="barLevel"></param>
    public void SpecialAttackChangedHandler(float curBarValue, float maxBarValue, int barLevel)
    {
        _specialAttackController.setBarValues(curBarValue, maxBarValue, barLevel);
    }

    /// <summary>
    /// Updates the player's life bar
    /// </summary>
    /// <param name="currentHitPoints"></param>
    /// <param name="maxHitPoints"></param>
    /// <param name="useBigTextFeedback">If true, the damages feedback will scale when changing value</param>
    public void PlayerLifeBarChanged(float currentHitPoints, float maxHitPoints, bool useBigTextFeedback)
    {
        //update text only if necessary (for efficiency)

        if (currentHitPoints > 0)
        {
            // The same rule as the stamina text applies: truncated, rewritten only on change, and
            // "0" for values at or below 0.
            if (_playerLifeBarGUIComponent.GetText() != ((int) currentHitPoints).ToString())
            {
                _playerLifeBarGUIComponent.SetText(((int) currentHitPoints).ToString());
            }
        }
        else
        {
            if (_playerLifeBarGUIComponent.GetText() != 0.ToString())
            {
                _playerLifeBarGUIComponent.SetText(0.ToString());
            }
        }

        _playerLifeBarGUIComponent.ChangeLifeBar(currentHitPoints, maxHitPoints, useBigTextFeedback);
    }
	
	/// <summary>
    /// Updates the enemy life bar
    /// </summary>
    /// <param name="currentHitPoints"></param>
    /// <param name="maxHitPoints"></param>
    ///<param name="useBigTextFeedback">If true, the damages feedback will scale when changing value</param>
    public void EnemyLifeBarChanged(float currentHitPoints, float maxHitPoints, bool useBigTextFeedback)
    {
        //update text only if necessary (for efficiency)
        
        if (currentHitPoints > 0)
        {
            if (_enemyLifeBarGUIComponent.GetText() != ((int) currentHitPoints).ToString())
            {
                _enemyLifeBarGUIComponent.SetText(((int) currentHitPoints).ToString());
            }
        }
        else
        {
            if (_enemyLifeBarGUIComponent.GetText() != 0.ToString())
            {
                _enemyLifeBarGUIComponent.SetText(0.ToString());
            }
        }

        _enemyLifeBarGUIComponent.ChangeLifeBar(currentHitPoints, maxHitPoints, useBigTextFeedback);
    }

    /// <summary>
    /// Reduce the enemy life bar and increase the player life bar
    /// </summary>
    /// <param name="currentHitPoints"></param>
    /// <param name="maxHitPoints"></param>
    /// <param name="leechEffect"></param>
    /// <param name="sfx"></param>
    /// <param name="player"></param>
    /// <param name="enemy"></param>
    public void LeechEnemyLife(float currentHitPoints, float maxHitPoints,GameObject leechEffect, AudioClip sfx, GameObject player, GameObject enemy)
    {
        // The text is rewritten only when the truncated value changes. LeechLifeBar then animates
        // the bar using the effect, sound and both objects.
        if (_playerLifeBarGUIComponent.GetText() != ((int)currentHitPoints).ToString())
        {
            _playerLifeBarGUIComponent.SetText(((int)currentHitPoints).ToString());
        }

        _playerLifeBarGUIComponent.LeechLifeBar(currentHitPoints,maxHitPoints, leechEffect, sfx, player, enemy);
    }

    /// <summary>
    /// Sets the enemy to take damage over a period of time
    /// </summary>
    /// <param name="damageOverTime">The amount of damageOverTime to take place</param>
    /// <param name="maxHitPoints">The max HP for the enemy</param>
    /// <param name="cyclesNumber">The number of cycles of bleeding</param>
    /// <param name="applyDamage">The delegate that decreases HP over time</param>
    /// <param name="bleedEffect">The effect to show when the bleeding is going on</param>
    /// <param name="sfx">The sound effect to use when bleeding</param>
    /// <param name="enemy">The enemy reference to suspend animation on bleed tick</param>
    public void Bleed(float damageOverTime,float maxHitPoints, int cyclesNumber, Action<float> applyDamage, GameObject bleedEffect, AudioClip sfx , GameObject enemy)
    {
        _enemyLifeBarGUIComponent.Bleed(damageOverTime, maxHitPoints, cyclesNumber, applyDamage, bleedEffect, sfx, enemy);
    }
       
    #endregion

    #region Setup GUI Method
    /// <summary>
    /// Sets up the player UI energy bar
    /// </summary>
    /// <param name="maxHitPoints">The number of HP of the player</param>
    public void SetupPlayerEnergyBar(float maxHitPoints)
    {
        // The text uses the float's own formatting, so 100 gives "100" but 100.5 gives "100.5".
        // The change handlers show a truncated integer instead.
        _playerLifeBarGUIComponent.ChangeProgressBarValue(maxHitPoints);
        _playerLifeBarGUIComponent.SetText(maxHitPoints.ToString());
    }


    /// <summary>
    /// Sets up the enemy UI energy bar
    /// </summary>
    /// <param name="maxHitPoints">The number of HP of the enemy</param>
    public void SetupEnemyEnergyBar(float maxHitPoints)
    {
        _enemyLifeBarGUIComponent.ChangeProgressBarValue(maxHitPoints);
        _enemyLifeBarGUIComponent.SetText(maxHitPoints.ToString());
    }


    /// <summary>
    /// Sets up the UI stamina bar
    /// </summary>
    /// <param name="maxStaminaPoints">The number of stamina of the player</param>
    public void SetupStaminaBar(float maxStaminaPoints)
    {
        _blockGUIComponent.ChangeProgressBarValue(maxStaminaPoints);
        _blockGUIComponent.SetText(maxStaminaPoints.ToString());
    }

    #endregion


    /// <summary>
    /// Lock the Potion Menu on the screen
    /// </summary>
    public void LockMenuPotionUp()
    {
        _potionMenuController.LockPanelUp();
    }

    /// <summary>
    /// Unlock the Potion Menu on the screen
    /// </summary>
    public void UnlockMenuPotionUp()
    {
        _potionMenuController.UnlockPanelUp();
    }

    /// <summary>
    /// Setup the reference for a useful class
    /// </summary>
    /// <param name="inventory"></param>
    public void SetPlayerInventory(PlayerInventory inventory)
    {
        _playerInventory = inventory;
    }

    private void Update()
    {
    }
}
