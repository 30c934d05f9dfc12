/*
 * Popup that shows queued achievements one at a time while pausing gameplay and manuscript
 * execution. Gameplay start or an explicit show request creates a job on Globals.SecondaryTicker.
 * When no popup is shown, the game is not paused and no tutorial is active, that job shows the
 * next queued achievement, or cancels itself once the queue is empty. showAchieve pauses the game,
 * blocks pausing and schedules an automatic close. cancelShow is reached through the OK button,
 * that timer or level completion, and undoes those steps in reverse order. The queue job, the
 * close job and the shown flag are static, so every window instance shares them.
 */
using AppGlobals;
using App.Math;
using EditorFactories;
using Events;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.achievements;
using ni.game.gameresources.events;
using ni.manuscript;
using ni.utils;
using ni.utils.math;
using ni.ui;
using TweenManager = EditorFactories.TweenManager;

namespace hermes.ui
{
    public class AchieveFoundWindow : UIWindowBaseObject
    {
        private MeshAnimatorObject myAchieveIcon;
        private TextObjectTMP myCollectedAchievesText;
        private TextObjectTMP myAchieveName;
        /// <summary>
        /// Static, so one queue job serves every instance; createShowJob checks it for null before
        /// creating another.
        /// </summary>
        private static Job myShowQueueJob;
        private static Job myCancelShowAchieveTooltipJob;

        private string myCollectedString;

        /// <summary>
        /// Static, so a queue job belonging to any instance will not show a popup over one already
        /// open.
        /// </summary>
        private static bool isWindowShown = false;

        /// <summary>
        /// Base position for the slide-in: the window's local position is this offset with the
        /// tweened value added to y.
        /// </summary>
        public UnityEngine.Vector3 myPositionOffset = UnityEngine.Vector3.zero;

        public AchieveFoundWindow() : base()
        {

        }

        protected override void onCreated()
        {
            base.onCreated();

            myCollectedAchievesText = getChildByName<TextObjectTMP>("CollectedAchievesText");
            myAchieveName = getChildByName<TextObjectTMP>("AchieveName");
            myAchieveIcon = getChildByName<MeshAnimatorObject>("AchieveIcon");

            // Read once as a format string; showAchieve later fills its placeholder with
            // completed/total.
            myCollectedString = myCollectedAchievesText.getText();

            //OK BUTTON
            NIButtonMesh okBtn = getChildByName<NIButtonMesh>("OkButton");
            okBtn.addListener((ni.game.based.ui.NIButtonBaseMesh btn) =>
            {
                cancelShow();
            });

            listenEvents<ActionEvent>((ActionEvent evt) =>
            {
                switch (evt.ACTION)
                {
                    case "gameplay:started":
                    case "showAchieveWindow":

                        createShowJob();

                        break;
                    case "levelCompleted":

                        // The close is deferred to a zero-delay job on the primary ticker instead
                        // of running inside the event handler.
                        Globals.PrimaryTicker.CreateJob(0, () =>
                        {
                            cancelShow();
                        }, "CancelShowAchieveFoundWindowJob");
                        break;
                }
            }, false);

            listenEvents<LevelUnLoadedEvent>((LevelUnLoadedEvent evt) =>
            {
                // loading a level or a window clears the ticker that held the show job
                myShowQueueJob = null;
            }, false);

            // Both tweens are destroyed and the static queue job is cancelled, so the job does not
            // fire against a destroyed window.
            addDestroyHandler(new ni.events.HookHandler(() =>
            {
                if (myTween1 != null)
                {
                    myTween1.destroy();
                }
                if (myTween2 != null)
                {
                    myTween2.destroy();
                }

                destroyShowJob();
            }));
        }

        /// <summary>
        /// Does nothing while a queue job exists, so repeated start events do not stack jobs.
        /// </summary>
        private void createShowJob()
        {
            if (myShowQueueJob == null)
            {
                myShowQueueJob = Globals.SecondaryTicker.CreateJob(2500, () =>
                {
                    // When any condition fails, this run does nothing and the achievement stays
                    // queued.
                    if (!isWindowShown && !GameTime.Paused() && !ni.game.tutorial.TutorialManager.isTutorialActive())
                    {
                        if (AchieveManager.isShowQueueEmpty())
                        {
                            destroyShowJob();
                        }
                        else
                        {
                            showAchieve(AchieveManager.getAchieveToShow());
                        }
                    }
                }, "ShowAchievesQueueJob", true);
            }
        }

