// Stand-in for the Unity engine: GameObject (headless, for the game's own code).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _isAsset;
		Transform _transform;
		string _tag = "Untagged";

		/// <summary>
		/// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error for
		/// any other value.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			base.SetName(name);
			_isAsset = EngineHost.BuildingPrefab;
			EngineHost.RegisterObject(this);
			_transform = (Transform)AddComponent(typeof(Transform));
			foreach (Type t in components)
				AddComponent(t);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is stored as the tag here, while Unity throws a UnityException when the tag
		/// is not defined in the project's tag list.
		/// </summary>
		public string tag { get { return _tag; } set { _tag = value; } }
		public bool CompareTag(string tag) { return _tag == tag; }

		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = _transform; t != null; t = t.parent)
					if (!t.gameObject._activeSelf)
						return false;
				return true;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (_activeSelf == value)
				return;
			SetActiveState(value, false);
		}

		public void SetActiveRecursively(bool state) { SetActiveState(state, true); }

		void SetActiveState(bool state, bool recursive)
		{
			List<GameObject> all = new List<GameObject>();
			Collect(_transform, all);
			List<bool> was = new List<bool>();
			foreach (GameObject go in all)
				was.Add(go.activeInHierarchy);
			if (recursive)
				foreach (GameObject go in all)
					go._activeSelf = state;
			else
				_activeSelf = state;
			for (int i = 0; i < all.Count; i++)
				EngineHost.ActiveChanged(all[i], was[i]);
		}

		static void Collect(Transform t, List<GameObject> list)
		{
			list.Add(t.gameObject);
			for (int i = 0; i < t.childCount; i++)
				Collect(t.GetChild(i), list);
		}

		public Component AddComponent(Type type)
		{
			foreach (object a in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				RequireComponent r = (RequireComponent)a;
				foreach (Type req in new Type[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (req != null && GetComponent(req) == null)
						AddComponent(req);
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = this;
			_components.Add(c);
			EngineHost.ComponentAdded(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components)
				if (!c._destroyed && type.IsInstanceOfType(c))
					return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in _components)
				if (!c._destroyed && type.IsInstanceOfType(c))
					list.Add(c);
			return list.ToArray();
		}
		public T[] GetComponents<T>() { return Cast<T>(GetComponents(typeof(T))); }

		public Component GetComponentInChildren(Type type)
		{
			List<Component> list = new List<Component>();
			CollectComponents(_transform, type, false, list, true);
			return list.Count > 0 ? list[0] : null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectComponents(_transform, type, includeInactive, list, false);
			return list.ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive)); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		static void CollectComponents(Transform t, Type type, bool includeInactive, List<Component> list, bool first)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy)
				return;
			foreach (Component c in t.gameObject._components)
				if (!c._destroyed && type.IsInstanceOfType(c))
				{
					list.Add(c);
					if (first)
						return;
				}
			for (int i = 0; i < t.childCount; i++)
			{
				CollectComponents(t.GetChild(i), type, includeInactive, list, first);
				if (first && list.Count > 0)
					return;
			}
		}

		internal static T[] Cast<T>(Component[] array)
		{
			T[] result = new T[array.Length];
			for (int i = 0; i < array.Length; i++)
				result[i] = (T)(object)array[i];
			return result;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy)
				return;
			if (!EngineHost.SendMessageTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

		public static GameObject Find(string name)
		{
			if (name == null)
				return null;
			if (name.Contains("/"))
			{
				bool rootOnly = name.StartsWith("/");
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in EngineHost.LiveObjects())
				{
					if (go.name != first || (rootOnly && go.transform.parent != null) || !go.activeInHierarchy)
						continue;
					Transform t = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy)
						return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in EngineHost.LiveObjects())
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		/// <summary>
		/// An undefined tag simply finds nothing and gives null here, unlike Unity, which throws a
		/// UnityException for a tag that is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in EngineHost.LiveObjects())
				if (go._tag == tag && go.activeInHierarchy)
					return go;
			return null;
		}
	}
}
