using System;
using System.IO;
using AnimationEditor;
using App.Editor.Panels;
using AppGlobals;
using EditorFactories;
using EditorPanels;
using ni.animation;
using ni.animation.mesh;
using ni.game.based;
using ni.game.based.ui;
using ni.ui;
using ni.ui.std;
using ni.utils.str;
using UnityEngine;
using Xunit;
using TransformController = Events.TransformController;

[Collection("Game")]
public class MeshAnimatorEditorTests
{
	private const string EditorConfigFile = "Assets/Resources/Common/Config/levelEditorConfig.txt";

	/// <summary>
	/// The config as it was before the test; it is written back at the test's end because using the
	/// editor changes it.
	/// </summary>
	private static string myEditorConfig;

	// Opens the editor with its key over a level (its exit goes back to the state before) and chooses the category
	// "maeditor" in the toolbar's categories list.
	public static MeshAnimatorEditorWindow OpenEditor()
	{
		Cheats.PlayLevel();
		// With no config file, "{}" is written back at the end.
		myEditorConfig = File.Exists(EditorConfigFile) ? File.ReadAllText(EditorConfigFile) : "{}";
		Game.Press(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.A);
		Game.Frames(5);
		MeshAnimatorEditorWindow window = CheatController.GetDebugCheats().GetEditedObject();
		ChooseInList(window.MainPanel.getChildByName<DropDownListMesh>("CategoriesDropDownList"), "maeditor");
		return window;
	}

	// Opens the list with its button and clicks the item of that name.
	public static void ChooseInList(DropDownListMesh list, string item)
	{
		Game.Click(list.getChildByName<NIButtonMesh>("ButtonShowList"));
		int index = 0;
		// An item's index in the list is the number in its button's name.
		while (list.getItem(index).String != item)
		{
			index++;
		}
		Game.Click(list.getChildByName<NIButtonMesh>("ListButton" + index));
	}

	// Clicks the sequence's item in the sequence window.
	private static void PickSequence(MeshAnimatorEditorWindow window, string name)
	{
		Game.Click(SequenceItem(window.GetSequenceWindow().transform, name).GetItemCheckbox());
		Assert.Equal(name, CheatController.GetDebugCheats().GetMeshAnimator().getCurrentSequenceName(false).String);
	}

