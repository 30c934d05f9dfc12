/*
 * Action that runs a nested list of actions on a target entity only when that target is alive and
 * in the group named by label. The target is the entity stored under var in the caller's
 * blackboard when actionTarget is byVar, and otherwise the caller itself. The nested actions are
 * built by ActionFabric at load time.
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
    using features;

    public class CheckLabelAction : ActionBase
    {
        private Str myVar;
        private Str myActionTarget;
        private UnorderedList<ActionBase> myActions = new UnorderedList<ActionBase>(8);
        private Str myLabel;

        public CheckLabelAction()
        {
        }

        public override ActionBase createInstance()
        {
            return new CheckLabelAction();
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            myVar = actionJson.getStr("var");
            myActionTarget = actionJson.getStr("actionTarget");
            myLabel = actionJson.getStr("label");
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
                if (myActionTarget == SystemStrings.str_byVar)
                {
                    WorkBlackboard bbContainer = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
                    if (bbContainer != null)
                    {
                        // A caller without a blackboard, or a stored value that is not an Entity,
                        // leaves the target null.
                        resultEntity = bbContainer.values.GetValue(myVar) as Entity;
                    }
                }
                else
                {
                    resultEntity = entity;
                }

                if (resultEntity != null && resultEntity.isAlive() && GroupMembership.IsInGroup(resultEntity, myLabel))
                {
                    // processAllActions receives complete, so the caller finishes after the nested
                    // actions; every other path completes synchronously below.
                    processAllActions(feature, myActions, resultEntity, complete);
                    return;
                }
            }

            complete();
        }
    }
}
