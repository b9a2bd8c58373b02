// Stand-in for the Unity engine: MonoBehaviour, with coroutines and Invoke by name (headless, for the game's own code).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool _started;
		[NonSerialized] internal bool _enableSent;
		[NonSerialized] internal List<Coroutine> _coroutines = new List<Coroutine>();
		[NonSerialized] internal List<EngineHost.Invocation> _invokes = new List<EngineHost.Invocation>();

		public bool useGUILayout = true;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				return null;
			Coroutine c = new Coroutine(this, routine);
			_coroutines.Add(c);
			c.Advance();
			return c;
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			object result = EngineHost.CallMethod(this, methodName, value);
			Coroutine c = StartCoroutine(result as IEnumerator);
			if (c != null)
				c._methodName = methodName;
			return c;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in _coroutines.ToArray())
				if (c._root == routine)
					c.Stop();
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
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
		}
		public void CancelInvoke() { _invokes.Clear(); }
		public void CancelInvoke(string methodName) { _invokes.RemoveAll(i => i.Method == methodName); }
		public bool IsInvoking() { return _invokes.Count > 0; }
		public bool IsInvoking(string methodName) { return _invokes.Exists(i => i.Method == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}
}
