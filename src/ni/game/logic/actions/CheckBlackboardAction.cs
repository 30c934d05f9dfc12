/*
 * Action that picks a target entity and, if it is alive, runs a nested list of actions on it. The
 * target is the entity stored under var in the caller's blackboard when actionTarget is byVar;
 * otherwise it is the caller itself. The nested actions are built once by ActionFabric in
 * loadFromJson. Completion is handed to processAllActions so it fires after them; on every other
 * path complete runs at once.
 */
using App.Collections;
using App.Data;
using Events;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;

namespace ni.game.logic.actions
{
    public class CheckBlackboardAction : ActionBase
    {
        private Str myVar;
        private Str myActionTarget;
        private UnorderedList<ActionBase> myActions = new UnorderedList<ActionBase>(8);
        /// <summary>
        /// When true, var is removed from the target's blackboard before the nested actions run.
        /// </summary>
        private bool myIsClear;

        public CheckBlackboardAction()
        {
        }

        public override ActionBase createInstance()
        {
            return new CheckBlackboardAction();
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            myVar = actionJson.getStr("var");
            myIsClear = actionJson.getBool("clear", false);
            myActionTarget = actionJson.getStr("actionTarget");
            JsonSerializer.Array arrayActions = actionJson.getArray("actions");
            if (arrayActions != null)
            {
                for (int i = 0; i < arrayActions.size(); i++)
                {
                    var jsonAction = arrayActions.getItem(i);
                    myActions.Add(ActionFabric.loadFromJson(jsonAction));
                }
            }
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
                Entity resultEntity = null;
                WorkBlackboard resultEntityBB = null;
                WorkBlackboard entityBB = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
                if (myActionTarget == SystemStrings.str_byVar)
                {

                    if (entityBB != null)
                    {
                        // A missing value, or one that is not an Entity, leaves resultEntity null,
                        // which ends in immediate completion.
                        resultEntity = entityBB.values.GetValue(myVar) as Entity;
                        if (resultEntity != null)
                        {
                            resultEntityBB = resultEntity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
                        }
                    }
                }
                else
                {
                    resultEntity = entity;
                    resultEntityBB = entityBB;
                }

                if (resultEntity != null && resultEntity.isAlive())
                {
                    // In byVar mode the key is removed from the target's own blackboard, not from
                    // the caller's blackboard that held the reference.
                    if (myIsClear && resultEntityBB != null)
                    {
                        resultEntityBB.values.Remove(myVar);
                    }

                    processAllActions(feature, myActions, resultEntity, complete);
                    return;
                }
            }

            complete();
        }
    }
}
