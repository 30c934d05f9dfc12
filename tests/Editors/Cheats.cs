using System;
using System.Collections.Generic;
using AppGlobals;
using EditorFactories;
using ni.game.based;
using ni.game.gameresources.events;
using ni.game.logic;
using UnityEngine;
using Xunit;

// The game as a developer runs it: this process's own settings turn DebugMode and CheatMode on.
public static class Cheats
{
	public static void Boot()
	{
		Game.Boot("{ \"currentPlayer\": 0, \"nextFileId\": 1, \"players\": [ { \"name\": \"Tester\", \"file\": \"player0.txt\" } ] }",
			new Dictionary<string, string> { ["DebugMode"] = "true", ["CheatMode"] = "true", ["FastRunLevelNumber"] = "-1", ["ShowSplash1"] = "false", ["ShowSplash2"] = "false" });
		Game.FramesUntil(() => Game.LoadedWindows.Contains("Data/Windows/mainMenuStandard"));
	}

	// Starts the level as the map does.
	public static LevelObject StartLevel(int number = 1)
	{
		Boot();
		Globals.Errors.clearExceptions();
		LevelObject previous = LevelObject.getLevelObject();
		Globals.Events.fireEvent<ActionEvent>(new ActionEvent("PLAY_LEVEL_" + number, null));
		Game.FramesUntil(() => LevelObject.getLevelObject() != previous && LevelObject.getLevelObject() != null);
		Game.Frames(30);
		return LevelObject.getLevelObject();
	}
}

[Collection("Game")]
public class CheatTests
{
	[Fact]
	public void Probe()
	{
		LevelObject level = Cheats.StartLevel();
		Console.WriteLine("level " + level + " paused " + Globals.IsPaused() + " gameTimePaused " + GameTime.Paused());
		Console.WriteLine("errors: " + string.Join(" | ", Globals.Errors.getAllExceptions()));
	}
}
