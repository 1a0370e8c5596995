// Stand-in for the engine's serializer parts that AddComponent and Instantiate rely on (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serialization
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Every instance field declared below the engine's own base classes.
		internal static IEnumerable<FieldInfo> OwnFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields)) yield return f;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			return !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
		}

		// A [Serializable] plain class, as Unity's serializer creates and copies by value.
		internal static bool IsPlainSerializable(Type t)
		{
			return t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
				&& !typeof(IEnumerable).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null;
		}

		// Gives serialized plain-class fields that are null a new instance, as the engine does for a new component.
		internal static void FillSerializable(object target, int depth)
		{
			if (depth > 7) return;
			IEnumerable<FieldInfo> fields = target is Object ? OwnFields(target.GetType()) : target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			foreach (FieldInfo f in fields)
			{
				if (!IsSerialized(f) || !IsPlainSerializable(f.FieldType) || f.GetValue(target) != null) continue;
				object value = Activator.CreateInstance(f.FieldType);
				FillSerializable(value, depth + 1);
				f.SetValue(target, value);
			}
		}
	}

	// Object.Instantiate: clones a GameObject hierarchy and remaps references that point inside it.
	internal static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, Vector3? position)
		{
			if ((object)original == null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
				foreach (FieldInfo f in AllFields(original.GetType())) f.SetValue(copy, f.GetValue(original));
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = Build(source, map);
			root.name = source.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
			if (parent != null) root.transform.SetParent(parent, false);
			if (position.HasValue) root.transform.position = position.Value;
			foreach (Object made in map.Values) if (made is GameObject go) go.building = false;
			if (root.Live && root.activeInHierarchy) EngineHost.Activate(root);
			return map[original];
		}

		static GameObject Build(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name, SceneKind.Scene) { building = true };
			if (!source.activeSelf) go.SetActive(false);
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType());
				copy.gameObject = go;
				if (copy is Behaviour b) b.enabled = ((Behaviour)c).enabled;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
				Build(child.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}

		static IEnumerable<FieldInfo> AllFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)) yield return f;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			IEnumerable<FieldInfo> fields = from is Transform ? AllFields(typeof(RectTransform)) : Serialization.OwnFields(from.GetType());
			foreach (FieldInfo f in fields)
				if (!(from is Transform) || f.FieldType.IsValueType)
					f.SetValue(to, Copy(f.GetValue(from), map, 0));
		}

		static object Copy(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || depth > 7) return value;
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is Delegate d)
			{
				// A listener on an object of the clone calls the clone's object, as a persistent listener does.
				Delegate result = null;
				foreach (Delegate one in d.GetInvocationList())
					result = Delegate.Combine(result, one.Target is Object target && map.TryGetValue(target, out Object to)
						? Delegate.CreateDelegate(one.GetType(), to, one.Method) : one);
				return result;
			}
			Type t = value.GetType();
			if (value is Array array)
			{
				Array result = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) result.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
				return result;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var result = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) result.Add(Copy(item, map, depth + 1));
				return result;
			}
			if (!Serialization.IsPlainSerializable(t)) return value;
			object copy = Activator.CreateInstance(t);
			foreach (FieldInfo f in AllFields(t)) f.SetValue(copy, Copy(f.GetValue(value), map, depth + 1));
			return copy;
		}
	}
}
