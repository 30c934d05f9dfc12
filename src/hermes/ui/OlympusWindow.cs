/*
 * A shop screen where the player buys the Olympus objects listed in olympusObjects with faith
 * points kept in the tracker per game mode. onCreated wires up to thirteen buttons; each takes its
 * item key from the label text it was loaded with and then shows that item's cost, and items
 * already bought are hidden at once. A purchase deducts the cost, marks the item bought and saves.
 * It then refreshes the faith panel, counter, progress bar, button states and info text, and
 * starts fireworks and timed sounds. A single hover popup, shared through a static field, shows an
 * item's title and cost styled by affordability.
 */
using ni.events;
using ni.game.based;
using ni.game.based.ui;
using ni.utils;
using ni.utils.str;
using ni.ui;
using UnityEngine;
using ni.game.based.text;
using System.Collections.Generic;
using AppGlobals;
using App.Caching;
using App.Math;
using EditorFactories;
using Events;
using Entity = Events.Entity;
using TweenManager = EditorFactories.TweenManager;

namespace hermes.ui
{
    //---------------------------------------------------------------------------------------------------------------------------------------
    public class OlympusWindowFabric : ni.game.based.BaseObjectFabric<OlympusWindow>
    {
        public OlympusWindowFabric():
            base(false, true)
        {
        }
    }

    public class OlympusWindow : UIWindowBase
    {
        FaithInGodsPanel myFaithInGodsPanel;
        Multiline myButtonsBack0;
        TextObjectTMP myInfoText;

        /// <summary>
        /// Static, so one popup serves every OlympusWindow instance. It is created on the first
        /// onCreated and is only hidden, not destroyed, when a window goes away.
        /// </summary>
        private static OlympusButtonInfoPopup myOlympusButtonInfoPopup;

        /// <summary>
        /// Maps each item key to its faith cost from AppConfig. Keys are matched against button
        /// labels, and getItemCost returns 0 for any label not listed. It holds twelve entries.
        /// </summary>
        private static readonly Dictionary<Str, int> olympusObjects = new Dictionary<Str, int>()
        {
            {Str.create("rising_stairs"), AppConfig.RisingStairs()},
            {Str.create("temple_zeus"), AppConfig.TempleZeus()},
            {Str.create("protective_column1"), AppConfig.ProtectiveColumn1()},
            {Str.create("protective_column2"), AppConfig.ProtectiveColumn2()},
            {Str.create("heras_garden"), AppConfig.HerasGarden()},
            {Str.create("place_audience"), AppConfig.PlaceAudience()},
            {Str.create("living_area"), AppConfig.LivingArea()},
            {Str.create("idol_zeus"), AppConfig.IdolZeus()},
            {Str.create("idol_power"), AppConfig.IdolPower()},
            {Str.create("stage_fame"), AppConfig.StageFame()},
            {Str.create("book_ancestors"), AppConfig.BookAncestors()},
            {Str.create("fire_eternity"), AppConfig.FireEternity()},
        };

