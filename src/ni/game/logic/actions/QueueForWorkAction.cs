/*
 * Puts an entity into a work queue and lets the player cancel by right-click. process fires an
 * AddEntityToQueueEvent that carries the feature as a QueueForWorkFeature, this action and the
 * entity; the public fields loaded from JSON describe the actor, its sequences, rotations, work
 * time and result. It then gives the entity's mesh a collider and installs a right-click listener
 * that fires a cancel event plus ActionEvents based on type and name.
 */
using App.Collections;
using App.Data;
using AppGlobals;
using Events;
using ni.animation.mesh;
using ni.events;
using ni.game.based;
using ni.game.gameresources.events;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using UnityEngine;

namespace ni.game.logic.actions {
    public class QueueForWorkAction : ActionBase {
        public Str myActor;
        public Str myActorRunSequence;

        public Str myActorSequence;

        // play if user canceled action or work is complete
        public Str myActorSequenceOnFinish;

        public Str myRotateActorToTargetDot;
        public Str myRotateTargetToActorDot;

        public bool myRotateTargetToActor;

        public int myWorkTime;

        public string myResult;

        public QueueForWorkAction() {
        }

        public override ActionBase createInstance() {
            return new QueueForWorkAction();
        }

        public override void loadFromJson(JsonSerializer actionJson) {
            base.loadFromJson(actionJson);
            myActor = actionJson.getStr("actor");
            myActorRunSequence = actionJson.getStr("actorRunSequence");
            myActorSequence = actionJson.getStr("actorSequence");
            myActorSequenceOnFinish = actionJson.getStr("actorSequenceOnFinish");

            myRotateActorToTargetDot = actionJson.getStr("rotateActorToTargetDot");
            myRotateTargetToActorDot = actionJson.getStr("rotateTargetToActorDot");
            myRotateTargetToActor = actionJson.getBool("rotateTargetToActor", false);

            // Stored as given in JSON; a missing key gives 0.
            myWorkTime = actionJson.getInt("time", 0);

            myResult = actionJson.getString("result", string.Empty);
        }

        public override void process(FeatureBase feature, Entity entityToWorkOn, VoidCallback complete) {
            // A null, dead or marked-for-destroy entity is skipped without being queued.
            if (entityToWorkOn == null
                || !entityToWorkOn.isAlive()
                || EntityUtils.isMarkedAsDestroyed(entityToWorkOn)
                ) {
                complete();
                return;
            }

            if (checkAllConditions(entityToWorkOn)) {
                // The as cast yields null when the feature is of another type, so the event then
                // carries no feature.
                Globals.Events.fireEvent(new AddEntityToQueueEvent(feature as QueueForWorkFeature, this,
                    entityToWorkOn));
                MeshAnimation meshAnimator = entityToWorkOn.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                MeshAnimator ma = meshAnimator.Animator;
                ma.addCollider(null);
                ma.setRBClickListener(delegate {
                    Globals.Events.fireEvent(new CancelWorkOnItemEvent(this, entityToWorkOn));

                    SerializerReference desComp = entityToWorkOn.GetComponentById<SerializerReference>(SerializerReference.TypeId);
                    if (desComp != null) {
                        if (!Str.isNullOrEmpty(desComp.Serializer.getObjectType())) {
                            // For example, an entity whose serializer type is "Tree" fires
                            // "RbuttonClick:EntityWithType_Tree".
                            Globals.Events.fireEvent(new ActionEvent("RbuttonClick:EntityWithType_" + desComp.Serializer.getObjectType()));
                        }
                    }
                    NameBinding namableLabel = entityToWorkOn.GetComponentById<NameBinding>(NameBinding.TypeId);
                    if (namableLabel != null) {
                        if (!Str.isNullOrEmpty(namableLabel.BoundName)) {
                            Globals.Events.fireEvent(new ActionEvent("RbuttonClick:EntityWithName_" + namableLabel.BoundName));
                        }
                    }

                    // Clearing the listener makes the cancel fire at most once per queueing.
                    ma.setRBClickListener(null);
                });
            }

            // complete is not tied to the work; it runs as soon as the entity has been queued.
            complete();
        }
    }
}
