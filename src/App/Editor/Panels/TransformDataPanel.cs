/*
 * Edits one entity's transform in the editor through spin controls and flip and center buttons.
 * BindEntity caches the entity's TransformController and fetches the shared per-type TransformData
 * for the entity's serializer object type. It wires each control so the panel shows scale and
 * angle relative to that shared data, while writes go back to the entity in absolute form. Every
 * edit fires an EditorEvent. OnFoldChanged toggles whether the controls can be edited, and the
 * hiding UpdateFolding refreshes only the position spins from the cached controller.
 */
using ni.animation.mesh;
using ni.game.based.ui;
using ni.ui;
using ni.utils;
using ni.utils.str;
using App.Caching;
using App.Data;
using AppGlobals;
using EditorFactories;
using EditorPanels;
using Events;
using Entity = App.Caching.Entity;

namespace App.Editor.Panels
{
	public class TransformDataPanel : FoldablePanel
	{
		private static readonly ni.utils.str.Str TRANSFORM_COMPONENT_WINDOW_FILE = ni.utils.str.Str.create("Data/windows/EditorTransformPropertiesPanel");
		
		
		private ni.game.based.ui.NISpinControl positionXSpin;
		private ni.game.based.ui.NISpinControl positionYSpin;
		private ni.game.based.ui.NISpinControl scaleXSpin;
		private ni.game.based.ui.NISpinControl scaleYSpin;
		private ni.game.based.ui.NISpinControl xyAngleSpin;
		private ni.game.based.ui.NISpinControl xzAngleSpin;
		private ni.game.based.ui.NIButton flipXButton;
		private ni.game.based.ui.NIButton flipYButton;
		private ni.game.based.ui.NIButton centerButton;
		
