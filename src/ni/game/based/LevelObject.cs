/*
 * Root display object of a loaded level, rebuilt from a level JSON. Deserialization clears old
 * children and creates three depth layers spaced by myScaleForZ. It also reads the level name and
 * start conditions, which are broadcast as ResourceSetEvents, builds triggers that listen until
 * the object is destroyed, and derives the 3-star time. The star time thresholds and the
 * pause-on-focus-loss rule build on that state. The most recently created instance is exposed
 * statically.
 */
using System;
using ni.events;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.game.tutorial;
using ni.serialization;
using ni.utils.calc;
using ni.utils.debug;
using ni.utils.math;
using ni.utils.str;
using App.Collections;
using AppGlobals;
using EditorFactories;
using UnityEngine;

namespace ni.game.based
{
    public class LevelObject : SceneBaseObject
    {
        public LevelObject()
            : base()
        {

        }

        /// <summary>
        /// Set by LevelManager before the file is loaded, so _unSerializeImpl can fall back to it
        /// for the level name.
        /// </summary>
        private int myLevelNum;
        private string myLevelName;
        /// <summary>
        /// Z distance between consecutive depth layers. It is 0.2 until setScaleForZ changes it.
        /// </summary>
        private float myScaleForZ = 0.2f;
        private float myLevel3StarsTime;
        private bool myCompleted;
        private Trigger[] myTriggers;
        private VariablesList myStartValues;
        private JsonSerializer mySerializer;

        public Trigger[] getTriggers()
        {
            return myTriggers;
        }

        /// <summary>
        /// Moves the layers to z = 0, -scale and -2*scale. For example, 150 gives 0, -150 and -300.
        /// The layers are created in prepareStructure, so this must run after deserialization.
        /// </summary>
        public void setScaleForZ(float scaleForZ)
        {
            myScaleForZ = scaleForZ;

            myBackground.TransformDataComponent.SetPosition(new Vector3(0, 0, 0 * myScaleForZ));
            myGridground.TransformDataComponent.SetPosition(new Vector3(0, 0, (-1) * myScaleForZ));
            myForeground.TransformDataComponent.SetPosition(new Vector3(0, 0, (-2) * myScaleForZ));
        }

        /// <summary>
        /// Holds the last instance made by createLevelObject, even after a newer level replaces it
        /// in the scene.
        /// </summary>
        private static LevelObject levelObject;
        public void setCompleted(bool isCompleted)
        {
            myCompleted = isCompleted;
        }

        public bool isCompleted()
        {
            return myCompleted;
        }

        public override void serialize(JsonSerializer serializer)
        {
            serializer.add("levelName", myLevelName);

            // Triggers and start conditions are written only when present. A level loaded without
            // triggers still writes an empty "triggers" array, because deserialization sets the
            // array to empty rather than null.
            if (myTriggers != null)
            {
                JsonSerializer.Array triggers = serializer.addArray("triggers");
                for (int i = 0; i < myTriggers.Length; ++i)
                {
                    Trigger trigger = myTriggers[i];
                    trigger.serialize(triggers.addItem());
                }
            }

            if (myStartValues != null)
            {
                JsonSerializer startValues = serializer.addObject("startConditions");
                myStartValues.serialize(startValues);
            }

            base.serialize(serializer);
        }

        public VariablesList getStartValues()
        {
            return myStartValues;
        }

        public int getLevelNum()
        {
            return myLevelNum;
        }

        /// <summary>
        /// Rejects zero and negative numbers with ModuleConfigException, so callers must check
        /// before passing a parsed number.
        /// </summary>
        public void setLevelNum(int num)
        {
            if (num <= 0)
            {
                throw new ModuleConfigException("Trying to set zero or negative level num: " + num);
            }
            myLevelNum = num;
        }

        public string getLevelName()
        {
            return myLevelName;
        }

        public void setLevelName(string name)
        {
            myLevelName = name;
        }

