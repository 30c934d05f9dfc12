/*
 * Edits the scale and angle shared by all entities of one serializer object type. BindGlobals
 * stores that type and wires three spins. A change to a spin rescales or rotates every matching
 * entity in the level by the ratio or difference from the old shared value, then stores the new
 * shared value. UpdateFolding divides those shared factors back out of the entities and resets the
 * shared data. apply and SaveAndRefresh persist the shared data through
 * TransformController.SaveTransformData.
 */
using System.Collections.Generic;
using App.Caching;
using App.Collections;
using App.Data;
using AppGlobals;
using EditorPanels;
using Events;
using ni.animation.mesh;
using UnityEngine;
using ni.game.based;
using ni.game.based.ui;
using ni.ui;
using ni.utils;
using ni.utils.str;
using Entity = App.Caching.Entity;

namespace App.Editor.Panels
{
	public class TransformGlobalsPanel : FoldablePanel
	{
		private static readonly Str TRANSFORM_PANEL_GLOBALS_WINDOW_FILE = Str.create("Data/Windows/EditorTransformGlobalProperties");
		
		
		private NISpinControl scaleXSpin;
		private NISpinControl scaleYSpin;
		private NISpinControl angleSpin;
		
		private Str objectsType;
		
		
		protected override void onCreated()
		{
			componentName = "TransformPanelGlobals";
			panel = Globals.Windows.createAsControl<UIWindowBaseObject>(componentName);
			panel.loadFromFile(TRANSFORM_PANEL_GLOBALS_WINDOW_FILE);
			addChild(panel, new Vector3(), false);
			
			base.onCreated();
			
			scaleXSpin = getChildByName<NISpinControl>("ScaleXSpin");
			scaleYSpin = getChildByName<NISpinControl>("ScaleYSpin");
			angleSpin = getChildByName<NISpinControl>("AngleSpin");
		}
		
		
		public delegate void EntityTransformAction(TransformController transform);
		
		/// <summary>
		/// Walks every layer of the current level when that level is an EELevelObject. For each
		/// entity whose SerializerReference object type equals objectType, it passes the entity's
		/// TransformController to the delegate. With a null delegate the walk changes nothing.
		/// </summary>
		public void applyToEntities(Str objectType, EntityTransformAction transformDataDelegate)
		{
			EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
			if (levelObject != null)
			{
				for (int layer = 0; layer < GameSettings.LayersNumber(); ++layer) 
				{
					List<Events.Entity> entities = levelObject.getEntities(layer);
					for (int i = 0; i < entities.Count; ++i) 
					{
						Entity e = (Entity)(entities[i]);
						if (e.HasComponentById(SerializerReference.TypeId))
						{
							if (objectType == e.GetComponentById<SerializerReference>(SerializerReference.TypeId).Serializer.getObjectType()) 
							{
								TransformController transformModifier = e.GetComponentById<TransformController>(TransformController.TypeId);
								if (transformDataDelegate != null) 
								{
									transformDataDelegate(transformModifier);
								}
							}
						}
					}
				}
			}
		}
		
		public override void apply()
		{
			TransformController.SaveTransformData();
		}
		
		public void BindGlobals(Str type, TransformController transform)
		{
			if (base.UpdateFolding())
			{
				return;
			}
			
			objectsType = type;
			
			TransformData transformData = TransformController.GetOrCreateTransformData(objectsType);
			
			scaleXSpin.setValue(transformData.ScaleX, false);
			// The new value is applied as a ratio before the shared value is overwritten. For
			// example, entity scale 3 with old shared 1.5 and new 2 gives 3 × 2 / 1.5 = 4. Storing
			// the new value first would make that ratio 1.
			scaleXSpin.setOnValueChangeDelegate(delegate(float scaleX) 
			{
				applyToEntities(objectsType, delegate(TransformController tr) 
				{
					tr.SetScaleX((scaleX*tr.GetScaleX())/transformData.ScaleX);
				});	
				
				transformData.ScaleX = scaleX;
			});
			
			
			scaleYSpin.setValue(transformData.ScaleY, false);
			scaleYSpin.setOnValueChangeDelegate(delegate(float scaleY) 
			{
				applyToEntities(objectsType, delegate(TransformController tr) 
				{
					tr.SetScaleY((scaleY*tr.GetScaleY())/transformData.ScaleY);
				});
				
				transformData.ScaleY = scaleY;
			});
			
			
			angleSpin.setValue(transformData.Angle, true);
			angleSpin.setOnValueUpdateDelegate(delegate(float angle) 
			{
				// Only the difference from the old shared angle is added to each entity; for
				// example, going from 10 to 30 adds 20 to every Z rotation.
				angle = TransformController.NormalizeAngle(angle);
				float diff = angle - transformData.Angle;
				
				applyToEntities(objectsType, delegate(TransformController tr) 
				{
					tr.SetZRotation(tr.GetZRotation() + diff);
				});
				
				transformData.Angle = angle;
				angleSpin.setValue(angle, false);
				
				return angle;
			});
		}
		
		public new void UpdateFolding()
		{
			updateOriginalValues();
			TransformData transformData = TransformController.GetOrCreateTransformData(objectsType);
			transformData.Reset();
		}
		
		public void SaveAndRefresh()
		{
			UpdateFolding();
			TransformController.SaveTransformData();
		}
		
		
		/// <summary>
		/// Removes the shared factors from every matching entity: scales are divided by the shared
		/// scales and the shared angle is subtracted, so scale 4 with a shared scale of 2 becomes
		/// 2. UpdateFolding calls Reset on the shared data only after this step.
		/// </summary>
		private void updateOriginalValues()
		{
			TransformData transformData = TransformController.GetOrCreateTransformData(objectsType);
			
			applyToEntities(objectsType, delegate(TransformController tr) 
			{
				tr.SetScaleX(tr.GetScaleX() / transformData.ScaleX);
			});
			
			applyToEntities(objectsType, delegate(TransformController tr) 
			{
				tr.SetScaleY(tr.GetScaleY() / transformData.ScaleY);
			});
			
			applyToEntities(objectsType, delegate(TransformController tr) 
			{
				tr.SetZRotation(tr.GetZRotation() - transformData.Angle);
			});
		}
	}
}
