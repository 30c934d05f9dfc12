/*
 * Configures a game feature from JSON and attaches it to entities. loadFromJson reads the name,
 * cost, actions and raw condition list. bind later turns each condition into a trigger (path
 * unblocked, left click, hover, timer, autorun) that runs the action list through doActions. Costs
 * live in global logic variables and can be checked, spent all-or-nothing or refunded. bind
 * registers cleanups for what it sets up in the entity's FeatureCallbackRegistry under this
 * feature, and unbind invokes them. Per-entity state such as the timer map, progress bar and
 * unbind marker sits on the entity's WorkBlackboard. loadFromJson must run before bind or getTime,
 * which read the stored JSON.
 */
using System;
using System.Collections.Generic;
using App.Collections;
using App.Data;
using AppGlobals;
using EditorFactories;
using Events;
using ni.algo.graph;
using ni.animation;
using ni.animation.mesh;
using ni.events;
using ni.game.gameresources;
using ni.game.gameresources.events;
using ni.game.logic.actions;
using ni.game.logic.workqueue;
using ni.game.spots;
using ni.serialization;
using ni.ui;
using ni.utils;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;
using TweenManager = EditorFactories.TweenManager;

namespace ni.game.logic.features
{
    public class FeatureBase
    {
        /// <summary>
        /// Shared counter: each new instance takes the next value as myId, so ids are distinct and
        /// follow construction order, starting at 0.
        /// </summary>
        private static int _idGenerator = 0;
        private readonly int myId = _idGenerator++;
        /// <summary>
        /// Kept after loading because bind and getTime re-read its "conditions" array instead of
        /// working from parsed conditions.
        /// </summary>
        private JsonSerializer myFeatureJson;
        protected Str myRole;
        private Str myName;
        private Str myIndicator;
        private Str mySwitchVar;
        private string myDescription;
        private string myPresentationName;
        private Str myIconName;
        /// <summary>
        /// Set from the timer condition's "repeat" flag during bind. When false, the timer's
        /// completion removes its own map entry and progress bar.
        /// </summary>
        private bool myTimerRepeatable;
        /// <summary>
        /// Progress bar mode from the timer condition: "always" shows a bar, "hover" fades one in
        /// and out on hover, and any other value creates no bar.
        /// </summary>
        private Str myTimerProgressBarCondition;
        /// <summary>
        /// Zero until bind reads a timer condition. getTime uses it as a cache and falls back to
        /// the JSON while it is zero.
        /// </summary>
        private float myTime;
        private readonly UnorderedList<ActionBase> myActions = new UnorderedList<ActionBase>(8);
        /// <summary>
        /// Parsed from the "cost" string; each entry names a global logic variable and the amount
        /// it must cover.
        /// </summary>
        private List<CalcVarBase> myCost = new List<CalcVarBase>();
        /// <summary>
        /// Blackboard key "&lt;name&gt;.unbinded". The unbind cleanups write it and the end of bind
        /// removes it, so its presence marks an entity this feature was unbound from.
        /// </summary>
        private Str myUnbindKey;
        /// <summary>
        /// Defaults to 1 when the JSON omits workersAmount. canDoActions compares it against the
        /// free workers of myRole.
        /// </summary>
        private int myWorkersAmount = 1;
        private int myMinLevel;
        private float myTimerCoeff = 1f; // коэффициент влияния на время таймера
        /// <summary>
        /// Per-instance blackboard key for the timer progress bar. loadFromJson replaces it with
        /// "workProgressBar" plus myId, so features on one entity keep separate bars.
        /// </summary>
        private Str myStrWorkProgressBar = Str.Empty;
        /// <summary>
        /// Receives the entity, the feature and the result of the click's condition block, and
        /// returns whether the actions run.
        /// </summary>
        public delegate bool FeatureHookDelegate(App.Caching.Entity entity, FeatureBase feature, bool allConditionsCheckState);
        /// <summary>
        /// Static, so one hook applies to the click conditions of every feature; while null, the
        /// block result alone decides.
        /// </summary>
        public static FeatureHookDelegate myClickConditionHook;
        
        //cache
        private static readonly Str str_feature_timerTween = Str.create("feature_timerTween");
        /// <summary>
        /// Mode values compared against myTimerProgressBarCondition in setupTimerProgressBar.
        /// </summary>
        private static readonly Str str_timerProgressBarHover = Str.create("hover");
        private static readonly Str str_timerProgressBarAlways = Str.create("always");

        public FeatureBase()
        {
        }

        public int id
        {
            get { return myId; }
        }

