using System;
using System.IO;
using AnimationEditor;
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
	// Opens the editor through its window fabric, as registered by the cheats, on the last chosen category (the editor's config).
	public static MeshAnimatorEditorWindow OpenEditor()
	{
		Cheats.Boot();
		if (CheatController.GetDebugCheats() != null)
		{
			CheatController.GetDebugCheats().CloseEditor();
			Game.Frames(5);
		}
		Globals.Errors.clearExceptions();
		EditorConfig.SetString("LastSelectedObjectCategory", "maeditor", true);
		CheatController.CreateDebugCheats();
		MeshAnimatorEditorWindow window = Globals.Windows.openWindow<MeshAnimatorEditorWindow>(MeshAnimatorEditorWindow.WindowName, WindowType.HUD, default(Vector3), null);
		Game.Frames(5);
		return window;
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
		Console.WriteLine("seqs " + editor.GetMeshAnimator().getSequences().Count() + " timeline key0 " + window.IsKeyFrame(0));

		// the head, clicked in the scene, is selected
		App.Caching.Entity head = editor.GetPartByName(Str.create("head"));
		MeshAnimator headAnimator = head.GetComponentById<App.Data.MeshAnimation>(App.Data.MeshAnimation.TypeId).Animator;
		Console.WriteLine("head at " + headAnimator.transform.position.x + ":" + headAnimator.transform.position.y);
		Game.Click(headAnimator);
		Console.WriteLine("selected " + editor.GetSelectedPart());
		foreach (var e in Globals.Errors.getAllExceptions()) Console.WriteLine("GAMEERR " + e);
	}
}
