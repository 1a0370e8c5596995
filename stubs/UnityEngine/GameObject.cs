// Stand-in for UnityEngine's GameObject, Component and Behaviour (the engine is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal enum SceneKind { Scene, DontDestroy, Prefab }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal SceneKind keep;
		internal bool building;          // being cloned: no messages until done
		bool active = true;
		public readonly Transform transform;

		public GameObject() : this("New Game Object", SceneKind.Scene) { }
		public GameObject(string name) : this(name, SceneKind.Scene) { }

		internal GameObject(string name, SceneKind kind)
		{
			this.name = name;
			keep = kind;
			// Every object gets a RectTransform here. In Unity, a plain GameObject gets a
			// Transform, and RectTransform is used only for UI objects.
			transform = new RectTransform();
			transform.gameObject = this;
			components.Add(transform);
			EngineHost.objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		internal SceneKind Kind { get { return transform.root.gameObject.keep; } }
		internal bool Live { get { return !destroyed && !building && Kind != SceneKind.Prefab; } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (!Live) return;
			if (!was && activeInHierarchy) EngineHost.Activate(this);
			else if (was && !activeInHierarchy) EngineHost.Deactivate(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		// Made even through a non-public constructor; Awake and OnEnable run at once on an active live object.
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return transform;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			Serialization.FillSerializable(c, 0);
			c.gameObject = this;
			components.Add(c);
			if (Live && activeInHierarchy) EngineHost.Wake(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in components) if (!c.destroyed && c is T t) list.Add(t);
			return list.ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } internal set { owner = value; } }
		public Transform transform { get { return owner?.transform; } }
		public override string name { get { return owner != null ? owner.name : base.name; } set { if (owner != null) owner.name = value; else base.name = value; } }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		internal bool awoken, onEnabled, started;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (this is MonoBehaviour mb && awoken && owner.Live && owner.activeInHierarchy)
				{
					if (value && !onEnabled) { onEnabled = true; Messages.Send(mb, "OnEnable"); }
					else if (!value && onEnabled) { onEnabled = false; Messages.Send(mb, "OnDisable"); }
				}
			}
		}

		public bool isActiveAndEnabled { get { return isEnabled && owner != null && owner.activeInHierarchy; } }
	}
}
