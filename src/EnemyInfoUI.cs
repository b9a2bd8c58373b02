/*
 * Fills an enemy info balloon with the enemy's name, rank, fight-style icon and a threat label,
 * and in LateUpdate keeps the balloon beside its parent. The threat label comes from the player's
 * equipment score, stored by Init, divided by the enemy's score and matched against the
 * ThreatLevelData limits. Init must run before SetEnemyInfo; otherwise the player score is 0, the
 * ratio is 0, and the first level whose limit is at least 0 is picked.
 */
using UnityEngine;
using UnityGUI = UnityEngine.GUI;

public class EnemyInfoUI : MonoBehaviour
{
	public SpriteText					_lblEnemyName;
	public SpriteText					_lblEnemyRank;
	public SpriteText					_lblEnemyThreat;
	public EnemyIconUI					_enemyIcon;
	public ThreatLevelData				_threat;

	//Update from dynamic ui elements
	public ThreatLevelData				Threat				{ get { return _threat;				} }

	public UIButton3D					ButtonFight			{ get { return _buttonFight;		} }
	public PackedSprite					Background			{ get { return _background;			} }

	public UIButton3D					_buttonFight;
	public PackedSprite					_background;

	float								_playerScore;
	
	private Transform _leftAnchor;
	private Transform _rightAnchor;
	private Transform _parent;
	private bool _showOnLeft;
	
	public void Init(PlayerProfile playerProfile)
    {
		_playerScore = playerProfile.GetEquipmentScore();
    }
	
	public void Init(PlayerProfile playerProfile, EnemyData enemyData)
    {
		_playerScore = playerProfile.GetEquipmentScore();
		SetEnemyInfo(enemyData);
    }
	
	/// <summary>
	/// Stores the placement data LateUpdate needs, then fills the labels; the single-argument
	/// overload leaves earlier placement data as it was.
	/// </summary>
	public void SetEnemyInfo(EnemyData enemyData, Transform leftAnchor, Transform rightAnchor, Transform parent, bool showOnLeft)
	{
		_leftAnchor = leftAnchor;
		_rightAnchor = rightAnchor;
		_parent = parent;
		_showOnLeft = showOnLeft;
		
		SetEnemyInfo(enemyData);
	}
	
	public void SetEnemyInfo(EnemyData enemyData)
	{
		if(enemyData == null)
		{
			return;
		}
		
		string labelThreat;
		string nameTextId;
		string enemyRank;
		float score = enemyData.EnemyStats.Score;
		
		// Defaults to the last level, which is used when the enemy score is 0 (avoiding a division
		// by zero) or when the ratio exceeds every limit.
		string threatLevel = _threat.Level[_threat.Level.Length - 1].Label;
		
		if(score == 0)
		{
			labelThreat = threatLevel;
		}
		else
		{
			float division = _playerScore / score;
			
			// Levels are scanned in array order and the first with ratio <= Limit wins, so the
			// limits are expected to ascend. E.g. player 80 against enemy 100 gives 0.8, and
			// limits 0.5, 1.0, 1.5 pick the second level.
			for(int i = 0; i < _threat.Level.Length; i++)
			{
				if(division <= _threat.Level[i].Limit)
				{
					threatLevel = _threat.Level[i].Label;
					break;
				}
			}
			
			labelThreat = threatLevel;
		}
		
		nameTextId = enemyData.EnemyStats.NameTextId;
		enemyRank = enemyData.EnemyStats.EnemyRank;
		
		if(_lblEnemyThreat != null)
		    _lblEnemyThreat.Text = labelThreat;

		if(_lblEnemyName != null)
		    _lblEnemyName.Text = nameTextId;
		
		if(_lblEnemyRank != null)
		    _lblEnemyRank.Text = enemyRank;

		if(_enemyIcon != null)
			_enemyIcon.SetEnemyIcon(enemyData.EnemyFightStyle.FightStyle);
	}
	
	public void LateUpdate()
	{
		// The two anchors only gate this step; the position itself comes from the parent, shifted
		// by half the background width to the chosen side.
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
}
