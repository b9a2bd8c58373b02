// Stand-in for the Unity engine: Component (headless, for the game's own code).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _gameObject;
		internal bool _awoken;

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject == null ? null : _gameObject.transform; } }
		/// <summary>
		/// This goes to GameObject.tag, so any string is kept, while Unity throws when the tag is
		/// not defined in the project's tag list.
		/// </summary>
		public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }

		internal override string GetName() { return _gameObject == null ? base.GetName() : _gameObject.name; }
		internal override void SetName(string value) { if (_gameObject == null) base.SetName(value); else _gameObject.name = value; }

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }

		public Renderer renderer { get { return _gameObject.renderer; } }
		public Animation animation { get { return _gameObject.animation; } }
		public Collider collider { get { return _gameObject.collider; } }
		public Camera camera { get { return _gameObject.camera; } }
		public GUIText guiText { get { return _gameObject.guiText; } }
		public GUITexture guiTexture { get { return _gameObject.guiTexture; } }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				EngineHost.EnabledChanged(this);
			}
		}
	}
}
