/*
 * Shows and edits the settings of one mesh animator in a foldable editor panel: its sequence,
 * camera orientation, FPS, HSBA and RGBT color, flags and tiling. onCreated loads the panel
 * layout, looks up the named child controls and attaches a handler to each one. SetMeshAnimator,
 * called directly or through SetFromHolder with an entity, stores the animator and copies its
 * values into the controls. The handlers then write control values back to the stored animator.
 * Each color handler rebuilds its whole four-channel vector from the sibling controls of the same
 * set, with the changed value in its own slot.
 */
using ni.ui;
using ni.animation.mesh;
using ni.game.based.ui;
using ni.utils.str;
using UnityEngine;
using App.Caching;
using App.Data;
using AppGlobals;
using Events;
using Entity = Events.Entity;

namespace EditorPanels {
public class MeshAnimatorComponentPanel : FoldablePanel {
	NIDropDownList sequenceList;
	NISpinControl orientationSpinControl;
	NISpinControl fpsSpinControl;
	NISpinControl hueSpinControl;
	NISpinControl saturationSpinControl;
	NISpinControl lightnessSpinControl;
	NISpinControl alphaSpinControl;
	NISpinControl redSpinControl;
	NISpinControl greenSpinControl;
	NISpinControl blueSpinControl;
	NISpinControl rgbAlphaSpinControl;
	NIButton colorPickerButton;
	NICheckbox useAlphaWithColliderCheckbox;
	NICheckbox enableAtRuntimeCheckbox;
	NICheckbox stopAnimationCheckbox;
	NICheckbox visibleCheckbox;
	NICheckbox enableTilingCheckbox;
	NISpinControl tilingScaleXSpinControl;
	NISpinControl tilingScaleYSpinControl;
	/// <summary>
	/// The animator being edited. It is set by SetMeshAnimator and cleared by reset; every handler
	/// that writes to it does nothing while it is null.
	/// </summary>
	protected MeshAnimator meshAnimator;

	/// <summary>
	/// Layout file for the panel, created once and shared by all instances. onCreated loads it.
	/// </summary>
	static readonly Str panelLayoutPath = Str.create("Data/Windows/MAEditorComponents/MeshAnimatorComponentPanelMAEditor");

	public MeshAnimatorComponentPanel() {
	}