	/// <summary>
	/// Depth first through the children: a matching DropdownItem is returned, otherwise its
	/// children are searched; null when nothing matches.
	/// </summary>
	private static DropdownItem SequenceItem(Transform parent, string name)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			DropdownItem item = parent.GetChild(i).GetComponent<DropdownItem>();
			if (item == null || item.GetItemText().String != name)
			{
				item = SequenceItem(parent.GetChild(i), name);
			}
			if (item != null)
			{
				return item;
			}
		}
		return null;
	}

	// Picks an object from the toolbar's objects list.
	public static void PickObject(MeshAnimatorEditorWindow window, string name)
	{
		PreviewDropdownList objects = window.MainPanel.getChildByName<PreviewDropdownList>("ObjectsDropDownList");
		Game.Click(objects.getChildByName<NIButton>("DropdownButton"));
		int index = 0;
		while (objects.getItem(index).String != name)
		{
			index++;
		}
		Game.Click(objects.getChildByName<NIButton>("DropdownListButton" + index));
		Game.Frames(3);
	}

	public static string Saved(MeshAnimatorEditor editor)
	{
		// The animation's serialized text, compared before the save and after the load.
		return editor.SaveAnimator("maeditorhero", null, false).Serializer.serialize();
	}

	[Fact]
	public void TheEditorPicksAnObjectEditsKeyFramesAndColoursAndSavesAnAnimationThatLoadsBackTheSame()
	{
		MeshAnimatorEditorWindow window = OpenEditor();
		MeshAnimatorEditor editor = CheatController.GetDebugCheats();
		PickObject(window, "maeditorhero");
		Assert.True(editor.HasCompositeRoot());
		Assert.Equal(new[] { "Main", "body", "head" }, editor.GetPartNames().ConvertAll(s => s.String));
		// The two sequences are walk and idle0, both picked below.
		Assert.Equal(2, editor.GetMeshAnimator().getSequences().Count());
		Assert.True(window.IsKeyFrame(0));
		PickSequence(window, "walk");
		PickSequence(window, "idle0");

		// the timeline: a click on frame 5 shows it, the key button makes it a key frame of the sequence
		Timeline(window, "Frame5");
		Timeline(window, "Key");
		Assert.True(window.IsKeyFrame(5));
		// The key button leaves frame 5 shown.
		Assert.Equal(5, editor.GetCurrentFrame());

		// a click on the body, at the screen's middle, selects it
		Events.Entity body = editor.GetPartByName(Str.create("body"));
		Game.Click(body.GetComponentById<App.Data.MeshAnimation>(App.Data.MeshAnimation.TypeId).Animator);
		Assert.True(body.GetComponentById<TransformController>(TransformController.TypeId).Enabled);

		// a click on the head selects it; an arrow moves it on this key frame
		Events.Entity head = editor.GetPartByName(Str.create("head"));
		MeshAnimator headAnimator = head.GetComponentById<App.Data.MeshAnimation>(App.Data.MeshAnimation.TypeId).Animator;
		Game.Click(headAnimator);
		TransformController headTransform = head.GetComponentById<TransformController>(TransformController.TypeId);
		Assert.True(headTransform.Enabled);
		float x = headTransform.PositionX;
		Game.Press(KeyCode.RightArrow);
		// As in the level editor, one arrow step moves by 0.01.
		Assert.Equal(x + 0.01f, headTransform.PositionX, 3);

		// the red spin's down arrow in the properties panel tints the object that the panel shows
		MeshAnimator shown = editor.GetSelectedPart().GetComponentById<App.Data.MeshAnimation>(App.Data.MeshAnimation.TypeId).Animator;
		BaseObject properties = GameObject.Find("Data_Windows_MAEditorComponents_MeshAnimatorEditorPropertiesWindow").GetComponent<BaseObject>();
		float red = shown.RendererHolder.getRGBT().x;
		Game.Click(properties.getChildByName<NISpinControl>("RedSpinControl").getChildByName<NIButton>("SpinDownButton"));
		Assert.True(shown.RendererHolder.getRGBT().x < red);

		// the colour picker from the properties panel's button: a colour typed in its field tints the object that the panel shows
		Game.Click(properties.getChildByName<NIButton>("ColorPickerButton"));
		Transform picker = ColorPicker();
		// Setting the text takes the place of typing; red FF and green 00 give channels of 1 and
		// 0.
		picker.Find("ColorField").GetComponent<UnityEngine.UI.InputField>().text = "#FF000080";
		Assert.Equal(1f, shown.RendererHolder.getRGBT().x);
		Assert.Equal(0f, shown.RendererHolder.getRGBT().y);
		// a click on its colour image closes it
		Game.ClickAt(Game.UIPoint((RectTransform)picker.Find("TitleContainer").Find("ColorImage")));
		Assert.Null(ColorPicker());
		// the parts list selects the body
		DropDownListMesh parts = properties.getChildByName<DropDownListMesh>("SequencePartsList");
		ChooseInList(parts, "body");
		Assert.Equal("body", parts.getSelectedItem().String);
		Assert.True(body.GetComponentById<TransformController>(TransformController.TypeId).Enabled);
		// Choosing the body in the list moves the selection off the head, whose transform turns
		// off.
		Assert.False(headTransform.Enabled);

		// back on frame 0, saved to its file with the save button and loaded again as the switch to an object does, the animation is the same
		Timeline(window, "Frame0");
		string before = Saved(editor);
		Game.Click(window.MainPanel.SaveButton);
		Assert.True(File.Exists(MeshAnimatorEditor.GetCustomAnimationPath("maeditorhero")));
		editor.LoadAnimator(Str.create("maeditorhero"));
		Assert.Equal(before, Saved(editor));
		// The key frame made on frame 5 is in the saved text.
		Assert.Contains("\"frame\": 5", before);

		// the new sequence button makes a sequence each time
		foreach (string name in new[] { "run", "jump" })
		{
			Game.Type(window.GetSequenceWindow().NewSequenceNameField, name);
			Game.Click(window.GetSequenceWindow().getChildByName<NIButtonMesh>("NewSequenceButton"));
		}
		// The two sequences made here join the two that were loaded: 4.
		Assert.Equal(4, editor.GetMeshAnimator().getSequences().Count());
		Assert.Empty(Globals.Errors.getAllExceptions());
		// the exit button asks whether to save; its action button saves and closes the editor
		Game.Click(window.MainPanel.ExitButton);
		Game.FramesUntil(() => GameObject.Find("Data_Windows_confirmationWindow") != null);
		// its opening tween takes half a second
		Game.Frames(40);
		Game.Click(GameObject.Find("Data_Windows_confirmationWindow").GetComponent<ConfirmationWindowMesh>().getChildByName<NIButtonMesh>("Action_button"));
		// Removes the files that the saves wrote; the path is under the current directory, which
		// the boot set to Home.
		Directory.Delete("Assets/Resources/Common/Animation", true);
		Game.FramesUntil(() => Game.TopWindow<hermes.ui.MainMenuWindow>() != null);
		// The debug cheats object is gone once the editor has closed.
		Assert.Null(CheatController.GetDebugCheats());
		// the editors' config (window places, last category) goes back as the level editor's tests left it
		File.WriteAllText(EditorConfigFile, myEditorConfig);
		EditorConfig.Load();
	}

	// The colour picker's window on the UI canvas, if one is open.
	private static Transform ColorPicker()
	{
		// The picker is a child of one of the canvas's children and is known by its ColorField
		// child; only two levels are searched.
		Transform canvas = UIHelper.getOrCreateCanvas().transform;
		for (int i = 0; i < canvas.childCount; i++)
		{
			Transform prefab = canvas.GetChild(i);
			for (int j = 0; j < prefab.childCount; j++)
			{
				if (prefab.GetChild(j).Find("ColorField") != null)
				{
					return prefab.GetChild(j);
				}
			}
		}
		return null;
	}

	public static void Timeline(MeshAnimatorEditorWindow window, string name)
	{
		// Transform.Find looks among direct children only, so a name the panel lacks is looked for
		// under the grid.
		Transform found = window.TimelinePanel.gameObject.transform.Find(name);
		if (found == null)
		{
			found = window.TimelinePanel.getTimelineGrid().gameObject.transform.Find(name);
		}
		Game.ClickAt(Game.UIPoint((RectTransform)found));
		Game.Frames(2);
	}

	// A composite as the editor saves it, with one sequence and the given parts.
	private static AnimatorObjectSerializer Composite(string baseName, params AnimatorPartSerializer[] parts)
	{
		AnimatorObjectSerializer composite = new AnimatorObjectSerializer("maeditorbroken", "maeditor", true);
		AnimatorSequenceSerializer sequence = new AnimatorSequenceSerializer("idle0", 30);
		AnimatorFrameSerializer frame = new AnimatorFrameSerializer();
		frame.W = 1f;
		frame.H = 1f;
		frame.CU = 1f;
		frame.CV = 1f;
		sequence.addFrame(frame);
		composite.addSequence(sequence);
		if (baseName != null)
		{
			// Without a base name the composite has no "base" entry at all.
			composite.Serializer.add("base", baseName);
		}
		foreach (AnimatorPartSerializer part in parts)
		{
			composite.addPart(part);
		}
		return composite;
	}

	[Fact]
	public void ASavedCompositeWhosePartNoAtlasHoldsLoadsWithAnErrorAnimatorInItsPlace()
	{
		Cheats.Boot();
		Globals.Errors.clearExceptions();
		AnimatorObjectSerializer composite = Composite(null, new AnimatorPartSerializer("mabody", "body", PartTypeEnum.normal), new AnimatorPartSerializer("nosuchanimator", "ghost", PartTypeEnum.shadow));

		MeshAnimator animator = AnimatorRegistry.createFromJson(composite.Serializer, false, Str.create("maeditorbroken"));

		// A part whose animator exists loads under its own name.
		Assert.Equal("mabody", animator.getPart(Str.create("body")).getName().String);
		MeshAnimator ghost = animator.getPart(Str.create("ghost"));
		Assert.Equal("nosuchanimator", ghost.getName().String);
		// The missing animator's part still loads under its own name, with a material named "Error
		// - " plus that name.
		Assert.Equal("Error - nosuchanimator", ghost.GetComponent<MeshRenderer>().sharedMaterial.name);
		// A shadow-type part becomes the composite's shadow, error animator or not.
		Assert.Same(ghost, animator.getShadow());
		animator.destroy();
	}

	[Fact]
	public void ACompositeWhoseBasePartHasNoBaseJsonTakesAnErrorAnimatorForIt()
	{
		Cheats.Boot();
		// The composite's only part is the composite itself; with "mabody" as its base it still
		// gets an error animator rather than none.
		AnimatorObjectSerializer composite = Composite("mabody", new AnimatorPartSerializer("maeditorbroken", "self", PartTypeEnum.normal));

		MeshAnimator animator = AnimatorRegistry.createFromJson(composite.Serializer, false, Str.create("maeditorbroken"));

		MeshAnimator self = animator.getPart(Str.create("self"));
		Assert.NotNull(self);
		Assert.Equal("maeditorbroken", self.getName().String);
		Assert.Equal("Error - maeditorbroken", self.GetComponent<MeshRenderer>().sharedMaterial.name);
		animator.destroy();
	}
}
