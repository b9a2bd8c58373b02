// Stand-in for the Unity engine: ScriptableObject, the data assets (headless, for the game's own code).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			EngineHost.CallMethod(so, "Awake", null);
			EngineHost.CallMethod(so, "OnEnable", null);
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
