// Stand-in support for the phone services: the one list in which every service stand-in
// (analytics, tracking, ads, billing, wallet, Game Center, notifications, Android helpers)
// records what the game asked of it. Each call is also printed with Debug.Log.
// Tests read ServiceLog.Calls back and may Clear() it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class ServiceLog
{
	private static readonly List<ServiceCall> _calls = new List<ServiceCall>();

	public static List<ServiceCall> Calls
	{
		get { return _calls; }
	}

	public static void Clear()
	{
		_calls.Clear();
	}

	public static ServiceCall Record(string service, string call, params object[] parameters)
	{
		List<string> texts = new List<string>();
		if (parameters != null)
		{
			foreach (object parameter in parameters)
			{
				if (!(parameter is string) && parameter is IEnumerable)
				{
					foreach (object element in (IEnumerable)parameter)
					{
						texts.Add(ToText(element));
					}
				}
				else
				{
					texts.Add(ToText(parameter));
				}
			}
		}
		ServiceCall entry = new ServiceCall();
		entry.Service = service;
		entry.Call = call;
		entry.Parameters = texts.ToArray();
		entry.Time = UnityEngine.Time.time;
		_calls.Add(entry);
		Debug.Log("[Service] " + entry);
		return entry;
	}

	private static string ToText(object value)
	{
		if (value == null)
		{
			return "null";
		}
		return Convert.ToString(value, CultureInfo.InvariantCulture);
	}
}
