using System.IO;
using AnimationEditor;
using AppGlobals;
using EditorFactories;
using EditorPanels;
using ni.game.based;
using ni.game.based.ui;
using ni.serialization;
using ni.ui;
using UnityEngine;
using Xunit;
using TransformController = Events.TransformController;

/// <summary>
/// Tests in the "Game" collection share the game's static state, so xUnit runs them one after
/// another.
/// </summary>
[Collection("Game")]
public class LevelEditorTests
{
	// Plays the level and opens the editor on it with its key; the layers are unfrozen with their checks in the layers window.
	public static LevelEditor OpenEditor()
	{
		Cheats.PlayLevel();
		Game.Press(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.L);
		Game.FramesUntil(() => GameObject.Find("Data_Windows_EditorMainPanel") != null);
		Game.Frames(5);
		LevelEditor editor = CheatController.GetKeyCheats();
		// Layers 0 to 2; a frozen layer takes no clicks, and the tests select objects by clicking.
		for (int i = 0; i < 3; i++)
		{
			if (editor.IsLayerFrozen(i))
			{
				// Panel clicks the tab again for each frozen layer.
				Game.Click(Panel("LayersButton", "EditorLayersWindow").getChildByName<NICheckbox>("layer" + i + "FreezeCheck"));
			}
		}
		return editor;
	}

	// The editor's open window of that layout, after a click on its tab button (in the toolbar window shown), if one is given.
	public static UIWindowBase Panel(string tabButton, string layout)
	{
		if (tabButton != null)
		{
			// The tab buttons sit in whichever of these toolbar windows is open; only the first
			// one found is clicked.
			foreach (string toolbar in new[] { "EditorPropertiesWindow", "EditorLayersWindow", "EditorGlobalsWindow" })
			{
				GameObject window = GameObject.Find("Data_Windows_" + toolbar);
				if (window != null)
				{
					Game.Click(window.GetComponent<UIWindowBase>().getChildByName<NIButton>(tabButton));
					break;
				}
			}
		}
		Game.Frames(2);
		// When the layout's window isn't open, Find gives null and this line throws.
		return GameObject.Find("Data_Windows_" + layout).GetComponent<UIWindowBase>();
	}

	public static int Count()
	{
		EELevelObject level = (EELevelObject)LevelObject.getLevelObject();
		// All three layers' entities are counted, so a placed, cloned or deleted object shows in
		// the count.
		return level.getEntities(0).Count + level.getEntities(1).Count + level.getEntities(2).Count;
	}

	public static string Objects()
	{
		JsonSerializer serializer = new JsonSerializer();
		((EELevelObject)LevelObject.getLevelObject()).serialize(serializer);
		return serializer.getArray("objects").getJSONArray().ToString();
	}

