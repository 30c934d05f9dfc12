/*
 * Turns an entity stored on the acting entity's WorkBlackboard so that it faces a dot on the
 * acting entity. The stored entity is looked up under "var" and rotated toward the world position
 * of the dot named by "dot".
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
    public class RotateBlackboardObjectToTargetDotAction : ActionBase {
        private Str myVar;
        private Str myDot;

        public RotateBlackboardObjectToTargetDotAction() {
        }

        public override ActionBase createInstance() {
            return new RotateBlackboardObjectToTargetDotAction();
        }

        public override void loadFromJson(JsonSerializer actionJson) {
            base.loadFromJson(actionJson);
            myVar = actionJson.getStr("var");
            myDot = actionJson.getStr("dot");
        }

        public override void process(FeatureBase feature, Entity entity, VoidCallback complete) {
            if (!EntityUtils.isEntityValid(entity)) {
                complete();
                return;
            }

            if (checkAllConditions(entity)) {
                WorkBlackboard Blackboard = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
                if (Blackboard != null) {
                    // The acting entity's blackboard holds the target, while the acting entity
                    // itself holds the dot.
                    Entity targetEntity = Blackboard.values.GetValue(myVar) as Entity;

                    // Skipped when the variable is missing or not an Entity, or when no dot name
                    // is set.
                    if (targetEntity != null && !Str.isNullOrEmpty(myDot)) {
                        EntityUtils.rotateEntityToPoint(targetEntity, DotRegistry.GetDotPosition(entity, myDot));
                    }
                }
            }
            complete();
        }
    }
}
