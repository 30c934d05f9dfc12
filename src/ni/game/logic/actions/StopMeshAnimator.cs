/*
 * Either plays or stops an entity's mesh animator, chosen by whether the JSON "action" name equals
 * the stop-animator name. Playing completes at once. Stopping first may set the current sequence's
 * out length, scaled by a worker or character speed coefficient, and completes only when the
 * animator's stop callback fires.
 */
using App.Collections;
using App.Data;
using Events;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;

namespace ni.game.logic.actions {
    public class StopMeshAnimator : ActionBase {
        private int myOutLength;
        private bool myIsPlay;
        private Str mySpeedCoeff;

        public StopMeshAnimator() {
        }

        public override ActionBase createInstance() {
            return new StopMeshAnimator();
        }

        public override void loadFromJson(JsonSerializer actionJson) {
            base.loadFromJson(actionJson);
            myOutLength = actionJson.getInt("outLength", 0);
            // Every other action name makes this a play action.
            if (actionJson.getStr("action") == SystemStrings.str_stopMeshAnimator) {
                myIsPlay = false;
            } else {
                myIsPlay = true;
            }

            // Defaults to none, meaning the out length is used unscaled.
            mySpeedCoeff = actionJson.getStr("speedCoeff", SystemStrings.str_none);
        }

        public override void process(FeatureBase feature, Entity entity, VoidCallback complete) {
            if (!EntityUtils.isEntityValid(entity)) {
                complete();
                return;
            }

            if (checkAllConditions(entity)) {
                MeshAnimation meshAnimator = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                if (myIsPlay) {
                    meshAnimator.Animator.play();
                    complete();
                }
                else {
                    // An out length of 0 leaves the current sequence's out length unchanged.
                    if (myOutLength != 0) {
                        // A speedCoeff other than none, worker or character also leaves the out
                        // length unchanged.
                        if (mySpeedCoeff == SystemStrings.str_none) {
                            meshAnimator.Animator.setOutSequenceLength(
                                meshAnimator.Animator.getCurrentSequenceName(false), myOutLength);
                        } else if (mySpeedCoeff == SystemStrings.str_worker) {
                            // Scaled and then truncated: an outLength of 400 with a coefficient of
                            // 1.5 gives 600.
                            meshAnimator.Animator.setOutSequenceLength(
                                meshAnimator.Animator.getCurrentSequenceName(false),
                                (int)(myOutLength * EELevelObject.myWorkerJobSpeedCoeff));
                        } else if (mySpeedCoeff == SystemStrings.str_character) {
                            meshAnimator.Animator.setOutSequenceLength(
                                meshAnimator.Animator.getCurrentSequenceName(false),
                                (int)(myOutLength * EELevelObject.myCharacterJobSpeedCoeff));
                        }
                    }

                    // Completion waits for the stop callback, so later actions in a sequence start
                    // only once the animator has stopped.
                    meshAnimator.Animator.stop(delegate {
                        complete();
                    });
                }
            } else {
                complete();
            }
        }
    }
}
