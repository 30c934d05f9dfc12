/*
 * Placeholder action that ignores JSON and conditions and only calls its completion callback, so
 * it can fill a slot in an action list without any effect.
 */
using App.Collections;
using Events;
using ni.game.logic.features;
using ni.serialization;
using ni.utils.str;

namespace ni.game.logic.actions {
    public class NoAction : ActionBase {
        public NoAction() {
        }

        public override ActionBase createInstance() {
            return new NoAction();
        }

        public override void loadFromJson(JsonSerializer actionJson) {
            // do nothing
        }

        public override void process(FeatureBase feature, Entity entity, VoidCallback complete) {
            complete();
        }
    }
}
