/*
 * Turns listed scripts on or off to match the current graphics quality. Registering with
 * GfxQualitySettings in Awake calls ChangeGfxQuality at once with the current quality, and
 * OnDestroy unregisters so the static list drops this component. On each change every listed
 * script is disabled first, then enabled again if the new quality appears in its EnabledOnQuality
 * array.
 */
using System;
using UnityEngine;

public class GfxComponentSwitch : MonoBehaviour , IGfxQualityListener
{
	[Serializable()]
	public class ComponentQuallity
	{
		public string name;
		public MonoBehaviour _componentScript;
		public GfxQualitySettings.GfxQuality[] _enabledOnQuality;
		
		public MonoBehaviour ComponentScript
		{
   			get{return _componentScript; }
		}
		
		public GfxQualitySettings.GfxQuality[] EnabledOnQuality
		{
   			get{ return _enabledOnQuality; }
		}
		
	}
	
	public ComponentQuallity[] _componentList = null;
	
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
		foreach(ComponentQuallity comp in _componentList)
		{
			// Because each script is switched off first, a script whose quality array is empty
			// stays disabled at every level.
			comp.ComponentScript.enabled = false; //default: disable all script
			
			foreach (GfxQualitySettings.GfxQuality gq in comp.EnabledOnQuality) //enable it only on the proper list
			{
				if (quality == gq)
				{
					comp.ComponentScript.enabled = true;
				}
			}
		}	
	}
	
	
	
}
