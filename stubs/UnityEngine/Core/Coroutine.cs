// Stand-in for the Unity engine: coroutines and what they can wait for (headless, for the game's own code).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	// Something a coroutine can wait for until it is done (WWW).
	internal interface IAsyncWait
	{
		bool IsDone { get; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour _owner;
		readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal readonly IEnumerator _root;
		internal string _methodName;
		internal bool _done;
		object _waitFor;
		int _yieldFrame;
		float _yieldTime;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			_owner = owner;
			_root = routine;
			_stack.Push(routine);
		}

		internal void Stop()
		{
			_done = true;
			_owner._coroutines.Remove(this);
		}

		bool Ready()
		{
			if (Time.frameCount <= _yieldFrame)
				return false;
			if (_waitFor == null)
				return true;
			WaitForSeconds wait = _waitFor as WaitForSeconds;
			if (wait != null)
				return Time.time >= _yieldTime + wait._seconds;
			Coroutine inner = _waitFor as Coroutine;
			if (inner != null)
				return inner._done;
			IAsyncWait async = _waitFor as IAsyncWait;
			if (async != null)
				return async.IsDone;
			// Any other yielded object, such as WaitForEndOfFrame, resumes on the next frame here;
			// Unity resumes WaitForEndOfFrame later in the same frame.
			return true;
		}

		// Resumes the routine if what it waits for is over; runs until its next yield.
		internal void Tick()
		{
			if (!_done && Ready())
				Advance();
		}

		internal void Advance()
		{
			while (!_done)
			{
				IEnumerator top = _stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
					_stack.Clear();
				}
				if (!more)
				{
					if (_stack.Count > 0)
						_stack.Pop();
					if (_stack.Count == 0)
					{
						Stop();
						return;
					}
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null)
				{
					_stack.Push(nested);
					continue;
				}
				_waitFor = current;
				_yieldFrame = Time.frameCount;
				_yieldTime = Time.time;
				return;
			}
		}
	}
}
