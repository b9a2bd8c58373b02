/*
 * A serialized asset that groups the player-progression tables and two fixed float nerf values.
 * Each read-only Get property returns its public field unchanged, without copying or validating
 * it. The public fields are what the inspector saves, so a field that is left unassigned is
 * returned as null.
 */
using UnityEngine;

public class PlayerDataBase : ScriptableObject {

	public LevelTable _levelTable;

	public float _xpFixedNerf;

	public float _scFixedNerf;

	public NerfTable _nerfTable;

	public DefaultItemsTable _defaultItemsTable;

	public PlayerStatsTable _playerStatsTable;

	public FansBonusTable _fansBonusTable;

	public PotionsTable _potionsTable;

	public EquippableItensPriority _equipamentPriority;

	public LevelTable GetLevelTable
	{
		get { return _levelTable; }
	}

	public float GetXpFixedNerf
	{
		get { return _xpFixedNerf; }
	}

	public float GetScFixedNerf
	{
		get { return _scFixedNerf; }
	}

	public NerfTable GetNerfTable
	{
		get { return _nerfTable; }
	}

	public DefaultItemsTable GetDefaultItemsTable
	{
		get { return _defaultItemsTable; }
	}

    public PlayerStatsTable GetPlayerStatsTable
	{
		get { return _playerStatsTable; }
	}

	public FansBonusTable GetFansBonusTable
	{
		get { return _fansBonusTable; }
	}

	public PotionsTable GetPotionsTable
	{
		get { return _potionsTable; }
	}

	public EquippableItensPriority GetEquipamentPriority
	{
		get { return _equipamentPriority; }
	}
}
