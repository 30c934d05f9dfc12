/*
 * Tears down an entity by unbinding its feature callbacks, when the registry exists, and then
 * destroying its transform's base object if it is still alive.
 */
using App.Data;
using EditorFactories;
using Events;

namespace ni.serialization
{
    public class DestroyEntityPolicy : DestroyPolicy
    {
        public DestroyEntityPolicy()
        {
        }

        public override void apply(Entity entity)
        {
            var featureCallbacks = entity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
            if (featureCallbacks != null)
                featureCallbacks.descriptor.unbind(entity);

            var transformController = entity.GetComponentById<TransformController>(TransformController.TypeId);
            if (transformController.BaseObject.isAlive())
                transformController.BaseObject.destroy();
        }

    }

}
