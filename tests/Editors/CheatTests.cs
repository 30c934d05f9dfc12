/*
 * Drives the cheat shortcuts through a running game. Each test boots through Cheats, presses keys
 * or clicks with Game, and compares the game's state before and after. The shortcuts cover the
 * time scale, resources, the level UI, the camera, the debug options window, boosters, spot
 * blockers and level completion, and one test reaches the debug map from the main menu. Each test
 * ends by requiring that Globals.Errors has recorded no exception.
 */
using System;
using AppGlobals;
using EditorFactories;
using EditorPanels;
using hermes;
using hermes.ui;
using ni.camera;
using ni.game.based;
using ni.game.based.ui;
using ni.game.logic;
using ni.game.logic.workqueue;
using ni.utils.debug;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit runs the tests of one collection one at a time, which these need because they share the
/// static game state.
/// </summary>
[Collection("Game")]
public class CheatTests
{
	[Fact]
	public void TheTimeShortcutsPauseSlowAndSpeedTheGame()
	{
		Cheats.PlayLevel();

		// Ctrl+P pauses, and a second Ctrl+P resumes.
		Game.Press(KeyCode.LeftControl, KeyCode.P);
		Assert.True(GameTime.Paused());
		Game.Press(KeyCode.LeftControl, KeyCode.P);
		Assert.False(GameTime.Paused());

		// F7 sets the scale to 0.95 and F8 brings it back to 1; both are checked to three
		// decimals.
		Game.Press(KeyCode.F7);
		Assert.Equal(0.95f, GameTime.GetTimeScale(), 3);
		Game.Press(KeyCode.F8);
		Assert.Equal(1f, GameTime.GetTimeScale(), 3);

		// slow time eases the scale down to 0 in 1.5 seconds, fast time eases it up to 1
		Game.Press(KeyCode.F5);
		// The test counts on 30 frames ending before the ease does, so the scale is neither 0 nor
		// 1 yet.
		Game.Frames(30);
		Assert.InRange(GameTime.GetTimeScale(), 0.01f, 0.99f);
		// Each ease must land on exactly 0 or exactly 1, since the waits compare the scale with
		// ==.
		Game.FramesUntil(() => GameTime.GetTimeScale() == 0f, 120);
		Game.Press(KeyCode.F6);
		Game.FramesUntil(() => GameTime.GetTimeScale() == 1f, 120);
		Assert.Empty(Globals.Errors.getAllExceptions());
	}

	[Fact]
	public void TheResourceUiAndCameraShortcutsDoWhatTheirHandlersSay()
	{
		Cheats.PlayLevel();
		// The faith counter is kept in the tracker under a key that begins with the current mode's
		// name.
		string faithKey = Globals.GetCurrentMode() + "_GLOBAL_FAITH_IN_GODS";
		float gold = Cheats.Var("gold");
		int faith = Globals.Tracker.GetInt(faithKey);

		// Ctrl+R adds 1000 gold and Ctrl+G adds 50 faith; gold is a float, compared to whole
		// units.
		Game.Press(KeyCode.LeftControl, KeyCode.R);
		Assert.Equal(gold + 1000f, Cheats.Var("gold"), 0);
		Game.Press(KeyCode.LeftControl, KeyCode.G);
		Assert.Equal(faith + 50, Globals.Tracker.GetInt(faithKey));

		LevelStatusPanel status = HermesBootManager.myLevelMainUIWindow.getChildByName<LevelStatusPanel>("LevelStatusPanel");
		// Ctrl+U hides the level status panel and a second press shows it again, so later checks
		// find it as before.
		Game.Press(KeyCode.LeftControl, KeyCode.U);
		Assert.False(status.isActive());
		Game.Press(KeyCode.LeftControl, KeyCode.U);
		Assert.True(status.isActive());

		float saturation = CameraUtils.getMainCameraSaturation();
		// F3 raises the main camera's saturation by 0.1.
		Game.Press(KeyCode.F3);
		Assert.Equal(saturation + 0.1f, CameraUtils.getMainCameraSaturation(), 3);

		// F1 opens the debug options window only some frames later, so the test waits until that
		// window is on top.
		Game.Press(KeyCode.F1);
		Game.FramesUntil(() => Game.TopWindow<DebugOptionsWindow>() != null);
		// each option of the cheat window takes a click where it stands and switches its setting; a second click switches it back
		DebugOptionsWindow options = Game.TopWindow<DebugOptionsWindow>();
		// The two FPS options act as a pair: choosing the second sets 60 frames and clears the
		// first.
		Game.Click(options.getChildByName<NICheckboxMesh>("FPSCheckbox1"));
		Assert.Equal(30, Application.targetFrameRate);
		Game.Click(options.getChildByName<NICheckboxMesh>("FPSCheckbox2"));
		Assert.Equal(60, Application.targetFrameRate);
		Assert.False(options.getChildByName<NICheckboxMesh>("FPSCheckbox1").isChecked());
		// Debug stats are switched on or off and then switched back, leaving the boot manager as
		// it was found.
		bool stats = Globals.GetBootManager().isDebugStatsShown();
		Game.Click(options.getChildByName<NICheckboxMesh>("DebugStatsCheckbox"));
		Assert.NotEqual(stats, Globals.GetBootManager().isDebugStatsShown());
		Game.Click(options.getChildByName<NICheckboxMesh>("DebugStatsCheckbox"));
		foreach ((string name, string setting) in new[] { ("ShowSpotsCheckbox", "ShowSpotsInPlayMode"), ("ShowTutorialsCheckbox", "AlwaysShowTutorials"),
			("ShowComicsAndDialogsCheckbox", "ShowComicsAndDialogs"), ("EnableLogsCheckbox", "EnableLogs"), ("MovingIndicatorsCheckbox", "EnableMovingIndicators") })
		{
			NICheckboxMesh option = options.getChildByName<NICheckboxMesh>(name);
			bool was = option.isChecked();
			Game.Click(option);
			// The setting's fallback is its old state, so the check fails if the click left the
			// setting unwritten.
			Assert.Equal(!was, DebugConfig.getBool(setting, was));
			Game.Click(option);
		}
		// F2 brings up the resource balance panel, and Ctrl+T brings up the star particles.
		Game.Press(KeyCode.F2);
		Assert.NotNull(GameObject.Find("ResourcesBalancePanel"));
		Game.Press(KeyCode.LeftControl, KeyCode.T);
		Assert.NotNull(CheatController.StarParticles);
		Assert.Empty(Globals.Errors.getAllExceptions());
	}

