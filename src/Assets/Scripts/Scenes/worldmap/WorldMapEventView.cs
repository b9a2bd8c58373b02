/*
 * Displays one world-map event as a button prefab parented to the UI camera and kept over the
 * event's projected world point. Changing State through the setter instantiates the prefab for the
 * new state. It then rewires the button, text, collider and sprite animation, and enables or
 * disables the collider. Each call to Update repositions the button and, for caravans, refreshes
 * the sprite and countdown text. A tap marks the view Selected, which moves the flag to a smaller
 * depth, and raises EventOnHit. ClearDelegate detaches the input handler and the button's data.
 */
using System;
using UnityEngine;

public class WorldMapEventView
{
	/// <summary>
	/// Localization key for the text shown on a closed caravan while server time is not loaded.
	/// </summary>
	[TextId]
	public string _popupOfflineTitleId = "popupOfflineTitle";

	private WorldMapEvent _event;
	private string _eventId;
	private GameObject _currentWorldButton;
	private Vector3 _position;
	private Camera _uiCamera;
	private bool _isFocused;
	private UIButton3D _button;
	private PackedSprite _sprite;
	private Transform _transform;
	private Transform _textTransform;
	private SpriteText _text;
	private MultiText _multiText;
	private BoxCollider _collider;
	private WorldMapButtonController _buttonController;
	private UIPanelBase _panel;
	private bool _visible;
	private bool _selected;
	private bool _showingInfo;
	/// <summary>
	/// Base depth for flags. Selected flags use this value minus 3.75, and SetFlagsZ overrides it
	/// until RestoreFlagsZ resets it to 25.
	/// </summary>
	private float _flagsZ = 25f;
	/// <summary>
	/// Raised on a tap, with this view passed as the argument.
	/// </summary>
	public Action<WorldMapEventView> EventOnHit;
	
	public WorldMapEventView(string id, WorldMapEvent curEvent, Vector3 position, Camera uiCamera)
	{
		_eventId = id;
		_event = curEvent;
		_position = position;
		_uiCamera = uiCamera;
		_visible = true;
		
		if(uiCamera == null)
		{
			Debug.LogWarning("Empty Camera!");
		}
		
		
		// The button is built straight away. If the state has no prefab or Camera.main is null, no
		// button is created and _transform stays unset.
		UpdateState();
	}

	public Transform EventTransform
	{
		get
		{
			return _transform;
		}
	}
	
	public WorldMapEventData EventData
	{
		get
		{
			return _event.EventData;
		}
	}
	
	public GameObject CurrentWorldButton
	{
		get
		{
			return _currentWorldButton;
		}
	}
	
	public bool Visible
	{
		get
		{
			return _visible;
		}
	}

	public UIButton3D Button
	{
		get
		{
			return _button;
		}
	}

	public UIPanelBase ButtonPanel
	{
		get
		{
			return _panel;
		}
	}
	
	public WorldMapEvent SceneEvent
	{
		set
		{
			_event = value;
		}
		
		get
		{
			return _event;
		}
	}
	
	public string EventId
	{
		get
		{
			return _eventId;
		}
		set
		{
			_eventId = value;
		}
	}
	
	public Vector3 Position
	{
		get
		{
			return _position;
		}
		
		set
		{
			_position = value;
		}
	}
	
	public bool IsFocused
	{
		get
		{
			return _isFocused;
		}
		set
		{
			_isFocused = value;
		}
	}
	
	public bool Selected
	{
		get
		{
			return _selected;
		}
		
		set
		{
			_selected = value;
		}
	}
	
	public bool ShowingInfo
	{
		get
		{
			return _showingInfo;
		}
		
		set
		{
			_showingInfo = value;
		}
	}

	public WorldMapButtonController ButtonController
	{
		get
		{
			return _buttonController;
		}
	}
	
	public WorldMapEventData.WorldMapEventState State
	{
		set
		{
			// The old and new states are compared before assigning, so the prefab is rebuilt only
			// on a real change. Setting the same state again leaves the current button untouched.
			bool updateState = _event.State != value;
			_event.State = value;
			
			if(updateState)
			{
				UpdateState();
			}
		}
		
		get
		{
			return _event.State;
		}
	}
	
