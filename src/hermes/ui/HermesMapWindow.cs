/*
 * Drives the level-select map. onCreated looks up child controls, builds the faith panel and three
 * popups held in static fields, lays out the screen-edge elements, and wires hover, click,
 * tutorial and window-loaded listeners. On every update the background map scrolls when the mouse
 * is outside a central still zone. setBackPosition clamps that movement to offsets that initBack
 * derives from the map size and the camera width. isMapScrollLocked is set while a bonus or
 * Olympus button is hovered and pauses scrolling, and any movement hides the level popup.
 * onChangeScreenSize repeats the layout steps and recentres the map on the level to play.
 */
using System;
using UnityEngine;

using ni;
using ni.utils.str;
using ni.ui;
using ni.ui.tooltip;
using ni.game.based;
using ni.game.based.ui;
using ni.utils.math;
using ni.animation.mesh;
using ni.game.based.text;
using ni.utils;
using ni.utils.calc;
using ni.camera;
using ni.game.logic;
using ni.serialization;

using AppGlobals;
using App.Collections;
using App.Caching;
using App.Data;
using App.Math;
using Events;
using EditorFactories;
using Entity = Events.Entity;
using TweenManager = EditorFactories.TweenManager;

namespace hermes.ui
{
    public class HermesMapWindowFabric : BaseObjectFabric<HermesMapWindow>
    {
        public HermesMapWindowFabric()
            : base(false, true)
        {
        }
    }

	public class HermesMapWindow : MapWindow
	{
        /// <summary>
        /// Background speed per world unit that the mouse lies beyond the still zone, per second of
        /// frame time.
        /// </summary>
        private const float SCROLL_MAX_SPEED 				= 1.0f; 
        /// <summary>
        /// Half-extents of the central zone where the mouse causes no scrolling; beyond ±5.4 on X
        /// or ±3.6 on Y the map moves.
        /// </summary>
        private const float SCROLL_STILL_ZONE_X 			= 5.4f; 
        private const float SCROLL_STILL_ZONE_Y 			= 3.6f; 
        /// <summary>
        /// Full background size; half of each axis bounds how far initBack lets the map shift.
        /// </summary>
        private const float BACK_MAP_SIZE_X 				= 25.6f; 
        private const float BACK_MAP_SIZE_Y 				= 20.48f; 

        /// <summary>
        /// Localization key whose text is passed to string.Format with the passed-level count as
        /// {0} and the total level count as {1}.
        /// </summary>
        private static readonly Str PASSED_LEVELS           = Str.create("%PASSED_LEVELS%");
        /// <summary>
        /// Animation resource created as the highlight under the level-to-play button.
        /// </summary>
        private static readonly Str str_highlightName       = Str.create("selectorbonusactive");

        private MeshAnimatorObject 		myBackMap;
		private TransformController     myBackMapTransformDataComponent;
        private MeshAnimatorObject 		myBorder;
        private	FaithInGodsPanel        myFaithInGodsPanel;
        private NIButtonMesh            myBonusButton0;
        private Multiline               myButtonsBack0;
        private TextObjectTMP           myInfoText;
        // Back movement
        private float                   myAvailableBackOffsetX;
        /// <summary>
        /// Both offsets are set by initBack; setBackPosition clamps X and Y to ± these values, so
        /// the map cannot shift when they are 0.
        /// </summary>
        private float                   myAvailableBackOffsetY;

		// Tooltips
		private static BonusButtonInfoPopup		myBonusButtonInfoPopup;
		/// <summary>
		/// These popups are static: the first window creates them, later windows reuse them, and
		/// each onCreated and destroy handler hides them again.
		/// </summary>
		private static BonusButtonInfoPopup		myOlympusButtonInfoPopup;
		/// <summary>
		/// Cleared while the tutorial variable is positive; it gates the bonus and Olympus popups
		/// only, not the level popup.
		/// </summary>
		private bool                            myIsBonusButtonInfoPopupShowEnabled = true;
		
        /// <summary>
        /// Last clamped background position written by setBackPosition; updateMapScroll compares
        /// against it to detect movement.
        /// </summary>
        private float                   myLastBackPositionX;
        private float                   myLastBackPositionY;
        /// <summary>
        /// True after any setBackPosition call, false once a frame passes with no change;
        /// onUpdateEvent hides the level popup while it is set.
        /// </summary>
        private bool                    isMapWasMoved;
        /// <summary>
        /// Set while a bonus or Olympus button is hovered; updateMapScroll does nothing while it is
        /// true.
        /// </summary>
        private bool                    isMapScrollLocked = false;

