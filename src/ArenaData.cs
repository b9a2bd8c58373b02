/*
 * Asset that names an arena's scene and holds its combat position group and background music, all
 * read-only.
 */
using UnityEngine;

public class ArenaData : ScriptableObject 
{
	public string _scene;
	public Transform _combatPositionGroup;
	public BGMData _soundTrack;

	public string Scene { get { return _scene; } }
	public Transform CombatPositionGroup { get { return _combatPositionGroup; } }
	public BGMData SoundTrack { get { return _soundTrack; } }
}
