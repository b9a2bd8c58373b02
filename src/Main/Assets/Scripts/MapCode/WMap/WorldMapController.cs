/*
 * Runs the world map screen. It turns the manager's event models into views and draws dotted lines
 * between each battle and the events it depends on. It unlocks events once their dependencies
 * finish and turns taps on event flags into camera moves, info panels, and hand-offs to combat,
 * comic strips or caravan rewards. Init has to run before Start, because Start walks the dotted
 * lines that Init creates. After that, Update calls UpdateEvents every frame and LateUpdate
 * repositions the views and lines. A tap runs through OnBannerHit or OnEventHit, then
 * MoveToTarget, FinishedEventBringIn and the ShowEventInfo coroutine, and OnDismiss and
 * OnBannerDismiss undo it; all of these share _currentEventView, _curEventType, _showingInfo and
 * _state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


using UnityEngine;


/// <summary>
/// One controller per scene, reachable through the static Instance. Start fills Instance from the
/// first live controller that starts.
/// </summary>
public class WorldMapController : MonoBehaviour
{
    /// <summary>
    /// The camera handed to every event view and dotted line created here.
    /// </summary>
    public Camera         _uiCamera       = null;

    public WorldMapCameraController _cameraController = null;
    
    /// <summary>
    /// One info panel prefab per MapEventType value from Battle to SideBattle, in enum order. Init
    /// reads exactly Count entries, so the array needs at least that many.
    /// </summary>
    public GameObject[]   _infoPrefabs    = null;
    
    public OptionsController _optionsController = null;
	
    /// <summary>
    /// Screen-side anchors passed to SetEventInfo together with the flag's own left or right info
    /// anchor.
    /// </summary>
    public Transform      _leftAnchor     = null;
    public Transform      _rightAnchor    = null;
    
    private bool          _initialized    = false;
    /// <summary>
    /// Becomes true when a flag panel finishes its bring-in and false again in OnBannerDismiss.
    /// While it is set, a tap on a different event is queued rather than handled.
    /// </summary>
    private bool          _showingInfo    = false;
    /// <summary>
    /// Set while a flag panel is animating in after OnBannerHit. Every banner tap is ignored until
    /// FinishedEventBringIn clears it, so two panels cannot start opening at once.
    /// </summary>
    private bool          _bringingInFlag = false;
    
    /// <summary>
    /// Keyed by event id. Only events whose data was Enabled at Init get a view, so lookups for any
    /// other id fail.
    /// </summary>
    Dictionary<string, WorldMapEventView> _eventsList;

    // the original map event that we had selected before we jump to a battle when 
    // we lost and continue our adventures
    private WorldMapEventView _lastSelectedEvent;
    
    /// <summary>
    /// The event the camera is focused on or moving to. Init, MoveToTarget, JumpToTarget and the
    /// Player* methods set it, and OnBannerDismiss clears it to null.
    /// </summary>
    WorldMapEventView     _currentEventView      = null;
    ArenaData             _currentArenaData      = null;
    WorldMapActData.CombatData        _currentCombatData     = null;
    ComicStripData        _currentCinematicVideoData = null;
    
    /// <summary>
    /// MoveToTarget and JumpToTarget do nothing unless this is Exploring. Setting a Queueing value
    /// after a move therefore blocks further moves until DisableEventInfo or OnEventHit puts it
    /// back to Exploring.
    /// </summary>
    WorldMapState    _state           = WorldMapState.None;
    EventVisibility  _visibilityState = EventVisibility.None;
    
    PlayerProfile    _playerProfile       = null;
    /// <summary>
    /// One slot per act, filled in dictionary enumeration order with enabled act-delimiter views.
    /// The number of enabled delimiter events must not exceed Acts.Length, or the index runs past
    /// the end.
    /// </summary>
    WorldMapEventView[] _actsDelimiters   = null;
    /// <summary>
    /// Parallel arrays, each indexed by (int)MapEventType: the instantiated panel object, its
    /// bistate panel component and its EventInfoUI.
    /// </summary>
    GameObject[]        _eventInfo        = null;
    UIPanelBase[]       _eventInfoPanel   = null; 
    EventInfoUI[]       _eventInfoUI      = null;
    
    static WorldMapController _instance   = null;
    
    /// <summary>
    /// Latch that lets the enable-all pass in UpdateEvents run at most once. Init also sets it when
    /// EnableAllBattles is already on.
    /// </summary>
    bool  _enabledAllEvents = false;
    bool  _disableAutoFocus = false;
    /// <summary>
    /// The automatic focus in Update happens at most once per controller.
    /// </summary>
    bool  _performedAutoFocus = false;
    
    /// <summary>
    /// Counts battles and side battles that were Completed or Completing when Init ran. The three
    /// star counters below split these by mastery level.
    /// </summary>
    int _totalEnabledBattles    = 0;
    
    int _totalBattles           = 0;
    int _totalOneStarBattles    = 0;
    int _totalTwoStarsBattles   = 0;
    int _totalThreeStarsBattles = 0;
    
    /// <summary>
    /// An event tapped while another event's info was showing. OnBannerDismiss replays it through
    /// OnBannerHit.
    /// </summary>
    WorldMapEventView _queueShowEvent = null;
    
    /// <summary>
    /// Battle through SideBattle index the info arrays, and Count sizes them, which gives five
    /// entries. None comes after Count, so it marks a tap that maps to no panel and is never a
    /// valid index into those arrays.
    /// </summary>
    enum MapEventType
    {
        Battle = 0,
        Comics,
        Caravan,
        Boss,
		SideBattle,
        Count,
		None,
    }
    
    /// <summary>
    /// Selects which info panel the panel helpers, MoveToTarget and JumpToTarget work with.
    /// OnBannerHit and ShowEventInfo set it from the tapped event's type.
    /// </summary>
    MapEventType _curEventType = MapEventType.Battle;
    
    public AudioClip _battleTapSound            = null;
    public AudioClip _dismissEnemyInfoSfx       = null;
    public AudioClip _cinematicsTapSound        = null;
    public AudioClip _caravanTapSound           = null;
    
    /// <summary>
    /// Localization key. Its localized text is also used as a format string whose {0} receives the
    /// localized reward item name.
    /// </summary>
    [TextId]
    public string _caravanPopupTitle            = null;
    [TextId]
    public string _caravanPopupDesc             = null;
    
    /// <summary>
    /// Each effect prefab is instantiated once in Start and kept inactive. The mastery or boss
    /// effect later rides on the furthest battle's flag panel, and the two auras sit under the
    /// furthest battle's and the caravan's buttons.
    /// </summary>
    public GameObject _masteryEffectPrefab      = null;
    public GameObject _bossEffectPrefab         = null;
    public GameObject _auraEffectPrefab         = null;
    public GameObject _caravanAuraEffectPrefab  = null;
    public GameObject _traceLinePrefab          = null;
    
    /// <summary>
    /// Dotted lines are tinted by their dependency's star level. The two unfinished colors are for
    /// dependencies with no stars, split by whether an unmastered act delimiter has already been
    /// met while the lines are built.
    /// </summary>
    public Color _oneStarColor;
    public Color _twoStarColor;
    public Color _threeStarColor;
    public Color _unfinishedSameActBattleColor;
    public Color _unfinishedForwardActBattleColor;
    public Color _auraColor;
    public Color _caravanAuraColor;
    
    GameObject          _masteryEffect    = null;
    GameObject          _bossEffect   = null;
    GameObject          _auraEffect       = null;
    GameObject          _caravanAuraEffect = null;
    ParticleSystem[]    _auraParticles    = null;
    ParticleSystem[]    _caravanAuraParticles = null;
    
    /// <summary>
    /// The single caravan picked by InitCaravanPosition, stored only when a caravan was available
    /// at that time.
    /// </summary>
    WorldMapEventView   _caravanEvent     = null;
    
    GameObject _dottedLines = null;
    /// <summary>
    /// DottedLineView objects made by CreateDottedLine. Start lays each one out once, and
    /// UpdatePositions refreshes them every LateUpdate.
    /// </summary>
    ArrayList _dottedLinesView;

    
    private void Start()
    {
		// Gives every line that Init created its first layout pass before any LateUpdate refresh.
		foreach (DottedLineView line in _dottedLinesView)
        {             
            line.ResizeAndRotateLine();
        }

        // The second test also replaces a reference whose Unity object was destroyed, because
        // UnityEngine.Object converts to false once destroyed.
        if (_instance == null || !_instance) { _instance = this; }
        
        if (_masteryEffectPrefab != null)
        {
            // Effects are created inactive and their particles stopped, so nothing shows until
            // Update or FinishedEventBringIn attaches them to a flag.
            _masteryEffect = Instantiate(_masteryEffectPrefab) as GameObject;
            _masteryEffect.SetActiveRecursively(false);
        }
        
        if (_bossEffectPrefab != null)
        {
            _bossEffect = Instantiate(_bossEffectPrefab) as GameObject;
            _bossEffect.SetActiveRecursively(false);
        }
        
        if (_auraEffectPrefab != null)
        {
            _auraEffect = Instantiate(_auraEffectPrefab) as GameObject;
            _auraParticles = _auraEffect.GetComponentsInChildren<ParticleSystem>();
            StopParticles(_auraParticles);
            _auraEffect.SetActiveRecursively(false);
        }
        
        if (_caravanAuraEffectPrefab != null)
        {
            _caravanAuraEffect = Instantiate(_caravanAuraEffectPrefab) as GameObject;
            _caravanAuraEffect.SetActiveRecursively(false);
            _caravanAuraParticles = _caravanAuraEffect.GetComponentsInChildren<ParticleSystem>();
            StopParticles(_caravanAuraParticles);
        }
        
        // UpdateEvents has to run before InitCaravanPosition because it sets _lastSelectedEvent,
        // which is the caravan focus point when FocusOnLastBattle is off.
        UpdateEvents();
        
        InitCaravanPosition();
        
        FlurryManager.Instance.Caller.MapScrollDwell();
    }
    
    /// <summary>
    /// Accepts null, which is what the particle arrays hold when the matching aura prefab was not
    /// assigned.
    /// </summary>
    private void PlayParticles(ParticleSystem[] particles)
    {
        if (particles != null)
        {
            foreach (ParticleSystem particle in particles)
            {
                particle.Play();
            }
        }
    }
    
    private void StopParticles(ParticleSystem[] particles)
    {
        if (particles != null)
        {
            foreach (ParticleSystem particle in particles)
            {
                particle.Stop();
            }
        }
    }
    
    /// <summary>
    /// Clears the two outgoing navigation actions and detaches this controller from the camera's
    /// move and swipe events and from each view's hit event.
    /// </summary>
    private void Destroy()
    {
        EventGotoCombat     = null;
        EventGotoCinematic  = null;
        
        _cameraController.EventMovedToTarget -= OnMovedToTarget;
        _cameraController.EventUserDidSwipe -= OnDidSwipe;
        
        foreach (KeyValuePair<string, WorldMapEventView> item in _eventsList)
        {
            item.Value.EventOnHit -= OnBannerHit;
        }
    }
    
    /// <summary>
    /// Returns the events ordered by squared distance from a reference point. The reference starts
    /// at the origin and moves to any event whose x is smaller. Example: events at (-2,0,0) and
    /// (3,0,0) give a reference of (-2,0,0), distances 0 and 25, and that order. If every x is
    /// positive, the reference stays at the origin.
    /// </summary>
    private ArrayList SortByDistance(ArrayList listOfPositions)
    {
        ArrayList tempList = new ArrayList();
        Vector3 leftmost = Vector3.zero;
        float sqrDistance;
        
        foreach (WorldMapEvent pos in listOfPositions)
        {
            Vector3 pos1 = pos.EventData.WorldPosition;
            
            if (pos1.x < leftmost.x)
            {
                leftmost = pos.EventData.WorldPosition;
            }
        }
        
        foreach (WorldMapEvent pos in listOfPositions)
        {
            Vector3 secondPos = pos.EventData.WorldPosition - leftmost;
            sqrDistance = (secondPos).sqrMagnitude;

            tempList.Add(sqrDistance);
        }
        
        WorldMapEvent[] positionsArray = new WorldMapEvent[listOfPositions.Count];
        float[] distArray = new float[tempList.Count];
        
        for (int i = 0; i < listOfPositions.Count; i++)
        {
            positionsArray[i] = (WorldMapEvent)listOfPositions[i];
            distArray[i] = (float)tempList[i];
        }
        
        // Sorts the distances as keys and reorders the matching events with them. Array.Sort is
        // unstable, so events at equal distance may change order.
        Array.Sort(distArray, positionsArray);
        
        ArrayList result = new ArrayList(positionsArray);
        
        return result;
    }
    
    /// <summary>
    /// Puts the current event's flags 0.1 below the given depth; for example, zValue 5 gives flags
    /// at z 4.9. Needs a current event view.
    /// </summary>
    public void EnableFlagButtons(float zValue)
    {
        _currentEventView.SetFlagsZ(zValue - 0.1f);
    }
    
    public void DisableFlagButtons()
    {
        _currentEventView.RestoreFlagsZ();
    }
    
    /// <summary>
    /// Same depth rule as EnableFlagButtons, applied to the info panel of the current event type.
    /// </summary>
    public void EnableEventInfoUI(float zValue)
    {
        Vector3 newPos = _eventInfo[(int)_curEventType].gameObject.transform.position;
        newPos.z = zValue - 0.1f;
        _eventInfo[(int)_curEventType].gameObject.transform.position = newPos;
    }
    /// <summary>
    /// Stops the current info panel from being dismissed by a click outside it or on a peer panel.
    /// UnlockEnemyInfo turns both back on.
    /// </summary>
    public void LockEnemyInfo()
    {
        UIBistateInteractivePanel bistage = _eventInfo[(int)_curEventType].GetComponent<UIBistateInteractivePanel>();
        bistage.dismissOnOutsideClick = false;
        bistage.dismissOnPeerClick = false;
    }
    public void UnlockEnemyInfo()
    {
        UIBistateInteractivePanel bistage = _eventInfo[(int)_curEventType].GetComponent<UIBistateInteractivePanel>();
        bistage.dismissOnOutsideClick = true;
        bistage.dismissOnPeerClick = true;
    }
    /// <summary>
    /// Moves the panel to the fixed depth 25 rather than back to the depth it had before
    /// EnableEventInfoUI.
    /// </summary>
    public void DisableEventInfoUI()
    {
        Vector3 newPos = _eventInfo[(int)_curEventType].gameObject.transform.position;
        newPos.z = 25.00f;
        _eventInfo[(int)_curEventType].gameObject.transform.position = newPos;
    }
    
    /// <summary>
    /// Creates a line from the prefab and wraps it in a DottedLineView that remembers both flag
    /// positions. It registers the view in _dottedLinesView so Start and UpdatePositions keep it
    /// laid out, then parents the line under the given transform.
    /// </summary>
    private GameObject CreateDottedLine(Vector3 lastEventViewPos, Vector3 currentEventViewPos, Transform fatherTransform)
    {
        GameObject line = Instantiate(_traceLinePrefab) as GameObject;
        
        DottedLineView newSegment = new DottedLineView(_uiCamera);
        newSegment.Line = line;
        newSegment.OriginalPosition = line.transform.position;
        newSegment.Flag1 = lastEventViewPos;
        newSegment.Flag2 = currentEventViewPos;
        _dottedLinesView.Add(newSegment);
        
        line.transform.parent = fatherTransform;
        // Keeps the prefab's x and y but takes z from the dependent event, so the line shares that
        // flag's depth. Setting the world position after the parent change leaves the parent out
        // of the result.
        line.transform.position = new Vector3 (line.transform.position.x, line.transform.position.y, currentEventViewPos.z);
        
        return line;
    }
    
    /// <summary>
    /// Builds everything the controller needs from the manager's events and the profile. It creates
    /// the views and battle counters, picks the starting current event, draws the dependency lines,
    /// instantiates one info panel per event type, and subscribes to the camera and options events.
    /// </summary>
    public void Init(Dictionary<string, WorldMapEvent> eventsList, PlayerProfile  playerProfile)
    {
        _dottedLines = new GameObject("DottedLines");
        
        _playerProfile  = playerProfile;
        
        _initialized  = true;
        _actsDelimiters = new WorldMapEventView[WorldMapManager.Instance.Acts.Length];
        
        int deliIndex = 0;
        _totalEnabledBattles        = 0;
        _totalOneStarBattles        = 0;
        _totalTwoStarsBattles       = 0;
        _totalThreeStarsBattles     = 0;
		
		_curEventType = MapEventType.Battle;

        _eventInfo      = new GameObject[(int)MapEventType.Count];
        _eventInfoUI    = new EventInfoUI[(int)MapEventType.Count];
        _eventInfoPanel = new UIPanelBase[(int)MapEventType.Count];

        _eventsList = new Dictionary<string, WorldMapEventView>();
        
        bool selectedEventFound = false;
        
        ArrayList eventsWithDependency = new ArrayList();
        
        // create all event views
        foreach (KeyValuePair<string, WorldMapEvent> item in eventsList)
        {
            // Only data-enabled events get a view. Disabled ones stay in eventsList and can still
            // be the start of a dotted line through the dependency lookup below.
            if (item.Value.EventData.Enabled)
            {
                WorldMapEventView eventView = new WorldMapEventView(item.Value.EventId, item.Value, item.Value.EventData.WorldPosition, _uiCamera);

                if (item.Value.EventData.EventType == WorldMapEventData.WorldMapEventType.Battle || item.Value.EventData.EventType == WorldMapEventData.WorldMapEventType.SideBattle)
                {
                    eventsWithDependency.Add(item.Value);
                }
                
                if ((item.Value.EventData.EventType == WorldMapEventData.WorldMapEventType.Battle) || 
                    (item.Value.EventData.EventType == WorldMapEventData.WorldMapEventType.SideBattle)) //Consider SideBattle events as Battles in order to count the stars
                {
					_totalBattles++;
					
                    // Completing counts as won here, the same as Completed.
                    if (item.Value.State == WorldMapEventData.WorldMapEventState.Completed 
                    || item.Value.State == WorldMapEventData.WorldMapEventState.Completing)
                    {
                        _totalEnabledBattles++;

                        switch (item.Value.MasteryLevel)
                        {
                            case WorldMapActData.CombatData.EventMasteryLevel.LevelOne:
                                _totalOneStarBattles++;
                                break;
                            case WorldMapActData.CombatData.EventMasteryLevel.LevelTwo:
                                _totalTwoStarsBattles++;
                                break;
                            case WorldMapActData.CombatData.EventMasteryLevel.LevelThree:
                                _totalThreeStarsBattles++;
                                break;
                        }
                    }
                }
                
                // Every view reports taps to OnBannerHit.
                eventView.EventOnHit         += OnBannerHit;
                
                //Set Act delimeter
                if (item.Value.EventData.ActDelimiter)
                {
                    _actsDelimiters[deliIndex] = eventView;
                    deliIndex++;
                }
                
                // With EnableAllBattles on, each shown event becomes Enabled here, and the latch
                // stops UpdateEvents from doing its own enable-all pass.
                if (WorldMapManager.Instance.EnableAllBattles)
                {
                    _enabledAllEvents = true;
                    item.Value.State = WorldMapEventData.WorldMapEventState.Enabled;
                }
                
                _eventsList.Add(item.Value.EventId, eventView);
                
                // set the current one according to player's progress
                if (eventView.EventData == WorldMapManager.Instance.CurrentEventData)
                {
                    selectedEventFound = true;
                    
                    if (_currentEventView != null)
                    {
                        _currentEventView.Selected = false;
                    }

                    if ((eventView.EventData.EventType == WorldMapEventData.WorldMapEventType.Battle)
					|| (eventView.EventData.EventType == WorldMapEventData.WorldMapEventType.SideBattle)) //Consider SideBattle events also as _currentEventView
                    {
                        _currentEventView = eventView;
                    }
                }
                
                // Until a match is found, each battle seen replaces the previous pick, so without
                // any match the last battle enumerated becomes current.
                if (!selectedEventFound)
                {
                    if ((eventView.EventData.EventType == WorldMapEventData.WorldMapEventType.Battle)
					|| (eventView.EventData.EventType == WorldMapEventData.WorldMapEventType.SideBattle)) //Consider SideBattle events also as _currentEventView
                    {
                        _currentEventView = eventView;
                    }
                }
            }
        }
        
        
        // **** Create Dotted Lines
        
        _dottedLinesView = new ArrayList();
         
        // Once any dependency is an act delimiter with no mastery, this stays false for all later
        // lines in enumeration order. Their unmastered dependencies then use the forward-act
        // color.
        bool boolPassingAct = true;
        foreach (WorldMapEvent val in eventsWithDependency)
        {           
            foreach (WorldMapEventData dep in val.EventData.EventDependency)
            {
                if (dep != null)
                {
                    WorldMapEvent depEvent;
                    // Looked up in the full input list, so a dependency without a view still
                    // supplies a start position.
                    eventsList.TryGetValue(dep.Id, out depEvent);
					
                    if (depEvent != null)
                    {
                        if ( depEvent.MasteryLevel == WorldMapActData.CombatData.EventMasteryLevel.None && depEvent.EventData.ActDelimiter)
                        {
                            // if the previous level is blocked we can't consider that this is in the same act
                            boolPassingAct = false;
                        }
                             
                        // no dependency, no starting level, don't create the lines
                        if (!depEvent.EventData.ActDelimiter)
                        {
                            GameObject line = CreateDottedLine(depEvent.EventData.WorldPosition, val.EventData.WorldPosition, _dottedLines.transform);
                            SimpleSprite spriteScript = line.GetComponent<SimpleSprite>();

                            // Tinted by how well the dependency was won. Example: a dependency
                            // with two stars gives a line in _twoStarColor.
                            if (depEvent.MasteryLevel == WorldMapActData.CombatData.EventMasteryLevel.LevelOne)
                            {
                                spriteScript.SetColor(_oneStarColor);
                            }
                            else if (depEvent.MasteryLevel == WorldMapActData.CombatData.EventMasteryLevel.LevelTwo)
                            {
                                spriteScript.SetColor(_twoStarColor);
                            }
                            else if (depEvent.MasteryLevel == WorldMapActData.CombatData.EventMasteryLevel.LevelThree)
                            {
                                spriteScript.SetColor(_threeStarColor);
                            }
                            else 
                            {
                                if (boolPassingAct)
                                    spriteScript.SetColor(_unfinishedSameActBattleColor);
                                else
                                    // let us say that  we can't determine the mastery level because we didn't touch a battle are
                                    spriteScript.SetColor(_unfinishedForwardActBattleColor);
                            }
                        }
                    }
                }
            }
        }
        
        // _currentEventView is dereferenced here, so at least one enabled battle or side battle
        // must exist when nothing matched.
        if (!selectedEventFound)
        {
            _currentEventView.Selected = false;
        }
        
        // instance every prefab for the several event infos
        for (int i = 0; i < (int)MapEventType.Count; i++)
        {
            _eventInfo[i] = Instantiate(_infoPrefabs[i]) as GameObject;
            
            if (_eventInfo[i] != null)
            {
                _eventInfoPanel[i] = _eventInfo[i].GetComponent<UIBistateInteractivePanel>();

                _eventInfo[i].transform.localPosition = new Vector3 (0.0f, 100.0f, 0.1f);

                _eventInfoUI[i] = _eventInfo[i].GetComponentInChildren<EventInfoUI>();
                if (_eventInfoUI[i] != null)
                {
                    _eventInfoUI[i].Init(_playerProfile);
                    // Battle, Boss and SideBattle panels send their button taps to OnEventInfoHit,
                    // which can start combat. Comics and Caravan panels send theirs to
                    // OnBannerInfoHit, which plays the comic or grants the reward.
                    if (i == (int)MapEventType.Battle || i == (int)MapEventType.Boss ||  i == (int)MapEventType.SideBattle)
                    {
                        _eventInfoUI[i].ButtonFight.AddInputDelegate(OnEventInfoHit);
                    }
                    else
                    {
                        _eventInfoUI[i].ButtonFight.AddInputDelegate(OnBannerInfoHit);
                    }
                }
                
                // Every panel starts dismissed and parented under this controller. Only
                // ShowEventInfo brings one in.
                _eventInfoPanel[i].Dismiss();
                
                Utils.SetParent(_eventInfo[i].transform, transform);
            }
        }
        
        // Only moves the state out of None, so calling Init again does not reset a state already
        // in progress.
        if (_state == WorldMapState.None)
        {
            _state = WorldMapState.Exploring;
        }
                
        _cameraController.EventMovedToTarget += OnMovedToTarget;
        _cameraController.EventUserDidSwipe  += OnDidSwipe;
        
        // The camera ignores input while the options screen is open.
        _optionsController.EventOptionsOpened += _cameraController.DisableInput;
        _optionsController.EventOptionsClosed += _cameraController.EnableInput;
    }
    
    /// <summary>
    /// Each frame, re-runs the unlock pass, attaches the caravan aura once the caravan is Enabled,
    /// and performs the one-time auto-focus on the current event.
    /// </summary>
    private void Update()
    {
        if (_initialized)
        {
            UpdateEvents();
            
            if (_caravanEvent != null && _caravanEvent.State == WorldMapEventData.WorldMapEventState.Enabled)
            {
                // The aura is created here only when Start did not already make it.
                if (_caravanAuraEffect == null && _caravanAuraEffectPrefab != null)
                {
                  _caravanAuraEffect = Instantiate(_caravanAuraEffectPrefab) as GameObject;
                  Utils.SetParent(_caravanAuraEffect.transform, _caravanEvent.ButtonPanel.transform);
                  _caravanAuraEffect.transform.localPosition = new Vector3(0.0f, 0.0f, 0.1f);
                  _caravanAuraEffect.SetActiveRecursively(true);
                  PlayParticles(_caravanAuraParticles);
                }
            }
                
            if (_currentEventView != null)
            {
                // Runs once, and only while DisableAutoFocus is off. Turning DisableAutoFocus off
                // later still allows this single run.
                if (!_currentEventView.Selected && !_disableAutoFocus && !_performedAutoFocus)
                {
                    _performedAutoFocus = true;

                    if(_currentEventView.EventData.EventType == WorldMapEventData.WorldMapEventType.Battle ||
						_currentEventView.EventData.EventType == WorldMapEventData.WorldMapEventType.SideBattle) //Consider SideBattle events also as Battles
                    {
                        WorldMapBattleEventData battleData = (WorldMapBattleEventData)_currentEventView.EventData;
                        if (battleData != null)
                        {
                            // The aura goes only on the battle the manager reports as furthest.
                            if (_auraEffect != null && battleData == WorldMapManager.Instance.GetFurthestBattle())
                            {
                                Utils.SetParent(_auraEffect.transform, _currentEventView.ButtonPanel.transform);
                                _auraEffect.transform.localPosition = new Vector3(0.0f, 0.0f, 0.1f);
                                _auraEffect.SetActiveRecursively(true);
                                PlayParticles(_auraParticles);
                            }
                        }
                    }
                    
                    if (_caravanEvent != null && _caravanAuraEffect != null)
                    {
                        Utils.SetParent(_caravanAuraEffect.transform, _caravanEvent.ButtonPanel.transform);
                        _caravanAuraEffect.transform.localPosition = new Vector3(0.0f, 0.0f, 0.1f);
                        _caravanAuraEffect.SetActiveRecursively(true);
                        PlayParticles(_caravanAuraParticles);
                    }

                    // Acts as if the player had tapped the current event, then marks it Selected.
                    OnEventHit(_currentEventView);
                    _currentEventView.Selected = true;

                    WorldMapEventView lastWonEventView = null;
                    // The id is cleared and saved before BringIn, so the last-won flag animates
                    // only once even if the player quits right after.
                    if (_eventsList.TryGetValue(WorldMapManager.Instance.LastWonBattleEventId, out lastWonEventView) && lastWonEventView != null)
                    {
						//reset the _lastWonBattleEventId in case if player exits the game without winning another battle
						WorldMapManager.Instance.LastWonBattleEventId = string.Empty;
						GameManager.Instance.SaveImmediately();
						lastWonEventView.BringIn();
					}
                }
            }
        }
    }
    
    /// <summary>
    /// Runs after every Update of the frame, so views and lines follow any change made during
    /// Update.
    /// </summary>
    private void LateUpdate()
    {
        if (_initialized)
        {
            UpdatePositions();
        }
    }
    
    /// <summary>
    /// Shows just one caravan flag and hides the rest. Among caravans that are not Disabled, it
    /// keeps the one whose distance from the origin is closest to the focus point's distance from
    /// the origin. The chosen one is shown as Closed, and becomes Enabled and stored only if a
    /// caravan is available.
    /// </summary>
    private void InitCaravanPosition()
    {
        WorldMapEventView closestCaravanTrigger = null;
        
        WorldMapEventView currentFocusePoint = null;
        
        if ((_currentEventView != null) && WorldMapManager.Instance.FocusOnLastBattle)
        {
            currentFocusePoint = _currentEventView;
        }
        else
        {
            currentFocusePoint = _lastSelectedEvent;
        }
        
        // reset the caravan visibility
        WorldMapManager.Instance.IsCaravanVisible = false;
        foreach(KeyValuePair<string, WorldMapEventView> validEvents in _eventsList)
        {
            if (validEvents.Value.EventData.EventType == WorldMapEventData.WorldMapEventType.Caravan)
            {
                validEvents.Value.Hide();
                validEvents.Value.CurrentWorldButton.SetActiveRecursively(false); 
                                
                if (validEvents.Value.State != WorldMapEventData.WorldMapEventState.Disabled)                     // it is enabled
                {
                    if (closestCaravanTrigger == null)
                        closestCaravanTrigger = validEvents.Value;
                    else 
                    {
                        if (currentFocusePoint != null)
                        {
                            // Compares distances from the origin, not the distance between the
                            // points. Example: focus magnitude 10, kept caravan 4, new caravan 13
                            // gives 6 > 3, so the new one replaces it. On a tie the earlier
                            // caravan stays.
                            if (Mathf.Abs(closestCaravanTrigger.Position.magnitude - currentFocusePoint.Position.magnitude) > 
                                Mathf.Abs(validEvents.Value.Position.magnitude - currentFocusePoint.Position.magnitude))
                            {
                                closestCaravanTrigger.Hide();
                                closestCaravanTrigger = validEvents.Value;
                            }
                            else
                                validEvents.Value.Hide();
                        }
                        else
                        {
                            // With no focus point, each later caravan replaces the earlier one, so
                            // the last one enumerated is kept.
                            closestCaravanTrigger.Hide();
                            closestCaravanTrigger = validEvents.Value;
                        }
                    }
                }
            }
        }
        
        if (closestCaravanTrigger != null)
        {
            closestCaravanTrigger.State = WorldMapEventData.WorldMapEventState.Closed;
            closestCaravanTrigger.CurrentWorldButton.SetActiveRecursively(true);
            closestCaravanTrigger.Show();
        }
        
        if (WorldMapManager.Instance.IsCaravanAvailable)
        {
            if (closestCaravanTrigger != null)
            {
                closestCaravanTrigger.State = WorldMapEventData.WorldMapEventState.Enabled;
                _caravanEvent = closestCaravanTrigger;
            }
        }
    }
    
    /// <summary>
    /// Unlocks Disabled events whose dependencies are done, picks the focusable non-side event to
    /// focus, moves the camera there when that pick changes, and refreshes act mastery. It also
    /// keeps visible caravan states in step with availability, or enables all events once when
    /// EnableAllBattles is on.
    /// </summary>
    private void UpdateEvents()
    {
        // update the act control
        WorldMapEventView[] listActs = new WorldMapEventView[WorldMapManager.Instance.Acts.Length];
        
        
        WorldMapEventView newFurthestBattle = null;
        int actIndex = 0;
        
        // is this the highest event we've found ?
        if (!WorldMapManager.Instance.EnableAllBattles)
        {
            foreach(KeyValuePair<string, WorldMapEventView> validEvents in _eventsList)
            {
                if (validEvents.Value.State == WorldMapEventData.WorldMapEventState.Disabled)
                {
                    // enable this event only when all its dependencies are Completed or Closed
                    bool mustEnableEvent = true;

                    // Dependencies that are null or have no view are skipped. An event with no
                    // countable dependencies is therefore enabled on the first pass. Example: B
                    // depends on A; once A is Completed or Closed, B becomes Enabled on the next
                    // call.
                    foreach (WorldMapEventData it in validEvents.Value.EventData.EventDependency)
                    {
                        WorldMapEventView depEvent;
                        
                        // find the dependency
                        if (it != null && _eventsList.TryGetValue(it.Id, out depEvent))
                        {
							if  (depEvent.State != WorldMapEventData.WorldMapEventState.Completed && depEvent.State != WorldMapEventData.WorldMapEventState.Closed)
							{
								mustEnableEvent = false;
								break;
							}
                        }
                    }

                    if (mustEnableEvent)
                    {
                        validEvents.Value.State = WorldMapEventData.WorldMapEventState.Enabled;
						
                        // set the event as the selected of the map

                        // if this is a selectable event
                        if (validEvents.Value.EventData.IsFocuseable && validEvents.Value.EventData.EventType != WorldMapEventData.WorldMapEventType.SideBattle)
                        {
                            validEvents.Value.IsFocused = true;
                            newFurthestBattle = validEvents.Value;
                            // Clearing the previous pick makes the block after the loop take its
                            // first branch, which also writes the manager's CurrentEventData.
                            _lastSelectedEvent = null;
                        }
                    }
                }
                // **check if we are in side battle.
                else if (_lastSelectedEvent == null && validEvents.Value.State == WorldMapEventData.WorldMapEventState.Enabled)
                {
                    // When nothing is selected, any already-enabled focusable non-side event can
                    // become the pick, and the last one enumerated wins.
                    if (validEvents.Value.EventData.IsFocuseable && validEvents.Value.EventData.EventType != WorldMapEventData.WorldMapEventType.SideBattle)
                        newFurthestBattle = validEvents.Value;
                }
                
                if (validEvents.Value.EventData.ActDelimiter)
                {
                    listActs[actIndex] = validEvents.Value;
                    actIndex++;
                }
                
                // Rewritten every frame, so a visible caravan flips between Enabled and Closed as
                // soon as availability changes.
                if (validEvents.Value.EventData.EventType == WorldMapEventData.WorldMapEventType.Caravan && validEvents.Value.Visible )
                {
                    if (WorldMapManager.Instance.IsCaravanAvailable)
                    {
                        validEvents.Value.State = WorldMapEventData.WorldMapEventState.Enabled;
                    }
                    else
                    {
                        validEvents.Value.State = WorldMapEventData.WorldMapEventState.Closed;
                    }
                }
                
            }
              
            // Focus is set up only when there is a new pick and nothing was selected before.
            if (_lastSelectedEvent == null && newFurthestBattle != null)
            {
                WorldMapManager.Instance.CurrentEventData = newFurthestBattle.EventData;

                _lastSelectedEvent = newFurthestBattle;
                _lastSelectedEvent.IsFocused = true;

                if (_currentEventView != null && WorldMapManager.Instance.FocusOnLastBattle)  //By default, always focus current battle
                {
                    JumpToTarget(_currentEventView);
                } 
                else
                {
                    JumpToTarget(_lastSelectedEvent);
                }
                
                CalculateActsMasteryLevel();
            }
            else if (_lastSelectedEvent != null && newFurthestBattle != null && _lastSelectedEvent != newFurthestBattle)
            {          
                // A different pick replaces the old one. JumpToTarget still writes the manager's
                // current event, but only while the state is Exploring.
                _lastSelectedEvent = newFurthestBattle;
                _lastSelectedEvent.IsFocused = true;

                if (_currentEventView != null && WorldMapManager.Instance.FocusOnLastBattle)  //By default, always focus current battle
                {
                    JumpToTarget(_currentEventView);
                } 
                else
                {
                    JumpToTarget(_lastSelectedEvent);
                }
                
                CalculateActsMasteryLevel();
            }
        }
        else if (!_enabledAllEvents)
        {
            // Reached only when EnableAllBattles was turned on after Init. It sets the State of
            // each data-enabled event model in the manager's list.
            _enabledAllEvents = true;
            
            foreach(KeyValuePair<string, WorldMapEvent> item in WorldMapManager.Instance.EventsList)
            {
                if (item.Value.EventData.Enabled)
                {
                    item.Value.State = WorldMapEventData.WorldMapEventState.Enabled;
                }
            }
        }
    }
    
     /// <summary>
     /// Broadcasts the stored visibility state to subscribers, if there are any.
     /// </summary>
     public void UpdateEventVisibility()
    {
        if (EventChangeVisibility != null)
        {
            EventChangeVisibility.Invoke(_visibilityState);
        }
    }
    
    /// <summary>
    /// Refreshes each event view, then every dotted line, from LateUpdate.
    /// </summary>
    private void UpdatePositions()
    {
         foreach (KeyValuePair<string, WorldMapEventView> item in _eventsList)
         {
            item.Value.Update();
         }
         
        foreach (DottedLineView line in _dottedLinesView)
        {             
            line.UpdateSizeAndRotation();
        }
    }
    
    // Update the EventState when the player finished a battle
    public void CalculateActsMasteryLevel()
    {
        // create our own controls to control the updates
        foreach (WorldMapAct item in WorldMapManager.Instance.Acts)
        {
            // For each act, looks only at battles and side battles that have a view. The act is
            // Locked if all of them are Disabled, Complete if every one with battle data has three
            // stars, and Incomplete otherwise. Example: states Completed, Enabled, Disabled with
            // stars 3, 3, none gives Incomplete.
            bool disabledEvents = true;
            bool allThreeStars  = true;
            WorldMapEventView enventView = null;
            
            foreach (WorldMapEventData ev in item.Events)
            {
                if (_eventsList.TryGetValue(ev.Id, out enventView))
                {
                    if ((enventView.EventData.EventType == WorldMapEventData.WorldMapEventType.Battle) || (enventView.EventData.EventType == WorldMapEventData.WorldMapEventType.SideBattle)) //Consider SideBattle events also as Battles in order to count the stars
                    {
                        disabledEvents = disabledEvents && (enventView.State == WorldMapEventData.WorldMapEventState.Disabled);
                        
						WorldMapBattleEventData data = enventView.EventData as WorldMapBattleEventData;
						if (data != null)
						{
							// Stars come from the view's scene event, and only events carrying
							// battle data count.
							allThreeStars = allThreeStars && (enventView.SceneEvent.MasteryLevel == WorldMapActData.CombatData.EventMasteryLevel.LevelThree);
						}
                    }
                }
            }

            // An act with no counted battles also ends up Locked, because both flags start true.
            if (disabledEvents)
            {
                item.MasteryLevel = WorldMapActData.ActMasteryLevel.Locked;
            } 
            else if (allThreeStars)
            {
                item.MasteryLevel = WorldMapActData.ActMasteryLevel.Complete;
            } 
            else
            {
                item.MasteryLevel = WorldMapActData.ActMasteryLevel.Incomplete;
            }
        }
    }
    
    #region BannerEvents
    

    /// <summary>
    /// Handles a tap on an event flag. When no info is showing, it maps the event type to a panel
    /// type and starts bringing in the flag panel of a newly tapped event. It then runs the type's
    /// action: a first tap moves the camera, and a repeat tap on the current comic or caravan plays
    /// it or grants the reward.
    /// </summary>
    void OnBannerHit(WorldMapEventView curEvent)
    {
        if (!_bringingInFlag)
        {
            if (!_showingInfo)
            {
                if (curEvent.ButtonPanel != null)
                {
                    // Event types without a mapping stay None, and no bring-in starts for them.
                    _curEventType = MapEventType.None;
                    
                    switch (curEvent.EventData.EventType)
                    {
                        case WorldMapEventData.WorldMapEventType.Battle:
                        {
                            WorldMapBattleEventData battleData = (WorldMapBattleEventData)curEvent.EventData;
                            
                            if (battleData != null && battleData.IsBoss)
                            {
                                _curEventType = MapEventType.Boss;
                            }
                            else
                            {
                                _curEventType = MapEventType.Battle;
                            }
                            break;
                        }
						case WorldMapEventData.WorldMapEventType.SideBattle:
                        {
                            _curEventType = MapEventType.SideBattle;
                            break;
                        }
                        case WorldMapEventData.WorldMapEventType.Cinematic:
                        {
                            _curEventType = MapEventType.Comics;
                            break;
                        }
                        case WorldMapEventData.WorldMapEventType.Caravan:
                        {
                            _curEventType = MapEventType.Caravan;
                            break;
                        }
                    }
                    
                    // This compares against the previous current event, before MoveToTarget below
                    // replaces it. By the time FinishedEventBringIn runs, _currentEventView
                    // already points at the tapped event.
                    if ((_currentEventView != curEvent) && (_curEventType != MapEventType.None))
                    {
                        curEvent.ButtonPanel.AddTempTransitionDelegate(FinishedEventBringIn);
                        
                        _bringingInFlag = true;
                        
                        curEvent.ButtonPanel.BringIn();
                    }
                }
            }
            else
            {
                
                // we clikced on another trigger and we were already showing enemy info
                // so queue it until the current one is dismissed
                if (_currentEventView != curEvent)
                {
                    // The queued tap is replayed by OnBannerDismiss once the current banner is
                    // gone.
                    _queueShowEvent = curEvent;
                    
                    return;
                }
                
                // we clicked on the same trigger and we are showing enemy info
                // this can't happen because the enemy info blocks input
                // if it happens just return because it is a fail
                
                if (curEvent.State != WorldMapEventData.WorldMapEventState.Enabled
				&& curEvent.State != WorldMapEventData.WorldMapEventState.Completed)
                {
                    // Only an Enabled or Completed current event goes on to the action switch.
                    return;
                }
            }
        
            // continue in the transition callback
            switch (curEvent.EventData.EventType)
            {
                // Battles act only on a first tap. Once info is showing, the fight button goes
                // through OnEventHit instead.
                case WorldMapEventData.WorldMapEventType.Battle:
				case WorldMapEventData.WorldMapEventType.SideBattle:
                {
                    WorldMapBattleEventData battleData = (WorldMapBattleEventData)curEvent.EventData;
                    
                    if (!_showingInfo)
                    {
                        if (battleData != null)
                        {				
                            _currentArenaData  = battleData.ArenaData;
                            _currentCombatData = battleData.CombatData;

                            // same menu actions suffice to verify if the battle is valid
                            if (_currentArenaData != null && _currentCombatData != null)
                            {
                                SoundManager.Instance.PlaySoundEffect(_battleTapSound);
                                
                                MoveToTarget(curEvent);
                                
                                // Set after the move, so MoveToTarget and JumpToTarget do nothing
                                // further until the state is back to Exploring.
                                _state = WorldMapState.QueueingCombat;
                                
                                // SIMULATES VICTORY - TESTING ONLY
                                if (WorldMapManager.Instance.WinNextClickedBattle)
                                {
                                    WorldMapManager.Instance.PlayerVictory(WorldMapActData.CombatData.EventMasteryLevel.LevelThree);
                                }
                            }
                        }
                    }
                    
                break;
                }
                case WorldMapEventData.WorldMapEventType.Cinematic:
                {
                    WorldMapComicStripEventData comicStripEvent = (WorldMapComicStripEventData)curEvent.EventData;
                    
                    if (comicStripEvent != null && comicStripEvent.ComicStripData != null)
                    {
                        // The first tap focuses the comic. A second tap on the current comic,
                        // which arrives through OnBannerInfoHit, plays it.
                        if (curEvent != _currentEventView)
                        {
                            SoundManager.Instance.PlaySoundEffect(_cinematicsTapSound);
                            
                            MoveToTarget(curEvent);
                            _currentCinematicVideoData = comicStripEvent.ComicStripData;
                            _state = WorldMapState.QueueingComicStrip;
                            
                            // Tells the wrapper whether the comic is locked or unlocked, based on
                            // the event's state.
                            if (curEvent.State == WorldMapEventData.WorldMapEventState.Disabled)
                            {
                                PlayHavenManagerWrapper.Instance.ShowOnComicLocked(comicStripEvent.ComicNumber, false);
                            }
                            
                            if (curEvent.State == WorldMapEventData.WorldMapEventState.Completed)
                            {
                                PlayHavenManagerWrapper.Instance.ShowOnComicUnlocked(comicStripEvent.ComicNumber, false);
                            }
                            
                        }
                        else
                        {
                            _showingInfo = false;
                            
                            // Relies on the first tap's MoveToTarget having written this comic
                            // into the manager's CurrentEventData.
                            WorldMapComicStripEventData cinemaData = (WorldMapComicStripEventData)WorldMapManager.Instance.CurrentEventData;

                            FlurryManager.Instance.Caller.ComicsPlayback(false, cinemaData.Id);
                            
                            if (EventGotoCinematic != null)
                            {
                                EventGotoCinematic.Invoke();
                            }
                        }
                    }
                    break;
                }
                case WorldMapEventData.WorldMapEventType.Caravan:
                {
                    WorldMapCaravanEventData caravanEvent = (WorldMapCaravanEventData)curEvent.EventData;
                    if (caravanEvent != null )
                    {
                        // Like comics, the first tap only moves the camera and the second tap on
                        // the current caravan grants the reward.
                        if (curEvent != _currentEventView)
                        {
                            SoundManager.Instance.PlaySoundEffect(_caravanTapSound);
                            
                            MoveToTarget(curEvent);
                            _state = WorldMapState.QueueingCaravan;
                        }
                        else
                        {
                            _showingInfo = false;
                        
                            SpriteText spriteText = curEvent.CurrentWorldButton.gameObject.GetComponentInChildren<SpriteText>();
                            if (spriteText != null)
                            {
                                // Shows a +1 label on the caravan button at local y 0.08.
                                spriteText.Text = "+1";
                                spriteText.Hide(false);
                                spriteText.transform.localPosition = new Vector3(spriteText.transform.localPosition.x, 0.08f, spriteText.transform.localPosition.z);
                            }
                            
                            _state = WorldMapState.Exploring;
                            WorldMapCaravanEventData curCaravanEvent = (WorldMapCaravanEventData)_currentEventView.EventData;
                            
                            if (curCaravanEvent != null)
                            {
                                if (curCaravanEvent.ItemReward.Item != null)
                                {
                                    FlurryManager.Instance.Caller.HCReceivedSource = "CaravanReward";

                                    // The reward goes to the profile before the caravan timer is
                                    // reset and the popup is shown.
                                    _playerProfile.AddRewardItem(curCaravanEvent.ItemReward.Item);
                                    
                                    if (spriteText != null)
                                    {
                                        // The caravan is closed and its label moved down to y
                                        // -0.01 only when the label exists.
                                        _currentEventView.State = WorldMapEventData.WorldMapEventState.Closed;
                                        spriteText.transform.localPosition = new Vector3(spriteText.transform.localPosition.x, -0.01f, spriteText.transform.localPosition.z);
                                    }
                                    
                                    FlurryManager.Instance.Caller.Caravan(
                                        curCaravanEvent.ItemReward.Item,
                                        WorldMapManager.Instance.CaravanMinutesInterval,
                                        WorldMapManager.Instance.CaravanTimerLastEvent);
                                                                        
                                    WorldMapManager.Instance.IsCaravanVisible = false;
                                    WorldMapManager.Instance.ResetCaravanTimer();

                                    // The localized description is a format string that receives
                                    // the localized item name.
                                    string description = string.Format(LocaleManager.GetString(_caravanPopupDesc), LocaleManager.GetString(curCaravanEvent.ItemReward.Item.Name));

                                    PopupManager.Instance.ShowSimpleIconPopup(
                                        _caravanPopupTitle,
                                        description,
                                        PopupManager.PopupType.BigIcon,
                                        curCaravanEvent.ItemReward.Item.ThumbImagePrefab);
                                }
                                else
                                {
                                    Debug.LogWarning("WorldMapController - Error at: " + curCaravanEvent.name + " (Caravan must provide a item as reward!");
                                }
                            }
                        }
                    }
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// Shared path for the one-time auto-focus and the battle panel's fight button. It brings in an
    /// Enabled or Completed flag unless info is already showing. For a valid battle it either
    /// starts combat, when the current event is tapped again while info is shown, or moves the
    /// camera to queue combat.
    /// </summary>
    void OnEventHit(WorldMapEventView curEvent)
    {
        if (curEvent.ButtonPanel != null)
        {
            // dont't hide shadows
            if (curEvent.State == WorldMapEventData.WorldMapEventState.Enabled 
			 || curEvent.State == WorldMapEventData.WorldMapEventState.Completed)
            {
                if (curEvent.EventData.EventType == WorldMapEventData.WorldMapEventType.Battle
				 || curEvent.EventData.EventType == WorldMapEventData.WorldMapEventType.SideBattle)
                {
                    // Only battle panels get the callback that opens the info panel once the flag
                    // has animated in.
                    curEvent.ButtonPanel.AddTempTransitionDelegate(FinishedEventBringIn);
                }
                
                // dont' show banner info because we already do this when he clicks on the banner
                if (!_showingInfo)
                {
                    curEvent.ButtonPanel.BringIn();
                }
            }
        }
        
        
        switch (curEvent.EventData.EventType)
        {
            //Consider SideBattles
            case WorldMapEventData.WorldMapEventType.Battle:
            case WorldMapEventData.WorldMapEventType.SideBattle:
            {
                WorldMapBattleEventData battleData = (WorldMapBattleEventData)curEvent.EventData;
                
                if (battleData != null)
                {
                    _currentArenaData     = battleData.ArenaData;
                    _currentCombatData    = battleData.CombatData;

                    // same menu actions suffice to verify if the battle is valid
                    if (_currentArenaData != null && _currentCombatData != null)
                    {
                        // check if it was already clicked on the map banner
                        if (curEvent.State == WorldMapEventData.WorldMapEventState.Enabled 
						 || curEvent.State == WorldMapEventData.WorldMapEventState.Completed)
                        {
                            // already showing enemy info
                            if (_showingInfo)
                            {
                                // if we click on the current event, just go to combat
                                if (EventGotoCombat != null && curEvent == _currentEventView)
                                {
                                    FlurryManager.Instance.Caller.MapActivity("Combat");
                                    EventGotoCombat.Invoke();
                                    if (EventClickedOnBattle != null)
                                    {
                                        EventClickedOnBattle.Invoke();
                                    }
                                }
                                else if (EventGotoCombat != null && curEvent != _currentEventView)
                                {
                                    SoundManager.Instance.PlaySoundEffect(_battleTapSound);
                                    
                                    // Detaching OnDismiss means the info panel that is leaving
                                    // will not run the dismissal cleanup. The state is set back to
                                    // Exploring so that MoveToTarget accepts the new event.
                                    _eventInfoPanel[(int)_curEventType].RemoveDismissDelegate(OnDismiss);
                                    _state = WorldMapState.Exploring;

                                    MoveToTarget(curEvent);
                                    
                                    _state = WorldMapState.QueueingCombat;
                                    
                                    // SIMULATES VICTORY - TESTING ONLY
                                    if (WorldMapManager.Instance.WinNextClickedBattle)
                                    {
                                        WorldMapManager.Instance.PlayerVictory(WorldMapActData.CombatData.EventMasteryLevel.LevelThree);
                                    }
                                }
                            }
                            // continue to transition
                            else
                            {
                                MoveToTarget(curEvent);
                                _state = WorldMapState.QueueingCombat;
                                
                                // SIMULATES VICTORY - TESTING ONLY
                                if (WorldMapManager.Instance.WinNextClickedBattle)
                                {
                                    WorldMapManager.Instance.PlayerVictory(WorldMapActData.CombatData.EventMasteryLevel.LevelThree);
                                }
                            }
                        }
                    }
                }
                
                break;
            }
        }
    }
    
    /// <summary>
    /// Reacts only to taps, and always acts on the current event rather than on the button that was
    /// tapped.
    /// </summary>
    void OnEventInfoHit(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            OnEventHit(_currentEventView);
        }
    }
    
    /// <summary>
    /// Reacts only to taps, and routes the current comic or caravan into OnBannerHit as a repeat
    /// tap.
    /// </summary>
    void OnBannerInfoHit(ref POINTER_INFO inf)
    {
		
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            OnBannerHit(_currentEventView);
        }
    }
    
    #endregion
    
    #region Infopanels
    
    /// <summary>
    /// After a 0.1 second wait, chooses the panel type from the current event, marks the view as
    /// showing info, brings in that panel with dismissal and scale callbacks, places it against the
    /// flag's anchors, and raises EventClickedOnFlag. An unmapped event type leaves _curEventType
    /// at its previous value.
    /// </summary>
    public IEnumerator ShowEventInfo()
    {
        yield return new WaitForSeconds(0.1f);
        
        if ((_eventInfo != null) && (_currentEventView != null))
        {
            switch (_currentEventView.EventData.EventType)
            {
				case WorldMapEventData.WorldMapEventType.SideBattle:
                {
                        _curEventType = MapEventType.SideBattle;
                    break;
                }
                case WorldMapEventData.WorldMapEventType.Battle:
                {
                    WorldMapBattleEventData battleData = (WorldMapBattleEventData)_currentEventView.EventData;
                    
                    if (battleData != null && battleData.IsBoss)
                    {
                        _curEventType = MapEventType.Boss;
                    }
                    else
                    {
                        _curEventType = MapEventType.Battle;
                    }

                    break;
                }
                case WorldMapEventData.WorldMapEventType.Cinematic:
                {
                    _curEventType = MapEventType.Comics;
                    break;
                }
                case WorldMapEventData.WorldMapEventType.Caravan:
                {
                    _curEventType = MapEventType.Caravan;
                    break;
                }
            }
			
			
            _currentEventView.ShowingInfo = true;

            _eventInfoPanel[(int)_curEventType].AddDismissDelegate(OnDismiss);
            _eventInfoPanel[(int)_curEventType].AddTempTransitionDelegate(FinishedInfoBringIn);
            _eventInfoPanel[(int)_curEventType].BringIn();
            
            // Looked up on the panel root, not its children. With EventInfoUI on the root, the
            // panel is placed through the flag's left or right anchor; without it, the panel is
            // reparented under the flag button.
            EventInfoUI eventInfoUI = _eventInfo[(int)_curEventType].GetComponent<EventInfoUI>();

            //Relative parenting necessary for letting the prefab xy location being independent from flag xy location (the father)
            Transform trans = _currentEventView.CurrentWorldButton.transform;
            if (eventInfoUI)
            {
                if (_currentEventView.EventData.ShowInfoOnLeft)
						trans = _currentEventView.ButtonController.InfoLeftAnchor;
                else
                   		trans = _currentEventView.ButtonController.InfoRightAnchor;
            }
            else
            {
                Utils.SetParent(_eventInfo[(int)_curEventType].transform, _currentEventView.CurrentWorldButton.transform);
            }
			
            if (_eventInfoUI != null)
            {
                _eventInfoUI[(int)_curEventType].SetEventInfo(_currentEventView, _leftAnchor, _rightAnchor, trans, _currentEventView.EventData.ShowInfoOnLeft);
            }
            
            if (EventClickedOnFlag != null)
            {
                EventClickedOnFlag.Invoke();
            }
        }
    }
    
    /// <summary>
    /// Forces the panel's scale back to 1 on every axis once the bring-in transition ends, whatever
    /// scale the animation left.
    /// </summary>
    private void FinishedInfoBringIn(UIPanelBase panel, EZTransition trans)
    {
        panel.transform.localScale = new Vector3(1f,1f,1f);
    }
    
    public Vector3 GetEventInfoPosition()
    {
        return _eventInfo[(int)_curEventType].transform.position;
    }
    
    /// <summary>
    /// Returns the zero vector when no event is current.
    /// </summary>
    public Vector3 GetCurrentFlagPosition(){
		
		if (_currentEventView != null)
		{
        	return _currentEventView.GetFlagPos();
		}
		return Vector3.zero;
    }
    
	
    /// <summary>
    /// Runs when the info panel is dismissed. It hands the panel back, sends the flag panel away
    /// with OnBannerDismiss chained, deselects the event, and shows the boss or mastery effect
    /// again at scale 1 if this is the furthest battle.
    /// </summary>
    void OnDismiss(UIPanelBase panel)
    {	
        DisableEventInfo();
        
        if (_currentEventView != null && _currentEventView.ButtonPanel != null)
        {
            _currentEventView.ShowingInfo = false;
            _currentEventView.ButtonPanel.AddDismissDelegate(OnBannerDismiss);
            _currentEventView.ButtonPanel.Dismiss();
        
            // cleanup the selection
            _currentEventView.Selected = false;
            
            
			if(_currentEventView.EventData.EventType == WorldMapEventData.WorldMapEventType.Battle || (_currentEventView.EventData.EventType == WorldMapEventData.WorldMapEventType.SideBattle)) //Consider SideBattle events also as Battles
            {
                WorldMapBattleEventData battleData = (WorldMapBattleEventData)_currentEventView.EventData;
                if (battleData != null && battleData == WorldMapManager.Instance.GetFurthestBattle())
                {
                    if (battleData.IsBoss)
                    {
                        if (_bossEffect != null)
                        {
                            _bossEffect.transform.localScale = Vector3.one;
                            _bossEffect.SetActiveRecursively(true);
                        }
                    }
                    else
                    {
                        if (_masteryEffect != null)
                        {
                            _masteryEffect.transform.localScale = Vector3.one;
                            _masteryEffect.SetActiveRecursively(true);
                        }
                    }
                }
            }
        }
		if (_dismissEnemyInfoSfx != null)
		{
			SoundManager.Instance.PlaySoundEffect(_dismissEnemyInfoSfx);
		}
    }
    
    /// <summary>
    /// Re-enables the button that MoveToTarget or JumpToTarget disabled, and clears the current
    /// event and the showing flag. It then replays any queued tap, which is cleared only after
    /// OnBannerHit has used it.
    /// </summary>
    void OnBannerDismiss(UIPanelBase panel)
    {
        _currentEventView.Button.controlIsEnabled = true;
        _currentEventView.ButtonPanel.RemoveDismissDelegate(OnBannerDismiss);
        
        _currentEventView = null;
        _showingInfo = false;
        
        if (_queueShowEvent != null)
        {
            OnBannerHit(_queueShowEvent);
            _queueShowEvent = null;
        }
    }
    
    // callback that is called when the infopanel has finished its brigin in animation
    // should trigger the logic that moves the camera and waits for move to complete
    void FinishedEventBringIn(UIPanelBase panel, EZTransition trans)
    {
        if (_currentEventView != null)
        {
            // The coroutine waits 0.1 seconds, so _showingInfo is already true when the info panel
            // starts.
            StartCoroutine(ShowEventInfo());
            
            _showingInfo = true;
            _bringingInFlag = false;
            
            if (_currentEventView.EventData.EventType == WorldMapEventData.WorldMapEventType.Battle 
			 || _currentEventView.EventData.EventType == WorldMapEventData.WorldMapEventType.SideBattle) //Consider SideBattle events also as Battles
            {
                WorldMapBattleEventData battleData = (WorldMapBattleEventData)_currentEventView.EventData;
                if (battleData != null 
				 && battleData == WorldMapManager.Instance.GetFurthestBattle())
                {
                    // The furthest battle's effect is moved onto the flag panel at local z -0.1
                    // and kept hidden while its info shows. OnDismiss turns it back on.
                    if (battleData.IsBoss)
                    {
                        if (_bossEffect != null)
                        {
                            Utils.SetParent(_bossEffect.transform, panel.transform);
                            _bossEffect.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
                            _bossEffect.SetActiveRecursively(false);
                        }
                    }
                    else
                    {
                        if (_masteryEffect != null)
                        {
                            Utils.SetParent(_masteryEffect.transform, panel.transform);
                            _masteryEffect.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
                            _masteryEffect.SetActiveRecursively(false);
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Raises EventHidedFlag, puts the current type's info panel back under this controller and
    /// returns to Exploring, which allows camera moves again.
    /// </summary>
    void DisableEventInfo()
    {

		if (EventHidedFlag != null)
		{
			EventHidedFlag.Invoke();
		}
		
        Utils.SetParent(_eventInfo[(int)_curEventType].transform, transform);
        _state = WorldMapState.Exploring;
    }
    
    #endregion
    
    /// <summary>
    /// Only in Exploring: makes the event current, disables its button, writes it into the manager
    /// and smoothly moves the camera. The target is shifted sideways so the info panel fits.
    /// Example: flag at x 40 with a background width of 3 shifts by 30, giving 10 when info shows
    /// on the left and 70 otherwise.
    /// </summary>
    void MoveToTarget(WorldMapEventView curEvent)
    {
        if (_state == WorldMapState.Exploring)
        {
            if (_currentEventView != null)
            {
                _currentEventView.Selected = false;
            }
            
            _currentEventView = curEvent;

            _currentEventView.Button.controlIsEnabled = false;
            
            WorldMapManager.Instance.CurrentEventData = _currentEventView.EventData;
            
            Vector3 target = curEvent.EventData.WorldPosition;
            
            if (curEvent.EventData.ShowInfoOnLeft)
            {
                // The shift uses the background width of the current type's panel, so
                // _curEventType must be set before the move.
                target = new Vector3(target.x - ((SpriteRoot)(_eventInfoUI[(int)_curEventType].Background)).width * 10.0f, target.y, target.z);
                
            }
            else
            {
                target = new Vector3(target.x + ((SpriteRoot)(_eventInfoUI[(int)_curEventType].Background)).width * 10.0f, target.y, target.z);
            }
            
            _cameraController.MoveToPosition(target);
        }
    }
    
    
    /// <summary>
    /// Same steps and offset as MoveToTarget, but the camera jumps straight to the target.
    /// </summary>
    void JumpToTarget(WorldMapEventView curEvent)
    {
        if (_state == WorldMapState.Exploring)
        {
            if (_currentEventView != null)
            {
                _currentEventView.Selected = false;
            }
            
            _currentEventView = curEvent;

            _currentEventView.Button.controlIsEnabled = false;
            
            WorldMapManager.Instance.CurrentEventData = _currentEventView.EventData;
            
            Vector3 target = curEvent.EventData.WorldPosition;
            
            if (curEvent.EventData.ShowInfoOnLeft)
            {
                // pixel to screen space conversion
                target = new Vector3(target.x - ((SpriteRoot)(_eventInfoUI[(int)_curEventType].Background)).width * 10.0f, target.y, target.z);
                
            }
            else
            {
                target = new Vector3(target.x + ((SpriteRoot)(_eventInfoUI[(int)_curEventType].Background)).width * 10.0f, target.y, target.z);
            }
            
            _cameraController.JumpToPosition(target);
        }
    }
    
    /// <summary>
    /// Subscribed to the camera's arrival event. It writes the current event back into the manager
    /// once the camera is there.
    /// </summary>
    public void OnMovedToTarget()
    {
        if (CurrentEventView != null)
        {
            WorldMapManager.Instance.CurrentEventData = CurrentEventView.EventData;
        }
    }
    
    /// <summary>
    /// Subscribed to camera swipes and does nothing with the distance.
    /// </summary>
    private void OnDidSwipe(float dist)
    { 
        
    }
    
    
    /// <summary>
    /// Looks up the manager's current event, marks it Completed and jumps the camera to it. The
    /// next UpdateEvents then unlocks whatever depended on it. If the id has no view, TryGetValue
    /// writes null into _currentEventView.
    /// </summary>
    public void PlayerVictory(WorldMapActData.CombatData.EventMasteryLevel mastery)
    {
        _eventsList.TryGetValue(WorldMapManager.Instance.CurrentEventData.Id, out _currentEventView);
        _currentEventView.State = WorldMapEventData.WorldMapEventState.Completed;
        
        JumpToTarget(_currentEventView);
    }
    
    /// <summary>
    /// Refocuses on the manager's current event without changing its state.
    /// </summary>
    public void PlayerLost()
    {
        _eventsList.TryGetValue(WorldMapManager.Instance.CurrentEventData.Id, out _currentEventView);

        JumpToTarget(_currentEventView);
    }
    

    
    /// <summary>
    /// Moves the camera to any point without changing the current event or the state.
    /// </summary>
    public void FocusOnWaypoint(Vector3 pos)
    {
        _cameraController.MoveToPosition(pos);
    }
	
	
    public static WorldMapController Instance
    {
        get
        {
            return _instance;
        }
    }
    
    public WorldMapCameraController CameraController
    {
        get
        {
            return _cameraController;
        }
    }

    
    /// <summary>
    /// Requires a current event view, since it reads its data directly.
    /// </summary>
    public WorldMapEventData CurrentEventData
    {
        get
        {
            return _currentEventView.EventData;
        }
    }
    
    public WorldMapEventView CurrentEventView
    {
        get
        {
            return _currentEventView;
        }
    }
    
    public ArenaData CurrentArenaData
    {
        get
        {
            return _currentArenaData;
        }
    }
    
    public WorldMapActData.CombatData CurrentCombatData
    {
        get
        {
            return _currentCombatData;
        }
    }
    
    public ComicStripData CurrentCinematic
    {
        get
        {
            return _currentCinematicVideoData;
        }
    }
    
    public EventVisibility VisibilityState
    {
        get
        {
            return _visibilityState;
        }
    }
    
    public int TotalEnabledBattles
    {
        get
        {
            return _totalEnabledBattles;
        }
    }
    
    public int TotalBattles
    {
        get 
        {
            return _totalBattles;
        }
    }

    public int TotalOneStarBattles
    {
        get
        {
            return _totalOneStarBattles;
        }
    }
    
    public int TotalTwoStarsBattles
    {
        get
        {
            return _totalTwoStarsBattles;
        }
    }
    
    public int TotalThreeStarsBattles
    {
        get
        {
            return _totalThreeStarsBattles;
        }
    }
    
    public PlayerProfile  Profile
    {
        get
        {
            return _playerProfile;
        }
        set
        {
            _playerProfile = value;
        }
    }
    
    /// <summary>
    /// When set, Update skips its one-time auto-focus. Because the one-time flag stays unset,
    /// clearing this later still allows the focus to happen once.
    /// </summary>
    public bool DisableAutoFocus
    {
        get
        {
            return _disableAutoFocus;
        }
        set
        {
            _disableAutoFocus = value;
        }
    }
    
    /// <summary>
    /// Payload of EventChangeVisibility.
    /// </summary>
    public enum EventVisibility
    {
        None = 0x0,
        Left,
        Right,
        Center,
    }
    /// <summary>
    /// Outgoing notifications. Combat and cinematic hand-offs fire from OnEventHit and OnBannerHit,
    /// flag shown or hidden from ShowEventInfo and DisableEventInfo, and battle click together with
    /// the combat hand-off.
    /// </summary>
    public Action EventGotoCombat;
    public Action EventGotoCinematic;
    public Action<EventVisibility> EventChangeVisibility;
    public Action<int>             EventChangeAct;
    public Action                  EventClickedOnFlag;
    public Action                  EventHidedFlag;
    public Action                  EventClickedOnBattle;  
    
    /// <summary>
    /// Values Exploring and the three Queueing values are written by this controller. Only
    /// Exploring lets the camera move to a new event.
    /// </summary>
    enum WorldMapState
    {
        None = 0x00,
        Exploring,
        QueueingCombat,
        QueueingComicStrip,
        QueueingCaravan,
        OnCombat,
        OnComicStrip,
    }
}
