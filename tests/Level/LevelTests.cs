using System;
using System.Collections.Generic;
using AppGlobals;
using EditorFactories;
using hermes;
using hermes.ui;
using ni.game.based;
using ni.game.based.ui;
using ni.game.gameresources.events;
using ni.ui;
using Xunit;

// Each test starts level 1 the way the map's level popup does (the ActionEvent "PLAY_LEVEL_1").
[Collection("Game")]
public class LevelTests
{
	public static readonly List<string> Actions = new List<string>();

	private static bool myListening;

	public static void Boot()
	{
		Game.Boot("{ \"currentPlayer\": 0, \"nextFileId\": 1, \"players\": [ { \"name\": \"Tester\", \"file\": \"player0.txt\" } ] }");
		Game.FramesUntil(() => Game.LoadedWindows.Contains("Data/Windows/mainMenuStandard"));
		if (!myListening)
		{
			myListening = true;
			Globals.Events.registerListener<ActionEvent>(evt => Actions.Add(evt.ACTION), false);
		}
	}

	// Starts level 1 and waits for its start window.
	public static HermesLevel StartLevel()
	{
		Boot();
		LevelObject previous = LevelObject.getLevelObject();
		Globals.Events.fireEvent<ActionEvent>(new ActionEvent("PLAY_LEVEL_1", null));
		Game.FramesUntil(() => LevelObject.getLevelObject() != previous && HermesLevel.myLevelStartWindow != null && HermesLevel.myLevelStartWindow.isActive());
		return (HermesLevel)LevelObject.getLevelObject();
	}

	// Starts level 1, closes its start window, and clicks once to start the gameplay.
	public static HermesLevel PlayLevel()
	{
		HermesLevel level = StartLevel();
		Game.Click(HermesLevel.myLevelStartWindow.getChildByName<NIButtonMesh>("StartButton"));
		Game.FramesUntil(() => !HermesLevel.myLevelStartWindow.isActive() && GameTime.IsWaitingForTouch());
		Game.Click(level);
		Game.FramesUntil(() => level.isGameplayStarted());
		return level;
	}

	[Fact]
	public void ALevelStartsWithItsHudAndStartWindowAndPausesResumesAndExitsToTheMap()
	{
		HermesLevel level = StartLevel();

		Assert.Equal(1, level.getLevelNum());
		Assert.True(HermesBootManager.myLevelMainUIWindow.isActive());
		Assert.NotNull(HermesBootManager.myLevelMainUIWindow.getChildByName<LevelStatusPanel>("LevelStatusPanel"));
		Assert.Equal("Start the temple", HermesLevel.myLevelStartWindow.getChildByName<ni.game.based.text.TextObjectTMP>("DescriptionTitle").getText());

		Game.Click(HermesLevel.myLevelStartWindow.getChildByName<NIButtonMesh>("StartButton"));
		Game.FramesUntil(() => GameTime.IsWaitingForTouch());
		Game.Click(level);
		Game.FramesUntil(() => level.isGameplayStarted() && !Globals.IsPaused());

		LevelStatusPanel status = HermesBootManager.myLevelMainUIWindow.getChildByName<LevelStatusPanel>("LevelStatusPanel");
		Game.Click(status.getChildByName<NIButtonMesh>("PauseButton"));
		UIWindowPauseObject pause = null;
		Game.FramesUntil(() => (pause = Game.TopWindow<UIWindowPauseObject>()) != null);
		Game.Click(pause.getChildByName<NIButtonMesh>("ContinueButton"));
		Game.FramesUntil(() => Game.TopWindow<UIWindowPauseObject>() == null);

		Game.Click(status.getChildByName<NIButtonMesh>("PauseButton"));
		Game.FramesUntil(() => Game.TopWindow<UIWindowPauseObject>() != null);
		Game.Click(pause.getChildByName<NIButtonMesh>("MapButton"));
		Game.FramesUntil(() => Actions.Contains("GOTO_MAP"));
		Assert.Empty(Globals.Errors.getAllExceptions());
	}
}
