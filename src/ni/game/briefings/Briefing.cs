/*
 * Defines timed, frame-based sequences loaded from JSON: briefings with two character portraits
 * and a speech balloon, comics with a background and text per frame, and frame data for dialogs.
 * Briefing and Comics keep a current frame index. Their start shows that frame in a popup window
 * opened on first use and schedules a job on the primary ticker. When the frame's time is up, the
 * job calls startNextFrame, which increments the index and calls start again. Once the index
 * reaches the frame count, a briefing destroys its popup and itself, while comics run their
 * completion step.
 */
using System.Collections.Generic;
using App.Collections;
using App.Math;
using AppGlobals;
using EditorFactories;
using Events;
using ni;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.serialization;
using ni.ui;
using ni.utils.material;
using ni.utils.str;
using UnityEngine;
using TweenManager = EditorFactories.TweenManager;

namespace ni.game.briefings {
    /// <summary>
    /// One briefing frame: an optional portrait path and text key for each side, plus its display
    /// time passed to the ticker.
    /// </summary>
    public class BriefingFrame : ISerializable {
        public Str myLeftPath;
        public Str myRightPath;
        public string myLeftText;
        public string myRightText;
        public int myTime;

        public BriefingFrame() {
        }

        public void serialize(JsonSerializer serializer) {
            // Empty paths and texts are left out of the JSON, but time is always written, so even
            // an empty frame saves its time.
            if (!Str.isNullOrEmpty(myLeftPath)) {
                serializer.add("left", myLeftPath);
            }
            if (!Str.isNullOrEmpty(myRightPath)) {
                serializer.add("right", myRightPath);
            }
            if (!string.IsNullOrEmpty(myLeftText)) {
                serializer.add("leftText", myLeftText);
            }
            if (!string.IsNullOrEmpty(myRightText)) {
                serializer.add("rightText", myRightText);
            }
            serializer.add("time", myTime);
        }

        public void unSerialize(JsonSerializer serializer) {
            myLeftPath = serializer.getStr("left");
            myRightPath = serializer.getStr("right");
            // Missing texts load as empty strings and a missing time as 0.
            myLeftText = serializer.getString("leftText", string.Empty);
            myRightText = serializer.getString("rightText", string.Empty);
            myTime = serializer.getInt("time", 0);
        }
    }

    public class Briefing : HookSubscriber, ISerializable {
        static Str strDataWindows_BriefingScreen = Str.create("Data/Windows/BriefingScreen");
        static Str str_Textures_briefing_txtbar_1 = Str.create("Textures/briefing/txtbar_1");
        static Str str_Textures_briefing_txtbar_2 = Str.create("Textures/briefing/txtbar_2");

        /// <summary>
        /// Shared by every briefing: the silent side is drawn with the 0.3-alpha material and the
        /// speaking side with the opaque one.
        /// </summary>
        static Material myTransparent = MaterialUtils.allocMaterialComplexTint("Briefing: transparent");
        static Material myOpaque = MaterialUtils.allocMaterialComplexTint("Briefing: opaque");

        int myCurrentFrame = 0;
        Job myBriefingJob;
        UIWindowBriefing framePopup;
        string myName;
        Multiline myBalloon;
        Vector3 myBalloonStartPosition;

        /// <summary>
        /// Frames in playback order; unSerialize appends to this list.
        /// </summary>
        private List<BriefingFrame> myFrames= new List<BriefingFrame>();

        public Briefing(HookHandler destroyHandler = null)
            :base(destroyHandler) {
        }

        public void serialize(JsonSerializer serializer) {
            serializer.add("name", myName);

            var framesJson = serializer.addArray("frames");
            foreach (var frame in myFrames) {
                frame.serialize(framesJson.addItem());
            }
        }

        public void unSerialize(JsonSerializer serializer) {
            myName = serializer.getString("name", string.Empty);

            var framesJson = serializer.getArray("frames");
            for (int i = 0; i < framesJson.size(); i++) {
                JsonSerializer frameJson = framesJson.getItem(i);
                var frame = new BriefingFrame();
                frame.unSerialize(frameJson);

                myFrames.Add(frame);
            }
        }

