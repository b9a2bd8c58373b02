// Stand-in for the Unity engine: Instantiate, which copies objects as Unity's serializer does (headless).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp != null)
				go = comp.gameObject;
			if (go == null)
			{
				Object copy = original.ShallowCopy();
				if (original is ScriptableObject)
					CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = null;
			EngineHost.BuildScene(delegate
			{
				clone = CreateTree(go.transform, null, map);
				foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
					if (pair.Key is Component)
						CopyFields(pair.Key, pair.Value, map, 0);
				clone.name = go.name + "(Clone)";
				if (position.HasValue)
					clone.transform.position = position.Value;
				if (rotation.HasValue)
					clone.transform.rotation = rotation.Value;
			});
			return comp != null ? map[comp] : clone;
		}

		static GameObject CreateTree(Transform source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject src = source.gameObject;
			GameObject dst = new GameObject(src.name);
			map[src] = dst;
			map[source] = dst.transform;
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst._activeSelf = src._activeSelf;
			if (parent != null)
				dst.transform.SetParent(parent, false);
			foreach (Component c in src._components)
				if (!(c is Transform) && !c._destroyed)
				{
					Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
					copy._gameObject = dst;
					dst._components.Add(copy);
					EngineHost.ComponentAdded(copy);
					map[c] = copy;
				}
			for (int i = 0; i < source.childCount; i++)
				CreateTree(source.GetChild(i), dst.transform, map);
			return dst;
		}

		// Serialized fields: public or [SerializeField], not static, readonly or [NonSerialized]; engine types keep all their fields.
		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] result;
			if (_fields.TryGetValue(type, out result))
				return result;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					if (!engine && !f.IsPublic && f.GetCustomAttribute(typeof(SerializeField)) == null)
						continue;
					if (f.Name == "_gameObject" || f.Name == "_awoken")
						continue;
					list.Add(f);
				}
			}
			_fields[type] = result = list.ToArray();
			return result;
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in Fields(source.GetType()))
				f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map, depth));
		}

		static bool IsSerializableClass(Type t)
		{
			if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t))
				return false;
			return t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(Object).Assembly;
		}

		static object CopyValue(object value, Type declared, Dictionary<Object, Object> map, int depth)
		{
			// A null value stays null in the copy here, while Unity's serializer keeps no null for
			// a [Serializable] class, array or List field and gives the clone an empty or
			// default-built one instead.
			if (value == null)
				return null;
			Object uo = value as Object;
			if (uo != null)
			{
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : value;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
				return value;
			if (depth > 10)
				return null;
			Array array = value as Array;
			if (array != null)
			{
				Type element = t.GetElementType();
				Array copy = Array.CreateInstance(element, array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), element, map, depth + 1), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type element = t.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
					copy.Add(CopyValue(item, element, map, depth + 1));
				return copy;
			}
			if (t.IsValueType)
			{
				if (t.Assembly == typeof(Object).Assembly || !t.IsDefined(typeof(SerializableAttribute), false))
					return value;
				object copy = RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			if (!IsSerializableClass(t))
				return t.Assembly == typeof(Object).Assembly ? value : null;
			object result;
			try
			{
				result = Activator.CreateInstance(t, true);
			}
			catch (MissingMethodException)
			{
				result = RuntimeHelpers.GetUninitializedObject(t);
			}
			CopyFields(value, result, map, depth + 1);
			return result;
		}
	}
}
