/*
 * Picks the renderer's shared material for the current graphics quality. Registering in Awake
 * applies the current quality at once, and OnDestroy unregisters. The quality is turned into a
 * single GfxQualitySet flag and tested against each entry's wrapper, which converts implicitly to
 * flags.
 */
using System;
using UnityEngine;

public class GfxMaterialSwitch :  MonoBehaviour , IGfxQualityListener
{	
	[Serializable()]
	public class MaterialQuality
	{
		public string name;
		[Late]
		public Material _material;
		[HideInInspector()]
		public string _materialId;
		public GfxQualitySettings.GfxQualitySetWrapper _enabledOnQuality;
		
		public Material Material
		{
   			get{ return AssetId.Resolve(_material, _materialId); }
		}
		
		public GfxQualitySettings.GfxQualitySet EnabledOnQuality
		{
   			get{ return _enabledOnQuality; }
		}
		
	}
	
	public MaterialQuality[] _materialList = null;
	
	public void Awake()
	{
		GfxQualitySettings.RegisterGfxQualityListener(this);
	}
	
	public void OnDestroy()
	{
		GfxQualitySettings.UnRegisterGfxQualityListener(this);
	}
	
	public void ChangeGfxQuality(GfxQualitySettings.GfxQuality quality)
	{
		GfxQualitySettings.GfxQualitySet qualitySet = GfxQualitySettings.GetQualitySetFromQuality(quality);
		
		foreach(MaterialQuality mq in _materialList)
		{
			// The first matching entry wins; if none matches, for example Fallback or Extreme,
			// which map to None, the current material is left in place.
			if ((qualitySet & mq.EnabledOnQuality) != 0) // choose the material where this quality set belongs to
			{
				this.renderer.sharedMaterial = mq.Material;
				break;
			}
		}
	}

}
