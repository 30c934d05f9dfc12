/*
 * Runs the in-level status bar: resource counters, the level number label, the pause button and a
 * countdown bar. initialize binds one counter per resource variable and starts a per-second job
 * that drains the time bar and starts it blinking near the end. Event listeners keep the pause
 * button and level label in step with pause, load, unload, darken and level-completed events.
 */
using System;
using System.Collections.Generic;
using AppGlobals;
using EditorFactories;
using Events;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.logic;
using ni.game.tutorial;
using ni.manuscript.expressions.functions;
using ni.ui;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;
using TweenManager = EditorFactories.TweenManager;

namespace hermes.ui
{
    public class LevelStatusPanel : UIWindowBase
    {
        /// <summary>
        /// Resource variables read on the last initialize; each one got a ResourceAmountUpdater.
        /// </summary>
        private List<CalcVarBase> myVariables;

        /// <summary>
        /// Keeps one resource's text in sync with its variable and pulses the resource icon on
        /// every change. The value shown is clamped to the range 0 to 999.
        /// </summary>
        private class ResourceAmountUpdater
        {
            private readonly TextObjectTMP myTextObject;
            private readonly Str varName;
            private readonly LevelStatusPanel myPanel;
            private readonly MeshAnimatorObject myIcon;

            public ResourceAmountUpdater(LevelStatusPanel panel, CalcVarBase calcVar, TextObjectTMP textObject, MeshAnimatorObject resIcon)
            {
                varName = calcVar.getName();
                myPanel = panel;
                myTextObject = textObject;
                myIcon = resIcon;

                calcVar.addValueListener(varListenerHolder);

                // Clamps the value for display; 1500 shows as 999 and -3 shows as 0.
                int varValue = Mathf.Clamp(TypeConvert.asInt(calcVar.getValue()), 0, 999);
                if (varName == Str.create("workers"))
                {
                    // The workers counter is handed to the panel, so globalWorkersListenerHolder
                    // can later rewrite it with the global suffix.
                    myPanel.myWorkersTextObject = myTextObject;
                    myTextObject.setTextAsIs(StringUtils.formatInt(varValue) + myPanel.globalWorkers);
                }
                else
                {
                    myTextObject.setTextAsIs(StringUtils.formatInt(varValue));
                }
            }

            public void varListenerHolder(CalcVarBase calcVar, IComparable oldValue, IComparable newValue)
            {
                if (myTextObject != null)
                {
                    int varValue = Mathf.Clamp(TypeConvert.asInt(newValue), 0, 999);
                    myTextObject.setTextAsIs(StringUtils.formatInt(varValue));
                }
                
                if (myIcon != null)
                {
                    IDisposableHandle tween;
                    // One scale tween per resource, cached in the panel by variable name and
                    // replayed on each change instead of being rebuilt.
                    if (!myPanel.myResourceTweens.ContainsKey(varName))
                    {
                        tween = TweenFactory.CreateTransformScaleTween(myIcon.transform, false);
                        myPanel.myResourceTweens.Add(varName, tween);
                    }
                    else
                    {
                        myPanel.myResourceTweens.TryGetValue(varName, out tween);
                    }
                    
                    tween.Play(true);
                    TweenManager.AddTween(tween);
                }
            }
        }

        private readonly List<ResourceAmountUpdater> myListeners = new List<ResourceAmountUpdater>();
        /// <summary>
        /// Tweens shared by all updaters, keyed by resource variable name.
        /// </summary>
        private readonly Dictionary<Str, IDisposableHandle> myResourceTweens = new Dictionary<Str, IDisposableHandle>();
        /// <summary>
        /// Suffix in the form "/" plus a value, appended to the workers count; it stays empty until
        /// globalWorkersListenerHolder runs.
        /// </summary>
        private string globalWorkers = string.Empty;
        private TextObjectTMP myWorkersTextObject;
        private NIProgressbarMesh myTimeProgressBar;
        private IDisposableHandle myTimeProgressBarBlinkingTween;
        private static readonly Str LEVEL_NUMBER = Str.create("%LEVEL_NUMBER%");
        private HermesLevel myLevel;
        private Job myTimeProgressbarUpdateJob;
        private NIButtonMesh myPauseButton;

        public LevelStatusPanel()
        {
        }

        protected override void onCreated()
        {
            base.onCreated();

            myTimeProgressBar = getChildByName<NIProgressbarMesh>("TimeProgressBar");
            clearHoverCollider();

            // Stops the countdown once a levelCompleted trigger fires, so the bar freezes at its
            // last value.
            Globals.Events.registerListener(delegate(TriggerCompletedEvent action)
            {
                if (action.TRIGGER_ACTION == "levelCompleted")
                {
                    cancelTimeProgressbarUpdateJob();
                }
            }, false);

            myPauseButton = getChildByName<NIButtonMesh>("PauseButton");
            myPauseButton.addListener(delegate(NIButtonBaseMesh btn)
            {
                // Pausing is refused during a tutorial; otherwise the button disables itself and
                // marks the game as out of level.
                if (!TutorialManager.isTutorialActive())
                {
                    myPauseButton.setEnabled(false);
                    LevelManager.InLevel = false;
                }
            });

            listenEvents(delegate(LevelLoadedEvent evt)
            {
                myPauseButton.setEnabled(true);
            });

            listenEvents(delegate(PauseWindowEvent evt)
            {
                // The pause window's open state drives both the button and LevelManager.InLevel,
                // so closing the window re-enables play.
                myPauseButton.setEnabled(!evt.isOpen);
                LevelManager.InLevel = !evt.isOpen;
            });

            listenEvents(delegate(LevelUnLoadedEvent evt)
            {
                if (myTimeProgressBarBlinkingTween != null)
                {
                    // Stops the blinking so it does not keep running after the level unloads.
                    TweenManager.RemoveTween(myTimeProgressBarBlinkingTween);
                }
            });

            listenEvents(delegate(DarkenEvent evt)
            {
                LevelObject level = LevelObject.getLevelObject();
                if (level != null)
                {
                    setLevelNumberText(level.getLevelName(), evt.isDarken);
                }
            });
        }

