/*
 * Activates or deactivates listed game objects, children included, to match the current graphics
 * quality. Registering with GfxQualitySettings in Awake applies the current quality at once, and
 * OnDestroy unregisters.
 */
using System;
using UnityEngine;

public class GfxObjectSwitch : MonoBehaviour , IGfxQualityListener
{

	[Serializable()]
	public class ObjectQuallity
	{
		public string name;
		public GameObject _object;
		public GfxQualitySettings.GfxQuality[] _enabledOnQuality;
		
		public GameObject GO
		{
   			get{return _object; }
		}
		
		public GfxQualitySettings.GfxQuality[] EnabledOnQuality
		{
   			get{ return _enabledOnQuality; }
		}
		
	}
	
	public ObjectQuallity[] _objectList = null;
	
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
		foreach(ObjectQuallity comp in _objectList)
		{
			// Every object is switched off first and back on only when the new quality is in its
			// list, so a visible object is toggled off and on within one call.
			comp.GO.SetActiveRecursively(false); //default: all object switch off
			
			foreach (GfxQualitySettings.GfxQuality gq in comp.EnabledOnQuality)
			{
				if (quality == gq)
				{
					comp.GO.SetActiveRecursively(true);
				}
			}
		}
	}
	
	
	
}
