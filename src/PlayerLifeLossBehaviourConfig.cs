/// <summary>
/// Stores one selected HealthLossProfile value and a percentage-after-death float as serialized
/// public fields, each read through a getter-only property; nothing here acts on either value.
/// </summary>
[System.Serializable]
public class PlayerLifeLossBehaviourConfig
{
	public enum HealthLossProfile
	{
		LoseLifeByExitButtonOrWinAndRestoreLastIfDied,
		LoseLifeByExitButtonOrWinAndFixedLifeIfDied,
		StartAlwaysWith100Percent,
		LoseLifeIfExitingBattleByVictoryAndRestoreInitialLifeByQuitButtonOrDeath
	}

	public HealthLossProfile _selectedProfile;
	public float _percentageLifeAfterDeath;

	#region
	public HealthLossProfile SelectedProfile
	{
		get{ return _selectedProfile; }
	}
	public float PercentageLifeAfterDeath
	{
		get{ return _percentageLifeAfterDeath; }
	}
	#endregion
}