        protected static MapInfoPopup 	myMapInfoPopup;

		private Str myMapIconOpen 		        = Str.create("mapico0");
		private Str myMapIconLocked 	        = Str.create("mapico1");
		/// <summary>
		/// Left empty; the level-to-play button is restyled in setLevelButtonState instead.
		/// </summary>
		private Str myMapIconCurrent	        = Str.Empty;

        protected override Str mapIconOpen      { get { return myMapIconOpen; } }
        protected override Str mapIconLocked    { get { return myMapIconLocked; } }
        protected override Str mapIconCurrent   { get { return myMapIconCurrent; } }

        protected override void onCreated()
        {
            base.onCreated();
            //////////////////////////////////////////////////////////////////////////
            myBackMap                                   = getChildByName<MeshAnimatorObject>("BackMap");
            // The background moves through its transform data component, which is enabled here
            // before initBack calls setBackPosition.
            myBackMapTransformDataComponent             = myBackMap.TransformDataComponent;
            myBackMapTransformDataComponent.Enabled     = true;

            myBonusButton0                              = getChildByName<NIButtonMesh>("BonusButton0");
            myButtonsBack0                              = getChildByName<Multiline>("ButtonsBack0");
			myBorder									= getChildByName<MeshAnimatorObject>("Border");
            myInfoText                                  = getChildByName<TextObjectTMP>("InfoText");
            //////////////////////////////////////////////////////////////////////////
            myFaithInGodsPanel                      = Globals.Windows.createAsControl<FaithInGodsPanel>("LevelFaithInGodsPanel");
            myFaithInGodsPanel.loadFromFile(HermesStrings.str_LevelFaithInGodsPanelPath);
            addChild(myFaithInGodsPanel, new Vector3(0f, 0f, -0.4f), false);
            // The faith total is stored per game mode, under the current mode name plus a fixed
            // suffix.
            int faithInGods                         = Globals.Tracker.GetInt(Globals.GetCurrentMode() + "_GLOBAL_FAITH_IN_GODS");

			myFaithInGodsPanel.setFaithInGodsValue(StringUtils.formatInt(faithInGods));
            myFaithInGodsPanel.setPosition();
            setLogoPosition();
            setBonusPanelPosition();
            HermesUIHelper.setMapBottomPanelPositionAndSize(myButtonsBack0, myInfoText);
			//////////////////////////////////////////////////////////////////////////
			if (myMapInfoPopup == null)
			{
				// Created only if no earlier window made it, then registered with Globals.
				myMapInfoPopup                      = BaseObject.createObject<MapInfoPopup>();
				myMapInfoPopup.initialize(AppConfig.MapInfoPopupShowTimeout(), AppConfig.MapInfoPopupHideTimeout(), 0.25f);
				Globals.RegisterObject(myMapInfoPopup);
			}
			// Hidden at once in case a previous window left it showing.
			myMapInfoPopup.hidePopup(true);
			//////////////////////////////////////////////////////////////////////////
			if (myBonusButtonInfoPopup == null)
			{
				myBonusButtonInfoPopup              = BaseObject.createObject<BonusButtonInfoPopup>();
				myBonusButtonInfoPopup.initialize(AppConfig.MapInfoPopupShowTimeout(), AppConfig.MapInfoPopupHideTimeout(), 0.25f);
				Globals.RegisterObject(myBonusButtonInfoPopup);
			}
			myBonusButtonInfoPopup.hidePopup(true);
			//////////////////////////////////////////////////////////////////////////
			if (myOlympusButtonInfoPopup == null)
			{
				myOlympusButtonInfoPopup            = BaseObject.createObject<BonusButtonInfoPopup>();
				myOlympusButtonInfoPopup.name       = "OlympusButtonInfoPopup";
				myOlympusButtonInfoPopup.initialize(AppConfig.MapInfoPopupShowTimeout(), AppConfig.MapInfoPopupHideTimeout(), 0.25f);
				Globals.RegisterObject(myOlympusButtonInfoPopup);
			}
			myOlympusButtonInfoPopup.hidePopup(true);
			//////////////////////////////////////////////////////////////////////////
			myIsPlayButtonPressed               = false;
            //////////////////////////////////////////////////////////////////////////
            initBack();
			initBorder();
			//////////////////////////////////////////////////////////////////////////
			string text                         = Globals.Platform.LocalizeKey(PASSED_LEVELS);
			text = string.Format(text, StringUtils.formatAsInt(LogicHelper.getPassedLevelsCount()), (LogicHelper.isExtraMode() ? GameSettings.ExtraLevelsNumber() : GameSettings.LevelsNumber()).ToString());
			myInfoText.setTextAsIs(text);
			//////////////////////////////////////////////////////////////////////////
			int levelToPlay                     = LogicHelper.getLevelToPlay();
			// Must be set before the initBonusButton calls below, which compare against it.
			myFirstNotPassedLevel               = LogicHelper.getFirstNotPassedLevel();

			forEachChildren<NIButtonMesh>(delegate(BaseObject child)
			{
				if (child.name.StartsWith("PlayLevelButton"))
				{
					setLevelButtonState((NIButtonMesh)child, levelToPlay);
				}

				return true;
			}, true);
			//////////////////////////////////////////////////////////////////////////
			initBonusButton("BonusButton0", "%casket%", 11);
			initBonusButton("BonusButton1", "%forceseas%", 26);
			initBonusButton("BonusButton2", "%rageheaven%", 37);
			initBonusButton("BonusButton3", "%signet%", 46);
			//////////////////////////////////////////////////////////////////////////
			NIButtonMesh playButton             = getChildByName<NIButtonMesh>("PlayButton");
			if (playButton != null)
			{
				playButton.addListener(delegate(NIButtonBaseMesh btn)
				{
					// Guards against a second click before the level loads; lockAllButtons runs
					// before playLevel.
					if (!myIsPlayButtonPressed)
					{
						myIsPlayButtonPressed   = true;
						lockAllButtons();
						(Globals.GetBootManager() as HermesBootManager).playLevel(LogicHelper.getLevelToPlay().ToString());
					}
				});
			}
			//////////////////////////////////////////////////////////////////////////
			NIButtonMesh olympusButton          = getChildByName<NIButtonMesh>("OlympusButton");
			if (olympusButton != null)
			{
			    // && binds before ||, so the button is available in debug-plus-cheat mode, or when
			    // the first unpassed level is at least the unlock level: unlock 10 with first
			    // unpassed 10 gives true, and 9 gives false.
			    bool isOlympusAvailable         = GameSettings.DebugMode() && GameSettings.CheatMode() || !(AppConfig.OlympusAvailableFromLevel() > LogicHelper.getFirstNotPassedLevel());
			    
				olympusButton.setEnabled(isOlympusAvailable);
                olympusButton.addOnHoverEnterDelegate(delegate
                {
                    // Scrolling locks even when the popup is suppressed, so the map stays still
                    // under the hovered button.
                    isMapScrollLocked               = true;

                    if (myIsBonusButtonInfoPopupShowEnabled)
					{
                        // Availability is captured once at creation, so the popup text does not
                        // follow progress changes while this window exists.
                        myOlympusButtonInfoPopup.setTexts(isOlympusAvailable ? "%olympus%" : "%olympus_unavailable%");

	                    Vector3 pos                 = olympusButton.transform.position;
						myOlympusButtonInfoPopup.showPopup(new Vector3(pos.x, pos.y - 2.0f, pos.z));
					}
                });

                olympusButton.addOnHoverLeaveDelegate(delegate
                {
                    isMapScrollLocked               = false;
                    
                    myOlympusButtonInfoPopup.hidePopup();
                });
			}
            //////////////////////////////////////////////////////////////////////////
			listenEvents<UIWindowLoadedEvent>(delegate(UIWindowLoadedEvent evt) 
			{
				// Runs on every UIWindowLoadedEvent; each such event while canBuy holds starts
				// another tween and adds another destroy handler on the Olympus button.
				if (olympusButton != null && OlympusWindow.canBuy())
				{
				    MeshAnimator olympusMeshAnimator = olympusButton.myMeshAnimator;
                    IDisposableHandle tween         = TweenFactory.CreateMeshAnimatorTween(olympusMeshAnimator, false);
                    TweenManager.AddTween(tween);
                    olympusButton.addDestroyHandler(delegate
                    {
                        // The tween is stopped and destroyed only if the animator still exists
                        // when the button goes away.
                        if (olympusMeshAnimator.isAlive())
                        {
                            tween.Stop(false);
                            tween.destroy(false);
                        }
                    });
				}
			});
			//////////////////////////////////////////////////////////////////////////
			CalcVarBase tutorialVar             = Globals.MainLogic.getVariable(SystemStrings.str_IsTutorialActive);
            // When the tutorial turns on, all three popups hide and the bonus and Olympus popups
            // are blocked; when it turns off, they are allowed again.
            ulong tutorialVarListenerId         = tutorialVar.addValueListener(delegate (CalcVarBase calcVar, IComparable oldValue, IComparable newValue) 
            {
                float tutorV            = TypeConvert.asFloat(newValue);
                if (tutorV > 0)
                {
                    myMapInfoPopup.hidePopup(true);
					myBonusButtonInfoPopup.hidePopup(true);
					myOlympusButtonInfoPopup.hidePopup(true);
                    myIsBonusButtonInfoPopupShowEnabled = false;
                }
                else
                {
                    myIsBonusButtonInfoPopupShowEnabled = true;
                }
			});
			
            // Removes the listener so the tutorial variable stops calling into this window, and
            // hides the static popups because this window does not destroy them.
            addDestroyHandler(delegate
            {
                myMapInfoPopup.hidePopup(true);
				myBonusButtonInfoPopup.hidePopup(true);
				myOlympusButtonInfoPopup.hidePopup(true);
				tutorialVar.removeValueListener(tutorialVarListenerId);
			});
			//////////////////////////////////////////////////////////////////////////
			if (Globals.Tracker.GetString("LAST_MAP_ENTER_ACTION") != "GOTO_MAP_FROM_LOBBY")
			{
				// The sound is skipped when the map is entered from the lobby.
				Globals.Objects.TryPlaySound("map_play", false, 8, false);
			}
			//////////////////////////////////////////////////////////////////////////
		}
        