        public void start() {
            // Colors are set on every frame shown.
            myTransparent.SetColor("_Color", new Color(1f, 1f, 1f, 0.3f));
            myOpaque.SetColor("_Color", new Color(1f, 1f, 1f, 1f));

            if (myCurrentFrame < myFrames.Count) {
                var frame = myFrames[myCurrentFrame];

                // The window is opened once and reused for later frames.
                if (framePopup == null) {
                    framePopup = Globals.Windows.openWindow<UIWindowBriefing>(strDataWindows_BriefingScreen, WindowType.Popup);
                }

                var leftHero = framePopup.getChildByName<SpriteObject>("LeftCharacter");
                var leftHeroBack = framePopup.getChildByName<SpriteObject>("LeftCharacterBack");

                var rightHero = framePopup.getChildByName<SpriteObject>("RightCharacter");
                var rightHeroBack = framePopup.getChildByName<SpriteObject>("RightCharacterBack");

                // A side with no path hides both its portrait and its backing.
                if (!Str.isNullOrEmpty(frame.myLeftPath)) {
                    leftHero.setSprite(frame.myLeftPath, false);
                    leftHero.setActive(true);
                    leftHeroBack.setActive(true);
                }
                else {
                    leftHero.setActive(false);
                    leftHeroBack.setActive(false);
                }
                if (!Str.isNullOrEmpty(frame.myRightPath)) {
                    rightHero.setSprite(frame.myRightPath, false);
                    rightHero.setActive(true);
                    rightHeroBack.setActive(true);
                }
                else {
                    rightHero.setActive(false);
                    rightHeroBack.setActive(false);
                }


                // The balloon is looked up once and its first local position saved, so every
                // frame's offset and slide measure from that layout.
                if (myBalloon == null) {
                    myBalloon = framePopup.getChildByName<Multiline>("Balloon");
                    myBalloonStartPosition = myBalloon.transform.localPosition;
                }
                if (myBalloon != null) {
                    myBalloon.setActive(true);
                }
                var activeText = framePopup.getChildByName<TextObjectTMP>("Text");
                if (activeText != null) {
                    activeText.setActive(true);
                }

                // Left text wins when both sides have text. The speaker's portrait becomes opaque
                // and the other 0.3-alpha. With no text at all, the text and balloon are hidden
                // and the portrait materials are left as they were.
                if (!string.IsNullOrEmpty(frame.myLeftText)) {
                    if (myBalloon != null) {
                        myBalloon.setTexture(str_Textures_briefing_txtbar_1);
                    }
                    // The frame text is used as a localization key, not shown directly.
                    framePopup.setText("Text", Globals.Platform.LocalizeKey(Str.create(frame.myLeftText)), string.Empty);
                    resizeBalloon();
                    var rend = rightHero.GetComponent<Renderer>();
                    rend.sharedMaterial = myTransparent;
                    rend = leftHero.GetComponent<Renderer>();
                    rend.sharedMaterial = myOpaque;
                }
                else if (!string.IsNullOrEmpty(frame.myRightText)) {
                    if (myBalloon != null) {
                        myBalloon.setTexture(str_Textures_briefing_txtbar_2);
                    }
                    framePopup.setText("Text", Globals.Platform.LocalizeKey(Str.create(frame.myRightText)), string.Empty);
                    resizeBalloon();
                    var rend = leftHero.GetComponent<Renderer>();
                    rend.sharedMaterial = myTransparent;
                    rend = rightHero.GetComponent<Renderer>();
                    rend.sharedMaterial = myOpaque;
                }
                else {
                    var textObj = framePopup.getChildByName<TextObjectTMP>("Text");
                    if (textObj != null) {
                        textObj.setActive(false);
                    }
                    if (myBalloon != null) {
                        myBalloon.setActive(false);
                    }
                }

                // The balloon starts half a unit toward the speaker: -0.5 for left text, +0.5
                // otherwise, including frames without text.
                float balloonOffsetX = !string.IsNullOrEmpty(frame.myLeftText) ? -0.5f : 0.5f;
                myBalloon.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
                TransformUtils.SetPositionX(myBalloon.transform, myBalloonStartPosition.x + balloonOffsetX);

                // Pop-in: scale goes from 0.7 to 1.06 over 0.25 with an elastic ease, then from
                // 1.06 to 1 over 0.1, the two chained in a TweenSequence.
                var xScaleTween = new FloatTween(0.25f, 0.7f, 1.06f, SmoothCurves.ELASTIC_EASE_OUT, delegate (System.Object value) {
                    var newValue = (float)value;
                    myBalloon.transform.localScale = new Vector3(newValue, newValue, 1);
                }, false);

                var yScaleTween = new FloatTween(0.1f, 1.06f, 1f, EasingFunctions.Sine, delegate (System.Object value) {
                    var newValue = (float)value;
                    myBalloon.transform.localScale = new Vector3(newValue, newValue, 1);
                }, false);

                var tween1 = TweenManager.AddTween(new TweenSequence(new IDisposableHandle[] { xScaleTween, yScaleTween }, false));

                // At the same time the balloon slides from its offset back to the saved start x,
                // keeping the saved y and z.
                var tween2 = TweenManager.AddTween(new FloatTween(0.25f, balloonOffsetX, 0f, null, delegate (System.Object value) {
                    myBalloon.transform.localPosition = new Vector3(myBalloonStartPosition.x + (float)value, myBalloonStartPosition.y, myBalloonStartPosition.z);
                }, false));

                // Both tweens are destroyed with the balloon, so they stop writing to its
                // transform.
                myBalloon.addDestroyHandler(new HookHandler(delegate {
                    tween1.destroy(false);
                    tween2.destroy(false);
                }));

                // Each shown frame schedules the step to the next one after its own time.
                myBriefingJob = Globals.PrimaryTicker.CreateJob(frame.myTime, new VoidAction(delegate {
                    startNextFrame();
                }), "BriefingJob", false, 0);
            }
            else {
                // Past the last frame: the popup and this briefing are destroyed.
                if (framePopup != null) {
                    framePopup.destroy();
                }

                destroy();
            }
        }

