/// <summary>
/// Counts how many enemy attacks the player avoided in a combat and turns that ratio into a mastery
/// level and reward factors, using the reward-system data passed to Init. Init must run before any
/// factor query, because those queries read the stored data; Reset clears the counters between
/// combats. Attacks reported while tutorial steps are running are ignored, so they count neither as
/// attacks nor as avoided.
/// </summary>
public class PlayerStatistics
{
	//refernce to the player profile
	private PlayerCombatData.RewardSystemData _rewardSystem;
	
	//Mastery system
	private int _damageAvoided;
	private int _enemyAttacks;
	
	//Combat tutorial variables
	bool _tutorialStepsCompleted = true;
	
	public PlayerStatistics()
	{
	}

	public void Init(PlayerCombatData.RewardSystemData rewardSystem)
	{
		_rewardSystem = rewardSystem;
	}
	
	public void Reset()
	{
		_damageAvoided = 0;
		_enemyAttacks = 0;
		_tutorialStepsCompleted = true;
	}
	
	/// <summary>
	/// On victory the range runs from the first to the last entry of DamageAvoidedRewardFactor; a
	/// defeat always gives 0 to 0.
	/// </summary>
	public void GetMinMaxMasteryFactor(bool victory, out float min, out float max)
	{
		if(victory)
		{
			min = _rewardSystem.DamageAvoidedRewardFactor[0];
			max = _rewardSystem.DamageAvoidedRewardFactor[_rewardSystem.DamageAvoidedRewardFactor.Length-1];
		}
		else
		{
			min = 0f;
			max = 0f;
		}
	}
	
	public WorldMapActData.CombatData.EventMasteryLevel GetMastery(bool victory)
	{
		global::WorldMapActData.CombatData.EventMasteryLevel level;
		float factor; 
		GetMasteryFactor(victory, out level, out factor);
		return level;
	}

	public float GetMasteryFactor(bool victory, out WorldMapActData.CombatData.EventMasteryLevel masteryLevel, out float masteryRewardFactor)
	{
		masteryRewardFactor = 0f;
		masteryLevel = WorldMapActData.CombatData.EventMasteryLevel.None;
		float masteryPercentage = 0f;
		
		
		if(victory)
		{
			//Victory
			if(_enemyAttacks > 0)
			{
				// Avoided attacks over counted attacks: 3 avoided out of 4 gives 0.75. A fight
				// with no counted attacks counts as full mastery.
				masteryPercentage = ((float)_damageAvoided) / ((float)_enemyAttacks);
			}
			else
			{
				masteryPercentage = 1f;
			}
			
			//mastery factor computation
			for(int i=0; i<_rewardSystem.DamageAvoidedFactor.Length; i++)
			{
				if(masteryPercentage>=_rewardSystem.DamageAvoidedFactor[i])
				{
					masteryRewardFactor = _rewardSystem.DamageAvoidedRewardFactor[i];
					masteryLevel = _rewardSystem.MasteryLevel[i];
				}
			}
		}
		
		return masteryPercentage;
	}

	public float GetBaseFactor(bool victory)
	{
		float baseRewardFactor = 0f;
		
		if(victory)
		{
			baseRewardFactor = _rewardSystem.VictoryBaseFactor;
		}
		else
		{
			baseRewardFactor = _rewardSystem.DefeatBaseFactor;
		}
		
		return baseRewardFactor;
	}
	
	public void EnemyAttackAvoided(bool avoided)
	{
		if(_tutorialStepsCompleted)
		{
			_enemyAttacks ++;
			if(avoided)
			{ 
				_damageAvoided ++;
			}
		}
	}
	
	//Just to disable Mastery computation during combat Steps
	public void CombatTutorialStepsStarted()
	{
		_tutorialStepsCompleted = false;
	}
	
	public void CombatTutorialStepsCompleted()
	{
		_tutorialStepsCompleted = true;
	}
	
}