        protected override void setLevelButtonState(NIButtonMesh b, int levelToPlay)
        {
            base.setLevelButtonState(b, levelToPlay);

	        // Names are PlayLevelButton plus a number, and the prefix is 15 characters, so
	        // PlayLevelButton12 yields "12"; a non-numeric suffix leaves levelNum at 0 and the
	        // button gets no extra handling.
	        string s                        = b.name.Substring(15);

            int levelNum                    = 0;
            int.TryParse(s, out levelNum);
            
			if (levelNum > 0)
            {
                if (levelNum == levelToPlay)
                {
					// For the level to play, a clone keeps the original icon while the button
					// itself switches to mapico2, offset slightly in z. The clone mirrors every
					// state change, and with no hover collider, hovers still reach b.
					NIButtonMesh cloneButton    = BaseObject.createObject<NIButtonMesh>();
                    cloneButton.setMesh(b.getResName());
					cloneButton.clearHoverCollider();
					
                    b.setMesh(Str.create("mapico2"));
					b.addChild(cloneButton, new Vector3(0f, 0f, 0.001f), false);

					b.addOnSetStateDelegate(delegate(NIButtonStates previousState, NIButtonStates currentState)
                    {
						cloneButton.setState(currentState);
                    });

					// The highlight is built in a ticker job. It is parented to the background at
					// the button's position plus fixed offsets, so it scrolls with the map, and it
					// is scaled to 1.2.
					Globals.PrimaryTicker.CreateJob(0, delegate
                    {
						const float HIGHLIGHT_OFFSET_X      = -0.02f;
						const float HIGHLIGHT_OFFSET_Y      = -0.45f;
						Entity          entity              = new MeshAnimatorSerializer(str_highlightName, SystemStrings.str_idle0).createEntity(null);
                        MeshAnimation   animCom             = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
						MeshAnimator    animator = animCom.Animator;
						animator.myGameplayTime             = false;

						TransformController transData       = b.TransformDataComponent;
						myBackMap.addChild(animator, new Vector3(transData.PositionX + HIGHLIGHT_OFFSET_X, transData.PositionY + HIGHLIGHT_OFFSET_Y, transData.PositionZ + 0.001f), false);
	                    TransformController transformData   = entity.GetComponentById<TransformController>(TransformController.TypeId);
						transformData.SetScale(1.2f, 1.2f);
					}, "highlight button", false, 0);
                }

				b.addOnHoverEnterDelegate(delegate
				{
					// Hides first so a popup from another level does not linger; showing is
					// skipped after Play was pressed.
					myMapInfoPopup.hidePopup(true);

					if (!myIsPlayButtonPressed)
					{
						myMapInfoPopup.setTexts(levelNum);
						Vector3 pos             = b._sys_transform.position;
						myMapInfoPopup.showPopup(new Vector3(pos.x, pos.y, 100f));
					}
                });

				b.addOnHoverLeaveDelegate(delegate
				{
					myMapInfoPopup.hidePopup();
                });
            }
        }
        
