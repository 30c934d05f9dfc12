/*
 * Action that, for a valid entity passing its conditions, destroys it as a gameplay entity,
 * passing along the animation name read from JSON.
 */
using App.Collections;
using Events;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;

namespace ni.game.logic.actions
{
    using features;

    public class DestroyAction : ActionBase
    {
        private string myAnimation;

        public DestroyAction()
        {
        }

        public override ActionBase createInstance()
        {
            return new DestroyAction();
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            myAnimation = actionJson.getString("animation");
        }

        public override void process(FeatureBase feature, Entity entity, VoidCallback complete)
        {
            if (!EntityUtils.isEntityValid(entity))
            {
                complete();
                return;
            }

            if (checkAllConditions(entity))
            {
                EntityUtils.destroyGameplayEntity(entity, myAnimation);
            }
            
            // Called right after destroyGameplayEntity returns, on both the passing and failing
            // paths.
            complete();
        }
    }
}
