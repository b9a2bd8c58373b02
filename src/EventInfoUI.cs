/*
 * Drives a world-map event balloon. SetEventInfo fills it from the event's data. For Battle and
 * SideBattle events that means the enemy name, rank, icon, and a threat label and color taken from
 * the player's equipment score over the enemy's, plus a reward thumbnail for side battles. For
 * Cinematic events it means a title and description. ToggleControls then enables or locks the
 * fight and play controls from the event state, and Update keeps a caravan timer and item icon
 * current each frame. Init must set the player score first, and once anchors are given LateUpdate
 * keeps the balloon beside its parent.
 */
using UnityEngine;
using UnityGUI = UnityEngine.GUI;

public class EventInfoUI : MonoBehaviour
{
    public SpriteText _lblEnemyName;
    public SpriteText _lblEnemyRank;
    public SpriteText _lblEnemyThreat;
    public SpriteText _lblBattleNumber;
    public SpriteText _lblEnemyNameBattle;
    public Transform  _rewardIconPos;
    /// <summary>
    /// Thumbnail instance for the side-battle reward; each refresh with a reward item destroys the
    /// previous one before creating another.
    /// </summary>
    private GameObject _rewardImage;
    public GameObject _rewardCheck;
    public SpriteText _lblRewardItemName;
    public EnemyIconUI _enemyIcon;
    public ThreatLevelData _threat;

    //Update from dynamic ui elements
    public UIButton3D ButtonFight { get { return _buttonFight; } }
    public PackedSprite Background { get { return _background; } }

    public UIButton3D _buttonFight;
    public PackedSprite _buttonPlay;
    public PackedSprite _background;
    public PackedSprite _iconThreat;
    public PackedSprite _iconItem;
    public SpriteText   _lblTitle;
    public SpriteText   _lblDescription;
    public SpriteText   _lblTimer;
    public SpriteText   _lblLocked;

    /// <summary>
    /// Localized and followed by the furthest battle's number on the locked label.
    /// </summary>
    [TextId]
    public string       _labelFinishBattleId = "LabelFinishBattle";

    /// <summary>
    /// Shown in the caravan timer when server time hasn't loaded.
    /// </summary>
    [TextId]
    public string       _popupOfflineTitleId = "popupOfflineTitle";

    float _playerScore;

    private Transform _leftAnchor;
    private Transform _rightAnchor;
    private Transform _parent;
    private bool _showOnLeft;
    /// <summary>
    /// Original collider center, captured once so that every side offset starts from it instead of
    /// adding up across calls.
    /// </summary>
    private Vector3 _colliderInitialPos;
    private WorldMapEventView _eventView;
    /// <summary>
    /// Threat color from the last battle refresh; ToggleControls compares it to decide whether the
    /// threat icon shows.
    /// </summary>
    private Color _color;

    public void Awake()
    {
        // Needs a BoxCollider on this object; without one, GetComponent returns null and this line
        // throws.
        _colliderInitialPos = gameObject.GetComponent<BoxCollider>().center;
    }

    public void Init(PlayerProfile playerProfile)
    {
        _playerScore = playerProfile.GetEquipmentScore();
    }

    public void Init(PlayerProfile playerProfile, EnemyData enemyData)
    {
        _playerScore = playerProfile.GetEquipmentScore();
    }

    /// <summary>
    /// Stores the side and anchors before refreshing, so the collider offset below already uses the
    /// new side. The one-argument overload reuses whatever side was stored last, which is false by
    /// default.
    /// </summary>
    public void SetEventInfo(WorldMapEventView eventView,
        Transform leftAnchor,
        Transform rightAnchor,
        Transform parent,
        bool showOnLeft)
    {
        _leftAnchor = leftAnchor;
        _rightAnchor = rightAnchor;
        _parent = parent;
        _showOnLeft = showOnLeft;
        _eventView = eventView;
        
        SetEventInfo(eventView);
    }

