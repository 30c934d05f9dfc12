/*
 * Action that stores a "name" string from JSON and, when processed, evaluates its conditions and
 * then calls the completion callback.
 */
using App.Collections;
using Events;
using ni.serialization;
using ni.utils;

namespace ni.game.logic.actions
{
    using features;

    public class CreateParticleEffectAction : ActionBase
    {
        private string myName;

        public CreateParticleEffectAction()
        {
        }

        public override ActionBase createInstance()
        {
            return new CreateParticleEffectAction();
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            myName = actionJson.getString("name", string.Empty);
        }

        public override void process(FeatureBase feature, Entity entity, VoidCallback complete)
        {
            if (checkAllConditions(entity))
            {
            }

            // Completion is synchronous and runs whether or not the conditions pass.
            complete();
        }
    }
}
