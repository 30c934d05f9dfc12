/*
 * Action that re-binds or unbinds one named feature of the descriptor held in an entity's
 * FeatureCallbackRegistry component. The mode comes from the JSON "action" name, and complete is
 * called on every path.
 */
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using App.Collections;
using App.Data;
using Events;

namespace ni.game.logic.actions
{

    public class BindFeatureAction : ActionBase
    {

        private Str myFeatureName;
        private bool myIsBind = true;

        public BindFeatureAction() {}

        public override ActionBase createInstance()
        {
            return new BindFeatureAction();
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            // Only "bindFeature" binds. Any other name, such as "unbindFeature", unbinds.
            if (actionJson.getString("action", string.Empty) == "bindFeature")
            {
                myIsBind = true;
            }
            else
            {
                myIsBind = false;
            }

            myFeatureName = actionJson.getStr("featureName");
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
                FeatureCallbackRegistry myUpdateableComponent =
                    entity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
                if (myUpdateableComponent != null)
                {
                    FeatureBase featureToBind = myUpdateableComponent.descriptor.getFeature(myFeatureName);
                    // An unknown feature name, or an entity without the registry component, leaves
                    // everything unchanged.
                    if (featureToBind != null)
                    {
                        // Unbind runs in both modes. In bind mode it is followed by bind, so the
                        // feature is bound afresh for this entity.
                        featureToBind.unbind(entity);
                        if (myIsBind)
                        {
                            featureToBind.bind(entity);
                        }
                    }
                }
            }

            complete();
        }

    }
}
