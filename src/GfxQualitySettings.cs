/*
 * Holds the global graphics quality and broadcasts changes to registered listeners. Setting
 * Quality stores the value and calls ChangeGfxQuality on every listener, and registering a
 * listener also calls it once with the current quality, so components apply settings as soon as
 * they join. Single levels (GfxQuality) convert to bit flags (GfxQualitySet) for membership tests,
 * and the wrapper lets four serialized booleans stand for such a set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

static public class GfxQualitySettings
{
	
 
	[Serializable()]
	public class GfxQualitySetWrapper
	{
		public bool	_low;
		public bool	_medium;
		public bool	_high;
		public bool	_best;
		
		/// <summary>
		/// Performs an implicit conversion from <see cref="GfxQualitySettings.GfxQualitySetWrapper"/> to <see cref="GfxQualitySettings.GfxQualitySet"/>.
		/// </summary>
		/// <param name="wrapper">The wrapper.</param>
		/// <returns>
		/// The result of the conversion.
		/// </returns>
		public static implicit operator GfxQualitySet(GfxQualitySetWrapper wrapper)
		{
			// Each true flag ORs in its bit; e.g. _low and _high true give Low|High = 5, all false
			// give None.
			GfxQualitySet res = GfxQualitySet.None;
			if (wrapper._low) { res |= GfxQualitySet.Low; }
			if (wrapper._medium) { res |= GfxQualitySet.Medium; }
			if (wrapper._high) { res |= GfxQualitySet.High; }
			if (wrapper._best) { res |= GfxQualitySet.Best; }
			return res;
		}
	}


	
	/// <summary>
	/// Gets the quality set from quality.
	/// </summary>
	/// <param name="quality">The quality.</param>
	/// <returns>The corresponding GfxQualitySet.</returns>
	public static GfxQualitySet GetQualitySetFromQuality(GfxQuality quality)
	{
		// Fallback and Extreme have no flag and fall through to None, so a set test never matches
		// them.
		switch(quality)
		{
		case GfxQuality.Low: return GfxQualitySet.Low;
		case GfxQuality.Medium: return GfxQualitySet.Medium;
		case GfxQuality.High: return GfxQualitySet.High;
		case GfxQuality.Best: return GfxQualitySet.Best;
		}
		
		return GfxQualitySet.None;
	}
	/// <summary>
	/// Starts at Best; the setter notifies listeners even when the value is unchanged.
	/// </summary>
	private static GfxQuality _quality = GfxQuality.Best;
	public static GfxQuality Quality
	{
		get { return _quality; }
		set { _quality = value; NotifyListeners(); }
	}
	
	private static List<IGfxQualityListener> _listeners = new List<IGfxQualityListener>();
	
    public static void ClearListeners()
    {
        _listeners.Clear();
    }
	
	public static void RegisterGfxQualityListener(IGfxQualityListener listener)
	{
		_listeners.Add(listener);
		// A listener added twice is stored twice and notified twice per change, and one UnRegister
		// call removes only one entry.
		listener.ChangeGfxQuality(Quality);
	}
	
	public static void UnRegisterGfxQualityListener(IGfxQualityListener listener)
	{
		_listeners.Remove(listener);
	}
	
	private static void NotifyListeners()
	{
		// Iterating over a copy lets listeners register or unregister during notification without
		// breaking the loop.
		foreach(IGfxQualityListener listener in _listeners.ToArray())
		{
			listener.ChangeGfxQuality(Quality);
		}
	}

	public enum GfxQuality
	{
		Fallback = 0,
		Low = 1,
		Medium = 2,
		High = 3,
		Best = 4,
		Extreme = 5
	}

	[Flags]
	public enum GfxQualitySet
	{
		None = 0,
		Low = 1,
		Medium = 2,
		High = 4,
		Best = 8
	}
}