        /// <summary>
        /// For text taller than 1.47, part 2 of the balloon grows by the excess, e.g. text height
        /// 2.0 gives 0.53. The text is then moved down by half the new window height. The balloon's
        /// local y becomes 0.64 plus half its height, e.g. 1.64 for a height of 2.
        /// </summary>
        private void resizeBalloon() {
            var multiline = framePopup.getChildByName<TextObjectTMP>("Text");
            if (multiline != null && myBalloon != null) {
                if (multiline.getBounds().size.y > 1.47f)
                {
                    myBalloon.setPartHeight(2, multiline.getBounds().size.y - 1.47f);
                    myBalloon.applyModifications();
                    TransformUtils.SetLocalY(multiline.transform, -myBalloon.getWindowHeight() / 2f);
                }
            }

            if (myBalloon != null) {
                TransformUtils.SetLocalY(myBalloon.transform, 0.64f + myBalloon.getWindowHeight() / 2f);
            }
        }

        public void startNextFrame() {
            // Called by the frame job; the job is not canceled here.
            myCurrentFrame++;
            start();
        }

        /// <summary>
        /// Cancels the pending job but keeps the reference.
        /// </summary>
        public void cancelJob() {
            if (myBriefingJob != null) {
                Globals.PrimaryTicker.CancelJob(myBriefingJob);
            }
        }
    }

    /// <summary>
    /// One comics frame: background resource, text and display time, with the same omit-empty
    /// saving rule.
    /// </summary>
    public class ComicsFrame : ISerializable {
        public Str myBackgroundRes;
        public string myComicsText;
        public int myTime;

        public ComicsFrame() {
        }

        public void serialize(JsonSerializer serializer) {
            if (!Str.isNullOrEmpty(myBackgroundRes)) {
                serializer.add("background", myBackgroundRes);
            }
            if (!string.IsNullOrEmpty(myComicsText)) {
                serializer.add("text", myComicsText);
            }
            serializer.add("time", myTime);
        }

        public void unSerialize(JsonSerializer serializer) {
            myBackgroundRes = serializer.getStr("background");
            myComicsText = serializer.getString("text", string.Empty);
            myTime = serializer.getInt("time", 0);
        }
    }

    /// <summary>
    /// Comics: the popup gets a back-reference to this object, and on every frame its initialize
    /// reads the frame through the getters below.
    /// </summary>
    public class Comics : HookSubscriber, ISerializable {
        static Str strDataWindows_ComicsScreen = Str.create("Data/Windows/ComicsScreen");

        int myCurrentFrame = 0;
        Job myComicsJob;
        ComicsWindow framePopup;
        string myName;
        VoidCallback myOnCompleteDelegate;

        private List<ComicsFrame> myFrames = new List<ComicsFrame>();

        public Comics()
            : base(null) {
        }

        public void serialize(JsonSerializer serializer) {
            serializer.add("name", myName);

            var framesJson = serializer.addArray("frames");
            foreach (var frame in myFrames) {
                frame.serialize(framesJson.addItem());
            }
        }

        public void unSerialize(JsonSerializer serializer) {
            myName = serializer.getString("name", string.Empty);

            var framesJson = serializer.getArray("frames");
            for (int i = 0; i < framesJson.size(); i++) {
                JsonSerializer frameJson = framesJson.getItem(i);
                var frame = new ComicsFrame();
                frame.unSerialize(frameJson);

                myFrames.Add(frame);
            }
        }

