/*
 * Action that stores a "message" string from JSON and completes immediately when processed, with
 * no condition check.
 */
using App.Collections;
using Events;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;

namespace ni.game.logic.actions {
    public class TraceAction : ActionBase {
        private string myMessage;

        public TraceAction(string message = "") {
            myMessage = message;
        }

        public override ActionBase createInstance() {
            // Copies start with an empty message, which loadFromJson then fills.
            return new TraceAction(string.Empty);
        }

        public override void loadFromJson(JsonSerializer actionJson) {
            base.loadFromJson(actionJson);

            myMessage = actionJson.getString("message", string.Empty);
        }

        public override void process(FeatureBase feature, Entity entity, VoidCallback complete) {
            complete();
        }
    }
}
