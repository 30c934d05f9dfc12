/*
 * Drives the main menu and the screens it opens: players, options, credits, achievements, the map
 * with its comics, and the monuments window. Menus.MainMenu boots with a profile text that holds
 * one player and returns the main menu once it is on top. Open and Click press a named button and
 * wait until a window of the wanted type is on top. Persisted state is checked by loading a new
 * ProfileStorage from the file. A test stores the error count after booting and passes it to
 * ErrorsSince.
 */
using System.Collections.Generic;
using System.IO;
using AppGlobals;
using hermes.ui;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;
using Xunit;

// The menus' tests share one boot, over a profiles file with one player, "Ann"; each test opens its screen from the main menu.
public static class Menus
{
	public static MainMenuWindow MainMenu()
	{
		// The profile text holds one player at index 0 and an empty values map.
		Game.Boot("{\"currentPlayer\": 0, \"nextFileId\": 1, \"values\": {}, \"players\": [{\"name\": \"Ann\", \"file\": \"player0.txt\"}]}");
		Game.FramesUntil(() => Game.TopWindow<MainMenuWindow>() != null);
		return Game.TopWindow<MainMenuWindow>();
	}

	// The game errors kept since the given count: a test checks only its own.
	public static System.Collections.Generic.IEnumerable<System.Exception> ErrorsSince(int count)
	{
		// Skips the first count entries: with a count of 2 and 5 errors kept, the last 3 are
		// returned.
		return System.Linq.Enumerable.Skip(Globals.Errors.getAllExceptions(), count);
	}

	/// <summary>
	/// Calls MainMenu, and so boots again, before each press.
	/// </summary>
	public static T Open<T>(string button) where T : UIWindowBaseObject
	{
		Game.Click(MainMenu().getChildByName<NIButtonMesh>(button));
		Game.FramesUntil(() => Game.TopWindow<T>() != null);
		return Game.TopWindow<T>();
	}

	/// <summary>
	/// The same press-and-wait as Open, but on a button of any given window.
	/// </summary>
	public static T Click<T>(BaseObject window, string button) where T : UIWindowBaseObject
	{
		Game.Click(window.getChildByName<NIButtonMesh>(button));
		Game.FramesUntil(() => Game.TopWindow<T>() != null);
		return Game.TopWindow<T>();
	}
}

[Collection("Game")]
public class ProfileTests
{
	/// <summary>
	/// Looks at the visible item view for each player index and clicks the button of every item
	/// whose name matches. This needs all player items to be visible in the grid.
	/// </summary>
	private static void selectPlayer(ChangePlayerWindow window, string name)
	{
		IGridLayout grid = window.getChildByName<NISlideArea>("NISlideArea").getContentContainer();
		for (int id = 0; id < Globals.Tracker.GetPlayerCount(); id++)
		{
			BaseObject item = (BaseObject)grid.getVisibleItemView(id);
			if (item.getChildByName<TextObjectTMP>("PlayerName").getText() == name)
			{
				Game.Click(item.getChildByName<NIButtonMesh>("PlayerButton"));
			}
		}
	}