    public void SetEventInfo(WorldMapEventView eventView)
	{
        // Events without data leave the balloon and controls untouched, because ToggleControls is
        // skipped as well.
        if(eventView.EventData == null)
		{
			return;
		}

        _eventView = eventView;

		if(eventView.EventData.EventType == WorldMapEventData.WorldMapEventType.Battle
			|| eventView.EventData.EventType == WorldMapEventData.WorldMapEventType.SideBattle)
		{
            // Battle and SideBattle events are expected to carry WorldMapBattleEventData; this
            // cast throws for any other type.
            WorldMapBattleEventData battleEventData = (WorldMapBattleEventData)eventView.EventData;

            //offset balloon collider
            Vector3 temp;
            // Shifts the collider center 0.045 along x: plus when shown on the left, minus when
            // shown on the right.
            if (_showOnLeft)
            {
                temp = new Vector3(_colliderInitialPos.x + 0.045f, _colliderInitialPos.y, _colliderInitialPos.z);
                gameObject.GetComponent<BoxCollider>().center = temp;
            }
            else
            {
                temp = new Vector3(_colliderInitialPos.x - 0.045f, _colliderInitialPos.y, _colliderInitialPos.z);
                gameObject.GetComponent<BoxCollider>().center = temp;
            }

			if(battleEventData != null)
			{
				string labelThreat;
				string nameTextId;
				string enemyRank;
				EnemyData enemyData = battleEventData.CombatData.EnemyData;
        		float score = enemyData.EnemyStats.Score;
				
				// Defaults to the last level's label and color, which are kept when the enemy
				// score is 0 or the ratio exceeds every limit.
				string threatLevel = _threat.Level[_threat.Level.Length - 1].Label;
        		_color = _threat.Level[_threat.Level.Length - 1].Color;

        		if(score == 0)
        		{
            		labelThreat = threatLevel;
        		}
        		else
        		{
            		// The first level in array order with ratio <= Limit wins. E.g. player 60
            		// against enemy 120 gives 0.5, which limits 0.4, 0.8 match at the second
            		// level.
            		float division = _playerScore / score;
				
					for(int i = 0; i < _threat.Level.Length; i++)
					{
						if(division <= _threat.Level[i].Limit)
						{
							threatLevel = _threat.Level[i].Label;
							_color = _threat.Level[i].Color;
							break;
						}
					}
				
					labelThreat = threatLevel;
        		}
				
				nameTextId = enemyData.EnemyStats.NameTextId;
				enemyRank = enemyData.EnemyStats.EnemyRank;
				
		        if(_lblEnemyThreat != null)
				    _lblEnemyThreat.Text = labelThreat;
                
                if(_iconThreat != null)
                    _iconThreat.SetColor(_color);
                
		        if (_lblEnemyName != null)
					_lblEnemyName.Text = nameTextId;

                if (_lblEnemyRank != null)
					_lblEnemyRank.Text = enemyRank;

				if(_enemyIcon != null)
					_enemyIcon.SetEnemyIcon(enemyData.EnemyFightStyle.FightStyle);
				
                if (_lblBattleNumber != null)
					_lblBattleNumber.Text = LocaleManager.GetString(battleEventData.BattleDescription);

                if (_lblEnemyNameBattle != null)
                    _lblEnemyNameBattle.Text = nameTextId;

                // The check mark shows once the scene event has any nonzero mastery level.
                if(eventView.EventData.EventType == WorldMapEventData.WorldMapEventType.SideBattle)
                {
                    if(eventView.SceneEvent.MasteryLevel != 0)
                    {
                        _rewardCheck.SetActiveRecursively(true);
                    }
                    else
                    {
                        _rewardCheck.SetActiveRecursively(false);
                    }

                    WorldMapBattleEventData battleData = eventView.EventData as WorldMapBattleEventData;

                    // Without a reward item, the previous thumbnail and item name stay as they
                    // were.
                    if(battleData.CombatData.CombatReward.Item != null)
                    {
                        Destroy(_rewardImage);
                        _rewardImage = null;
                        _rewardImage = Instantiate(battleData.CombatData.CombatReward.Item.ThumbImagePrefab) as GameObject;
                        // Parents the thumbnail to the icon anchor at zero local offset and copies
                        // that anchor's local scale.
                        _rewardImage.transform.parent = _rewardIconPos;
                        _rewardImage.transform.localPosition = Vector3.zero;
                        _rewardImage.transform.localScale = _rewardIconPos.localScale;
                         _lblRewardItemName.Text = LocaleManager.GetString(battleData.CombatData.CombatReward.Item.Name);
                    }
                }

                // Enabled and Completed events use background animation 0; every other state uses
                // 1.
                if ((eventView.State == WorldMapEventData.WorldMapEventState.Enabled)
                    || (eventView.State == WorldMapEventData.WorldMapEventState.Completed))
                {
                    Background.DoAnim(0);
                }
                else
                {
                    Background.DoAnim(1);
                }
            }
		}
        else if (eventView.EventData.EventType == WorldMapEventData.WorldMapEventType.Cinematic)
        {
            if (_lblTitle != null)
            {
                _lblTitle.Text = LocaleManager.GetString(eventView.EventData.Title);
            }
            // Uses Unity's object-to-bool test, which is false for null or destroyed labels.
            if (_lblDescription)
            {
                _lblDescription.Text = LocaleManager.GetString(eventView.EventData.Description);
            }
        }

        // Runs for every event type that has data, including types that neither branch above
        // handles.
        ToggleControls();
	}

