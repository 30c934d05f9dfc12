using AnimationEditor;
using AppGlobals;
using ni.game.based;
using ni.game.based.ui;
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
		App.Data.MeshAnimation animation = level.getEntities(1)[0].GetComponentById<App.Data.MeshAnimation>(App.Data.MeshAnimation.TypeId);
		NICheckbox hide = Panel("LayersButton", "EditorLayersWindow").getChildByName<NICheckbox>("layer1HideCheck");
		Assert.True(animation.Animator.isActive());

		Game.Click(hide);
		Assert.False(animation.Animator.isActive());
		Game.Click(hide);
		Assert.True(animation.Animator.isActive());
		Assert.Empty(Globals.Errors.getAllExceptions());
	}
}
