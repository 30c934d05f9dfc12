/*
 * A feature that groups other features into a menu. Its JSON "featuresInMenu" entries are built
 * through FeatureFabric, and getValidFeatures filters them by level and switch variable. Instead
 * of running an action list, doActions fires a FeaturesMenuEvent asking to show the menu. It does
 * so only when the entity is not accepted for work and clicks are not disabled on its blackboard.
 */
using System.Collections.Generic;
using App.Collections;
using App.Data;
using AppGlobals;
using Events;
using ni.game.based;
using ni.serialization;

namespace ni.game.logic.features
{
    public class FeaturesMenuFeature : FeatureBase
    {
        private readonly UnorderedList<FeatureBase> myFeaturesInMenu = new UnorderedList<FeatureBase>(8);

        public UnorderedList<FeatureBase> getFeaturesInMenu()
        {
            return myFeaturesInMenu;
        }

        /// <summary>
        /// A feature is kept when its minLevel is at or below the current level number and its
        /// switch variable is unset or nonzero. For example, minLevel 3 on level 2 is dropped. JSON
        /// order is kept, and each call builds a new list.
        /// </summary>
        public List<FeatureBase> getValidFeatures()
        {
            List<FeatureBase> result = new List<FeatureBase>();
            for (int i = 0; i < myFeaturesInMenu.Count(); i++)
            {
                FeatureBase f = myFeaturesInMenu.Get(i);
                if (f.getMinLevel() <= LevelObject.getLevelObject().getLevelNum() && f.checkSwitchVar())
                {
                    result.Add(f);
                }
            }

            return result;
        }

        /// <summary>
        /// Base loading runs first so the menu's own name, cost, conditions and actions are set.
        /// Nested features are only loaded here, not bound.
        /// </summary>
        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            JsonSerializer.Array featuresInMenuArray = json.getArray("featuresInMenu");
            if (featuresInMenuArray != null)
            {
                for (int i = 0; i < featuresInMenuArray.size(); ++i)
                {
                    JsonSerializer featureJson = featuresInMenuArray.getItem(i);
                    myFeaturesInMenu.Add(FeatureFabric.loadFromJson(featureJson));
                }
            }
        }

        /// <summary>
        /// Overrides the base, so triggers such as a click open the menu rather than running
        /// actions. The completed callback is never invoked.
        /// </summary>
        public override void doActions(Entity entity, VoidCallback completed = null)
        {
            WorkBlackboard blackboardComponent = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
            if (blackboardComponent.values.GetValue(SystemStrings.str_acceptedForWork) == null &&
                !blackboardComponent.values.ContainsKey(SystemStrings.str_clickActionsDisabled))
            {
                Globals.Events.fireEvent(new FeaturesMenuEvent(this, entity, true));
            }
        }
    }
}
