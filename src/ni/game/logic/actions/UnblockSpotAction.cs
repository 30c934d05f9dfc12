/*
 * Releases the spot an entity is blocking. For an entity whose descriptor marks it as a spot
 * blocker, the Spot stored under "BlockedSpot" on its WorkBlackboard has this entity removed from
 * its blockers, and the blackboard entry is deleted.
 */
using App.Collections;
using App.Data;
using Events;
using ni.events;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;

namespace ni.game.logic.actions {
    public class UnblockSpotAction : ActionBase {
        private static readonly Str str_BlockedSpot = Str.create("BlockedSpot");

        public UnblockSpotAction() {
        }

        public override ActionBase createInstance() {
            return new UnblockSpotAction();
        }

        public override void process(FeatureBase feature, Entity entity, VoidCallback complete) {
            if (!EntityUtils.isEntityValid(entity)) {
                complete();
                return;
            }

            if (checkAllConditions(entity)) {
                FeatureCallbackRegistry mySpotRole = entity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
                // Entities not marked as spot blockers are left alone.
                if (mySpotRole.descriptor.isSpotBlocker()) {
                    WorkBlackboard ccc = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
                    // Without a stored spot there is nothing to release, so running the action
                    // again has no further effect.
                    if (ccc.values.GetValue(str_BlockedSpot) != null) {
                        Spot blockedSpot = (Spot)ccc.values.GetValue(str_BlockedSpot);
                        blockedSpot.mySpotData.removeBlocker(entity);
                        ccc.values.Remove(str_BlockedSpot);
                    }
                }
            }

            complete();
        }
    }
}
