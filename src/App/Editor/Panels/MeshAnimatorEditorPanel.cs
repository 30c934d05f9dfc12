/*
 * A foldable inspector for a mesh animator. onCreated loads the layout, looks up every control by
 * name and wires each one to a handler. ApplyEntity or ApplyAnimator then binds an animator and
 * pushes its state into the controls. Each handler writes a single change back to the bound
 * animator and does nothing while none is bound. Colour is edited two ways: as HSBA in integer
 * units through NumericConversions, or as RGB on a 0–255 scale with alpha on 0–100. A colour
 * picker window is also available, and its instance is kept in a static field so reset can destroy
 * it.
 */
using App.Caching;
using App.Data;
using AppGlobals;
using EditorPanels;
using ni.animation.mesh;
using ni.game.based;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;
using UnityEngine;

namespace App.Editor.Panels
{
    public class MeshAnimatorEditorPanel : FoldablePanel
    {
        private static readonly Str _fileName = Str.create("Data/Windows/EditorMeshAnimatorComponentPanel");

        private NIDropDownList _sequencesDropDown;
        private NISpinControl _orientationSpinControl;
        private NISpinControl _fpsSpinControl;
        private NISpinControl _hueSpinControl;
        private NISpinControl _saturationSpinControl;
        private NISpinControl _lightnessSpinControl;
        private NISpinControl _alphaSpinControl;
        private NISpinControl _redSpinControl;
        private NISpinControl _greenSpinControl;
        private NISpinControl _blueSpinControl;
        private NISpinControl _rgbAlphaSpinControl;
        private NIButton _colorPickerButton;
        private NICheckbox _useAlphaWithColliderCheckbox;
        private NICheckbox _enableAtRuntimeCheckbox;
        private NICheckbox _stopAnimationCheckbox;
        private NICheckbox _enableTilingCheckbox;
        private NISpinControl _tilingScaleXSpinControl;
        private NISpinControl _tilingScaleYSpinControl;

        private MeshAnimator _animator;
        /// <summary>
        /// Static, so one picker instance is shared by every instance of this panel. reset destroys
        /// it and clears the field.
        /// </summary>
        private static PrefabObject _cpw;

        protected override void onCreated()
        {
             // componentName is assigned before createAsControl, so the window is created under
             // this name.
             componentName = "MeshAnimatorComp.";
             panel = Globals.Windows.createAsControl<UIWindowBaseObject>(componentName);
             panel.loadFromFile(_fileName);
             addChild(panel);
             
             // base.onCreated runs only after the loaded layout has been added as a child.
             base.onCreated();
             
             _sequencesDropDown = getChildByName<NIDropDownList>("MeshAnimatorSequenceList");
             
             _orientationSpinControl = getChildByName<NISpinControl>("OrientationSpinControl");
             _fpsSpinControl = getChildByName<NISpinControl>("FpsSpinControl");
             _hueSpinControl = getChildByName<NISpinControl>("HueSpinControl");
             _saturationSpinControl = getChildByName<NISpinControl>("SaturationSpinControl");
             _lightnessSpinControl = getChildByName<NISpinControl>("LightnessSpinControl");
             _alphaSpinControl = getChildByName<NISpinControl>("AlphaSpinControl");
             _redSpinControl = getChildByName<NISpinControl>("RedSpinControl");
             _greenSpinControl = getChildByName<NISpinControl>("GreenSpinControl");
             _blueSpinControl = getChildByName<NISpinControl>("BlueSpinControl");
             _rgbAlphaSpinControl = getChildByName<NISpinControl>("RGBAlphaSpinControl");
             _colorPickerButton = getChildByName<NIButton>("ColorPickerButton");
             _useAlphaWithColliderCheckbox = getChildByName<NICheckbox>("UseAlphaWithColliderCheckbox");
             _enableAtRuntimeCheckbox = getChildByName<NICheckbox>("EnableAtRuntimeCheckbox");
             _stopAnimationCheckbox = getChildByName<NICheckbox>("StopAnimationCheckbox");
             _enableTilingCheckbox = getChildByName<NICheckbox>("EnableTilingCheckbox");
             _tilingScaleXSpinControl = getChildByName<NISpinControl>("TilingScaleXSpinControl");
             _tilingScaleYSpinControl = getChildByName<NISpinControl>("TilingScaleYSpinControl");
             
             // Once wired, these delegates are the only way control edits reach _animator.
             _sequencesDropDown.setOnSelectItemDelegate(onSelectSequence);
             _orientationSpinControl.setOnValueChangeDelegate(onCameraIndexChange);
             _fpsSpinControl.setOnValueChangeDelegate(onFPSChange);
             _hueSpinControl.setOnValueChangeDelegate(onHueChange);
             _saturationSpinControl.setOnValueChangeDelegate(onSaturationChange);
             _lightnessSpinControl.setOnValueChangeDelegate(onLightnessChange);
             _alphaSpinControl.setOnValueChangeDelegate(onAlphaChange);
             _redSpinControl.setOnValueChangeDelegate(onRedChange);
             _greenSpinControl.setOnValueChangeDelegate(onGreenChange);
             _blueSpinControl.setOnValueChangeDelegate(onBlueChange);
             _rgbAlphaSpinControl.setOnValueChangeDelegate(onRGBAlphaChange);
             // Clearing the listeners first leaves onButtonPressed as the only handler on the
             // picker button.
             _colorPickerButton.removeAllListeners();
             _colorPickerButton.addListener(onButtonPressed);
             _useAlphaWithColliderCheckbox.addListener(ButtonsUseAlpWithColliderEvent);
             _enableAtRuntimeCheckbox.addListener(onEnableAtRuntime);
             _stopAnimationCheckbox.addListener(onButtonStopAnimationPressed);
             _enableTilingCheckbox.addListener(onAnimatorTilingChanged);
             _tilingScaleXSpinControl.setOnValueChangeDelegate(onMeshAnimationOnTilingScaleXSpinValueChanged);
             _tilingScaleYSpinControl.setOnValueChangeDelegate(onMeshAnimationOnTilingScaleYSpinValueChanged);
        }

