/*
 * Debug options window. On creation it finds each named checkbox, sets its starting state from the
 * boot manager, DebugConfig, Unity's quality and frame-rate settings or the level's spots, and
 * attaches a listener. Most listeners write the change back with DebugConfig.setBool, whose third
 * argument here is always true. The three FPS checkboxes behave as a radio group, and their
 * listeners change QualitySettings and Application.targetFrameRate directly. The spots and
 * moving-indicator toggles also act on the live level's spot renderers and tweens.
 */
using App.Collections;
using AppGlobals;
using Events;
using ni.game.based;
using ni.game.based.ui;
using ni.game.logic;
using ni.ui;
using ni.utils.debug;
using UnityEngine;

namespace EditorPanels
{
    public class DebugOptionsWindow : UIWindowBase
    {
        NICheckboxMesh myStatsCheckbox;
        /// <summary>
        /// The three FPS buttons stand for an uncapped rate (targetFrameRate -1), 30 and 60, each
        /// with vSync off.
        /// </summary>
        NICheckboxMesh myFpsBtn0;
        NICheckboxMesh myFpsBtn1;
        NICheckboxMesh myFpsBtn2;
        NICheckboxMesh mySpotsCheckbox;
        NICheckboxMesh myTutorialShowCheckbox;
        NICheckboxMesh myComicAndDialogsShowCheckbox;
        NICheckboxMesh myEnableLogsCheckbox;
        NICheckboxMesh myMovingIndicatorsCheckbox;

        protected override void onCreated()
        {
            base.onCreated();

            myStatsCheckbox = getChildByName<NICheckboxMesh>("DebugStatsCheckbox");
            if (myStatsCheckbox != null)
            {
                myStatsCheckbox.setChecked(Globals.GetBootManager().isDebugStatsShown());
                myStatsCheckbox.addListener(OnStatsCheckboxToggle);
            }

            mySpotsCheckbox = getChildByName<NICheckboxMesh>("ShowSpotsCheckbox");
            if (mySpotsCheckbox != null)
            {
                // The box starts checked when the game is paused, when "ShowSpotsInPlayMode" is
                // true (it defaults to true), or when the first level spot's renderer is enabled.
                mySpotsCheckbox.setChecked(Globals.IsPaused() ||
                                           DebugConfig.getBool("ShowSpotsInPlayMode", true) ||
                                           CheckShowSpot());
                mySpotsCheckbox.addListener(OnShowSpotsCheckboxToggle);
            }

            myTutorialShowCheckbox = getChildByName<NICheckboxMesh>("ShowTutorialsCheckbox");
            if (myTutorialShowCheckbox != null)
            {
                myTutorialShowCheckbox.setChecked(DebugConfig.getBool("AlwaysShowTutorials", false));
                myTutorialShowCheckbox.addListener(OnTutorialShowButtonToggle);
            }

            myFpsBtn0 = getChildByName<NICheckboxMesh>("FPSCheckbox0");
            // Each FPS box is checked only when vSync is 0 and the target rate matches its value.
            // With vSync on, all three start unchecked.
            myFpsBtn0.setChecked((QualitySettings.vSyncCount == 0) && (UnityEngine.Application.targetFrameRate == -1));
            // The lambdas use myFpsBtn1 and myFpsBtn2, which are assigned further down. They run
            // only on a click, by which time onCreated has assigned them.
            myFpsBtn0.addListener((NIButtonBaseMesh boton) =>
            {
                if (myFpsBtn0.isChecked())
                {
                    QualitySettings.vSyncCount = 0;
                    UnityEngine.Application.targetFrameRate = -1;
                    myFpsBtn1.setChecked(false);
                    myFpsBtn2.setChecked(false);
                }
                else
                {
                    // Clicking the active button again re-checks it, so one rate always stays
                    // selected. For example, with 30 active, clicking 30 leaves it checked;
                    // clicking 60 sets the rate to 60 and unchecks 0 and 30.
                    myFpsBtn0.setChecked(true);
                }
            });

            myFpsBtn1 = getChildByName<NICheckboxMesh>("FPSCheckbox1");
            myFpsBtn1.setChecked((QualitySettings.vSyncCount == 0) && (UnityEngine.Application.targetFrameRate == 30));
            myFpsBtn1.addListener((NIButtonBaseMesh boton) =>
            {
                if (myFpsBtn1.isChecked())
                {
                    QualitySettings.vSyncCount = 0;
                    UnityEngine.Application.targetFrameRate = 30;
                    myFpsBtn0.setChecked(false);
                    myFpsBtn2.setChecked(false);
                }
                else
                {
                    myFpsBtn1.setChecked(true);
                }
            });

            myFpsBtn2 = getChildByName<NICheckboxMesh>("FPSCheckbox2");
            myFpsBtn2.setChecked((QualitySettings.vSyncCount == 0) && (UnityEngine.Application.targetFrameRate == 60));
            myFpsBtn2.addListener((NIButtonBaseMesh boton) =>
            {
                if (myFpsBtn2.isChecked())
                {
                    QualitySettings.vSyncCount = 0;
                    UnityEngine.Application.targetFrameRate = 60;
                    myFpsBtn0.setChecked(false);
                    myFpsBtn1.setChecked(false);
                }
                else
                {
                    myFpsBtn2.setChecked(true);
                }
            });

            myComicAndDialogsShowCheckbox = getChildByName<NICheckboxMesh>("ShowComicsAndDialogsCheckbox");

            if (myComicAndDialogsShowCheckbox != null)
            {
                myComicAndDialogsShowCheckbox.setChecked(
                    DebugConfig.getBool("ShowComicsAndDialogs", true));
                myComicAndDialogsShowCheckbox.addListener(OnShowComicAndDialogsCheckboxToggle);
            }

            myEnableLogsCheckbox = getChildByName<NICheckboxMesh>("EnableLogsCheckbox");

            if (myEnableLogsCheckbox != null)
            {
                var isLogsEnabled = DebugConfig.getBool("EnableLogs", true);

                myEnableLogsCheckbox.setChecked(isLogsEnabled);
                // The stored log setting takes effect as soon as the window is created, not only
                // when the box is toggled.
                SetUnityLogEnabled(isLogsEnabled);

                myEnableLogsCheckbox.addListener((NIButtonBaseMesh boton) =>
                {
                    // This updates the captured local, which is then passed to SetUnityLogEnabled.
                    isLogsEnabled = myEnableLogsCheckbox.isChecked();
                    DebugConfig.setBool("EnableLogs", myEnableLogsCheckbox.isChecked(), true);
                    SetUnityLogEnabled(isLogsEnabled);
                });
            }

            myMovingIndicatorsCheckbox = getChildByName<NICheckboxMesh>("MovingIndicatorsCheckbox");
            if (myMovingIndicatorsCheckbox != null)
            {
                myMovingIndicatorsCheckbox.setChecked(
                    DebugConfig.getBool("EnableMovingIndicators", true));
                myMovingIndicatorsCheckbox.addListener(OnMovingIndicatorsToggle);
            }
        }

