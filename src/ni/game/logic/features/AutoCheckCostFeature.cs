/*
 * Runs a feature's actions automatically whenever the global variables named in its cost change
 * and the cost condition holds. Normally it acts when the feature can act; with "revert" set it
 * acts when the feature cannot. bind creates a Listener per entity and stores it on that entity's
 * WorkBlackboard under a fixed key. That Listener subscribes to each cost variable and checks the
 * condition once at once. unbind calls the Listener's stored removal closures and deletes the
 * blackboard entry.
 */
using System.Collections.Generic;
using App.Collections;
using App.Data;
using AppGlobals;
using ni.game.logic.actions;
using ni.serialization;
using ni.utils.calc;
using ni.utils.str;

namespace ni.game.logic.features
{
    public class AutoCheckCostFeature : FeatureBase
    {
        private static readonly Str str_AutoCheckCostFeatureData = Str.create("AutoCheckCostFeatureData");
        private bool myIsRevertCondition;

        public AutoCheckCostFeature()
        {

        }

        /// <summary>
        /// Per-entity binding that owns the variable subscriptions and, through myUnbinders, the
        /// means to cancel them.
        /// </summary>
        class Listener
        {
            private AutoCheckCostFeature myFeature;
            private Events.Entity myEntity;
            private List<VoidCallback> myUnbinders = new List<VoidCallback>();

            public Listener(AutoCheckCostFeature feature, Events.Entity entity)
            {
                myFeature = feature;
                myEntity = entity;

                List<CalcVarBase> f_CalcVarNames = myFeature.getCost();
                for (int i = 0; i < f_CalcVarNames.Count; i++)
                {
                    CalcVarBase f_CalcVarName = f_CalcVarNames[i];
                    ulong f_ListenerId = Globals.MainLogic.getVariable(f_CalcVarName.getName()).addValueListener(listener);
                    // Each closure captures its own variable and listener id, so every removal
                    // cancels exactly the registration made in that iteration.
                    myUnbinders.Add(new VoidCallback(() =>
                    {
                        Globals.MainLogic.getVariable(f_CalcVarName.getName()).removeValueListener(f_ListenerId);
                    }));
                }

                // Checked once at bind time, so actions can fire without waiting for the first
                // variable change.
                bool f_CanDoActions = myFeature.canDoActions();

                if ((!myFeature.myIsRevertCondition) && f_CanDoActions)
                {
                    myFeature.doActions(myEntity, null);
                }
                else
                if((myFeature.myIsRevertCondition) && (!f_CanDoActions))
                {
                    myFeature.doActions(myEntity, null);
                }
            }

            /// <summary>
            /// Called on a change of any cost variable. The old and new values are ignored and the
            /// whole condition is evaluated again, so actions run after every change while the
            /// condition holds, not only when it first becomes true.
            /// </summary>
            public void listener(CalcVarBase calcVar, System.IComparable oldValue, System.IComparable newValue)
            {
                if ((!myFeature.myIsRevertCondition) && myFeature.canDoActions())
                {
                    myFeature.doActions(myEntity, null);
                }else
                if ((myFeature.myIsRevertCondition) && (!myFeature.canDoActions()))
                {
                    myFeature.doActions(myEntity, null);
                }
            }

            public void unbind()
            {
                if (myUnbinders != null) {
                    for (int i = 0; i < myUnbinders.Count; i++) {
                        myUnbinders[i]();
                    }
                }
            }
        }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            // When "revert" is absent, actions run while the cost can be met.
            myIsRevertCondition = json.getBool("revert", false);
        }

        public override void bind(Events.Entity entity)
        {
            base.bind(entity);
            WorkBlackboard f_TCC = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);

            // An earlier Listener for this entity is unbound first, so binding twice does not
            // leave two sets of subscriptions firing.
            Listener f_Listener = f_TCC.values.GetValue(str_AutoCheckCostFeatureData) as Listener;
            if (f_Listener != null)
            {
                f_Listener.unbind();
            }
            f_TCC.values.SetValue(str_AutoCheckCostFeatureData, new Listener(this, entity));

        }

        public override void unbind(Events.Entity entity)
        {
            base.unbind(entity);
            WorkBlackboard f_TCC = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);

            Listener f_Listener = f_TCC.values.GetValue(str_AutoCheckCostFeatureData) as Listener;
            if(f_Listener != null)
			{
                f_Listener.unbind();
                // The entry is removed only after its subscriptions are cancelled, so a later bind
                // starts with no stored Listener.
                f_TCC.values.Remove(str_AutoCheckCostFeatureData);
			}
        }
    }
}