	[Fact]
	public void APlayerIsCreatedChangedAndDeletedAndTheProfilesAreLoadedBack()
	{
		Menus.MainMenu();
		// The count after booting, so only this test's errors are checked at the end.
		int errors = Globals.Errors.getAllExceptions().Count;
		ChangePlayerWindow change = Menus.Open<ChangePlayerWindow>("ChangePlayerButton");
		CreatePlayerWindow create = Menus.Click<CreatePlayerWindow>(change, "CreatePlayerButton");
		// An empty name keeps the create window open and shows its message.
		Game.Type(create.getChildByName<InputFieldObject>("UserNameInputField"), "");
		Game.Click(create.getChildByName<NIButtonMesh>("CreatePlayer_button"));
		Assert.Equal("Type a name.", create.getChildByName<TextObjectTMP>("TEXT_INCORRECT_ENTER").getText());
		Game.Type(create.getChildByName<InputFieldObject>("UserNameInputField"), "Bob");
		Game.Click(create.getChildByName<NIButtonMesh>("CreatePlayer_button"));
		// A valid name creates the player, makes it current, and returns to the change window.
		Game.FramesUntil(() => Game.TopWindow<ChangePlayerWindow>() != null);
		Assert.Equal("Bob", Globals.Tracker.GetCurrentPlayerName());
		// The new current player is already in the file, not only in memory.
		ProfileStorage restarted = new ProfileStorage();
		restarted.LoadFromFile();
		Assert.Equal("Bob", restarted.GetCurrentPlayerName());

		// Selecting the profile's first player and confirming returns to the main menu with that
		// player current.
		selectPlayer(change, "Ann");
		Game.Click(change.getChildByName<NIButtonMesh>("SelectPlayerButton"));
		Game.FramesUntil(() => Game.TopWindow<MainMenuWindow>() != null);
		Assert.Equal("Ann", Globals.Tracker.GetCurrentPlayerName());

		change = Menus.Open<ChangePlayerWindow>("ChangePlayerButton");
		selectPlayer(change, "Bob");
		// The delete window shows the chosen player's name, and its cancel text is "No".
		DeletePlayerWindow delete = Menus.Click<DeletePlayerWindow>(change, "DeletePlayerButton");
		Assert.Equal("Bob", delete.getChildByName<TextObjectTMP>("SecondText").getText());
		Assert.Equal("No", delete.getChildByName<TextObjectTMP>("CancelButtonText").getText());
		Game.Click(delete.getChildByName<NIButtonMesh>("Action_button"));
		Game.FramesUntil(() => Game.TopWindow<ChangePlayerWindow>() != null);
		// After the deletion, both the tracker and the file hold one player, and the first player
		// is current.
		Assert.Equal(1, Globals.Tracker.GetPlayerCount());

		restarted = new ProfileStorage();
		restarted.LoadFromFile();
		Assert.Equal(1, restarted.GetPlayerCount());
		Assert.Equal("Ann", restarted.GetCurrentPlayerName());
		Game.Click(change.getChildByName<NIButtonMesh>("BackButton"));
		Game.FramesUntil(() => Game.TopWindow<MainMenuWindow>() != null);
		Assert.Empty(Menus.ErrorsSince(errors));
	}
}

