// Test helper: a new world as a fresh start of the program has it (the engine, the stand-ins' state
// and the game's static fields), built by the start's scene builders and driven by its commands.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Play
{
	public readonly string DataDir;
	readonly StringWriter output = new StringWriter();
	readonly Commands commands;

	public Play(string scene = "Loading", string dataDir = null)
	{
		DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "bingo-test-" + Guid.NewGuid().ToString("N"));
		commands = new Commands(output);
		Start(scene);
	}

	/// <summary>Starts the program again on the same data folder: the game's static fields are set
	/// as a new process has them, by running their initializers again.</summary>
	public unsafe void Start(string scene)
	{
		foreach (Type type in typeof(GameGUI).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!field.IsLiteral && !field.IsInitOnly)
					field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
			if (type.TypeInitializer != null)
				((delegate*<void>)type.TypeInitializer.MethodHandle.GetFunctionPointer())();
		}
		EngineHost.Reset(DataDir);
		PlayFab.PlayFabTitle.Reset();
		UnityEngine.Random.InitState(7);
		SceneBuilders.Register();
		EngineHost.LoadScene(scene);
	}

	/// <summary>Runs command lines as the start reads them; returns what they printed.</summary>
	public string Do(params string[] lines)
	{
		output.GetStringBuilder().Clear();
		foreach (string line in lines)
			commands.Run(line);
		string text = output.ToString();
		Assert.DoesNotContain("error:", text);
		return text;
	}

	/// <summary>What the engine's log (standard error) takes while the action runs.</summary>
	public static string Logged(Action action)
	{
		StringWriter log = new StringWriter();
		TextWriter stderr = Console.Error;
		Console.SetError(log);
		try { action(); }
		finally { Console.SetError(stderr); }
		return log.ToString();
	}

	public string Show()
	{
		return Do("show");
	}

	public void Wait(float seconds)
	{
		EngineHost.Advance(seconds);
	}

	/// <summary>Runs frames until the condition holds, at most the given game seconds.</summary>
	public void WaitFor(Func<bool> condition, float seconds = 60)
	{
		for (float t = 0; t < seconds && !condition(); t += EngineHost.FrameStep)
			EngineHost.Frame();
		Assert.True(condition(), "still waiting after " + seconds + " s in " + Application.loadedLevelName + "\n" + Do("show"));
	}

	public static T Get<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	public static PlayerController Controller { get { return Singleton<PlayerController>.Instance; } }
	public static Player Player { get { return Controller.Player; } }

	/// <summary>From the Loading scene to the main menu, answering the first run's questions as a guest.</summary>
	public void ToMainMenu()
	{
		WaitFor(() => Loading.gameInfoLoaded && Loading.economyInfoLoaded, 10);
		Wait(0.2f);
		if (Get<Loading>() != null && Get<Loading>().m_ConsentPopup.activeSelf)
			Do("call Loading.OnConsentOK");
		Wait(0.2f);
		if (Get<Loading>() != null && Get<Loading>().m_LoginPopup.activeSelf)
			Do("call Loading.OnGuestLogin");
		WaitFor(() => Application.loadedLevelName == "MainMenu", 20);
		Wait(1);
	}

	/// <summary>A new player at the main menu.</summary>
	public static Play AtMainMenu()
	{
		Play play = new Play();
		play.ToMainMenu();
		return play;
	}

	/// <summary>Skips the tutorial in its first game, back to the main menu.</summary>
	public void SkipTutorial()
	{
		EnterRoom(0);
		Do("call GameGUI.onSkipTutorial");
		WaitFor(() => Application.loadedLevelName == "MainMenu", 10);
		Wait(1);
	}

	/// <summary>Raises the player to that level through the game's XP.</summary>
	public void LevelUpTo(int level)
	{
		while (Controller.GetLevel() < level)
			Controller.AddXP(Controller.GetLevelXP() + 1, true);
	}

	/// <summary>Enters a room of the config from the main menu.</summary>
	public void EnterRoom(int room)
	{
		Do("call MainMenu.onGame " + room);
		WaitFor(() => Application.loadedLevelName == "Game", 10);
		Wait(1);
	}
}
