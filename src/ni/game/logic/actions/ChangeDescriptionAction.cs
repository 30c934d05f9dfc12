/*
 * Action that writes its configured description into the entity's blackboard under the
 * descriptionText key. It acts only when the entity is valid and the conditions pass, then calls
 * complete.
 */
using ni.events;
using ni.game;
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
    public class ChangeDescriptionAction : ActionBase
    {
        private Str myDescription;

        public ChangeDescriptionAction() {}

        public override ActionBase createInstance()
        {
            return new ChangeDescriptionAction();
        }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            // The description is stored as given. The action does not look it up or format it.
            myDescription = json.getStr("description");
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
                WorkBlackboard blackboardComponent =
                    entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
                // An entity without a blackboard component is skipped silently. complete below
                // still runs.
                if (blackboardComponent != null)
                    blackboardComponent.values.SetValue(SystemStrings.str_descriptionText, myDescription);
            }

            complete();
        }
    }

} // ~ namespace ni.game.logic.actions
