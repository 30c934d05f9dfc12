/*
 * Sends one character to the closest reachable entity with a target role and arranges actions to
 * run on arrival. Candidates are compared by the length of the path from findPath, and the
 * character is sent to follow the winner with the target dot passed along. Its AI blackboard is
 * reset to the path-following tree, and a callback that runs the "actionsAtPlace" sub-actions is
 * stored on its WorkBlackboard under that same key. A run sequence is set and, if configured, a
 * fixed speed override.
 */
using App.Collections;
using App.Data;
using AppGlobals;
using Events;
using ni.ai.b3;
using ni.events;
using ni.game.based;
using ni.game.gameresources;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.units;
using ni.serialization;
using ni.utils;
using ni.utils.str;

namespace ni.game.logic.actions {
    public class SendCharacter : ActionBase {
        private Str myCharacterSequence;
        private Str myTargetRole;
        private Str myTargetDot;

        // default character will run with default speed
        // custom speed assigned if isSpeedChanged
        private bool isSpeedChanged;
        private float mySpeed;

        /// <summary>
        /// Sub-actions from the "actionsAtPlace" JSON array, run when the stored callback is
        /// invoked.
        /// </summary>
        private UnorderedList<ActionBase> myActions = new UnorderedList<ActionBase>(8);

        public SendCharacter() {
        }

        public override ActionBase createInstance() {
            return new SendCharacter();
        }

        public override void loadFromJson(JsonSerializer actionJson) {
            base.loadFromJson(actionJson);
            myCharacterSequence = actionJson.getStr("characterSequence");
            myTargetRole = actionJson.getStr("targetRole");
            myTargetDot = actionJson.getStr("targetDot");
            isSpeedChanged = actionJson._getFloat("speed", out mySpeed, 0f);

            JsonSerializer.Array arrayActions = actionJson.getArray("actionsAtPlace");
            if (arrayActions != null) {
                for (int index = 0; index < arrayActions.size(); index++) {
                    JsonSerializer subaction = arrayActions.getItem(index);
                    myActions.Add(ActionFabric.loadFromJson(subaction));
                }
            }
        }

        public override void process(FeatureBase feature, Entity entity, VoidCallback complete) {
            if (!EntityUtils.isEntityValid(entity)) {
                complete();
                return;
            }

            if (checkAllConditions(entity)) {
                System.Collections.Generic.List<Entity> targetCandidates =
                    Globals.Descriptors.getEntitiesWithRole(myTargetRole);
                if (targetCandidates == null || targetCandidates.Count == 0) {
                    complete();
                    return;
                }

                Entity clostestEntityCandidate = null;
                // Tracks the shortest passable path found so far; starting at int.MaxValue lets
                // the first passable candidate win.
                int clostestEntityLength = int.MaxValue;

                for (int i = 0; i < targetCandidates.Count; i++) {
                    var candidate = targetCandidates[i];
                    var path = WorkerBaseFeature.findPath(entity, candidate, false, false);
                    // Unreachable candidates and candidates with an impassable path are skipped.
                    if (path == null || !WorkerBaseFeature.isPathPassable(path)) {
                        continue;
                    }

                    // The strict comparison keeps the earlier candidate on ties: path lengths of
                    // 5, 3, 3 select the second candidate.
                    if (clostestEntityLength > path.Count) {
                        clostestEntityLength = path.Count;
                        clostestEntityCandidate = candidate;
                    }
                }

                // If no candidate has a passable path, the first candidate is used anyway.
                if (clostestEntityCandidate == null) {
                    clostestEntityCandidate = targetCandidates[0];
                }

                UnitsManager.sendCharacterToFollowTarget(entity, clostestEntityCandidate, myTargetDot);

                NodeBlackboardHolder blackboard = entity.GetComponentById<NodeBlackboardHolder>(NodeBlackboardHolder.BlackboardTypeIdValue);
                // A fresh blackboard clears previous AI state before the path-following tree is
                // set as root.
                blackboard.blackboard = new Blackboard(entity, null);
                blackboard.blackboard.setRootTask(AIEngine.getBTree(SystemStrings.str_pathFollowing));

                WorkBlackboard myComponentsLabeledVariables = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
                ActionsAtPlace actionsAt = new ActionsAtPlace(feature, myActions);
                // The callback runs the sub-actions with an empty completion, so nothing waits on
                // them; the code that reads the "actionsAtPlace" entry decides when it fires.
                VoidCallback action = delegate {
                    ActionBase.processAllActions(
                        actionsAt.Feature, actionsAt.Actions, entity, delegate { });
                };
                myComponentsLabeledVariables.values.Put(Str.create("actionsAtPlace"), action);

                MeshAnimation meshAnimator = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                if (Str.isNullOrEmpty(myCharacterSequence)) {
                    meshAnimator.Animator.setSequence(SystemStrings.str_run0, false);
                } else {
                    meshAnimator.Animator.setSequence(myCharacterSequence, false);
                }

                if (isSpeedChanged) {
                    ValueProvider speedOverwrite = entity.GetComponentById<ValueProvider>(ValueProvider.TypeId);
                    // Unlike SendAllCharacters, this getter always returns the configured speed,
                    // with no check of blocking blackboard entries.
                    speedOverwrite.Getter = delegate {
                        return mySpeed;
                    };
                }
            }

            complete();
        }
    }

    /// <summary>
    /// Holds the feature and the sub-action list together so the stored callback can run them with
    /// the feature that sent the character.
    /// </summary>
    public class ActionsAtPlace {
        private FeatureBase myFeature;
        private UnorderedList<ActionBase> myActions;

        public ActionsAtPlace(FeatureBase myFeature, UnorderedList<ActionBase> myActions) {
            this.myFeature = myFeature;
            this.myActions = myActions;
        }

        public UnorderedList<ActionBase> Actions {
            get { return myActions; }
        }

        public FeatureBase Feature {
            get { return myFeature; }
        }
    }
}