[Collection("Game")]
public class MainMenuTests
{
	[Fact]
	public void AGameModeButtonShowsItsInfoPopupWhenHovered()
	{
		NIButtonMesh expert = Menus.MainMenu().getChildByName<NIButtonMesh>("ExpertModeButton");
		// The popup is a non-public static field of the main menu window.
		LobbyInfoPopup popup = (LobbyInfoPopup)typeof(MainMenuWindow).GetField("myGameplayModesTooltip", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		Game.Hover(expert);
		Game.FramesUntil(() => popup.isActive());
		Assert.Equal("Expert: beat the time for stars.", popup.getChildByName<NITextContainer>("myTitleHolder").Text.getText());
		// Moving the mouse off the button hides the popup.
		Game.MoveMouse(new UnityEngine.Vector3(8.5f, 4.8f, 0f));
		Game.FramesUntil(() => !popup.isActive());

		// a hover that ends before the popup's delay shows no popup
		Game.Hover(expert);
		Game.MoveMouse(new UnityEngine.Vector3(8.5f, 4.8f, 0f));
		// Each of 120 frames is checked, not only the last.
		for (int i = 0; i < 120; i++)
		{
			Game.Frames(1);
			Assert.False(popup.isActive());
		}
	}

	[Fact]
	public void AButtonsClickSoundPlaysOneAtATimeAndStopsWhenStopped()
	{
		Menus.MainMenu();
		Game.Frames(10);
		// a mesh button plays its click sound with the limit 0: one at a time
		UnityEngine.AudioSource click = Globals.Objects.TryPlaySound(App.Collections.GameSettings.DefaultButtonClickSound(), false, 0, false);
		Assert.True(click.isPlaying);
		// While the first click plays, a second try with the same limit returns no source.
		Assert.Null(Globals.Objects.TryPlaySound(App.Collections.GameSettings.DefaultButtonClickSound(), false, 0, false));
		// Stopping by the sound's name stops the source that is already playing.
		Globals.Objects.StopSound("ui/click");
		Assert.False(click.isPlaying);
	}

	[Fact]
	public void ExitAsksForConfirmationAndNoKeepsTheGame()
	{
		ConfirmationWindowMesh confirm = Menus.Open<ConfirmationWindowMesh>("ExitButton");
		Assert.Equal("Exit the game?", confirm.getChildByName<TextObjectTMP>("FirstText").getText());
		Game.Click(confirm.getChildByName<NIButtonMesh>("Cancel_button"));
		Game.FramesUntil(() => Game.TopWindow<MainMenuWindow>() != null);
		// Cancelling destroys the confirmation window and brings the main menu back on top.
		Assert.False(confirm.isAlive());
	}
}

[Collection("Game")]
public class OptionsTests
{
	[Fact]
	public void VolumesFullscreenHintsAndCursorAreKeptAndReadBack()
	{
		Menus.MainMenu();
		int errors = Globals.Errors.getAllExceptions().Count;
		OptionsWindow options = Menus.Open<OptionsWindow>("OptionsButton");
		NIScrollMesh sound = options.getChildByName<NIScrollMesh>("SoundScroll");
		// Set to half, then dragged one unit right, the sound volume reads 0.75 in both the audio
		// manager and PlayerPrefs.
		sound.setPercentage(0.5f);
		Game.Drag(options.getChildByName<NIButtonMesh>("SoundScrollButton"), new UnityEngine.Vector3(1f, 0f, 0f));
		Assert.Equal(0.75f, Globals.Objects.GetSoundVolume(), 2);
		Assert.Equal(0.75f, UnityEngine.PlayerPrefs.GetFloat("AudioManagerSettings_volumeSound", 0f), 2);
		// sourcesByClip is a non-public field of the audio manager. A click source must be unmuted
		// at the new volume.
		App.Collections.HashMap<Str, List<UnityEngine.AudioSource>> sources = (App.Collections.HashMap<Str, List<UnityEngine.AudioSource>>)typeof(AudioManager).GetField("sourcesByClip", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Globals.Objects);
		Assert.Contains(sources.GetValue(Str.create("Audio/Sounds/ui/click")), source => !source.mute && System.Math.Abs(source.volume - 0.75f) < 0.01f);
		options.getChildByName<NIScrollMesh>("MusicScroll").setPercentage(0.5f);
		// The music scroll, set to half and dragged one unit left, keeps 0.25.
		Game.Drag(options.getChildByName<NIButtonMesh>("MusicScrollButton"), new UnityEngine.Vector3(-1f, 0f, 0f));
		Assert.Equal(0.25f, UnityEngine.PlayerPrefs.GetFloat("AudioManagerSettings_volumeMusic", 0f), 2);

		// The values before the toggles: each checkbox is clicked once, so each must read as the
		// opposite afterwards.
		bool fullscreen = UnityEngine.Screen.fullScreen;
		bool hints = Globals.Tracker.GetBool("CURRENT_HINT_CHECKBOX_STATE", App.Collections.GameSettings.ShowHints());
		bool cursor = Globals.Tracker.GetBool("CUSTOM_CURSOR_CHECKBOX_STATE", true);
		foreach (string checkbox in new[] { "fullscreenCheckbox", "hintsCheckbox", "cursorCheckbox" })
		{
			Game.Click(options.getChildByName<NICheckboxMesh>(checkbox));
		}
		Game.Click(options.getChildByName<NIButtonMesh>("BackButton"));
		Game.FramesUntil(() => Game.TopWindow<MainMenuWindow>() != null);
		Assert.Equal(!fullscreen, UnityEngine.Screen.fullScreen);

		ProfileStorage restarted = new ProfileStorage();
		restarted.LoadFromFile();
		// The file is read with the same defaults as above, so a missing key compares the same
		// way.
		Assert.Equal(!hints, restarted.GetBool("CURRENT_HINT_CHECKBOX_STATE", App.Collections.GameSettings.ShowHints()));
		Assert.Equal(!cursor, restarted.GetBool("CUSTOM_CURSOR_CHECKBOX_STATE", true));

		// Opening the options again must show the kept volume and the flipped checkboxes.
		options = Menus.Open<OptionsWindow>("OptionsButton");
		Assert.Equal(0.75f, options.getChildByName<NIScrollMesh>("SoundScroll").getPercentage(), 2);
		Assert.Equal(!fullscreen, options.getChildByName<NICheckboxMesh>("fullscreenCheckbox").isChecked());
		Assert.Equal(!hints, options.getChildByName<NICheckboxMesh>("hintsCheckbox").isChecked());
		Assert.Equal(!cursor, options.getChildByName<NICheckboxMesh>("cursorCheckbox").isChecked());
		Game.Click(options.getChildByName<NIButtonMesh>("BackButton"));
		Game.FramesUntil(() => Game.TopWindow<MainMenuWindow>() != null);
		Assert.Empty(Menus.ErrorsSince(errors));
	}
}

[Collection("Game")]
public class AuthorsTests
{
	[Fact]
	public void TheAuthorsWindowListsTheCreditsScrollsAndGoesBack()
	{
		AuthorsWindow authors = Menus.Open<AuthorsWindow>("AuthorsButton");
		IGridLayout grid = authors.getChildByName<NISlideArea>("NISlideArea").getContentContainer();
		// The credits grid's rows 0 and 3 show their headings.
		Assert.Equal("Game design", ((BaseObject)grid.getVisibleItemView(0)).getChildByName<TextObjectTMP>("lineText").getText());
		Assert.Equal("Music", ((BaseObject)grid.getVisibleItemView(3)).getChildByName<TextObjectTMP>("lineText").getText());
		BaseObject content = authors.getChildByName<BaseObject>("Content");
		// After 60 frames the content has moved, so the list scrolls by itself.
		float start = content.transform.localPosition.y;
		Game.Frames(60);
		Assert.NotEqual(start, content.transform.localPosition.y);
		Game.Click(authors.getChildByName<NIButtonMesh>("BackButton"));
		Game.FramesUntil(() => Game.TopWindow<MainMenuWindow>() != null);
		Assert.False(authors.isAlive());
	}
}

[Collection("Game")]
public class AchievesTests
{
	[Fact]
	public void TheAchievementsWindowListsTheAchievementsWithTheirStateFromTheProfile()
	{
		Menus.MainMenu();
		int errors = Globals.Errors.getAllExceptions().Count;
		// A second boot after the error count is stored. The tracker key is set after it.
		Menus.MainMenu();
		Globals.Tracker.SetBool("achieve_ACHIEVE_COMPLETED_achieve1", true);
		// The reset comes after the key is set and before the window is opened, and the window
		// then counts 1 of 2 achievements.
		ni.game.achievements.AchieveManager.reset("achieve");
		AchievesWindow achieves = Menus.Open<AchievesWindow>("AchievesButton");
		Assert.Equal("Collected: 1/2", achieves.getChildByName<TextObjectTMP>("CollectedText").getText());
		IGridLayout grid = achieves.getChildByName<NISlideArea>("NISlideArea").getContentContainer();
		BaseObject first = (BaseObject)grid.getVisibleItemView(0);
		BaseObject second = (BaseObject)grid.getVisibleItemView(1);
		Assert.Equal("First prayer", first.getChildByName<TextObjectTMP>("achieveName").getText());
		// The two rows show different logo resources.
		Assert.Equal("achievementsico0", first.getChildByName<MeshAnimatorObject>("achieveLogo").getResName().String);
		Assert.Equal("achieveicon1", second.getChildByName<MeshAnimatorObject>("achieveLogo").getResName().String);
		Game.Click(achieves.getChildByName<NIButtonMesh>("BackButton"));
		Game.FramesUntil(() => Game.TopWindow<MainMenuWindow>() != null);
		Assert.Empty(Menus.ErrorsSince(errors));
	}
}

[Collection("Game")]
public class MapTests
{
	// The expert's progress: levels 1 to 12 passed, three stars on level 1, level 1 played twice.
	private static void setProgress()
	{
		for (int level = 1; level <= 12; level++)
		{
			Globals.Tracker.SetBool("expert_COMPLETED_LEVEL_" + level, true);
		}
		Globals.Tracker.SetInt("expert_STARS_LEVEL_1", 3);
		Globals.Tracker.SetInt("expert_PLAY_TIMES_LEVEL_1", 2);
	}

