/*
 * Hosts the mesh animator editor UI and links it to the shared MeshAnimatorEditor. On creation it
 * registers itself with the editor and builds its canvas child. It opens the toolbar, properties,
 * layers and sequence windows as HUD windows and attaches a timeline panel to the UI canvas.
 * Toolbar buttons, mouse and key input, and editor events are routed into editor calls: saving,
 * closing or switching objects behind confirmation dialogs, and adding parts. Timeline callbacks
 * forward play, pause, frame and key-frame edits to the editor. A ticker listener keeps the
 * timeline's current-frame marker in step with the running animator.
 */
using AnimationEditor;
using App.Caching;
using App.Collections;
using App.Data;
using App.Editor.Panels;
using App.Math;
using AppGlobals;
using EditorFactories;
using Events;
using ni.animation.mesh;
using ni.camera;
using ni.game.based;
using ni.game.based.ui;
using ni.ui;
using ni.ui.std;
using ni.ui.std.timeline;
using ni.utils.str;
using UnityEngine;
using Entity = App.Caching.Entity;

namespace EditorPanels {
    public class MeshAnimatorEditorWindow : UIWindowBase {
        /// <remarks>
        /// Имя класса окна
        /// </remarks>
        public static readonly Str WindowName = Str.create("MeshAnimatorEditorWindow");

        public static readonly Str TimelineWindowPath = Str.create("Data/Windows/MAEditorComponents/EditorTimelineWindow");
        /// <summary>
        /// Shared editor taken in onCreated; every handler and public method below dereferences it,
        /// so none of them may run before onCreated.
        /// </summary>
        private MeshAnimatorEditor editor;
        public EditorToolbarWindow MainPanel;
        private BaseObject editorCanvas;
        /// <summary>
        /// Only SetCurrentWindowType assigns this; until then it holds the enum's default value.
        /// </summary>
        private ActionKind currentWindowType;
        private ObjectInfoWindow propertiesWindow;
        private LayerPartsWindow layersWindow;
        private SequenceWindow sequenceWindow;
        private TimelinePanel timelinePanel;
        /// <summary>
        /// Non-null once the ticker listener is registered, which keeps EnsureTimelinePanel from
        /// adding OnTick to the ticker a second time.
        /// </summary>
        private FloatCallback tickCallback;

        public MeshAnimatorEditorWindow() {
        }

        public TimelinePanel TimelinePanel {
            get { return this.timelinePanel; }
            set { this.timelinePanel = value; }
        }

        protected override void onCreated() {
            base.onCreated();
            this.editor = CheatController.GetDebugCheats();
            // Registers this window with the editor, so that editor.GetEditedObject() returns it;
            // OnPlay relies on this to reach ResetMainPanel.
            this.editor.SetEditedObject(this);
            this.editorCanvas = createObject<BaseObject>(null, true);
            this.editorCanvas.name = "ObjectEditorCanvas";
            TransformUtils.SetPositionZ(this.editorCanvas.transform, 900F);
            this.addChild(this.editorCanvas, default(Vector3), false);
            this.MainPanel =
                Globals.Windows.openWindow<EditorToolbarWindow>(Str.create("Data/Windows/MAEditorComponents/MeshAnimatorEditorMainPanel"), WindowType.HUD, default(Vector3), null);
            this.MainPanel.SetParentWindow(this);
            this.propertiesWindow = Globals.Windows.openWindow<ObjectInfoWindow>(Str.create("Data/Windows/MAEditorComponents/MeshAnimatorEditorPropertiesWindow"), WindowType.HUD, default(Vector3), null);
            this.layersWindow = Globals.Windows.openWindow<LayerPartsWindow>(Str.create("Data/Windows/MAEditorComponents/MeshAnimatorEditorLayersWindow"), WindowType.HUD, default(Vector3), null);
            // The layers window starts hidden, and the properties window is installed as the
            // toolbar's initial additional window.
            this.layersWindow.hideNow();
            this.sequenceWindow = Globals.Windows.openWindow<SequenceWindow>(Str.create("Data/Windows/MAEditorComponents/MeshAnimatorEditorSequenceWindow"), WindowType.HUD, default(Vector3), null);
            this.MainPanel.SetAdditionalWindow(this.propertiesWindow);
            // Uses the stored X, or by default the camera's right-top X minus half the properties
            // window width. For example, with right-top X 10 and width 4 the result is 8. The
            // sequence window is then shifted one of its own widths further left, so with width 3
            // it lands at 5.
            var lpositionX = EditorConfig.GetFloat("AdditionalWindowPositionX", CameraUtils.getRightTopPoint().x - this.propertiesWindow.getWindowSize().x / 2F);
            this.propertiesWindow.transform.position = TransformUtils.WithX(this.propertiesWindow.transform.position, lpositionX);
            this.sequenceWindow.transform.position = TransformUtils.WithX(this.sequenceWindow.transform.position, lpositionX - this.sequenceWindow.getWindowSize().x);
            // The timeline must exist before any handler runs, because OnTimelinePressed, OnTick
            // and IsKeyFrame use timelinePanel without a null check.
            this.EnsureTimelinePanel();
            // Writes the position back so the next window opened starts from the same X.
            EditorConfig.SetFloat("AdditionalWindowPositionX", lpositionX, true);
            // The toolbar layout may lack any of these buttons, so each listener is attached only
            // when the button was found.
            if (this.MainPanel.ExitButton != null) {
                this.MainPanel.ExitButton.addListener(this.OnExitPressed);
            }

            this.listenEvents<ObjectCategoryChangedEvent>(this.OnObjectCategoryChanged);
            if (this.MainPanel.SaveButton != null) {
                this.MainPanel.SaveButton.addListener(this.OnSavePressed);
            }

            if (this.MainPanel.TimelineButton != null) {
                this.MainPanel.TimelineButton.addListener(this.OnTimelinePressed);
            }

            this.listenEvents<MouseClickEvent>(this.OnMouseClick);
            this.listenEvents<KeyDownEvent>(this.OnKeyDown);
            this.listenEvents<NewObjectRequestedEvent>(this.OnNewObjectRequested);
            this.listenEvents<SequenceChangedEvent>(this.OnSequenceChanged);
            this.addDestroyHandler(() => { }, null);
        }

