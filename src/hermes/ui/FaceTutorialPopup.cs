/*
 * A tooltip window whose text sits on a multi-part background that grows to fit it. onCreated
 * finds both children by name, so it must run before setText or getSize. setText then resizes the
 * background and re-centres the text, and getSize reports the resulting background size to callers
 * that place the window.
 */
using App.Math;
using ni.game.based.text;
using ni.ui;
using ni.utils.str;
using ni;
using ni.utils.math;
using UnityEngine;

namespace hermes.ui
{
    public class FaceTutorialPopup : UIWindowBase
    {
        private Multiline myMultilineBack;
        private TextObjectTMP myText;

        public FaceTutorialPopup() { }
    
        protected override void onCreated()
        {
            base.onCreated();

            myMultilineBack = this.getChildByName<Multiline>("MultilineBack");
            myText = this.getChildByName<TextObjectTMP>("Text");
        }

        public void setText(string text)
        {
            myText.setText(text, string.Empty);
            setBackSizeAndTextPosition();
        }

        public Vector2 getSize()
        {
            return new Vector2(myMultilineBack.getWindowWidth(), myMultilineBack.getWindowHeight());
        }

        private void setBackSizeAndTextPosition()
        {
            // ширина
            float addWidth = Mathf.Max(0f, myText.getTextWidth() - 1.9f);
            // Only part 2 stretches, by however much the text exceeds 1.9 wide; text 2.5 wide adds
            // 0.6, while narrower text adds 0.
            myMultilineBack.setPartWidth(2, addWidth);

            // высота
            float addHeight = Mathf.Max(0f, myText.getTextHeight() - 1.0f);
            myMultilineBack.setPartHeight(2, addHeight);

            // Applied before the window size is read below, so the indents use the new dimensions.
            myMultilineBack.applyModifications();

            float indent = myMultilineBack.getWindowWidth() / 2f;
            myText.transform.localPosition = TransformUtils.WithX(myText.transform.localPosition, indent);
            myText.TransformDataComponent.PositionX = indent;

            // The text goes half the background height down plus 0.22, near the top; a height of 2
            // gives y = -0.78.
            float yIndent = - myMultilineBack.getWindowHeight() / 2f + 0.22f;
            myText.transform.localPosition = TransformUtils.WithY(myText.transform.localPosition, yIndent);
            myText.TransformDataComponent.PositionY = yIndent;
        }
    }
}
