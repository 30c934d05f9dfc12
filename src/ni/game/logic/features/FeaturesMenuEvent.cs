/*
 * Event carrying a menu feature, its entity and a show flag; FeaturesMenuFeature.doActions fires
 * it with the flag true. The fields stay publicly writable.
 */
using ni.events;
using Events;
using ni.utils.calc;

namespace ni.game.logic.features
{
    public class FeaturesMenuEvent : AbstractEvent
    {
        public FeaturesMenuFeature myFeaturesMenuFeature;
        public Entity myEntity;
        public bool myIsShow;

        public FeaturesMenuEvent(FeaturesMenuFeature featuresMenuFeature, Entity entity, bool isShow) : base()
        {
            myFeaturesMenuFeature = featuresMenuFeature;
            myEntity = entity;
            myIsShow = isShow;
        }
    }
}
