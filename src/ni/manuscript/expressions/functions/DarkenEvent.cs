/*
 * Event carrying whether darken mode was switched on (true) or off (false) by the darken script
 * functions.
 */
using ni.events;

namespace ni.manuscript.expressions.functions {
    public class DarkenEvent : AbstractEvent {
        public bool isDarken;

        public DarkenEvent(bool isDarken) {
            this.isDarken = isDarken;
        }
    }
}
