/*
 * Plays a scripted conversation as a chain of timed frames loaded from JSON, all shown in one
 * popup window. start() draws the frame at myCurrentFrame and schedules a ticker job that calls
 * startNextFrame. That method advances the index and calls start() again, so the chain runs until
 * the index passes the end of myFrames. At that point the popup and the pause listener are
 * released and the dialog destroys itself. While a frame is pending, a listener for the pause
 * window pauses and resumes its job.
 */
using System;
using System.Collections.Generic;
using ni.utils.str;
using ni.game.based;
using ni.serialization;
using ni.events;
using ni.ui;
using ni.utils;
using App.Math;
using AppGlobals;
using EditorFactories;

namespace ni.game.briefings
{

    public class Dialog : HookSubscriber, ISerializable
    {
        /// <summary>
        /// Index into myFrames of the frame being shown. When it reaches myFrames.Count, the next
        /// start() ends the dialog instead of drawing.
        /// </summary>
        private int myCurrentFrame;
        private Job myDialogJob;
        private DialogWindow framePopup;
        private string myName;
        private bool myIsPaused;
        /// <summary>
        /// Set to true only by the teardown branch of start(), once the index has passed the last
        /// frame.
        /// </summary>
        public bool myIsFinished;
        static readonly Str strDataWindows_DialogScreen = Str.create("Data/Windows/DialogScreen");
        private List<DialogFrame> myFrames = new List<DialogFrame>();
        /// <summary>
        /// Held so the listener can be unlistened before a new one is registered for each frame,
        /// and again at teardown.
        /// </summary>
        private IListenerHolder myPauseWindowEventListener;


        public Dialog(HookHandler destroyHandler = null) : base(destroyHandler) {}

        public void serialize(JsonSerializer serializer)
        {
            serializer.add("name", myName);
            serializer.add("type", "dialog");
            JsonSerializer.Array array = serializer.addArray("frames");
            foreach (DialogFrame frame in myFrames)
            {
                frame.serialize(array.addItem());
            }
        }

        public void unSerialize(JsonSerializer serializer)
        {
            // Only name and frames are read back. The "type" field that serialize writes is not
            // read here, and frames are appended to whatever myFrames already holds.
            myName = serializer.getString("name", string.Empty);
            JsonSerializer.Array array = serializer.getArray("frames");
            for (int z = 0; z < array.size(); z++)
            {
                JsonSerializer json = array.getItem(z);
                DialogFrame dialogFrame = new DialogFrame();
                dialogFrame.unSerialize(json);
                myFrames.Add(dialogFrame);
            }
        }

        public void start()
        {
            // While the game is paused, the pending job is dropped and the index is not advanced.
            // A later start() call therefore redraws the same frame.
            if (Globals.IsPaused())
            {
                cancelJob();
                return;
            }

            if (myCurrentFrame < myFrames.Count)
            {
                // The listener is registered again on every frame. Unlistening the previous one
                // first keeps a single pause/resume handler active.
                if (myPauseWindowEventListener != null)
                {
                    myPauseWindowEventListener.unlisten();
                }
                myPauseWindowEventListener = Globals.Events.registerListener<PauseWindowEvent>((PauseWindowEvent evt) =>
                {
                    if (evt.isOpen)
                    {
                        this.pause();
                    }
                    else
                    {
                        this.resume();
                    }
                });

                DialogFrame frame = myFrames[myCurrentFrame];

                // The popup opens only for the first frame drawn. Later frames reuse it and only
                // change its contents.
                if (framePopup == null)
                {
                    framePopup = Globals.Windows.openWindow<DialogWindow>(strDataWindows_DialogScreen, WindowType.Popup, default(UnityEngine.Vector3), (baseObject) => TweenFactory.CreateLocalScaleTween(baseObject));
                    framePopup.setCurrentDialog(this);
                }

                // An empty background leaves the previous frame's background in place, whereas
                // empty character resources hide that character.
                if (!Str.isNullOrEmpty(frame.myBackgroundRes))
                {
                    framePopup.setBackRes(frame.myBackgroundRes);
                }

                if (!Str.isNullOrEmpty(frame.myLeftRes))
                {
                    framePopup.setLeftCharacterRes(frame.myLeftRes);
                    framePopup.setLeftCharacterActive(true);
                }
                else
                {
                    framePopup.setLeftCharacterActive(false);
                }

                if (!Str.isNullOrEmpty(frame.myRightRes))
                {
                    framePopup.setRightCharacterRes(frame.myRightRes);
                    framePopup.setRightCharacterActive(true);
                }
                else
                {
                    framePopup.setRightCharacterActive(false);
                }

                // Left text wins if both sides have text. The flag is false only for frame 0. With
                // no text on either side, the text box is hidden.
                if (!string.IsNullOrEmpty(frame.myLeftText))
                {
                    framePopup.setLeftCharacterText(frame.myLeftText, myCurrentFrame > 0);
                }
                else if (!string.IsNullOrEmpty(frame.myRightText))
                {
                    framePopup.setRightCharacterText(frame.myRightText, myCurrentFrame > 0);
                }
                else
                {
                    framePopup.setTextBoxActive(false);
                }

                // frame.myTime is the delay before the next frame. For example, with 3 frames,
                // jobs move the index 0→1→2→3, and at 3 start() takes the teardown branch.
                myDialogJob = Globals.PrimaryTicker.CreateJob(frame.myTime, new VoidAction(() =>
                {
                    startNextFrame();
                }), "DialogJob", false, 0);
            }
            else
            {
                myIsFinished = true;

                if (framePopup != null)
                {
                    framePopup.destroy();
                }

                if (myPauseWindowEventListener != null)
                {
                    myPauseWindowEventListener.unlisten();
                }
                destroy();
            }
        }

        public bool isPaused()
        {
            return myIsPaused;
        }

        /// <summary>
        /// The job is cancelled but the reference is kept, so resume() can restart the same job.
        /// cancelJob() instead clears the reference.
        /// </summary>
        public void pause()
        {
            myIsPaused = true;
            Globals.PrimaryTicker.CancelJob(myDialogJob);
        }

        public void resume()
        {
            myIsPaused = false;
            Globals.PrimaryTicker.RestartJob(myDialogJob);
        }

        public void startNextFrame()
        {
            myCurrentFrame++;
            start();
        }

        public int getCurrentFrame()
        {
            return myCurrentFrame;
        }

        /// <summary>
        /// Only rewinds the index, so the next start() draws frame 0 again.
        /// </summary>
        public void resetCurrentFrame()
        {
            myCurrentFrame = 0;
        }

        public void cancelJob()
        {
            if (myDialogJob != null)
            {
                Globals.PrimaryTicker.CancelJob(myDialogJob);
                myDialogJob = null;
                return;
            }
        }

    }

}
