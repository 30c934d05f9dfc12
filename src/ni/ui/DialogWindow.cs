/*
 * Shows a dialog scene: a background, two character meshes, and one text box whose x position
 * shows which side is speaking. setCurrentDialog stores the Dialog and runs
 * onSetCurrentDialogDelegate. That delegate starts click listening at once, or after
 * GameSettings.DialogClickDelay when the dialog is on frame 0. A left click then cancels the
 * dialog's job and starts its next frame. The destroy handler stops the text box tween, the delay
 * job and the click listener.
 */
namespace ni.ui
{
    using App.Collections;
    using App.Math;
    using AppGlobals;
    using EditorFactories;
    using game.based;
    using game.based.text;
    using game.briefings;
    using utils.str;
    using UnityEngine;

    public class DialogWindow : UIWindowBaseObject
    {
        MeshAnimatorObject myBackScreen;
        MeshAnimatorObject myLeftCharacter;
        MeshAnimatorObject myRightCharacter;
        TextObjectTMP myDialogText;
        Multiline myTextBox;
        IDisposableHandle myTextBoxTween;
        Dialog currentDialog;

        /// <summary>
        /// Text box x positions; setLeftCharacterText uses rightBoxX and setRightCharacterText uses
        /// leftBoxX.
        /// </summary>
        const float rightBoxX = -6.13f;
        const float leftBoxX = -4.25f;

        /// <summary>
        /// Public, so callers may replace it; setCurrentDialog calls whatever is stored here.
        /// </summary>
        public VoidCallback onSetCurrentDialogDelegate;
        Job myStartListenClickJob;
        ni.events.IListenerHolder myMouseClickEventListenerHolder;

        public DialogWindow()
            : base()
        {
        }

        override protected void onCreated()
        {
            base.onCreated();

            BaseObject fog = getChildByName<BaseObject>("FogSprite");
            fog.setActive(false);

            myBackScreen = getChildByName<MeshAnimatorObject>("BackScreen");

            myLeftCharacter = getChildByName<MeshAnimatorObject>("Character0");
            myRightCharacter = getChildByName<MeshAnimatorObject>("Character1");
            myDialogText = getChildByName<TextObjectTMP>("DialogText");

            myTextBox = getChildByName<Multiline>("TextBox");

            onSetCurrentDialogDelegate = () =>
                {
                    if (currentDialog != null)
                    {
                        // Only frame 0 delays listening, so a click made as the dialog opens
                        // cannot advance the first frame before the delay ends.
                        if (currentDialog.getCurrentFrame() == 0)
                        {
                            myStartListenClickJob = Globals.PrimaryTicker.CreateJob(GameSettings.DialogClickDelay(), () =>
                                {
                                    startListenClick();
                                }, "StartListenClickJob", false);
                        }
                        else
                        {
                            startListenClick();
                        }
                    }
                };

            addDestroyHandler(new ni.events.HookHandler(() =>
            {
                destroyTextBoxTween();
                if (myStartListenClickJob != null)
                {
                    Globals.PrimaryTicker.CancelJob(myStartListenClickJob);
                }
                if (myMouseClickEventListenerHolder != null)
                {
                    myMouseClickEventListenerHolder.unlisten();
                }
            }));
        }

        public void setCurrentDialog(Dialog dialog)
        {
            currentDialog = dialog;
            if (onSetCurrentDialogDelegate != null)
            {
                onSetCurrentDialogDelegate();
            }
        }

        void startListenClick()
        {
            // The holder is kept for the window's life, so repeated calls add only one listener.
            if (myMouseClickEventListenerHolder == null)
            {
                myMouseClickEventListenerHolder = listenEvents<MouseClickEvent>((MouseClickEvent evt) =>
                {
                    // Clicks are ignored while the dialog is paused or while isActiveDeeply is
                    // false.
                    if (evt.isLeftButtonClick && currentDialog != null && !currentDialog.isPaused() && isActiveDeeply())
                    {
                        // Ends the dialog's current job, then advances one frame.
                        currentDialog.cancelJob();
                        currentDialog.startNextFrame();
                    }
                }, false);
            }
        }

        void destroyTextBoxTween()
        {
            if (myTextBoxTween != null)
            {
                myTextBoxTween.destroy(false);
            }
        }

        public void setBackRes(Str resName)
        {
            myBackScreen.setMesh(resName);
        }

        public void setLeftCharacterRes(Str resName)
        {
            myLeftCharacter.setMesh(resName);
        }

        public void setRightCharacterRes(Str resName)
        {
            myRightCharacter.setMesh(resName);
        }

        public void setLeftCharacterActive(bool isActive)
        {
            myLeftCharacter.setActive(isActive);
        }
        
        public void setRightCharacterActive(bool isActive)
        {
            myRightCharacter.setActive(isActive);
        }

        public void setLeftCharacterText(string text, bool useTween)
        {
            // The localized text is used as a format string with the current player's name as {0};
            // e.g. "Hello, {0}!" becomes "Hello, Ann!" for a player named Ann.
            myDialogText.setTextAsIs(string.Format(Globals.Platform.Localize(text), Globals.Tracker.GetCurrentPlayerName()));
            // Any earlier tween is destroyed first so only one move acts on the box; with useTween
            // the box slides to rightBoxX over 0.4, otherwise it jumps there.
            destroyTextBoxTween();
            if (useTween)
            {
                myTextBoxTween = TweenFactory.CreateMoveTween(myTextBox.transform, new Vector3(rightBoxX, myTextBox.transform.position.y, myTextBox.transform.position.z), false, 0.4f);
                myTextBoxTween.Start();
                TweenManager.AddTween(myTextBoxTween);
            }
            else
            {
                myTextBox.transform.position = TransformUtils.WithX(myTextBox.transform.position, rightBoxX);
            }
            myTextBox.setActive(true);
        }

        /// <summary>
        /// Same steps as setLeftCharacterText, but the box goes to leftBoxX, -4.25.
        /// </summary>
        public void setRightCharacterText(string text, bool useTween)
        {
            myDialogText.setTextAsIs(string.Format(Globals.Platform.Localize(text), Globals.Tracker.GetCurrentPlayerName()));
            destroyTextBoxTween();
            if (useTween)
            {
                myTextBoxTween = TweenFactory.CreateMoveTween(myTextBox.transform, new Vector3(leftBoxX, myTextBox.transform.position.y, myTextBox.transform.position.z), false, 0.4f);
                myTextBoxTween.Start();
                TweenManager.AddTween(myTextBoxTween);
            }
            else
            {
                myTextBox.transform.position = TransformUtils.WithX(myTextBox.transform.position, leftBoxX);
            }
            myTextBox.setActive(true);
        }
        
        public void setTextBoxActive(bool isActive)
        {
            myTextBox.setActive(isActive);
        }
    }
}