	public void SetFlagsZ(float zValue)
	{
		_flagsZ = zValue;
	}
	
	public void RestoreFlagsZ()
	{
		_flagsZ = 25f;
	}
	
	private void UpdateState()
	{
		// The view is rebuilt first so that the collider toggled below belongs to the new prefab.
		UpdateView();

		switch(State)
		{
			case WorldMapEventData.WorldMapEventState.Enabled:
			case WorldMapEventData.WorldMapEventState.Completed:
			{
				if(_collider != null)
				{
					_collider.enabled = true;
				}
				break;
			}
			
			case WorldMapEventData.WorldMapEventState.Disabled:
			case WorldMapEventData.WorldMapEventState.Completing:
			case WorldMapEventData.WorldMapEventState.Closed:
			{
				if(_collider != null)
				{
					_collider.enabled = false;
				}
				break;
			}
		}
	}

	private void UpdateView()
	{
		// The prefab is picked by the state's integer value, so the StatePrefab order must follow
		// the enum order. A null entry keeps the existing button.
		GameObject statePrefab = _event.EventData.StatesViewData.StatePrefab[(int)_event.State];

		if(statePrefab != null && Camera.main != null)
		{
			if(_currentWorldButton != null)
			{
				// The previous button is destroyed before its replacement is created, so each view
				// owns one button at a time.
				GameObject.Destroy(_currentWorldButton.gameObject);
			}
			
			_currentWorldButton = GameObject.Instantiate(statePrefab) as GameObject;
			if(_currentWorldButton != null)
			{
				// Act titles only receive the localized description. Button, collider, controller
				// and sprite fields are not reassigned here, so they keep whatever an earlier
				// rebuild stored.
				if(_event.EventData.EventType == WorldMapEventData.WorldMapEventType.ActTitle)
				{
					_multiText = _currentWorldButton.GetComponentInChildren<MultiText>();
					if(_multiText != null)
					{
						WorldMapActTitleEventData eventData = (WorldMapActTitleEventData)_event.EventData;
						
						if(eventData != null)
						{
							_multiText.SetText(LocaleManager.GetString(eventData.ActDescription));
						}
					}
				}
				else
				{
					_button = _currentWorldButton.GetComponentInChildren<UIButton3D>();
					_collider = _currentWorldButton.GetComponentInChildren<BoxCollider>();
					_buttonController = _currentWorldButton.GetComponentInChildren<WorldMapButtonController>();
					_panel = _currentWorldButton.GetComponentInChildren<UIPanelBase>();
					
					if(_button)
					{
						_button.Data = _event;
							
						// The tap handler is attached to each newly instantiated button.
						// ClearDelegate removes it from the current one.
						_button.AddInputDelegate(OnButtonHit);

						_text = _button.GetComponentInChildren<SpriteText>();
						if(_text != null)
						{
							// Text starts hidden. Cinematics then show the localized map title,
							// and other non-caravan events show the event id. Caravans stay hidden
							// here and Update fills their text.
							_text.Hide(true);
							_textTransform = _text.transform;

							if(_event.EventData.EventType == WorldMapEventData.WorldMapEventType.Cinematic)
							{
								_text.Hide(false);							
								_text.text = LocaleManager.GetString(_event.EventData.MapTitle);
							}
							else if(_event.EventData.EventType != WorldMapEventData.WorldMapEventType.Caravan)
							{
								_text.Hide(false);
								_text.text = _event.EventId;						
							}
					
						}
					}
			
					_sprite = _currentWorldButton.GetComponentInChildren<PackedSprite>();
				
					if(_sprite)
					{
						if(_event.EventData.EventType == WorldMapEventData.WorldMapEventType.Battle ||
						   _event.EventData.EventType == WorldMapEventData.WorldMapEventType.SideBattle)
						{
							// Battle sprite frames: 0 when disabled, 1 when enabled with no
							// mastery, 2 once any mastery level is reached.
							if(_event.State == WorldMapEventData.WorldMapEventState.Disabled)
							{
								_sprite.DoAnim(0);
								if(_buttonController != null)
								{
									_buttonController.StarOne.SetActiveRecursively(false);
									_buttonController.StarTwo.SetActiveRecursively(false);
									_buttonController.StarThree.SetActiveRecursively(false);
								}
							}
							else
							{
								if(_event.MasteryLevel == WorldMapActData.CombatData.EventMasteryLevel.None)
								{
									_sprite.DoAnim(1);
								}
								else
								{
									_sprite.DoAnim(2);
								}
									
								if(_buttonController != null)
								{
									if(_event.MasteryLevel == WorldMapActData.CombatData.EventMasteryLevel.LevelOne)
									{
										// Stars match the mastery level (one, two or three), but
										// all are hidden for the event equal to
										// LastWonBattleEventId.
										if(_event.EventId != WorldMapManager.Instance.LastWonBattleEventId)
										{
											_buttonController.StarOne.SetActiveRecursively(true);
										}
										else
										{
											_buttonController.StarOne.SetActiveRecursively(false);
										}
										_buttonController.StarTwo.SetActiveRecursively(false);
										_buttonController.StarThree.SetActiveRecursively(false);
									}
									else if(_event.MasteryLevel == WorldMapActData.CombatData.EventMasteryLevel.LevelTwo)
									{
										if(_event.EventId != WorldMapManager.Instance.LastWonBattleEventId)
										{
											_buttonController.StarOne.SetActiveRecursively(true);
											_buttonController.StarTwo.SetActiveRecursively(true);
										}
										else
										{
											_buttonController.StarOne.SetActiveRecursively(false);
											_buttonController.StarTwo.SetActiveRecursively(false);
										}

										_buttonController.StarThree.SetActiveRecursively(false);
									}
									else if(_event.MasteryLevel == WorldMapActData.CombatData.EventMasteryLevel.LevelThree)
									{
										if(_event.EventId != WorldMapManager.Instance.LastWonBattleEventId)
										{
											_buttonController.StarOne.SetActiveRecursively(true);
											_buttonController.StarTwo.SetActiveRecursively(true);
											_buttonController.StarThree.SetActiveRecursively(true);
										}
										else
										{
											_buttonController.StarOne.SetActiveRecursively(false);
											_buttonController.StarTwo.SetActiveRecursively(false);
											_buttonController.StarThree.SetActiveRecursively(false);
										}
									}
									else
									{
										_buttonController.StarOne.SetActiveRecursively(false);
										_buttonController.StarTwo.SetActiveRecursively(false);
										_buttonController.StarThree.SetActiveRecursively(false);
									}
								}
							}
						}
				
						// Cinematic and caravan sprites use frame 0 for inactive states and frame
						// 1 otherwise. Caravans also treat Closed as inactive.
						if(_event.EventData.EventType == WorldMapEventData.WorldMapEventType.Cinematic)
						{
							if(_event.State == WorldMapEventData.WorldMapEventState.Disabled)
							{
								_sprite.DoAnim(0);
							}
							else
							{
								_sprite.DoAnim(1);
							}
						}

						if(_event.EventData.EventType == WorldMapEventData.WorldMapEventType.Caravan)
						{
							if(_event.State == WorldMapEventData.WorldMapEventState.Closed ||
							   _event.State == WorldMapEventData.WorldMapEventState.Disabled)
							{
								_sprite.DoAnim(0);
							}
							else
							{
								_sprite.DoAnim(1);
							}
						}
					}
				}
				
				// Parenting to the UI camera makes the localPosition set in UpdatePosition
				// relative to that camera.
				Utils.SetParent(_currentWorldButton.transform, _uiCamera.transform);
				_transform = _currentWorldButton.transform;
				UpdatePosition();
			}
		}
	}