        /// <remarks>
        /// Апдейт таймлинии для выбранного меша
        /// </remarks>
        public void RefreshTimelineKeyFrames() {
            if (this.timelinePanel == null) {
                this.EnsureTimelinePanel();
            }

            this.timelinePanel.reset();
            var capturedMeshAnimator = this.editor.GetMeshAnimator();
            if (capturedMeshAnimator != null) {
                var seq = capturedMeshAnimator.getCurrentSequence();
                if (seq.myKeyFrames != null) {
                    for (int i = 0; i < seq.myKeyFrames.Count(); i++) {
                        KeyFrame captured = seq.myKeyFrames.Get(i);
                        this.timelinePanel.getTimelineGrid().setKeyFrame(captured.myFrame, true, false);
                    }

                    this.timelinePanel.getTimelineGrid().setLastFrame(capturedMeshAnimator.SequenceFrameCount - 1, true);
                }
            }
        }

        /// <remarks>
        /// Создание таймлинии
        /// </remarks>
        public void EnsureTimelinePanel() {
            if (this.timelinePanel == null) {
                var canvas = UIHelper.getOrCreateCanvas();
                var canvasTransform = canvas.GetComponent<RectTransform>();
                this.timelinePanel = TimelinePanel.create();
                TransformUtils.AttachChild(canvas, this.timelinePanel.gameObject, false);
                var timelineTransform = this.timelinePanel.getRectTransform();
                timelineTransform.position =
                        new Vector3(0.5F * (canvasTransform.rect.width - timelineTransform.rect.width), timelineTransform.rect.height, 0);
                if (this.tickCallback == null) {
                    this.tickCallback = this.OnTick;
                    Globals.PrimaryTicker.AddListener(this.tickCallback);
                }
            } else {
                this.timelinePanel.reset();
            }

            this.timelinePanel.setDelegates(this.OnPlay, this.OnPause);
            this.timelinePanel.getTimelineGrid().setCurrentFrameDelegate(this.OnCurrentFrameChanged);
            this.timelinePanel.getTimelineGrid().setKeyFrameDelegate(this.OnKeyFrameAdded, this.OnKeyFrameRemoved);
            this.timelinePanel.getTimelineGrid().setLastFrameDelegate(this.OnLastFrameChanged);
        }

        /// <summary>
        /// A confirmation dialog appears only while the editor has a composite root. Choosing yes
        /// saves under the toolbar name and closes; dismissing the dialog closes without saving.
        /// </summary>
        private void RequestClose() {
            if (this.editor.HasCompositeRoot()) {
                var closeWindow = Globals.Windows.openWindow<ConfirmationWindowMesh>(Str.create(GameSettings.ConfirmationWindowPath()), WindowType.System, default(Vector3), null);
                closeWindow.setFirstText("Сохранить объект?");
                closeWindow.setActionButtonText("Да");
                closeWindow.setCancelButtonText("Нет");
                closeWindow.setActionDelegate(this.SaveAndClose);
                closeWindow.setClosedDelegate(this.CloseWithoutSaving);
            } else {
                this.editor.CloseEditor();
            }
        }

