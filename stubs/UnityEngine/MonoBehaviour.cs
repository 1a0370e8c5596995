// Stand-in for UnityEngine's MonoBehaviour, coroutines and yield instructions (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string methodName, float time) { Scheduler.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Scheduler.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Scheduler.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Scheduler.CancelInvoke(this, methodName); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Scheduler.Start(this, routine); }

		// The method is found by name, private ones included.
		public Coroutine StartCoroutine(string methodName)
		{
			if (Messages.Find(GetType(), methodName, 0) == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Messages.Send(this, methodName) is IEnumerator e ? Scheduler.Start(this, e) : null;
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitFor;
		internal int waitFrame;
		internal double waitUntil;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// Done on the frame after it was made; a web request overrides isDone.
	public class AsyncOperation : YieldInstruction
	{
		readonly int madeFrame = Time.frameCount;
		public virtual bool isDone { get { return Time.frameCount > madeFrame; } }
	}

	// Calls engine messages (Awake, Update, OnDestroy, ...) by name, private ones included; a thrown exception is logged.
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			if (cache.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == argCount && !m.ContainsGenericParameters) { found = m; break; }
				if (found != null) break;
			}
			cache[key] = found;
			return found;
		}

		internal static object Send(MonoBehaviour target, string name, params object[] args)
		{
			MethodInfo m = Find(target.GetType(), name, args.Length);
			if (m == null) return null;
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}
	}
}
