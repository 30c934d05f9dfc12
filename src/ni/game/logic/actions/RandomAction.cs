/*
 * Picks one sub-action at random and delegates to it. Sub-actions are built by ActionFabric from
 * the "actions" JSON array. When conditions pass, the chosen one receives the completion callback,
 * so completion timing is whatever that sub-action does.
 */
using App.Collections;
using Events;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.math;
using ni.utils.str;

namespace ni.game.logic.actions {
    public class RandomAction : ActionBase {
        private UnorderedList<ActionBase> myActions = new UnorderedList<ActionBase>(8);

        public RandomAction() {
        }

        public override ActionBase createInstance() {
            return new RandomAction();
        }

        public override void loadFromJson(JsonSerializer actionJson) {
            base.loadFromJson(actionJson);

            JsonSerializer.Array subactions = actionJson.getArray("actions");
            if (subactions != null) {
                for (int index = 0; index < subactions.size(); index++) {
                    JsonSerializer subaction = subactions.getItem(index);
                    myActions.Add(ActionFabric.loadFromJson(subaction));
                }
            }
        }

        public override void process(FeatureBase feature, Entity entity, VoidCallback complete) {
            if (checkAllConditions(entity)) {
                int randomIndex = NIMathUtils.randomNormal(0, myActions.Count());
                // complete is not called here; the chosen sub-action takes over calling it.
                myActions.Get(randomIndex).process(feature, entity, complete);
            } else {
                complete();
            }
        }
    }
}