        protected override void onCreated()
        {
            base.onCreated();

            myButtonsBack0 = getChildByName<Multiline>("ButtonsBack0");
            myInfoText = getChildByName<TextObjectTMP>("InfoText");
            myOpenItemsCountText = getChildByName<TextObjectTMP>("OpenItemsCountText");
            myOpenItemsProgressbar = getChildByName<Multiline>("olympusprogressbar");

            myFaithInGodsPanel = Globals.Windows.createAsControl<FaithInGodsPanel>("LevelFaithInGodsPanel");
            myFaithInGodsPanel.loadFromFile(HermesStrings.str_LevelFaithInGodsPanelPath);
            addChild(myFaithInGodsPanel, new Vector3(0, 0, -1.5f));

            // Faith is read under the current mode plus "_GLOBAL_FAITH_IN_GODS", the same key that
            // buyItem writes and that the hover popup and canBuy read.
            int currentFaithInGods = Globals.Tracker.GetInt(Globals.GetCurrentMode() + "_GLOBAL_FAITH_IN_GODS");
            myFaithInGodsPanel.setFaithInGodsValue(StringUtils.formatInt(currentFaithInGods));
            myFaithInGodsPanel.setPosition();

            setLogoPosition();

            HermesUIHelper.setMapBottomPanelPositionAndSize(myButtonsBack0, myInfoText);

            // Arrays cover button slots 0 to 12; slots whose button is missing stay null and are
            // skipped by updateButtonsStates.
            myItemNames = new Str[13];
            myBuyButtons = new NIButtonMesh[13];
            for (int i = 0; i < 13; i++)
            {
                NIButtonMesh button = getChildByName<NIButtonMesh>("olympusbtn" + i);
                if (button != null)
                {
                    myBuyButtons[i] = button;
                    TextObjectTMP textOnButton = button.getChildByName<TextObjectTMP>("ButtonText");
                    // The label's loaded text is the item key. It is read before being overwritten
                    // with the cost, so each button text in the layout has to be an olympusObjects
                    // key.
                    Str itemName = Str.create(textOnButton.getText());
                    myItemNames[i] = itemName;
                    textOnButton.setTextAsIs(StringUtils.formatAsInt(getItemCost(itemName)));

                    // Per-iteration copy of i: the for variable is shared across iterations, so a
                    // closure over it would see 13 once the loop ends.
                    int index = i;
                    button.addListener(delegate (NIButtonBaseMesh btn)
                    {
                        // -- item bought handler
                        buyItem(itemName);
                        myOlympusButtonInfoPopup.hidePopup(true);

                        MeshAnimatorObject itmObj = getChildByName<MeshAnimatorObject>("olumpusmarketitm" + index);
                        // The item model and the button both shrink and fade through scale-alpha
                        // tweens registered under "remove" on their entities. The label is hidden
                        // immediately so it does not linger during the fade.
                        IDisposableHandle itemTween = TweenFactory.CreateEntityScaleAlphaTween((Entity)itmObj.getEntity(), false);
                        TweenManager.AddTween(itemTween);
                        EntityUtils.addTweenToTweenComponent(itmObj.getEntity(), Str.create("remove"), itemTween, false);

                        textOnButton.setActive(false);

                        IDisposableHandle buttonTween = TweenFactory.CreateEntityScaleAlphaTween((Entity)button.getEntity(), false);
                        TweenManager.AddTween(buttonTween);
                        EntityUtils.addTweenToTweenComponent(button.getEntity(), Str.create("remove"), buttonTween, false);

                        // The button is deactivated only when its tween completes, and only if it
                        // is still alive at that point.
                        buttonTween.SetCompletedCallback(delegate ()
                        {
                            if (button != null && button.isAlive())
                            {
                                button.setActive(false);
                            }
                        });
                    });

                    button.addOnHoverEnterDelegate(delegate ()
                    {
                        myOlympusButtonInfoPopup.hidePopup(true);
                        myOlympusButtonInfoPopup.setTexts(itemName.String, getItemCost(itemName));
                        Vector3 pos = button._sys_transform.position;
                        // Hiding first resets a popup still showing for another button; the popup
                        // is then placed 0.4 above the button at depth 100.
                        myOlympusButtonInfoPopup.showPopup(new Vector3(pos.x, pos.y + 0.4f, 100));
                    });

                    button.addOnHoverLeaveDelegate(delegate ()
                    {
                        myOlympusButtonInfoPopup.hidePopup(false);
                    });

                    // Items already bought are hidden without tweens and counted, which sets the
                    // starting myBoughtItemsCount for the counter and the progress bar.
                    if (isItemBought(itemName))
                    {
                        MeshAnimatorObject itm = getChildByName<MeshAnimatorObject>("olumpusmarketitm" + i);
                        itm.setActive(false);
                        button.setActive(false);
                        ++myBoughtItemsCount;
                    }
                }
            }

            // Created and registered only once; later windows reuse it and just hide it.
            if (myOlympusButtonInfoPopup == null)
            {
                myOlympusButtonInfoPopup = BaseObject.createObject<OlympusButtonInfoPopup>();
                myOlympusButtonInfoPopup.initialize(AppConfig.MapInfoPopupShowTimeout(), AppConfig.MapInfoPopupHideTimeout(), 0.25f);
                Globals.RegisterObject(myOlympusButtonInfoPopup);
            }
            myOlympusButtonInfoPopup.hidePopup(true);

            // On destruction the shared popup is hidden so it does not stay on screen after the
            // window, and fireworks started by a purchase are stopped.
            addDestroyHandler(new HookHandler(() =>
            {
                myOlympusButtonInfoPopup.hidePopup(true);

                HermesBootManager.stopAndHideFireworks();
            }));

            // Initial refresh once buttons and the bought count are known; the progress bar is set
            // directly rather than through its tween.
            updateButtonsStates();
            updateOpenItemsCounter();
            updateInfoText();
            updateOpenItemsProgressbar(false);
        }

        protected override void setLogoPosition()
        {
            HermesUIHelper.setLogoPosition(getLogo());
        }

        protected override void onChangeScreenSize(AssetLoadedEvent evt)
        {
            base.onChangeScreenSize(evt);

            myFaithInGodsPanel.setPosition();
        }
        
        /// <summary>
        /// Bought flags are stored per mode under the mode, the item key and "_BOUGHT", defaulting
        /// to false.
        /// </summary>
        private static bool isItemBought(Str itemName)
        {
            return Globals.Tracker.GetBool(Globals.GetCurrentMode() + itemName.String + "_BOUGHT", false);
        }

