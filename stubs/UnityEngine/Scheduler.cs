// Stand-in for the engine's player loop parts that run Invoke/InvokeRepeating and coroutines on the simulated clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
	internal static class Scheduler
	{
		sealed class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public double due;
			public float repeat;
		}

		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();

		internal static void Clear() { invokes.Clear(); coroutines.Clear(); }

		internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeat)
		{
			invokes.Add(new Invocation { target = target, method = method, due = Time.timeExact + delay, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
		}

		internal static void RunInvokes()
		{
			foreach (Invocation inv in invokes.ToArray())
			{
				if (!invokes.Contains(inv) || inv.due > Time.timeExact + 1e-6) continue;
				if (inv.target.destroyed) { invokes.Remove(inv); continue; }
				if (inv.repeat < 0f) invokes.Remove(inv);
				else inv.due += Math.Max(inv.repeat, 0.0001f);
				if (Messages.Find(inv.target.GetType(), inv.method, 0) == null)
					Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
				else Messages.Send(inv.target, inv.method);
			}
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			var c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				c.done = true;
				return c;
			}
			coroutines.Add(c);
			Step(c);
			return c;
		}

		// A deactivated or destroyed object's coroutines end.
		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner == (object)owner) Finish(c);
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
		}

		internal static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
				if (Ready(c)) Step(c);
			}
		}

		static bool Ready(Coroutine c)
		{
			if (Time.frameCount < c.waitFrame) return false;
			switch (c.waitFor)
			{
				case WaitForSeconds _: return Time.timeExact + 1e-6 >= c.waitUntil;
				case AsyncOperation op: return Settled(op);
				case Coroutine other: return other.done;
				default: return true;
			}
		}

		// Real work behind an operation (a web request) ends before simulated time goes on, so the frames
		// run in a test or by the start never outpace it; its own timeout bounds the wait.
		static bool Settled(AsyncOperation op)
		{
			// Unlike Unity, which keeps running frames and resumes the coroutine on a later frame
			// once the operation is done, this stub blocks the calling thread, sleeping 1 ms
			// between checks, for up to 30 seconds. An operation still unfinished after that
			// leaves the coroutine waiting, and it is checked again on the next run.
			var clock = Stopwatch.StartNew();
			while (!op.isDone && clock.Elapsed.TotalSeconds < 30) Thread.Sleep(1);
			return op.isDone;
		}

		// Runs the coroutine up to its next yield; a yielded IEnumerator runs nested in place.
		static void Step(Coroutine c)
		{
			while (true)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(c);
					return;
				}
				if (c.done) return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) { Finish(c); return; }
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.waitFor = current;
				c.waitFrame = Time.frameCount + 1;
				if (current is WaitForSeconds w) c.waitUntil = Time.timeExact + w.seconds;
				return;
			}
		}
	}
}
