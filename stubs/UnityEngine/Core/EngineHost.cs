// Stand-in for the Unity engine: the host side of the engine (scenes, object lifecycle, the frame loop), driven by the start and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal class Invocation
		{
			public string Method;
			public float Due;
			public float Rate;
		}

		class PendingDestroy
		{
			public Object Target;
			public float Time;
		}

		public static float FrameTime = 1f / 30f;
		public static bool QuitRequested;
		public static readonly List<string> OpenedUrls = new List<string>();

		static readonly List<GameObject> _objects = new List<GameObject>();
		static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> _invokers = new List<MonoBehaviour>();
		static readonly List<Component> _pendingAwake = new List<Component>();
		static readonly List<PendingDestroy> _destroyQueue = new List<PendingDestroy>();
		static readonly List<string> _sceneNames = new List<string>();
		static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static int _buildDepth;
		internal static string _pendingLevel;
		internal static string _loadedLevelName = "";
		internal static int _loadedLevel = -1;
		internal static float _levelLoadTime;

		public static bool BuildingPrefab { get; private set; }

		// Scenes: a builder that creates the scene's objects, registered by name; Application.LoadLevel loads it at the next step.
		public static void RegisterScene(string name, Action build)
		{
			if (!_scenes.ContainsKey(name))
				_sceneNames.Add(name);
			_scenes[name] = build;
		}

		internal static void RequestLevel(string name)
		{
			if (name == null || !_scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered");
				return;
			}
			_pendingLevel = name;
		}

		// Builds objects now, as a scene load does: Awake runs once the whole build is done (fields set first).
		public static void BuildScene(Action build)
		{
			_buildDepth++;
			try
			{
				build();
			}
			finally
			{
				_buildDepth--;
			}
			if (_buildDepth == 0)
				FlushAwake();
		}

		// Builds a prefab: an asset object tree that is not in the scene and gets no messages; Instantiate clones it.
		public static GameObject BuildPrefab(Func<GameObject> build)
		{
			bool was = BuildingPrefab;
			BuildingPrefab = true;
			try
			{
				GameObject go = build();
				MarkAsset(go.transform);
				return go;
			}
			finally
			{
				BuildingPrefab = was;
			}
		}

		static void MarkAsset(Transform t)
		{
			t.gameObject._isAsset = true;
			_objects.Remove(t.gameObject);
			for (int i = 0; i < t.childCount; i++)
				MarkAsset(t.GetChild(i));
		}

		public static IEnumerable<GameObject> RootObjects()
		{
			foreach (GameObject go in LiveObjects())
				if (go.transform.parent == null)
					yield return go;
		}

		/// <summary>
		/// A frame here sends Start, Update and LateUpdate, runs coroutines and invokes, but this
		/// loop does not call FixedUpdate or OnGUI, which Unity sends each fixed timestep and each
		/// GUI event.
		/// </summary>
		public static void Step(float dt)
		{
			WWW.WaitForInFlight(TimeSpan.FromSeconds(10));
			Input.BeginFrame();
			Time._unscaledDelta = dt;
			Time._delta = dt * Time.timeScale;
			Time._time += Time._delta;
			Time._realtime += dt;
			Time._frameCount++;
			if (_pendingLevel != null)
				LoadPendingLevel();
			RunStarts();
			foreach (MonoBehaviour mb in _behaviours.ToArray())
				if (Runs(mb) && mb._started)
					Call(mb, "Update", null);
			foreach (MonoBehaviour mb in _behaviours.ToArray())
				if (!mb._destroyed && mb.gameObject.activeInHierarchy)
					foreach (Coroutine c in mb._coroutines.ToArray())
						c.Tick();
			foreach (MonoBehaviour mb in _invokers.ToArray())
				RunInvokes(mb);
			Animation.TickAll();
			AudioSource.TickAll();
			ParticleSystem.TickAll();
			foreach (MonoBehaviour mb in _behaviours.ToArray())
				if (Runs(mb) && mb._started)
					Call(mb, "LateUpdate", null);
			ProcessDestroyQueue();
		}

		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
			for (int i = 0; i < frames; i++)
				Step(FrameTime);
		}

		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in _behaviours.ToArray())
				if (Runs(mb))
					Call(mb, "OnApplicationPause", paused);
		}

		// Destroys everything and starts time again (tests).
		public static void Reset()
		{
			foreach (GameObject go in _objects.ToArray())
				if (!go._destroyed && go.transform.parent == null)
					DestroyNow(go);
			_objects.Clear();
			_behaviours.Clear();
			_invokers.Clear();
			_pendingAwake.Clear();
			_destroyQueue.Clear();
			_pendingLevel = null;
			_loadedLevelName = "";
			_loadedLevel = -1;
			Time._time = 0f;
			Time._realtime = 0f;
			Time._unscaledDelta = 0f;
			Time._delta = 0f;
			Time._frameCount = 0;
			Time.timeScale = 1f;
			QuitRequested = false;
			OpenedUrls.Clear();
			Application.ResetSettings();
			Input.ResetState();
			PlayerPrefs.ResetCache();
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb._destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in _behaviours.ToArray())
			{
				if (mb._started || !Runs(mb))
					continue;
				mb._started = true;
				IEnumerator routine = Call(mb, "Start", null) as IEnumerator;
				if (routine != null)
					mb.StartCoroutine(routine);
			}
		}

		// Unity runs an Invoke whatever the state of its behaviour's object.
		internal static void QueueInvoke(MonoBehaviour mb)
		{
			if (!_invokers.Contains(mb))
				_invokers.Add(mb);
		}

		static void RunInvokes(MonoBehaviour mb)
		{
			if (mb._destroyed || mb._invokes.Count == 0)
			{
				_invokers.Remove(mb);
				return;
			}
			foreach (Invocation inv in mb._invokes.ToArray())
			{
				if (Time.time < inv.Due || !mb._invokes.Contains(inv))
					continue;
				if (inv.Rate < 0f)
					mb._invokes.Remove(inv);
				else
					inv.Due += Math.Max(inv.Rate, 0.0001f);
				if (!mb._destroyed)
					Call(mb, inv.Method, null);
			}
		}

		static void LoadPendingLevel()
		{
			string name = _pendingLevel;
			_pendingLevel = null;
			foreach (GameObject go in _objects.ToArray())
				if (!go._destroyed && go.transform.parent == null && !go._dontDestroyOnLoad)
					DestroyNow(go);
			_loadedLevelName = name;
			_loadedLevel = _sceneNames.IndexOf(name);
			_levelLoadTime = Time.time;
			Debug.Log("Loading level " + name);
			BuildScene(_scenes[name]);
			foreach (MonoBehaviour mb in _behaviours.ToArray())
				if (Runs(mb))
					Call(mb, "OnLevelWasLoaded", _loadedLevel);
		}

		// Objects and components

		internal static void RegisterObject(GameObject go)
		{
			if (!go._isAsset)
				_objects.Add(go);
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (GameObject go in _objects.ToArray())
				if (!go._destroyed && !go._isAsset)
					yield return go;
		}

		internal static IEnumerable<Object> FindLive(Type type)
		{
			foreach (GameObject go in LiveObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					yield return go;
				foreach (Component c in go._components.ToArray())
					if (!c._destroyed && type.IsInstanceOfType(c))
						yield return c;
			}
		}

		internal static void ComponentAdded(Component c)
		{
			if (c._gameObject._isAsset)
				return;
			if (_buildDepth > 0)
				_pendingAwake.Add(c);
			else if (c._gameObject.activeInHierarchy)
				Awaken(c);
		}

		static void FlushAwake()
		{
			Component[] pending = _pendingAwake.ToArray();
			_pendingAwake.Clear();
			foreach (Component c in pending)
				if (!c._destroyed && !c._awoken && !c._gameObject._isAsset && c._gameObject.activeInHierarchy)
					Awaken(c);
		}

		static void Awaken(Component c)
		{
			c._awoken = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null)
				return;
			_behaviours.Add(mb);
			Call(mb, "Awake", null);
			if (!mb._destroyed && mb.enabled && mb.gameObject.activeInHierarchy && !mb._enableSent)
			{
				mb._enableSent = true;
				Call(mb, "OnEnable", null);
			}
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (was == now || go._isAsset || go._destroyed)
				return;
			foreach (Component c in go._components.ToArray())
			{
				if (c._destroyed)
					continue;
				MonoBehaviour mb = c as MonoBehaviour;
				if (now)
				{
					if (!c._awoken)
					{
						if (!_pendingAwake.Contains(c))
							Awaken(c);
					}
					else if (mb != null && mb.enabled && !mb._enableSent)
					{
						mb._enableSent = true;
						Call(mb, "OnEnable", null);
					}
				}
				else if (mb != null)
				{
					if (mb._enableSent)
					{
						mb._enableSent = false;
						Call(mb, "OnDisable", null);
					}
					mb.StopAllCoroutines();
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || !mb._awoken || mb._destroyed || !mb.gameObject.activeInHierarchy)
				return;
			if (mb.enabled && !mb._enableSent)
			{
				mb._enableSent = true;
				Call(mb, "OnEnable", null);
			}
			else if (!mb.enabled && mb._enableSent)
			{
				mb._enableSent = false;
				Call(mb, "OnDisable", null);
			}
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			_destroyQueue.Add(new PendingDestroy { Target = obj, Time = Time.time + t });
		}

		static void ProcessDestroyQueue()
		{
			foreach (PendingDestroy p in _destroyQueue.ToArray())
				if (p.Time <= Time.time)
				{
					_destroyQueue.Remove(p);
					if (!Object.IsNull(p.Target))
						DestroyNow(p.Target);
				}
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				DestroyTree(go);
				Transform parent = go.transform._parent;
				if (parent != null)
					parent._children.Remove(go.transform);
				go.transform._parent = null;
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + c.name + "'.");
					return;
				}
				DestroyComponent(c);
				c._gameObject._components.Remove(c);
				return;
			}
			// A ScriptableObject or other plain object is only flagged as destroyed here and gets
			// no OnDisable or OnDestroy, which Unity sends to a ScriptableObject when it is
			// destroyed.
			obj._destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			if (go._destroyed)
				return;
			foreach (Transform child in go.transform._children.ToArray())
				DestroyTree(child.gameObject);
			foreach (Component c in go._components.ToArray())
				DestroyComponent(c);
			go._destroyed = true;
			_objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			if (c._destroyed)
				return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb._enableSent)
				{
					mb._enableSent = false;
					Call(mb, "OnDisable", null);
				}
				if (mb._awoken)
					Call(mb, "OnDestroy", null);
				mb._coroutines.Clear();
				mb._invokes.Clear();
				_behaviours.Remove(mb);
			}
			c._destroyed = true;
		}

		// Messages by name, as Unity finds them: any visibility, zero or one parameter.

		static MethodInfo FindMethod(Type type, string name)
		{
			Dictionary<string, MethodInfo> cache;
			if (!_methods.TryGetValue(type, out cache))
				_methods[type] = cache = new Dictionary<string, MethodInfo>();
			MethodInfo found;
			if (cache.TryGetValue(name, out found))
				return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
				if (found != null)
					break;
			}
			cache[name] = found;
			return found;
		}

		internal static object CallMethod(object target, string name, object arg) { return Call(target, name, arg); }

		static object Call(object target, string name, object arg)
		{
			MethodInfo m = FindMethod(target.GetType(), name);
			if (m == null)
				return null;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { Convert(arg, ps[0].ParameterType) };
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		static object Convert(object value, Type type)
		{
			// A missing or unconvertible argument becomes the parameter type's default here, while
			// Unity's SendMessage logs an error when the method needs a parameter and the message
			// carries none.
			if (value == null)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(value))
				return value;
			try
			{
				return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
		}

		internal static bool SendMessageTo(GameObject go, string methodName, object value)
		{
			bool received = false;
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb._destroyed || FindMethod(mb.GetType(), methodName) == null)
					continue;
				received = true;
				Call(mb, methodName, value);
			}
			return received;
		}
	}
}
