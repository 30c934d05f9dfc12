/*
 * Runs this feature's actions on an entity whenever a TriggerCompletedEvent fires whose
 * TRIGGER_ACTION equals the configured "event" string. bind registers a global listener and keeps
 * its holder in the entity's WorkBlackboard. unbind fetches that holder, unlistens it and removes
 * it. Because the holder is stored per entity, a repeated bind first drops the earlier listener
 * instead of stacking a second one.
 */
using App.Data;
using AppGlobals;
using ni.events;
using ni.game.gameresources;
using ni.game.logic.actions;
using ni.utils.str;

namespace ni.game.logic.features
{
    public class OnTriggerEventFeature : FeatureBase
    {
        /// <summary>
        /// Fixed blackboard key for the listener holder. Every entity bound to this feature uses
        /// the same key in its own blackboard.
        /// </summary>
        private static readonly Str str_OnTriggerEventFeatureData = Str.create("AutoCheckCostFeatureData");
        private Str myTriggerEvent;

        public OnTriggerEventFeature()
        {
        }

        public override void loadFromJson(ni.serialization.JsonSerializer json)
        {
            base.loadFromJson(json);

            myTriggerEvent = json.getStr("event");
        }

        public override void bind(Events.Entity entity)
        {
            base.bind(entity);

            WorkBlackboard blackboardComponent = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);

            IListenerHolder lh = blackboardComponent.values.GetValue(str_OnTriggerEventFeatureData) as IListenerHolder;
            if (lh != null)
            {
                lh.unlisten();
            }

            // The lambda captures entity, so each bound entity gets its own listener.
            blackboardComponent.values.SetValue(str_OnTriggerEventFeatureData, Globals.Events.registerListener<TriggerCompletedEvent>((TriggerCompletedEvent action) =>
            {
                if (action.TRIGGER_ACTION.Equals(myTriggerEvent.String))
                {
                    // Runs the feature's configured actions for the captured entity, passing null
                    // as the second argument.
                    doActions(entity, null);
                }
            }, false));
        }

        public override void unbind(Events.Entity entity)
        {
            base.unbind(entity);

            WorkBlackboard blackboardComponent = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);

            IListenerHolder lh = blackboardComponent.values.GetValue(str_OnTriggerEventFeatureData) as IListenerHolder;
            if (lh != null)
            {
                lh.unlisten();
                // The key is removed only when a holder was found.
                blackboardComponent.values.Remove(str_OnTriggerEventFeatureData);
            }
        }
    }
}
