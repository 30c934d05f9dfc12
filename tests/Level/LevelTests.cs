/*
 * Plays levels in-process through frames, clicks and hovers, then checks the HUD windows, the
 * logic variables, the tracker keys and the saved profile file. The static helpers boot the game
 * with a one-player profile text, fire GOTO_MAP and click a level's map button, then poll frame by
 * frame until the level's start window is up. Two static listeners, registered once per process,
 * feed Actions with every ActionEvent's name and count CantDoActionsEvents. StartLevel stores the
 * exception count at the level's start so NoNewErrors sees only later errors. The "Game"
 * collection keeps these tests from running in parallel, since they all share this static state.
 */
using System;
using System.Collections.Generic;
using App.Data;
using AppGlobals;
using EditorFactories;
using Events;
using hermes;
using hermes.ui;
using ni.animation.mesh;
using ni.game.achievements;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.tutorial;
using ni.manuscript;
using ni.serialization;
using ni.ui;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using Xunit;

// Each test starts a level from the map and plays it through frames and clicks.
[Collection("Game")]
public class LevelTests
{
	/// <summary>
	/// The name of each ActionEvent fired since the first Boot, in order. Nothing clears it on its
	/// own, so a test calls Clear before it waits for an action it causes.
	/// </summary>
	public static readonly List<string> Actions = new List<string>();

	/// <summary>
	/// Only grows. A test copies it before acting and compares against the copy afterwards.
	/// </summary>
	private static int myCantDoActions;

	/// <summary>
	/// The length of the global exception list when StartLevel saw the level's start window.
	/// NoNewErrors treats entries from this index on as the test's own.
	/// </summary>
	private static int myErrorsAtStart;

	/// <summary>
	/// Takes the tail of the exception list from the stored index: with 4 errors at the start and 6
	/// now, GetRange(4, 2) yields two entries and the assertion fails. This relies on the list
	/// never shrinking below the stored count.
	/// </summary>
	public static void NoNewErrors()
	{
		Assert.Empty(Globals.Errors.getAllExceptions().GetRange(myErrorsAtStart, Globals.Errors.getAllExceptions().Count - myErrorsAtStart));
	}

	/// <summary>
	/// Set once the two listeners are registered. Every test boots again, and without this flag
	/// each boot would add another pair of listeners, so each event would be recorded several
	/// times.
	/// </summary>
	private static bool myListening;

	public static void Boot()
	{
		// The profile text holds one player at index 0. The wait that follows returns only once
		// the main menu's window path shows in the loaded windows.
		Game.Boot("{ \"currentPlayer\": 0, \"nextFileId\": 1, \"players\": [ { \"name\": \"Tester\", \"file\": \"player0.txt\" } ] }");
		Game.FramesUntil(() => Game.LoadedWindows.Contains("Data/Windows/mainMenuStandard"));
		if (!myListening)
		{
			myListening = true;
			Globals.Events.registerListener<ActionEvent>(evt => Actions.Add(evt.ACTION), false);
			Globals.Events.registerListener<CantDoActionsEvent>(evt => myCantDoActions++, false);
		}
	}

