// Stand-in for the engine's player loop: the driver the start program and the tests use (not a Unity API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static float FrameStep = 0.05f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static string pendingScene;
		static bool inFrame, loading;

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>
		/// No engine call does this. It clears every object, including DontDestroyOnLoad ones and
		/// prefabs. It also resets the clock and the coroutine and invoke queues, and points the
		/// data folder at dataDir.
		/// </summary>
		public static void Reset(string dataDir)
		{
			// OnDestroy may make new objects; a few rounds take those too, the rest go without messages.
			for (int round = 0; round < 3 && objects.Count > 0; round++)
				foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
			foreach (GameObject go in objects.ToArray()) DestroyTree(go, false);
			pendingDestroy.Clear();
			pendingScene = null;
			Scheduler.Clear();
			Time.Restart();
			Application.loadedLevelName = "";
			Application.persistentDataPath = dataDir;
			Directory.CreateDirectory(dataDir);
			PlayerPrefs.Load();
		}

		public static void LoadScene(string name)
		{
			if (inFrame || loading) { pendingScene = name; return; }
			loading = true;
			try
			{
				for (; name != null; name = pendingScene)
				{
					pendingScene = null;
					DoLoad(name);
				}
			}
			finally { loading = false; }
		}

		static void DoLoad(string name)
		{
			if (!scenes.TryGetValue(name, out Action build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not registered."); return; }
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null && go.keep == SceneKind.Scene) DestroyNow(go);
			pendingDestroy.RemoveAll(o => o.destroyed);
			Application.loadedLevelName = name;
			Time.LevelLoaded();
			try { build(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		public static void Frame()
		{
			// Each frame advances time by the fixed FrameStep, however much real time has passed.
			// In the engine, frame time follows the clock.
			Time.Tick(FrameStep);
			inFrame = true;
			try
			{
				var live = new List<MonoBehaviour>();
				foreach (GameObject go in objects.ToArray())
					if (go.Live && go.activeInHierarchy)
						foreach (Component c in go.components) if (c is MonoBehaviour mb && mb.awoken) live.Add(mb);
				foreach (MonoBehaviour mb in live)
					if (!mb.started && Running(mb))
					{
						mb.started = true;
						if (Messages.Send(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
					}
				foreach (MonoBehaviour mb in live) if (mb.started && Running(mb)) Messages.Send(mb, "Update");
				Scheduler.RunInvokes();
				Scheduler.RunCoroutines();
				foreach (MonoBehaviour mb in live) if (mb.started && Running(mb)) Messages.Send(mb, "LateUpdate");
			}
			finally { inFrame = false; }
			Object[] doomed = pendingDestroy.ToArray();
			pendingDestroy.Clear();
			foreach (Object obj in doomed) DestroyNow(obj);
			if (pendingScene != null) LoadScene(pendingScene);
		}

		static bool Running(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.owner.Live && mb.owner.activeInHierarchy; }

		public static void Advance(float seconds)
		{
			double end = Time.unscaledTimeExact + seconds - FrameStep * 0.001;
			while (Time.unscaledTimeExact < end) Frame();
		}

		// Sends an engine message (e.g. "OnApplicationPause", true) to every enabled MonoBehaviour on active objects.
		public static void Broadcast(string message, params object[] args)
		{
			foreach (GameObject go in AllGameObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed) Messages.Send(mb, message, args);
		}

		public static List<GameObject> AllGameObjects()
		{
			var list = new List<GameObject>();
			foreach (GameObject go in objects)
				if (go.transform.parent == null && !go.destroyed && go.keep != SceneKind.Prefab) AddTree(go, list);
			return list;
		}

		static void AddTree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transform.children) AddTree(child.gameObject, list);
		}

		public static GameObject NewPrefab(string name) { return new GameObject(name, SceneKind.Prefab); }

		internal static List<Object> Find(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in AllGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			return found;
		}

		// Awake (once) and OnEnable for a component whose object is active in the hierarchy.
		internal static void Wake(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.destroyed) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Messages.Send(mb, "Awake");
			}
			if (mb.enabled && !mb.onEnabled && !mb.destroyed && mb.owner.activeInHierarchy)
			{
				mb.onEnabled = true;
				Messages.Send(mb, "OnEnable");
			}
		}

		// go has just become active in the hierarchy: its components and its active children wake.
		internal static void Activate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (go.activeInHierarchy) Wake(c);
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
		}

		// go has just left the hierarchy's active part: OnDisable for it and the children that were active.
		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) Disable(c);
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) Deactivate(child.gameObject);
		}

		static void Disable(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			Scheduler.StopAll(mb);
			if (mb.onEnabled)
			{
				mb.onEnabled = false;
				Messages.Send(mb, "OnDisable");
			}
		}

		// During a frame the object goes at the end of it, as the engine does.
		internal static void Destroy(Object obj)
		{
			if ((object)obj == null || obj.destroyed) return;
			if (inFrame) pendingDestroy.Add(obj);
			else DestroyNow(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed) return;
			if (obj is GameObject go)
			{
				if (go.Live && go.activeInHierarchy) Deactivate(go);
				DestroyTree(go, go.Live);
				go.transform.Detach();
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c)
			{
				if (c.owner.Live) Disable(c);
				if (c is MonoBehaviour mb && mb.awoken && c.owner.Live) Messages.Send(mb, "OnDestroy");
				c.destroyed = true;
				c.owner.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyTree(GameObject go, bool live)
		{
			foreach (Component c in go.components.ToArray())
				if (live && c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Messages.Send(mb, "OnDestroy");
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject, live);
			foreach (Component c in go.components) c.destroyed = true;
			go.destroyed = true;
			objects.Remove(go);
		}
	}
}