        /// <summary>
        /// The current index must be within 0..count-1 for these getters.
        /// </summary>
        public string getCurrentFrameText() {
            return myFrames[myCurrentFrame].myComicsText;
        }

        public Str getCurrentFrameBackgroundRes() {
            return myFrames[myCurrentFrame].myBackgroundRes;
        }

        public int getCurrentFrameIndex() {
            return myCurrentFrame;
        }

        public int getFramesCount() {
            return myFrames.Count;
        }

        public void start() {
            // While paused, the pending job is canceled and nothing is shown. The index stays the
            // same, so a later start resumes at that frame.
            if (Globals.IsPaused()) {
                cancelJob();
                return;
            }

            if (myCurrentFrame < myFrames.Count) {
                if (framePopup == null) {
                    framePopup = Globals.Windows.openWindow<ComicsWindow>(strDataWindows_ComicsScreen, WindowType.Popup);
                    framePopup.currentComics = this;
                }

                // Called on every frame so the window refreshes from the current index.
                framePopup.initialize();

                myComicsJob = Globals.PrimaryTicker.CreateJob(myFrames[myCurrentFrame].myTime, new VoidAction(delegate {
                    startNextFrame();
                }), "ComicsJob", false, 0);
            }
            else {
                complete();
            }
        }

        public void onComplete(VoidCallback onCompleteDelegate) {
            myOnCompleteDelegate = onCompleteDelegate;
        }

        /// <summary>
        /// A set completion delegate replaces the default cleanup. The popup and this object are
        /// left for the delegate, which can call destroyFramePopup.
        /// </summary>
        public void complete() {
            cancelJob();

            if (myOnCompleteDelegate != null) {
                myOnCompleteDelegate();
            }
            else {
                destroyFramePopup();
                destroy();
            }
        }

        public void destroyFramePopup() {
            if (framePopup != null) {
                framePopup.destroy();
            }
        }

        public void startNextFrame() {
            // The job is canceled first, so the old timer cannot fire and advance again after a
            // manual step.
            cancelJob();

            myCurrentFrame++;
            start();
        }

        public void startPreviousFrame() {
            cancelJob();

            myCurrentFrame--;
            start();
        }

        /// <summary>
        /// The reference is cleared, so setTimerPause will not restart a canceled job.
        /// </summary>
        public void cancelJob() {
            if (myComicsJob != null) {
                Globals.PrimaryTicker.CancelJob(myComicsJob);
                myComicsJob = null;
            }
        }

        /// <summary>
        /// Pausing cancels the job but keeps its reference, which lets unpausing restart it. After
        /// cancelJob this does nothing.
        /// </summary>
        public void setTimerPause(bool isPaused) {
            if (myComicsJob != null) {
                if (isPaused) {
                    Globals.PrimaryTicker.CancelJob(myComicsJob);
                }
                else {
                    Globals.PrimaryTicker.RestartJob(myComicsJob);
                }
            }
        }
    }

    /// <summary>
    /// One dialog frame: background, side portraits, side texts and time. Empty paths and texts are
    /// omitted when saving.
    /// </summary>
    public class DialogFrame : ISerializable {
        public Str myBackgroundRes;
        public Str myLeftRes;
        public Str myRightRes;
        public string myLeftText;
        public string myRightText;
        public int myTime;

        public DialogFrame() {
        }

        public void serialize(JsonSerializer serializer) {
            if (!Str.isNullOrEmpty(myBackgroundRes)) {
                serializer.add("background", myBackgroundRes);
            }
            if (!Str.isNullOrEmpty(myLeftRes)) {
                serializer.add("left", myLeftRes);
            }
            if (!Str.isNullOrEmpty(myRightRes)) {
                serializer.add("right", myRightRes);
            }
            if (!string.IsNullOrEmpty(myLeftText)) {
                serializer.add("leftText", myLeftText);
            }
            if (!string.IsNullOrEmpty(myRightText)) {
                serializer.add("rightText", myRightText);
            }
            serializer.add("time", myTime);
        }

        public void unSerialize(JsonSerializer serializer) {
            myBackgroundRes = serializer.getStr("background");
            myLeftRes = serializer.getStr("left");
            myRightRes = serializer.getStr("right");
            myLeftText = serializer.getString("leftText", string.Empty);
            myRightText = serializer.getString("rightText", string.Empty);
            // Missing texts default to empty strings and a missing time to 0.
            myTime = serializer.getInt("time", 0);
        }
    }
}
