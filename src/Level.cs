/*
 * Serializable per-level row holding required XP, extra stat points and a reward, read through
 * get-only properties; GuiPlayerStats indexes these rows by the player's current level.
 */
using System;
using UnityEngine;

[Serializable]
public class Level
{
	public int	_requiredXP;
    public int	_additionalStatPoints;
    public Reward _levelReward;
	
	public int RequiredXP
	{
		get { return _requiredXP; }
	}

    public int AdditionalStatPoints
    {
        get { return _additionalStatPoints; }
    }

    public Reward LevelReward
    {
        get { return _levelReward; }
    }
}
