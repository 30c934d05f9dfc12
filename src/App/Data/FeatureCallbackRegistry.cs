/*
 * Holds callbacks per feature on an entity and runs them on demand: AddCallback files a callback
 * under its feature, InvokeCallbacks runs that feature's callbacks in order and empties its list,
 * and Reset runs everything still pending before dropping the descriptor.
 */
using App.Caching;
using App.Collections;
using ni.game.logic;
using ni.game.logic.features;
using System.Collections.Generic;

namespace App.Data
{

    public class FeatureCallbackRegistry : Component2
    {
        public static int TypeId = TypeIdRegistry.GetForType(typeof(FeatureCallbackRegistry)).GetId();
        public GameObjectDescriptor descriptor;
        private Dictionary<FeatureBase, List<VoidCallback>> pendingObservers = new Dictionary<FeatureBase, List<VoidCallback>>();
        public override void Reset()
        {
            InvokeAndClearAll();
            descriptor = null;
        }

        public void InvokeAndClearAll()
        {
            // Keys are copied first so that callbacks registering for a new feature while running
            // cannot disturb the enumeration.
            List<FeatureBase> noticedFeatures = new List<FeatureBase>(pendingObservers.Keys);
            foreach (FeatureBase feature in noticedFeatures)
            {
                InvokeCallbacks(feature);
            }
            pendingObservers.Clear();
        }

        public void InvokeCallbacks(FeatureBase notificator)
        {
            List<VoidCallback> noticedFeatures;
            pendingObservers.TryGetValue(notificator, out noticedFeatures);
            if (noticedFeatures != null)
            {
                // Count is re-read, so a callback added to this list during the loop also runs;
                // the list is emptied afterwards but its key stays.
                for (int i = 0; i < noticedFeatures.Count; i++)
                {
                    noticedFeatures[i]();
                }
                pendingObservers[notificator].Clear();
            }
        }

        public void AddCallback(FeatureBase notificator, VoidCallback observer)
        {
            List<VoidCallback> noticedFeatures;
            pendingObservers.TryGetValue(notificator, out noticedFeatures);
            if (noticedFeatures == null)
            {
                noticedFeatures = new List<VoidCallback>();
                pendingObservers.Add(notificator, noticedFeatures);
            }
            noticedFeatures.Add(observer);
        }
    }
}