	// Goes to the map (as the pause window's and the win popup's map buttons do), picks the level there and waits for
	// its start window. A level after the first is open once the one before it is passed.
	public static HermesLevel StartLevel(int number = 1)
	{
		Boot();
		if (number > 1)
		{
			// Opens level number by marking the level before it as passed under the current mode's
			// prefix. For number 3 this sets "<mode>_COMPLETED_LEVEL_2". Level 1 needs no key.
			Globals.Tracker.SetBool(Globals.GetCurrentMode().String + "_COMPLETED_LEVEL_" + (number - 1), true);
		}
		// The level that was current before, possibly null. The final wait compares against it, so
		// it can't return early on a level that is still loaded.
		LevelObject previous = LevelObject.getLevelObject();
		// LoadedWindows gets one more map entry on each load, so the count taken before firing
		// lets the wait notice this load even if the map was shown earlier.
		int maps = MapLoads();
		Globals.Events.fireEvent<ActionEvent>(new ActionEvent("GOTO_MAP", null));
		Game.FramesUntil(() => MapLoads() > maps);
		// The map names its level buttons by number: level 2 is "PlayLevelButton2".
		Game.Click(Game.LoadedWindowObjects["Data/Windows/map"].getChildByName<NIButtonMesh>("PlayLevelButton" + number));
		if (number == 2)
		{
			// level 2's briefing (Data/Briefings/briefing002) shows its comics before the level and its start window
			Game.FramesUntil(() => Game.TopWindow<ComicsWindow>() != null);
			Assert.Equal("Hermes comes down to the second valley.", Game.TopWindow<ComicsWindow>().getChildByName<TextObjectTMP>("ComicsText").getText());
			Assert.False(HermesLevel.myLevelStartWindow != null && HermesLevel.myLevelStartWindow.isActive());
			Game.Click(Game.TopWindow<ComicsWindow>().getChildByName<NIButtonMesh>("NextButton"));
		}
		// HermesLevel.myLevelStartWindow is static, so the wait also requires a new level object,
		// not just an active start window.
		Game.FramesUntil(() => LevelObject.getLevelObject() != previous && HermesLevel.myLevelStartWindow != null && HermesLevel.myLevelStartWindow.isActive());
		// The baseline is taken only now, so errors raised while booting or on the map don't count
		// against the level.
		myErrorsAtStart = Globals.Errors.getAllExceptions().Count;
		return (HermesLevel)LevelObject.getLevelObject();
	}

	// Starts the level, closes its start window, and clicks once to start the gameplay.
	public static HermesLevel PlayLevel(int number = 1)
	{
		return Begin(StartLevel(number));
	}

	/// <summary>
	/// Each step waits for the state the next click needs: the start window closes and the game
	/// waits for a touch, then the click on the level starts the gameplay and ends the pause.
	/// </summary>
	public static HermesLevel Begin(HermesLevel level)
	{
		Game.Click(HermesLevel.myLevelStartWindow.getChildByName<NIButtonMesh>("StartButton"));
		Game.FramesUntil(() => !HermesLevel.myLevelStartWindow.isActive() && GameTime.IsWaitingForTouch());
		Game.Click(level);
		Game.FramesUntil(() => level.isGameplayStarted() && !GameTime.Paused());
		return level;
	}

	public static float Var(string name)
	{
		// Reads a variable of the main logic by name and converts its value to a float.
		return TypeConvert.asFloat(Globals.MainLogic.getVariable(Str.create(name)).getValue());
	}

	// Little gold keeps the level from completing while a test watches something else.
	public static void SetGold(int amount)
	{
		// Writes the value straight into the logic variable, bypassing any cost or action that
		// would normally change it.
		Globals.MainLogic.getVariable(Str.create("gold")).setValue(amount);
	}

	/// <summary>
	/// The first entity that holds the role. The tests assert that the level has exactly one entity
	/// for each role they use here.
	/// </summary>
	public static Entity Object(string role)
	{
		return Globals.Descriptors.getEntitiesWithRole(Str.create(role))[0];
	}

	public static MeshAnimator Animator(string role)
	{
		// The entity's mesh animator, which the tests click and hover as the object on screen.
		return Object(role).GetComponentById<MeshAnimation>(MeshAnimation.TypeId).Animator;
	}

