// The host's part: the player prefab's inspector values (PlayerController's serialized fields, same names), kept as data in src/Data/Combat/Player.json.
using UnityEngine;

public class PlayerPrefabData : ScriptableObject
{
	public PlayerCombatData _playerCombatData;
	public PerfectBreakConfig _perfectBreakConfig;
	public PlayerLifeLossBehaviourConfig _lifeLossProfile;
	public bool _noGrazeEnabled = true;
}