	protected override void onCreated() {
		componentName = "MeshAnimatorComp.";
		// The layout is loaded and the panel added before the getChildByName lookups below,
		// because those lookups find controls by the names the layout gives them.
		panel = Globals.Windows.createAsControl<UIWindowBaseObject>(componentName);
		panel.loadFromFile(panelLayoutPath);
		addChild(panel, default(Vector3), false);
		base.onCreated();
		sequenceList = getChildByName<NIDropDownList>("MeshAnimatorSequenceList");
		orientationSpinControl = getChildByName<NISpinControl>("OrientationSpinControl");
		fpsSpinControl = getChildByName<NISpinControl>("FpsSpinControl");
		hueSpinControl = getChildByName<NISpinControl>("HueSpinControl");
		saturationSpinControl = getChildByName<NISpinControl>("SaturationSpinControl");
		lightnessSpinControl = getChildByName<NISpinControl>("LightnessSpinControl");
		alphaSpinControl = getChildByName<NISpinControl>("AlphaSpinControl");
		redSpinControl = getChildByName<NISpinControl>("RedSpinControl");
		greenSpinControl = getChildByName<NISpinControl>("GreenSpinControl");
		blueSpinControl = getChildByName<NISpinControl>("BlueSpinControl");
		rgbAlphaSpinControl = getChildByName<NISpinControl>("RGBAlphaSpinControl");
		colorPickerButton = getChildByName<NIButton>("ColorPickerButton");
		useAlphaWithColliderCheckbox = getChildByName<NICheckbox>("UseAlphaWithColliderCheckbox");
		enableAtRuntimeCheckbox = getChildByName<NICheckbox>("EnableAtRuntimeCheckbox");
		stopAnimationCheckbox = getChildByName<NICheckbox>("StopAnimationCheckbox");
		visibleCheckbox = getChildByName<NICheckbox>("VisibleCheckbox");
		enableTilingCheckbox = getChildByName<NICheckbox>("EnableTilingCheckbox");
		tilingScaleXSpinControl = getChildByName<NISpinControl>("TilingScaleXSpinControl");
		tilingScaleYSpinControl = getChildByName<NISpinControl>("TilingScaleYSpinControl");
		sequenceList.setOnSelectItemDelegate(this.OnSequenceSelected);
		orientationSpinControl.setOnValueChangeDelegate(this.OnOrientationChanged);
		fpsSpinControl.setOnValueChangeDelegate(this.OnFpsChanged);
		hueSpinControl.setOnValueChangeDelegate(this.OnHueChanged);
		saturationSpinControl.setOnValueChangeDelegate(this.OnSaturationChanged);
		lightnessSpinControl.setOnValueChangeDelegate(this.OnLightnessChanged);
		alphaSpinControl.setOnValueChangeDelegate(this.OnAlphaChanged);
		redSpinControl.setOnValueChangeDelegate(this.OnRedChanged);
		greenSpinControl.setOnValueChangeDelegate(this.OnGreenChanged);
		blueSpinControl.setOnValueChangeDelegate(this.OnBlueChanged);
		rgbAlphaSpinControl.setOnValueChangeDelegate(this.OnRgbAlphaChanged);
		// Clears any listeners already on the button, so that pressing it runs
		// OnColorPickerPressed.
		colorPickerButton.removeAllListeners();
		colorPickerButton.addListener(this.OnColorPickerPressed);
		useAlphaWithColliderCheckbox.addListener(this.OnUseAlphaWithColliderPressed);
		enableAtRuntimeCheckbox.addListener(this.OnEnableAtRuntimePressed);
		stopAnimationCheckbox.addListener(this.OnStopAnimationPressed);
		visibleCheckbox.addListener(this.OnVisiblePressed);
		enableTilingCheckbox.addListener(this.OnTilingPressed);
		tilingScaleXSpinControl.setOnValueChangeDelegate(this.OnTilingScaleXChanged);
		tilingScaleYSpinControl.setOnValueChangeDelegate(this.OnTilingScaleYChanged);
	}

	/// <summary>
	/// Folding with j true makes the list and spin controls read-only and disables the button and
	/// checkboxes; j false reverses both.
	/// </summary>
	public override void OnFoldChanged(bool j) {
		base.OnFoldChanged(j);
		sequenceList.setReadOnly(j);
		orientationSpinControl.setReadOnly(j);
		fpsSpinControl.setReadOnly(j);
		hueSpinControl.setReadOnly(j);
		saturationSpinControl.setReadOnly(j);
		lightnessSpinControl.setReadOnly(j);
		alphaSpinControl.setReadOnly(j);
		redSpinControl.setReadOnly(j);
		greenSpinControl.setReadOnly(j);
		blueSpinControl.setReadOnly(j);
		rgbAlphaSpinControl.setReadOnly(j);
		colorPickerButton.setEnabled(!j);
		useAlphaWithColliderCheckbox.setEnabled(!j);
		enableAtRuntimeCheckbox.setEnabled(!j);
		stopAnimationCheckbox.setEnabled(!j);
		visibleCheckbox.setEnabled(!j);
		enableTilingCheckbox.setEnabled(!j);
		tilingScaleXSpinControl.setReadOnly(j);
		tilingScaleYSpinControl.setReadOnly(j);
	}

	/// <summary>
	/// Dropping the animator reference makes every writing handler a no-op until SetMeshAnimator is
	/// called again.
	/// </summary>
	public override void reset() {
		base.reset();
		meshAnimator = null;
	}