	[Fact]
	public void ALevelStartsWithItsHudAndStartWindowAndPausesResumesAndExitsToTheMap()
	{
		HermesLevel level = StartLevel();

		Assert.Equal(1, level.getLevelNum());
		Assert.True(HermesBootManager.myLevelMainUIWindow.isActive());
		LevelStatusPanel status = HermesBootManager.myLevelMainUIWindow.getChildByName<LevelStatusPanel>("LevelStatusPanel");
		Assert.True(status.isActive());
		Assert.True(HermesBootManager.myLevelMainUIWindow.getChildByName<LevelTasksPanel>("LevelTasksPanel").isActive());
		Assert.Equal("Start the temple", HermesLevel.myLevelStartWindow.getChildByName<TextObjectTMP>("DescriptionTitle").getText());
		Assert.Equal("Pray at the temple once", HermesLevel.myLevelStartWindow.getChildByName<TextObjectTMP>("TaskText0").getText());

		// Begin's steps written out, waiting only for the touch prompt rather than for the start
		// window to close.
		Game.Click(HermesLevel.myLevelStartWindow.getChildByName<NIButtonMesh>("StartButton"));
		Game.FramesUntil(() => GameTime.IsWaitingForTouch());
		Game.Click(level);
		Game.FramesUntil(() => level.isGameplayStarted() && !GameTime.Paused());

		Game.Click(status.getChildByName<NIButtonMesh>("PauseButton"));
		UIWindowPauseObject pause = null;
		// The assignment inside the condition captures the pause window in the frame it comes on
		// top, for the clicks below.
		Game.FramesUntil(() => (pause = Game.TopWindow<UIWindowPauseObject>()) != null && GameTime.Paused());
		float time = Globals.GetLevelTime();
		// Level time must not advance during 120 paused frames.
		Game.Frames(120);
		Assert.Equal(time, Globals.GetLevelTime());
		Game.Click(pause.getChildByName<NIButtonMesh>("ContinueButton"));
		Game.FramesUntil(() => Game.TopWindow<UIWindowPauseObject>() == null && !GameTime.Paused());
		// Ten running frames after Continue must raise the level time above the value it had when
		// paused.
		Game.Frames(10);
		Assert.True(Globals.GetLevelTime() > time);

		Game.Click(status.getChildByName<NIButtonMesh>("PauseButton"));
		// The second pause isn't captured again: the click below uses the window captured earlier,
		// so this relies on the same pause window object being shown again.
		Game.FramesUntil(() => Game.TopWindow<UIWindowPauseObject>() != null && GameTime.Paused());
		NoNewErrors();
		// Cleared so the wait below sees the GOTO_MAP sent by the pause window's map button, not
		// an earlier one.
		Actions.Clear();
		int maps = MapLoads();
		Game.Click(pause.getChildByName<NIButtonMesh>("MapButton"));
		Game.FramesUntil(() => Actions.Contains("GOTO_MAP") && !pause.isActive());
		Game.FramesUntil(() => MapLoads() > maps);
	}

	[Fact]
	public void LevelObjectsAreBoundToTheirDescriptorsAndTheirClickTimerAndAutorunFeaturesRun()
	{
		HermesLevel level = PlayLevel();

		// Each of the level's own roles is bound to exactly one entity.
		foreach (string role in new[] { "herobase", "temple", "goldmine", "statue", "house", "rock", "shrine" })
		{
			Assert.Single(Globals.Descriptors.getEntitiesWithRole(Str.create(role)));
		}
		Assert.Single(Globals.Descriptors.getEntitiesWithRole(Str.create("worker")));
		// 10 to start with, 2 from the statue's autorun blessing
		Assert.True(Var("gold") >= 12);
		float gold = Var("gold");
		// Seventy frames give the gold mine's timer time to add gold.
		Game.Frames(70);
		Assert.True(Var("gold") > gold, "the gold mine's timer adds gold");

		gold = Var("gold");
		Game.Click(Animator("temple"));
		// The temple's work costs 5 gold. The precision argument 0 compares both values rounded to
		// whole numbers.
		Assert.Equal(gold - 5, Var("gold"), 0);
		// Paying the cost queues the work, which marks the temple in the work queue.
		Assert.True(UnitWorkQueue.isEntityMarked(Object("temple")));

		// the house's popup shows while the mouse stays on it; a click opens its menu, which hides the popup
		HermesLevelInfoPopup2 info = HermesBootManager.myLevelMainUIWindow.myHermesLevelInfoPopup;
		Game.Hover(Animator("house"));
		Game.FramesUntil(() => info.isActive());
		Assert.Equal("House", info.getChildByName<NITextContainer>("myTitleHolder").Text.getText());
		Game.Click(Animator("house"));
		Game.FramesUntil(() => Menu().isActive());
		// Asserts that the menu has a child button named "Button", written as a count that must
		// equal 1.
		Assert.Equal(1, Menu().getChildByName<NIButtonMesh>("Button") != null ? 1 : 0);

		// the house's menu offers queued work: its popup shows the offering, and queueing it pays its cost
		NIButtonMesh offering = Menu().getChildByName<NIButtonMesh>("Button");
		// the menu opens with a scale tween; the mouse goes on its button once the menu stands at its size
		Game.Frames(30);
		Game.Hover(offering);
		Game.FramesUntil(() => info.isActive() && info.getChildByName<NITextContainer>("myTitleHolder").Text.getText() == "Offering");
		Assert.Equal("A worker brings an offering to the gods.", info.getChildByName<NITextContainer>("myDescriptorHolder").Text.getText());
		CalcVarBase goldVar = Globals.MainLogic.getVariable(Str.create("gold"));
		float spent = 0f;
		// The listener adds up only decreases. If the mine's timer raises gold during the click,
		// that rise doesn't offset the cost. A change from 20 to 19 adds 1.
		ulong listener = goldVar.addValueListener((calcVar, oldValue, newValue) => spent += Math.Max(0f, TypeConvert.asFloat(oldValue) - TypeConvert.asFloat(newValue)));
		Game.Click(offering);
		// Removed right after the click, so only that click's spending counts.
		goldVar.removeValueListener(listener);
		Assert.Equal(1f, spent);
		Assert.True(UnitWorkQueue.isEntityMarked(Object("house")));
		NoNewErrors();
	}

