using System.Collections.Generic;
using System.IO;
using AppGlobals;
using hermes.ui;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.ui;
using Xunit;

// The menus' tests share one boot, over a profiles file with one player, "Ann"; each test opens its screen from the main menu.
public static class Menus
{
	public static MainMenuWindow MainMenu()
	{
		Game.Boot("{\"currentPlayer\": 0, \"nextFileId\": 1, \"values\": {}, \"players\": [{\"name\": \"Ann\", \"file\": \"player0.txt\"}]}");
		Game.FramesUntil(() => Game.TopWindow<MainMenuWindow>() != null);
		return Game.TopWindow<MainMenuWindow>();
	}

	public static T Open<T>(string button) where T : UIWindowBaseObject
	{
		Game.Click(MainMenu().getChildByName<NIButtonMesh>(button));
		Game.FramesUntil(() => Game.TopWindow<T>() != null);
		return Game.TopWindow<T>();
	}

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
		ChangePlayerWindow change = Menus.Open<ChangePlayerWindow>("ChangePlayerButton");
		CreatePlayerWindow create = Menus.Click<CreatePlayerWindow>(change, "CreatePlayerButton");
		Game.Type(create.getChildByName<InputFieldObject>("UserNameInputField"), "Bob");
		Game.Click(create.getChildByName<NIButtonMesh>("CreatePlayer_button"));
		Game.FramesUntil(() => Game.TopWindow<ChangePlayerWindow>() != null);
		Assert.Equal("Bob", Globals.Tracker.GetCurrentPlayerName());

		selectPlayer(change, "Ann");
		Game.Click(change.getChildByName<NIButtonMesh>("SelectPlayerButton"));
		Game.FramesUntil(() => Game.TopWindow<MainMenuWindow>() != null);
		Assert.Equal("Ann", Globals.Tracker.GetCurrentPlayerName());

		change = Menus.Open<ChangePlayerWindow>("ChangePlayerButton");
		selectPlayer(change, "Bob");
		DeletePlayerWindow delete = Menus.Click<DeletePlayerWindow>(change, "DeletePlayerButton");
		Assert.Equal("Bob", delete.getChildByName<TextObjectTMP>("SecondText").getText());
		Game.Click(delete.getChildByName<NIButtonMesh>("Action_button"));
		Game.FramesUntil(() => Game.TopWindow<ChangePlayerWindow>() != null);
		Assert.Equal(1, Globals.Tracker.GetPlayerCount());

		ProfileStorage restarted = new ProfileStorage();
		restarted.LoadFromFile();
		Assert.Equal(1, restarted.GetPlayerCount());
		Assert.Equal("Ann", restarted.GetCurrentPlayerName());
		Game.Click(change.getChildByName<NIButtonMesh>("BackButton"));
		Game.FramesUntil(() => Game.TopWindow<MainMenuWindow>() != null);
		Assert.Empty(Globals.Errors.getAllExceptions());
	}
}
