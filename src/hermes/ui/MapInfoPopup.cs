/*
 * An information popup for a map level. setTexts puts the level number in the title. For levels
 * the player has reached, it also shows the play count and, in flagged modes, the best time, both
 * read from the tracker under keys prefixed with the current mode. createControls builds two
 * centred text lines stacked under the title. onCreated ties whether the popup may show to the
 * tutorial variable and unhooks that listener on destruction.
 */
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.logic;
using ni.ui;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using AppGlobals;
using App.Collections;
using UnityEngine;

namespace hermes.ui
{
    public class MapInfoPopup : InfoPopupBase
    {
        public MapInfoPopup()
        {

        }

        private static readonly Str str_TitleTextStyle = Str.create("BrushtypeSemiboldBoldYellow31_OutlineDarkRed");
        private static readonly Str str_TextStyle = Str.create("BrushtypeSemiboldBoldDarkBlue27");

        private NITextContainer myPlayedTime;
        private NITextContainer myBestTime;

        private static Str LEVEL_NOT_AVAILABLE = Str.create("%LEVEL_NOT_AVAILABLE%");
        private static Str LEVEL_PLAYED_TIMES = Str.create("%LEVEL_PLAYED_TIMES%");
        private static Str best_time_with_value = Str.create("%best_time_with_value%");
        private Str myBackTexture = Str.create("Textures/ui/level/messagebarbg2");

        public void setTexts(int levelNumber)
        {
            string profileId = Globals.GetCurrentMode().String;
            myTitleHolder.Text.setText("%LEVEL_NUMBER%", levelNumber.ToString());
            // Both lines are cleared first, so a locked level shows only its title instead of text
            // left over from the previously shown level.
            myPlayedTime.Text.setText(string.Empty, string.Empty);
            myBestTime.Text.setText(string.Empty, string.Empty);

            string timeStr = Globals.Platform.LocalizeKey(LEVEL_NOT_AVAILABLE);
            // A level counts as reached when its number is at or below the first unpassed level.
            // With first unpassed level 5, levels 1 to 5 show statistics and level 6 does not.
            // Debug and cheat mode together open every level.
            if (levelNumber <= LogicHelper.getFirstNotPassedLevel() ||
                (GameSettings.DebugMode() && GameSettings.CheatMode()))
            {
                // Keys are the mode string, a fixed suffix and the level number; for level 4 the
                // count is read from the mode followed by "_PLAY_TIMES_LEVEL_4".
                int timesPlayed = Globals.Tracker.GetInt(profileId + "_PLAY_TIMES_LEVEL_" + levelNumber);
                timeStr = string.Format(Globals.Platform.LocalizeKey(LEVEL_PLAYED_TIMES), StringUtils.formatInt(timesPlayed));
                myPlayedTime.Text.setText(timeStr, string.Empty);

                if (Globals.IsCurrentModeFlagged())
                {
                    // The best time is stored in milliseconds under the mode plus
                    // "_BEST_TIME_LEVEL_" and the level number, and is converted to a time string
                    // before being inserted into the localized format.
                    string bestTimeStr = string.Format(Globals.Platform.LocalizeKey(best_time_with_value),
                        StringUtils.millisecondsToTimeString(Globals.Tracker.GetInt(profileId + "_BEST_TIME_LEVEL_" + levelNumber)));
                    myBestTime.Text.setText(bestTimeStr, string.Empty);
                }
            }
        }

        protected override void createControls()
        {
            base.createControls();

            myTitleHolder.Text.setFontStyle(str_TitleTextStyle);

            myPlayedTime = BaseObject.createObject<NITextContainer>();
            myPlayedTime.name = "myDescriptorHolder";
            myPlayedTime.HeightStep = 0.36f;
            TextObjectTMP childOjb = myPlayedTime.Text;
            childOjb.setAlignment(NITextAlignmentOptions.Center);
            childOjb.setFontStyle(str_TextStyle);
            childOjb.setTextAsIs(string.Empty);
            childOjb.drawGizmos(Color.green);
            myPlayedTime.initSize();

            myBestTime = BaseObject.createObject<NITextContainer>();
            myBestTime.name = "myBestTime";
            myBestTime.HeightStep = 0.36f;
            childOjb = myBestTime.Text;
            childOjb.setAlignment(NITextAlignmentOptions.Center);
            childOjb.setFontStyle(str_TextStyle);
            childOjb.setTextAsIs(string.Empty);
            childOjb.drawGizmos(Color.green);
            myBestTime.initSize();

            myContent.addChild(myPlayedTime);
            myContent.addChild(myBestTime);

            // Positions are set in a layout delegate of the content: the played-times line hangs
            // below the title, and the best-time line hangs below the played-times line.
            myContent.addLayoutDelegate(delegate()
            {
                Anchor.AlignCenterBottom(myPlayedTime.getAlignmentHolder(), myTitleHolder.getAlignmentHolder(), false, 0f, 0f, Anchor.TOP);
                Anchor.AlignCenterBottom(myBestTime.getAlignmentHolder(), myPlayedTime.getAlignmentHolder(), false, 0f, 0f, Anchor.TOP);
            });
        }

        protected override void onCreated()
        {
            CalcVarBase tutorialVar = Globals.MainLogic.getVariable(SystemStrings.str_IsTutorialActive);
            // The listener id is kept so the destroy handler removes exactly this listener. Any
            // tutorial value above 0 disables showing the popup, and 0 or less enables it.
            ulong tutorialVarListenerId = tutorialVar.addValueListener(delegate (CalcVarBase calcVar, System.IComparable oldValue, System.IComparable newValue)
            {
                myIsShowEnabled = TypeConvert.asFloat(newValue) <= 0;
            });
            // The handler both unhooks the tutorial listener and runs cleanUp, since the variable
            // outlives this popup.
            addDestroyHandler(new HookHandler(() =>
            {
                tutorialVar.removeValueListener(tutorialVarListenerId);
                cleanUp();
            }));

            base.onCreated();
        }

        public override void initialize(int showTimeout, int hideTimeout, float showTweenDuration)
        {
            // The background texture is set up before the base initialization receives the
            // timeouts and tween duration.
            initBackInfo(myBackTexture);

            base.initialize(showTimeout, hideTimeout, showTweenDuration);
        }
    }
}
