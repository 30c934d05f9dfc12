/*
 * Base for data-driven actions. It loads the fields all actions share from JSON: blackboard
 * assignments, object name, sound settings and conditions. It checks conditions against a target
 * entity and writes blackboard values. The conditions are closures over myTargetEntity, so that
 * field must be set before they are evaluated. processAllActions runs a list in order, each step
 * as a zero-delay job on the secondary ticker. Each action's completion callback schedules the
 * next one, and the last completion calls complete.
 */
using System;
using ni.events;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using App.Collections;
using App.Data;
using AppGlobals;
using Events;

namespace ni.game.logic.actions
{

    public class ActionBase
    {
        static readonly Str str_hasLabel = Str.create("hasLabel");
        static readonly Str str_BlackboardContainsKey = Str.create("blackboardContainsKey");
        static readonly Str str_BlackboardNotContainsKey = Str.create("blackboardNotContainsKey");
        protected string myBlackboard;
        protected string myNewBlackboard;
        protected Str myObjName;
        private Str myType;
        protected readonly ConditionBlock myConditionBlock = new ConditionBlock();
        private Entity myTargetEntity;
        private string mySoundPath;
        public Str mySoundLabel;
        public int mySoundCount = 1;
        public int mySoundDelayBetweenSounds;
        public bool mySoundDuringAction;
        /// <summary>
        /// Filled from randomSoundPathOptions. When it is non-empty, soundPath returns a random
        /// entry from it instead of mySoundPath.
        /// </summary>
        private readonly UnorderedList<string> mySoundPathOptions = new UnorderedList<string>(8);

        public string soundPath
        {
            get
            {
                // Each read may return a different option, so callers that need one path should
                // read it once.
                if (mySoundPathOptions.Count() > 0)
                {
                    int index = NIMathUtils.randomNormal(0, mySoundPathOptions.Count());
                    return mySoundPathOptions.Get(index);
                }
                else
                {
                    return mySoundPath;
                }
            }
            set { mySoundPath = value; }
        }

        public ActionBase() {}

        public void setType(Str actionType)
        {
            myType = actionType;
        }

        public Str getType()
        {
            return myType;
        }

        /// <summary>
        /// ActionFabric keeps one instance of each action as a prototype and calls this to get a
        /// fresh copy for each JSON action. Subclasses override it to return their own type.
        /// </summary>
        public virtual ActionBase createInstance()
        {
            return new ActionBase();
        }

        public virtual void loadFromJson(JsonSerializer actionJson)
        {
            myBlackboard = actionJson.getString("blackboard", string.Empty);
            myNewBlackboard = actionJson.getString("newBlackboard", string.Empty);

            myObjName = actionJson.getStr("objName", Str.Empty);

            // When the JSON has no soundLabel, the label defaults to "loopSound".
            mySoundLabel = actionJson.getStr("soundLabel", Str.create("loopSound"));
            mySoundPath = actionJson.getString("playSound", string.Empty);
            JsonSerializer.Array soundArray = actionJson.getArray("randomSoundPathOptions");

            if (soundArray != null)
            {
                for (int i = 0; i < soundArray.size(); i++)
                {
                    JsonSerializer item = soundArray.getItem(i);
                    mySoundPathOptions.Add(item.getString("playSound", string.Empty));
                }
            }

            mySoundDelayBetweenSounds = actionJson.getInt("soundDelayBetween", 0);
            mySoundCount = actionJson.getInt("soundCount", 1);

            mySoundDuringAction = actionJson.getBool("soundDuringAction", false);

            // Only the three known condition types are added. Any other type is skipped without
            // error.
            JsonSerializer.Array conditionsArray = actionJson.getArray("conditions");
            if (conditionsArray != null)
            {
                for (int i = 0; i < conditionsArray.size(); i++)
                {
                    JsonSerializer conditionJson = conditionsArray.getItem(i);
                    Str conditionType = conditionJson.getStr("type");
                    if (conditionType == str_hasLabel)
                    {
                        Str label = conditionJson.getStr("label");
                        // Each Condition is built with myConditionBlock and kept nowhere else, so
                        // the block is what checkAllConditions evaluates. With no target entity,
                        // hasLabel passes.
                        new Condition(myConditionBlock, () =>
                        {
                            if (myTargetEntity != null)
                            {
                                return GroupMembership.IsInGroup(myTargetEntity, label);
                            }

                            return true;
                        }).type = conditionType;
                    }
                    else if (conditionType == str_BlackboardContainsKey)
                    {
                        Str key = conditionJson.getStr("key");
                        // With no target entity, a containsKey check fails.
                        new Condition(myConditionBlock, () =>
                        {
                            if (myTargetEntity != null)
                            {
                                return EntityUtils.getObjectFromBlackboard(myTargetEntity, key) != null;
                            }

                            return false;
                        }).type = conditionType;
                    }
                    else if (conditionType == str_BlackboardNotContainsKey)
                    {
                        Str key = conditionJson.getStr("key");
                        // With no target entity, a notContainsKey check passes.
                        new Condition(myConditionBlock, () =>
                        {
                            if (myTargetEntity != null)
                            {
                                return EntityUtils.getObjectFromBlackboard(myTargetEntity, key) == null;
                            }

                            return true;
                        }).type = conditionType;
                    }
                }
            }
        }

