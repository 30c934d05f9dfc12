/*
 * Action that either binds an entity through the global descriptors or unbinds it from the
 * descriptor found in its FeatureCallbackRegistry component. An unbind is announced with
 * EntityUnbindActionEvent. The mode is fixed at load from the JSON "action" name.
 */
using ni.events;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using App.Collections;
using App.Data;
using AppGlobals;
using Events;

namespace ni.game.logic.actions
{

    public class EntityUnbindActionEvent : AbstractEvent
    {
        public App.Caching.Entity myEntity;


        public EntityUnbindActionEvent(App.Caching.Entity entity)
        {
            myEntity = entity;
        }
    }
    
    public class BindAction : ActionBase
    {
        private bool myIsBind = true;

        public BindAction() {}

        public override ActionBase createInstance()
        {
            // The copy starts in bind mode. The real mode is set when loadFromJson runs on it.
            return new BindAction();
        }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);

            // Only the exact name "bind" binds. Any other value, including "unbind", makes the
            // action unbind.
            if (json.getString("action", string.Empty) == "bind")
            {
                myIsBind = true;
            }
            else
            {
                myIsBind = false;
            }
        }

        public override void process(FeatureBase feature, Entity entity, VoidCallback complete)
        {
            if (EntityUtils.isEntityValid(entity))
            {
                if (checkAllConditions(entity))
                {
                    if (myIsBind)
                    {
                        // Binding fires no event.
                        Globals.Descriptors.bindEntity(entity);
                    }
                    else
                    {
                        FeatureCallbackRegistry updateableComponent =
                            entity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
                        // An entity without the registry component is not unbound and no event is
                        // fired.
                        if (updateableComponent != null)
                        {
                            updateableComponent.descriptor.unbind(entity);
                            Globals.Events.fireEvent(new EntityUnbindActionEvent(entity));
                        }
                    }
                }
            }

            // Reached for invalid entities and failed conditions too, so the chain always moves
            // on.
            complete();
        }
        
    }
}
