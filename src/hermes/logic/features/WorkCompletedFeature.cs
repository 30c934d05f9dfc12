/*
 * Feature whose doActions substitutes an empty callback when none is given, so the base doActions
 * always receives a non-null completion callback.
 */
using App.Collections;
using Events;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.manuscript;

namespace hermes.logic.features
{
    public class WorkCompletedFeature : FeatureBase
    {

        public WorkCompletedFeature()
        {

        }

        public override void doActions(Entity entity, VoidCallback completed = null)
        {
            if (completed == null)
            {
                completed = () => { };
            }

            base.doActions(entity, completed);
        }
    }
}