        /// <summary>
        /// Listener for the global workers variable: it stores the new value as the suffix and
        /// rewrites the workers text with it. myWorkersTextObject must already be set, which
        /// happens only when initialize found a variable named workers.
        /// </summary>
        public void globalWorkersListenerHolder(CalcVarBase calcVar, IComparable oldValue, IComparable newValue)
        {
            globalWorkers = "/" + newValue;

            myWorkersTextObject.setTextAsIs(calcVar.getValue() + globalWorkers);
        }

        public void cancelTimeProgressbarUpdateJob()
        {
            if (myTimeProgressbarUpdateJob != null)
            {
                Globals.SecondaryTicker.CancelJob(myTimeProgressbarUpdateJob);
            }
        }

        /// <summary>
        /// Sets up the panel for a new level. It resets the bar tint, which the blink tween may
        /// have faded, and binds a counter for each resource variable. Each counter uses child
        /// objects named after the variable, plus Icon for the icon. It sizes and fills the
        /// countdown bar, then starts the per-second update job when the current mode is flagged.
        /// </summary>
        public void initialize()
        {
            myTimeProgressBar.myMeshAnimator.RendererHolder.setHSBA(new Vector4(0f, 0f, 0f, 1f));

            myVariables = Globals.MainLogic.getVariables(SystemStrings.str_resource);

            for (int i = 0; i < myVariables.Count; ++i)
            {
                myListeners.Add(new ResourceAmountUpdater(
                    this,
                    myVariables[i],
                    getChildByName<TextObjectTMP>(myVariables[i].getName().String),
                    getChildByName<MeshAnimatorObject>(myVariables[i].getName().String + "Icon")));
            }

            myLevel = LevelObject.getLevelObject() as HermesLevel;
            if (myTimeProgressBar != null && myLevel != null)
            {
                myTimeProgressBar.setMinValue(0f);

                float levelMaxTime = myLevel.getLevelMaxTime();
                const float levelMaxTimeCoeff = 1.153846154f;
                // The bar's maximum is the level's maximum time scaled by levelMaxTimeCoeff; a
                // maximum time of 130 gives a bar maximum of about 150.
                myTimeProgressBar.setMaxValue(levelMaxTime * levelMaxTimeCoeff);
                myTimeProgressBar.setValue(myTimeProgressBar.getMaxValue(), true);
            }

            // Any previous countdown job is cancelled first, so a re-initialize does not leave two
            // jobs running.
            cancelTimeProgressbarUpdateJob();
            if (Globals.IsCurrentModeFlagged())
            {
                myTimeProgressbarUpdateJob = Globals.SecondaryTicker.CreateJob(1000, delegate
                {
                    const float levelCurrTimeCoeff = 0.95f;

                    if (myLevel != null && myTimeProgressBar != null)
                    {
                        // Remaining value is the bar maximum minus the elapsed level time; with a
                        // maximum of 150 and a level time of 141, it is 9.
                        float currValue = myTimeProgressBar.getMaxValue() - Globals.GetLevelTime();

                        float progressBarBlinkingPercent = myTimeProgressBar.getMaxValue() * 0.066666f;
                        // The threshold is the maximum times 0.066666, about 10 for a maximum of
                        // 150. At or below it the job stops ticking and the bar starts blinking.
                        if (currValue <= progressBarBlinkingPercent)
                        {
                            cancelTimeProgressbarUpdateJob();

                            if (myTimeProgressBarBlinkingTween == null)
                            {
                                // Built once and reused: a ping-pong alpha tween from 1 to 0 on
                                // the bar renderer.
                                myTimeProgressBarBlinkingTween = 
                                    new TweenSequence(
                                            TweenFactory.CreateRendererAlphaTween(myTimeProgressBar.myMeshAnimator.RendererHolder, 
                                                false, 1f, 0f, 1f, null), false)
                                        .SetPingPong(true);
                            }
                            
                            myTimeProgressBarBlinkingTween.Play(true);
                            TweenManager.AddTween(myTimeProgressBarBlinkingTween);
                        }

                        // The shown value is the remaining value times 0.95; the remaining value
                        // of 9 draws as 8.55.
                        myTimeProgressBar.setValue(currValue * levelCurrTimeCoeff, false);
                    }
                }, "TimeProgressbarUpdateJob", true);
            }
        }

        /// <summary>
        /// Writes the localized level number label. In darken mode, either requested or from the
        /// tutorial, the number is plain; otherwise it is prefixed with a rich-text color tag.
        /// </summary>
        public void setLevelNumberText(string levelNumber, bool isDarken = false)
        {
            if (isDarken || TutorialManager.isDarkenMode)
            {
                setTextAsIs("LevelNumberText", string.Format(Globals.Platform.LocalizeKey(LEVEL_NUMBER), levelNumber));
            }
            else 
            {
                setTextAsIs("LevelNumberText", string.Format(Globals.Platform.LocalizeKey(LEVEL_NUMBER), "<color=#C1E056>" + levelNumber));
            }
        }
    }
}