	    private void initBonusButton(string buttonName, string buttonText, int showAfterLevel)
        {
            NIButtonMesh bonusButton        = getChildByName<NIButtonMesh>(buttonName);
            
            // The test is strict: with showAfterLevel 11 the popup appears only when the first
            // unpassed level is 12 or more. Otherwise the button is restyled as mapbonusbtn4 with
            // no popup. Debug mode always unlocks it.
            if (myFirstNotPassedLevel > showAfterLevel || GameSettings.DebugMode())
            {
                bonusButton.addOnHoverEnterDelegate(delegate
                {
                    if (myIsBonusButtonInfoPopupShowEnabled)
					{
						myBonusButtonInfoPopup.hidePopup(true);
						myBonusButtonInfoPopup.setTexts(buttonText);
						myBonusButtonInfoPopup.showPopup(new Vector3(bonusButton.transform.position.x - 2f, bonusButton.transform.position.y - 0.6f, bonusButton.transform.position.z));
					}
                });

                bonusButton.addOnHoverLeaveDelegate(delegate
                {
                    myBonusButtonInfoPopup.hidePopup();
                });
            }
            else
            {
                bonusButton.setMesh(Str.create("mapbonusbtn4"));
            }

            // The scroll lock applies to locked and unlocked buttons alike, added as separate
            // hover delegates.
            bonusButton.addOnHoverEnterDelegate(delegate
            {
                isMapScrollLocked           = true;
            });

            bonusButton.addOnHoverLeaveDelegate(delegate
            {
                isMapScrollLocked           = false;
            });
        }