        /// <summary>
        /// Equals (r2 + r1 + 1) * T, where T is the 3-star time and r1 and r2 are the one- and
        /// two-star ratios. For example, T = 60, r2 = 0.5 and r1 = 0.5 give 120.
        /// </summary>
        public float getLevelMaxTime()
        {
            return (GameSettings.TwoStarsTimeRatio() + GameSettings.OneStarTimeRatio() + 1.0f) * getLevel3StarsTime();
        }

        public virtual float getLevel3StarsTime()
        {
            return myLevel3StarsTime;
        }

        /// <summary>
        /// (r2 + 1) * T. With T = 60 and r2 = 0.5, the result is 90.
        /// </summary>
        public float getLevel2StarsTime()
        {
            return (GameSettings.TwoStarsTimeRatio() + 1.0f) * getLevel3StarsTime();
        }

        public float getLevel1StarsTime()
        {
            // (r1 + r2 + 1) * T. With T = 60 and both ratios at 0.5, the result is 120.
            return (GameSettings.OneStarTimeRatio() + GameSettings.TwoStarsTimeRatio() + 1.0f) * getLevel3StarsTime();
        }

        public JsonSerializer getSerializer()
        {
            return mySerializer;
        }

        protected override void onSetActive(bool isActive)
        {
            base.onSetActive(isActive);
            Globals.Events.fireEvent<LevelSetActiveEvent>(new LevelSetActiveEvent(this, isActive));
        }

        /// <summary>
        /// When the app loses focus in an unfinished level, a PAUSE_GAME action is fired. This is
        /// skipped if the game is already paused or a tutorial is active.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            if (Globals.IsPaused())
            {
                return;
            }
            if ( !hasFocus && !isCompleted() && !TutorialManager.isTutorialActive())
            {
                Globals.Events.fireEvent<ActionEvent>(new ActionEvent("PAUSE_GAME"));
            }
        }

        /// <summary>
        /// The order matters here: the old children are removed, the layers are rebuilt, and then
        /// base deserialization runs. It gets false for callOnCreate so that onCreated runs once,
        /// at the end, after the triggers and star time are ready.
        /// </summary>
        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            mySerializer = serializer;

            myLevelName = serializer.getString("levelName", string.Empty);
            // An empty name falls back to the level number. That number is 0 if setLevelNum was
            // never called.
            if (string.IsNullOrEmpty(myLevelName))
            {
                myLevelName = myLevelNum.ToString();
            }

            JsonSerializer startValues = serializer.getObject("startConditions");
            if (startValues != null)
            {
                myStartValues = new VariablesList();
                myStartValues.unSerialize(startValues);
                myStartValues.forEach(delegate (Variable variable)
                {
                    // Each start condition is announced as a ResourceSetEvent at load time.
                    // LevelManager's later reset of "clearAfterLevelLoading" variables runs after
                    // these events.
                    Globals.Events.fireEvent<ResourceSetEvent>(new ResourceSetEvent(variable.getName(), variable.getValue()));
                });
            }

            // The loop runs backwards because DestroyImmediate removes each child at once, which
            // shifts the indices of the children that follow.
            for (int i = transform.childCount-1; i >= 0; --i)
            {
                UnityEngine.Transform child = transform.GetChild(i);
                UnityEngine.Object.DestroyImmediate(child.gameObject);
            }

            prepareStructure(serializer);

            base._unSerializeImpl(serializer, false);

