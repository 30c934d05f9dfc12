/*
 * Watches the distance between the bound entity and every entity holding a configured role, and
 * runs one action list when another entity comes within range and a second list when it moves back
 * out. loadFromJson reads the points to measure from, the threshold and both action lists. bind
 * builds a per-entity tick callback, stores it on the entity's blackboard under the label and
 * registers it with the secondary ticker. unbind uses that stored callback to unregister it.
 */
using App.Collections;
using App.Data;
using AppGlobals;
using Events;
using ni.game.logic.actions;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace ni.game.logic.features
{
    public class CheckDistanceFeature : FeatureBase
    {
        /// <summary>
        /// An empty dot name means the point is the entity's transform position rather than a named
        /// dot.
        /// </summary>
        private Str myTargetDot = Str.Empty;
        private Str mySourceDot = Str.Empty;
        private Str myToRole;
        private Str myLabel;
        /// <summary>
        /// Threshold in world units, converted from the configured pixel value.
        /// </summary>
        private float myDistance;
        /// <summary>
        /// When true, actions run on the other, role-holding entity; otherwise on the bound entity.
        /// </summary>
        private bool myActWithTo;

        /// <summary>
        /// Run when a tracked entity moves from inside the threshold to outside it; myActionsLess
        /// runs on the opposite transition.
        /// </summary>
        private UnorderedList<ActionBase> myActionsMore = new UnorderedList<ActionBase>(8);
        private UnorderedList<ActionBase> myActionsLess = new UnorderedList<ActionBase>(8);

        public CheckDistanceFeature()
        {
        }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            myTargetDot = json.getStr("targetDot");
            mySourceDot = json.getStr("sourceDot");
            myToRole = json.getStr("to");
            myLabel = json.getStr("label");
            // Integer pixels are divided by 100, so a value of 250 gives a threshold of 2.5; a
            // missing key gives 0, and then no distance can fall below it.
            myDistance = json.getInt("distanceInPixels", 0) / 100.0f;
            myActWithTo = json.getBool("actWithTo", false);

            JsonSerializer.Array json_ActionsMore = json.getArray("actionsMore");
            if (json_ActionsMore != null) { 
                for (int i = 0; i < json_ActionsMore.size(); i++)
                {
                    JsonSerializer f_EntriesJson = json_ActionsMore.getItem(i);
                    // Actions are appended in array order, and a missing array leaves its list
                    // empty.
                    ActionBase f_Action = ActionFabric.loadFromJson(f_EntriesJson);
                    myActionsMore.Add(f_Action);
                }
            }

            JsonSerializer.Array json_ActionsLess = json.getArray("actionsLess");
            if (json_ActionsLess != null) {
                for (int i = 0; i < json_ActionsLess.size(); i++)
                {
                    JsonSerializer f_EntriesJson = json_ActionsLess.getItem(i);
                    ActionBase f_Action = ActionFabric.loadFromJson(f_EntriesJson);
                    myActionsLess.Add(f_Action);
                }
            }
        }

        private FloatCallback createLambda(Events.Entity from)
        {
            // Entities currently inside the threshold; each closure owns its own set, so a fresh
            // bind starts with nothing marked near.
            System.Collections.Generic.HashSet<Events.Entity> f_Near = new System.Collections.Generic.HashSet<Events.Entity>();
            TransformController tdcFrom = from.GetComponentById<TransformController>(TransformController.TypeId);

            return (float elapsed)=>
            {
                // The role list is queried again on every tick, so entities gaining or losing the
                // role are picked up without rebinding.
                System.Collections.Generic.List<Events.Entity> f_EntitiesWithRole = Globals.Descriptors.getEntitiesWithRole(myToRole);
                if (f_EntitiesWithRole.Count == 0)
                {
                    return;
                }
                for (int i = 0; i < f_EntitiesWithRole.Count; i++) {
                    Events.Entity f_EntityWithRole = f_EntitiesWithRole[i];
                    TransformController tdcTo = f_EntityWithRole.GetComponentById<TransformController>(TransformController.TypeId);
                    // True when this entity is not yet recorded as near, making it eligible for
                    // the entering transition.
                    bool bMore = !f_Near.Contains(f_EntityWithRole);
                    if (tdcTo != null) {

                        Vector2 f_FromPos;
                        if (mySourceDot != Str.Empty)
                        {
                            // The dot's position has the transform Offset subtracted before being
                            // reduced to a 2D point.
                            f_FromPos = (Vector2)(DotRegistry.GetDotPosition((App.Caching.Entity)from, mySourceDot) - tdcFrom.Offset);
                        }
                        else
                        {
                            f_FromPos = tdcFrom.GetPositionXY();
                        }

                        Vector2 f_ToPos;
                        if (myTargetDot != Str.Empty)
                        {
                            f_ToPos = (Vector2)(DotRegistry.GetDotPosition((App.Caching.Entity)f_EntityWithRole, myTargetDot) - tdcTo.Offset);
                        }
                        else
                        {
                            f_ToPos = tdcTo.GetPositionXY();
                        }

                        Vector2 f_SubPos = f_FromPos - f_ToPos;

                        // Comparisons are strict, so a distance exactly equal to the threshold
                        // changes nothing. With a threshold of 2.5, an entity at 2.0 not yet in
                        // the set is added and triggers the less actions; later at 3.0 it is
                        // removed and triggers the more actions.
                        if (f_SubPos.magnitude < myDistance && bMore)
                        {
                            f_Near.Add(f_EntityWithRole);
                            // The completion callback is empty; nothing waits for the actions to
                            // finish.
                            ActionBase.processAllActions(this, myActionsLess, myActWithTo ? f_EntityWithRole : from, () =>
                            {
                            });
                        }
                        else
                        if (f_SubPos.magnitude > myDistance && !bMore)
                        {
                            f_Near.Remove(f_EntityWithRole);
                            ActionBase.processAllActions(this, myActionsMore, myActWithTo ? f_EntityWithRole : from, () =>
                            {
                            });
                        }
                    }
                }
            };
        }

        public override void bind(Events.Entity entity)
        {
            base.bind(entity);
            WorkBlackboard f_TCC = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);

            // A callback left under the same label by an earlier bind is unregistered first, so
            // rebinding never leaves two tickers running.
            FloatCallback f_Label = f_TCC.values.GetValue(myLabel) as FloatCallback;
            if (f_Label != null)
            {
                Globals.SecondaryTicker.RemoveListener(f_Label);
            }
            f_Label = createLambda(entity);
            f_TCC.values.SetValue(myLabel, f_Label);
            Globals.SecondaryTicker.AddListener(f_Label);

        }

        public override void unbind(Events.Entity entity)
        {
            base.unbind(entity);
            WorkBlackboard f_TCC = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
            // Relies on the callback stored by bind to find the listener to remove.
            Globals.SecondaryTicker.RemoveListener(f_TCC.values.GetValue(myLabel) as FloatCallback);
            f_TCC.values.Remove(myLabel);
        }
    }
}
