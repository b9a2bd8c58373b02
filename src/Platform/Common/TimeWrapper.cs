using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/**
 * The time of the game's server: asks the server once for its time (the Date header of its
 * answer) and keeps the difference to the device's clock, so that timed features (daily bonus,
 * caravan, quests, promotions) don't depend on the device's clock. If the server can't be reached,
 * it asks again when the game comes back from the background.
 */
public class TimeWrapper : MonoBehaviour
{
	// path asked on the game's server (any answer carries the Date header)
	private const string TimePath = "/time";
	
	// the instance
	private static TimeWrapper _instance;
	
	// server time minus device time
	private TimeSpan _offset = TimeSpan.Zero;
	
	// whether the server time was loaded
	private bool _isServerTimeLoaded;
	
	// whether a request is running
	private bool _loading;
	
	/**
	 * Gets the time wrapper, creating it when there is none.
	 */
	public static TimeWrapper Instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject go = new GameObject(typeof(TimeWrapper).Name);
				_instance = go.AddComponent<TimeWrapper>();
				DontDestroyOnLoad(go);
			}
			
			return _instance;
		}
	}
	
	/**
	 * Whether the server time was loaded.
	 */
	public bool IsServerTimeLoaded
	{
		get
		{
			return _isServerTimeLoaded;
		}
	}
	
	// becomes the instance when placed in a scene
	private void Awake()
	{
		if(_instance == null)
		{
			_instance = this;
		}
	}
	
	// asks the server for its time
	private void Start()
	{
		LoadServerTime();
	}
	
	// forgets the instance when destroyed
	private void OnDestroy()
	{
		if(_instance == this)
		{
			_instance = null;
		}
	}
	
	// asks again when coming back without the server time
	private void OnApplicationPause(bool paused)
	{
		if(!paused)
		{
			LoadServerTime();
		}
	}
	
	/**
	 * Gets the server's UTC time (the device's when the server time isn't loaded).
	 */
	public DateTime GetNetworkUtcNowTime()
	{
		return DateTime.UtcNow + _offset;
	}
	
	/**
	 * Gets the UTC time.
	 *
	 * @param useNetworkTime whether to use the server time (when loaded) instead of the device's
	 */
	public DateTime UtcNow(bool useNetworkTime)
	{
		if(useNetworkTime && _isServerTimeLoaded)
		{
			return GetNetworkUtcNowTime();
		}
		
		return DateTime.UtcNow;
	}
	
	/**
	 * Gets the local time.
	 *
	 * @param useNetworkTime whether to use the server time (when loaded) instead of the device's
	 */
	public DateTime Now(bool useNetworkTime)
	{
		return UtcNow(useNetworkTime).ToLocalTime();
	}
	
	// starts a request for the server time, unless loaded or already asking
	private void LoadServerTime()
	{
		if(_isServerTimeLoaded || _loading)
		{
			return;
		}
		
		StartCoroutine(RequestServerTime());
	}
	
	// asks the server and reads the Date header of its answer
	private IEnumerator RequestServerTime()
	{
		AppManager appManager = AppManager.Instance;
		
		if(appManager == null || string.IsNullOrEmpty(appManager.UpdateUrl))
		{
			Debug.LogWarning("TimeWrapper: no server to ask the time");
			yield break;
		}
		
		_loading = true;
		string url = appManager.UpdateUrl.TrimEnd('/') + TimePath;
		
		using(WWW www = new WWW(url))
		{
			yield return www;
			
			DateTime serverUtc;
			
			if(TryGetDate(www, out serverUtc))
			{
				_offset = serverUtc - DateTime.UtcNow;
				_isServerTimeLoaded = true;
				Debug.Log("TimeWrapper: server time " + serverUtc.ToString("u", CultureInfo.InvariantCulture));
			}
			else
			{
				Debug.LogWarning("TimeWrapper: no server time from " + url + (string.IsNullOrEmpty(www.error) ? string.Empty : ": " + www.error));
			}
		}
		
		_loading = false;
	}
	
	// reads the Date header (RFC 1123) of an answer
	private static bool TryGetDate(WWW www, out DateTime serverUtc)
	{
		serverUtc = DateTime.MinValue;
		Dictionary<string, string> headers = www.responseHeaders;
		
		if(headers == null)
		{
			return false;
		}
		
		foreach(KeyValuePair<string, string> header in headers)
		{
			if(string.Equals(header.Key, "DATE", StringComparison.OrdinalIgnoreCase))
			{
				return DateTime.TryParseExact(header.Value.Trim(), "r", CultureInfo.InvariantCulture,
					DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out serverUtc);
			}
		}
		
		return false;
	}
}
