/*
 * Maps action names to prototype instances. loadFromJson reads the JSON "action" name, copies the
 * matching prototype with createInstance, loads the JSON into the copy and records its type.
 * Unknown names yield a NoAction, which still loads the shared fields. Some names share one class
 * whose loadFromJson reads the same "action" field to choose a mode, such as bind versus unbind.
 */
using ni.serialization;
using ni.utils.str;
using App.Collections;

namespace ni.game.logic.actions
{

    public static class ActionFabric
    {
        /// <summary>
        /// loadFromJson never returns these stored instances, only copies made by createInstance,
        /// so the prototypes carry no loaded data.
        /// </summary>
        private static HashMap<Str, ActionBase> myActionsMap;

        static ActionFabric()
        {
            myActionsMap = new HashMap<Str, ActionBase>();

            myActionsMap.SetValue(Str.create("trace"), new TraceAction(string.Empty));
            myActionsMap.SetValue(SystemStrings.str_changeVariables, new ChangeVariablesAction());
            myActionsMap.SetValue(SystemStrings.str_createParticleEffect, new CreateParticleEffectAction());
            myActionsMap.SetValue(SystemStrings.str_changeMeshAnimator, new ChangeMeshAnimator());
            myActionsMap.SetValue(SystemStrings.str_stopMeshAnimator, new StopMeshAnimator());
            myActionsMap.SetValue(SystemStrings.str_startMeshAnimator, new StopMeshAnimator());
            myActionsMap.SetValue(Str.create("changeObjName"), new ChangeObjName());
            myActionsMap.SetValue(Str.create("changeDescription"), new ChangeDescriptionAction());
            // bind and unbind share BindAction, which tells them apart by the "action" value while
            // loading.
            myActionsMap.SetValue(Str.create("bind"), new BindAction());
            myActionsMap.SetValue(Str.create("unbind"), new BindAction());
            myActionsMap.SetValue(SystemStrings.str_createObject, new CreateObjectAction());
            myActionsMap.SetValue(Str.create("changeDisplayParameters"), new ChangeParametersAction());
            myActionsMap.SetValue(Str.create("destroy"), new DestroyAction());
            // show and hide differ only by the constructor flag. Their prototypes' createInstance
            // decides whether the flag reaches the copy.
            myActionsMap.SetValue(SystemStrings.str_show, new ShowHideAction(true));
            myActionsMap.SetValue(SystemStrings.str_hide, new ShowHideAction(false));
            myActionsMap.SetValue(Str.create("unblockSpot"), new UnblockSpotAction());
            myActionsMap.SetValue(SystemStrings.str_queueForWork, new QueueForWorkAction());
            myActionsMap.SetValue(Str.create("sendAllCharacters"), new SendAllCharacters());
            myActionsMap.SetValue(Str.create("sendCharacter"), new SendCharacter());
            myActionsMap.SetValue(Str.create("forceMoveToDot"), new ForceMoveToDot());
            // bindFeature and unbindFeature also share one class and are told apart by the
            // "action" value.
            myActionsMap.SetValue(Str.create("bindFeature"), new BindFeatureAction());
            myActionsMap.SetValue(Str.create("unbindFeature"), new BindFeatureAction());
            myActionsMap.SetValue(Str.create("writeBlackboard"), new WriteBlackboardAction());
            myActionsMap.SetValue(Str.create("checkBlackboard"), new CheckBlackboardAction());
            myActionsMap.SetValue(Str.create("checkLabel"), new CheckLabelAction());
            myActionsMap.SetValue(Str.create("rotateBlackboardObjectToTargetDot"), new RotateBlackboardObjectToTargetDotAction());
            myActionsMap.SetValue(Str.create("fireTriggerEvent"), new FireTriggerEventAction());
            myActionsMap.SetValue(Str.create("fireEvent"), new FireEventAction());
            myActionsMap.SetValue(Str.create("addLabel"), new AddLabelAction());
            myActionsMap.SetValue(Str.create("removeLabel"), new RemoveLabelAction());
            myActionsMap.SetValue(Str.create("playSound"), new PlaySoundAction());
            myActionsMap.SetValue(Str.create("playIdleAnimation"), new PlayIdleAnimationAction());
            myActionsMap.SetValue(Str.create("delay"), new DelayAction(0));
            myActionsMap.SetValue(Str.create("random"), new RandomAction());
            myActionsMap.SetValue(Str.create("pulseBrightness"), new PulseBrightnessAction());
        }

        /// <summary>
        /// Adds or sets a prototype under the given name for later loadFromJson calls.
        /// </summary>
        public static void registerAction(Str name, ActionBase actionFabric)
        {
            myActionsMap.SetValue(name, actionFabric);
        }

        public static ActionBase loadFromJson(JsonSerializer json)
        {
            Str actionType = json.getStr("action");
            ActionBase action = myActionsMap.GetValue(actionType);
            if (action != null)
            {
                // A fresh copy lets each JSON action keep its own settings and condition block.
                action = action.createInstance();
            }
            else
            {
                action = new NoAction();
            }

            // The type is set after loading, so getType is not yet filled inside loadFromJson.
            // Even a NoAction records the unknown name as its type.
            action.loadFromJson(json);
            action.setType(actionType);

            return action;
        }

    } // ~ class ActionFabric

} // ~ namespace ni.game.logic.actions
