/*
 * Shows and edits the global-registry state of one dot. It has a lock-moving checkbox, a checkbox
 * that clones the dot into DotRegistry or deletes it from there, and a reset button that copies
 * the registry's position back onto the dot. SetDot rebinds every listener on each call so that
 * the closures refer to the dot now shown. DotMovedEvent refreshes the "(moved)" label only while
 * paused and while the panel is active.
 */
using AnimationEditor;
using App.Data;
using AppGlobals;
using EditorFactories;
using ni.animation.mesh;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.spots;
using ni.ui;
using ni.ui.dragdrop;
using ni.utils.math;
using ni.utils.str;

namespace EditorPanels
{
    public class GlobalDotPanel : FoldablePanel
    {
        private static readonly Str PanelName = Str.create("Data/windows/EditorGlobalDotPanel");

        NICheckbox myLockDotMovingCheckbox;
        NICheckbox myGlobalDotCheckbox;
        TextObjectTMP myGlobalDotLabel;
        TextObjectTMP myGlobalDotData;
        NIButton myResetPosButton;
        TextObjectTMP myResetPosText;

        protected override void onCreated()
        {
            panel = Globals.Windows.createAsControl<UIWindowBaseObject>("GlobalDotPanel");
            panel.loadFromFile(PanelName);
            addChild(panel);

            myLockDotMovingCheckbox = getChildByName<NICheckbox>("LockDotMovingCheckbox");
            myGlobalDotCheckbox = getChildByName<NICheckbox>("GlobalDotCheckbox");
            myGlobalDotLabel = getChildByName<TextObjectTMP>("GlobalDotLabel");
            myGlobalDotData = getChildByName<TextObjectTMP>("GlobalDotData");
            myResetPosButton = getChildByName<NIButton>("ResetPosButton");
            myResetPosText = getChildByName<TextObjectTMP>("ResetPosText");

            listenEvents<DotMovedEvent>(OnDotMovedEvent);
        }

        public void SetDot(Dot dot)
        {
            if (myLockDotMovingCheckbox != null)
            {
                myLockDotMovingCheckbox.setChecked(LevelEditor.IsDotMovingLocked(dot));
                // Old listeners are removed first; otherwise the previous dot's closure would also
                // run on each click.
                myLockDotMovingCheckbox.removeAllListeners();
                myLockDotMovingCheckbox.addListener(
                    (NIButtonBase buttonBase) => { LevelEditor.SetDotMovingLocked(dot, myLockDotMovingCheckbox.isChecked()); });
            }

            if (myGlobalDotCheckbox != null)
            {
                // The box shows whether the dot is in DotRegistry. Checking it clones the dot into
                // the registry and unchecking deletes it, after which the registry is saved.
                myGlobalDotCheckbox.setChecked(DotRegistry.Exists(dot));
                myGlobalDotCheckbox.removeAllListeners();
                myGlobalDotCheckbox.addListener((NIButtonBase buttonBase) =>
                {
                    if (myGlobalDotCheckbox.isChecked())
                    {
                        DotRegistry.CloneDot(dot);
                    }
                    else
                    {
                        DotRegistry.DeleteDot(dot);
                    }

                    SerializerReference dotsControlComponent =
                        CheatController.GetKeyCheats()
                            .GetSingleSelected()
                            .GetComponentById<SerializerReference>(SerializerReference.TypeId);
                    // The spot is repositioned, and later recolored, only when the selected entity
                    // has a SerializerReference.
                    if (dotsControlComponent != null)
                    {
                        CheatController.GetKeyCheats()
                            .PositionSpotForDot(CheatController.GetKeyCheats().GetSingleSelected(), dot);
                    }

                    // The reset controls are shown only for dots that are in the registry.
                    myResetPosButton.setActive(myGlobalDotCheckbox.isChecked());
                    myResetPosText.setActive(myGlobalDotCheckbox.isChecked());

                    DotRegistry.SaveDotTypes();
                    CheatController.GetKeyCheats().editorWindow.RevealAdditionalWindow();

                    if (dotsControlComponent != null)
                    {
                        CheatController.GetKeyCheats().UpdateDotColor(dot);
                    }
                });

                // The reset listener is rebound only when the global checkbox exists.
                myResetPosButton.removeAllListeners();
                myResetPosButton.addListener((NIButtonBase buttonBase) =>
                {
                    if (CheatController.GetKeyCheats().GetSingleSelected() != null)
                    {
                        SerializerReference dotsControlComponent =
                            CheatController.GetKeyCheats()
                                .GetSingleSelected()
                                .GetComponentById<SerializerReference>(SerializerReference.TypeId);
                        if (dotsControlComponent != null)
                        {
                            // The registry copy is found by id, and its position overwrites the
                            // dot's before the spot is repositioned and recolored.
                            Dot myDot = DotRegistry.FindById(dot.myId);
                            if (myDot != null)
                            {
                                dot.myPosition = myDot.myPosition;
                                CheatController.GetKeyCheats()
                                    .PositionSpotForDot(CheatController.GetKeyCheats().GetSingleSelected(), dot);
                                CheatController.GetKeyCheats().UpdateDotColor(dot);
                            }
                        }
                    }
                });
            }

            updateText(dot);
            // Data text is shown only for registry dots and is empty otherwise.
            myGlobalDotData.setTextAsIs(DotRegistry.Exists(dot) ? dot.myData.String : string.Empty);
            myResetPosButton.setActive(DotRegistry.Exists(dot));
            myResetPosText.setActive(DotRegistry.Exists(dot));
        }

        void updateText(Dot dot)
        {
            if (DotRegistry.IsMoved(dot))
            {
                myGlobalDotLabel.setTextAsIs("Global dot (moved)");
            }
            else
            {
                myGlobalDotLabel.setTextAsIs("Global dot");
            }
        }

        void OnDotMovedEvent(DotMovedEvent evt)
        {
            // The label is updated from the event's dot, so it reflects whichever dot moved last.
            if (!Globals.IsPaused() || !isActiveDeeply())
                return;

            updateText(evt.dot);
        }
    }
}