	/// <summary>
	/// Finds the entity's MeshAnimation component by its type id. If the entity has none it returns
	/// false; otherwise it returns what SetMeshAnimator returns for that component's animator.
	/// </summary>
	public bool SetFromHolder(Entity j) {
		MeshAnimation k = j.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
		if (k != null) {
			return SetMeshAnimator(k.Animator);
		}
		return false;
	}

	/// <summary>
	/// The animator is stored before the fold check, so handlers target it even when
	/// base.UpdateFolding returns true. In that case the method returns true without refreshing any
	/// control.
	/// </summary>
	public virtual bool SetMeshAnimator(MeshAnimator j) {
		meshAnimator = j;
		if (base.UpdateFolding()) {
			return true;
		}
		// A null animator returns false and leaves the controls showing whatever they held before.
		if (j != null) {
			sequenceList.initialize(j.getSequences());
			sequenceList.setSelectedItemIndex(j.getCurrentSequenceIndex());
			UpdateOrientation(j);
			fpsSpinControl.setValue(j.getCurrentSequenceFPS(), false);
			Vector4 k = j.RendererHolder.getHSBA();
			// Each HSBA channel is shown through its own integer conversion. The HSBA handlers
			// convert back with the matching IntToFloat, PercentToFloat, HundredthsToFloat and
			// CentsToFloat.
			hueSpinControl.setValue(NumericConversions.RoundToInt(k.x), false);
			saturationSpinControl.setValue(NumericConversions.RoundPercentToInt(k.y), false);
			lightnessSpinControl.setValue(NumericConversions.RoundHundredthsToInt(k.z), false);
			alphaSpinControl.setValue(NumericConversions.RoundCentsToInt(k.w), false);
			Vector4 l = j.RendererHolder.getRGBT();
			// RGB channels are scaled by 255 and the T channel by 100; for example 0.5 shows as
			// 127.5 and 0.8 as 80. The RGB handlers divide by the same factors.
			redSpinControl.setValue(l.x * 255, false);
			greenSpinControl.setValue(l.y * 255, false);
			blueSpinControl.setValue(l.z * 255, false);
			rgbAlphaSpinControl.setValue(l.w * 100, false);
			useAlphaWithColliderCheckbox.setChecked(j.useAlphaWithCollider);
			enableAtRuntimeCheckbox.setChecked(j.enableAtRuntime);
			stopAnimationCheckbox.setChecked(j.stopAnimation);
			visibleCheckbox.setChecked(j.Visible);
			// Tiling state is read only from MeshAnimatorImpl. For any other animator the three
			// tiling controls keep their previous values.
			MeshAnimatorImpl m = j as MeshAnimatorImpl;
			if (m != null) {
				enableTilingCheckbox.setChecked(m.RendererHolder.isTiled());
				tilingScaleXSpinControl.setValue(m.getTilingScaleX(), false);
				tilingScaleYSpinControl.setValue(m.getTilingScaleY(), false);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Called both while filling the panel and after a sequence change, so that the orientation
	/// control follows the animator's camera index. It is the only value set here with true as the
	/// second argument.
	/// </summary>
	void UpdateOrientation(MeshAnimator j) {
		if (j != null && orientationSpinControl != null) {
			orientationSpinControl.setValue(j.getCameraIndex(), true);
		}
	}

	/// <summary>
	/// Hides the base UpdateFolding, which SetMeshAnimator calls explicitly as base.UpdateFolding.
	/// This version applies tiling to a MeshAnimatorImpl: a checked tiling box applies both scale
	/// values, and an unchecked box resets tiling. Other animator types are left unchanged.
	/// </summary>
	public new void UpdateFolding() {
		if (meshAnimator != null) {
			MeshAnimatorImpl j = meshAnimator as MeshAnimatorImpl;
			if (j != null) {
				if (enableTilingCheckbox.isChecked()) {
					j.tiling(tilingScaleXSpinControl.getValue(), tilingScaleYSpinControl.getValue());
				}
				else {
					j.resetTiling();
				}
			}
		}
	}

	/// <summary>
	/// The orientation is refreshed after setSequence, so the control shows the camera index read
	/// from the animator once the new sequence is set. SequenceChangedEvent is then fired.
	/// </summary>
	void OnSequenceSelected() {
		if (meshAnimator != null) {
			meshAnimator.setSequence(sequenceList.getSelectedItemIndex(), true);
			UpdateOrientation(meshAnimator);
			Globals.Events.fireEvent(new SequenceChangedEvent());
		}
	}

	/// <summary>
	/// The cast truncates, so a spin value of 2.7 sets camera index 2.
	/// </summary>
	void OnOrientationChanged(float j) {
		if (meshAnimator != null) {
			meshAnimator.setCameraIndex((int) j);
		}
	}

	void OnFpsChanged(float j) {
		if (meshAnimator != null) {
			meshAnimator.setCurrentSequenceFPS((int) j);
		}
	}

	/// <summary>
	/// The new hue and the current saturation, lightness and alpha are each cast to int, then
	/// converted and written as one vector. EditorEvent is fired by the HSBA handlers only, not by
	/// the RGB ones.
	/// </summary>
	void OnHueChanged(float j) {
		if (meshAnimator != null) {
			float k = NumericConversions.IntToFloat((int) j);
			float l = NumericConversions.PercentToFloat((int) saturationSpinControl.getValue());
			float m = NumericConversions.HundredthsToFloat((int) lightnessSpinControl.getValue());
			float n = NumericConversions.CentsToFloat((int) alphaSpinControl.getValue());
			meshAnimator.RendererHolder.setHSBA(new Vector4(k, l, m, n));
			Globals.Events.fireEvent(new EditorEvent());
		}
	}

	void OnSaturationChanged(float j) {
		if (meshAnimator != null) {
			float k = NumericConversions.IntToFloat((int) hueSpinControl.getValue());
			float l = NumericConversions.PercentToFloat((int) j);
			float m = NumericConversions.HundredthsToFloat((int) lightnessSpinControl.getValue());
			float n = NumericConversions.CentsToFloat((int) alphaSpinControl.getValue());
			meshAnimator.RendererHolder.setHSBA(new Vector4(k, l, m, n));
			Globals.Events.fireEvent(new EditorEvent());
		}
	}

	void OnLightnessChanged(float j) {
		if (meshAnimator != null) {
			float k = NumericConversions.IntToFloat((int) hueSpinControl.getValue());
			float l = NumericConversions.PercentToFloat((int) saturationSpinControl.getValue());
			float m = NumericConversions.HundredthsToFloat((int) j);
			float n = NumericConversions.CentsToFloat((int) alphaSpinControl.getValue());
			meshAnimator.RendererHolder.setHSBA(new Vector4(k, l, m, n));
			Globals.Events.fireEvent(new EditorEvent());
		}
	}

	void OnAlphaChanged(float j) {
		if (meshAnimator != null) {
			float k = NumericConversions.IntToFloat((int) hueSpinControl.getValue());
			float l = NumericConversions.PercentToFloat((int) saturationSpinControl.getValue());
			float m = NumericConversions.HundredthsToFloat((int) lightnessSpinControl.getValue());
			float n = NumericConversions.CentsToFloat((int) j);
			meshAnimator.RendererHolder.setHSBA(new Vector4(k, l, m, n));
			Globals.Events.fireEvent(new EditorEvent());
		}
	}

	/// <summary>
	/// The red value plus the current green, blue and alpha spin values are scaled back to a full
	/// vector; for example a red of 204 becomes 0.8.
	/// </summary>
	void OnRedChanged(float j) {
		if (meshAnimator != null) {
			float k = j / 255;
			float l = greenSpinControl.getValue() / 255;
			float m = blueSpinControl.getValue() / 255;
			float n = rgbAlphaSpinControl.getValue() / 100;
			meshAnimator.RendererHolder.setRGBT(new Vector4(k, l, m, n));
		}
	}

	void OnGreenChanged(float j) {
		if (meshAnimator != null) {
			float k = redSpinControl.getValue() / 255;
			float l = j / 255;
			float m = blueSpinControl.getValue() / 255;
			float n = rgbAlphaSpinControl.getValue() / 100;
			meshAnimator.RendererHolder.setRGBT(new Vector4(k, l, m, n));
		}
	}

	void OnBlueChanged(float j) {
		if (meshAnimator != null) {
			float k = redSpinControl.getValue() / 255;
			float l = greenSpinControl.getValue() / 255;
			float m = j / 255;
			float n = rgbAlphaSpinControl.getValue() / 100;
			meshAnimator.RendererHolder.setRGBT(new Vector4(k, l, m, n));
		}
	}

	/// <summary>
	/// Alpha is scaled by 100, not 255, so a value of 50 becomes 0.5.
	/// </summary>
	void OnRgbAlphaChanged(float j) {
		if (meshAnimator != null) {
			float k = redSpinControl.getValue() / 255;
			float l = greenSpinControl.getValue() / 255;
			float m = blueSpinControl.getValue() / 255;
			float n = j / 100;
			meshAnimator.RendererHolder.setRGBT(new Vector4(k, l, m, n));
		}
	}

	/// <summary>
	/// Seeds the picker with the current spin values converted back by the same factors, for
	/// example red 204 to 0.8 and alpha 50 to 0.5. OnColorPicked receives the chosen color.
	/// </summary>
	void OnColorPickerPressed(NIButtonBase j) {
		ColorPickerWindow.create(new Color(redSpinControl.getValue() / 255, greenSpinControl.getValue() / 255, blueSpinControl.getValue() / 255, rgbAlphaSpinControl.getValue() / 100), new ColorCallback(this.OnColorPicked));
	}

	void OnUseAlphaWithColliderPressed(NIButtonBase j) {
		if (meshAnimator != null) {
			meshAnimator.useAlphaWithCollider = useAlphaWithColliderCheckbox.isChecked();
		}
	}

	void OnEnableAtRuntimePressed(NIButtonBase j) {
		if (meshAnimator != null) {
			meshAnimator.enableAtRuntime = enableAtRuntimeCheckbox.isChecked();
		}
	}

	/// <summary>
	/// Besides storing the flag, this stops the animation at once when the box is checked and plays
	/// it when unchecked.
	/// </summary>
	void OnStopAnimationPressed(NIButtonBase j) {
		if (meshAnimator != null) {
			meshAnimator.stopAnimation = stopAnimationCheckbox.isChecked();
			if (stopAnimationCheckbox.isChecked()) {
				meshAnimator.stop(null);
			}
			else {
				meshAnimator.play();
			}
		}
	}

	void OnVisiblePressed(NIButtonBase j) {
		if (meshAnimator != null) {
			meshAnimator.Visible = visibleCheckbox.isChecked();
		}
	}

	/// <summary>
	/// The tiling checkbox and both scale controls reapply the full tiling state through
	/// UpdateFolding, so the current values of all three are used together.
	/// </summary>
	void OnTilingPressed(NIButtonBase j) {
		UpdateFolding();
	}

	void OnTilingScaleXChanged(float j) {
		UpdateFolding();
	}

	void OnTilingScaleYChanged(float j) {
		UpdateFolding();
	}

	/// <summary>
	/// Writes the picked color to the animator when one is present. It then updates the four spin
	/// controls in either case, scaled back for display; for example r 0.8 shows as 204 and a 0.5
	/// as 50.
	/// </summary>
	void OnColorPicked(Color j) {
		if (meshAnimator != null) {
			meshAnimator.RendererHolder.setRGBT(new Vector4(j.r, j.g, j.b, j.a));
		}
		redSpinControl.setValue(j.r * 255, false);
		greenSpinControl.setValue(j.g * 255, false);
		blueSpinControl.setValue(j.b * 255, false);
		rgbAlphaSpinControl.setValue(j.a * 100, false);
	}
}
}
