/*
 * Builds a foldable editor panel from a window file that holds one text field for showing and
 * editing the Label of a LabelData component. ShowTags fills the field from the passed entity's
 * label when the single-selected entity has LabelData. Each edit in the field is written back to
 * the LabelData of whichever entity is single-selected through CheatController at that moment.
 */
using AppGlobals;
using EditorFactories;
using EditorPanels;
using Events;
using UnityEngine;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;
using Entity = App.Caching.Entity;

namespace App.Editor.Panels
{
	public class TagsPanel : FoldablePanel
	{
		private static readonly Str TAGS_WINDOW_FILE = Str.create("Data/Windows/EditorTagsPanel");
		
		
		InputFieldObject tagsInputField;
		
		protected override void onCreated() 
		{
			componentName = "TagsComponent";
			panel = Globals.Windows.createAsControl<UIWindowBaseObject>(componentName);
			panel.loadFromFile(TAGS_WINDOW_FILE);
			addChild(panel, new Vector3(), false);
			
			base.onCreated();
			
			
			tagsInputField = getChildByName<InputFieldObject>("TagsInputField");
			tagsInputField.setOnValueChangedDelegate(OnTagsChanged);
		}
		
		
		/// <summary>
		/// Returns true in two cases: when the base UpdateFolding reports true, which leaves the
		/// field untouched, and when the selected entity has LabelData. It returns false otherwise.
		/// </summary>
		public bool ShowTags(Entity entity)
		{
			if (UpdateFolding())
			{
				return true;
			}
			
			LabelData tagsComponent = CheatController.GetKeyCheats().GetSingleSelected().GetComponentById<LabelData>(LabelData.TypeId);
			if (tagsComponent != null)
			{	
				tagsInputField.setText(entity.GetComponentById<LabelData>(LabelData.TypeId).Label);
				return true;
			}
			
			return false;
		}
		
		
		/// <summary>
		/// Runs on every edit of the field; when nothing is selected, or the selection has no
		/// LabelData, the edit is ignored.
		/// </summary>
		private void OnTagsChanged()
		{
			Entity entity = CheatController.GetKeyCheats().GetSingleSelected();
			if (entity != null && entity.HasComponentById(LabelData.TypeId)) 
			{
				entity.GetComponentById<LabelData>(LabelData.TypeId).Label = tagsInputField.getText();
			}
		}
	}
}