		/// <summary>
		/// Controller of the last entity bound successfully. The control delegates and
		/// UpdateFolding read it through this field when they run, so a later BindEntity redirects
		/// all of them.
		/// </summary>
		private TransformController transformData;
		
		
		protected override void onCreated()
		{
			componentName = "TransformDataComp.";
			panel = Globals.Windows.createAsControl<ni.ui.UIWindowBaseObject>(componentName);
			panel.loadFromFile(TRANSFORM_COMPONENT_WINDOW_FILE);
			addChild(panel, new UnityEngine.Vector3(), false);
			
			base.onCreated();
			
			positionXSpin = getChildByName<ni.game.based.ui.NISpinControl>("PositionXSpin");
			positionYSpin = getChildByName<ni.game.based.ui.NISpinControl>("PositionYSpin");
			scaleXSpin = getChildByName<ni.game.based.ui.NISpinControl>("ScaleXSpin");
			scaleYSpin = getChildByName<ni.game.based.ui.NISpinControl>("ScaleYSpin");
			xyAngleSpin = getChildByName<ni.game.based.ui.NISpinControl>("XYAngleSpin");
			xzAngleSpin = getChildByName<ni.game.based.ui.NISpinControl>("XZAngleSpin");
			
			flipXButton = getChildByName<ni.game.based.ui.NIButton>("FlipXButton");
			flipYButton = getChildByName<ni.game.based.ui.NIButton>("FlipYButton");
			centerButton = getChildByName<ni.game.based.ui.NIButton>("CenterButton");
		}
		
		
		/// <summary>
		/// A lock_flag of true makes all six spins read-only and disables the three buttons; false
		/// restores them.
		/// </summary>
		public override void OnFoldChanged(bool lock_flag)
		{
			base.OnFoldChanged(lock_flag);
			
			positionXSpin.setReadOnly(lock_flag);
			positionYSpin.setReadOnly(lock_flag);
			scaleXSpin.setReadOnly(lock_flag);
			scaleYSpin.setReadOnly(lock_flag);
			xyAngleSpin.setReadOnly(lock_flag);
			xzAngleSpin.setReadOnly(lock_flag);
			
			flipXButton.setEnabled(!lock_flag);
			flipYButton.setEnabled(!lock_flag);
			centerButton.setEnabled(!lock_flag);
		}
		
		
		/// <summary>
		/// Returns true without touching any control when the base UpdateFolding reports true.
		/// Otherwise it returns whether the entity has a TransformController; when it has none, the
		/// controls stay bound to the previous entity.
		/// </summary>
		public bool BindEntity(Entity entity)
		{
			if (base.UpdateFolding())
			{
				return true;
			}
			
			TransformController transformComponent = entity.GetComponentById<TransformController>(TransformController.TypeId);
			MeshAnimation animComponent = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
			
			if(transformComponent != null)
			{
				this.transformData = transformComponent;
				
				// An entity with no SerializerReference falls back to Str.Empty as its type key
				// for the shared data.
				ni.utils.str.Str type = ni.utils.str.Str.Empty;
				SerializerReference tags = entity.GetComponentById<SerializerReference>(SerializerReference.TypeId);
				if(tags != null)
				{
	 				type = tags.Serializer.getObjectType();
				}
				
				TransformData sharedTransformData = TransformController.GetOrCreateTransformData(type);
				
				positionXSpin.setValue(transformData.PositionX, true);
				positionXSpin.setOnValueChangeDelegate(delegate (float value) 
				{
					this.transformData.PositionX = value;
					Globals.Events.fireEvent<EditorEvent>(new EditorEvent());
				});
				
				positionYSpin.setValue(transformData.PositionY, true);
				positionYSpin.setOnValueChangeDelegate(delegate (float value) 
				{
					this.transformData.PositionY = value;
					Globals.Events.fireEvent<EditorEvent>(new EditorEvent());
				});
				
				// The scale spins work in units of the type's shared scale, so the spin value is
				// multiplied by sharedTransformData.ScaleX before it is set. For example, a spin
				// value of 2 with a shared scale of 1.5 sets 3. For a tiled mesh animator,
				// tiling() is called before the new scale is set.
				scaleXSpin.setOnValueChangeDelegate(delegate (float value)
				{
					float val = value * sharedTransformData.ScaleX;
					
					if (animComponent != null && animComponent.Animator.getAnimatorType() == MeshAnimator.str_meshAnimator && ((MeshAnimatorImpl)animComponent.Animator).RendererHolder.isTiled())
					{
						((MeshAnimatorImpl)animComponent.Animator).tiling();
					}
					
					this.transformData.SetScaleX(val);
					Globals.Events.fireEvent<EditorEvent>(new EditorEvent());
				});
				// The spin shows the entity's scale divided by the shared scale; for example, 3 /
				// 1.5 shows as 2.
				scaleXSpin.setValue(transformData.GetScaleX() / sharedTransformData.ScaleX, false);
				
				
				scaleYSpin.setOnValueChangeDelegate(delegate (float value)
				{
					float val = value * sharedTransformData.ScaleY;
					
					if (animComponent != null && animComponent.Animator.getAnimatorType() == MeshAnimator.str_meshAnimator && ((MeshAnimatorImpl)animComponent.Animator).RendererHolder.isTiled())
					{
						((MeshAnimatorImpl)animComponent.Animator).tiling();
					}
					
					this.transformData.SetScaleY(val);
					Globals.Events.fireEvent<EditorEvent>(new EditorEvent());
				});
				scaleYSpin.setValue(transformData.GetScaleY() / sharedTransformData.ScaleY, false);
				
				
				// The displayed XY angle is the entity's Z rotation minus the shared Angle,
				// normalized and then rounded; for example, rotation 100 with a shared Angle of 30
				// shows 70. An entered value is normalized, echoed back to the spin, and stored
				// with the shared Angle added back.
				float val1 = TransformController.NormalizeAngle(transformData.GetZRotation() - sharedTransformData.Angle);
				xyAngleSpin.setOnValueUpdateDelegate(delegate (float value)
				{
					value = TransformController.NormalizeAngle(value);
					
					xyAngleSpin.setValue(value, false);
					this.transformData.SetZRotation(value + sharedTransformData.Angle);
					Globals.Events.fireEvent<EditorEvent>(new EditorEvent());
					
					return value;
				});
				xyAngleSpin.setValue(UnityEngine.Mathf.Round(val1), true);
				
				// Uses the same scheme for the XZ spin, based on the Y rotation and the shared
				// XzAngle.
				float val2 = TransformController.NormalizeAngle(transformData.GetYRotation() - sharedTransformData.XzAngle);
				xzAngleSpin.setOnValueUpdateDelegate(delegate (float value)
				{
					value = TransformController.NormalizeAngle(value);
					
					xzAngleSpin.setValue(value, false);
					this.transformData.SetYRotation(value + sharedTransformData.XzAngle);
					Globals.Events.fireEvent<EditorEvent>(new EditorEvent());
					
					return value;
				});
				xzAngleSpin.setValue(UnityEngine.Mathf.Round(val2), true);
				
				// Listeners are cleared first, so that repeated BindEntity calls leave one handler
				// per button instead of stacking them.
				flipXButton.removeAllListeners();
				// Flipping X negates the relative X scale and mirrors both angle spins to 360
				// minus their value, so 30 becomes 330. It then rebuilds the entity's spots and
				// fires an EditorEvent.
				flipXButton.addListener(delegate(NIButtonBase button)
				{
					float val = this.transformData.GetScaleX() / sharedTransformData.ScaleX;
					val = -val;
					scaleXSpin.setValue(val, true);
                    
                    this.xyAngleSpin.setValue(360f - this.xyAngleSpin.getValue(), true);
                    this.xzAngleSpin.setValue(360f - this.xzAngleSpin.getValue(), true);

					SpotHelper.RebuildSpots(entity, (ISpotLocator)CheatController.GetKeyCheats());

					Globals.Events.fireEvent<EditorEvent>(new EditorEvent());
				});
				
				
				flipYButton.removeAllListeners();
				// Flipping Y negates the relative Y scale but mirrors only the XY angle, leaving
				// the XZ spin as it is.
				flipYButton.addListener(delegate(NIButtonBase button)
				{
					float val = this.transformData.GetScaleY() / sharedTransformData.ScaleY;
					val = -val;
					scaleYSpin.setValue(val, true);
					
					this.xyAngleSpin.setValue(360f - this.xyAngleSpin.getValue(), true);

					SpotHelper.RebuildSpots(entity, (ISpotLocator)CheatController.GetKeyCheats());

					Globals.Events.fireEvent<EditorEvent>(new EditorEvent());
				});
				
				
				centerButton.removeAllListeners();
				// Center sets both position spins to 0.
				centerButton.addListener(delegate(NIButtonBase button)
				{
					positionXSpin.setValue(0, true);
					positionYSpin.setValue(0, true);
					
					Globals.Events.fireEvent<EditorEvent>(new EditorEvent());
				});
				
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Declared with new, so it hides the base UpdateFolding only for calls made through a
		/// TransformDataPanel reference; BindEntity calls base.UpdateFolding explicitly. Before any
		/// successful bind it does nothing.
		/// </summary>
		public new void UpdateFolding()
		{
			if (transformData != null)
			{
				positionXSpin.setValue(transformData.PositionX, true);
				positionYSpin.setValue(transformData.PositionY, true);
			}
		}
	}
}