	public void Update()
	{
		UpdatePosition();

		// Work is skipped unless both a button and its text exist, which rules out act titles.
		if(_button && _text != null)
		{
			if(_event.EventData.EventType == WorldMapEventData.WorldMapEventType.Cinematic)
			{
				if(!_showingInfo)
				{
					_text.Hide(false);
				}
				else
				{
					_text.Hide(true);
				}
			}

			if(_event.EventData.EventType == WorldMapEventData.WorldMapEventType.Caravan)
			{
				if(State == WorldMapEventData.WorldMapEventState.Enabled)
				{
					_sprite.DoAnim(1);
				}
				else if(State == WorldMapEventData.WorldMapEventState.Closed)
				{
					_sprite.DoAnim(0);
					_text.Hide(false);

					// The text is first cleared. While info is showing it stays empty; otherwise
					// it gets the caravan countdown when server time is loaded, or the offline
					// title when it is not. Each write happens only when the text actually
					// differs.
					string text = string.Empty;
					
					if(_text.Text != text)
					{
						_text.Text = text;
					}
					
					if(!_showingInfo)
					{
						if(TimeWrapper.Instance.IsServerTimeLoaded)
						{
							text = WorldMapManager.Instance.GetCaravanTime();
						}
						else
						{
							text = LocaleManager.GetString(_popupOfflineTitleId);
						}
					}
					
					if(_text.Text != text)
					{
						_text.Text = text;
					}
					
					// The transform is written only when its Y differs, so unchanged frames do not
					// reassign it.
					if(_textTransform.localPosition.y != 0.165f)
					{
						_textTransform.localPosition = new Vector3(_textTransform.localPosition.x, 0.165f, _textTransform.localPosition.z);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the world position of the button's child named Star2, or Vector3.zero when that
	/// child is absent.
	/// </summary>
	public Vector3 GetFlagPos()
	{
		if(_transform.Find("Star2") != null)
		{
			return _transform.Find("Star2").position;
		}
		
		return Vector3.zero;
	}

	private void UpdatePosition()
	{
		// Without a main camera the button keeps its last position.
		if(Camera.main != null)
		{
			Vector3 newPosition = Utils.GetUIPosFrom3DPointWorldMap(_position, _uiCamera);
			
			if(_event.EventData.EventType != WorldMapEventData.WorldMapEventType.ActTitle)
			{
				if(_selected)
				{
					// A selected non-title flag sits 3.75 below the base depth, so it is ordered
					// apart from unselected flags. Act titles always use the base depth.
					newPosition = new Vector3(newPosition.x, newPosition.y, _flagsZ - 3.75f);
				}
				else
				{
					newPosition = new Vector3(newPosition.x, newPosition.y, _flagsZ);
				}
			}
			else
			{
				newPosition = new Vector3(newPosition.x, newPosition.y, _flagsZ);
			}

			_transform.localPosition = newPosition;
		}
	}
	
	private void OnButtonHit(ref POINTER_INFO inf)
	{
		// Only taps select the view and notify listeners; other pointer events are ignored.
		if(inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			_selected = true;

			if(EventOnHit != null)
			{
				EventOnHit(this);
			}
		}
	}

	public void ClearDelegate()
	{
		if(_button)
		{
			_button.Data = null;

			_button.RemoveInputDelegate(OnButtonHit);
		}
	}
	
	public void Hide()
	{
		// The _visible guard makes repeated Hide or Show calls no-ops. Show also marks the caravan
		// visible on the manager, which Hide does not undo.
		if(_visible)
		{
			_currentWorldButton.gameObject.SetActiveRecursively(false);
			_visible = false;
		}
	}
	
	public void Show()
	{
		if(!_visible)
		{
			_currentWorldButton.gameObject.SetActiveRecursively(true);

			if(EventData.EventType == WorldMapEventData.WorldMapEventType.Caravan)
			{
				WorldMapManager.Instance.IsCaravanVisible = true;
			}
			
			_visible = true;
		}
	}
	
	public void BringIn()
	{
		// Uses the controller found at the last non-title rebuild and passes the event's mastery
		// level.
		_buttonController.BringIn(_event.MasteryLevel);
	}
}
