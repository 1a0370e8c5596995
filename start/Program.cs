// The start: plays the engine's part for the game. No argument opens the player's game at the scene
// "Loading", `admin` the operator screen at "Admin"; then commands are read from standard input.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		bool admin = args.Length > 0 && args[0] == "admin";
		// The data folder: BINGO_DATA_DIR, or the engine stand-in's default in the user's home.
		EngineHost.Reset(Application.persistentDataPath);
		SceneBuilders.Register();
		EngineHost.LoadScene(admin ? "Admin" : "Loading");
		new Commands(Console.Out).RunAll(Console.In);
		return 0;
	}
}