        void buyItem(Str itemName)
        {
            // The new balance is the stored faith minus the cost; with 500 faith and a cost of
            // 200, 300 is stored. Affordability is not checked here but through the enabled state
            // set by updateButtonsStates.
            int currentFaithInGods = Globals.Tracker.GetInt(Globals.GetCurrentMode() + "_GLOBAL_FAITH_IN_GODS");
            int newFaithInGods = currentFaithInGods - getItemCost(itemName);
            Globals.Tracker.SetBool(Globals.GetCurrentMode() + itemName.String + "_BOUGHT", true);
            Globals.Tracker.SetInt(Globals.GetCurrentMode() + "_GLOBAL_FAITH_IN_GODS", newFaithInGods);
            // Saved right after both writes, so the bought flag and the deduction are stored
            // together.
            Globals.Tracker.Save(false);

            myFaithInGodsPanel.setFaithInGodsValue(StringUtils.formatInt(newFaithInGods));

            ++myBoughtItemsCount;
            updateOpenItemsCounter();
            updateOpenItemsProgressbar();
            updateButtonsStates();
            updateInfoText();

            HermesBootManager.startFireworks(false);
            playFireworksSound(0);
        }

        public void playFireworksSound(int delay)
        {
            // Schedules four sounds at delay, delay+1500, delay+2250 and delay+2500. Each call
            // also adds a destroy handler that cancels its own four jobs, so none plays after the
            // window is gone.
            Job fireworksSoundJob1 = Globals.PrimaryTicker.CreateJob(delay, delegate ()
            {
                Globals.Objects.PlaySound("Fireworks 1");
            }, "FireLaunch");

            Job fireworksSoundJob2 = Globals.PrimaryTicker.CreateJob(delay + 1500, delegate ()
            {
                Globals.Objects.PlaySound("Fireworks 2");
            }, "FireBoom1");

            Job fireworksSoundJob3 = Globals.PrimaryTicker.CreateJob(delay + 2250, delegate ()
            {
                Globals.Objects.PlaySound("Fireworks 2");
            }, "FireBoom2");

            Job fireworksSoundJob4 = Globals.PrimaryTicker.CreateJob(delay + 2500, delegate ()
            {
                Globals.Objects.PlaySound("Fireworks 3");
            }, "FireAfter");

            addDestroyHandler(new HookHandler(() =>
            {
                Globals.PrimaryTicker.CancelJob(fireworksSoundJob1);
                Globals.PrimaryTicker.CancelJob(fireworksSoundJob2);
                Globals.PrimaryTicker.CancelJob(fireworksSoundJob3);
                Globals.PrimaryTicker.CancelJob(fireworksSoundJob4);
            }));
        }

        void updateButtonsStates()
        {
            int currentFaithInGods = Globals.Tracker.GetInt(Globals.GetCurrentMode() + "_GLOBAL_FAITH_IN_GODS");
            for (int i = 0; i < 13; i++)
            {
                Str itemName = myItemNames[i];
                NIButtonMesh button = myBuyButtons[i];
                if (button != null && !Str.isNullOrEmpty(itemName))
                {
                    // A button is enabled only when its item is not bought and faith covers the
                    // cost. With a cost of 200, 150 faith disables it and 200 enables it.
                    button.setEnabled(!isItemBought(itemName) && !(currentFaithInGods < getItemCost(itemName)));
                }
            }
        }

