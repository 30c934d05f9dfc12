/*
 * Event payload carrying a resource name and the value it was set to, held as IComparable so int
 * and float values both fit.
 */
using ni.events;
using ni.utils.str;

namespace ni.game.gameresources.events
{

    public class ResourceSetEvent : AbstractEvent
    {

        public Str RESOURCE_NAME = Str.Empty;
        public System.IComparable AMOUNT = 0;

        public ResourceSetEvent(Str resourceName, System.IComparable amount)
        {
            RESOURCE_NAME = resourceName;
            AMOUNT = amount;
        }

    }

}
