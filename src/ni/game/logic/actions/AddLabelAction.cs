/*
 * Action that adds its configured label to an entity's group membership and fires
 * AddLabelActionEvent. It does so only when the entity is valid, the conditions pass and the
 * entity has a GroupMembership component. complete is called on every path.
 */
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using ni.events;
using App.Collections;
using App.Data;
using AppGlobals;
using Events;

namespace ni.game.logic.actions
{

    public class AddLabelActionEvent : AbstractEvent
    {
        public Entity entity;
        public Str label;

        public AddLabelActionEvent(Str label, Entity entity)
        {
            this.label = label;
            this.entity = entity;
        }
    }
    
    public class AddLabelAction : ActionBase
    {
        private Str myLabel;

        public AddLabelAction() {}

        public override ActionBase createInstance()
        {
            return new AddLabelAction()
                { myLabel = myLabel };
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            // The label is read after base loading. An action without "label" gets whatever getStr
            // returns for a missing key.
            myLabel = actionJson.getStr("label");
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
                // Without a GroupMembership component, nothing changes and no event is fired.
                GroupMembership labelComponent = entity.GetComponentById<GroupMembership>(GroupMembership.TypeId);
                if (labelComponent != null)
                {
                    labelComponent.AddToGroup(entity, myLabel);
                    Globals.Events.fireEvent(new AddLabelActionEvent(myLabel, entity));
                }
            }
            // Called whether or not the label was added, so an action chain always continues.
            complete();
        }
    }
}
