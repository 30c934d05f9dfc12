/*
 * Configurable action that, once its conditions pass, fires either a BoosterEvent or a
 * BoosterAddEvent through the global event dispatcher, chosen by the "event" JSON key. The event
 * is raised from a zero-delay job on the primary ticker, so the completion callback runs first and
 * the event follows later.
 */
using App.Collections;
using AppGlobals;
using Events;
using ni.events;
using ni.game.based;
using ni.game.gameresources.events;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.math;
using ni.utils.str;

namespace ni.game.logic.actions {
    public class FireEventAction : ActionBase {
        string myEvent;
        // parameters[0]
        Str myParameter1;

        // parameters[1]
        string myParameter2;

        public FireEventAction() {
        }

        public override ActionBase createInstance() {
            return new FireEventAction() {
                myEvent = myEvent,
            };
        }

        public override void loadFromJson(JsonSerializer actionJson) {
            base.loadFromJson(actionJson);

            myEvent = actionJson.getString("event", string.Empty);
            myParameter1 = actionJson.getStr("parameter1");
            myParameter2 = actionJson.getString("parameter2", string.Empty);
        }

        public override void process(FeatureBase feature, Entity entity, VoidCallback complete) {
            if (checkAllConditions(entity)) {
                // Not immediately to prevent use of this action in sequence
                Globals.PrimaryTicker.CreateJob(0, new VoidAction(delegate {
                    // Any other event name does nothing.
                    switch (myEvent) {
                        case "BoosterEvent":
                            bool isStarted;
                            // A parameter2 that parses as a bool sets isStarted; otherwise the
                            // constructor defaults apply, with started and used both true.
                            if (NIMathUtils.TryParse(myParameter2, out isStarted)) {
                                Globals.Events.fireEvent(new BoosterEvent(myParameter1, isStarted));
                            } else {
                                Globals.Events.fireEvent(new BoosterEvent(myParameter1));
                            }
                            break;
                        case "BoosterAddEvent":
                            int group;
                            // BoosterAddEvent needs an integer group; if parameter2 does not parse
                            // as one, no event is fired.
                            if (NIMathUtils.TryParse(myParameter2, out group)) {
                                Globals.Events.fireEvent(new BoosterAddEvent(myParameter1, group));
                            }
                            break;
                    }
                }), "FireEventAction", false, 0);
            }

            // Runs whether or not conditions passed, so a sequence goes on without waiting for the
            // deferred event.
            complete();
        }
    }
}
