/*
 * Removes a group label from an entity. When "actionTarget" equals the by-var value, the target is
 * the entity stored on the acting entity's WorkBlackboard under "var"; any other value targets the
 * acting entity itself. The label is then removed through the target's GroupMembership component.
 */
using App.Collections;
using App.Data;
using Events;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using UnityEngine;

namespace ni.game.logic.actions {
    public class RemoveLabelAction : ActionBase {
        private Str myVar;
        private Str myActionTarget;
        private Str myLabel;

        public RemoveLabelAction() {
        }

        public override ActionBase createInstance() {
            return new RemoveLabelAction();
        }

        public override void loadFromJson(JsonSerializer actionJson) {
            base.loadFromJson(actionJson);
            myVar = actionJson.getStr("var");
            myActionTarget = actionJson.getStr("actionTarget");
            myLabel = actionJson.getStr("label");
        }

        public override void process(FeatureBase feature, Entity entity, VoidCallback complete) {
            if (!EntityUtils.isEntityValid(entity)) {
                complete();
                return;
            }

            if (checkAllConditions(entity)) {
                Entity targetEntity = null;
                if (myActionTarget == SystemStrings.str_byVar) {
                    WorkBlackboard Blackboard = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
                    if (Blackboard != null) {
                        // A missing key or a non-Entity value gives null through the as cast, and
                        // then nothing is removed.
                        targetEntity = Blackboard.values.GetValue(myVar) as Entity;
                    }
                }
                else {
                    targetEntity = entity;
                }

                if (targetEntity != null) {
                    GroupMembership labelsOnEntity = targetEntity.GetComponentById<GroupMembership>(GroupMembership.TypeId);
                    if (labelsOnEntity != null) {
                        labelsOnEntity.RemoveFromGroup(targetEntity, myLabel);
                    }
                }
            }

            // Runs on every path, including when no target or label component is found.
            complete();
        }
    }
}
