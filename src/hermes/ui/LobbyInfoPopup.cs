/*
 * A lobby info popup: a centred dark-red title on a fixed background texture, shown tilted 10
 * degrees. initialize sets the background texture and indents before the base initialization runs.
 * setTexts replaces and centres the title, then calls layout. layout computes the size with the
 * rotation zeroed and afterwards restores the tilt.
 */
using ni;
using ni.game.based.text;
using ni.ui;
using ni.utils.str;
using UnityEngine;

namespace hermes.ui
{
    public class LobbyInfoPopup : InfoPopupBase
    {
        private static readonly Str str_TitleTextStyle = Str.create("BrushtypeSemiboldNormalDarkRed32");
        private Str myBackTexture = Str.create("Textures/ui/level/messagebg1");
        
        // ============================================================================================================================================================
        // INITIALIZATION ++============================================================================================================================================

        public LobbyInfoPopup() { }

        protected override void createControls()
        {
            base.createControls();
            // myTitleHolder is used only after base.createControls, so the style is applied after
            // the base call.
            myTitleHolder.Text.setFontStyle(str_TitleTextStyle);
        }

        public override void initialize(int showTimeout, int hideTimeout, float showTweenDuration)
        {
            // The background and both indents are set before base.initialize is called.
            initBackInfo(myBackTexture);
            setHorizontalIndent(0.36f);
            setVerticalIndent(0.4f);
            base.initialize(showTimeout, hideTimeout, showTweenDuration);
        }

        public void setTexts(string text)
        {
            myTitleHolder.Text.setText(text, string.Empty);
            myTitleHolder.Text.setAlignment(NITextAlignmentOptions.Center);
            myTitleHolder.applyAlignment();

            // Re-laid out after every text change so the background size follows the new title.
            layout();
        }

        public override void layout()
        {
            transform.localRotation = Quaternion.Euler(0, 0, 0); // Для правильного расчета размера плашки
            base.layout();
            // The tilt is put back after sizing, matching the 10 degree angle used for the face
            // tutorial popup.
            transform.localRotation = Quaternion.Euler(0, 0, 10);
        }

        // INITIALIZATION --============================================================================================================================================
        // ============================================================================================================================================================
    }
}
