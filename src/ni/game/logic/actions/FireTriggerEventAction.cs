/*
 * Action that, when its conditions pass, raises a TriggerCompletedEvent carrying the configured
 * event name and message. The event is posted from a zero-delay job on the primary ticker rather
 * than inline.
 */
using App.Collections;
using AppGlobals;
using Events;
using ni.events;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;

namespace ni.game.logic.actions {
    public class FireTriggerEventAction : ActionBase {
        string myEvent;
        string myMessage;

        public FireTriggerEventAction() {
        }

        public override ActionBase createInstance() {
            return new FireTriggerEventAction {
                myEvent = myEvent,
                myMessage = myMessage
            };
        }

        public override void loadFromJson(JsonSerializer actionJson) {
            base.loadFromJson(actionJson);

            // Missing "event" or "message" keys become empty strings.
            myEvent = actionJson.getString("event", string.Empty);
            myMessage = actionJson.getString("message", string.Empty);
        }


        public override void process(FeatureBase feature, Entity entity, VoidCallback complete) {
            if (checkAllConditions(entity)) {
                // Not immediately to prevent use of this action in sequence
                Globals.PrimaryTicker.CreateJob(0, new VoidAction(delegate {
                    Globals.Events.fireEvent(new TriggerCompletedEvent(myEvent, myMessage));
                }), "FireTriggerEventAction", false, 0);
            }

            // Called right away in every case; the caller does not wait for the deferred event.
            complete();
        }
    }
}