	[Fact]
	public void TheMapShowsTheProgressItsPopupsAndPickingALevelStartsIt()
	{
		Menus.MainMenu();
		setProgress();
		// The flag is cleared here, yet it is set by the time the map is on top.
		Globals.Tracker.SetBool("MAP_COMICS_PLAYED", false);
		Game.Click(Menus.MainMenu().getChildByName<NIButtonMesh>("ExpertModeButton"));
		Game.FramesUntil(() => Game.TopWindow<HermesMapWindow>() != null);
		HermesMapWindow map = Game.TopWindow<HermesMapWindow>();
		Assert.Equal("expert", Globals.GetCurrentMode().String);
		Assert.True(Globals.Tracker.GetBool("MAP_COMICS_PLAYED", false));
		// Twelve levels are marked as passed, yet the text counts 2 of 2.
		Assert.Equal("Passed levels: 2 of 2", map.getChildByName<TextObjectTMP>("InfoText").getText());

		NIButtonMesh level1 = map.getChildByName<NIButtonMesh>("PlayLevelButton1");
		// The stars icon's current frame equals the level's 3 stars.
		Assert.Equal(3, level1.getChildByName<MeshAnimatorObject>("starsIcon").myMeshAnimator.getCurrentSequenceFrame());
		Game.Hover(level1);
		MapInfoPopup levelPopup = (MapInfoPopup)typeof(HermesMapWindow).GetField("myMapInfoPopup", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		Game.FramesUntil(() => levelPopup.isActive());
		Assert.Equal("Level 1", levelPopup.getChildByName<NITextContainer>("myTitleHolder").Text.getText());
		Assert.Equal("Played 2 times", levelPopup.getChildByName<NITextContainer>("myDescriptorHolder").Text.getText());

		BonusButtonInfoPopup bonusPopup = (BonusButtonInfoPopup)typeof(HermesMapWindow).GetField("myBonusButtonInfoPopup", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		Game.Hover(map.getChildByName<NIButtonMesh>("BonusButton0"));
		Game.FramesUntil(() => bonusPopup.isActive());
		Assert.Equal("Casket of Pandora", bonusPopup.getChildByName<NITextContainer>("myTitleHolder").Text.getText());
		Assert.Equal("mapbonusbtn4", map.getChildByName<NIButtonMesh>("BonusButton3").getResName().String);

		int loadedLevel = 0;
		// Keeps the number of the first level to preload. Later events leave it unchanged.
		Globals.Events.registerListener<LevelPreLoadEvent>(evt => { if (loadedLevel == 0) loadedLevel = LevelObject.getLevelObject().getLevelNum(); }, false);
		Game.Click(level1);
		Game.FramesUntil(() => loadedLevel != 0 && hermes.HermesLevel.myLevelStartWindow != null && hermes.HermesLevel.myLevelStartWindow.isActive());
		Assert.Equal(1, loadedLevel);

		// Back to the menu as a player goes: start the level, pause, the map, its back button.
		hermes.HermesLevel level = (hermes.HermesLevel)LevelObject.getLevelObject();
		Game.Click(hermes.HermesLevel.myLevelStartWindow.getChildByName<NIButtonMesh>("StartButton"));
		Game.FramesUntil(() => EditorFactories.GameTime.IsWaitingForTouch());
		Game.Click(level);
		Game.FramesUntil(() => level.isGameplayStarted() && !Globals.IsPaused());
		Game.Click(hermes.HermesBootManager.myLevelMainUIWindow.getChildByName<LevelStatusPanel>("LevelStatusPanel").getChildByName<NIButtonMesh>("PauseButton"));
		UIWindowPauseObject pause = null;
		Game.FramesUntil(() => (pause = Game.TopWindow<UIWindowPauseObject>()) != null && EditorFactories.GameTime.Paused());
		// The map's load count before the pause window's map button is pressed.
		int mapLoads = Game.LoadedWindows.FindAll(path => path == "Data/Windows/map").Count;
		Game.Click(pause.getChildByName<NIButtonMesh>("MapButton"));
		Game.FramesUntil(() => Game.LoadedWindows.FindAll(path => path == "Data/Windows/map").Count > mapLoads);
		Game.Click(Game.LoadedWindowObjects["Data/Windows/map"].getChildByName<NIButtonMesh>("BackButton"));
		Game.FramesUntil(() => Game.TopWindow<MainMenuWindow>() != null);
	}

	[Fact]
	public void TheComicsShowOnTheFirstVisitOfTheMapAndItsClicksGoThroughTheirFrames()
	{
		Menus.MainMenu();
		int errors = Globals.Errors.getAllExceptions().Count;
		Globals.Tracker.SetBool("MAP_COMICS_PLAYED", false);
		Game.Click(Menus.MainMenu().getChildByName<NIButtonMesh>("ExpertModeButton"));
		Game.FramesUntil(() => Game.TopWindow<ComicsWindow>() != null);
		ComicsWindow comics = Game.TopWindow<ComicsWindow>();
		Assert.Equal("Zeus sends Hermes down to the land of men.", comics.getChildByName<TextObjectTMP>("ComicsText").getText());
		// Skip asks again after a "no": the layout's buttons don't block a repeated click
		for (int i = 0; i < 2; i++)
		{
			Game.Click(comics.getChildByName<NIButtonMesh>("SkipButton"));
			Game.FramesUntil(() => Game.TopWindow<ConfirmationWindowMesh>() != null);
			Game.Click(Game.TopWindow<ConfirmationWindowMesh>().getChildByName<NIButtonMesh>("Cancel_button"));
			Game.FramesUntil(() => Game.TopWindow<ComicsWindow>() != null);
		}
		Game.Click(comics.getChildByName<NIButtonMesh>("NextButton"));
		Game.Frames(5);
		Assert.Equal("His temples wait for their faithful.", comics.getChildByName<TextObjectTMP>("ComicsText").getText());
		Assert.Equal("comics1", comics.getChildByName<MeshAnimatorObject>("BackScreen").getResName().String);
		// The flag stays false until the last frame is passed, and is set when the map comes on
		// top.
		Assert.False(Globals.Tracker.GetBool("MAP_COMICS_PLAYED", false));
		Game.Click(comics.getChildByName<NIButtonMesh>("NextButton"));
		Game.FramesUntil(() => Game.TopWindow<HermesMapWindow>() != null);
		Assert.True(Globals.Tracker.GetBool("MAP_COMICS_PLAYED", false));

		// The second visit goes straight to the map.
		Game.Click(Game.TopWindow<HermesMapWindow>().getChildByName<NIButtonMesh>("BackButton"));
		bool comicsShown = false;
		Game.Click(Menus.MainMenu().getChildByName<NIButtonMesh>("ExpertModeButton"));
		// The |= keeps comicsShown true if the comics were on top in any polled frame before the
		// map.
		Game.FramesUntil(() => (comicsShown |= Game.TopWindow<ComicsWindow>() != null) || Game.TopWindow<HermesMapWindow>() != null);
		Assert.False(comicsShown);
		Game.Click(Game.TopWindow<HermesMapWindow>().getChildByName<NIButtonMesh>("BackButton"));
		Game.FramesUntil(() => Game.TopWindow<MainMenuWindow>() != null);
		Assert.Empty(Menus.ErrorsSince(errors));
	}
}

[Collection("Game")]
public class OlympusTests
{
	/// <summary>
	/// Sets up the map for the given faith: expert mode, levels 1 to 3 passed, the stairs monument
	/// not bought, and the comics marked as played. Then it goes to the map from the lobby and
	/// opens the monuments window.
	/// </summary>
	private static OlympusWindow openOlympus(int faith)
	{
		Menus.MainMenu();
		Globals.SetGameplayMode(Str.create("expert"));
		for (int level = 1; level <= 3; level++)
		{
			Globals.Tracker.SetBool("expert_COMPLETED_LEVEL_" + level, true);
		}
		Globals.Tracker.SetInt("expert_GLOBAL_FAITH_IN_GODS", faith);
		Globals.Tracker.SetBool("expertrising_stairs_BOUGHT", false);
		Globals.Tracker.SetBool("MAP_COMICS_PLAYED", true);
		Globals.Events.fireEvent(new ni.game.gameresources.events.ActionEvent("GOTO_MAP_FROM_LOBBY", null));
		Game.FramesUntil(() => Game.TopWindow<HermesMapWindow>() != null);
		return Menus.Click<OlympusWindow>(Game.TopWindow<HermesMapWindow>(), "OlympusButton");
	}

	private static void backToTheMenu()
	{
		// Ends each test on the main menu.
		Globals.Events.fireEvent(new ni.game.gameresources.events.ActionEvent("GOTO_MENU", null));
		Game.FramesUntil(() => Game.TopWindow<MainMenuWindow>() != null);
	}

	[Fact]
	public void FaithIsSpentOnAMonumentAndTheMonumentIsKeptInTheProfile()
	{
		OlympusWindow olympus = openOlympus(150);
		// The first monument costs 100, so buying it with 150 faith leaves 50. The window then
		// counts 1 open item, and the file holds the purchase.
		Assert.Equal("100", olympus.getChildByName<NIButtonMesh>("olympusbtn0").getChildByName<TextObjectTMP>("ButtonText").getText());
		// the button's text goes back to its own depth when the press ends
		float depth = olympus.getChildByName<NIButtonMesh>("olympusbtn0").getChildByName<TextObjectTMP>("ButtonText").transform.localPosition.z;
		Game.Click(olympus.getChildByName<NIButtonMesh>("olympusbtn0"));
		Game.Frames(5);
		Assert.Equal(depth, olympus.getChildByName<NIButtonMesh>("olympusbtn0").getChildByName<TextObjectTMP>("ButtonText").transform.localPosition.z, 3);
		Assert.Equal(50, Globals.Tracker.GetInt("expert_GLOBAL_FAITH_IN_GODS"));
		Assert.Equal("Open: 1", olympus.getChildByName<TextObjectTMP>("OpenItemsCountText").getText());

		ProfileStorage restarted = new ProfileStorage();
		restarted.LoadFromFile();
		Assert.True(restarted.GetBool("expertrising_stairs_BOUGHT"));
		Assert.Equal(50, restarted.GetInt("expert_GLOBAL_FAITH_IN_GODS"));
		backToTheMenu();
	}

	[Fact]
	public void AMonumentCostingMoreThanTheFaithCannotBeBought()
	{
		OlympusWindow olympus = openOlympus(150);
		NIButtonMesh temple = olympus.getChildByName<NIButtonMesh>("olympusbtn1");
		// The second button is disabled with 150 faith. Clicking it changes neither the faith nor
		// the purchase flag.
		Assert.False(temple.isEnabled());
		Game.Click(temple);
		Game.Frames(5);
		Assert.Equal(150, Globals.Tracker.GetInt("expert_GLOBAL_FAITH_IN_GODS"));
		Assert.False(Globals.Tracker.GetBool("experttemple_zeus_BOUGHT"));
		backToTheMenu();
	}
}
