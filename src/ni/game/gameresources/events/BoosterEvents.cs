/*
 * Event payloads for boosters. BoosterEvent carries a booster name plus started and used flags,
 * BoosterAddEvent carries a name and an integer group, and BoosterAvailableEvent carries no data.
 * Actions such as FireEventAction build them and hand them to the global event dispatcher.
 */
using ni.events;
using ni.utils.str;

namespace ni.game.gameresources.events {
    public class BoosterEvent : AbstractEvent {
        public bool isStarted;
        public bool isBoosterUsed;
        public Str boosterName = Str.Empty;

        public BoosterEvent(Str boosterName, bool isStarted = true, bool isBoosterUsed = true) {
            this.boosterName = boosterName;
            this.isStarted = isStarted;
            this.isBoosterUsed = isBoosterUsed;
        }

        /// <summary>
        /// True when the given action name equals this booster's name.
        /// </summary>
        public bool check(Str action) {
            return boosterName == action;
        }
    }

    public class BoosterAvailableEvent : AbstractEvent {
        public BoosterAvailableEvent() {
        }
    }

    public class BoosterAddEvent : AbstractEvent {
        public Str boosterName = Str.Empty;
        public int group;

        public BoosterAddEvent(Str boosterName, int group) {
            this.boosterName = boosterName;
            this.group = group;
        }
    }
}
