using System.Collections.Generic;
using AppGlobals;
using EditorFactories;
using hermes;
using ni.game.based;
using ni.game.based.ui;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;

// The game as a developer runs it: this process's own settings turn DebugMode and CheatMode on, and the boot
// registers the cheats' shortcuts.
public static class Cheats
{
	public static readonly List<string> Actions = new List<string>();

	public static void Boot()
	{
		Game.Boot("{ \"currentPlayer\": 0, \"nextFileId\": 1, \"players\": [ { \"name\": \"Tester\", \"file\": \"player0.txt\" } ] }",
			new Dictionary<string, string> { ["DebugMode"] = "true", ["CheatMode"] = "true", ["ShowSplash1"] = "false", ["ShowSplash2"] = "false" });
		// Game.Boot runs once per process but this method runs on every call, so the guard keeps a
		// single listener; a second one would record each action twice.
		if (Actions.Count == 0)
		{
			// The "boot" entry makes the count nonzero before any action has come, so the listener
			// is never registered again.
			Actions.Add("boot");
			Globals.Events.registerListener<ActionEvent>(evt => Actions.Add(evt.ACTION), false);
		}
		// The condition is checked before any frame, so later calls, with the menu already
		// recorded, step no frames.
		Game.FramesUntil(() => Game.LoadedWindows.Contains("Data/Windows/mainMenuStandard"));
	}

	// Starts the level as the map does and waits for its start window.
	public static HermesLevel StartLevel(int number = 1)
	{
		Boot();
		// an editor left open by another test is closed as its exit button does
		if (CheatController.GetKeyCheats() != null)
		{
			CheatController.GetKeyCheats().CloseEditor();
		}
		Globals.Errors.clearExceptions();
		// A level left by an earlier test would meet the wait below at once, so the wait is for a
		// new level object.
		LevelObject previous = LevelObject.getLevelObject();
		Globals.Events.fireEvent<ActionEvent>(new ActionEvent("PLAY_LEVEL_" + number, null));
		Game.FramesUntil(() => LevelObject.getLevelObject() != previous && HermesLevel.myLevelStartWindow != null && HermesLevel.myLevelStartWindow.isActive());
		return (HermesLevel)LevelObject.getLevelObject();
	}

	// Starts the level, closes its start window and clicks once to start the gameplay.
	public static HermesLevel PlayLevel(int number = 1)
	{
		HermesLevel level = StartLevel(number);
		Game.Click(HermesLevel.myLevelStartWindow.getChildByName<NIButtonMesh>("StartButton"));
		Game.FramesUntil(() => !HermesLevel.myLevelStartWindow.isActive() && GameTime.IsWaitingForTouch());
		Game.Click(level);
		Game.FramesUntil(() => level.isGameplayStarted() && !GameTime.Paused());
		return level;
	}

	public static float Var(string name)
	{
		return TypeConvert.asFloat(Globals.MainLogic.getVariable(Str.create(name)).getValue());
	}
}
