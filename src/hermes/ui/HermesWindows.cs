/*
 * Two UI windows for the level screen. UIWindowPauseObject marks the game as out of level when
 * shown, fires a PauseWindowEvent(true), clears darkening on itself and its children and opens
 * behind fog. A short job after opening either closes it, if the level is already finished, or
 * turns a temporary pause into a full one. Each of its three buttons calls closeWindow, which
 * undoes the pause, restores the tutorial scripts state and fires the matching
 * PauseWindowEvent(false). UIWindowStatusPanel binds each resource variable to a text child of the
 * same name through value listeners, and steps an income progress bar from a ticker job.
 */
using ni.game.based;
using ni.game.based.ui;
using ni.game.based.text;
using ni.game.logic;
using ni.manuscript;
using ni.ui;
using ni.utils;
using ni.utils.str;
using ni.utils.calc;
using System.Collections.Generic;
using System;
using AppGlobals;
using App.Collections;
using App.Math;
using EditorFactories;

namespace hermes.ui
{
    public class UIWindowPauseObject : UIWindowBase
    {
        /// <summary>
        /// Kept as fields because showNow sets their enabled state each time the window opens; the
        /// map button needs no later access and stays local.
        /// </summary>
        private NIButtonMesh myContinueButton;
        private NIButtonMesh myReplayButton;

        protected override void onCreated()
        {
            base.onCreated();

            // Each button is optional in the loaded layout; a missing child is skipped rather than
            // wired.
            myContinueButton = getChildByName<NIButtonMesh>("ContinueButton");
            if (myContinueButton != null)
            {
                myContinueButton.addListener(delegate (NIButtonBaseMesh evt)
                {
                    closeWindow();
                });
            }
            myReplayButton = getChildByName<NIButtonMesh>("ReplayButton");
            if (myReplayButton != null)
            {
                myReplayButton.addListener(delegate (NIButtonBaseMesh evt)
                {
                    closeWindow();
                });
            }
            NIButtonMesh mapButton = getChildByName<NIButtonMesh>("MapButton");
            if (mapButton != null)
            {
                mapButton.addListener(delegate (NIButtonBaseMesh evt)
                {
                    closeWindow();
                });
            }
        }

        public override void showNow()
        {
            LevelManager.InLevel = false;

            // Fired before any visual setup, so listeners hear of the pause as soon as showing
            // starts; closeWindow fires the matching false event.
            Globals.Events.fireEvent(new PauseWindowEvent(true));

            EntityUtils.removeDarken(getEntity());
            // Text children are undarkened through their own text method, while every other child
            // has the darkening removed from its entity.
            forEachChildren<BaseObject>((BaseObject bo) =>
            {
                TextObjectTMP txtInChild = bo as TextObjectTMP;
                if (txtInChild != null)
                {
                    txtInChild.darkenText(false);
                }
                else
                {
                    EntityUtils.removeDarken(bo.getEntity());
                }
                return true;
            }, true);

            if (myContinueButton != null)
            {
                myContinueButton.setEnabled(true);
            }

            // Replay is enabled only for a level number from 1 up to LevelsNumber(): with
            // LevelsNumber() at 30, level 5 enables it while 0 or 31 disables it. Without a level
            // object the button keeps whatever state it had.
            if (myReplayButton != null)
            {
                LevelObject lvlObj = LevelObject.getLevelObject();
                if (lvlObj != null)
                {
                    int lvlNum = lvlObj.getLevelNum();
                    myReplayButton.setEnabled(lvlNum >= 1 && lvlNum <= GameSettings.LevelsNumber());
                }
            }

            // Registration as a System window and onShow happen only in the callback after the fog
            // opening, so the pause job starts once the window is open.
            Globals.Windows.openWithFog(this, () =>
            {
                Globals.Windows.addWindow(this, WindowType.System);

                onShow();
            });
        }

        protected override void onShow()
        {
            base.onShow();

            // Runs after a delay of 100. If the level is completed or all its tasks are done, the
            // pause window dismisses itself. Otherwise a temporary pause is promoted to a full
            // pause, and the Paused() check leaves an existing full pause untouched.
            Globals.PrimaryTicker.CreateJob(100, delegate ()
            {
                EELevelObject eeLevelObject = LevelObject.getLevelObject() as EELevelObject;
                if (eeLevelObject != null)
                {
                    if (eeLevelObject.isCompleted() || eeLevelObject.isAllTasksCompleted())
                    {
                        closeWindow();
                        return;
                    }
                }

                if (!GameTime.Paused() && GameTime.IsPausedTemporarily())
                {
                    GameTime.SetPaused(true);
                    GameTime.SetPausedTemporarily(false);
                }
            }, "pauseJob");
        }

