/*
 * Serializable bundle of an enemy's visual data, one combo, stance-in and stance-out clips with
 * their times, and a crossfade time. AddAttacks gathers the combo's distinct attacks into
 * _attacks.
 */
using UnityEngine;
using System.Collections;


[System.Serializable]
public class EnemyVisualDataPack  {
	
	public EnemyData.EnemyVisualData _enemyVisual;
	
	public EnemyComboData _comboToEdit;
	public EnemyAttackData [] _attacks;
	
	public AnimationClip _stanceIn;
	public int _stanceInTime;
	
	public AnimationClip _stanceOut;
	public int _stanceOutTime;
	
	public ArrayList _arrayOfAttacks;
	
	public float _crossFadeTime;
	
	private int _currentComboAttack;

	
	
	
	public EnemyData.EnemyVisualData EnemyVisual	{ get { return _enemyVisual; } }
	public EnemyComboData ComboToEdit			 	{ get { return _comboToEdit; } } 
	public int CurrentComboAttack ///Regiao de Combos. CurrentAtack do inimigo, no auge do combo?!
	{
		get
		{ 
			return _currentComboAttack; 
		} 
		
		set
		{ 
			_currentComboAttack = value; 
		} 
		
	}
	public AnimationClip StanceIn					{ get { return _stanceIn; } }
	public int StanceInTime							{ get { return _stanceInTime; } }
	
	public AnimationClip StanceOut					{ get { return _stanceOut; } }
	public int StanceOutTime						{ get { return _stanceOutTime; } }
		
	public float CrossFadeTime						{ get { return _crossFadeTime; } }
	
	/// <summary>
	/// Adds every easy attack first and then every hard attack, skipping any already present. The
	/// list persists between calls, so attacks from earlier calls stay. For example, easy attacks
	/// A,B and hard attacks A,C give [A,B,C].
	/// </summary>
	public void AddAttacks ()
	{
		if (_arrayOfAttacks == null)
		{
			_arrayOfAttacks = new ArrayList();
		}
		
		for (int i = 0; i < _comboToEdit.ComboAttacks.Length; i++)
		{
			if (!_arrayOfAttacks.Contains(_comboToEdit.ComboAttacks[i].AttackEasy))
			{
				_arrayOfAttacks.Add(_comboToEdit.ComboAttacks[i].AttackEasy);
			}
		}
		
		for (int i = 0; i < _comboToEdit.ComboAttacks.Length; i++)
		{
			if (!_arrayOfAttacks.Contains(_comboToEdit.ComboAttacks[i].AttackHard))
			{
				_arrayOfAttacks.Add(_comboToEdit.ComboAttacks[i].AttackHard);
			}
		}
		
		_attacks= (EnemyAttackData[])_arrayOfAttacks.ToArray(typeof(EnemyAttackData));
	}
}
