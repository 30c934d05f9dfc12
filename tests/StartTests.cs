/*
 * Drives the whole game from boot to check its start-up path, its handling of damaged profile
 * files and how windows stack in depth. Each test boots through StartTests.Boot, advances frames
 * with Game.FramesUntil until an expected window appears, then inspects windows and their children
 * by name. Both classes sit in the "Game" xUnit collection, so they run one after another while
 * sharing the global Game and Globals state.
 */
using AppGlobals;
using hermes.ui;
using ni.game.based.text;
using ni.game.based.ui;
using ni.ui;
using Xunit;

[Collection("Game")]
public class StartTests
{
	// The boot of these tests starts over a damaged profiles file, away from the project's folder, as a built player runs.
	public static void Boot()
	{
		Game.Boot("{ \"players\": [ damaged", new System.Collections.Generic.Dictionary<string, string>());
	}

	[Fact]
	public void TheBootGoesThroughTheSplashScreensToTheMainMenu()
	{
		StartTests.Boot();
		Game.FramesUntil(() => Game.LoadedWindows.Contains("Data/Windows/mainMenuStandard"));

		// GetRange(0, 3) requires that the first three windows loaded are the two splash screens
		// and then the menu, in that order; any later windows are not checked.
		Assert.Equal(new[] { "Data/Windows/splash", "Data/Windows/splash2", "Data/Windows/mainMenuStandard" }, Game.LoadedWindows.GetRange(0, 3));
		MainMenuWindow menu = (MainMenuWindow)Game.LoadedWindowObjects["Data/Windows/mainMenuStandard"];
		foreach (string button in new[] { "ExitButton", "NewbieModeButton", "ExpertModeButton", "RelaxModeButton" })
		{
			Assert.NotNull(menu.getChildByName<NIButtonMesh>(button));
		}
		Assert.Empty(Globals.Errors.getAllExceptions());
	}

	[Fact]
	public void ADamagedProfilesFileIsReportedAndANewPlayerIsAskedFor()
	{
		StartTests.Boot();
		// Waits for either window, so that going straight to player creation without an error
		// report fails the NotNull check below.
		Game.FramesUntil(() => Game.TopWindow<InfoWindow>() != null || Game.TopWindow<CreatePlayerWindow>() != null);

		InfoWindow info = Game.TopWindow<InfoWindow>();
		Assert.NotNull(info);
		Assert.Equal("The players' file is damaged.", info.getChildByName<TextObjectTMP>("infoText").getText());
		Game.Click(info.getChildByName<NIButtonMesh>("OK_button"));
		Game.FramesUntil(() => Game.TopWindow<CreatePlayerWindow>() != null);
		// Players from the damaged profiles file are not kept, so none are loaded.
		Assert.Equal(0, Globals.Tracker.GetPlayerCount());

		// A damaged player file: the menu reports the player and deletes it.
		System.IO.File.WriteAllText(System.IO.Path.Combine(Game.SaveFolder, "profiles.txt"), "{\"currentPlayer\": 0, \"nextFileId\": 2, \"players\": [{\"name\": \"Max\", \"file\": \"player1.txt\"}]}");
		// Pairs a readable profiles list naming one player with that player's damaged file, then
		// reloads the tracker from disk so the next menu visit reads it.
		System.IO.File.WriteAllText(System.IO.Path.Combine(Game.SaveFolder, "player1.txt"), "{ damaged");
		Globals.Tracker.LoadFromFile();
		// Destroying the create-player window lets the info window raised after GOTO_MENU become
		// the top window.
		Game.TopWindow<CreatePlayerWindow>().destroy();
		Globals.Events.fireEvent(new ni.game.gameresources.events.ActionEvent("GOTO_MENU", null));
		Game.FramesUntil(() => Game.TopWindow<InfoWindow>() != null);
		Assert.Equal("The profile of Max is damaged.", Game.TopWindow<InfoWindow>().getChildByName<TextObjectTMP>("infoText").getText());
		// The damaged player is dropped, so the count stays at zero.
		Assert.Equal(0, Globals.Tracker.GetPlayerCount());
		Game.Click(Game.TopWindow<InfoWindow>().getChildByName<NIButtonMesh>("OK_button"));
		Game.FramesUntil(() => Game.TopWindow<CreatePlayerWindow>() != null);
		Assert.Empty(Globals.Errors.getAllExceptions());
	}
}

[Collection("Game")]
public class WindowLayerTests
{
	[Fact]
	public void WindowsOfAHigherLayerAndLaterWindowsOfALayerStandNearerTheCamera()
	{
		StartTests.Boot();
		Game.FramesUntil(() => Game.LoadedWindows.Contains("Data/Windows/mainMenuStandard"));
		ni.utils.str.Str layout = ni.utils.str.Str.create("Data/Windows/InfoTooltip");
		UIWindowBaseObject popup = Globals.Windows.openWindow<UIWindowBaseObject>(layout, WindowType.Popup);
		UIWindowBaseObject first = Globals.Windows.openWindow<UIWindowBaseObject>(layout, WindowType.Form);
		UIWindowBaseObject second = Globals.Windows.openWindow<UIWindowBaseObject>(layout, WindowType.Form);

		// A lower z is nearer the camera: the popup layer stands in front of forms, and the second
		// form in front of the first.
		Assert.True(popup.transform.position.z < second.transform.position.z);
		Assert.True(second.transform.position.z < first.transform.position.z);
		Globals.Windows.removeWindow(first);
		// Removing the first form moves the second back to the form layer's base z, so a form's
		// depth follows the forms still open.
		Assert.Equal(Globals.Windows.getLayerZBase(WindowType.Form), second.transform.position.z);

		foreach (UIWindowBaseObject window in new[] { popup, second, first })
		{
			Globals.Windows.removeWindow(window);
			window.destroy();
		}
	}
}