	    /// <summary>
	    /// Pins BonusButton0 0.76 to the left of the 21:9 right edge, so an edge of 9.6 puts it at
	    /// 8.84. UseLocalSpace is turned off so the data component's PositionX is the same world X
	    /// that is set on the transform.
	    /// </summary>
	    private void setBonusPanelPosition()
	    {
		    if (myBonusButton0 != null)
		    {
				Vector3 position                = myBonusButton0.transform.position;
				float offsetX                   = -0.76f;
				myBonusButton0.transform.position = new Vector3(CameraUtils.getMaxX21x9() + offsetX, position.y, position.z);
				myBonusButton0.TransformDataComponent.UseLocalSpace = false;
				myBonusButton0.TransformDataComponent.PositionX     = CameraUtils.getMaxX21x9() + offsetX;
			}
		}

	    protected override void setLogoPosition()
	    {
		    HermesUIHelper.setLogoPosition(getLogo());
		}

	    /// <summary>
	    /// A screen size change redoes the layout; initBack also discards any scrolling and
	    /// recentres on the level to play.
	    /// </summary>
	    protected override void onChangeScreenSize(AssetLoadedEvent evt)
        {
            base.onChangeScreenSize(evt);

            myFaithInGodsPanel.setPosition();
            setBonusPanelPosition();
            HermesUIHelper.setMapBottomPanelPositionAndSize(myButtonsBack0, myInfoText);
            initBack();
			initBorder();
		}
        
        protected override void onUpdateEvent()
        {
            updateMapScroll();

            // Any movement this frame hides the level popup at once.
            if (isMapWasMoved && myMapInfoPopup.isActive())
            {
                myMapInfoPopup.hidePopup(true);
            }
        }

