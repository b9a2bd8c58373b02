// Stand-in for the Unity engine: Resources, answering with the assets the host registered by name (there is no asset folder headless).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Resources
	{
		static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

		// Host side: an asset under its Resources path (e.g. "Strings/strings_en") or its plain name.
		public static void Register(string name, Object asset)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			_assets[Normalize(name)] = asset;
		}

		public static void ClearRegistered() { _assets.Clear(); }

		static string Normalize(string path)
		{
			return path.Replace('\\', '/').Trim('/');
		}

		static string LastSegment(string path)
		{
			int slash = path.LastIndexOf('/');
			return slash < 0 ? path : path.Substring(slash + 1);
		}

		// By the whole path, else by the last path segment; null if there is none (of that type).
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null)
				return null;
			string key = Normalize(path);
			Object found;
			if (_assets.TryGetValue(key, out found) && Fits(found, systemTypeInstance))
				return found;
			string last = LastSegment(key);
			foreach (KeyValuePair<string, Object> pair in _assets)
				if (LastSegment(pair.Key) == last && Fits(pair.Value, systemTypeInstance))
					return pair.Value;
			return null;
		}

		static bool Fits(Object asset, Type type)
		{
			return !Object.IsNull(asset) && (type == null || type.IsInstanceOfType(asset));
		}

		// The loaded assets of a type (each once), in the order they were registered.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (Object asset in _assets.Values)
				if (Fits(asset, type) && !found.Contains(asset))
					found.Add(asset);
			return found.ToArray();
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
	}
}
