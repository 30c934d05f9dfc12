/*
 * Writes a string value into a WorkBlackboard and then runs nested actions. The target is the
 * acting entity or, with a by-var target, the entity stored under "var" on the acting entity's
 * blackboard, in which case that entity's own blackboard is written. The "var" key can be removed
 * first; then varValue is stored under varName, and the sub-actions from "actions" run on the
 * target entity and receive the completion callback.
 */
using System;
using App.Collections;
using App.Data;
using Events;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;

namespace ni.game.logic.actions {
    public class WriteBlackboardAction : ActionBase {
        private Str myVar;
        private Str myActionTarget;

        // variable in Blackboard we are going to write
        private Str myVarName;
        private string myVarValue;

        private bool myIsClear;

        private UnorderedList<ActionBase> myActions = new UnorderedList<ActionBase>(8);

        public WriteBlackboardAction() {
        }

        public override ActionBase createInstance() {
            return new WriteBlackboardAction();
        }

        public override void loadFromJson(JsonSerializer actionJson) {
            base.loadFromJson(actionJson);
            myVar = actionJson.getStr("var");
            myIsClear = actionJson.getBool("clear", false);
            myActionTarget = actionJson.getStr("actionTarget");
            myVarName = actionJson.getStr("varName");
            myVarValue = actionJson.getString("varValue", string.Empty);
            JsonSerializer.Array subactions = actionJson.getArray("actions");
            if (subactions != null) {
                for (int index = 0; index < subactions.size(); index++) {
                    JsonSerializer subaction = subactions.getItem(index);
                    myActions.Add(ActionFabric.loadFromJson(subaction));
                }
            }
        }

        public override void process(FeatureBase feature, Entity entity, VoidCallback complete) {
            if (!EntityUtils.isEntityValid(entity)) {
                complete();
                return;
            }

            if (checkAllConditions(entity)) {
                WorkBlackboard myComponentsLabeledVariables = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
                if (myComponentsLabeledVariables != null) {
                    Entity targetEntity = null;
                    // A by-var lookup that finds no Entity leaves the target null, which skips
                    // both the write and the sub-actions.
                    if (myActionTarget == SystemStrings.str_byVar) {
                        targetEntity = myComponentsLabeledVariables.values.GetValue(myVar) as Entity;
                    }
                    else {
                        targetEntity = entity;
                    }

                    if (targetEntity != null) {

                        WorkBlackboard myComponentsLabeledVariablesTarget;
                        if (myActionTarget == SystemStrings.str_byVar) {
                            myComponentsLabeledVariablesTarget = targetEntity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
                        }
                        else {
                            myComponentsLabeledVariablesTarget = myComponentsLabeledVariables;
                        }

                        if (myComponentsLabeledVariablesTarget != null) {
                            // Clearing removes the key named by "var", not the one about to be
                            // written.
                            if (myIsClear) {
                                myComponentsLabeledVariablesTarget.values.Remove(myVar);
                            }

                            // Stored as the string from JSON without parsing; a missing varValue
                            // writes an empty string.
                            myComponentsLabeledVariablesTarget.values.Put(myVarName, myVarValue);
                        }
                        // Sub-actions run even if the target has no blackboard. They take over the
                        // completion callback, so the early return avoids calling it twice.
                        ActionBase.processAllActions(feature, myActions, targetEntity, complete);
                        return;
                    }
                }
            }

            // Reached only when the entity, its blackboard or the target is missing, or when
            // conditions fail.
            complete();
        }
    }
}
