/*
 * Works the editor's layers, properties, mesh animator and globals panels, and its Insert and drag
 * handling, against a running game. Each test opens the editor with OpenEditor from
 * LevelEditorTests; some get windows through Panel by a button's and a window's name. Most select
 * the object at world point (0, 2, 0) with a click, then click spins and checkboxes, type into
 * fields, press Insert or drag, and check the selected object's transform, label, name, dots and
 * spots. Each test ends with no exception recorded in Globals.Errors.
 */
using AnimationEditor;
using AppGlobals;
using ni.game.based;
using ni.game.based.ui;
using ni.ui;
using UnityEngine;
using Xunit;
using static LevelEditorTests;

// The level editor's panels for the level and the selected object, worked through their controls.
[Collection("Game")]
public class LevelEditorPanelTests
{
	[Fact]
	public void HidingALayerInTheLayersWindowHidesItsObjectsAndShowingItShowsThem()
	{
		OpenEditor();
		EELevelObject level = (EELevelObject)LevelObject.getLevelObject();
		// The first entity of level.getEntities(1) is the one the layer 1 hide box must affect;
		// whether its animator is active shows whether it is visible.
		App.Data.MeshAnimation animation = level.getEntities(1)[0].GetComponentById<App.Data.MeshAnimation>(App.Data.MeshAnimation.TypeId);
		NICheckbox hide = Panel("LayersButton", "EditorLayersWindow").getChildByName<NICheckbox>("layer1HideCheck");
		Assert.True(animation.Animator.isActive());

		// The second click shows the layer again, leaving the editor as it was found.
		Game.Click(hide);
		Assert.False(animation.Animator.isActive());
		Game.Click(hide);
		Assert.True(animation.Animator.isActive());
		Assert.Empty(Globals.Errors.getAllExceptions());
	}

	[Fact]
	public void TheXSpinInThePropertiesPanelMovesTheSelectedObjectAndTagsTypedThereGoOnItAndIntoTheSavedLevel()
	{
		LevelEditor editor = OpenEditor();
		UIWindowBase properties = Panel("PropertiesButton", "EditorPropertiesWindow");
		// The click at world point (0, 2, 0) must select exactly one object.
		Game.ClickAt(new Vector3(0f, 2f, 0f));
		Assert.Equal(1, editor.GetSelectedCount());
		Game.Frames(2);

		// the up arrow of the X position's spin moves the object by the spin's step
		Events.TransformController selected = editor.GetSingleSelected().GetComponentById<Events.TransformController>(Events.TransformController.TypeId);
		// Both the controller's x and the drawn transform's x are noted, because the spin's up
		// arrow must move each of them by a step of 1.
		float x = selected.PositionX;
		float shown = selected.BaseObject.transform.position.x;
		Game.Click(properties.getChildByName<NISpinControl>("PositionXSpin").getChildByName<NIButton>("SpinUpButton"));
		Assert.Equal(x + 1f, selected.PositionX, 3);
		Assert.Equal(shown + 1f, selected.BaseObject.transform.position.x, 2);

		// Typed tags go into the object's label and appear in the text from Objects() as a tags
		// entry.
		Game.Type(properties.getChildByName<InputFieldObject>("TagsInputField"), "mine,gold");
		Assert.Equal("mine,gold", editor.GetSingleSelected().GetComponentById<Events.LabelData>(Events.LabelData.TypeId).Label);
		Assert.Contains("\"tags\":\"mine,gold\"", Objects());
		Assert.Empty(Globals.Errors.getAllExceptions());
	}

