/*
 * Moves an entity by tween to a named dot on the entity it is queued to work on. The work entity
 * comes from the AddEntityEvent held by the moving entity's WorkQueueFeature. The tween runs from
 * the entity's current position to that dot's position over the configured time, and it is
 * registered both with the global tween manager and with the entity's own TweenManager under the
 * key "forceMoveTween".
 */
using App.Collections;
using App.Data;
using EditorFactories;
using Events;
using ni.ai.b3;
using ni.events;
using ni.game.based;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using UnityEngine;

namespace ni.game.logic.actions {
    public class ForceMoveToDot : ActionBase {
        private static readonly Str str_forceMoveTween = Str.create("forceMoveTween");

        // TargetDot On Entity Which Works
        private Str myTargetDot;

        // Time for which it is traveled
        private float myTravelTime;

        public ForceMoveToDot() {
        }

        public override ActionBase createInstance() {
            return new ForceMoveToDot();
        }

        public override void loadFromJson(JsonSerializer actionJson) {
            base.loadFromJson(actionJson);
            myTargetDot = actionJson.getStr("targetDot");
            // JSON gives milliseconds; for example, the default 300 becomes 0.3 seconds for the
            // tween.
            myTravelTime = actionJson.getInt("travelTime", 300) / 1000f; // default time is in msec, not sec
        }

        public override void process(FeatureBase feature, Entity entity, VoidCallback complete) {
            if (!EntityUtils.isEntityValid(entity)) {
                complete();
                return;
            }

            if (checkAllConditions(entity)) {
                WorkQueueFeature sm = entity.GetComponentById<WorkQueueFeature>(WorkQueueFeature.TypeId);
                if (sm != null) {
                    AddEntityToQueueEvent data = sm.AddEntityEvent;
                    // Without a recorded queue event there is no work target, so nothing moves.
                    if (data != null) {
                        Entity workEntity = data.myEntity;
                        Vector3 entityPosition = entity.GetComponentById<TransformController>(TransformController.TypeId).GetPosition();
                        Vector3 workPosition = DotRegistry.GetDotPosition(workEntity, myTargetDot);
                        IDisposableHandle tween = TweenFactory.CreateEntityMoveTween(entity, entityPosition, workPosition, true, myTravelTime); // time in sec
                        if (tween != null) {
                            tween.Start();
                            EditorFactories.TweenManager.AddTween(tween);
                            entity.GetComponentById<Events.TweenManager>(Events.TweenManager.TypeId).AddTween(str_forceMoveTween, tween);
                        }
                    }
                }
            }

            // Completes immediately; the tween keeps running after this call returns.
            complete();
        }
    }
}
