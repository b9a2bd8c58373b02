// Stand-in for the Unity engine: MonoBehaviour, with coroutines and Invoke by name (headless, for the game's own code).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool _started;
		[NonSerialized] internal bool _enableSent;
		[NonSerialized] internal List<Coroutine> _coroutines = new List<Coroutine>();
		[NonSerialized] internal List<EngineHost.Invocation> _invokes = new List<EngineHost.Invocation>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				return null;
			Coroutine c = new Coroutine(this, routine);
			_coroutines.Add(c);
			c.Advance();
			return c;
		}

		// Starts the behaviour's coroutine method of that name with one argument; StopCoroutine stops it by the name.
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			// A method name that is not found throws here; Unity logs an error and starts nothing.
			Coroutine c = StartCoroutine((IEnumerator)method.Invoke(this, new object[] { value }));
			c._methodName = methodName;
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in _coroutines.ToArray())
				if (c._methodName == methodName)
					c.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in _coroutines.ToArray())
				c.Stop();
			_coroutines.Clear();
		}

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			_invokes.Add(new EngineHost.Invocation { Method = methodName, Due = Time.time + time, Rate = repeatRate });
			EngineHost.QueueInvoke(this);
		}
	}
}
