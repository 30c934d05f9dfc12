/*
 * Info popup for a bonus button. It passes its own background texture to initBackInfo before the
 * base initialisation, applies a title text style once the base controls exist, and lets callers
 * set the title text.
 */
using ni.ui;
using ni.utils;
using ni.utils.str;


namespace hermes.ui
{
    public class BonusButtonInfoPopup : InfoPopupBase
    {
        static readonly Str str_TitleTextStyle = Str.create("BrushtypeSemiboldBoldYellow31_OutlineDarkRed");

        private Str myBackTexture = Str.create("Textures/ui/level/messagebarbg2");

        public BonusButtonInfoPopup()
        {

        }

        protected override void createControls()
        {
            base.createControls();

            myTitleHolder.Text.setFontStyle(str_TitleTextStyle);
        }

        public override void initialize(int showTimeout, int hideTimeout, float showTweenDuration)
        {
            initBackInfo(myBackTexture);
            base.initialize(showTimeout, hideTimeout, showTweenDuration);

        }

        public void setTexts(string text)
        {
            myTitleHolder.Text.setText(text);
        }
    }
}