	[Fact]
	public void AWorkerWalksToTheQueuedPlaceWorksAndReturnsAndTheWorkCompletes()
	{
		HermesLevel level = PlayLevel();
		Entity worker = Object("worker");
		TransformController workerPosition = worker.GetComponentById<TransformController>(TransformController.TypeId);
		// The worker's starting x, compared later to confirm it came back to the base.
		float start = workerPosition.PositionX;
		// Five gold pays for exactly one temple click.
		SetGold(5);
		BaseObject icons = WorkerIconsTooltip.getWorkerIconsTooltip().getChildByName<BaseObject>("IconsContainer");
		// The icons container's local x at the start, compared after the worker is back at the
		// base.
		float iconsX = icons.transform.localPosition.x;

		Game.Click(Animator("temple"));
		// While the worker is past x 3 on its way, the faith variable is still 0: the work pays
		// out only once it is done.
		Game.FramesUntil(() => workerPosition.PositionX > 3f);
		Assert.Equal(0f, Var("faithingods"));
		Game.FramesUntil(() => Var("faithingods") == 1f);
		// Once the work is done, the temple's mark in the queue is cleared.
		Assert.False(UnitWorkQueue.isEntityMarked(Object("temple")));
		// Back within half a unit of where it started.
		Game.FramesUntil(() => Math.Abs(workerPosition.PositionX - start) < 0.5f);
		// back at the base, the worker's icon in the HUD stands where it stood at the start
		Game.FramesUntil(() => UnitWorkQueue.getWorkersAtBaseCount(Str.create("worker")) == 1);
		Assert.Equal(iconsX, icons.transform.localPosition.x, 3);
		NoNewErrors();
	}

	[Fact]
	public void ABoosterInTheHudAppliesItsEffectAndIsUsedUp()
	{
		HermesLevel level = PlayLevel();
		LevelTasksPanel tasks = HermesBootManager.myLevelMainUIWindow.getChildByName<LevelTasksPanel>("LevelTasksPanel");
		NIButtonMesh booster = tasks.getChildByName<NIButtonMesh>("BonusButton1");
		// The booster button is hidden when the gameplay starts.
		Assert.False(booster.isActive());

		// the level's booster.runspeed comes after 3 seconds of play
		Game.FramesUntil(() => booster.isActive());
		Game.Click(booster);
		Game.FramesUntil(() => Actions.Contains("boosterstart:booster.runspeed"));
		// While the booster runs, the characters' run speed is 1.5 times normal, and its timer
		// starts at "10".
		Assert.Equal(1.5f, EELevelObject.myCharacterRunSpeedCoeff);
		Assert.Equal("10", tasks.getChildByName<TextObjectTMP>("TimerText1").getText());

		// it lasts 10 seconds, and then it is used up
		Game.FramesUntil(() => EELevelObject.myCharacterRunSpeedCoeff == 1f, 700);
		Assert.Contains("boosterfinish:booster.runspeed", Actions);
		Assert.False(booster.isActive());
		NoNewErrors();
	}