	[Fact]
	public void TheMeshAnimatorPanelsHueSpinTintsTheSelectedObjectAndANameTypedInTheFocusedNameFieldNamesItForTheScripts()
	{
		LevelEditor editor = OpenEditor();
		UIWindowBase properties = Panel("PropertiesButton", "EditorPropertiesWindow");
		Game.ClickAt(new Vector3(0f, 2f, 0f));
		Assert.Equal(1, editor.GetSelectedCount());
		// a second after the panel's fields come, each has taken the focus once
		Game.Frames(70);

		// the up arrow of the mesh animator panel's hue spin raises the spin's value and the selected object's hue
		ni.animation.mesh.MeshAnimator animator = editor.GetSingleSelected().GetComponentById<App.Data.MeshAnimation>(App.Data.MeshAnimation.TypeId).Animator;
		// The hue spin lives in the mesh animator panel, which is found by its object's name.
		NISpinControl hue = GameObject.Find("MeshAnimatorComp.").GetComponent<UIWindowBaseObject>().getChildByName<NISpinControl>("HueSpinControl");
		float value = hue.getValue();
		float shown = animator.RendererHolder.getHSBA().x;
		Game.Click(hue.getChildByName<NIButton>("SpinUpButton"));
		Assert.True(hue.getValue() > value);
		// After the click the animator's hue equals the spin's new value to three decimals and
		// differs from its value before.
		Assert.Equal(hue.getValue(), animator.RendererHolder.getHSBA().x, 3);
		Assert.NotEqual(shown, animator.RendererHolder.getHSBA().x);

		// a click focuses the name field, where the name is typed
		TMPro.TMP_InputField field = properties.getChildByName<InputFieldObject>("NameInputField").transform.Find("Canvas").Find("InputField").GetComponent<TMPro.TMP_InputField>();
		// The field's click point comes from its RectTransform through Game.UIPoint.
		Game.ClickAt(Game.UIPoint((RectTransform)field.transform));
		Assert.True(field.isFocused);
		// The name is typed with a trailing space, yet the scripts' lookup by goldMine must find
		// the selected object.
		Game.Type(properties.getChildByName<InputFieldObject>("NameInputField"), "goldMine ");
		Assert.Same(editor.GetSingleSelected(), App.Data.NameBinding.GetFirstEntityByName(ni.utils.str.Str.create("goldMine")));
		// a click on the arrow ends the edit
		Game.Click(hue.getChildByName<NIButton>("SpinUpButton"));
		Assert.Empty(Globals.Errors.getAllExceptions());
	}

	[Fact]
	public void AGlobalScaleSetInTheGlobalsWindowScalesTheSelectedObjectsType()
	{
		LevelEditor editor = OpenEditor();
		Panel("GlobalsButton", "EditorGlobalsWindow");
		Game.ClickAt(new Vector3(0f, 2f, 0f));
		Assert.Equal(1, editor.GetSelectedCount());
		Game.Frames(2);
		Events.TransformController selected = editor.GetSingleSelected().GetComponentById<Events.TransformController>(Events.TransformController.TypeId);
		float scale = selected.GetScaleX();

		UIWindowBaseObject globals = GameObject.Find("TransformPanelGlobals").GetComponent<UIWindowBaseObject>();
		Game.Click(globals.getChildByName<NISpinControl>("ScaleXSpin").getChildByName<NIButton>("SpinUpButton"));
		// The up arrow of the global scale spin doubles the object's x scale, for example from 1
		// to 2.
		Assert.Equal(scale * 2f, selected.GetScaleX(), 3);
		Assert.Empty(Globals.Errors.getAllExceptions());
	}

	[Fact]
	public void InsertAddsADotToTheSelectedObjectAndThePropertiesPanelListsItAsSelected()
	{
		LevelEditor editor = OpenEditor();
		UIWindowBase properties = Panel("PropertiesButton", "EditorPropertiesWindow");
		Game.ClickAt(new Vector3(0f, 2f, 0f));
		Assert.Equal(1, editor.GetSelectedCount());
		// a second after the panel's fields come (each takes the focus then), a click in the tags field focuses it, and a click
		// on a spin's arrow ends its edit, so that Insert goes to the editor again
		Game.Frames(70);
		Game.ClickAt(Game.UIPoint((RectTransform)properties.getChildByName<InputFieldObject>("TagsInputField").transform.Find("Canvas").Find("InputField")));
		Game.Click(properties.getChildByName<NISpinControl>("PositionXSpin").getChildByName<NIButton>("SpinUpButton"));
		App.Data.DotRegistry dots = editor.GetSingleSelected().GetComponentById<App.Data.DotRegistry>(App.Data.DotRegistry.TypeId);
		// AddDots fills the empty list it is given with the object's dots, so its count is the
		// number of dots so far.
		int count = dots.AddDots(new System.Collections.Generic.List<ni.game.spots.Dot>()).Count;

		Game.Press(KeyCode.Insert);
		Game.Frames(2);
		System.Collections.Generic.List<ni.game.spots.Dot> added = dots.AddDots(new System.Collections.Generic.List<ni.game.spots.Dot>());
		Assert.Equal(count + 1, added.Count);
		// The new dot comes last, at index count, and becomes the editor's selected dot.
		Assert.Same(added[count], editor.selectedDot);
		NIDropDownList list = properties.getChildByName<NIDropDownList>("DotsList");
		// The list's index runs one ahead of the dot's: with two dots before, the new dot sits at
		// 2 and the list shows item 3.
		Assert.Equal(count + 1, list.getSelectedItemIndex());
		Assert.Empty(Globals.Errors.getAllExceptions());
	}