        /// <summary>
        /// Clearing _animator turns every handler that checks for it into a no-op until another
        /// animator is applied.
        /// </summary>
        public override void reset()
        {
            base.reset();
            _animator = null;
            if (_cpw != null)
            {
                _cpw.destroyPrefabInstance();
                _cpw = null;
            }
        }

        /// <summary>
        /// Returns false when the entity has no MeshAnimation component; otherwise the result comes
        /// from ApplyAnimator.
        /// </summary>
        public bool ApplyEntity(Entity entity)
        {
            MeshAnimation meshAnimation = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            if (meshAnimation != null) return ApplyAnimator(meshAnimation.Animator);
            return false;
        }

        /// <summary>
        /// _animator is assigned before the fold check. When base.UpdateFolding() returns true, the
        /// method returns true without refreshing any control, yet handlers already act on the new
        /// animator. A null animator returns false.
        /// </summary>
        public bool ApplyAnimator(MeshAnimator animator)
        {
            _animator = animator;
            if (base.UpdateFolding()) return true;
            if (animator != null)
            {
                _sequencesDropDown.initialize(animator.getSequences());
                _sequencesDropDown.setSelectedItemIndex(animator.getCurrentSequenceIndex());
                // Orientation goes through the MeshAnimator overload, which passes true to
                // setValue, unlike every other setValue call in this method.
                onCameraIndexChange(animator);
                _fpsSpinControl.setValue(animator.getCurrentSequenceFPS(), false);
                Vector4 hsba = animator.RendererHolder.getHSBA();
                // Each HSBA component is rounded to an integer in the unit its conversion names.
                // The HSBA handlers turn these integers back into floats.
                _hueSpinControl.setValue(NumericConversions.RoundToInt(hsba.x), false);
                _saturationSpinControl.setValue(NumericConversions.RoundPercentToInt(hsba.y), false);
                _lightnessSpinControl.setValue(NumericConversions.RoundHundredthsToInt(hsba.z), false);
                _alphaSpinControl.setValue(NumericConversions.RoundCentsToInt(hsba.w), false);
                Vector4 rgba = animator.RendererHolder.getRGBT();
                // Colour channels are scaled from 0–1 to 0–255 and alpha to 0–100. For example,
                // rgba (0.5, 1, 0, 0.25) shows as 127.5, 255, 0 and 25.
                _redSpinControl.setValue(rgba.x*255, false);
                _greenSpinControl.setValue(rgba.y*255, false);
                _blueSpinControl.setValue(rgba.z*255, false);
                _rgbAlphaSpinControl.setValue(rgba.w * 100, false);
                _useAlphaWithColliderCheckbox.setChecked(animator.useAlphaWithCollider);
                _enableAtRuntimeCheckbox.setChecked(animator.enableAtRuntime);
                _stopAnimationCheckbox.setChecked(animator.stopAnimation);
                
                // Tiling state can only be read from a MeshAnimatorImpl. For any other animator
                // the three tiling controls keep their previous values.
                MeshAnimatorImpl meshAnimator = animator as MeshAnimatorImpl;
                if (meshAnimator != null)
                {
                    _enableTilingCheckbox.setChecked(meshAnimator.RendererHolder.isTiled());
                    _tilingScaleXSpinControl.setValue(meshAnimator.getTilingScaleX(), false);
                    _tilingScaleYSpinControl.setValue(meshAnimator.getTilingScaleY(), false);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// This overload takes an animator and pushes its camera index into the control. The float
        /// overload further down is the spin callback that goes the other way.
        /// </summary>
        private void onCameraIndexChange(MeshAnimator animator)
        {
            if (animator != null && _orientationSpinControl != null)
            {
                _orientationSpinControl.setValue(animator.getCameraIndex(), true);
            }
        }

        /// <summary>
        /// Применить значения из контролов к объекту
        /// </summary>
        public new void UpdateFolding()
        {
            // `new` hides the base member, so ApplyAnimator's base.UpdateFolding() still calls the
            // base version. This one only re-applies tiling. If the checkbox is ticked, both scale
            // controls are applied; otherwise tiling is reset. Animators that are not
            // MeshAnimatorImpl are ignored.
            if (_animator != null)
            {
                MeshAnimatorImpl meshAnimator = _animator as MeshAnimatorImpl;
                if (meshAnimator != null)
                {
                    if (_enableTilingCheckbox.isChecked())
                        meshAnimator.tiling(_tilingScaleXSpinControl.getValue(), _tilingScaleYSpinControl.getValue());
                    else meshAnimator.resetTiling();
                }
            }
        }

        /// <summary>
        /// After switching to the selected index, the orientation control is refreshed from the
        /// animator and a SequenceChangedEvent is fired.
        /// </summary>
        private void onSelectSequence()
        {
            if (_animator != null)
            {
                _animator.setSequence(_sequencesDropDown.getSelectedItemIndex(), false);
                onCameraIndexChange(_animator);
                Globals.Events.fireEvent(new Events.SequenceChangedEvent());
            }
        }

        /// <summary>
        /// The cast truncates, so a spin value of 2.7 sets camera index 2.
        /// </summary>
        private void onCameraIndexChange(float value)
        {
            if (_animator != null)
            {
                _animator.setCameraIndex((int) value);
            }
        }

        /// <summary>
        /// The cast truncates here as well, so 24.9 sets 24 fps.
        /// </summary>
        private void onFPSChange(float value)
        {
            if (_animator != null) _animator.setCurrentSequenceFPS((int) value);
        }

        /// <summary>
        /// setHSBA takes all four components at once. Each HSBA handler therefore rebuilds the
        /// vector from the changed value plus the current values of the other three controls. It
        /// then fires an EditorEvent, which the RGB handlers do not.
        /// </summary>
        private void onHueChange(float value)
        {
            if (_animator != null)
            {
                float hue = NumericConversions.IntToFloat((int) value);
                float saturation = NumericConversions.PercentToFloat((int) _saturationSpinControl.getValue());
                float brightness = NumericConversions.HundredthsToFloat((int) _lightnessSpinControl.getValue());
                float alpha = NumericConversions.CentsToFloat((int) _alphaSpinControl.getValue());
        
                _animator.RendererHolder.setHSBA(new Vector4(hue, saturation, brightness, alpha));
                Globals.Events.fireEvent(new Events.EditorEvent());
            }
        }

        private void onSaturationChange(float value)
        {
            if (_animator != null)
            {
                float hue = NumericConversions.IntToFloat((int) _hueSpinControl.getValue());
                float saturation = NumericConversions.PercentToFloat((int) value);
                float brightness = NumericConversions.HundredthsToFloat((int) _lightnessSpinControl.getValue());
                float alpha = NumericConversions.CentsToFloat((int) _alphaSpinControl.getValue());
        
                _animator.RendererHolder.setHSBA(new Vector4(hue, saturation, brightness, alpha));
                Globals.Events.fireEvent(new Events.EditorEvent());
            }
        }

        private void onLightnessChange(float value)
        {
            if (_animator != null)
            {
                float hue = NumericConversions.IntToFloat((int) _hueSpinControl.getValue());
                float saturation = NumericConversions.PercentToFloat((int) _saturationSpinControl.getValue());
                float brightness = NumericConversions.HundredthsToFloat((int) value);
                float alpha = NumericConversions.CentsToFloat((int) _alphaSpinControl.getValue());
        
                _animator.RendererHolder.setHSBA(new Vector4(hue, saturation, brightness, alpha));
                Globals.Events.fireEvent(new Events.EditorEvent());
            }
        }

        private void onAlphaChange(float value)
        {
            if (_animator != null)
            {
                float hue = NumericConversions.IntToFloat((int) _hueSpinControl.getValue());
                float saturation = NumericConversions.PercentToFloat((int) _saturationSpinControl.getValue());
                float brightness = NumericConversions.HundredthsToFloat((int) _lightnessSpinControl.getValue());
                float alpha = NumericConversions.CentsToFloat((int) value);
        
                _animator.RendererHolder.setHSBA(new Vector4(hue, saturation, brightness, alpha));
                Globals.Events.fireEvent(new Events.EditorEvent());
            }
        }

        /// <summary>
        /// The RGB handlers rebuild the full vector the same way. For example, red 255, green 128,
        /// blue 0 and alpha 50 become (1, about 0.502, 0, 0.5).
        /// </summary>
        private void onRedChange(float value)
        {
            if (_animator != null)
            {
                float red = value / 255f;
                float green = _greenSpinControl.getValue() / 255f;
                float blue = _blueSpinControl.getValue() / 255f;
                float alpha = _rgbAlphaSpinControl.getValue() / 100f;
                _animator.RendererHolder.setRGBT(new Vector4(red, green, blue, alpha));
            }
        }

        private void onGreenChange(float value)
        {
            if (_animator != null)
            {
                float red = _redSpinControl.getValue() / 255f;
                float green = value / 255f;
                float blue = _blueSpinControl.getValue() / 255f;
                float alpha = _rgbAlphaSpinControl.getValue() / 100f;
                _animator.RendererHolder.setRGBT(new Vector4(red, green, blue, alpha));
            }
        }

        private void onBlueChange(float value)
        {
            if (_animator != null)
            {
                float red = _redSpinControl.getValue() / 255f;
                float green = _greenSpinControl.getValue() / 255f;
                float blue = value / 255f;
                float alpha = _rgbAlphaSpinControl.getValue() / 100f;
                _animator.RendererHolder.setRGBT(new Vector4(red, green, blue, alpha));
            }
        }

        private void onRGBAlphaChange(float value)
        {
            if (_animator != null)
            {
                float red = _redSpinControl.getValue() / 255f;
                float green = _greenSpinControl.getValue() / 255f;
                float blue = _blueSpinControl.getValue() / 255f;
                float alpha = value / 100f;
                _animator.RendererHolder.setRGBT(new Vector4(red, green, blue, alpha));
            }
        }

        /// <summary>
        /// The picker opens seeded with the control values scaled back to 0–1. Its result goes to
        /// _onColorPicked.
        /// </summary>
        private void onButtonPressed(NIButtonBase arg)
        {
            _cpw = ColorPickerWindow.create(new Color(_redSpinControl.getValue() / 255, _greenSpinControl.getValue() / 255, _blueSpinControl.getValue() / 255, _rgbAlphaSpinControl.getValue() / 100), _onColorPicked);
        }

        /// <summary>
        /// The checkbox handlers read the checkbox state after the click and copy it onto the
        /// animator.
        /// </summary>
        private void ButtonsUseAlpWithColliderEvent(NIButtonBase arg)
        {
            if (_animator != null) _animator.useAlphaWithCollider = _useAlphaWithColliderCheckbox.isChecked();
        }

        private void onEnableAtRuntime(NIButtonBase arg)
        {
            if (_animator != null) _animator.enableAtRuntime = _enableAtRuntimeCheckbox.isChecked();
        }

        private void onButtonStopAnimationPressed(NIButtonBase arg)
        {
            if (_animator != null)
            {
                _animator.stopAnimation = _stopAnimationCheckbox.isChecked();
                // Besides storing the flag, the animator is stopped or restarted straight away to
                // match it.
                if (_stopAnimationCheckbox.isChecked()) _animator.stop(null);
                else _animator.play();
            }
        }

        /// <summary>
        /// All three tiling controls go through UpdateFolding, so the applied tiling always
        /// reflects the checkbox and both scales together.
        /// </summary>
        private void onAnimatorTilingChanged(NIButtonBase arg)
        {
            UpdateFolding();
        }

        private void onMeshAnimationOnTilingScaleXSpinValueChanged(float value)
        {
            UpdateFolding();
        }

        private void onMeshAnimationOnTilingScaleYSpinValueChanged(float value)
        {
            UpdateFolding();
        }

        /// <summary>
        /// The picked colour is written to the renderer in 0–1 form. The controls are then updated
        /// with false as setValue's second argument. For example, r = 0.2 shows as 51 and a = 0.5
        /// shows as 50.
        /// </summary>
        private void _onColorPicked(Color rgba)
        {
            _animator.RendererHolder.setRGBT(new Vector4(rgba.r, rgba.g, rgba.b, rgba.a));
            _redSpinControl.setValue(rgba.r*255, false);
            _greenSpinControl.setValue(rgba.g*255, false);
            _blueSpinControl.setValue(rgba.b*255, false);
            _rgbAlphaSpinControl.setValue(rgba.a*100, false);
        }
    }
}