	[Fact]
	public void ADistanceCheckActsOnceForATargetNearAndNotForAnotherFar()
	{
		HermesLevel level = PlayLevel();
		// a second rock beside the worker at the base; the level's rock stands 10 units off
		ManuscriptEngine.loadScript(JsonSerializer.createFromText("{\"name\": \"test.rock\", \"state\": \"autorun\", \"script\": [{\"cmd\": \"createMeshAnimator\", \"name\": \"rock\", \"x\": -4, \"y\": 0, \"bind\": true}]}"));
		// Wait until the second rock has become an entity.
		Game.FramesUntil(() => Globals.Descriptors.getEntitiesWithRole(Str.create("rock")).Count == 2);
		// Counters for the feature's two action lists, both starting at 0.
		Globals.MainLogic.addVariableInt(Str.create("nearRocks"), Str.Empty, 0);
		Globals.MainLogic.addVariableInt(Str.create("farRocks"), Str.Empty, 0);
		// The check measures the distance from its bound entity to the "rock" entities against 300
		// pixels. Targets nearer than that run actionsLess, and farther ones run actionsMore.
		FeatureBase check = FeatureFabric.loadFromJson(JsonSerializer.createFromText(
			"{\"name\": \"checkDistance\", \"to\": \"rock\", \"label\": \"rocks\", \"distanceInPixels\": 300, " +
			"\"actionsLess\": [{\"action\": \"changeVariables\", \"variables\": \"nearRocks+1\"}], \"actionsMore\": [{\"action\": \"changeVariables\", \"variables\": \"farRocks+1\"}]}"));
		// Bound to the worker for 30 frames, then unbound, so the feature no longer runs when the
		// counters are read.
		check.bind(Object("worker"));
		Game.Frames(30);
		check.unbind(Object("worker"));

		// A count of 1 after 30 frames shows the near action ran once, not once per frame. The far
		// rock added nothing.
		Assert.Equal(1f, Var("nearRocks"));
		Assert.Equal(0f, Var("farRocks"));
		NoNewErrors();
	}

	[Fact]
	public void TheLevelsScriptStartsItsMusic()
	{
		StartLevel();
		// The level's script sets the current music to "level", and its play time must move during
		// 10 frames.
		Game.FramesUntil(() => Globals.Objects.GetCurrentMusicName() == "level");
		float time = Globals.Objects.GetMusicTime();
		Game.Frames(10);
		Assert.NotEqual(time, Globals.Objects.GetMusicTime());
		NoNewErrors();
	}