        /// <summary>
        /// Multiplier applied to the timer time when bind creates the timer; for example, time 10
        /// and coefficient 0.5 give 5. The product is computed once at bind, so a later change does
        /// not reach a running timer.
        /// </summary>
        public float timerCoeff
        {
            get { return myTimerCoeff; }
            set { myTimerCoeff = value; }
        }

        /// <summary>
        /// Virtual so subclasses can read extra keys after calling the base. It must run before the
        /// instance is bound.
        /// </summary>
        public virtual void loadFromJson(JsonSerializer featureJson)
        {
            // Derived from myId; for example, id 7 gives the key "workProgressBar7".
            myStrWorkProgressBar = Str.create("workProgressBar" + myId);
            
            myFeatureJson = featureJson;
            myName = myFeatureJson.getStr("name");
            // Built from myName, so it must follow the line that reads the name.
            myUnbindKey = Str.create(getName() + ".unbinded");
            myIndicator = myFeatureJson.getStr("indicator");
            myDescription = myFeatureJson.getString("description", string.Empty);
            myPresentationName = myFeatureJson.getString("presentationName", string.Empty);
            myWorkersAmount = myFeatureJson.getInt("workersAmount", 1);
            myRole = myFeatureJson.getStr("role");
            myIconName = myFeatureJson.getStr("iconName");
            mySwitchVar = myFeatureJson.getStr("switchvar");
            myMinLevel = myFeatureJson.getInt("minLevel", 0);

            // Actions are created by ActionFabric in JSON order and run later through
            // processAllActions.
            JsonSerializer.Array actionsArray = myFeatureJson.getArray("actions");
            if (actionsArray != null)
            {
                for (int i = 0; i < actionsArray.size(); ++i)
                {
                    JsonSerializer actionJson = actionsArray.getItem(i);
                    myActions.Add(ActionFabric.loadFromJson(actionJson));
                }
            }

            // The cost format is "var=amount" pairs separated by ';'. For example,
            // "gold=10;wood=2.5" yields gold 10 and wood 2.5. Every segment, including one after a
            // trailing ';', needs an '=' because c[1] is read without a length check.
            string cost = featureJson.getString("cost", string.Empty);
            if (!string.IsNullOrEmpty(cost))
            {
                string[] list = cost.Split(';');
                foreach (string s in list)
                {
                    string[] c = s.Split('=');
                    myCost.Add(new CalcVarFloat(Str.create(c[0]), NIMathUtils.ParseToFloat(c[1]), 0, string.Empty));
                }
            }
        }

        public int getMinLevel()
        {
            return myMinLevel;
        }

        /// <summary>
        /// A null or empty switch variable means always enabled, and a named variable missing from
        /// MainLogic disables the feature. Otherwise any nonzero integer value enables it: 0
        /// disables and 2 enables.
        /// </summary>
        public bool checkSwitchVar()
        {
            if (Str.isNullOrEmpty(mySwitchVar))
                return true;

            CalcVarBase variable = Globals.MainLogic.getVariable(mySwitchVar);

            if (variable == null)
                return false;

            return !(TypeConvert.asInt(variable.getValue()) == 0);
        }

        public string getIndicator()
        {
            return myIndicator.String;
        }

        public int getWorkersAmount()
        {
            return myWorkersAmount;
        }

        public string getDescription()
        {
            return myDescription;
        }

        public void setDescription(string description)
        {
            myDescription = description;
        }

        public string getPresentationName()
        {
            return myPresentationName;
        }

        public Str getIconName()
        {
            return myIconName;
        }

        public Str getName()
        {
            return myName;
        }

        /// <summary>
        /// Returns the cached time once bind has read a timer; before that it scans the JSON for
        /// the first timer condition. The result is the raw time, not multiplied by timerCoeff, and
        /// a timer with time 0 makes every call rescan.
        /// </summary>
        public float getTime()
        {
            if (myTime != 0)
                return myTime;

            JsonSerializer.Array conditionsArray = myFeatureJson.getArray("conditions");
            for (int i = 0; conditionsArray != null && i < conditionsArray.size(); ++i)
            {
                JsonSerializer condition = conditionsArray.getItem(i);
                Str type = condition.getStr("type");
                if (type == SystemStrings.str_timer)
                {
                    return condition.getFloat("time", 0f);
                }
            }

            return 0f;
        }

        public List<CalcVarBase> getCost()
        {
            return myCost;
        }