        /// <summary>
        /// The conditions read myTargetEntity when they run, so the entity must be stored before
        /// the block is checked.
        /// </summary>
        public bool checkAllConditions(Entity targetEntity)
        {
            myTargetEntity = targetEntity;
            return myConditionBlock.checkAllConditions();
        }

        public virtual void process(FeatureBase feature, Entity entity, VoidCallback complete)
        {
            myTargetEntity = entity;
            if (entity != null)
            {
                // The base action only applies the "blackboard" string to the entity's own
                // blackboard. Subclasses replace this entirely unless they call base.
                addBlackboardValue(entity, entity, myBlackboard, false);
            }
        }

        /// <summary>
        /// The string is split on ';' into key=value parts. For example, "owner=this;state=busy"
        /// stores the caller under owner and the text "busy" under state. An empty string yields
        /// one empty part, which parseBlackboard rejects, so nothing is written.
        /// </summary>
        protected static void addBlackboardValue(App.Caching.Entity caller, App.Caching.Entity entity, string blackboardString, bool forCreatedObject)
        {
            string[] blackboardStrings = blackboardString.Split(';');
            foreach (var blackboardSting in blackboardStrings)
            {
                _addBlackboardValue(caller, entity, blackboardSting, forCreatedObject);
            }
        }

        /// <summary>
        /// forCreatedObject chooses which entity's blackboard receives the value. A "$blackboard."
        /// source is always read from the caller's blackboard.
        /// </summary>
        private static void _addBlackboardValue(App.Caching.Entity caller, App.Caching.Entity newEntity, string blackboardString, bool forCreatedObject)
        {
            string[] paramsBlackboard = parseBlackboard(blackboardString);
            if (paramsBlackboard != null)
            {
                WorkBlackboard blackboardComponent;
                if (forCreatedObject)
                {
                    blackboardComponent = newEntity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
                }
                else
                {
                    blackboardComponent = caller.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
                }

                if (blackboardComponent != null)
                {
                    object variableToWrite;

                    // For example, "$blackboard.target" copies the caller's "target" value, taking
                    // the key as the text after the prefix. The values "this" and "new" store the
                    // caller or the new entity, and anything else is stored as plain text.
                    int index = paramsBlackboard[1].IndexOf("$blackboard.");
                    if (index != -1)
                    {
                        string blackboardKey = paramsBlackboard[1].Substring("$blackboard.".Length);
                        var myBlackboardComponent = caller.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
                        variableToWrite = myBlackboardComponent.values.GetValue(Str.create(blackboardKey));
                    }
                    else if (paramsBlackboard[1] == "this")
                    {
                        variableToWrite = caller;
                    }
                    else if (paramsBlackboard[1] == "new")
                    {
                        variableToWrite = newEntity;
                    }
                    else
                    {
                        variableToWrite = paramsBlackboard[1];
                    }

                    blackboardComponent.values.Put(Str.create(paramsBlackboard[0]), variableToWrite);
                }
            }
        }

        private static string[] parseBlackboard(string blackboard)
        {
            if (!string.IsNullOrEmpty(blackboard))
            {
                // Only parts with exactly one '=' are used. "a=b=c" or "flag" return null and are
                // ignored.
                var blackboardParams = blackboard.Split('=');
                if (blackboardParams.Length == 2)
                {
                    return blackboardParams;
                }
            }

            return null;
        }

        private static void iterateActions(FeatureBase feature, UnorderedList<ActionBase> actions, int index, Entity entity, VoidCallback complete)
        {
            try
            {
                // Each action receives a callback that schedules the next index as a new
                // zero-delay job instead of calling it directly.
                actions.Get(index)
                    .process(feature, entity, new VoidCallback(
                        () =>
                        {
                            var nextIndex = index + 1;
                            if (nextIndex < actions.Count())
                            {
                                Globals.SecondaryTicker.CreateJob(0, () =>
                                {
                                    iterateActions(feature, actions, nextIndex, entity, complete);
                                }, "iterateActions", false, 0);
                            }
                            else
                            {
                                complete();
                            }
                        }));
            }
            catch (Exception e)
            {
                // An exception while starting an action is logged and the chain ends by calling
                // complete, so callers are still notified.
                Globals.Errors.registerException(e, string.Empty);
                complete();
            }
        }

        public static void processAllActions(FeatureBase feature, UnorderedList<ActionBase> actions, Entity entity, VoidCallback complete)
        {
            // An empty list completes at once, inside this call, without using the ticker.
            if (actions.Count() == 0)
            {
                complete();
            }
            else
            {
                Globals.SecondaryTicker.CreateJob(0, () =>
                {
                    iterateActions(feature, actions, 0, entity, complete);
                }, "iterateActions", false, 0);
            }
        }

    } // ~ class ActionBase

} // ~ namespace ni.game.logic.actions