	[Fact]
	public void TasksCompleteOnTheirTriggersAndTheCompletedLevelIsSavedAndNextLeadsOn()
	{
		HermesLevel level = PlayLevel();
		// The current mode's name, which prefixes every tracker key for the level's progress.
		string profile = Globals.GetCurrentMode().String;
		// Level 1 has two tasks, and the first is open at the start.
		Assert.Equal(2, level.getTasksCount());
		Assert.False(level.getTask(0).isComplete());

		Game.Click(Animator("temple"));
		Game.FramesUntil(() => level.getTask(0).isComplete());
		// The wait is given 900 for the second task, which finishes well after the temple's.
		Game.FramesUntil(() => level.isAllTasksCompleted(), 900);
		Game.FramesUntil(() => level.isCompleted());
		LevelWinPopup win = ((HermesBootManager)Globals.GetBootManager()).myLevelWinPopup;
		Game.FramesUntil(() => Game.TopWindow<LevelWinPopup>() == win);

		// Results are stored under the mode prefix with the level number: stars, best time in
		// milliseconds, and faith.
		Assert.Equal(3, Globals.Tracker.GetInt(profile + "_STARS_LEVEL_1"));
		Assert.True(Globals.Tracker.GetInt(profile + "_BEST_TIME_LEVEL_1") > 0);
		Assert.True(Globals.Tracker.GetInt(profile + "_FAITH_IN_GODS_1") >= 1);
		Assert.StartsWith("Faith in gods: ", win.getChildByName<TextObjectTMP>("FaithInGodsLabel").getText());
		Assert.True(Globals.Tracker.GetBool(profile + "_COMPLETED_LEVEL_1"));
		Assert.True(win.getChildByName<TextObjectTMP>("YourTimeValue").isActive());
		// The time reads as minutes, a colon and two digits, for example "1:07".
		Assert.Matches(@"^\d+:\d\d$", win.getChildByName<TextObjectTMP>("YourTimeValue").getText());
		// The popup's best time must equal the tracker's milliseconds after conversion to a time
		// string.
		Assert.Equal(StringUtils.millisecondsToTimeString(Globals.Tracker.GetInt(profile + "_BEST_TIME_LEVEL_1")), win.getChildByName<TextObjectTMP>("BestTimeValue").getText());

		NoNewErrors();
		// Cleared so the wait below sees the GOTO_MAP sent by the popup's Next button.
		Actions.Clear();
		// The achievements' level time in the tracker before leaving, compared with the value
		// saved to file after leaving.
		float achieveTime = Globals.Tracker.GetFloat("achieve_userprofile.levelTime");
		int maps = MapLoads();
		Game.Click(win.getChildByName<NIButtonMesh>("NextButton"));
		Game.FramesUntil(() => Actions.Contains("GOTO_MAP") && !win.isActive());
		Game.FramesUntil(() => MapLoads() > maps);
		// Saved() reads the file again on each poll. The wait ends when the file's play count
		// matches the one in memory, which shows that the save has reached the file.
		Game.FramesUntil(() => Saved().GetInt(profile + "_PLAY_TIMES_LEVEL_1") == Globals.Tracker.GetInt(profile + "_PLAY_TIMES_LEVEL_1"));
		Assert.True(Saved().GetBool(profile + "_COMPLETED_LEVEL_1"));
		// the achievements' counters of the level, which AchieveManager.save hands to the tracker on leaving
		Assert.NotEqual(achieveTime, Saved().GetFloat("achieve_userprofile.levelTime"));

		// the map's level popup starts the next level
		HermesLevel next = StartLevel(2);
		Assert.Equal(2, next.getLevelNum());
	}

	[Fact]
	public void ReplayInThePauseWindowAndTheWinPopupRestartsTheLevel()
	{
		HermesLevel level = PlayLevel();
		Game.Click(HermesBootManager.myLevelMainUIWindow.getChildByName<LevelStatusPanel>("LevelStatusPanel").getChildByName<NIButtonMesh>("PauseButton"));
		UIWindowPauseObject pause = null;
		Game.FramesUntil(() => (pause = Game.TopWindow<UIWindowPauseObject>()) != null && GameTime.Paused());
		Game.Click(pause.getChildByName<NIButtonMesh>("ReplayButton"));
		Game.FramesUntil(() => LevelObject.getLevelObject() != level && HermesLevel.myLevelStartWindow != null && HermesLevel.myLevelStartWindow.isActive());
		Assert.False(pause.isActive());

		// Begin plays the new level object, not the one that was replaced.
		level = Begin((HermesLevel)LevelObject.getLevelObject());
		Assert.Equal(1, level.getLevelNum());
		Game.Click(HermesBootManager.myLevelMainUIWindow.getChildByName<LevelStatusPanel>("LevelStatusPanel").getChildByName<NIButtonMesh>("PauseButton"));
		// The pause window is the one captured before the replay, shown again.
		Game.FramesUntil(() => Game.TopWindow<UIWindowPauseObject>() != null && GameTime.Paused());
		Game.Click(pause.getChildByName<NIButtonMesh>("ContinueButton"));
		// Thirty gold, set just before the temple click, is the amount this test gives the level
		// for its win popup to come up within the 900 it passes to the wait.
		SetGold(30);
		Game.Click(Animator("temple"));
		LevelWinPopup win = ((HermesBootManager)Globals.GetBootManager()).myLevelWinPopup;
		Game.FramesUntil(() => Game.TopWindow<LevelWinPopup>() == win, 900);
		Game.Click(win.getChildByName<NIButtonMesh>("RestartButton"));
		// Restart, like Replay, must make a new level object of the same number and open its start
		// window.
		Game.FramesUntil(() => LevelObject.getLevelObject() != level && HermesLevel.myLevelStartWindow != null && HermesLevel.myLevelStartWindow.isActive());
		Assert.Equal(1, LevelObject.getLevelObject().getLevelNum());
		Assert.False(win.isActive());
		NoNewErrors();
	}

