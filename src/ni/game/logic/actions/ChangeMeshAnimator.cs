/*
 * Action that switches an entity's mesh animation sequence and can also set its direction sector.
 * On the normal path it may first set the sequence's in-length, scaled by the worker or character
 * job speed coefficient. It then stops the animator, and in the stop callback sets the new
 * sequence and plays it. With forceSwitchSequence, the sequence is set at once with the force
 * flag, skipping the in-length and the stop. complete is called right away and does not wait for
 * the stop callback.
 */
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using App.Collections;
using App.Data;
using Events;

namespace ni.game.logic.actions
{

    public class ChangeMeshAnimator : ActionBase
    {
        private Str mySequence;
        /// <summary>
        /// -1, the default when "camera" is absent, leaves the direction sector unchanged.
        /// </summary>
        private int myIndexCamera = -1;
        private int myInLength;
        private bool myForceSwitchSequence;
        /// <summary>
        /// "none" by default. "worker" and "character" scale the in-length, and any other value
        /// skips setting it.
        /// </summary>
        private Str mySpeedCoeff;

        public ChangeMeshAnimator() { }

        public Str getSequence()
        {
            return mySequence;
        }

        public override ActionBase createInstance()
        {
            return new ChangeMeshAnimator();
        }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            mySequence = json.getStr("sequence");
            myIndexCamera = json.getInt("camera", -1);
            myInLength = json.getInt("inLength", 0);
            myForceSwitchSequence = json.getBool("forceSwitchSequence", false);
            mySpeedCoeff = json.getStr("speedCoeff", SystemStrings.str_none);
        }

        public override void process(FeatureBase feature, Entity entity, VoidCallback complete)
        {
            if (!EntityUtils.isEntityValid(entity))
            {
                complete();
                return;
            }

            if (checkAllConditions(entity))
            {
                MeshAnimation meshAnimatorComponent =
                    entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                if (meshAnimatorComponent != null)
                {
                    if (!myForceSwitchSequence)
                    {
                        // An in-length of 0 leaves the sequence's length as it was.
                        if (myInLength != 0)
                        {
                            if (mySpeedCoeff == SystemStrings.str_none)
                                meshAnimatorComponent.Animator.setInSequenceLength(mySequence, myInLength);
                            else
                            {
                                if (mySpeedCoeff == SystemStrings.str_worker)
                                    meshAnimatorComponent.Animator.setInSequenceLength(mySequence, (int)(myInLength * EELevelObject.myWorkerJobSpeedCoeff));
                                if (mySpeedCoeff == SystemStrings.str_character)
                                    meshAnimatorComponent.Animator.setInSequenceLength(mySequence, (int)(myInLength * EELevelObject.myCharacterJobSpeedCoeff));
                            }
                        }

                        // The new sequence is set and played only in the stop callback, once the
                        // animator has stopped.
                        meshAnimatorComponent.Animator.stop(() =>
                        {
                            meshAnimatorComponent.Animator.setSequence(mySequence, false);
                            meshAnimatorComponent.Animator.play();
                        });
                    }
                    else
                    {
                        meshAnimatorComponent.Animator.setSequence(mySequence, true);
                    }
                }

                // The sector is set even when the entity has no MeshAnimation component.
                if (myIndexCamera >= 0)
                {
                    setCamera(entity, myIndexCamera);
                }
            }

            // Runs before the stop callback may fire, so the next action can start while the
            // animation is still switching.
            complete();
        }

        private void setCamera(App.Caching.Entity entity, int cameraIndex)
        {
            // Entities without a DirectionSector component are left unchanged.
            var cameraComponent = entity.GetComponentById<DirectionSector>(DirectionSector.TypeId);
            if (cameraComponent != null)
            {
                cameraComponent.SetSector(cameraIndex);
            }
        }
    }

} // ~ namespace ni.game.logic.actions