            JsonSerializer.Array triggers = serializer.getArray("triggers");
            if (triggers != null)
            {
                myTriggers = new Trigger[triggers.size()];
                for (int i = 0; i < myTriggers.Length; ++i)
                {
                    Trigger trigger = new Trigger(Globals.MainLogic);
                    try
                    {
                        // A trigger that names a missing variable is logged, but it is still
                        // stored and starts listening.
                        trigger.unSerialize(triggers.getItem(i));
                    }
                    catch (LogicManager.VariableNotFoundException e)
                    {
                        Globals.Errors.addException(e, "Trigger cannot be created: " + trigger.getAction(), 
                             "Нужно поправить переменную " + e.myVarName + " для триггера " + trigger.getAction() + " в файле уровня");
                    }                    
                    myTriggers[i] = trigger;
                    trigger.startListen();
                }

                // All triggers stop listening when the level is destroyed.
                addDestroyHandler(delegate () {
                    for (int i = 0; i < myTriggers.Length; ++i)
                    {
                        myTriggers[i].stopListen();
                    }
                }, null);
            }
            else
            {
                // An empty array, so getTriggers returns non-null after any load.
                myTriggers = new Trigger[0];
            }

            
            // The level's own property wins. Otherwise the logic default is used. The value is
            // then scaled by ThreeStarsTimeMultiplier, so a base of 50 with a multiplier of 1.2
            // becomes 60.
            myLevel3StarsTime = TypeConvert.asFloat(getPropertyValue(LogicHelper.str_3stars_level_time) != null ? getPropertyValue(LogicHelper.str_3stars_level_time) : Globals.MainLogic.getVariableDefaultValue(LogicHelper.str_3stars_level_time));
            myLevel3StarsTime *= GameSettings.ThreeStarsTimeMultiplier();

            // Reapplies the current layer spacing, because prepareStructure built the layers
            // before deserialization ran.
            myBackground.TransformDataComponent.SetPosition(new Vector3(0, 0, 0 * myScaleForZ));
            myGridground.TransformDataComponent.SetPosition(new Vector3(0, 0, (-1) * myScaleForZ));
            myForeground.TransformDataComponent.SetPosition(new Vector3(0, 0, (-2) * myScaleForZ));

            if (callOnCreate)
            {
                onCreated();
            }
        }

        /// <summary>
        /// Creates the three empty layers as children, each one myScaleForZ further along negative
        /// z than the one before.
        /// </summary>
        protected virtual void prepareStructure(JsonSerializer serializer)
        {
            myBackground = BaseObject.createObject<DisplayObject>();
            myBackground.name = "background";
            addChild(myBackground);
            myBackground.TransformDataComponent.SetPosition(new Vector3(0, 0, 0 * myScaleForZ));

            myGridground = BaseObject.createObject<DisplayObject>();
            myGridground.name = "gridground";
            addChild(myGridground);
            myGridground.TransformDataComponent.SetPosition(new Vector3(0, 0, (-1) * myScaleForZ));

            myForeground = BaseObject.createObject<DisplayObject>();
            myForeground.name = "foreground";
            addChild(myForeground);
            myForeground.TransformDataComponent.SetPosition(new Vector3(0, 0, (-2) * myScaleForZ));
        }

        public virtual void onLoaded()
        {
            
        }

        /// <summary>
        /// The list is created on first use. Values are added to the start conditions that
        /// serialize will write.
        /// </summary>
        public void setStartValue(Str key, IComparable value)
        {
            if (myStartValues == null)
            {
                myStartValues = new VariablesList();
            }
            myStartValues.addVariable(new Variable(key, value));
        }

        public object getStartValue(Str key)
        {
            if (myStartValues == null)
            {
                myStartValues = new VariablesList();
            }
            return myStartValues.getVariableValue(key);
        }
            
        public static LevelObject getLevelObject()
        {
            if (levelObject != null)
            {
                return levelObject;
            }

            return null;
        }
        
        /// <summary>
        /// Builds the level root as the given subclass, passing false to createObject. The root
        /// takes the shared "LevelObjects" name and becomes the static current instance.
        /// </summary>
        public static LevelObject createLevelObject(Type levelObjectType)
        {
            levelObject = BaseObject.createObject<LevelObject>(levelObjectType, false);
            levelObject.name = "LevelObjects";

            return levelObject;
        }

    }//LevelObject
}
