/*
 * Editor panel that moves the selected entity between level layers through a spin control. A spin
 * change sets the current layer, reassigns the entity to it, applies that layer's frozen and
 * hidden flags to the entity and then refreshes z-order. SyncFromSelection sets the spin from the
 * entity's ResetCounter value.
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
	public class EditorLayerComponent:FoldablePanel
	{
	    private NISpinControl _LayerSpinControl;
	    public EditorLayerComponent( )
	    :base(  )
	    {}

	    
	    protected  override void onCreated()
	    {	
	        componentName = "LayerComponent";
	        
	        panel = Globals.Windows.createAsControl<UIWindowBaseObject>( componentName );
	        panel.loadFromFile( window_source_file_name );
	        addChild( panel );

	        base.onCreated();


            _LayerSpinControl = getChildByName<NISpinControl>("LayerSpinControl");
            // Layers are numbered from zero, so with four layers the spin tops out at 3.
            _LayerSpinControl.setMaxValue(GameSettings.LayersNumber() - 1);
            
	        
	        _LayerSpinControl.setOnValueChangeDelegate( onSpinChange_LayerComponent  );
	    }

	    private static readonly Str window_source_file_name = Str.create( "Data/windows/EditorLayerComponentPanel" );

	    private static void onSpinChange_LayerComponent( float value )
	    {
            // The cast truncates toward zero, so a spin value of 2.7 becomes layer 2.
            int layer_int = (int)value;

	        var level_node = CheatController.GetKeyCheats().GetSingleSelected();

            CheatController.GetKeyCheats().SetCurrentLayer( layer_int, updateUI:true );

            var le = ni.game.based.LevelObject.getLevelObject() as ni.game.based.EELevelObject;
            le.changeEntityLayer( layer_int, level_node );
            
            // Frozen and hidden states follow the target layer, so an entity moved onto a hidden
            // layer becomes hidden too.
            CheatController.GetKeyCheats().SetEntityFrozen(level_node, CheatController.GetKeyCheats().IsLayerFrozen(layer_int));

            CheatController.GetKeyCheats().SetEntityHidden( level_node, CheatController.GetKeyCheats().IsLayerHidden(layer_int) );

            le.updateZOrder();
	    }

	    public bool SyncFromSelection(Entity node)
	    {
	        if (UpdateFolding())
	            return true;
		
			// Returns true only if the entity has a ResetCounter, whose Value is shown as the
			// layer.
			ResetCounter scriptC = node.GetComponentById<ResetCounter>( ResetCounter.TypeId );
			if(scriptC!=null) {
				_LayerSpinControl.setValue( scriptC.Value , false);
				return true;
			}

	        return false;
	    }


	}
}
