/*
 * Holds, as an editable asset, groups of ids that each map to one graphics quality level, plus a
 * single fallback level, all exposed through read-only getters.
 */
using UnityEngine;

#region object:GraphicsSettingsConfig
/// <summary>
/// Scriptable object for storing default GFX levels per device.
/// </summary>
public class QualitySettingsConfig : ScriptableObject
{
	[System.Serializable]
	public class QualityCfg
	{
		public GfxQualitySettings.GfxQuality _quality;
		/// <summary>
		/// The getter hands back this array itself, so edits through it change the asset.
		/// </summary>
		public string[] _ids;
			
		public string[] Ids
		{
			get { return _ids; }
		}
		
		public GfxQualitySettings.GfxQuality Quality
		{
			get { return _quality; }
		}
	}
		
	public QualityCfg[] _qualityCfg;
	public GfxQualitySettings.GfxQuality _fallback;
		
	public QualityCfg[] QualityConfig 
	{
		get { return _qualityCfg; }
	}
		
	public GfxQualitySettings.GfxQuality Fallback
	{
		get { return _fallback; }
	}
}
#endregion