        /// <summary>
        /// Switches the Unity logger on or off as a whole, so every Debug.Log call is affected.
        /// </summary>
        public static void SetUnityLogEnabled(bool active)
        {
            UnityEngine.Debug.unityLogger.logEnabled = active;
        }

        /// <summary>
        /// Reports whether spots are shown by reading only the first level spot's MeshRenderer. It
        /// returns true when there is no EELevelObject or the level has no spots.
        /// </summary>
        bool CheckShowSpot()
        {
            var visibleSpotSatate = true;

            EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
            if (levelObject != null)
            {
                var spotObjects = levelObject.getSpots();
                if (spotObjects.Count() > 0)
                {
                    var partSpot = spotObjects.Get(0).GetComponentById<SpotReference>(SpotReference.TypeId);
                    var renderer = partSpot.Spot.GetComponent<MeshRenderer>();
                    visibleSpotSatate = renderer.enabled;
                }
            }

            return visibleSpotSatate;
        }

        void OnStatsCheckboxToggle(NIButtonBaseMesh boton)
        {
            Globals.GetBootManager().showDebugStats(myStatsCheckbox.isChecked());
        }

        /// <summary>
        /// Outside pause mode it sets the MeshRenderer of every level spot to the checkbox state
        /// and saves that state. While paused it forces the box back to checked, so spots stay
        /// shown whatever the user clicks.
        /// </summary>
        void OnShowSpotsCheckboxToggle(NIButtonBaseMesh boton)
        {
            if (!Globals.IsPaused())
            {
                EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;
                if (levelObject != null)
                {
                    var spotObjects = levelObject.getSpots();

                    for (var i = 0; i < spotObjects.Count(); i++)
                    {
                        var partSpot = spotObjects.Get(i).GetComponentById<SpotReference>(SpotReference.TypeId);
                        var renderer = partSpot.Spot.GetComponent<MeshRenderer>();
                        renderer.enabled = mySpotsCheckbox.isChecked();
                    }
                }

                DebugConfig.setBool("ShowSpotsInPlayMode", mySpotsCheckbox.isChecked(), true);
            }
            else
            {
                mySpotsCheckbox.setChecked(true);
            }
        }

        void OnTutorialShowButtonToggle(NIButtonBaseMesh boton)
        {
            DebugConfig.setBool("AlwaysShowTutorials", myTutorialShowCheckbox.isChecked(), true);
        }

        void OnShowComicAndDialogsCheckboxToggle(NIButtonBaseMesh boton)
        {
            DebugConfig.setBool("ShowComicsAndDialogs", myComicAndDialogsShowCheckbox.isChecked(), true);
        }


        /// <summary>
        /// Saves the setting, then visits every entity in each layer from 0 to
        /// GameSettings.LayersNumber() - 1. For each entity whose TweenManager component holds a
        /// tween under SystemStrings.str_indicator, that tween is added to or removed from
        /// EditorFactories.TweenManager.
        /// </summary>
        void OnMovingIndicatorsToggle(NIButtonBaseMesh boton)
        {
            bool enabled = myMovingIndicatorsCheckbox.isChecked();
            DebugConfig.setBool("EnableMovingIndicators", enabled, true);

            EELevelObject levelObject = LevelObject.getLevelObject() as EELevelObject;

            if (levelObject != null)
            {
                for (var i = 0; i < GameSettings.LayersNumber(); i++)
                {
                    var levelEntitys = levelObject.getEntities(i);

                    for (var j = 0; j < levelEntitys.Count; j++)
                    {
                        App.Caching.Entity entityObject = levelEntitys[j];

                        TweenManager droplerOperation =
                            entityObject.GetComponentById<TweenManager>(TweenManager.TypeId);

                        EditorFactories.IDisposableHandle droplerNewtonComp = null;

                        if (droplerOperation != null)
                        {
                            droplerNewtonComp = droplerOperation.GetTween(SystemStrings.str_indicator);
                        }

                        if (droplerNewtonComp != null)
                        {
                            if (enabled)
                            {
                                EditorFactories.TweenManager.AddTween(droplerNewtonComp);
                            }
                            else
                            {
                                EditorFactories.TweenManager.RemoveTween(droplerNewtonComp);
                            }
                        }
                    }
                }
            }
        }
    }
}
