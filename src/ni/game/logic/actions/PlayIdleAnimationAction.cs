/*
 * Plays a one-off animation sequence on an entity's mesh animator and then returns it to an
 * earlier sequence. When no "oldSequence" is configured, the sequence running at the time of the
 * first call is captured, and the end-animation hook switches back to it.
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
    public class PlayIdleAnimationAction : ActionBase {
        private Str mySequence;
        private Str myOldSequence;

        public PlayIdleAnimationAction() {
        }

        public override ActionBase createInstance() {
            return new PlayIdleAnimationAction();
        }

        public override void loadFromJson(JsonSerializer actionJson) {
            base.loadFromJson(actionJson);
            mySequence = actionJson.getStr("sequence");
            myOldSequence = actionJson.getStr("oldSequence");
        }

        public override void process(FeatureBase feature, Entity entity, VoidCallback complete) {
            if (!EntityUtils.isEntityValid(entity)) {
                complete();
                return;
            }

            if (checkAllConditions(entity)) {
                MeshAnimation meshAnimator = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                if (meshAnimator != null) {
                    if (meshAnimator.Animator != null) {
                        // The captured name is stored in the field, so later calls on this same
                        // instance reuse the first captured sequence instead of reading the
                        // current one again.
                        if (Str.isNullOrEmpty(myOldSequence)) {
                            myOldSequence = meshAnimator.Animator.getCurrentSequenceName(false);
                        }

                        meshAnimator.Animator.setSequence(mySequence, false);


                        meshAnimator.Animator.setEndAnimationHook(delegate {
                            // The hook closes over the animator and the field, so it restores
                            // whatever myOldSequence holds when the animation ends.
                            meshAnimator.Animator.setSequence(myOldSequence, true);
                        });
                    }
                }
            }

            complete();
        }
    }
}
