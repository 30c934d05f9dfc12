/*
 * Sends every entity with a given character role to follow the first entity with a target role.
 * For each character it starts following, resets its AI blackboard to the idle behaviour tree,
 * sets a run sequence and, if a speed was configured, installs a speed getter. When myObjName is
 * set, only characters whose bound name matches it are sent.
 */
using System.Collections.Generic;
using App.Collections;
using App.Data;
using AppGlobals;
using Events;
using ni.ai.b3;
using ni.game.based;
using ni.game.gameresources;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.units;
using ni.serialization;
using ni.utils;
using ni.utils.str;

namespace ni.game.logic.actions {
    public class SendAllCharacters : ActionBase {
        private Str myCharacterRole;
        private Str myCharacterSequence;
        private Str myTargetRole;

        // default character will run with default speed
        // custom speed assigned if isSpeedChanged
        private bool isSpeedChanged;
        private float mySpeed;

        public SendAllCharacters() {
        }

        public override ActionBase createInstance() {
            return new SendAllCharacters();
        }

        public override void loadFromJson(JsonSerializer actionJson) {
            base.loadFromJson(actionJson);
            myCharacterRole = actionJson.getStr("characterRole");
            myCharacterSequence = actionJson.getStr("characterSequence");
            myTargetRole = actionJson.getStr("targetRole");
            // isSpeedChanged takes the result of _getFloat, so the override below happens only
            // when that read succeeds; 0 is the fallback speed.
            isSpeedChanged = actionJson._getFloat("speed", out mySpeed, 0f);
        }

        public override void process(FeatureBase feature, Entity entity, VoidCallback complete) {
            if (checkAllConditions(entity)) {
                List<Entity> targets = Globals.Descriptors.getEntitiesWithRole(myTargetRole);
                // No target means there is nothing to follow, so the action ends without touching
                // any character.
                if (targets == null || targets.Count == 0) {
                    complete();
                    return;
                }

                // Only the first target is used, so all characters converge on the same one even
                // when several entities have the role.
                App.Caching.Entity firstTarget = targets[0];


                List<Entity> entities = Globals.Descriptors.getEntitiesWithRole(myCharacterRole);
                if (entities == null || entities.Count == 0) {
                    complete();
                    return;
                }

                for (int i = 0; i < entities.Count; i++) {
                    Entity character = entities[i];

                    NameBinding charName = character.GetComponentById<NameBinding>(NameBinding.TypeId);
                    // An empty myObjName sends all characters; otherwise only those bound to that
                    // name are sent.
                    if (!Str.isNullOrEmpty(myObjName)) {
                        if (charName.BoundName != myObjName) {
                            continue;
                        }
                    }

                    UnitsManager.sendCharacterToFollowTarget(character, firstTarget, null);

                    NodeBlackboardHolder blackboard = character.GetComponentById<NodeBlackboardHolder>(NodeBlackboardHolder.BlackboardTypeIdValue);
                    // A fresh blackboard drops any running AI state before the idle tree is set as
                    // root.
                    blackboard.blackboard = new Blackboard(character, null);
                    blackboard.blackboard.setRootTask(AIEngine.getBTree(SystemStrings.str_idle));

                    MeshAnimation meshAnimator = character.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                    // Falls back to the default run sequence when none is configured.
                    if (Str.isNullOrEmpty(myCharacterSequence)) {
                        meshAnimator.Animator.setSequence(SystemStrings.str_run0, false);
                    } else {
                        meshAnimator.Animator.setSequence(myCharacterSequence, false);
                    }

                    if (isSpeedChanged) {
                        ValueProvider speedOverwrite = character.GetComponentById<ValueProvider>(ValueProvider.TypeId);
                        // The getter is evaluated later, so it reacts to blackboard changes: it
                        // returns 0 while the character has a disable-moving or accepted-for-work
                        // entry, and the configured speed otherwise.
                        speedOverwrite.Getter = delegate {
                            WorkBlackboard blackboardOfTarget = character.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
                            if (blackboardOfTarget != null) {
                                if (blackboardOfTarget.values.GetValue(
                                        SystemStrings.str_disableMoving) != null
                                    || blackboardOfTarget.values.GetValue(
                                        SystemStrings.str_acceptedForWork) != null) {
                                    return 0f;
                                }
                            }

                            return mySpeed;
                        };
                    }
                }
            }
            complete();
        }
    }
}