        private void closeWindow()
        {
            // Inverse of the promotion in onShow: a full pause is turned back into a temporary one
            // before the window hides.
            if (GameTime.Paused())
            {
                GameTime.SetPausedTemporarily(true);
                GameTime.SetPaused(false);
            }

            hideNow();

            // Tutorial scripts get back the state kept in OptionsWindow.lastTutorialScriptsState.
            ManuscriptEngine.enableScriptsForType("tutorial", OptionsWindow.lastTutorialScriptsState);

            // The unpause event is queued on the ticker with zero delay instead of fired inline,
            // so listeners receive it from the ticker after hideNow has run.
            Globals.PrimaryTicker.CreateJob(0, delegate ()
            {
                Globals.Events.fireEvent(new PauseWindowEvent(false));
            }, "FirePauseWindowEventJob");
        }
    }

    public class UIWindowStatusPanel : UIWindowBase
    {
        private List<CalcVarBase> myVariables;
        private List<ResourceAmountUpdater> myListers = new List<ResourceAmountUpdater>();
        private TextObjectTMP myGlobalAllIncomeText;
        private ni.game.based.ui.NIProgressbar myIncomeProgressbar;
        private Job myIncomeProgressbarJob;
        private TextObjectTMP myWorkersTextObject;

        /// <summary>
        /// Mirrors one resource variable into one text object. It writes the current value on
        /// construction and rewrites it from the listener on every change.
        /// </summary>
        private class ResourceAmountUpdater
        {
            private TextObjectTMP myTextObject;
            private Str varName;
            private UIWindowStatusPanel myPanel;

            public ResourceAmountUpdater(UIWindowStatusPanel panel, CalcVarBase calcVar, TextObjectTMP textObject, SpriteObject sprite)
            {
                varName = calcVar.getName();
                myPanel = panel;
                myTextObject = textObject;
                calcVar.addValueListener(varListenerHolder);
                // The workers text is also handed to the panel so globalWorkersListenerHolder can
                // append the total. At construction globalWorkers holds whatever the panel has,
                // which stays empty until that listener first fires.
                if (varName == Str.create("workers"))
                {
                    myPanel.myWorkersTextObject = myTextObject;
                    myTextObject.setTextAsIs(StringUtils.formatAsInt(calcVar.getValue()) + myPanel.globalWorkers);
                }
                else
                {
                    myTextObject.setTextAsIs(StringUtils.formatAsInt(calcVar.getValue()));
                }
            }

            public void varListenerHolder(CalcVarBase calcVar, IComparable oldValue, IComparable newValue)
            {
                if (myTextObject != null)
                {
                    myTextObject.setTextAsIs(StringUtils.formatAsInt(newValue));
                }
            }
        }

        /// <summary>
        /// Suffix shown after the workers count. For example, a new global value of 10 with 3
        /// workers displays the formatted 3 followed by "/10".
        /// </summary>
        string globalWorkers = string.Empty;
        public void globalWorkersListenerHolder(CalcVarBase calcVar, IComparable oldValue, IComparable newValue)
        {
            globalWorkers = "/" + newValue;
            // Depends on init having met a "workers" variable, since myWorkersTextObject is
            // assigned only in that constructor path.
            myWorkersTextObject.setTextAsIs(StringUtils.formatAsInt(calcVar.getValue()) + globalWorkers);
        }

        public void init()
        {
            // The text and icon children are looked up by the variable's name and by that name
            // plus "_icon", so the layout's child names must match the resource variable names.
            myVariables = Globals.MainLogic.getVariables(SystemStrings.str_resource);
            for (int i = 0; i < myVariables.Count; i++)
            {
                myListers.Add(new ResourceAmountUpdater(this, myVariables[i], getChildByName<TextObjectTMP>(myVariables[i].getName().String), getChildByName<SpriteObject>(myVariables[i].getName().String + "_icon")));
            }
        }

        protected override void onCreated()
        {
            myGlobalAllIncomeText = getChildByName<TextObjectTMP>("global.all.income");
            myIncomeProgressbar = getChildByName<ni.game.based.ui.NIProgressbar>("incomeProgressbar");
            // The job period is one hundredth of the building income timeout, so stepping by 1 up
            // to 100 spans about one income cycle. With a timeout of 5000 the bar advances every
            // 50 and wraps to 0 once it would pass 100. It is also held at 0 while the total
            // income text reads "0".
            myIncomeProgressbarJob = Globals.PrimaryTicker.CreateJob(AppConfig.TimeoutBuildingIncome() / 100, delegate()
            {
                if (myIncomeProgressbar != null)
                {
                    float updVal = myIncomeProgressbar.getValue() + 1;
                    if (updVal > 100 || (myGlobalAllIncomeText != null && myGlobalAllIncomeText.getText() == "0"))
                    {
                        updVal = 0;
                    }

                    myIncomeProgressbar.setValue(updVal);
                }
            }, "IncomeProgressbarJob", true);
        }

        protected override void onDestroyEvent()
        {
            // The job is cancelled and the field cleared before base teardown, so the bar is not
            // stepped after destruction.
            if (myIncomeProgressbarJob != null)
            {
                Globals.PrimaryTicker.CancelJob(myIncomeProgressbarJob);
                myIncomeProgressbarJob = null;
            }

            base.onDestroyEvent();
        }
    }

}
