// Stand-in for the engine's serializer parts that AddComponent and Instantiate rely on (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serialization
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Every instance field of the type and its bases, the engine's own base classes left out.
		internal static IEnumerable<FieldInfo> OwnFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields)) yield return f;
		}

		// A field the engine saves with its object: public or [SerializeField], of a type it can save.
		internal static bool IsSerialized(FieldInfo f)
		{
			return !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && CanSave(f.FieldType);
		}

		static bool CanSave(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && CanSave(t.GetElementType());
			if (IsList(t)) return CanSave(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsPlainSerializable(t);
		}

		internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		// A [Serializable] plain class or struct, which the engine saves by value inside its owner.
		internal static bool IsPlainSerializable(Type t)
		{
			return !t.IsPrimitive && !t.IsEnum && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
				&& !typeof(IEnumerable).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& t.IsDefined(typeof(SerializableAttribute), false) && (t.IsValueType || t.GetConstructor(Type.EmptyTypes) != null);
		}

		// Gives serialized plain-class fields that are null a new instance, as the engine does for a new component.
		internal static void FillSerializable(object target, int depth)
		{
			if (depth > 7) return;
			foreach (FieldInfo f in OwnFields(target.GetType()))
			{
				if (f.FieldType.IsValueType || !IsSerialized(f) || !IsPlainSerializable(f.FieldType) || f.GetValue(target) != null) continue;
				object value = Activator.CreateInstance(f.FieldType);
				FillSerializable(value, depth + 1);
				f.SetValue(target, value);
			}
		}
	}

	// Object.Instantiate: clones a GameObject hierarchy with its components' serialized fields and points the
	// references that lead inside the original at their clones.
	internal static class Cloner
	{
		internal static Object Clone(Object original, Vector3? position)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null || source.destroyed) throw new ArgumentException("The Object you want to instantiate is null or not a GameObject or component.");
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = Build(source, map);
			root.name = source.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component c && !(c is Transform))
					foreach (FieldInfo f in Serialization.OwnFields(c.GetType()))
						if (Serialization.IsSerialized(f)) f.SetValue(pair.Value, Copy(f.GetValue(c), map, 0));
			if (position.HasValue) root.transform.position = position.Value;
			foreach (Object made in map.Values) if (made is GameObject go) go.building = false;
			if (root.Live && root.activeInHierarchy) EngineHost.Activate(root);
			return map[original];
		}

		// The clone's objects and components, made through their constructors and not yet filled.
		static GameObject Build(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name, SceneKind.Scene) { building = true };
			if (!source.activeSelf) go.SetActive(false);
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localScale = source.transform.localScale;
			((RectTransform)go.transform).sizeDelta = ((RectTransform)source.transform).sizeDelta;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObject = go;
				if (copy is Behaviour b) b.enabled = ((Behaviour)c).enabled;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
				Build(child.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}

		// Values inside a serialized field: collections and plain classes are copied (all their fields, so a
		// builder's listeners come along as persistent ones would); objects of the clone are remapped.
		static object Copy(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || depth > 7) return value;
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is Delegate d)
			{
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
			if (Serialization.IsList(t))
			{
				var result = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) result.Add(Copy(item, map, depth + 1));
				return result;
			}
			if (!Serialization.IsPlainSerializable(t)) return value;
			object copy = Activator.CreateInstance(t);
			for (Type level = t; level != null && level != typeof(object) && level != typeof(ValueType); level = level.BaseType)
				foreach (FieldInfo f in level.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(copy, Copy(f.GetValue(value), map, depth + 1));
			return copy;
		}
	}
}
