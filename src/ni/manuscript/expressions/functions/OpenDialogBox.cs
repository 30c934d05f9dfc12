/*
 * Shows a dialog box whose text comes from a script variable, optionally placed beside the first
 * tutorial speaker entity. It then keeps the expression running for a delay before completing. The
 * first call is recognised by myRemainingTime still equalling myFloatTime; that call creates,
 * configures and registers the box. Every call subtracts deltaTime, and once the remainder drops
 * below zero it is reset and the call returns true. The delay is given in milliseconds and the
 * distance in hundredths.
 */
using UnityEngine;

using AppGlobals;

using A = ni.animation.mesh;
using C = App.Data;
using D = Events;
using S = ni.manuscript.expressions;
using U = ni.serialization;

namespace ni.manuscript.expressions.functions {
    public class OpenDialogBox : BinaryFunctionExpression {
        /// <summary>
        /// The box from the most recent first call. It is kept so that it can be positioned after
        /// creation.
        /// </summary>
        private ni.game.briefings.DialogBox myMessageBox;

        private string myText;
        private string myTime;
        /// <summary>
        /// unSerialize overwrites this starting value with the parsed delay.
        /// </summary>
        private float myFloatTime = 1.0f;
        private float myRemainingTime;
        private string myDistance;
        private string myType;

        public OpenDialogBox() : base("dialogBox") {}

        public override S.IManuscriptExpression create() {
            return new OpenDialogBox();
        }

        public override S.IManuscriptExpression clone() {
            OpenDialogBox v = (OpenDialogBox) base.clone();
            v.myText = myText;
            v.myDistance = myDistance;
            v.myType = myType;

            v.myTime = myTime;
            v.myFloatTime = myFloatTime;
            // The remainder is set to the full delay so the clone's first call creates its own
            // box.
            v.myRemainingTime = myFloatTime;

            return v;
        }

        public override void serialize(U.JsonSerializer serializer) {
            base.serialize(serializer);

            serializer.add("text", myText);
            if(!string.IsNullOrEmpty(myTime)) serializer.add("delay", myTime);
            if(!string.IsNullOrEmpty(myDistance)) serializer.add("distance", myDistance);
            if(!string.IsNullOrEmpty(myType)) serializer.add("type", myType);
        }

        public override void unSerialize(U.JsonSerializer serializer) {
            myText = serializer.getString("text", string.Empty);
            myDistance = serializer.getString("distance", string.Empty);
            myType = serializer.getString("type", string.Empty);

            myTime = serializer.getString("delay", string.Empty);

            // Example: "1500" gives 1.5 seconds. An empty delay gives 0, so with a positive
            // deltaTime the box opens and the expression completes on the same call.
            if(string.IsNullOrEmpty(myTime)) {
                myFloatTime = 0;
            } else {
                myFloatTime = ni.utils.math.NIMathUtils.ParseToFloat(myTime)/1000.0f;
            }
            myRemainingTime = myFloatTime;

            base.unSerialize(serializer);
        }

        public override bool execute(Manuscript script, float deltaTime) {
            // The box is created only while no time has yet been subtracted.
            if(myRemainingTime == myFloatTime) {
                // myText names a script variable; its value is the displayed text.
                S.VarExpression v1 = script.getVar(myText);

                myMessageBox = ni.game.based.BaseObject.createObject<ni.game.briefings.DialogBox>(null, true);
                myMessageBox.setBoxText(v1.getValue());

                if(!string.IsNullOrEmpty(myDistance)) {
                    // Example: "50" gives a target distance of 0.5.
                    float t = ni.utils.math.NIMathUtils.ParseToFloat(myDistance)/100.0f;
                    myMessageBox.setTargetDistance(t);
                }

                // setup runs after the text and distance are set.
                myMessageBox.setup(null);

                if(myType == "speakBalloon") {
                    var speakers =  ni.game.tutorial.TutorialManager.getEntities();
                    if(speakers.Count > 0) {
                        var e = speakers[0];
                        var v = e.GetComponentById<D.TransformController>(D.TransformController.TypeId);
                        var mae = e.GetComponentById<C.MeshAnimation>(C.MeshAnimation.TypeId);
                        if(mae != null && v != null) {
                            A.MeshAnimator ma = mae.Animator;

                            // Bounds are recalculated first so the frame edges used below match
                            // the current frame.
                            ma.recalculateBounds();

                            // The balloon starts a quarter of the frame width inside the speaker's
                            // right edge, and its height is the speaker's top plus the window
                            // height, capped at 4.0.
                            float x = ma.getFrameRightX(v) - ma.getFrameWidth(v)/4;
                            float h = ma.getFrameTopY(v) + myMessageBox.getWindowHeight();
                            if(h > 4.0f) h = 4.0f;

                            float dwi = x + myMessageBox.getWindowWidth();
                            // If the box would extend past 6.2 it is moved to the left side.
                            // Example: right edge 5, frame width 2 and window width 2 give x 4.5,
                            // and 4.5 + 2 = 6.5 > 6.2, so x becomes the left edge minus 2.
                            if(dwi > 6.2f) x = ma.getFrameLeftX(v) - myMessageBox.getWindowWidth();

                            // Only x and y change; the box keeps its own z.
                            myMessageBox.transform.position = new Vector3(x, h, myMessageBox.transform.position.z);
                        }
                    }
                }

                // The box is registered with TutorialManager and added as a tooltip window.
                ni.game.tutorial.TutorialManager.addBalloon(myMessageBox);
                Globals.Windows.addWindow(myMessageBox, ni.ui.WindowType.Tooltip);
            }

            myRemainingTime -= deltaTime;

            // The comparison is strict, so a remainder of exactly 0 waits one more call.
            if(myRemainingTime < 0) {
                // Resetting restores the first-call state, so the next run opens a new box.
                myRemainingTime = myFloatTime;
                return true;
            }

            return false;
        }
    }
}