        /// <summary>
        /// Static, so callers can ask without a window instance; it uses only the dictionary and
        /// the tracker. It returns true at the first unbought item the current faith can pay for,
        /// and false if there is none.
        /// </summary>
        public static bool canBuy()
        {
            int currentFaithInGods = Globals.Tracker.GetInt(Globals.GetCurrentMode() + "_GLOBAL_FAITH_IN_GODS");
            foreach (KeyValuePair<Str, int> item in olympusObjects)
            {
                if (!isItemBought(item.Key))
                {
                    if (currentFaithInGods >= item.Value)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        void updateOpenItemsCounter()
        {
            // The counter text is the localized %open_items% format with the bought count
            // inserted.
            myOpenItemsCountText.setText(string.Format(Globals.Platform.Localize("%open_items%"), myBoughtItemsCount.ToString()), string.Empty);
        }

        void updateInfoText()
        {
            // Twelve equals the number of olympusObjects entries. Below that, the text loaded with
            // the layout is left unchanged.
            if (myBoughtItemsCount >= 12)
            {
                myInfoText.setText("%all_objects_bought%", string.Empty);
            }
        }

        TextObjectTMP myOpenItemsCountText;
        Multiline myOpenItemsProgressbar;
        Str[] myItemNames;
        private NIButtonMesh[] myBuyButtons;
        private int myBoughtItemsCount = 0;

        IDisposableHandle myOpenItemsProgressbarTween;
        void updateOpenItemsProgressbar(bool useTween = true)
        {
            // The width of part 2 grows by a fixed step per bought item, so 3 items give 3 ×
            // 0.46416667 ≈ 1.3925 when set directly. With no items the bar is hidden entirely.
            if (myBoughtItemsCount > 0)
            {
                myOpenItemsProgressbar.setActive(true);
                if (useTween)
                {
                    // The tween is built once and replayed. Its callback reads myBoughtItemsCount
                    // on every update, so each replay starts from the width of one item fewer plus
                    // the tween's current value.
                    if (myOpenItemsProgressbarTween == null)
                    {
                        myOpenItemsProgressbarTween = new FloatTween(0.75f, 0, 0.46416667f,
                        BackEasing.EaseInBack,
                        value =>
                        {
                            float currValue = (float)value;
                            myOpenItemsProgressbar.setPartWidth(2, 0.46416667f * (myBoughtItemsCount - 1) + currValue);
                            myOpenItemsProgressbar.applyModifications();
                        }, false);
                        EntityUtils.addTweenToTweenComponent(getEntity(), Str.create("OlympusProgressbarTween"), myOpenItemsProgressbarTween, false);
                    }
                    myOpenItemsProgressbarTween.Play(true);
                    TweenManager.AddTween(myOpenItemsProgressbarTween);
                }
                else
                {
                    myOpenItemsProgressbar.setPartWidth(2, 0.46416667f * myBoughtItemsCount);
                    myOpenItemsProgressbar.applyModifications();
                }
            }
            else
            {
                myOpenItemsProgressbar.setActive(false);
            }
        }

        /// <summary>
        /// Keys not in olympusObjects cost 0.
        /// </summary>
        private static int getItemCost(Str itemName)
        {
            if (olympusObjects.ContainsKey(itemName))
            {
                return olympusObjects[itemName];
            }
            return 0;
        }


    }

    public class OlympusButtonInfoPopup : InfoPopupBase
    {
        private static readonly Str str_TitleTextStyle = Str.create("BrushtypeSemiboldBoldYellow31_OutlineDarkRed");
        private static readonly Str str_TextStyle1 = Str.create("BrushtypeSemiboldBoldDarkBlue27");
        private static readonly Str str_TextStyle2 = Str.create("BrushtypeSemiboldNormalGreen32_OutlineDarkBrown");
        private static readonly Str str_TextStyle3 = Str.create("BrushtypeSemiboldNormalRed32_OutlineRed");

        private Str myBackTexture = Str.create("Textures/ui/level/messagebarbg2");

        public OlympusButtonInfoPopup()
        {
        }

        private ni.ui.controls.FormattedLine myCostInfoLine;

        public void setTexts(string itemName, int itemCost)
        {
            // The item key wrapped in percent signs forms the title's localization key.
            myTitleHolder.Text.setText("%" + itemName + "%", string.Empty);
            // Cleared first because the shared popup is refilled on every hover.
            myCostInfoLine.clear();
            myCostInfoLine.addText(Globals.Platform.Localize("%RESOURCES_REQUIRED%"), str_TextStyle1);
            myCostInfoLine.addIcon(Str.create("faithingodsicon"));
            int currentFaithInGods = Globals.Tracker.GetInt(Globals.GetCurrentMode() + "_GLOBAL_FAITH_IN_GODS");
            // The cost uses str_TextStyle2 when the current faith covers it and str_TextStyle3
            // otherwise. For example, 100 faith against a cost of 120 selects str_TextStyle3.
            myCostInfoLine.addText(StringUtils.formatInt(itemCost), (currentFaithInGods >= itemCost) ? str_TextStyle2 : str_TextStyle3);
        }

        protected override void createControls()
        {
            base.createControls();

            myTitleHolder.Text.setFontStyle(str_TitleTextStyle);

            myCostInfoLine = BaseObject.createObject<ni.ui.controls.FormattedLine>();
            myCostInfoLine.name = "CostInfoLine";
            myCostInfoLine.drawGizmos(Color.green);
            myContent.addChild(myCostInfoLine);

            myContent.addLayoutDelegate(delegate ()
            {
                // The cost line is placed directly under the title.
                Anchor.AlignCenterBottom(myCostInfoLine.getAlignmentHolder(), myTitleHolder.getAlignmentHolder(), false, 0f, 0f, Anchor.TOP);
            });
        }

        protected override void onCreated()
        {
            // cleanUp is registered as the destroy action before base creation runs.
            addDestroyHandler(new HookHandler(() =>
            {
                cleanUp();
            }));

            base.onCreated();
        }

        public override void initialize(int showTimeout, int hideTimeout, float showTweenDuration)
        {
            initBackInfo(myBackTexture);

            base.initialize(showTimeout, hideTimeout, showTweenDuration);
        }
    }

}
