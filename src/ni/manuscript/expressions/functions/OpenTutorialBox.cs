/*
 * Shows a tutorial box whose text comes from a script variable and points it at a target named by
 * another variable. That target may be an entity or a BaseObject. As in OpenDialogBox, the first
 * call (remaining time equal to the full delay) builds and registers the box, and later calls
 * count down until the remainder goes negative. Subclasses can pass their own name to the
 * constructor and override createMessageBox to use a different box.
 */
using UnityEngine;

using AppGlobals;

using B = App.Caching;
using C = App.Data;
using D = Events;
using S = ni.manuscript.expressions;
using U = ni.serialization;

namespace ni.manuscript.expressions.functions {
    public class OpenTutorialBox : BinaryFunctionExpression {
        /// <summary>
        /// Protected so that an override of createMessageBox can assign it.
        /// </summary>
        protected ni.game.tutorial.TutorialBox myMessageBox;

        private string myText;
        private string myTime;
        private float myFloatTime = 1.0f;
        private float myRemainingTime;
        private string myDistance;
        private string myTargetObjectVarName;
        /// <summary>
        /// Defaults to true; serialize writes it only when it is false.
        /// </summary>
        private bool myShowMouseIcon = true;

        public OpenTutorialBox() : base("tutorialBox") {}
        /// <summary>
        /// For subclasses. create still returns an OpenTutorialBox, so a subclass needs its own
        /// create.
        /// </summary>
        public OpenTutorialBox(string name) : base(name) {}

        public override S.IManuscriptExpression create() {
            return new OpenTutorialBox();
        }

        public override S.IManuscriptExpression clone() {
            OpenTutorialBox v = (OpenTutorialBox) base.clone();
            v.myText = myText;

            v.myTime = myTime;
            v.myFloatTime = myFloatTime;
            v.myRemainingTime = myFloatTime;

            v.myDistance = myDistance;
            v.myTargetObjectVarName = myTargetObjectVarName;
            v.myShowMouseIcon = myShowMouseIcon;

            return v;
        }

        public override void serialize(U.JsonSerializer serializer) {
            base.serialize(serializer);

            serializer.add("text", myText);
            if(!string.IsNullOrEmpty(myTime)) serializer.add("delay", myTime);
            if(!string.IsNullOrEmpty(myTargetObjectVarName)) serializer.add("target", myTargetObjectVarName);
            if(!string.IsNullOrEmpty(myDistance)) serializer.add("distance", myDistance);
            if(!myShowMouseIcon) serializer.add("showMouseIcon", myShowMouseIcon);
        }

        public override void unSerialize(U.JsonSerializer serializer) {
            myText = serializer.getString("text", string.Empty);
            myTargetObjectVarName = serializer.getString("target", string.Empty);
            myDistance = serializer.getString("distance", string.Empty);

            myTime = serializer.getString("delay", string.Empty);

            if(string.IsNullOrEmpty(myTime)) {
                myFloatTime = 0;
            } else {
                myFloatTime = ni.utils.math.NIMathUtils.ParseToFloat(myTime)/1000.0f;
            }

            myShowMouseIcon = serializer.getBool("showMouseIcon", true);

            myRemainingTime = myFloatTime;

            base.unSerialize(serializer);
        }

        public override bool execute(Manuscript script, float deltaTime) {
            if(myRemainingTime == myFloatTime) {
                S.VarExpression v1 = script.getVar(myText);

                S.VarExpression varTarget = script.getVar(myTargetObjectVarName);
                // This is null when the target variable holds a BaseObject or nothing.
                var entity = varTarget.getValueAsObject() as B.Entity;

                // The target stays at zero unless a target is resolved below.
                UnityEngine.Vector2 target = UnityEngine.Vector2.zero;

                // createMessageBox must assign myMessageBox before the box is configured.
                createMessageBox();

                // An entity without MeshAnimation gets distance 0 and no target position, so the
                // target stays at zero.
                if(entity != null && entity.GetComponentById<C.MeshAnimation>(C.MeshAnimation.TypeId) == null) {
                    myMessageBox.setTargetDistance(0.0f);
                } else {
                    if(!string.IsNullOrEmpty(myDistance)) {
                        float t = ni.utils.math.NIMathUtils.ParseToFloat(myDistance)/100.0f;
                        myMessageBox.setTargetDistance(t);
                    }

                    // A target position is computed only when a target variable name was
                    // configured.
                    if(!string.IsNullOrEmpty(myTargetObjectVarName)) {
                        if(entity == null) {
                            // The value is cast directly, so anything other than a BaseObject or
                            // null throws here.
                            var obj = (ni.game.based.BaseObject)varTarget.getValueAsObject();
                            if(obj != null) {
                                target = obj.transform.position;
                            }
                        } else {
                            var v = entity.GetComponentById<D.TransformController>(D.TransformController.TypeId);
                            // The target is the entity's selector dot position minus its transform
                            // offset. The Vector3 result is assigned to a Vector2, which drops z.
                            target = C.DotRegistry.ComputeDotPosition(
                                entity,
                                C.DotRegistry.FindSelectorDot(entity),
                                v,
                                false
                                ) - new Vector3(v.Offset.x, v.Offset.y);
                        }
                    }
                }

                myMessageBox.setBoxText(v1.getValue());
                myMessageBox.setTargetPosition(target);
                myMessageBox.setShowMouseIcon(myShowMouseIcon);
                // setup runs only after the text, target and mouse-icon setting are applied.
                myMessageBox.setup(null);

                ni.game.tutorial.TutorialManager.addBalloon(myMessageBox);
                Globals.Windows.addWindow(myMessageBox, ni.ui.WindowType.Tooltip);
            }

            myRemainingTime -= deltaTime;

            if(myRemainingTime < 0) {
                // The remainder is reset so the next run creates a new box.
                myRemainingTime = myFloatTime;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Factory for the box type; an override must assign myMessageBox.
        /// </summary>
        protected virtual void createMessageBox() {
            myMessageBox = ni.game.based.BaseObject.createObject<ni.game.tutorial.TutorialBox>(null, true);
        }
    }
}