	[Fact]
	public void TheBoosterShortcutsStartTheirBoostersAndTheUnlockShortcutUnblocksTheSpots()
	{
		Cheats.PlayLevel();
		// Actions collects the name of every ActionEvent since the boot; clearing it leaves only
		// this test's events.
		Cheats.Actions.Clear();
		int workers = UnitWorkQueue.getWorkersAtBaseCount(SystemStrings.str_worker);

		// Ctrl+1, Ctrl+3 and Ctrl+Shift+3 each fire a booster start, in this order: wood, run
		// speed and an added worker.
		Game.Press(KeyCode.LeftControl, KeyCode.Alpha1);
		Game.Press(KeyCode.LeftControl, KeyCode.Alpha3);
		Game.Press(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Alpha3);
		Assert.Equal(new[] { "boosterstart:booster.wood", "boosterstart:booster.runspeed", "boosterstart:booster.worker.add" },
			Cheats.Actions.FindAll(action => action.StartsWith("boosterstart:")));
		// The run speed booster sets the characters' speed factor to 1.5, and the worker booster
		// puts one more worker at the base.
		Assert.Equal(1.5f, EELevelObject.myCharacterRunSpeedCoeff);
		Assert.Equal(workers + 1, UnitWorkQueue.getWorkersAtBaseCount(SystemStrings.str_worker));

		EELevelObject level = (EELevelObject)LevelObject.getLevelObject();
		// The first spot gets the first entity of level.getEntities(1) as a blocker, and Ctrl+L
		// must clear it.
		Events.SpotReference spot = level.getSpots().Get(0).GetComponentById<Events.SpotReference>(Events.SpotReference.TypeId);
		spot.Spot.mySpotData.addBlocker(level.getEntities(1)[0]);
		Assert.True(spot.Spot.mySpotData.isBlocked());
		Game.Press(KeyCode.LeftControl, KeyCode.L);
		Assert.False(spot.Spot.mySpotData.isBlocked());
		Assert.Empty(Globals.Errors.getAllExceptions());
	}

	[Fact]
	public void TheLevelCompletedShortcutCompletesTheLevel()
	{
		HermesLevel level = Cheats.PlayLevel();

		// Ctrl+W completes the level, which takes some frames to show.
		Game.Press(KeyCode.LeftControl, KeyCode.W);
		Game.FramesUntil(() => level.isCompleted());
		Assert.Empty(Globals.Errors.getAllExceptions());
	}

	[Fact]
	public void AShortcutWhoseCanDoCheckRefusesDoesNothing()
	{
		Cheats.PlayLevel();
		Camera camera = Globals.MainCamera();
		// The zoom is set to 3 so that a reset would show as a change.
		camera.orthographicSize = 3f;

		// the zoom reset works only while the game is paused for the editor
		Game.Press(KeyCode.F4);
		Assert.Equal(3f, camera.orthographicSize);
		Assert.Empty(Globals.Errors.getAllExceptions());
	}

	[Fact]
	public void TheMainMenusDebugMapButtonOpensTheDebugMapWhoseLevelsStart()
	{
		// Only the boot is needed, since the test starts from the main menu. As in
		// Cheats.StartLevel, an editor left open is closed and old errors are cleared.
		Cheats.Boot();
		if (CheatController.GetKeyCheats() != null)
		{
			CheatController.GetKeyCheats().CloseEditor();
		}
		Globals.Errors.clearExceptions();
		// GOTO_MENU brings the main menu up.
		Globals.Events.fireEvent(new ni.game.gameresources.events.ActionEvent("GOTO_MENU", null));
		Game.FramesUntil(() => Game.TopWindow<MainMenuWindow>() != null);

		Game.Click(Game.TopWindow<MainMenuWindow>().getChildByName<NIButtonMesh>("DebugMapButton"));
		Game.FramesUntil(() => Game.TopWindow<HermesMapWindow>() != null);
		// The map window on top must be the one loaded from Data/Windows/debugMap.
		Assert.Same(Game.LoadedWindowObjects["Data/Windows/debugMap"], Game.TopWindow<HermesMapWindow>());
		LevelObject previous = LevelObject.getLevelObject();
		// Its first level button starts level 1: the wait ends on a new level object whose start
		// window is shown.
		Game.Click(Game.TopWindow<HermesMapWindow>().getChildByName<NIButtonMesh>("PlayLevelButton1"));
		Game.FramesUntil(() => LevelObject.getLevelObject() != previous && HermesLevel.myLevelStartWindow != null && HermesLevel.myLevelStartWindow.isActive());
		Assert.Equal(1, LevelObject.getLevelObject().getLevelNum());
		Assert.Empty(Globals.Errors.getAllExceptions());
	}
}