	[Fact]
	public void ALevelLeftUnfinishedKeepsTheNextLevelClosed()
	{
		Boot();
		// Cleared after booting, so a completion left by an earlier test can't open level 2.
		Globals.Tracker.SetBool(Globals.GetCurrentMode().String + "_COMPLETED_LEVEL_1", false);
		// PlayLevel boots again, which doesn't clear the tracker value set above.
		PlayLevel();
		int maps = MapLoads();
		Globals.Events.fireEvent<ActionEvent>(new ActionEvent("GOTO_MAP", null));
		Game.FramesUntil(() => MapLoads() > maps);

		UIWindowBaseObject map = Game.LoadedWindowObjects["Data/Windows/map"];
		// With no level passed, the map counts 0 and disables level 2's button.
		Assert.Equal("Passed levels: 0 of 2", map.getChildByName<TextObjectTMP>("InfoText").getText());
		Assert.False(map.getChildByName<NIButtonMesh>("PlayLevelButton2").isEnabled());
		// Clicking the disabled button must not start a level: after 60 frames there is no level
		// object.
		Game.Click(map.getChildByName<NIButtonMesh>("PlayLevelButton2"));
		Game.Frames(60);
		Assert.Null(LevelObject.getLevelObject());
	}

	[Fact]
	public void ALevelLeftAfterItsBirdsHaveFlownGoesToTheMap()
	{
		PlayLevel();
		// the eagles' first flight comes 30 to 60 seconds into the level; the level's unload destroys the birds
		Game.FramesUntil(() => UnityEngine.GameObject.Find("BirdsHolder").transform.childCount > 0, 3700);
		// The map's load count is taken after the birds have appeared and before leaving.
		int maps = MapLoads();
		Globals.Events.fireEvent<ActionEvent>(new ActionEvent("GOTO_MAP", null));
		Game.FramesUntil(() => MapLoads() > maps);
		NoNewErrors();
	}

	[Fact]
	public void AnAchievementReachedInPlayShowsTheFoundPopupAndIsSaved()
	{
		HermesLevel level = PlayLevel();
		// Five gold pays for the temple click that completes the achievement.
		SetGold(5);
		Game.Click(Animator("temple"));
		Game.FramesUntil(() => AchieveManager.getAchieve("achieve0").getCompleted());
		// With no gold left, the level stays unfinished while the achievement's found window comes
		// up.
		SetGold(0);
		Game.FramesUntil(() => Game.TopWindow<AchieveFoundWindow>() != null);
		Assert.False(level.isCompleted());

		// Starting a level again boots the game, and the tracker still holds the completed
		// achievement.
		StartLevel();
		Assert.True(Globals.Tracker.GetBool("achieve_ACHIEVE_COMPLETED_achieve0"));
	}

	// The profiles as the next start of the game reads them from the file.
	private static ProfileStorage Saved()
	{
		// A new storage reads the profile file from disk rather than the tracker's memory.
		ProfileStorage saved = new ProfileStorage();
		saved.LoadFromFile();
		return saved;
	}

	private static int MapLoads()
	{
		// Each load of the map adds its path to LoadedWindows, so a growing count marks a new
		// load.
		return Game.LoadedWindows.FindAll(path => path == "Data/Windows/map").Count;
	}