        /// <summary>
        /// Returns the first match in list order, or null when no action has that type.
        /// </summary>
        public ActionBase getActionByType(Str actionType)
        {
            for (int i = 0; i < myActions.Count(); i++)
            {
                if (myActions.Get(i).getType() == actionType)
                {
                    return myActions.Get(i);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a new list on every call, empty when nothing matches.
        /// </summary>
        public List<ActionBase> getActionsByType(Str actionType)
        {
            List<ActionBase> result = new List<ActionBase>();
            for (int i = 0; i < myActions.Count(); i++)
            {
                if (myActions.Get(i).getType() == actionType)
                {
                    result.Add(myActions.Get(i));
                }
            }

            return result;
        }

        /// <summary>
        /// Affordable when every cost variable holds at least its amount (gold 8 against a cost of
        /// 10 fails). If a role is set, enough workers of that role must also be free:
        /// workersAmount 2 with one free worker fails. Nothing is spent here.
        /// </summary>
        public bool canDoActions()
        {
            for (int i = 0; i < myCost.Count; ++i)
            {
                CalcVarBase cost = myCost[i];
                if (TypeConvert.asFloat(Globals.MainLogic.getVariable(cost.getName()).getValue()) <
                    TypeConvert.asFloat(cost.getValue()))
                    return false;
            }

            if (!Str.isNullOrEmpty(myRole))
            {
                return getWorkersAmount() <= UnitWorkQueue.freeWorkersCount(myRole);
            }

            return true;
        }

        /// <summary>
        /// True only when WorkerBaseFeature finds both a path and a worker for the entity and the
        /// path is passable. The action's actor, if an action is given, is passed to the path
        /// search as the sender.
        /// </summary>
        protected bool checkPath(Entity entity, QueueForWorkAction action = null)
        {
            Str sender = null;
            if (action != null)
            {
                sender = action.myActor;
            }

            WorkerBaseFeature findWorker;
            var path = WorkerBaseFeature.findPathTo(entity, out findWorker, sender);
            if(path != null && findWorker != null && WorkerBaseFeature.isPathPassable(path))
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Highlighted when the feature is affordable right now or the entity's blackboard already
        /// holds a value under acceptedForWork.
        /// </summary>
        private bool isHighlightActive(Entity entity)
        {
            var blackboardComponent = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
            if (canDoActions() || blackboardComponent.values.GetValue(SystemStrings.str_acceptedForWork) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Skips an animator that is no longer alive. Otherwise trueSequence shows while
        /// isHighlightActive holds and falseSequence while it does not.
        /// </summary>
        protected void updateHighlight(Entity entity, MeshAnimator animator, Str trueSequence, Str falseSequence)
        {
            if (animator.isAlive())
            {
                if (isHighlightActive(entity))
                {
                    animator.setSequence(trueSequence, false);
                }
                else
                {
                    animator.setSequence(falseSequence, false);
                }
            }
        }

        /// <summary>
        /// Checks every cost before deducting any, so either all amounts are spent or none are. For
        /// example, with gold 20, wood 1 and the cost gold=10;wood=2, nothing changes and the
        /// method returns false.
        /// </summary>
        public bool canDoActionsAndSpend()
        {
            for (int i = 0; i < myCost.Count; ++i)
            {
                CalcVarBase cost = myCost[i];
                if (TypeConvert.asFloat(Globals.MainLogic.getVariable(cost.getName()).getValue()) <
                    TypeConvert.asFloat(cost.getValue()))
                    return false;
            }

            for (int i = 0; i < myCost.Count; ++i)
            {
                CalcVarBase cost = myCost[i];
                Globals.MainLogic.getVariable(cost.getName()).dec(TypeConvert.asFloat(cost.getValue()));
            }

            return true;
        }

        /// <summary>
        /// Adds each cost amount back to its variable without any check, and always returns true.
        /// </summary>
        public bool refundCost()
        {
            for (int i = 0; i < myCost.Count; ++i)
            {
                CalcVarBase cost = myCost[i];
                Globals.MainLogic.getVariable(cost.getName()).inc(TypeConvert.asFloat(cost.getValue()));
            }

            return true;
        }

        /// <summary>
        /// A null callback is replaced by an empty one so processAllActions always receives a
        /// callable completion. FeaturesMenuFeature overrides this to open a menu instead.
        /// </summary>
        public virtual void doActions(Entity entity, VoidCallback completed = null)
        {
            if (completed == null)
            {
                completed = delegate { };
            }

            ActionBase.processAllActions(this, myActions, entity, completed);
        }

        public bool hasActions()
        {
            return !myActions.IsEmpty();
        }

        /// <summary>
        /// Sets up the indicator first, then processes conditions in JSON order. An autorun
        /// condition therefore fires before conditions listed after it are wired.
        /// </summary>
        public virtual void bind(Entity entity)
        {
            // Cleanups added to this registry under this feature are the ones unbind runs.
            FeatureCallbackRegistry perceptionComponent = entity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
            // With an indicator resource, an indicator animator is attached to the entity's
            // animator as a reference part. A repeating 250 job then switches it between idle1 and
            // idle0 according to isHighlightActive.
            if (!Str.isNullOrEmpty(myIndicator))
            {
                MeshAnimator indicator = AnimatorRegistry.createFromResource(myIndicator, true, false);
                indicator.setSequence(SystemStrings.str_idle0, false);
                MeshAnimation meshAnimation = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                MeshAnimator da = meshAnimation.Animator;
                da.addReferencePart(SystemStrings.str_indicator, indicator);
                // Captured by the closures below so the cleanup cancels whichever job was created.
                // It stays null while no path has been found.
                Job job = null;

                IListenerHolder indicatorListener = null;     // делать апдейт попробовавшего построиться здания при появлении пути до него 
                if (!checkPath(entity))                         // только если сначала пути не было
                {
                    // The lambda reads the variable this same call assigns, and the null check
                    // covers it still being unassigned. After the first successful path check the
                    // listener removes itself, so this branch creates at most one job.
                    indicatorListener = Globals.Events.registerListener<ActionEvent>(evt =>
                    {
                        if (evt.ACTION.Equals("SpotUnblocked") || evt.ACTION.Equals("registerWorkerRole"))
                        {
                            if (checkPath(entity))
                            {
                                job = Globals.SecondaryTicker.CreateJob(250, () =>
                                {
                                    updateHighlight(entity, indicator, SystemStrings.str_idle1, SystemStrings.str_idle0);
                                }, "updateBuildingIndicator", true);

                                if (indicatorListener != null)
                                {
                                    indicatorListener.unlisten();
                                }
                            }
                        }
                    });
                }
                else
                {
                    job = Globals.SecondaryTicker.CreateJob(250, () =>
                    {
                        updateHighlight(entity, indicator, SystemStrings.str_idle1, SystemStrings.str_idle0);
                    }, "updateBuildingIndicator", true);
                }
                
                // Cleanup stops listening, cancels the job and detaches the part. It then destroys
                // the indicator on a zero-delay secondary-ticker job, checking that it is still
                // alive at that point.
                perceptionComponent.AddCallback(this, () =>
                {
                    if (indicatorListener != null)
                    {
                        indicatorListener.unlisten();
                    }
                    Globals.SecondaryTicker.CancelJob(job);
                    da.removeReferencePart(SystemStrings.str_indicator);
                    Globals.SecondaryTicker.CreateJob(0, () =>{
                        if (indicator.isAlive())
                        {
                            indicator.destroy();
                        }
                    }, "destroy indicator");
                });
            }
            
            WorkBlackboard blackboardComponent = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
            // checkPath, click and hover conditions each add a Condition to one shared
            // ConditionBlock, so their triggers run the actions only when the whole block passes.
            // A block holding two condition-less entries, such as click and hoverEnter, never
            // passes, since each is true only while it triggers the check. Timer and autorun do
            // not join the block.
            JsonSerializer.Array conditionsArray = myFeatureJson.getArray("conditions");
            if (conditionsArray != null)
            {
                ConditionBlock conditionBlock = new ConditionBlock();
                for (int i = 0; i < conditionsArray.size(); ++i)
                {
                    JsonSerializer condition = conditionsArray.getItem(i);
                    Str type = condition.getStr("type");
                    // Evaluated once, at bind time, against the entity's blackboard. With op "!="
                    // it fails when the stored string equals "value"; otherwise it fails when the
                    // two differ. A failure breaks the loop, so later conditions are never wired
                    // while earlier ones stay. A non-string stored value reads as null through the
                    // as cast.
                    if (type == SystemStrings.str_blackboard)
                    {
                        Str blackboardVarName = condition.getStr("var");
                        string blackboardVarValue = blackboardComponent.values.GetValue(blackboardVarName) as string;
                        if (condition.getString("op", string.Empty) == "!=")
                        {
                            if (blackboardVarValue == condition.getString("value", string.Empty))
                            {
                                break;
                            }
                        }
                        else
                        {
                            if (blackboardVarValue != condition.getString("value", string.Empty))
                            {
                                break;
                            }
                        }
                    }
                    else if (type == SystemStrings.str_checkPath)
                    {
                        // Passes when the first entity having targetRole has a passable path to
                        // this entity; with no such entity it returns false.
                        Str targetRole = condition.getStr("targetRole");
                        Condition cond = new Condition(conditionBlock, () =>
                        {
                            List<Entity> list = Globals.Descriptors.getEntitiesWithRole(targetRole);
                            if (list != null && list.Count > 0)
                            {
                                Entity targetEntity = list[0];
                                List<Node<SpotNode>> pathInfo = WorkerBaseFeature.findPath(targetEntity, entity, false, true);
                                if (WorkerBaseFeature.isPathPassable(pathInfo))
                                {
                                    return true;
                                }
                            }

                            return false;
                        });
                        cond.type = type;
                        IListenerHolder holder = null;
                        // holder is assigned from this call and read inside the lambda. On the
                        // first SpotUnblocked event where the block passes, the listener removes
                        // itself and runs the actions once.
                        holder = Globals.Events.registerListener<ActionEvent>(evt =>
                        {
                            if (evt.ACTION == "SpotUnblocked")
                            {
                                if (cond.checkAllConditions())
                                {
                                    if (holder != null)
                                    {
                                        holder.unlisten();
                                    }

                                    doActions(entity);
                                }
                            }
                        });

                        // Cleanup writes the unbind marker and stops the SpotUnblocked listener.
                        perceptionComponent.AddCallback(this, () =>
                        {
                            blackboardComponent.values.SetValue(myUnbindKey, SystemStrings.str_unbinded);
                            holder.unlisten();
                        });
                    }
                    else if (type == SystemStrings.str_click)
                    {
                        MeshAnimation cc = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                        MeshAnimator da = cc.Animator;

                        da.addCollider(null);
                        // With no delegate, this condition is true only while its own
                        // checkAllConditions runs, that is, only for this click.
                        Condition cond = new Condition(conditionBlock, null);
                        cond.type = type;
                        // Each left click evaluates the whole block. A non-null static hook
                        // receives that result and decides whether doActions runs, so it can allow
                        // the actions even when the block failed.
                        VoidCallback leftButtonClickListenerHolder = () =>
                        {
                            bool allConditionsCheckState = cond.checkAllConditions();
                            bool actionsState = allConditionsCheckState;
                            if (myClickConditionHook != null)
                            {
                                actionsState = myClickConditionHook(entity, this, allConditionsCheckState);
                            }
                            if (actionsState)
                            {
                                doActions(entity);
                            }
                        };
                        da.addLBClickListener(leftButtonClickListenerHolder);

                        // Besides removing the collider and the left-click listener, the cleanup
                        // also sets the right-click listener to null.
                        perceptionComponent.AddCallback(this, () =>
                        {
                            blackboardComponent.values.SetValue(myUnbindKey, SystemStrings.str_unbinded);
                            da.removeCollider();
                            da.removeLBClickListener(leftButtonClickListenerHolder);
                            da.setRBClickListener(null);
                        });
                    }
                    else if (type == SystemStrings.str_hoverEnter)
                    {
                        MeshAnimation cc = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                        MeshAnimator meshAnimator = cc.Animator;

                        meshAnimator.addCollider(null);
                        Condition cond = new Condition(conditionBlock, null);
                        cond.type = type;
                        // The check and the actions are deferred to a zero-delay PrimaryTicker job
                        // instead of running inside the hover callback.
                        VoidCallback hoverDelegate = delegate
                        {
                            Globals.PrimaryTicker.CreateJob(0, () =>
                            {
                                if (cond.checkAllConditions())
                                {
                                    doActions(entity);
                                }
                            }, "actions");
                        };
                        meshAnimator.addOnHoverEnterDelegate(hoverDelegate);

                        // Cleanup writes the unbind marker and removes the hover-enter delegate.
                        perceptionComponent.AddCallback(this, () =>
                        {
                            blackboardComponent.values.SetValue(myUnbindKey, SystemStrings.str_unbinded);
                            meshAnimator.removeOnHoverEnterDelegate(hoverDelegate);
                        });
                    }
                    else if (type == SystemStrings.str_hoverLeave)
                    {
                        MeshAnimation cc = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                        MeshAnimator meshAnimator = cc.Animator;

                        meshAnimator.addCollider(null);
                        Condition cond = new Condition(conditionBlock, null);
                        cond.type = type;
                        // Same deferred check-then-act pattern as hover enter, attached to hover
                        // leave.
                        VoidCallback hoverDelegate = delegate
                        {
                            Globals.PrimaryTicker.CreateJob(0, () =>
                            {
                                if (cond.checkAllConditions())
                                {
                                    doActions(entity);
                                }
                            }, "actions");
                        };
                        meshAnimator.addOnHoverLeaveDelegate(hoverDelegate);

                        perceptionComponent.AddCallback(this, () =>
                        {
                            blackboardComponent.values.SetValue(myUnbindKey, SystemStrings.str_unbinded);
                            meshAnimator.removeOnHoverLeaveDelegate(hoverDelegate);
                        });
                    }
                    else if (type == SystemStrings.str_timer)
                    {
                        // These values are stored on the feature, not per entity. The myTime read
                        // here is what getTime returns from then on.
                        myTimerRepeatable = condition.getBool("repeat", false);
                        myTimerProgressBarCondition = condition.getStr("progressBarCondition");
                        
                        myTime = condition.getFloat("time", 0);

                        // The effective duration is timerCoeff times the JSON time; for example,
                        // 10 × 0.5 = 5.
                        float startTime = (myTimerCoeff * myTime);
                        // Checkpoints are keyed by their "value" and kept in ascending order. Two
                        // checkpoints with the same value make SortedDictionary.Add throw
                        // ArgumentException.
                        SortedDictionary<float, VoidCallback> checkpointsDictionary = new SortedDictionary<float, VoidCallback>();

                        JsonSerializer.Array checkpointsArray = condition.getArray("checkpoints");
                        if (checkpointsArray != null)
                        {
                            for (int j = 0; j < checkpointsArray.size(); j++)
                            {
                                JsonSerializer checkpoint = checkpointsArray.getItem(j);
                                UnorderedList<ActionBase> checkpointActions = new UnorderedList<ActionBase>(8);
                                float value = checkpoint.getFloat("value", 0);
                                JsonSerializer.Array actionsArray = checkpoint.getArray("actions");
                                if (actionsArray != null)
                                {
                                    for (int k = 0; k < actionsArray.size(); ++k)
                                    {
                                        JsonSerializer actionJson = actionsArray.getItem(k);
                                        checkpointActions.Add(ActionFabric.loadFromJson(actionJson));
                                    }
                                }

                                // Each checkpoint runs its own action list with an empty
                                // completion; this feature's main action list is not involved.
                                checkpointsDictionary.Add(value,
                                    () => ActionBase.processAllActions(this, checkpointActions, entity, delegate { }));
                            }
                        }

                        // The timer starts immediately. Its completion runs doActions without
                        // consulting the ConditionBlock.
                        createTimerTween(entity, startTime, checkpointsDictionary);
                        
                        // Cleanup writes the unbind marker and cancels the timer, which also
                        // removes its progress bar.
                        perceptionComponent.AddCallback(this, () =>
                        {
                            blackboardComponent.values.SetValue(myUnbindKey, SystemStrings.str_unbinded);
                            cancelTimerTween(entity);
                        });
                    }
                    else if (type == SystemStrings.str_autorun)
                    {
                        doActions(entity);
                    }
                }
            }

            // Runs whether or not the loop broke early, clearing any marker left by an earlier
            // unbind.
            blackboardComponent.values.Remove(myUnbindKey);
        }
        
        /// <summary>
        /// Only the "always" and "hover" modes create a bar. "always" shows it at full opacity;
        /// "hover" starts it invisible and fades it on hover.
        /// </summary>
        private void setupTimerProgressBar(Entity entity, Str timerCondition)
        {
            MeshAnimation cc = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            FeatureCallbackRegistry perceptionComponent = entity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
            WorkBlackboard blackboardComponent = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);

            if (timerCondition.Equals(str_timerProgressBarAlways))
            {
                var progressBar = createProgressBar(entity, blackboardComponent, myStrWorkProgressBar);
                progressBar.setAlpha(1);
            }
            else if (timerCondition.Equals(str_timerProgressBarHover))
            {
                var progressBar = createProgressBar(entity, blackboardComponent, myStrWorkProgressBar);
                progressBar.setAlpha(0);

                MeshAnimator meshAnimator = cc.Animator;
                meshAnimator.addCollider(null);
                // Before fading in, any hide tween on the bar is destroyed so the two fades do not
                // both drive its alpha.
                VoidCallback hoverEnterDelegate = delegate
                {
                    Globals.PrimaryTicker.CreateJob(0, () =>
                    {
                        EntityUtils.destroyTweenFromTweenComponent(progressBar.getEntity(), SystemStrings.str_tweenHideProgressBar);
                        var showT = setupShowProgressBarTween(progressBar);
                        TweenManager.AddTween(showT);
                    }, "show PBar");
                };

                meshAnimator.addOnHoverEnterDelegate(hoverEnterDelegate);
                // Mirror of the enter delegate: it drops the show tween, then fades the bar out.
                VoidCallback hoverLeaveDelegate = delegate
                {
                    Globals.PrimaryTicker.CreateJob(0, () =>
                    {
                        EntityUtils.destroyTweenFromTweenComponent(progressBar.getEntity(), SystemStrings.str_tweenShowProgressBar);
                        var hideT = setupHideProgressBarTween(progressBar);
                        TweenManager.AddTween(hideT);
                    }, "hide PBar");
                };

                meshAnimator.addOnHoverLeaveDelegate(hoverLeaveDelegate);

                // Cleanup removes both fade tweens and both hover delegates. The bar itself is
                // removed when the timer is cancelled.
                perceptionComponent.AddCallback(this, () =>
                {
                    EntityUtils.destroyTweenFromTweenComponent(progressBar.getEntity(), SystemStrings.str_tweenHideProgressBar);
                    EntityUtils.destroyTweenFromTweenComponent(progressBar.getEntity(), SystemStrings.str_tweenShowProgressBar);
                    blackboardComponent.values.SetValue(myUnbindKey, SystemStrings.str_unbinded);
                    meshAnimator.removeOnHoverEnterDelegate(hoverEnterDelegate);
                    meshAnimator.removeOnHoverLeaveDelegate(hoverLeaveDelegate);
                });
            }
        }

        /// <summary>
        /// Reuses a tween if the lookup on the bar's entity finds one. Otherwise it builds a 0.3
        /// ease-out fade from the current alpha to 1 and stores it under the show key. The tween is
        /// removed from TweenManager before restarting and the caller adds it back, so it is
        /// registered once.
        /// </summary>
        private IDisposableHandle setupShowProgressBarTween(ProgressBarControl progressBar)
        {
            IDisposableHandle showT = EntityUtils.getTweenFromTweenComponent(progressBar.getEntity(), SystemStrings.str_tweenHideProgressBar);
            if (showT == null)
            {
                showT = new FloatTween(0.3f, progressBar.getAlpha(), 1,
                    EaseCurves2.EaseOut, value => { progressBar.setAlpha((float) value); }, true);
                
                EntityUtils.addTweenToTweenComponent(progressBar.getEntity(), SystemStrings.str_tweenShowProgressBar, showT, true);
            }

            TweenManager.RemoveTween(showT);
            showT.Start();

            return showT;
        }
        
        /// <summary>
        /// Same as the show tween, but it fades to 0 with ease-in and is stored under the hide key.
        /// </summary>
        private IDisposableHandle setupHideProgressBarTween(ProgressBarControl progressBar)
        {
            IDisposableHandle hideT = EntityUtils.getTweenFromTweenComponent(progressBar.getEntity(), SystemStrings.str_tweenHideProgressBar);
            if (hideT == null)
            {
                hideT = new FloatTween(0.3f, progressBar.getAlpha(), 0, EaseCurves2.EaseIn,
                    value => { progressBar.setAlpha((float) value); }, true);
                EntityUtils.addTweenToTweenComponent(progressBar.getEntity(), SystemStrings.str_tweenHideProgressBar, hideT, true);
            }

            TweenManager.RemoveTween(hideT);
            hideT.Start();

            return hideT;
        }

        /// <summary>
        /// Deactivates the bar, returns it to the pool and drops its key; does nothing when no bar
        /// is stored.
        /// </summary>
        private static void removeProgressBar(WorkBlackboard blackboardComponent, Str strWorkProgressBar)
        {
            var progressBar = blackboardComponent.values.GetValue(strWorkProgressBar) as ProgressBarControl;
            if (progressBar != null)
            {
                progressBar.setActive(false);
                ProgressBarControl.pushToPool(progressBar);
                blackboardComponent.values.Remove(strWorkProgressBar);
            }
        }

        /// <summary>
        /// Called on every timer progress update. It passes the timer's value to the bar unchanged
        /// and ignores updates while no bar exists.
        /// </summary>
        private static void updateProgressBar(WorkBlackboard blackboardComponent, float currentWorkPercentage, 
            Str strWorkProgressBar)
        {
            var progressBar = blackboardComponent.values.GetValue(strWorkProgressBar) as ProgressBarControl;
            if (progressBar != null)
            {
                progressBar.setValue((currentWorkPercentage), false);
            }
        }

        /// <summary>
        /// Takes a pooled bar and stores it on the blackboard under the feature's key. It places
        /// the bar at the entity's position rounded to two digits, 0.08 higher, at z 650.
        /// </summary>
        private static ProgressBarControl createProgressBar(Entity entity, WorkBlackboard blackboardComponent, 
            Str strWorkProgressBar)
        {
            ProgressBarControl progressBar = ProgressBarControl.getFromPool("UnitWorkProgressBarControl");
            progressBar.setActive(true);
            blackboardComponent.values.SetValue(strWorkProgressBar, progressBar);
            TransformController cc = entity.GetComponentById<TransformController>(TransformController.TypeId);
            progressBar.transform.position = new Vector3(NIMathUtils.roundXdigits(cc.PositionX, 2), NIMathUtils.roundXdigits(cc.PositionY, 2) + 0.08f, 650);
            return progressBar;
        }
        
        public bool isTimerRepeatable()
        {
            return myTimerRepeatable;
        }

        /// <summary>
        /// True while a TimerTween for this feature's id is registered on the entity's blackboard.
        /// </summary>
        public bool hasTimerTween(Entity entity)
        {
            WorkBlackboard blackboardComponent = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
            return getTimerTweenForFeature(blackboardComponent, myId) != null;
        }

        /// <summary>
        /// The tween's progress callback feeds the progress bar. Its completion runs doActions and,
        /// for non-repeating timers, removes the timer entry and the bar.
        /// </summary>
        private void createTimerTween(Entity entity, float time, SortedDictionary<float, VoidCallback> timerCheckpoints)
        {
            WorkBlackboard blackboardComponent = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
            var job = new TimerTween(time, value => { updateProgressBar(blackboardComponent, value, myStrWorkProgressBar); }, () =>
            {
                doActions(entity);
                if (!myTimerRepeatable)
                {                    
                    removeTimer(blackboardComponent, myId, myStrWorkProgressBar);
                }
            }, myTimerRepeatable, timerCheckpoints);

            // The timer is started and registered before the bar is set up; updateProgressBar
            // ignores any progress reported while no bar exists.
            job.start();
            addTimer(blackboardComponent, myId, job);
            
            setupTimerProgressBar(entity, myTimerProgressBarCondition);
        }

        /// <summary>
        /// No-op when this feature has no timer on the entity; otherwise stops it and removes its
        /// entry and progress bar.
        /// </summary>
        public void cancelTimerTween(Entity entity)
        {
            WorkBlackboard blackboardComponent = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
            TimerTween job = getTimerTweenForFeature(blackboardComponent, myId);
            if (job != null)
            {
                job.stop();
                removeTimer(blackboardComponent, myId, myStrWorkProgressBar);
            }
        }

        /// <summary>
        /// Invokes the cleanups that bind registered under this feature in the entity's registry.
        /// </summary>
        public virtual void unbind(Entity entity)
        {
            FeatureCallbackRegistry perceptionComponent = entity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
            perceptionComponent.InvokeCallbacks(this);
        }

        /// <summary>
        /// Creates the entity's timer map on first use. Entries are keyed by feature id, so several
        /// features on one entity keep separate timers.
        /// </summary>
        private void addTimer(WorkBlackboard blackboardComponent, int id, TimerTween job)
        {
            HashMap<int, TimerTween> jobs = blackboardComponent.values.GetValue(str_feature_timerTween) as HashMap<int, TimerTween>;
            if (jobs == null)
            {
                jobs = new HashMap<int, TimerTween>();
                blackboardComponent.values.SetValue(str_feature_timerTween, jobs);
            }
            jobs.SetValue(id, job);
        }

        /// <summary>
        /// Removes the bar first, then this id's entry. It drops the map once it is empty, so a
        /// later lookup finds no map.
        /// </summary>
        private static void removeTimer(WorkBlackboard blackboardComponent, int id, Str strWorkProgressBar)
        {
            removeProgressBar(blackboardComponent, strWorkProgressBar);
            HashMap<int, TimerTween> jobs = blackboardComponent.values.GetValue(str_feature_timerTween) as HashMap<int, TimerTween>;
            if (jobs != null)
            {
                jobs.Remove(id);                
                if (jobs.Count == 0)
                {
                    blackboardComponent.values.Remove(str_feature_timerTween);
                }

            }
        }

        /// <summary>
        /// Lookup by feature id; returns null when the entity has no timer map or the map has no
        /// entry for that id.
        /// </summary>
        public static TimerTween getTimerTweenForFeature(WorkBlackboard blackboardComponent, int id)
        {
            HashMap<int, TimerTween> jobs = blackboardComponent.values.GetValue(str_feature_timerTween) as HashMap<int, TimerTween>;
            if (jobs != null)
            {
                return jobs.GetValue(id);
            }
            return null;
        }
    }
}
