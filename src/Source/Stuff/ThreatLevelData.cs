/*
 * An asset listing threat levels, each with text ids for a label, an upgrade warning and a
 * description, plus a numeric limit and a display color.
 */
using UnityEngine;

public class ThreatLevelData : ScriptableObject
{
	[System.Serializable]
	public class ThreatLevel
	{
		[TextId]
		public string _label;
		[TextId]
		public string _upgradeWarning;
		[TextId]
		public string _upgradeDescription;
		public float _limit;
		public Color _color;
		
		public string Label 
		{
			get { return _label; }
		}
		
		public string UpgradeWarning 
		{
			get { return _upgradeWarning; }
		}
		
		public string UpgradeDescription 
		{
			get { return _upgradeDescription; }
		}
		
		public float Limit 
		{
			get { return _limit; }
		}
		
		public Color Color 
		{
			get { return _color; }
		}
	}
	
	/// <summary>
	/// The levels keep their authored order, and nothing here sorts them by limit.
	/// </summary>
	public ThreatLevel[] _level;
	
	public ThreatLevel[] Level
	{
		get { return _level; }
	}
}