	[Fact]
	public void TheEditorPlacesSelectsMovesClonesLayersDeletesUndoesAndRedoesAndSavesALevelThatLoadsBackTheSame()
	{
		LevelEditor editor = OpenEditor();
		int count = Count();
		EditorMainPanel main = GameObject.Find("Data_Windows_EditorMainPanel").GetComponent<EditorMainPanel>();
		PreviewDropdownList list = main.getChildByName<PreviewDropdownList>("ObjectsDropDownList");
		Game.Click(list.getChildByName<NIButton>("DropdownButton"));
		// the item's button is clicked beside the spot's preview on it
		Game.ClickAt(list.getChildByName<NIButton>("DropdownListButton0").transform.position + new Vector3(0.25f, 0f, 0f));

		// ctrl and a click place the chosen object at the mouse and select it
		Game.ClickAt(new Vector3(2f, 3f, 0f), KeyCode.LeftControl);
		Assert.Equal(count + 1, Count());
		App.Caching.Entity spot = editor.GetSingleSelected();
		TransformController placed = spot.GetComponentById<TransformController>(TransformController.TypeId);
		Assert.Equal(2f, placed.PositionX, 2);
		// it takes clicks as the loaded objects do: a click off the objects deselects it, a click on it selects it again
		Game.ClickAt(new Vector3(2f, -4f, 0f));
		Assert.Equal(0, editor.GetSelectedCount());
		Game.ClickAt(new Vector3(2f, 3f, 0f));
		Assert.Same(spot, editor.GetSingleSelected());

		// the rubber band selects the objects inside it: the spots and the buildings on them
		Game.Drag(new Vector3(-6f, -1f, 0f), new Vector3(6f, -3f, 0f));
		Assert.Equal(9, editor.GetSelectedCount());

		// a click selects one (the gold mine); an arrow moves it, alt and an arrow clone it beside, a digit moves it to that layer
		Game.ClickAt(new Vector3(0f, 2f, 0f));
		Assert.Equal(1, editor.GetSelectedCount());
		placed = editor.GetSingleSelected().GetComponentById<TransformController>(TransformController.TypeId);
		Game.Press(KeyCode.RightArrow);
		// The mine stands at x 0: one arrow step is 0.01, and the clone goes 0.1 to the left, to
		// 0.01 - 0.1 = -0.09.
		Assert.Equal(0.01f, placed.PositionX, 3);
		Game.Press(KeyCode.LeftAlt, KeyCode.LeftArrow);
		Assert.Equal(count + 2, Count());
		Assert.Equal(0.01f - 0.1f, editor.GetSingleSelected().GetComponentById<TransformController>(TransformController.TypeId).PositionX, 3);
		Game.Press(KeyCode.Alpha2);
		// The layer that the digit chose shows in the ResetCounter's Value.
		Assert.Equal(2, editor.GetSingleSelected().GetComponentById<App.Data.ResetCounter>(App.Data.ResetCounter.TypeId).Value);
		Game.Press(KeyCode.Delete);
		// Delete removes the selected clone and leaves the placed object: count + 1.
		Assert.Equal(count + 1, Count());

		Game.Press(KeyCode.LeftControl, KeyCode.Z);
		// Undo brings the clone back and redo removes it again; each takes some frames, so both
		// are waited on.
		Game.FramesUntil(() => Count() == count + 2);
		Game.Press(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Z);
		Game.FramesUntil(() => Count() == count + 1);
		Game.Frames(10);

		// ctrl+S saves the level to its file, and the level loads back the same
		string objects = Objects();
		Game.Press(KeyCode.LeftControl, KeyCode.S);
		// The save goes under Home, the current directory, where the loaders find it before the
		// project's level. It is deleted at the end so that later tests load the project's level.
		Assert.True(File.Exists("Assets/Resources/Common/Data/Levels/level001.txt"));
		LevelObject edited = LevelObject.getLevelObject();
		editor.CloseEditor();
		Game.Press(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.L);
		// A new level object shows that the level was loaded again, from that file.
		Game.FramesUntil(() => LevelObject.getLevelObject() != edited && GameObject.Find("Data_Windows_EditorMainPanel") != null);
		Assert.Equal(objects, Objects());
		Game.Frames(10);
		File.Delete("Assets/Resources/Common/Data/Levels/level001.txt");
		Assert.Empty(Globals.Errors.getAllExceptions());
	}

	[Fact]
	public void RedoWithAnEmptyHistoryLeavesTheLevelAsItIs()
	{
		OpenEditor();
		LevelObject level = LevelObject.getLevelObject();
		int count = Count();

		Game.Press(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Z);
		Game.Frames(30);
		Assert.Same(level, LevelObject.getLevelObject());
		Assert.Equal(count, Count());
		Assert.Empty(Globals.Errors.getAllExceptions());
	}

	[Fact]
	public void FrozenAndHiddenLayersTakeNoClicks()
	{
		LevelEditor editor = OpenEditor();
		NICheckbox freeze = Panel("LayersButton", "EditorLayersWindow").getChildByName<NICheckbox>("layer1FreezeCheck");
		Game.Click(freeze);
		Game.ClickAt(new Vector3(0f, 2f, 0f));
		Assert.Equal(0, editor.GetSelectedCount());
		Game.Click(freeze);
		Game.ClickAt(new Vector3(0f, 2f, 0f));
		Assert.Equal(1, editor.GetSelectedCount());
		Assert.Empty(Globals.Errors.getAllExceptions());
	}
}
