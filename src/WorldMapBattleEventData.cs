/*
 * World map event for a battle. It holds the arena and combat data, a boss flag, numbers for act,
 * battle, general and ordering, and a TextId description. All of these are exposed as read-only
 * properties.
 */
using UnityEngine;

public class WorldMapBattleEventData : WorldMapEventData 
{
	//Fields
    public ArenaData _arenaData;
    public WorldMapActData.CombatData _combatData;

    public bool _isBoss;
    public int _actNumber;
    public int _battleNumber;
    public int _generalNumber;
    [TextId]
    public string _battleDescription;
    public int _battleOrderId;

	//Properties
    public ArenaData ArenaData { get { return _arenaData; } }
    public WorldMapActData.CombatData CombatData { get { return _combatData; } }
    public int BattleOrderId { get { return _battleOrderId; } }

    public bool IsBoss { get { return _isBoss; } }
    public int ActNumber { get { return _actNumber; } }
    public int BattleNumber { get { return _battleNumber; } }
    public int GeneralNumber { get { return _generalNumber; } }
    public string BattleDescription { get { return _battleDescription; } }
};
