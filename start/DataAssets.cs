// The host's part: loads the data assets in src/Data (JSON with the classes' own serialized field names) and registers them by name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

public static class DataAssets
{
	static readonly JsonSerializer _serializer = JsonSerializer.Create(new JsonSerializerSettings
	{
		ContractResolver = new UnityFields(),
		Converters = { new AssetReference() },
		Culture = CultureInfo.InvariantCulture
	});

	static readonly List<KeyValuePair<Object, JObject>> _pending = new List<KeyValuePair<Object, JObject>>();

	// Every *.json under the folder (but Server/) holds one asset or an array of them: {"$type": class, "name": ..., fields...}.
	// Every other file is a TextAsset named after the file. The assets are created and registered here, unfilled, so that
	// prefabs built next may hold them; Fill then fills them, when the prefabs they name are registered too.
	public static void Create(string folder)
	{
		// Registrations from an earlier Create are dropped, so names resolve only to this folder's
		// assets.
		Resources.ClearRegistered();
		_pending.Clear();
		foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
		{
			string relative = Path.GetRelativePath(folder, file);
			if (relative.StartsWith("Server"))
				continue;
			string fileName = Path.GetFileNameWithoutExtension(file);
			// The extension alone decides: a non-.json file's whole text becomes a TextAsset
			// registered under its name without the extension.
			if (Path.GetExtension(file) != ".json")
			{
				TextAsset text = new TextAsset();
				text.name = fileName;
				text.text = File.ReadAllText(file);
				Resources.Register(fileName, text);
				continue;
			}
			JToken root = JToken.Parse(File.ReadAllText(file));
			foreach (JObject json in root is JArray ? (IEnumerable<JObject>)root.Children<JObject>() : new JObject[] { (JObject)root })
			{
				Type type = FindType((string)json["$type"]);
				if (type == null)
					throw new InvalidDataException(relative + ": unknown $type " + json["$type"]);
				// AnimationClip, AudioClip and any type that is not a ScriptableObject are built
				// by their constructor, non-public allowed. Other ScriptableObjects come from
				// CreateInstance.
				Object asset = type == typeof(AnimationClip) || type == typeof(AudioClip) || !typeof(ScriptableObject).IsAssignableFrom(type)
					? (Object)Activator.CreateInstance(type, true)
					: ScriptableObject.CreateInstance(type);
				// An entry without "name" takes the file's name, so unnamed entries in one array
				// share it.
				asset.name = (string)json["name"] ?? fileName;
				Resources.Register(asset.name, asset);
				_pending.Add(new KeyValuePair<Object, JObject>(asset, json));
			}
		}
	}

	// Fills the created assets with their fields; a field naming an asset or a prefab gets the registered one.
	public static void Fill()
	{
		foreach (KeyValuePair<Object, JObject> p in _pending)
		{
			try
			{
				Fill(p.Key, p.Value);
			}
			catch (Exception e)
			{
				// The asset's name prefixes the message, so a bad field can be traced to its data
				// entry.
				throw new InvalidDataException(p.Key.name + ": " + e.Message, e);
			}
		}
		_pending.Clear();
	}

	static void Fill(object target, JObject json)
	{
		foreach (JProperty property in json.Properties())
		{
			// Create already used both of these properties. A property with no matching serialized
			// field throws instead of being skipped.
			if (property.Name == "$type" || property.Name == "name")
				continue;
			FieldInfo field = UnityFields.Find(target.GetType(), property.Name);
			if (field == null)
				throw new InvalidDataException(target.GetType().Name + " has no serialized field " + property.Name);
			// Converting through _serializer lets nested fields that name assets resolve through
			// AssetReference.
			field.SetValue(target, property.Value.ToObject(field.FieldType, _serializer));
		}
	}

	public static Type FindType(string name)
	{
		if (name == null)
			return null;
		// the game's, the engine's, the plug-ins' and the start's own, loaded or not yet, then any other loaded one
		List<Assembly> assemblies = new List<Assembly> { typeof(GameManager).Assembly, typeof(Object).Assembly, typeof(UIManager).Assembly, typeof(DataAssets).Assembly };
		assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies());
		foreach (Assembly a in assemblies)
		{
			Type t = a.GetType(name, false);
			if (t != null)
				return t;
		}
		return null;
	}

	// Unity's serialized fields: public or [SerializeField], instance, not readonly or [NonSerialized]; engine structs keep all theirs.
	class UnityFields : DefaultContractResolver
	{
		public static FieldInfo Find(Type type, string name)
		{
			foreach (FieldInfo f in Serialized(type))
				if (f.Name == name)
					return f;
			return null;
		}

		static IEnumerable<FieldInfo> Serialized(Type type)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				// Fields of engine types are taken whatever their visibility. Walking the base
				// types with DeclaredOnly picks up their private fields too.
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized && (engine || f.IsPublic || f.GetCustomAttribute(typeof(SerializeField)) != null))
						yield return f;
			}
		}

		protected override List<MemberInfo> GetSerializableMembers(Type objectType)
		{
			return new List<MemberInfo>(Serialized(objectType));
		}

		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			JsonProperty p = base.CreateProperty(member, memberSerialization);
			// Forced on, so private [SerializeField] fields are read and written like public ones.
			p.Readable = true;
			p.Writable = true;
			return p;
		}
	}

	// A field that holds an asset names it; an unknown clip, sound, texture or material becomes a blank placeholder of that name.
	class AssetReference : JsonConverter
	{
		public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null)
				return null;
			string name = (string)reader.Value;
			// An empty name, like null, leaves the field empty.
			if (string.IsNullOrEmpty(name))
				return null;
			// Lookup order: a registered asset of the type, then that component on a prefab of the
			// name, then a placeholder. Any other type throws.
			Object found = Resources.Load(name, objectType);
			if (found != null)
				return found;
			// a component (a Transform...) is named by its prefab
			GameObject prefab = typeof(Component).IsAssignableFrom(objectType) ? Resources.Load(name, typeof(GameObject)) as GameObject : null;
			if (prefab != null && prefab.GetComponent(objectType) != null)
				return prefab.GetComponent(objectType);
			Object placeholder = Placeholder(name, objectType);
			if (placeholder == null)
				throw new InvalidDataException("no asset named " + name + " of type " + objectType.Name);
			// Registered so that every later reference to this name gets the same placeholder.
			Resources.Register(name, placeholder);
			return placeholder;
		}

		static Object Placeholder(string name, Type type)
		{
			Object o = null;
			if (type == typeof(AnimationClip))
				o = new AnimationClip { length = 1f };
			else if (type == typeof(AudioClip))
				o = new AudioClip { length = 1f };
			else if (type == typeof(Texture2D) || type == typeof(Texture))
				o = new Texture2D(4, 4);
			else if (type == typeof(Material))
				o = new Material((Shader)null);
			if (o != null)
				o.name = name;
			return o;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { writer.WriteValue(((Object)value).name); }
	}
}