        /// <remarks>
        /// Смена объекта редактирования
        /// </remarks>
        private void SwitchObject(Str category) {
            var byType = category;
            if (this.editor.HasCompositeRoot()) {
                var exitWindow = Globals.Windows.openWindow<ConfirmationWindowMesh>(Str.create(GameSettings.ConfirmationWindowPath()), WindowType.System, default(Vector3), null);
                exitWindow.setFirstText("Выйти из редактирования данного объекта?");
                exitWindow.setActionButtonText("Да");
                exitWindow.setCancelButtonText("Отмена");
                exitWindow.setActionDelegate(() => {
                    exitWindow.destroy();
                    var saveWindow = Globals.Windows.openWindow<ConfirmationWindowMesh>(Str.create(GameSettings.ConfirmationWindowPath()), WindowType.System, default(Vector3), null);
                    saveWindow.setFirstText("Сохранить объект?");
                    saveWindow.setActionButtonText("Да");
                    saveWindow.setCancelButtonText("Нет");
                    // The object name is read when the save prompt opens, not when yes is pressed.
                    string objectName = this.MainPanel.NewObjectNameInput.getText();
                    saveWindow.setActionDelegate(() => {
                        this.editor.SaveAnimator(objectName, null, true);
                        this.editor.LoadAnimator(byType);
                        saveWindow.destroy();
                    });
                    saveWindow.setClosedDelegate(() => this.editor.LoadAnimator(byType));
                });
                exitWindow.setClosedDelegate(() => { });
            } else {
                this.editor.LoadAnimator(byType);
            }
        }

        public void SetMainPanelEnabled(bool enabled) {
            this.MainPanel.SetLibraryMode(enabled);
        }

        /// <remarks>
        /// Устанавливает имя объекта
        /// </remarks>
        public void SetObjectNameText(string text) {
            this.MainPanel.NewObjectNameInput.setText(text);
        }

        public void RefreshPropertiesWindow() {
            if (this.MainPanel.AdditionalVisible) {
                this.propertiesWindow.RebuildObjectsPanel();
            }
        }

        public void ShowMainPanel() {
            this.MainPanel.ShowAdditionalContent();
        }

        public void ResetMainPanel() {
            this.MainPanel.HideAdditionalContent();
        }

        public ActionKind GetCurrentWindowType() {
            return this.currentWindowType;
        }

        /// <remarks>
        /// Переключение активного окна
        /// </remarks>
        public void SetCurrentWindowType(ActionKind windowType) {
            switch (windowType) {
                case ActionKind.Properties:
                    this.MainPanel.SetAdditionalWindow(this.propertiesWindow);
                    this.currentWindowType = ActionKind.Properties;
                    break;
                case ActionKind.Layers:
                    this.MainPanel.SetAdditionalWindow(this.layersWindow);
                    this.currentWindowType = ActionKind.Layers;
                    break;
                default:
                    this.MainPanel.SetAdditionalWindow(null);
                    this.currentWindowType = ActionKind.None;
                    break;
            }

            EditorConfig.SetInt("LastAdditionalWindowType", (int) windowType, true);
        }

        public BaseObject GetEditorCanvas() {
            return this.editorCanvas;
        }

        public SequenceWindow GetSequenceWindow() {
            return this.sequenceWindow;
        }

        public LayerPartsWindow GetLayersWindow() {
            return this.layersWindow;
        }

        /// <remarks>
        /// Возвращает наличие ключевого кадра в текущей таймлинии
        /// </remarks>
        public bool IsKeyFrame(int frame) {
            // Answers from the timeline grid's markers, not from the animator's sequence data.
            var capturedIndex = frame;
            return this.timelinePanel.getTimelineGrid().isKeyFrame(capturedIndex);
        }

        private void OnExitPressed(NIButtonBase button) {
            this.RequestClose();
        }

        private void OnObjectCategoryChanged(ObjectCategoryChangedEvent categoryEvent) {
            // Only category changes made in library mode switch the edited object.
            if (categoryEvent.IsLibraryMode) {
                this.SwitchObject(categoryEvent.Category);
            }
        }

        private void OnSavePressed(NIButtonBase button) {
            var meshAnimatorName = this.MainPanel.NewObjectNameInput.getText();
            this.editor.SaveAnimator(meshAnimatorName, null, true);
        }

        private void OnTimelinePressed(NIButtonBase button) {
            if (this.timelinePanel.gameObject.activeInHierarchy) {
                this.timelinePanel.gameObject.SetActive(false);
            } else {
                this.timelinePanel.gameObject.SetActive(true);
            }
        }