        /// <summary>
        /// A mouse beyond the still zone pushes the map the opposite way, faster further out.
        /// Example: mouseX 7.4 with deltaTime 0.02 gives (7.4 - 5.4) * 0.02 = 0.04, so X drops by
        /// 0.04 and the right part of the map comes into view. Nothing happens while the window
        /// can't take events or scrolling is locked.
        /// </summary>
        private void updateMapScroll()
        {
            if (!Globals.Windows.isWindowAccessibleForEvents(this) || isMapScrollLocked)
                return;

            // Mouse position in world units, so it compares directly with the still-zone
            // constants.
            Vector3 mPos                    = Globals.MainCamera().ScreenToWorldPoint(Input.mousePosition);
            float mouseX                    = mPos.x;
            float mouseY                    = mPos.y;
            float curBackPosX               = myBackMapTransformDataComponent.PositionX;
            float curBackPosY               = myBackMapTransformDataComponent.PositionY;
            float mouseScrollSpeed          = Time.deltaTime * SCROLL_MAX_SPEED;

            if (mouseX > SCROLL_STILL_ZONE_X)
            {
                float posDelta              = (mouseX - SCROLL_STILL_ZONE_X) * mouseScrollSpeed;
                curBackPosX                 -= posDelta;
            }
            else if (-SCROLL_STILL_ZONE_X > mouseX )
            {
                float posDelta              = (-mouseX - SCROLL_STILL_ZONE_X) * mouseScrollSpeed;
                curBackPosX                 += posDelta;
            }

            if (mouseY > SCROLL_STILL_ZONE_Y)
            {
                float posDelta              = (mouseY - SCROLL_STILL_ZONE_Y) * mouseScrollSpeed;
                curBackPosY                 -= posDelta;
            }
            else if (-SCROLL_STILL_ZONE_Y > mouseY)
            {
                float posDelta              = (-mouseY - SCROLL_STILL_ZONE_Y) * mouseScrollSpeed;
                curBackPosY                 += posDelta;
            }

            // setBackPosition runs only when the unclamped target differs from the stored
            // position; otherwise isMapWasMoved is cleared.
            if (curBackPosX != myLastBackPositionX || curBackPosY != myLastBackPositionY)
            {
                setBackPosition(curBackPosX, curBackPosY);
            }
            else
            {
                isMapWasMoved               = false;
            }
        }

        private void initBack()
        {
            // The allowed shift is half the map minus the visible half-width, clamped to 0 to half
            // the map. Example: half width 12.8 and camera edge 9.6 give ±3.2, and a camera wider
            // than the map gives 0.
            myAvailableBackOffsetX          = Mathf.Clamp(BACK_MAP_SIZE_X / 2f - CameraUtils.getMaxX21x9(), 0f, BACK_MAP_SIZE_X / 2f);
            myAvailableBackOffsetY          = Mathf.Clamp(BACK_MAP_SIZE_Y / 2f - CameraUtils.getMaxY(), 0f, BACK_MAP_SIZE_Y / 2f);

            int levelToPlay                 = LogicHelper.getLevelToPlay();
            NIButtonMesh playLevelButton    = getChildByName<NIButtonMesh>("PlayLevelButton" + levelToPlay);
			if (playLevelButton != null)
            {
                // Negating the button's local position centres it in view, subject to clamping.
                setBackPosition(-playLevelButton.transform.localPosition.x, -playLevelButton.transform.localPosition.y);
            }
            else
            {
                setBackPosition(0f, 0f);
            }
        }
        
        private void initBorder()
        {
			if (myBorder != null)
			{
				// Scale X is the camera edge divided by 9.6, so an edge of 9.6 gives 1 and 12.0
				// gives 1.25. It is written to both the Unity transform and the data component to
				// keep them in step.
				myBorder.transform.localScale   = TransformUtils.WithX(myBorder.transform.localScale, CameraUtils.getMaxX21x9() / 9.6f);
				myBorder.TransformDataComponent.SetScaleX(CameraUtils.getMaxX21x9() / 9.6f);
			}
		}

        private void setBackPosition(float newX, float newY)
        {
            // The single clamp point for all moves; the stored values are the clamped ones.
            newX                            = Mathf.Clamp(newX, -myAvailableBackOffsetX, myAvailableBackOffsetX);
            newY                            = Mathf.Clamp(newY, -myAvailableBackOffsetY, myAvailableBackOffsetY);

            myLastBackPositionX             = newX;
            myLastBackPositionY             = newY;

            isMapWasMoved = true;
            myBackMapTransformDataComponent.SetPositionXY(newX, newY);
        }
    }
}
