// The start's helper for building scenes: blank objects where a scene's designer would have put them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class SceneKit
{
	static readonly Assembly Engine = typeof(GameObject).Assembly;

	// GameObject fields with these words in their names are shown by the game itself, so they start hidden.
	static readonly string[] HiddenWords = { "popup", "dialog", "panel", "loading", "tutorial", "pause" };

	/// <summary>A scene's root object, inactive until the builder has wired it.</summary>
	public static GameObject Root(string name)
	{
		GameObject root = new GameObject(name);
		root.SetActive(false);
		return root;
	}

	public static GameObject Child(GameObject parent, string name, bool active = true)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		child.SetActive(active);
		return child;
	}

	/// <summary>A child object named <paramref name="name"/> holding a new T.</summary>
	public static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	/// <summary>
	/// Fills the unset serialized references of c, of the game components it creates and of the
	/// [Serializable] groups they hold with blank children (of <paramref name="under"/>, default c's
	/// object). Keys of sizes and skip are "ComponentType.field" or "ComponentType.group.field",
	/// e.g. "GameGUI.m_BuyCardsGUI.cardsButtons"; arrays without a size are left empty.
	/// </summary>
	public static void Fill(Component c, IDictionary<string, int> sizes = null, GameObject under = null, params string[] skip)
	{
		new Filler(sizes, skip).Fields(c, new Holder(under ?? c.gameObject), c.GetType().Name, new List<Type> { c.GetType() });
	}

	/// <summary>
	/// Fills a [Serializable] group (key "ComponentType.groupField"; a component itself also works) inside
	/// its <paramref name="panelField"/> object, which is made as a child of parent (hidden unless visible)
	/// when the builder has not set it. With <paramref name="only"/>, just those fields go inside.
	/// </summary>
	public static GameObject FillPanel(GameObject parent, object group, string key, bool visible = false,
		IDictionary<string, int> sizes = null, string panelField = "panel", params string[] only)
	{
		FieldInfo field = group.GetType().GetField(panelField);
		GameObject panel = field.GetValue(group) as GameObject;
		if (panel == null)
		{
			panel = Child(parent, panelField != "panel" ? panelField : key.Substring(key.LastIndexOf('.') + 1), visible);
			field.SetValue(group, panel);
		}
		new Filler(sizes, new string[0], only).Fields(group, new Holder(panel), key, new List<Type> { group.GetType() });
		return panel;
	}

	static bool IsReference(Type t)
	{
		return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
	}

	static bool IsGroup(Type t)
	{
		return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(UnityEngine.Object).IsAssignableFrom(t)
			&& t.Assembly != Engine && t.Assembly != typeof(object).Assembly;
	}

	static bool Unset(object value)
	{
		return value == null || (value is UnityEngine.Object o && o == null);
	}

	// Fields the editor would show: public or [SerializeField], declared by the game (not the stand-ins).
	static IEnumerable<FieldInfo> SerializedFields(Type t)
	{
		for (; t != null && t != typeof(object) && t.Assembly != Engine; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
					yield return f;
	}

	// The object new children go under, made only when a child is needed.
	class Holder
	{
		readonly Holder parent;
		readonly string name;
		GameObject made;

		public Holder(GameObject existing) { made = existing; }
		public Holder(Holder parent, string name) { this.parent = parent; this.name = name; }
		public GameObject Get() { return made ??= Child(parent.Get(), name); }
	}

	class Filler
	{
		readonly IDictionary<string, int> sizes;
		readonly HashSet<string> skip;
		HashSet<string> only;   // the fields of the first object to fill, when not all

		public Filler(IDictionary<string, int> sizes, string[] skip, string[] only = null)
		{
			this.sizes = sizes ?? new Dictionary<string, int>();
			this.skip = new HashSet<string>(skip);
			this.only = only != null && only.Length > 0 ? new HashSet<string>(only) : null;
		}

		public void Fields(object target, Holder holder, string prefix, List<Type> chain)
		{
			HashSet<string> these = only;
			only = null;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (these != null && !these.Contains(f.Name))
					continue;
				string key = prefix + "." + f.Name;
				Type ft = f.FieldType;
				object value = f.GetValue(target);
				if (skip.Contains(key))
					continue;
				if (IsReference(ft))
				{
					if (Unset(value) && !chain.Contains(ft))
						f.SetValue(target, Make(ft, holder, f.Name, chain));
				}
				else if (ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)))
				{
					f.SetValue(target, List(ft, (IList)value, key, holder, f.Name, chain));
				}
				else if (IsGroup(ft) && !chain.Contains(ft))
				{
					if (value == null)
					{
						value = Activator.CreateInstance(ft, true);
						f.SetValue(target, value);
					}
					chain.Add(ft);
					Fields(value, new Holder(holder, f.Name), key, chain);
					chain.Remove(ft);
				}
			}
		}

		IList List(Type listType, IList list, string key, Holder holder, string name, List<Type> chain)
		{
			Type element = listType.IsArray ? listType.GetElementType() : listType.GetGenericArguments()[0];
			int size = sizes.TryGetValue(key, out int n) ? n : 0;
			if (listType.IsArray && (list == null || list.Count < size))
			{
				Array array = Array.CreateInstance(element, Math.Max(size, list?.Count ?? 0));
				list?.CopyTo(array, 0);
				list = array;
			}
			else if (!listType.IsArray)
			{
				list ??= (IList)Activator.CreateInstance(listType);
				while (list.Count < size)
					list.Add(element.IsValueType ? Activator.CreateInstance(element) : null);
			}
			if (IsReference(element) && !chain.Contains(element))
				for (int i = 0; i < list.Count; i++)
					if (Unset(list[i]))
						list[i] = Make(element, holder, name + "[" + i + "]", chain);
			return list;
		}

		object Make(Type type, Holder holder, string name, List<Type> chain)
		{
			if (type.IsAbstract)
				return null;
			GameObject go = Child(holder.Get(), name);
			if (type == typeof(GameObject))
			{
				string lower = name.ToLowerInvariant();
				if (Array.Exists(HiddenWords, w => lower.Contains(w)))
					go.SetActive(false);
				return go;
			}
			Component c = go.AddComponent(type);
			if (type.Assembly != Engine)
			{
				chain.Add(type);
				Fields(c, new Holder(go), type.Name, chain);
				chain.Remove(type);
			}
			return c;
		}
	}
}
