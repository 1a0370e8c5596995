// Stand-in for UnityEngine's Application, Time, Debug, SystemInfo and Input (the engine is not available here).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer = 1, WindowsPlayer = 2, Android = 11, LinuxPlayer = 13, tvOS = 31
	}

	public static class Application
	{
		static string dataPath;

		public static RuntimePlatform platform
		{
			get
			{
				if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
				if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		public static string persistentDataPath
		{
			get
			{
				if (dataPath == null)
				{
					// Unity builds this path from the platform and the company and product names.
					// This stub uses the BINGO_DATA_DIR variable, or else a .bingo folder in the
					// user's home, and creates that folder on first read.
					dataPath = Environment.GetEnvironmentVariable("BINGO_DATA_DIR");
					if (string.IsNullOrEmpty(dataPath))
						dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".bingo");
					Directory.CreateDirectory(dataPath);
				}
				return dataPath;
			}
			internal set { dataPath = value; }
		}

		public static string loadedLevelName { get; internal set; } = "";
		public static int targetFrameRate { get; set; } = -1;

		public static void LoadLevel(string name) { EngineHost.LoadScene(name); }

		public static AsyncOperation LoadLevelAsync(string name)
		{
			EngineHost.LoadScene(name);
			return new AsyncOperation();
		}

		/// <summary>
		/// Unity hands the URL to the system to open. This stub only logs it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
	}

	public static class Time
	{
		static double scaled, unscaled, levelStart;

		public static float timeScale { get; set; } = 1f;
		public static float time { get { return (float)scaled; } }
		public static float deltaTime { get; private set; }
		public static float timeSinceLevelLoad { get { return (float)(scaled - levelStart); } }
		public static int frameCount { get; private set; }

		internal static double unscaledTimeExact { get { return unscaled; } }
		internal static double timeExact { get { return scaled; } }

		internal static void Tick(float step)
		{
			frameCount++;
			deltaTime = step * timeScale;
			unscaled += step;
			scaled += (double)step * timeScale;
		}

		internal static void LevelLoaded() { levelStart = scaled; }

		internal static void Restart()
		{
			scaled = unscaled = levelStart = 0;
			deltaTime = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	public static class Debug
	{
		static void Write(string level, object message)
		{
			Console.Error.WriteLine(level + (message == null ? "Null" : message.ToString()));
		}

		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return Environment.OSVersion.VersionString; } }

		// Kept in the data folder, so one installation keeps one id.
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "device-id");
				if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(file).Trim();
			}
		}
	}

	public enum KeyCode { None = 0, Escape = 27, RightArrow = 275, LeftArrow = 276 }

	// No keyboard, mouse or touch input reaches the game here: nothing is ever pressed.
	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return false; }
	}
}
