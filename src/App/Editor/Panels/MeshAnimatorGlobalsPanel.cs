/*
 * A foldable panel that edits settings stored in AnimatorRegistry under the bound animator's name:
 * an FPS value for each sequence and a category. LoadAnimator binds the animator, fills the
 * controls from the registry and wires the handlers. An FPS change is pushed both to matching live
 * level entities and to the registry. Category and FPS edits only change registry state; apply
 * saves it. UpdateFolding, which hides the base member, resets every sequence to 30 fps, drops the
 * category and saves at once.
 */
using System.Collections.Generic;
using App.Collections;
using App.Data;
using AppGlobals;
using EditorPanels;
using ni.animation;
using ni.animation.mesh;
using ni.game.based;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;

namespace App.Editor.Panels
{
    public class MeshAnimatorGlobalsPanel : FoldablePanel
    {
        private static readonly Str _fileName = Str.create("Data/Windows/EditorMeshAnimatorGlobalProperties");
        
        private NISpinControl _fpsSpinControl;
        private NIDropDownList _moveToCategoryDropDown;
        private NIDropDownList _sequenceDropDown;
        
        /// <summary>
        /// Set only by LoadAnimator. Every handler and UpdateFolding dereference it, so
        /// LoadAnimator must have bound an animator first.
        /// </summary>
        private MeshAnimator _animator;
        
        protected override void onCreated()
        {
             componentName = "MeshAnimatorGlobals";
             panel = Globals.Windows.createAsControl<UIWindowBaseObject>(componentName);
             panel.loadFromFile(_fileName);
             addChild(panel);
             
             base.onCreated();
             
             _fpsSpinControl = getChildByName<NISpinControl>("FPSSpin");
             _moveToCategoryDropDown = getChildByName<NIDropDownList>("MoveToCategoryDropDownList");
             _sequenceDropDown = getChildByName<NIDropDownList>("SequenceDropDownList");
        }

        public void LoadAnimator(MeshAnimation meshAnimation)
        {
            // When the base fold check returns true, the method exits before binding, so _animator
            // keeps any earlier value.
            if (base.UpdateFolding()) return;
            _animator = meshAnimation.Animator;
            
            // Первоначально устанавливаем на скин анимации значение, которое установлено в реестре
            int registryFps = AnimatorRegistry.getFPSFromRegistry(_animator.getName().String,_animator.getCurrentSequenceName(false).String);
            // -1 marks a sequence with no registry entry, which is then shown as 30 fps.
            if(registryFps != -1) _fpsSpinControl.setValue(registryFps, false);
            else
            {
                _fpsSpinControl.setValue(30, false);
            }
            // The FPS delegate is attached after the initial value has been set.
            _fpsSpinControl.setOnValueChangeDelegate(_onFpsChangedEvent);
            
            _moveToCategoryDropDown.initialize(AnimatorRegistry.getCategories());
            _moveToCategoryDropDown.setSelectedItem(Str.create(AnimatorRegistry.getCategory(_animator.getName())));
            _moveToCategoryDropDown.setOnSelectItemDelegate(onChangeCategory);

            _sequenceDropDown.initialize(_animator.getSequences());
            _sequenceDropDown.setOnSelectItemDelegate(onButtonSelectionChanged);
            _sequenceDropDown.setSelectedItemIndex(_animator.getCurrentSequenceIndex());
            
        }

        public override void apply()
        {
            AnimatorRegistry.saveRegistry();
        }

        /// <summary>
        /// The search walks every entity on every layer from 0 to LayersNumber() - 1. An entity
        /// qualifies only if it has a SerializerReference, a MeshAnimation with a non-null
        /// Animator, and a matching object type. Nothing happens unless the current level object is
        /// an EELevelObject.
        /// </summary>
        private void applyToAllObjects(Str type, Str sequence, int fps)
        {
            EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
            if (levelObject != null)
            {
                for (int layerIdx = 0; layerIdx < GameSettings.LayersNumber(); ++layerIdx)
                {
                    List<Events.Entity> lObjects = levelObject.getEntities(layerIdx);
                    for (int objectIdx = 0; objectIdx < lObjects.Count; ++objectIdx)
                    {
                        App.Caching.Entity entity = lObjects[objectIdx];
                        SerializerReference serializerReference = entity.GetComponentById<SerializerReference>(SerializerReference.TypeId);
                        MeshAnimation meshAnimation = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                        // The casts to object make this a reference comparison: the type must be
                        // the same Str instance, not merely equal text.
                        if (serializerReference != null && meshAnimation != null && meshAnimation.Animator != null && (object)type == (object)serializerReference.Serializer.getObjectType())
                        {
                            meshAnimation.Animator.setSequenceFPS(sequence, fps);
                        }
                    }
                }
            }            
        }

        public new void UpdateFolding()
        {
            // Every sequence of the bound animator is written back at 30 fps.
            UnorderedList<Str> sequences = _animator.getSequences();
            for (int i = 0; i < sequences.Count(); i++)
            {
                AnimatorRegistry.setFPSToRegistry(_animator.getName().String, sequences.Get(i).String, 30);
            }
            AnimatorRegistry.removeObjectCategoryFromRegistry(_animator.getName().String);
            AnimatorRegistry.saveRegistry();
        }

        /// <summary>
        /// The FPS is cast to int, so 29.6 becomes 29. It is applied to live objects and to the
        /// registry, but the registry is only saved by apply.
        /// </summary>
        private void _onFpsChangedEvent(float value)
        {
            applyToAllObjects(_animator.getName(), _animator.getCurrentSequenceName(false), (int)value);
            AnimatorRegistry.setFPSToRegistry(_animator.getName().String, _animator.getCurrentSequenceName(false).String, (int)value);
        }

        private void onChangeCategory()
        {
            AnimatorRegistry.setObjectCategoryToRegistry(_animator.getName().String, _moveToCategoryDropDown.getSelectedItem().String);
        }
        
        /// <summary>
        /// After the switch, the FPS control is refreshed with the new sequence's FPS, with true as
        /// setValue's second argument.
        /// </summary>
        private void onButtonSelectionChanged()
        {
            _animator.setSequence(_sequenceDropDown.getSelectedItemIndex(), false);
            _fpsSpinControl.setValue(_animator.getCurrentSequenceFPS(), true);
        }
    }
}
