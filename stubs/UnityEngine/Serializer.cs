// Stand-in for Unity's serializer: the empty values it gives serialized fields of a new script
// component, and the deep copy Instantiate makes of a hierarchy (fields copied, references into
// the copied hierarchy pointed at the copies).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

	internal static class Serializer
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static bool IsSerialized(FieldInfo f)
		{
			return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
				&& t.GetConstructor(Type.EmptyTypes) != null;
		}

		/// <summary>The fields Unity keeps for a type: all of a built-in component's own fields, a
		/// script's serialized ones.</summary>
		static IEnumerable<FieldInfo> Fields(Type type)
		{
			bool script = typeof(MonoBehaviour).IsAssignableFrom(type);
			bool builtIn = !script && typeof(Component).IsAssignableFrom(type);
			var stop = script ? typeof(MonoBehaviour) : builtIn ? typeof(Component) : typeof(object);
			for (var t = type; t != null && t != stop; t = t.BaseType)
				foreach (var f in t.GetFields(Declared))
					if (builtIn || IsSerialized(f))
						yield return f;
		}

		internal static void FillDefaults(object target) { FillDefaults(target, 0); }

		static void FillDefaults(object target, int depth)
		{
			if (depth > 7 || !(target is MonoBehaviour) && depth == 0) return;
			foreach (var f in Fields(target.GetType()))
			{
				if (f.GetValue(target) != null) continue;
				var t = f.FieldType;
				object value = null;
				if (t == typeof(string)) value = "";
				else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
				else if (IsSerializableClass(t))
				{
					value = Activator.CreateInstance(t);
					FillDefaults(value, depth + 1);
				}
				if (value != null) f.SetValue(target, value);
			}
		}

		internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			foreach (var f in Fields(source.GetType()))
				f.SetValue(target, Copy(f.GetValue(source), map));
		}

		static object Copy(object value, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
			var type = value.GetType();
			if (value is Array array)
			{
				var copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)value) list.Add(Copy(item, map));
				return list;
			}
			if (IsSerializableClass(type))
			{
				var copy = Activator.CreateInstance(type);
				CopyFields(value, copy, map);
				return copy;
			}
			// Any other reference type, such as a Dictionary in a public field, is returned as is,
			// so the clone shares it with the original; Unity does not serialize dictionaries and
			// would not copy that reference.
			return value;
		}
	}

	internal static class Cloner
	{
		internal static GameObject Clone(GameObject source, Vector3 position, Quaternion rotation)
		{
			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			Engine.SuspendWake();
			var copy = CopyTree(source, null, map, pairs);
			foreach (var p in pairs)
			{
				Serializer.CopyFields(p.Key, p.Value, map);
				if (p.Key is Behaviour b) ((Behaviour)p.Value).enabled = b.enabled;
			}
			copy.name = source.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			Engine.ResumeWake(copy);
			return copy;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(source.name);
			go.tag = source.tag;
			go.layer = source.layer;
			if (parent != null) go.transform.parent = parent;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			go.SetActive(source.activeSelf);
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (var c in source.components)
			{
				if (c is Transform || c.isDestroyed) continue;
				var added = go.AddComponent(c.GetType());
				map[c] = added;
				pairs.Add(new KeyValuePair<Component, Component>(c, added));
			}
			foreach (var child in source.transform.children) CopyTree(child.gameObject, go.transform, map, pairs);
			return go;
		}
	}
}