        private void OnMouseClick(MouseClickEvent clickEvent) {
            // A part is added only on a left click outside the toolbar, while
            // Globals.Windows.isAnyControlPressed() is true and the editor reports that a frame
            // can be applied.
            if (clickEvent.isLeftButtonClick && !this.MainPanel.isMouseHovered() && Globals.Windows.isAnyControlPressed() && this.editor.CanApplyFrame()) {
                var partName = this.MainPanel.GetSelectedObjectName();
                // The toolbar's selected name is passed as both name arguments; key frames are
                // then added at frame 0 under the part's bound name, and the layers list is
                // rebuilt so it shows the new part.
                Entity part = this.editor.AddPart(partName, partName, PartTypeEnum.normal, true);
                var meshAnimation = part.GetComponentById<App.Data.MeshAnimation>(App.Data.MeshAnimation.TypeId);
                var nameBinding = part.GetComponentById<NameBinding>(NameBinding.TypeId);
                this.editor.AddKeyFrames(nameBinding.BoundName, meshAnimation.Animator, 0, true, false);
                this.layersWindow.RebuildLayerParts();
            }
        }

        /// <remarks>
        /// Проверка закрытия по ескейпу
        /// </remarks>
        private void OnKeyDown(KeyDownEvent keyEvent) {
            KeyCode code = keyEvent.myKeyCode;
            // Only Escape is handled; it goes through the same confirmation path as the exit
            // button.
            switch (code) {
                case KeyCode.Escape:
                    this.RequestClose();
                    break;
                default:
                    return;
            }
        }

        private void OnNewObjectRequested(NewObjectRequestedEvent requestEvent) {
            this.SwitchObject(requestEvent.ObjectName);
        }

        private void OnSequenceChanged(SequenceChangedEvent sequenceEvent) {
            this.RefreshTimelineKeyFrames();
            // Tech-part visibility is reapplied after every sequence switch; it defaults to
            // visible when the config has no value.
            this.editor.SetTechPartsVisible(EditorConfig.GetBool("TechPartActive", true));
        }

        /// <remarks>
        /// Событие каждый кадр для того, чтобы точно выделять текущей кадр в таймлинии
        /// </remarks>
        private void OnTick(float deltaTime) {
            var capturedMeshAnimator = this.editor.GetMeshAnimator();
            if (capturedMeshAnimator != null) {
                int frame = capturedMeshAnimator.getCurrentSequenceFrame();
                if (frame != this.editor.GetCurrentFrame()) {
                    this.timelinePanel.getTimelineGrid().setCurrentFrame(frame, false);
                    this.editor.SetCurrentFrame(frame);
                }
            }
        }

        private void OnPlay() {
            var ani = this.editor.GetMeshAnimator();
            if (ani != null) {
                // Pending edits are written into the sequence before playback. Selection is then
                // cleared and the toolbar's additional content hidden before the animator is
                // unpaused.
                this.editor.UpdateSequence();
                this.editor.ClearSelection(true);
                this.editor.GetEditedObject().ResetMainPanel();
                ani.Pause = false;
                ani.play();
            }
        }

        private void OnPause() {
            var ani = this.editor.GetMeshAnimator();
            if (ani != null) {
                // Pending edits are written into the sequence before the animator is paused.
                this.editor.UpdateSequence();
                ani.Pause = true;
            }
        }

        private void OnCurrentFrameChanged(int frame) {
            this.editor.SetPausedFrame(frame);
        }

        private void OnKeyFrameAdded(int frame) {
            // The new key frame is shown first and then made the paused frame.
            this.editor.ShowFrame(frame);
            this.editor.SetPausedFrame(frame);
        }

        private void OnKeyFrameRemoved(int frame) {
            this.editor.removeAnimationForCurrentFrame(frame);
        }

        private void OnLastFrameChanged(int lastFrame) {
            var capturedMeshAnimator = this.editor.GetMeshAnimator();
            if (capturedMeshAnimator != null) {
                var seq = capturedMeshAnimator.getCurrentSequence();
                // The timeline reports the last frame as an index, so the stored count is that
                // index plus one: 29 becomes 30, the reverse of RefreshTimelineKeyFrames.
                seq.myFramesCountForComposite = lastFrame + 1;
                // Key frames are rebuilt against the new frame count.
                capturedMeshAnimator._resetKeyFrames(seq);
            }
        }

        private void SaveAndClose() {
            var meshAnimatorName = this.MainPanel.NewObjectNameInput.getText();
            this.editor.SaveAnimator(meshAnimatorName, null, true);
            this.editor.CloseEditor();
        }

        private void CloseWithoutSaving() {
            this.editor.CloseEditor();
        }
    }
}