	private static LevelMenuPopup Menu()
	{
		// The menu popup is a non-public instance field of the main UI window, read by reflection
		// from the boot manager's window.
		return (LevelMenuPopup)typeof(LevelMainUIWindow).GetField("myLevelMenuPopup", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(HermesBootManager.myLevelMainUIWindow);
	}

	private static AchieveFoundWindow FindAchieveFound()
	{
		return (AchieveFoundWindow)typeof(HermesBootManager).GetField("myAchieveFoundTooltip", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Globals.GetBootManager());
	}

	[Fact]
	public void ALevelsTutorialScriptShowsDialogFogBoxAndArrowAndWaitsForClicks()
	{
		// Level 2 shows its comics before its start window, which StartLevel clicks through.
		HermesLevel level = PlayLevel(2);

		Game.FramesUntil(() => Game.TopWindow<ni.game.briefings.DialogBox>() != null);
		Assert.Equal("Welcome back, Hermes.", Game.TopWindow<ni.game.briefings.DialogBox>().getChildByName<TextObjectTMP>("TooltipText").getText());
		// Sixty more frames with the dialog still on top show that it waits for a click rather
		// than closing on a timer.
		Game.Frames(60);
		Assert.NotNull(Game.TopWindow<ni.game.briefings.DialogBox>());
		Game.Click(level);

		Game.FramesUntil(() => TutorialManager.isFogScreenOpened() && TutorialManager.getArrow() != null);
		// The game is paused while the fog screen and the arrow are shown.
		Assert.True(GameTime.Paused());
		Game.Frames(60);
		// the script gives the arrow no distance: it stands on its target, the temple
		UnityEngine.Vector3 arrow = TutorialManager.getArrow().transform.position;
		// The arrow must have a finite on-screen position.
		Assert.True(float.IsFinite(arrow.x) && float.IsFinite(arrow.y));
		Game.Click(level);
		// The tutorial ends when the fog closes and no script is left running in the engine. Then
		// the game is no longer paused.
		Game.FramesUntil(() => !TutorialManager.isFogScreenOpened() && ManuscriptEngine.getCount() == 0);
		Assert.False(GameTime.Paused());
		NoNewErrors();
	}

	[Fact]
	public void ACostThatCannotBePaidQueuesNoWork()
	{
		HermesLevel level = PlayLevel();
		// Three gold is less than the temple's cost of 5.
		SetGold(3);

		Game.Click(Animator("temple"));
		Game.Frames(5);
		Assert.False(UnitWorkQueue.isEntityMarked(Object("temple")));
		// No cost was taken: the gold is still at least 3, and below 5 the temple could not be
		// paid.
		Assert.True(Var("gold") >= 3f && Var("gold") < 5f);
	}

	[Fact]
	public void CancellingQueuedWorkRefundsItsCost()
	{
		HermesLevel level = PlayLevel();
		// The gold before queueing. After the second click cancels the work, the gold must be back
		// at or above this value.
		float gold = Var("gold");
		Game.Click(Animator("temple"));
		Assert.Equal(gold - 5, Var("gold"), 0);

		// A second click on the temple, with 1 as its extra argument, takes the queued work back
		// off.
		Game.Click(Animator("temple"), 1);
		Game.Frames(2);
		Assert.False(UnitWorkQueue.isEntityMarked(Object("temple")));
		Assert.True(Var("gold") >= gold);
	}

	[Fact]
	public void APlaceBehindABlockedSpotCannotBeReached()
	{
		HermesLevel level = PlayLevel();
		// The count before the click, so exactly one new CantDoActionsEvent can be checked.
		int cantDo = myCantDoActions;
		float gold = Var("gold");

		Game.Click(Animator("shrine"));
		Game.Frames(2);
		// The shrine can't be reached, so it isn't marked, one event reports that, and no gold is
		// spent.
		Assert.False(UnitWorkQueue.isEntityMarked(Object("shrine")));
		Assert.Equal(cantDo + 1, myCantDoActions);
		Assert.True(Var("gold") >= gold);
	}

	[Fact]
	public void ABoosterButtonWithNoBoosterLeftDoesNothing()
	{
		HermesLevel level = PlayLevel();
		LevelTasksPanel tasks = HermesBootManager.myLevelMainUIWindow.getChildByName<LevelTasksPanel>("LevelTasksPanel");
		// The second booster slot holds no booster.
		NIButtonMesh booster = tasks.getChildByName<NIButtonMesh>("BonusButton2");
		// the level's one booster, in the first slot, is ready beside the empty second one
		Game.FramesUntil(() => tasks.getChildByName<NIButtonMesh>("BonusButton1").isActive());
		Actions.Clear();

		Game.Click(booster);
		Game.Frames(2);
		Assert.DoesNotContain(Actions, action => action.StartsWith("boosterstart:"));
		// The run speed coefficient stays at its normal value of 1.
		Assert.Equal(1f, EELevelObject.myCharacterRunSpeedCoeff);
	}
}
