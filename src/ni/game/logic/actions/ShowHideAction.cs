/*
 * Shows or hides an entity by toggling the active state of its transform's base object, then
 * broadcasts an EntityShowHideEvent with the entity and its new visibility. The direction is fixed
 * at construction and copied by createInstance; no JSON is read here.
 */
using App.Collections;
using AppGlobals;
using Events;
using ni.events;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;

namespace ni.game.logic.actions {
    public class ShowHideAction : ActionBase {
        /* Sets the entity to be shown or hidden. */

        private bool myShow; // is action defined to show entity?

        public ShowHideAction(bool show) {
            myShow = show;
        }

        public override ActionBase createInstance() {
            return new ShowHideAction(myShow);
        }

        public override void process(FeatureBase feature, Entity entity, VoidCallback complete) {
            if (!EntityUtils.isEntityValid(entity)) {
                complete();
                return;
            }

            if (checkAllConditions(entity)) {
                TransformController positionComponent = entity.GetComponentById<TransformController>(TransformController.TypeId);
                if (positionComponent != null) {
                    // An entity with no TransformController is not toggled, but the event is still
                    // fired.
                    positionComponent.BaseObject.setActive(myShow);
                }

                Globals.Events.fireEvent(new EntityShowHideEvent(entity, myShow));
            }

            complete();
        }
    }

    /// <summary>
    /// Carries the entity and whether it was shown (true) or hidden (false).
    /// </summary>
    public class EntityShowHideEvent : AbstractEvent {
        public App.Caching.Entity myEntity;
        public bool myIsShow;

        public EntityShowHideEvent(App.Caching.Entity entity, bool isShow) {
            myEntity = entity;
            myIsShow = isShow;
        }
    }
}