	[Fact]
	public void InsertMakesASpotForTheNewDotOnTheSelectedObjectAndShowsIt()
	{
		LevelEditor editor = OpenEditor();
		Game.ClickAt(new Vector3(0f, 2f, 0f));
		Assert.Equal(1, editor.GetSelectedCount());
		int count = editor.GetSpots().Count();

		Game.Press(KeyCode.Insert);
		Game.Frames(2);
		ni.game.spots.Dot dot = editor.selectedDot;
		// Insert adds one spot for the new dot, active and placed at the dot's x and y in local
		// space.
		Spot spot = editor.FindSpotForDot(dot);
		Assert.NotNull(spot);
		Assert.Equal(count + 1, editor.GetSpots().Count());
		Assert.True(spot.isActive());
		Assert.Equal(dot.myPosition.x, spot.transform.localPosition.x, 3);
		Assert.Equal(dot.myPosition.y, spot.transform.localPosition.y, 3);
		Assert.Empty(Globals.Errors.getAllExceptions());
	}
	[Fact]
	public void DraggingTheSelectedObjectWithTheMouseMovesIt()
	{
		LevelEditor editor = OpenEditor();
		Game.ClickAt(new Vector3(0f, 2f, 0f));
		Assert.Equal(1, editor.GetSelectedCount());
		Events.TransformController selected = editor.GetSingleSelected().GetComponentById<Events.TransformController>(Events.TransformController.TypeId);
		float x = selected.PositionX;
		float y = selected.PositionY;

		// the drag begins on the mouse's second step; the object follows the rest of its way
		Game.Drag(new Vector3(0f, 2f, 0f), new Vector3(1f, 1.5f, 0f));
		// The object gets half of the mouse's way: 1 in x gives 0.5, and -0.5 in y gives -0.25.
		Assert.Equal(x + 0.5f, selected.PositionX, 2);
		Assert.Equal(y - 0.25f, selected.PositionY, 2);
		Assert.Empty(Globals.Errors.getAllExceptions());
	}

	[Fact]
	public void DraggingADotsSpotMovesTheDotAndNotTheObject()
	{
		LevelEditor editor = OpenEditor();
		Game.ClickAt(new Vector3(0f, 2f, 0f));
		Game.Press(KeyCode.Insert);
		Game.Frames(2);
		Events.TransformController selected = editor.GetSingleSelected().GetComponentById<Events.TransformController>(Events.TransformController.TypeId);
		float x = selected.PositionX;
		ni.game.spots.Dot dot = editor.selectedDot;
		Spot spot = editor.FindSpotForDot(dot);
		Vector3 from = spot.transform.position;
		float dotX = dot.myPosition.x;

		// The drag starts at the spot's world position, so it takes the spot and not the object.
		Game.Drag(from, from + new Vector3(0.5f, 0f, 0f));
		Assert.Equal(x, selected.PositionX, 3);
		// Part of the mouse's 0.5 is spent before the drag begins, so the dot moves by 0.2 to 0.5,
		// and the spot stays at the dot's position.
		Assert.InRange(dot.myPosition.x, dotX + 0.2f, dotX + 0.5f);
		Assert.Equal(spot.transform.localPosition.x, dot.myPosition.x, 3);
		Assert.Empty(Globals.Errors.getAllExceptions());
	}
}