    /// <summary>
    /// Closed and Disabled events get a disabled fight button and a hidden threat icon. For Battle,
    /// SideBattle and Cinematic types, the play button is also hidden and the locked label shows
    /// the finish-battle text plus the furthest battle's number. Any other state re-enables both
    /// controls and hides the locked label and timer. It also shows the threat icon unless the
    /// stored color matches the last or second-to-last threat level.
    /// </summary>
    private void ToggleControls()
    {
        if (_eventView != null && _eventView.EventData != null)
        {
            if (_eventView.State == WorldMapEventData.WorldMapEventState.Closed
               || _eventView.State == WorldMapEventData.WorldMapEventState.Disabled)
            {
                if (_buttonFight != null)
                {
                    _buttonFight.controlIsEnabled = false;
                    _buttonFight.enabled = false;
                }

                if (_iconThreat != null)
                {
                    _iconThreat.Hide(true);
                }
                
                if (_eventView.EventData.EventType == WorldMapEventData.WorldMapEventType.Battle
                || _eventView.EventData.EventType == WorldMapEventData.WorldMapEventType.SideBattle
                || _eventView.EventData.EventType == WorldMapEventData.WorldMapEventType.Cinematic)
                {
                    if (_buttonPlay != null)
                    {
                        _buttonPlay.gameObject.SetActiveRecursively(false);
                    }

                    if (_lblLocked != null)
                    {
                        _lblLocked.Hide(false);
                        // If no furthest battle is found, the locked label is shown but keeps its
                        // previous text.
                        WorldMapBattleEventData furthest = WorldMapManager.Instance.GetFurthestBattle();

                        if (furthest != null)
                        {
                            _lblLocked.Text = LocaleManager.GetString(_labelFinishBattleId) + " " + furthest.GeneralNumber.ToString();
                        }
                    }
                }
            }
            else
            {
                if (_buttonFight != null)
                {
                    _buttonFight.controlIsEnabled = true;
                    _buttonFight.enabled = true;
                }

                if (_buttonPlay != null)
                {
                    _buttonPlay.gameObject.SetActiveRecursively(true);
                }

                if (_iconThreat != null)
                {
                    // Indexes Length - 2, so ThreatLevelData needs at least two levels here.
                    if (_color == _threat.Level[_threat.Level.Length - 1].Color
                      || _color == _threat.Level[_threat.Level.Length - 2].Color)
                    {
                        _iconThreat.Hide(true);
                    }
                    else
                    {
                        _iconThreat.Hide(false);
                    }
                }

                if(_lblLocked != null)
                {
                    _lblLocked.Hide(true);
                }
                
                if(_lblTimer != null)
                {
                    _lblTimer.Hide(true);
                }
            }
        }
    }

    /// <summary>
    /// Same placement as the enemy balloon: the anchors only gate the step, and the position is the
    /// parent's, shifted by half the background width to the stored side.
    /// </summary>
    public void LateUpdate()
    {
		if(_leftAnchor != null && _rightAnchor != null && _parent != null)
		{
			float myWorldWidth = _background.width/2f;
            Vector3 initPosition = _parent.position;
            gameObject.transform.position = initPosition;
            if(_showOnLeft)
            {
                initPosition.x -= myWorldWidth;
                gameObject.transform.position = initPosition;
            }
            else
            {
                initPosition.x += myWorldWidth;
                gameObject.transform.position = initPosition;
            }
		}
    }

    /// <summary>
    /// On resume, a balloon for a Caravan event dismisses its UIBistateInteractivePanel, which must
    /// sit on this object.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if(!pause && _eventView != null && _eventView.EventData != null)
        {
            if(_eventView.EventData.EventType == WorldMapEventData.WorldMapEventType.Caravan)
            {
                UIBistateInteractivePanel panel = gameObject.GetComponent<UIBistateInteractivePanel>();
                panel.Dismiss();
            }
        }
    }

    /// <summary>
    /// Runs each frame. While a Caravan event is Closed or Disabled, the timer label is unhidden,
    /// refreshed while the view is showing info, and the item icon plays animation 1. Any event
    /// that is not Closed or Disabled sets the item icon back to animation 0.
    /// </summary>
    void Update()
    {
        if (_eventView != null && _eventView.EventData != null)
        {
            if (_eventView.State == WorldMapEventData.WorldMapEventState.Closed
               || _eventView.State == WorldMapEventData.WorldMapEventState.Disabled)
            {
                if (_eventView.EventData.EventType == WorldMapEventData.WorldMapEventType.Caravan)
                {
                    if (_lblTimer != null && _lblTimer.IsHidden())
                    {
                        _lblTimer.Hide(false);
                    }
                    
                    if (_lblTimer != null && _eventView.ShowingInfo)
                    {
                        // A Disabled caravan leaves the text empty; a Closed one shows the caravan
                        // time once server time is loaded, or the offline title otherwise.
                        string text = string.Empty;
                        if (_eventView.State == WorldMapEventData.WorldMapEventState.Closed)
                        {
                            if (TimeWrapper.Instance.IsServerTimeLoaded)
                            {
                                text = WorldMapManager.Instance.GetCaravanTime();
                            }
                            else
                            {
                                text = LocaleManager.GetString(_popupOfflineTitleId);
                            }
                        }

                        _lblTimer.Text = text;
                    }

                    if(_iconItem != null)
                    {
                        _iconItem.DoAnim(1);
                    }
                }
            }
            else
            {
                if (_iconItem != null)
                {
                    _iconItem.DoAnim(0);
                }
            }
        }
    }
}
