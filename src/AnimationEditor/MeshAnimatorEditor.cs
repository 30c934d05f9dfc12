/*
 * Edits a composite mesh animation in which one root animator (_ma) holds named parts, and each
 * part is mirrored by an editor entity whose TransformController the user moves by dragging or
 * with the arrow keys. The layer list (_massPartNames), the name-to-entity map (_allParts) and the
 * entity list (_toolObjs) are updated together with _ma whenever a part is added or deleted.
 * Changing frame first captures the current part transforms into keyframes at the old frame, then
 * seeks the animator and copies its transforms back into the controllers. LoadAnimator builds the
 * root and its parts from a stored animator, and SaveAnimator writes the sequences, keyframes and
 * independent parts back out.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using App.Collections;
using App.Caching;
using App.Data;
using App.Editor.Panels;
using App.Math;
using AppGlobals;
using EditorFactories;
using EditorPanels;
using Events;
using ni.animation;
using ni.animation.mesh;
using ni.events;
using ni.game.logic;
using ni.serialization;
using ni.ui;
using ni.ui.dragdrop;
using ni.utils.math;
using ni.utils.str;
using TweenManager = Events.TweenManager;

namespace AnimationEditor
{

public class MeshAnimatorEditor : HookSubscriber
{
    /// <summary>
    /// Editor window that hosts this editor; most UI refreshes are skipped or guarded when it is
    /// null.
    /// </summary>
    private MeshAnimatorEditorWindow _process;
    /// <summary>
    /// Entity of the composite root, registered under "Main"; it is never added to _toolObjs, so
    /// per-part loops skip it.
    /// </summary>
    private Events.Entity _independentObj;
    /// <summary>
    /// Editor entities for the parts, excluding the root; ClearParts removes and destroys
    /// everything listed here.
    /// </summary>
    private readonly List<Events.Entity> _toolObjs = new List<Events.Entity>();
    private MeshAnimatorImpl _ma;
    private string _categoryCurrent = "<No category>";
    /// <summary>
    /// Currently selected part entities; kept free of duplicates by callers, which check IndexOf
    /// before AddToSelection.
    /// </summary>
    private readonly List<Events.Entity> _selectedParts = new List<Events.Entity>();
    /// <summary>
    /// Frame currently being edited; -1 means no frame has been set yet, which makes CanApplyFrame
    /// return false.
    /// </summary>
    private int _currentPartIteratorsCounts = -1;
    private Str _baseAnimator = Str.Empty;
    /// <summary>
    /// Layer order of part names, including "Main"; LayoutParts derives each part's z depth from
    /// its index in this list.
    /// </summary>
    private readonly List<Str> _massPartNames = new List<Str>();
    /// <summary>
    /// Lookup from part name to its entity, including "Main" mapped to the root entity.
    /// </summary>
    private HashMap<Str, Events.Entity> _allParts = new HashMap<Str, Events.Entity>();

    private static readonly Str _compositeMain = Str.create("Main");
    /// <summary>
    /// Z step between neighbouring layers, used by getOffsetZ and LayoutParts.
    /// </summary>
    private static readonly float CompositePosIncrement = 0.0001f;

    public MeshAnimatorEditor(HookHandler hookHandler = null)
        : base(hookHandler)
    {
        // A click on empty space clears the selection, but only while paused, with no Alt or Ctrl
        // held, and not when a left click hit something, so clicks on parts and modifier clicks
        // keep the current selection.
        IListenerHolder mouseClicked = Globals.Events.registerListener<MouseClickEvent>(delegate(MouseClickEvent message)
        {
            if (!Globals.IsPaused())
                return;
            if (Globals.Windows.isAnyAltPressed() || Globals.Windows.isAnyControlPressed())
                return;
            if (Globals.Windows.isRaycastHitsEmpty() == false && message.isLeftButtonClick)
                return;

            // The window is refreshed only if there was something to deselect.
            ClearSelection(_selectedParts.Count != 0);
        }, false);
        // The listener is detached when this subscriber's handlers run, so the global event stays
        // unhooked after the editor goes away.
        addHandler(delegate()
        {
            mouseClicked.unlisten();
        }, null);
    }

    public MeshAnimatorImpl GetMeshAnimator()
    {
        return _ma;
    }

    public MeshAnimatorEditorWindow GetEditedObject()
    {
        return _process;
    }

    public void SetEditedObject(MeshAnimatorEditorWindow process)
    {
        _process = process;
    }

    public int GetCurrentFrame()
    {
        return _currentPartIteratorsCounts;
    }

    public void SetCurrentFrame(int currentPartIteratorsCounts)
    {
        _currentPartIteratorsCounts = currentPartIteratorsCounts;
    }

    public List<Str> GetPartNames()
    {
        return _massPartNames;
    }

    /// <summary>
    /// For example "Hero" gives "Assets/Resources/Common/Animation/custom/HeroMA.txt".
    /// </summary>
    public static string GetCustomAnimationPath(string name)
    {
        return "Assets/Resources/Common/Animation/custom/" + name + "MA.txt";
    }

    public bool HasCompositeRoot()
    {
        return _independentObj != null;
    }

    /// <summary>
    /// Edits are written to a frame only when a frame is set, a window exists and the window marks
    /// that frame as a keyframe; drag, drop and recapture all depend on this.
    /// </summary>
    public bool CanApplyFrame()
    {
        if (_currentPartIteratorsCounts == -1 || _process == null)
            return false;
        return _process.IsKeyFrame(_currentPartIteratorsCounts);
    }

    /// <summary>
    /// Returns a depth behind every existing layer after "Main": with names [Main, A, B] the index
    /// is 0 and the result is -0.0001 * 3 = -0.0003, one step past B's -0.0002 from LayoutParts.
    /// </summary>
    private float getOffsetZ()
    {
        int index = _massPartNames.IndexOf(_compositeMain);
        return -CompositePosIncrement * (_massPartNames.Count - index);
    }

    /// <summary>
    /// Exactly one selected part is returned as is; with none or several selected, the composite
    /// root is returned instead.
    /// </summary>
    public App.Caching.Entity GetSelectedPart()
    {
        if (_selectedParts.Count == 1)
            return _selectedParts[0];
        return _independentObj;
    }

    public Events.Entity GetPartByName(Str str)
    {
        return _allParts.GetValue(str);
    }

    /// <summary>
    /// For each sequence listed in the window, adds a keyframe at frame for the named part; camera
    /// sequences get one per non-null camera slot, others one directly. With sequenceCurrentFrame,
    /// a second keyframe is added at the current frame when the matching checkbox is checked.
    /// </summary>
    public void AddKeyFrames(Str partName, MeshAnimator part, int frame, bool sequenceCurrentFrame = false, bool cameraCurrentIndex = false)
    {
        if (_process == null) return;
        List<DropdownItem> list = _process.GetSequenceWindow().GetSequenceItems();
        App.Caching.Entity partInfo = _allParts.GetValue(partName);
        for (int i = 0; i < list.Count; i++)
        {
            Sequence sequence = _ma.getSequence(list[i].GetItemText());
            if (sequence.myCameras != null)
            {
                for (int j = 0; j < sequence.myCameras.Count(); j++)
                {
                    if (sequence.myCameras.Get(j) == null) continue;
                    KeyFrame keyFrame = KeyFrameBuilder.CreateKeyFrame(partName, partInfo, frame);
                    if (cameraCurrentIndex)
                    {
                        keyFrame.mySequence = list[i].GetItemText();
                        keyFrame.myCamera = j;
                    }

                    KeyFrameBuilder.AddToSequence(keyFrame, sequence.myCameras.Get(j));
                    if (sequenceCurrentFrame)
                    {
                        // The j-th child of the sequence's panel is read as the checkbox for
                        // camera slot j, so child order must match slot order.
                        if (((DropdownItem)((WeightedPanel)list[i]).GetChildren()[j]).SelectChecked) KeyFrameBuilder.AddToSequence(KeyFrameBuilder.CreateKeyFrame(partName, partInfo, GetCurrentFrame()), sequence.myCameras.Get(j));
                    }
                }
            }
            else
            {
                KeyFrame keyFrame2 = KeyFrameBuilder.CreateKeyFrame(partName, partInfo, frame);
                KeyFrameBuilder.AddToSequence(keyFrame2, sequence);
                if (sequenceCurrentFrame)
                {
                    if (list[i].SelectChecked) KeyFrameBuilder.AddToSequence(KeyFrameBuilder.CreateKeyFrame(partName, partInfo, GetCurrentFrame()), sequence);
                }
            }
        }
    }

    /// <summary>
    /// Adds keyframes at frame for every part: into each camera slot of the current sequence when
    /// the window has that sequence selected and it has cameras, otherwise into the current
    /// sequence as returned by _ma.
    /// </summary>
    public void ShowFrame(int frame)
    {
        if (_ma != null)
        {
            bool flag = false;
            if (_process != null)
            {
                flag = _process.GetSequenceWindow().CurrentSequenceSelected;
            }

            Sequence sequence = _ma.getSequence(_ma.getCurrentSequenceName());
            if (sequence.myCameras == null || !flag)
            {
                addCurrentFrameDataForSelecterParts(frame, _ma.getCurrentSequence());
            }
            else
            {
                for (int i = 0; i < sequence.myCameras.Count(); i++)
                {
                    if (sequence.myCameras.Get(i) == null) continue;
                    addCurrentFrameDataForSelecterParts(frame, sequence.myCameras.Get(i), i);
                }
            }
        }
    }

    /// <summary>
    /// The camera tag is set only when the part's own current sequence also has that camera slot,
    /// so parts without per-camera data stay untagged.
    /// </summary>
    private void addCurrentFrameDataForSelecterParts(int frame, Sequence sequence, int orderedCameraKey = -1)
    {
        List<SequencePart> parts = _ma.getParts();
        for (int i = 0; i < parts.Count; i++)
        {
            Str mySequenceName = parts[i].mySequenceName;
            KeyFrame keyFrame = KeyFrameBuilder.CreateKeyFrame(mySequenceName, _allParts.GetValue(mySequenceName), frame);
            if (orderedCameraKey != -1)
            {
                Sequence sequence2 = parts[i].mySequencePart.getSequence(parts[i].mySequencePart.getCurrentSequenceName());
                if (sequence2.myCameras != null && sequence2.myCameras.Get(orderedCameraKey) != null)
                {
                    keyFrame.myCamera = orderedCameraKey;
                }
            }

            KeyFrameBuilder.AddToSequence(keyFrame, sequence);
        }
    }

    /// <summary>
    /// Writes the current transform of every part into its keyframes at the current frame. It does
    /// nothing unless CanApplyFrame holds, so it must run before _currentPartIteratorsCounts
    /// changes to save edits made at the old frame.
    /// </summary>
    private void recapSelectedKeyFrames()
    {
        if (CanApplyFrame() == false)
            return;
        bool flag = false;
        if (_process != null)
        {
            flag = _process.GetSequenceWindow().CurrentSequenceSelected;
        }

        // Controllers are refreshed from animator transforms first, so the keyframes are built
        // from the poses the animators actually show.
        updateParts();
        Sequence sequence = _ma.getSequence(_ma.getCurrentSequenceName());
        if (sequence.myCameras == null || !flag)
        {
            // Outside all-camera mode, a camera sequence is narrowed to the slot of _ma's active
            // camera when that slot exists; otherwise the top-level sequence is used.
            if (sequence.myCameras != null)
            {
                int cameraIndex = _ma.getCameraIndex();
                if (sequence.myCameras.Get(cameraIndex) != null)
                {
                    sequence = sequence.myCameras.Get(cameraIndex);
                }
            }

            List<SequencePart> parts = _ma.getParts();
            updateCurrentFrameDataForSelecterParts(parts, sequence);
        }
        else
        {
            List<SequencePart> parts2 = _ma.getParts();
            for (int i = 0; i < sequence.myCameras.Count(); i++)
            {
                if (sequence.myCameras.Get(i) == null) continue;
                updateCurrentFrameDataForSelecterParts(parts2, sequence.myCameras.Get(i), i);
            }
        }
    }

    /// <summary>
    /// For each part, loadKeyFrames fills mList with that part's keyframes at the current frame.
    /// With none found, a new keyframe is created and appended, and the list is created if missing;
    /// otherwise each found keyframe has its tween parameters cleared and is recaptured from the
    /// part's entity.
    /// </summary>
    private void updateCurrentFrameDataForSelecterParts(List<SequencePart> parts, Sequence sequence, int orderedCameraKey = -1)
    {
        UnorderedList<KeyFrame> mList = new UnorderedList<KeyFrame>(8);
        KeyFrame keyFrame = null;
        for (int i = 0; i < parts.Count; i++)
        {
            Str mySequenceName = parts[i].mySequenceName;
            Str mySequenceName2 = parts[i].mySequenceName;
            sequence.loadKeyFrames(GetCurrentFrame(), mySequenceName2, mList);
            if (mList.IsEmpty())
            {
                keyFrame = KeyFrameBuilder.CreateKeyFrame(mySequenceName, _allParts.GetValue(mySequenceName), GetCurrentFrame());
                if (sequence.myKeyFrames == null)
                {
                    sequence.myKeyFrames = new UnorderedList<KeyFrame>(8);
                }

                sequence.myKeyFrames.Add(keyFrame);
            }
            else
            {
                for (int j = 0; j < mList.Count(); j++)
                {
                    keyFrame = mList.Get(j);
                    keyFrame.clearTweenParameters();
                    KeyFrameBuilder.CaptureKeyFrame(keyFrame, mySequenceName, _allParts.GetValue(mySequenceName), GetCurrentFrame());
                }
            }

            // With a camera key, the tag goes on the keyframe last created or recaptured for this
            // part, and only when the part's own sequence has that camera slot.
            if (orderedCameraKey != -1)
            {
                Sequence sequence2 = parts[i].mySequencePart.getSequence(parts[i].mySequencePart.getCurrentSequenceName());
                if (sequence2.myCameras != null && sequence2.myCameras.Get(orderedCameraKey) != null)
                {
                    keyFrame.myCamera = orderedCameraKey;
                }
            }

            // The sequence's keyframe state is reset after each part, and mList is cleared so the
            // next part's lookup starts empty.
            _ma._resetKeyFrames(sequence);
            mList.Clear();
        }
    }

    /// <summary>
    /// Seeds frame-0 keyframes for every part, but only in sequences or camera slots whose keyframe
    /// list is still null, so data that already exists, such as loaded keyframes, is left alone.
    /// </summary>
    private void addKeyFrameDataForAllParts(List<SequencePart> parts)
    {
        UnorderedList<Str> sequences = _ma.getSequences();
        for (int i = 0; i < sequences.Count(); i++)
        {
            Sequence sequence = _ma.getSequence(sequences.Get(i));
            if (sequence.myCameras != null)
            {
                for (int j = 0; j < sequence.myCameras.Count(); j++)
                {
                    if (sequence.myCameras.Get(j) == null || sequence.myCameras.Get(j).myKeyFrames != null) continue;
                    for (int k = 0; k < parts.Count; k++)
                    {
                        KeyFrame keyFrame = KeyFrameBuilder.CreateKeyFrame(parts[k].mySequenceName, _allParts.GetValue(parts[k].mySequenceName), 0);
                        keyFrame.mySequence = sequences.Get(i);
                        keyFrame.myCamera = j;
                        KeyFrameBuilder.AddToSequence(keyFrame, sequence.myCameras.Get(j));
                    }
                }
            }
            else if (sequence.myKeyFrames == null)
            {
                for (int l = 0; l < parts.Count; l++)
                {
                    KeyFrame keyFrame2 = KeyFrameBuilder.CreateKeyFrame(parts[l].mySequenceName, _allParts.GetValue(parts[l].mySequenceName), 0);
                    keyFrame2.mySequence = sequences.Get(i);
                    keyFrame2.myCamera = 6;
                    KeyFrameBuilder.AddToSequence(keyFrame2, sequence);
                }
            }
        }
    }

    public void removeAnimationForCurrentFrame(int index)
    {
        if (_ma != null)
        {
            Sequence currentSequence = _ma.getCurrentSequence();
            currentSequence.removeKeyFrames(index);
        }
    }

    /// <summary>
    /// Builds a bare entity carrying the components that every part and the root share; callers add
    /// MeshAnimation and RendererReference themselves.
    /// </summary>
    private static Events.Entity createPartObject()
    {
        App.Caching.Entity obj = Globals.Text.CreateEntity();
        obj.AddComponent((Component2)Globals.Text.CreateComponent<NameBinding>());
        obj.AddComponent((Component2)Globals.Text.CreateComponent<LabelData>());
        obj.AddComponent((Component2)Globals.Text.CreateComponent<GroupMembership>());
        obj.AddComponent((Component2)Globals.Text.CreateComponent<ResetCounter>());
        obj.AddComponent((Component2)Globals.Text.CreateComponent<TransformController>());
        obj.AddComponent((Component2)Globals.Text.CreateComponent<WorkBlackboard>());
        obj.AddComponent((Component2)Globals.Text.CreateComponent<FlagData>());
        obj.AddComponent((Component2)Globals.Text.CreateComponent<TweenManager>());
        return (Events.Entity)obj;
    }

    /// <summary>
    /// Creates the root entity and, as a side effect, assigns _ma to its animator, marks it as
    /// composite and starts its default sequence. Any earlier _ma is overwritten without being
    /// destroyed, so ClearParts should run first.
    /// </summary>
    private Events.Entity crtObjectMA(Str filepath)
    {
        Events.Entity v = createPartObject();
        MeshAnimation v2 = v.AddAndGetComponent<MeshAnimation>((Component2)Globals.Text.CreateComponent<MeshAnimation>());
        v2.Animator = AnimatorRegistry.createFromResource(filepath, true);
        RendererReference z = v.AddAndGetComponent<RendererReference>((Component2)Globals.Text.CreateComponent<RendererReference>());
        z.Renderer = v2.Animator.RendererHolder;
        _ma = (MeshAnimatorImpl)v2.Animator;
        _ma._sys_setComposite(true);
        _ma.setSequence(_ma.getDefaultSequence(), false);
        TransformController cM = v.GetComponentById<TransformController>(TransformController.TypeId);
        cM.BaseObject = _ma;
        Globals.Text.AddEntity(v);
        return v;
    }

    /// <summary>
    /// Adds a new part from a resource; returns null when there is no composite root yet. The
    /// part's animation component starts inactive, and the part is registered in _ma, _toolObjs,
    /// _massPartNames and _allParts.
    /// </summary>
    public App.Caching.Entity AddPart(Str filepath, Str partName, PartTypeEnum partType, bool useCameraOffset = true)
    {
        if (_independentObj != null)
        {
            Events.Entity obj = createPartObject();
            TransformController cM = obj.GetComponentById<TransformController>(TransformController.TypeId);
            MeshAnimation v = obj.AddAndGetComponent<MeshAnimation>((Component2)Globals.Text.CreateComponent<MeshAnimation>());
            v.IsActive = false;
            v.Animator = AnimatorRegistry.createFromResource(filepath, true);
            RendererReference z = obj.AddAndGetComponent<RendererReference>((Component2)Globals.Text.CreateComponent<RendererReference>());
            z.Renderer = v.Animator.RendererHolder;
            cM.BaseObject = v.Animator;
            cM.Enabled = true;
            MeshAnimator meshAnimator = (MeshAnimatorImpl)v.Animator;
            Globals.Text.AddEntity(obj);
            if (_process != null)
            {
                // A collider is attached only when a window is present.
                meshAnimator.addCollider(null);
            }

            meshAnimator.setSequence(meshAnimator.getDefaultSequence(), false);
            string text = partName.String;
            int num = 0;
            // Keeps requested names unique within _ma: if "Arm" is taken, "Arm0" is tried, then
            // "Arm1", and so on.
            while (_ma.getPart(Str.create(text)) != null)
            {
                text = partName.String + num;
                num++;
            }

            partName = Str.create(text);
            NameBinding w = obj.GetComponentById<NameBinding>(NameBinding.TypeId);
            w.SetEntityName(obj, partName);
            UnityEngine.Vector3 localPos = UnityEngine.Vector3.zero;
            // The part is placed under the mouse, converted to world space through the main
            // camera, and put at a depth behind every existing layer.
            if (useCameraOffset)
            {
                UnityEngine.Vector3 mousePoint = Globals.Windows.getMousePoint();
                mousePoint = Globals.MainCamera().ScreenToWorldPoint(mousePoint);
                localPos = new UnityEngine.Vector3(mousePoint.x, mousePoint.y, getOffsetZ());
            }

            cM.SetPosition(localPos);
            _ma.addPart(partName, meshAnimator, localPos, partType);
            updatePartObjControllersForIndependent(obj);
            _toolObjs.Add(obj);
            _massPartNames.Add(partName);
            _allParts.Put(partName, obj);
            return obj;
        }

        return null;
    }

    /// <summary>
    /// Creates an editor entity for a part loaded from a file, reusing the part's existing animator
    /// and copying its position, rotation and scale into a controller that starts disabled.
    /// </summary>
    private void addPart(SequencePart part)
    {
        Events.Entity obj = createPartObject();
        MeshAnimation v = obj.AddAndGetComponent<MeshAnimation>((Component2)Globals.Text.CreateComponent<MeshAnimation>());
        v.IsActive = false;
        v.Animator = part.mySequencePart;
        RendererReference z = obj.AddAndGetComponent<RendererReference>((Component2)Globals.Text.CreateComponent<RendererReference>());
        z.Renderer = v.Animator.RendererHolder;
        if (AnimatorRegistry.isTechPartType(part.mySequencePart.PartType))
        {
            // Tech parts get a separate alpha when loaded; SetTechPartsVisible sets it again
            // later.
            part.mySequencePart.RendererHolder.setAlpha(100f);
        }

        NameBinding w = obj.GetComponentById<NameBinding>(NameBinding.TypeId);
        w.SetEntityName(obj, part.mySequenceName);
        TransformController cM = obj.GetComponentById<TransformController>(TransformController.TypeId);
        cM.BaseObject = v.Animator;
        cM.SetPosition(part.mySequencePart.transform.localPosition);
        UnityEngine.Vector3 localScale = part.mySequencePart.transform.localScale;
        cM.SetZRotation(TransformController.NormalizeAngle(part.mySequencePart.transform.localEulerAngles.z));
        cM.SetYRotation(TransformController.NormalizeAngle(part.mySequencePart.transform.localEulerAngles.y));
        cM.SetScale(localScale.x, localScale.y);
        cM.Enabled = false;
        Globals.Text.AddEntity(obj);
        _toolObjs.Add(obj);
        _massPartNames.Add(part.mySequenceName);
        _allParts.Put(part.mySequenceName, obj);
        updatePartObjControllersForIndependent(obj);
    }

    /// <summary>
    /// With isIndependent, the part responds to hover, click and drag; otherwise every callback is
    /// cleared and hover is disabled, so the part cannot be picked.
    /// </summary>
    private void updatePartObjControllersForIndependent(Events.Entity obj, bool isIndependent = true)
    {
        if (isIndependent)
        {
            SpotHelper.SetHoverColliderEnabled(obj, true);
            SpotHelper.SetupDragAndClick(obj,
                delegate()
                {
                    // Click: Shift toggles this part in the selection, a plain click makes it the
                    // only selected part; this only works while the animator is paused and a
                    // window exists.
                    if (_process != null && _ma.Pause)
                    {
                        if (Globals.Windows.isAnyShiftPressed())
                        {
                            if (_selectedParts.IndexOf(obj) == -1)
                            {
                                AddToSelection(obj, true);
                            }
                            else
                            {
                                RemoveFromSelection(obj, true);
                            }
                        }
                        else
                        {
                            ClearSelection(false);
                            AddToSelection(obj, true);
                        }
                    }
                },
                delegate()
                {
                    // Drag start: selects the part if needed and enables its controller, then
                    // turns off hover on every unselected part so the drag does not pick them up.
                    if (_ma.Pause && CanApplyFrame())
                    {
                        if (_selectedParts.IndexOf(obj) == -1)
                        {
                            AddToSelection(obj, true);
                            TransformController cM = obj.GetComponentById<TransformController>(TransformController.TypeId);
                            cM.Enabled = true;
                        }
                        else
                        {
                            SelectPart(obj);
                        }

                        for (int i = 0; i < _toolObjs.Count; i++)
                        {
                            Events.Entity toolObj = _toolObjs[i];
                            if (!_selectedParts.Contains(toolObj))
                            {
                                SpotHelper.SetHoverColliderEnabled(toolObj, false);
                            }
                        }
                    }
                },
                delegate(UnityEngine.Vector3 delta)
                {
                    // Drag move: moves every selected part by the pointer delta in x and y, only
                    // on an editable paused frame; the properties window is refreshed once per
                    // moved part.
                    if (_ma.Pause && CanApplyFrame())
                    {
                        for (int i = 0; i < _selectedParts.Count; i++)
                        {
                            App.Caching.Entity selectedPart = _selectedParts[i];
                            TransformController cM = selectedPart.GetComponentById<TransformController>(TransformController.TypeId);
                            cM.PositionX += delta.x;
                            cM.PositionY += delta.y;
                            _process.RefreshPropertiesWindow();
                        }
                    }
                },
                delegate()
                {
                    // Drag end: turns hover back on for all parts, including those switched off at
                    // drag start.
                    for (int i = 0; i < _toolObjs.Count; i++)
                    {
                        App.Caching.Entity toolObj = _toolObjs[i];
                        SpotHelper.SetHoverColliderEnabled(toolObj, true);
                    }
                },
                noOpCallback,
                noOpCallback2);
        }
        else
        {
            SpotHelper.SetHoverColliderEnabled(obj, false);
            SpotHelper.SetupDragAndClick(obj, null, null, null, null, null, null);
        }
    }

    public void SelectPart(Events.Entity part)
    {
        ClearSelection(false);
        AddToSelection(part);
    }

    /// <summary>
    /// Before enabling the controller, its position, Z and Y rotation and scale are copied from the
    /// animator's transform, so the controller starts from the pose shown on screen.
    /// </summary>
    public void AddToSelection(Events.Entity part, bool useController = true)
    {
        _selectedParts.Add(part);
        SpotHelper.SetSelectorVisible(part, true, null);
        TransformController cM = part.GetComponentById<TransformController>(TransformController.TypeId);
        MeshAnimation v = part.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
        cM.SetPosition(v.Animator.transform.localPosition);
        UnityEngine.Vector3 localScale = v.Animator.transform.localScale;
        cM.SetZRotation(TransformController.NormalizeAngle(v.Animator.transform.localEulerAngles.z));
        cM.SetYRotation(TransformController.NormalizeAngle(v.Animator.transform.localEulerAngles.y));
        cM.SetScale(localScale.x, localScale.y);
        cM.Enabled = true;
        if (useController)
        {
            RefreshEditedObject();
        }
    }

    public void RemoveFromSelection(Events.Entity part, bool useController = true)
    {
        SpotHelper.SetSelectorVisible(part, false, null);
        _selectedParts.Remove(part);
        TransformController cM = part.GetComponentById<TransformController>(TransformController.TypeId);
        cM.Enabled = false;
        if (useController)
        {
            RefreshEditedObject();
        }
    }

    /// <summary>
    /// Hides the selectors and disables the controllers of the selected parts, then disables the
    /// controller of every part, whether it was selected or not.
    /// </summary>
    public void ClearSelection(bool useController = true)
    {
        for (int i = 0; i < _selectedParts.Count; i++)
        {
            App.Caching.Entity v = _selectedParts[i];
            SpotHelper.SetSelectorVisible(v, false, null);
            TransformController cM = v.GetComponentById<TransformController>(TransformController.TypeId);
            cM.Enabled = false;
        }

        _selectedParts.Clear();
        for (int j = 0; j < _toolObjs.Count; j++)
        {
            TransformController cM2 = _toolObjs[j].GetComponentById<TransformController>(TransformController.TypeId);
            cM2.Enabled = false;
        }

        if (useController)
        {
            RefreshEditedObject();
        }
    }

    /// <summary>
    /// Restacks depths from the layer order: parts before "Main" get positive z, "Main" and later
    /// get zero or negative. With [A, Main, B, C], index 1 gives A +0.0001, the root 0, B -0.0001
    /// and C -0.0002.
    /// </summary>
    public void LayoutParts()
    {
        ClearSelection(true);
        int num = _massPartNames.IndexOf(_compositeMain);
        // The root animator is placed at z 0, matching the zero offset that "Main" itself would
        // get.
        _ma.transform.localPosition = new UnityEngine.Vector3(_ma.transform.localPosition.x, _ma.transform.localPosition.y, 0f);
        for (int num2 = num - 1; num2 >= 0; num2--)
        {
            MeshAnimator obj = _allParts.GetValue(_massPartNames[num2]).GetComponentById<MeshAnimation>(MeshAnimation.TypeId).Animator;
            UnityEngine.Vector3 localPosition = new UnityEngine.Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, CompositePosIncrement * (num - num2));
            obj.transform.localPosition = localPosition;
        }

        for (int i = num; i < _massPartNames.Count; i++)
        {
            MeshAnimator obj2 = _allParts.GetValue(_massPartNames[i]).GetComponentById<MeshAnimation>(MeshAnimation.TypeId).Animator;
            UnityEngine.Vector3 localPosition2 = new UnityEngine.Vector3(obj2.transform.localPosition.x, obj2.transform.localPosition.y, 0f - CompositePosIncrement * (i - num));
            obj2.transform.localPosition = localPosition2;
        }
    }

    /// <summary>
    /// Reorders the layer list by current depth, highest z first, which matches the order
    /// LayoutParts produces.
    /// </summary>
    public void SortParts()
    {
        _massPartNames.Sort(compareParts);
    }

    /// <summary>
    /// Ctrl+S saves under the name typed in the window, using the current category; every key is
    /// then also passed on to the selected parts.
    /// </summary>
    public void OnKeyDown(KeyDownEvent message)
    {
        switch (message.myKeyCode)
        {
        case KeyCode.S:
            if (Globals.Windows.isAnyControlPressed())
            {
                SaveAnimator(_process.MainPanel.NewObjectNameInput.getText(), _categoryCurrent);
            }

            break;
        }

        onSelectedKeyEvent(message);
    }

    /// <summary>
    /// Ignored once Globals.IsStarted is true. The loop runs over a snapshot, backwards, because
    /// Delete removes parts from _selectedParts during the loop.
    /// </summary>
    private void onSelectedKeyEvent(KeyDownEvent kEvent)
    {
        if (Globals.IsStarted)
        {
            return;
        }

        Events.Entity[] selectedParts = _selectedParts.ToArray();
        for (int num = selectedParts.Length - 1; num >= 0; num--)
        {
            Events.Entity obj = selectedParts[num];
            modifyPartByKEvent(kEvent, obj);
        }
    }

    private void modifyPartByKEvent(KeyDownEvent kEvent, Events.Entity selectedPart)
    {
        switch (kEvent.myKeyCode)
        {
        case KeyCode.UpArrow:
            modify(selectedPart, Globals.Windows.isAnyShiftPressed(), 0f, 0.01f);
            _process.RefreshPropertiesWindow();
            break;
        case KeyCode.DownArrow:
            modify(selectedPart, Globals.Windows.isAnyShiftPressed(), 0f, -0.01f);
            _process.RefreshPropertiesWindow();
            break;
        case KeyCode.LeftArrow:
            modify(selectedPart, Globals.Windows.isAnyShiftPressed(), -0.01f, 0f);
            _process.RefreshPropertiesWindow();
            break;
        case KeyCode.RightArrow:
            modify(selectedPart, Globals.Windows.isAnyShiftPressed(), 0.01f, 0f);
            _process.RefreshPropertiesWindow();
            break;
        case KeyCode.Delete:
        {
            // The window is refreshed on deselection only when this is the last selected part; the
            // full refresh follows at the end anyway.
            RemoveFromSelection(selectedPart, _selectedParts.Count == 1);
            TransformController cM = selectedPart.GetComponentById<TransformController>(TransformController.TypeId);
            cM.BaseObject.destroy();
            MeshAnimation v = selectedPart.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            _ma.removePart(v.Animator);
            NameBinding w = selectedPart.GetComponentById<NameBinding>(NameBinding.TypeId);
            // The bound name is read before the entity is removed, since it is the key in
            // _massPartNames and _allParts.
            Str str = w.BoundName;
            Globals.Text.RemoveEntity(selectedPart);
            _toolObjs.Remove(selectedPart);
            _massPartNames.Remove(str);
            _allParts.Remove(str);
            // Depths are recomputed so the remaining layers stay spaced without gaps.
            LayoutParts();
            _process.GetLayersWindow().RebuildLayerParts();
            RefreshEditedObject();
            break;
        }
        }
    }

    /// <summary>
    /// Holding Shift (isAnyModifierReady) multiplies the step by ten, so an arrow key moves 0.01,
    /// or 0.1 with Shift. The controller is enabled only while the move is applied and is left
    /// disabled afterwards.
    /// </summary>
    private void modify(App.Caching.Entity selectedPart, bool isAnyModifierReady, float dx, float dy)
    {
        if (isAnyModifierReady)
        {
            dx *= 10f;
            dy *= 10f;
        }

        TransformController cM = selectedPart.GetComponentById<TransformController>(TransformController.TypeId);
        cM.Enabled = true;
        cM.PositionX += dx;
        cM.PositionY += dy;
        cM.Enabled = false;
    }

    /// <summary>
    /// Tech parts get alpha 0.5 and become pickable when shown, or alpha 0.1 and unpickable when
    /// hidden; other parts are untouched.
    /// </summary>
    public void SetTechPartsVisible(bool isTechPart)
    {
        for (int i = 0; i < _toolObjs.Count; i++)
        {
            MeshAnimation v = _toolObjs[i].GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            if (AnimatorRegistry.isTechPartType(v.Animator.PartType))
            {
                if (isTechPart)
                {
                    v.Animator.RendererHolder.setAlpha(0.5f);
                }
                else
                {
                    v.Animator.RendererHolder.setAlpha(0.1f);
                }

                updatePartObjControllersForIndependent(_toolObjs[i], isTechPart);
            }
        }
    }

    public void RefreshEditedObject()
    {
        _process.ShowMainPanel();
    }

    /// <summary>
    /// Destroys each part's animator and entity, clears all part collections, then removes the root
    /// entity and destroys _ma. The root is handled separately because it is not in _toolObjs.
    /// </summary>
    public void ClearParts()
    {
        for (int i = 0; i < _toolObjs.Count; i++)
        {
            App.Caching.Entity obj = _toolObjs[i];
            MeshAnimation v = obj.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            if (v.Animator != null)
            {
                v.Animator.destroy();
            }

            Globals.Text.RemoveEntity(obj);
        }

        _selectedParts.Clear();
        _toolObjs.Clear();
        _massPartNames.Clear();
        _allParts.Clear();
        if (_independentObj != null)
        {
            Globals.Text.RemoveEntity(_independentObj);
            _independentObj = null;
        }

        if (_ma != null)
        {
            _ma.destroy();
            _ma = null;
        }
    }

    /// <summary>
    /// Loads an animator by name, replacing any composite already open. Without stored data, it
    /// starts an empty composite; composite data is loaded with its parts; any other animator is
    /// wrapped as the single part of a new composite.
    /// </summary>
    public void LoadAnimator(Str filename)
    {
        if (HasCompositeRoot())
        {
            ClearParts();
            if (_process != null)
            {
                _process.GetSequenceWindow().ClearSequenceItems();
            }
        }

        JsonSerializer json = AnimatorRegistry.getJson(filename);
        if (json == null)
        {
            // No stored data: the root is built from the "_sys_" resource and only "Main" is
            // registered.
            _independentObj = crtObjectMA(Str.create("_sys_"));
            NameBinding w = _independentObj.GetComponentById<NameBinding>(NameBinding.TypeId);
            w.SetEntityName(_independentObj, _compositeMain);
            _massPartNames.Add(_compositeMain);
            _allParts.Put(_compositeMain, _independentObj);
        }
        else if (json.getBool("composite", false))
        {
            _baseAnimator = json.getStr("base");
            // When the stored base is the same object as Str.Empty, the loaded file itself becomes
            // the base animator.
            if (ReferenceEquals(_baseAnimator, Str.Empty))
            {
                _baseAnimator = filename;
            }

            _independentObj = crtObjectMA(filename);
            _categoryCurrent = AnimatorRegistry.getCategory(filename);
            NameBinding w2 = _independentObj.GetComponentById<NameBinding>(NameBinding.TypeId);
            w2.SetEntityName(_independentObj, _compositeMain);
            _massPartNames.Add(_compositeMain);
            _allParts.Put(_compositeMain, _independentObj);
            List<SequencePart> parts = _ma.getParts();
            for (int i = 0; i < parts.Count; i++)
            {
                SequencePart sequencePart = parts[i];
                // Only independent parts get editor entities; the other parts stay inside _ma
                // without handles.
                if (sequencePart.myIndependent)
                {
                    addPart(sequencePart);
                }
            }

            addKeyFrameDataForAllParts(parts);
        }
        else
        {
            // Plain animator: a "_sys_" root is created, the file is added as a part named after
            // itself at the origin, and its sequence names are mirrored onto the root so keyframes
            // can be seeded for each one.
            _independentObj = crtObjectMA(Str.create("_sys_"));
            _baseAnimator = filename;
            _categoryCurrent = AnimatorRegistry.getCategory(filename);
            NameBinding w3 = _independentObj.GetComponentById<NameBinding>(NameBinding.TypeId);
            w3.SetEntityName(_independentObj, _compositeMain);
            _massPartNames.Add(_compositeMain);
            _allParts.Put(_compositeMain, _independentObj);
            updatePartObjControllersForIndependent(_independentObj);
            App.Caching.Entity selectedPart = AddPart(filename, filename, PartTypeEnum.normal, false);
            MeshAnimation v = selectedPart.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            v.Animator.setSequence(v.Animator.getDefaultSequence(), false);
            addAnimation(_ma, v.Animator);
            _ma.setSequence(_ma.getDefaultSequence(), false);
            addKeyFrameDataForAllParts(_ma.getParts());
        }

        // The root is moved to the origin whichever branch ran.
        TransformController cM = _independentObj.GetComponentById<TransformController>(TransformController.TypeId);
        cM.PositionX = 0f;
        cM.PositionY = 0f;
        if (_process != null)
        {
            _process.SetObjectNameText(filename.String);
            _process.GetEditorCanvas().addChild(_ma, default(UnityEngine.Vector3), false);
            _process.GetSequenceWindow().RebuildSequenceList();
            _process.RefreshTimelineKeyFrames();
            _process.SetMainPanelEnabled(false);
        }

        if (_process != null)
        {
            // With a window, the editor pauses on frame 0, which also captures keyframes and syncs
            // controllers; without one, only the controllers are synced from the animator
            // transforms.
            SetPausedFrame(0);
        }
        else
        {
            updateParts();
            recapSelectedKeyFrames();
        }

        if (_process != null)
        {
            RefreshEditedObject();
            SetTechPartsVisible(EditorConfig.GetBool("TechPartActive", true));
        }
    }

    /// <summary>
    /// Replaces the root's idle sequence with placeholders for each sequence of the added animator:
    /// a 30 FPS sequence with one empty frame that records the source frame count in
    /// myFramesCountForComposite. Camera sequences are mirrored slot by slot, and null slots stay
    /// unset.
    /// </summary>
    private static void addAnimation(MeshAnimatorImpl mainAnimator, MeshAnimator addAnimator)
    {
        mainAnimator._sys_removeSequence(SystemStrings.str_idle0);
        UnorderedList<Str> sequences = addAnimator.getSequences();
        for (int i = 0; i < sequences.Count(); i++)
        {
            Str str = sequences.Get(i);
            Sequence sequence = addAnimator.getSequence(str);
            if (sequence.myCameras != null)
            {
                Sequence sequence2 = new Sequence();
                sequence2.myCameras = new UnorderedList<Sequence>(8);
                for (int j = 0; j < sequence.myCameras.Count(); j++)
                {
                    if (sequence.myCameras.Get(j) != null)
                    {
                        sequence2.myCameras.SetItem(j, new Sequence());
                        sequence2.myCameras.Get(j).myFPS = 30;
                        sequence2.myCameras.Get(j).myFrames = new Frame[1];
                        Frame frame = new Frame();
                        sequence2.myCameras.Get(j).myFrames[0] = frame;
                        if (sequence.myCameras.Get(j).myFrames != null)
                        {
                            sequence2.myCameras.Get(j).myFramesCountForComposite = sequence.myCameras.Get(j).myFrames.Length;
                        }
                    }
                }

                mainAnimator._sys_addSequence(str, sequence2);
                continue;
            }

            Sequence sequence3 = new Sequence();
            sequence3.myFPS = 30;
            sequence3.myFrames = new Frame[1];
            Frame frame2 = new Frame();
            sequence3.myFrames[0] = frame2;
            if (sequence.myFrames != null)
            {
                sequence3.myFramesCountForComposite = sequence.myFrames.Length;
            }

            mainAnimator._sys_addSequence(str, sequence3);
        }
    }

    /// <summary>
    /// Camera sequences are written slot by slot under "name/index", for example "walk/3"; null
    /// slots end at the null check. Each leaf is written with one full-texture frame, its composite
    /// frame count when positive, and its keyframes.
    /// </summary>
    private void serializeSequenceForComposite(AnimatorObjectSerializer animatorObject, Sequence sequence, string sequenceName)
    {
        if (sequence == null)
        {
            return;
        }

        if (sequence.myCameras != null)
        {
            for (int i = 0; i < sequence.myCameras.Count(); i++)
            {
                serializeSequenceForComposite(animatorObject, sequence.myCameras.Get(i), sequenceName + "/" + i);
            }

            return;
        }

        AnimatorSequenceSerializer animatorSequenceSerializer = new AnimatorSequenceSerializer(sequenceName, 30);
        animatorObject.addSequence(animatorSequenceSerializer);
        if (sequence.myFramesCountForComposite > 0)
        {
            animatorSequenceSerializer.setCompositeFrameCount(sequence.myFramesCountForComposite);
        }

        AnimatorFrameSerializer animatorFrameSerializer = new AnimatorFrameSerializer();
        animatorFrameSerializer.PX = 0.5f;
        animatorFrameSerializer.PY = 0.5f;
        animatorFrameSerializer.W = 1f;
        animatorFrameSerializer.H = 1f;
        animatorFrameSerializer.U = 0f;
        animatorFrameSerializer.V = 0f;
        animatorFrameSerializer.CU = 1f;
        animatorFrameSerializer.CV = 1f;
        animatorSequenceSerializer.addFrame(animatorFrameSerializer);
        if (sequence.myKeyFrames != null && sequence.myKeyFrames.Count() > 0)
        {
            JsonSerializer.Array array = animatorSequenceSerializer.Serializer.addArray("keyframes", null);
            for (int j = 0; j < sequence.myKeyFrames.Count(); j++)
            {
                JsonSerializer serializer = array.addItem();
                KeyFrame keyFrame = sequence.myKeyFrames.Get(j);
                // The keyframe's part reference is resolved against _ma before serializing, so it
                // points to the current part object.
                keyFrame.myPart = keyFrame.getPart(_ma);
                keyFrame.serialize(serializer);
            }
        }
    }

    /// <summary>
    /// Captures the current frame first so unsaved drags are included. Returns null when there is
    /// no composite root; a null category falls back to the category of the loaded animator.
    /// </summary>
    public AnimatorObjectSerializer SaveAnimator(string outputFileName, string category = null, bool outputToFile = true)
    {
        recapSelectedKeyFrames();
        if (_independentObj == null)
        {
            return null;
        }

        if (category == null)
        {
            category = _categoryCurrent;
        }

        AnimatorSerializer animatorSerializer = new AnimatorSerializer(string.Empty, AnimatorType.meshAnimator);
        AnimatorObjectSerializer animatorObjectSerializer = new AnimatorObjectSerializer(outputFileName, category, true);
        animatorSerializer.addObject(animatorObjectSerializer);
        UnorderedList<Str> sequences = _ma.getSequences();
        for (int i = 0; i < sequences.Count(); i++)
        {
            Str arg = sequences.Get(i);
            Sequence sequence = _ma.getSequence(arg);
            serializeSequenceForComposite(animatorObjectSerializer, sequence, arg.String);
        }

        animatorObjectSerializer.Serializer.add("base", _baseAnimator);
        List<SequencePart> parts = _ma.getParts();
        for (int j = 0; j < parts.Count; j++)
        {
            SequencePart sequencePart = parts[j];
            // Only independent parts are written, each with its command list when that list is
            // non-empty.
            if (sequencePart.myIndependent)
            {
                AnimatorPartSerializer animatorPartSerializer = new AnimatorPartSerializer(sequencePart.mySequencePart.getName().String, sequencePart.mySequenceName.String, sequencePart.mySequencePart.PartType);
                animatorObjectSerializer.addPart(animatorPartSerializer);
                UnorderedList<KeyFrameCommand> commands = sequencePart.mySequencePart.myCommands;
                if (commands != null && commands.Count() > 0)
                {
                    JsonSerializer.Array array = animatorPartSerializer.Serializer.addArray("commands", null);
                    for (int k = 0; k < commands.Count(); k++)
                    {
                        JsonSerializer serializer = array.addItem();
                        commands.Get(k).serialize(serializer);
                    }
                }
            }
        }

        if (outputToFile)
        {
            string meshAnimFilePath = GetCustomAnimationPath(outputFileName);
            FileInfo fileInfo = new FileInfo(meshAnimFilePath);
            // Any existing file at the target path is deleted before writing.
            if (fileInfo.Exists)
            {
                fileInfo.Delete();
            }

            animatorSerializer.writeToFile(meshAnimFilePath);
            // These fields are added after the file has been written and then passed to the
            // registry; the category is copied from the serializer's "t" entry.
            animatorObjectSerializer.Serializer.add("ver", "1.0");
            animatorObjectSerializer.Serializer.add("format", "meshAnimator");
            animatorObjectSerializer.Serializer.add("category", animatorObjectSerializer.Serializer.getString("t"));
            AnimatorRegistry.registerNewObject(animatorObjectSerializer.Serializer);
            AnimatorImporter.importAnimation();
        }

        return animatorObjectSerializer;
    }

    /// <summary>
    /// Deselects, tears down all parts and the root, unpauses, returns to the previous level or
    /// window, then destroys this subscriber.
    /// </summary>
    public void CloseEditor()
    {
        ClearSelection(false);
        ClearParts();
        CheatController.ClearDebugCheats();
        Globals.IsPaused(false);
        Globals.Levels.loadLevelOrWindow(Globals.Levels.getPreviousStatePath(), 0);
        destroy();
    }

    /// <summary>
    /// Copies each part animator's position, Z and Y rotation and scale into its controller; the
    /// root is not included because it is not in _toolObjs.
    /// </summary>
    private void updateParts()
    {
        for (int i = 0; i < _toolObjs.Count; i++)
        {
            App.Caching.Entity v = _toolObjs[i];
            TransformController cM = v.GetComponentById<TransformController>(TransformController.TypeId);
            MeshAnimation v2 = v.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            cM.SetPosition(v2.Animator.transform.localPosition);
            UnityEngine.Vector3 localScale = v2.Animator.transform.localScale;
            cM.SetZRotation(TransformController.NormalizeAngle(v2.Animator.transform.localEulerAngles.z));
            cM.SetYRotation(TransformController.NormalizeAngle(v2.Animator.transform.localEulerAngles.y));
            cM.SetScale(localScale.x, localScale.y);
        }
    }

    /// <summary>
    /// The recapture must run before the frame index changes, so edits are stored at the frame they
    /// were made on; the animator is then paused, seeked and the controllers synced.
    /// </summary>
    public void SetPausedFrame(int frameIdx)
    {
        if (_ma != null)
        {
            recapSelectedKeyFrames();
            _currentPartIteratorsCounts = frameIdx;
            _ma.Pause = true;
            _ma.setFrame(frameIdx);
            updateParts();
            if (_process != null)
            {
                _process.ShowMainPanel();
                _process.GetLayersWindow().Reload();
            }
        }
    }

    public void UpdateSequence()
    {
        recapSelectedKeyFrames();
    }

    /// <summary>
    /// With cameras, the sequence gets 8 slots, each a one-frame sequence; without, it is a single
    /// one-frame sequence. Each part then gets a keyframe at frame 0. A window must exist, since
    /// its sequence list is rebuilt at the end.
    /// </summary>
    public void CreateSequence(string sequenceName, bool camerasEnabled = true)
    {
        Str str = Str.create(sequenceName);
        Sequence sequence;
        if (camerasEnabled)
        {
            sequence = new Sequence();
            sequence.myCameras = new UnorderedList<Sequence>(8);
            for (int i = 0; i < 8; i++)
            {
                sequence.myCameras.SetItem(i, createCameraSubframe());
            }

            _ma._sys_addSequence(str, sequence);
        }
        else
        {
            sequence = createCameraSubframe();
            _ma._sys_addSequence(str, sequence);
        }

        List<SequencePart> parts = _ma.getParts();
        for (int j = 0; j < parts.Count; j++)
        {
            Str mySequenceName = parts[j].mySequenceName;
            App.Caching.Entity partInfo = _allParts.GetValue(mySequenceName);
            KeyFrameBuilder.AddToSequence(KeyFrameBuilder.CreateKeyFrame(mySequenceName, partInfo, 0), sequence);
        }

        _process.GetSequenceWindow().RebuildSequenceList();
    }

    private static Sequence createCameraSubframe()
    {
        Sequence sequence = new Sequence();
        sequence.myFrames = new Frame[1];
        Frame frame = new Frame();
        sequence.myFrames[0] = frame;
        return sequence;
    }

    /// <summary>
    /// Applies only when exactly one part is selected. The string must name a PartTypeEnum member,
    /// or Enum.Parse throws ArgumentException; tech types also get alpha 0.5.
    /// </summary>
    public void SetPartType(Str partIdx)
    {
        if (_selectedParts.Count == 1)
        {
            MeshAnimation v = _selectedParts[0].GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            v.Animator.PartType = (PartTypeEnum)Enum.Parse(typeof(PartTypeEnum), partIdx.String);
            if (AnimatorRegistry.isTechPartType((PartTypeEnum)Enum.Parse(typeof(PartTypeEnum), partIdx.String)))
            {
                v.Animator.RendererHolder.setAlpha(0.5f);
            }
        }
    }

    private static void noOpCallback()
    {
    }

    private static void noOpCallback2()
    {
    }

    /// <summary>
    /// Orders names by their animator's local z, highest first; depths equal under
    /// NIMathUtils.equal compare as 0.
    /// </summary>
    private int compareParts(Str p1, Str p2)
    {
        App.Caching.Entity partInfo = _allParts.GetValue(p1);
        App.Caching.Entity partInfo2 = _allParts.GetValue(p2);
        MeshAnimator v = partInfo.GetComponentById<MeshAnimation>(MeshAnimation.TypeId).Animator;
        MeshAnimator v2 = partInfo2.GetComponentById<MeshAnimation>(MeshAnimation.TypeId).Animator;
        if (NIMathUtils.equal(v.transform.localPosition.z, v2.transform.localPosition.z))
        {
            return 0;
        }

        if (v.transform.localPosition.z > v2.transform.localPosition.z)
        {
            return -1;
        }

        return 1;
    }
}
}
