/*
 * Maps feature names to factory delegates, so a JSON feature object becomes the matching
 * FeatureBase subclass, which then configures itself in its own loadFromJson. The static
 * constructor fills the map with the built-in names before first use. registerFeatureFabric adds
 * further entries through the same SetValue. loadFromJson looks up the JSON "name" and falls back
 * to a plain FeatureBase when no factory is registered for it.
 */
using App.Collections;
using ni.serialization;
using ni.utils;
using UnityEngine;
using ni.utils.str;

namespace ni.game.logic.features
{
    public static class FeatureFabric
    {
        public delegate FeatureBase FeatureFabricDelegate();

        private static HashMap<Str, FeatureFabricDelegate> myFeaturesMap;

        static FeatureFabric()
        {
            myFeaturesMap = new HashMap<Str, FeatureFabricDelegate>();
            myFeaturesMap.SetValue(SystemStrings.str_queueForWork, () => { return new QueueForWorkFeature(); });
            myFeaturesMap.SetValue(Str.create("workerBase"), () => { return new workqueue.WorkerBaseFeature(); });
            myFeaturesMap.SetValue(Str.create("idleAnimation"), () => { return new IdleAnimationFeature(); });
            myFeaturesMap.SetValue(Str.create("autoCheckCost"), () => { return new AutoCheckCostFeature(); });
            myFeaturesMap.SetValue(Str.create("onTriggerEvent"), () => { return new OnTriggerEventFeature(); });
            myFeaturesMap.SetValue(Str.create("checkDistance"), () => { return new CheckDistanceFeature(); });
            myFeaturesMap.SetValue(Str.create("patrol"), () => { return new PatrolFeature(); });
            myFeaturesMap.SetValue(SystemStrings.str_featuresMenu, () => { return new FeaturesMenuFeature(); });
        }

        /// <summary>
        /// Entries registered here affect only later loadFromJson calls; features already created
        /// keep their type.
        /// </summary>
        public static void registerFeatureFabric(Str name, FeatureFabricDelegate fabricMethod)
        {
            myFeaturesMap.SetValue(name, fabricMethod);
        }

        /// <summary>
        /// The same "name" value picks the factory here and becomes the feature's name inside
        /// FeatureBase.loadFromJson. An unregistered name yields a FeatureBase driven only by its
        /// JSON conditions and actions.
        /// </summary>
        public static FeatureBase loadFromJson(JsonSerializer featureJson)
        {
            FeatureBase result;
            Str name = featureJson.getStr("name");
            FeatureFabricDelegate fabricDelegate = myFeaturesMap.GetValue(name);
            if(fabricDelegate != null)
            {
                result = fabricDelegate();
            }
            else
            {
                result = new FeatureBase();
            }
            // The subclass override runs here, so FeaturesMenuFeature loads its nested features by
            // calling back into this method.
            result.loadFromJson(featureJson);
            return result;
        }
    }
}
