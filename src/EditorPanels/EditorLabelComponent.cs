/*
 * Editor panel that shows and edits the X and Y scale of the selected entity's GroupMembership
 * component. onCreated loads the panel layout and binds two spin controls to static handlers,
 * which write each change to whichever entity is singly selected at that moment. SyncFromSelection
 * works the other way, copying the component's scale into the spins.
 */
using System.IO;
using UnityEngine;
using ni;
using ni.ui;
using AppGlobals;
using EditorFactories;
using App.Caching;
using App.Collections;
using App.Data;
using ni.utils;
using ni.utils.str;

using ni.game;
using ni.game.based.ui;

namespace EditorPanels
{
	public class EditorLabelComponent:FoldablePanel
	{
		public EditorLabelComponent(  )
		:base(  )
		{}

		
		protected  override void onCreated()
		{
            componentName = "LabelComponent";

		    // The layout must be loaded and added as a child before the spins can be looked up by
		    // name below.
		    panel = Globals.Windows.createAsControl<UIWindowBaseObject>( componentName );
		    panel.loadFromFile( window_source_file_name );
		    addChild( panel );

            base.onCreated();

            _ScaleXSpin = getChildByName<NISpinControl>("ScaleXSpin");
            _ScaleXSpin.setOnValueChangeDelegate(onSpinChange_ScaleX);

            _ScaleYSpin = getChildByName<NISpinControl>("ScaleYSpin");
            _ScaleYSpin.setOnValueChangeDelegate(onSpinChange_ScaleY);
		}

	    private static readonly Str window_source_file_name = Str.create( "Data/windows/EditorLabelComponentPanel" );

        private static void onSpinChange_ScaleX(float value)
        {
            // The selection is read again on every change rather than cached, so edits go to the
            // entity selected when the spin moves, and an entity without a GroupMembership is left
            // unchanged.
            var level_node = CheatController.GetKeyCheats().GetSingleSelected();
            var scriptC = level_node.GetComponentById<GroupMembership>(GroupMembership.TypeId);
            if (scriptC != null)
            {
                scriptC.SetScaleX(value);
            }
        }

        private static void onSpinChange_ScaleY(float value)
        {
            var level_node = CheatController.GetKeyCheats().GetSingleSelected();
            var scriptC = level_node.GetComponentById<GroupMembership>(GroupMembership.TypeId);
            if (scriptC != null)
            {
                scriptC.SetScaleY(value);
            }
        }

		private NISpinControl _ScaleXSpin;
        private NISpinControl _ScaleYSpin;

	    public bool SyncFromSelection(Entity node)
	    {
	        // When UpdateFolding reports true, this returns true at once without reading the
	        // component.
	        if (UpdateFolding())
	            return true;

			GroupMembership scriptC = node.GetComponentById<GroupMembership>(GroupMembership.TypeId);
			if(scriptC!=null) {
				_ScaleXSpin.setValue(scriptC.GetScaleX(), false );
				_ScaleYSpin.setValue(scriptC.GetScaleY(), false );
				
				// The result is true only when the entity has a GroupMembership, and the Changed
				// callback fires after the spins are updated, if one is set.
				if(scriptC.Changed!=null)
					scriptC.Changed();
				return true;
			}

	        return false;
	    }

		
	}
}
