/*
 * Event payload carrying a produced resource's name, its amount and the producing object, which is
 * null when not passed.
 */
using ni.events;
using ni.game.based;
using ni.utils.str;

namespace ni.game.gameresources.events
{

    public class ResourceProducedEvent : AbstractEvent
    {

        public Str RESOURCE_NAME;
        public BaseObject RESOURCE_PRODUCER;
        public float AMOUNT;

        public ResourceProducedEvent(Str resourceName, float amount, BaseObject producer = null)
        {
            RESOURCE_NAME = resourceName;
            RESOURCE_PRODUCER = producer;
            AMOUNT = amount;
        }

    }

}