        private void destroyShowJob()
        {
            Globals.SecondaryTicker.CancelJob(myShowQueueJob);
            myShowQueueJob = null;
        }

        private IDisposableHandle myTween1;
        private IDisposableHandle myTween2;

        /// <summary>
        /// Every show starts at scale 0.6 and y -0.3. A lazily built sequence then takes the scale
        /// from 0.6 to 1.06 and back to 1, while a second tween moves y from -0.3 to 0 relative to
        /// myPositionOffset.
        /// </summary>
        protected override void onShow()
        {
            // Scale and y are reset before playing, so each replay starts from the same point as
            // the first show; the z scale is kept.
            transform.localScale = new UnityEngine.Vector3(0.6f, 0.6f, transform.localScale.z);

            TransformUtils.SetPositionY(transform, -0.3f);

            if (myTween1 == null)
            {
                IDisposableHandle[] tweens = new IDisposableHandle[]
                {
                    new FloatTween(0.5f, 0.6f, 1.06f, SmoothCurves.InOutSine, (value) =>
                    { 
                        float v = (float)value;
                        transform.localScale = new UnityEngine.Vector3(v, v, transform.localScale.z); 
                    }, false),
                    new FloatTween(0.1f, 1.06f, 1f, EasingFunctions.Sine, (value) =>
                    { 
                        float v = (float)value;
                        transform.localScale = new UnityEngine.Vector3(v, v, transform.localScale.z);
                    }, false)
                };
                // Built once and replayed on every later show.
                myTween1 = new TweenSequence(tweens, false);
            }

            myTween1.Play();
            TweenManager.AddTween(myTween1);

            if (myTween2 == null)
            {
                myTween2 = new FloatTween(0.5f, -0.3f, 0f, null, (value) =>
                {
                    transform.localPosition = new UnityEngine.Vector3(myPositionOffset.x, myPositionOffset.y + (float)value, myPositionOffset.z);
                }, false);
            }

            myTween2.Play();
            TweenManager.AddTween(myTween2);
        }

        /// <summary>
        /// Only removes the tweens from the manager; they are kept for the next onShow and
        /// destroyed in the destroy handler.
        /// </summary>
        protected override void onHide()
        {
            if (myTween1 != null)
            {
                TweenManager.RemoveTween(myTween1);
            }
            if (myTween2 != null)
            {
                TweenManager.RemoveTween(myTween2);
            }
        }

        /// <summary>
        /// achieve is dereferenced without a null check. The auto-close timer is restarted and any
        /// earlier one cancelled, so each new achievement stays up for the full
        /// AppConfig.TimeToShowAchieveFoundPopup().
        /// </summary>
        public void showAchieve(Achieve achieve)
        {
            // cancelShow undoes these three calls in reverse order.
            ManuscriptEngine.allowExecution(false);
            GameTime.SetPaused(true);
            GameTime.SetPauseAllowed(false);

            myAchieveName.setText(achieve.getNameKey());
            // Example: with 3 of 10 achievements completed, the format string receives "3/10".
            myCollectedAchievesText.setTextAsIs(string.Format(myCollectedString, AchieveManager.getCompletedAchievesCount() + "/" + AchieveManager.getAchievesCount()));

            if (myAchieveIcon != null)
            {
                myAchieveIcon.setMesh(achieve.getIcon());
            }

            Globals.Objects.TryPlaySound("achiev_recieved", false, 8, false);

            showNow();
            isWindowShown = true;

            if (myCancelShowAchieveTooltipJob != null)
            {
                Globals.PrimaryTicker.CancelJob(myCancelShowAchieveTooltipJob);
            }

            myCancelShowAchieveTooltipJob = Globals.PrimaryTicker.CreateJob(AppConfig.TimeToShowAchieveFoundPopup(), () =>
            {
                cancelShow();
            }, "CancelShowAchieveTooltipJob");
        }

        /// <summary>
        /// Guarded by isWindowShown, so repeated calls from the OK button, the timer or level
        /// completion unpause and resume execution only once, and only after showAchieve has paused
        /// them.
        /// </summary>
        public void cancelShow()
        {
            if (isWindowShown)
            {
                if (myCancelShowAchieveTooltipJob != null)
                {
                    Globals.PrimaryTicker.CancelJob(myCancelShowAchieveTooltipJob);
                    myCancelShowAchieveTooltipJob = null;
                }

                hideNow();
                isWindowShown = false;

                GameTime.SetPauseAllowed(true);
                GameTime.SetPaused(false);
                ManuscriptEngine.allowExecution(true);
            }
        }
    }
}
