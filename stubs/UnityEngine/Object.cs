// Stand-in for UnityEngine.Object and the serialization attributes (the engine is not available here).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

		public static void Destroy(Object obj) { EngineHost.Destroy(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			GameObject root = go?.transform.root.gameObject;
			if (root != null && root.keep == SceneKind.Scene) root.keep = SceneKind.DontDestroy;
		}

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null); }
		/// <summary>
		/// The rotation is ignored in this stub, unlike Unity, which gives the clone that rotation;
		/// only the position is applied to the clone's root.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null); }

		public static T FindObjectOfType<T>() where T : Object
		{
			List<Object> found = EngineHost.Find(typeof(T));
			return found.Count > 0 ? (T)found[0] : null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return EngineHost.Find(typeof(T)).ConvertAll(o => (T)o).ToArray(); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
