/*
 * Base for info popups: a tiled background, a titled content area padded by indent containers, and
 * show and hide driven by a PopupTiming. initialize creates the timing and then the controls. The
 * background texture and indents must therefore be set through initBackInfo and the indent setters
 * before initialize. Layout delegates chain topLeft, the content holder and rightBottom from the
 * popup's corner, and a tail delegate sizes the background to match the popup. showPopup queues a
 * show that lays out, clamps the popup to the camera and activates it.
 */
using ni.camera;
using ni.game.based;
using ni.game.based.text;
using ni.utils.str;
using UnityEngine;

namespace ni.ui
{
    public class InfoPopupBase : NIContainer
    {
        private static readonly Str str_TitleTextStyle = Str.create("BrushtypeSemiboldBoldYellow31_OutlineDarkRed");

        private Str myBackTexture;

        protected Multiline myMultilineBack;
        private PopupTiming myPopupTiming;
        protected NIContainer myContent;
        protected NITextContainer myTitleHolder;

        private NIContainer myContentHolder;
        private NIContainer topLeft;
        private NIContainer contentMinSize;
        private NIContainer rightBottom;

        /// <summary>
        /// When false, showPopup returns at once; hidePopup still works.
        /// </summary>
        protected bool myIsShowEnabled = true;

        /// <summary>
        /// отступы внутреннего содержимого от краев
        /// </summary>
        private float myHorizontalIndent = 0.320f;
        /// <summary>
        /// Both indents are read only in createControls, so setting them after initialize does not
        /// change the built containers.
        /// </summary>
        private float myVerticalIndent = 0.280f;

        public InfoPopupBase()
            : base()
        {

        }

        /// <summary>
        /// Re-aligns the title and re-runs layout so the measured size reflects the current content
        /// before positioning.
        /// </summary>
        private void updatePopupInfo()
        {
            myTitleHolder.applyAlignment();
            layout();
        }

        virtual protected void createControls()
        {
            drawGizmos(Color.magenta);

            myMultilineBack = createObject<Multiline>();
            myMultilineBack.name = "myMultilineBack";
            myMultilineBack.setTexture(myBackTexture);
            myMultilineBack.size_x = 3;
            myMultilineBack.size_y = 3;
            myMultilineBack.myWidths = new float[] { 0.0f, 1.04f, 0.0f, 1.04f };
            myMultilineBack.myHeights = new float[] { 0.0f, 0.6f, 0.0f, 0.6f };
            myMultilineBack.myUVX = new float[] { 0.0f, 0.5f, 0.5f, 1.0f };
            myMultilineBack.myUVY = new float[] { 0.0f, 0.4285714f, 0.5714286f, 1.0f };
            myMultilineBack.buildMesh();
            myMultilineBack.applyModifications();
            addChild(myMultilineBack, Vector3.zero, true);

            topLeft = createObject<ni.ui.NIContainer>();
            topLeft.name = "topLeft";
            topLeft.setControlWidth(myHorizontalIndent);
            topLeft.setControlHeight(myVerticalIndent);
            topLeft.drawGizmos(Color.black);
            addChild(topLeft, default(Vector3), false);

            myContentHolder = createObject<ni.ui.NIContainer>();
            myContentHolder.name = "myContentHolder";
            myContentHolder.drawGizmos(Color.black);
            myContentHolder.addLayoutDelegate(() =>
                {
                    // Centers the content inside its holder on every layout.
                    Anchor.AlignCenter(myContent.getAlignmentHolder(), myContentHolder.getAlignmentHolder(), false, 0f, 0f, Anchor.CENTER);
                });
            addChild(myContentHolder, new Vector3(0.0f, 0.0f, -0.01f), false);

            rightBottom = createObject<ni.ui.NIContainer>();
            rightBottom.name = "rightBottom";
            rightBottom.setControlWidth(myHorizontalIndent);
            rightBottom.setControlHeight(myVerticalIndent);
            rightBottom.drawGizmos(Color.black);
            addChild(rightBottom, default(Vector3), false);

            contentMinSize = createObject<ni.ui.NIContainer>();
            contentMinSize.name = "contentMinSize";
            // A fixed 1.44 by 0.72 child placed in the holder next to the content.
            contentMinSize.setControlWidth(1.44f);
            contentMinSize.setControlHeight(0.72f);
            contentMinSize.drawGizmos(Color.cyan);
            myContentHolder.addChild(contentMinSize, default(Vector3), false);

            myContent = createObject<ni.ui.NIContainer>();
            myContent.name = "myContent";
            myContent.drawGizmos(Color.yellow);
            myContent.addLayoutDelegate(() =>
                {
                    // Keeps the title at the top center of the content.
                    Anchor.AlignCenterTop(myTitleHolder.getAlignmentHolder(), myContent.getAlignmentHolder(), false, 0f, 0f, Anchor.TOP);
                });
            myContentHolder.addChild(myContent, default(Vector3), false);

            myTitleHolder = createObject<ni.ui.NITextContainer>();
            myTitleHolder.name = "myTitleHolder";
            myTitleHolder.HeightStep = 0.36f;
            myTitleHolder.drawGizmos(Color.magenta);
            TextObjectTMP title = myTitleHolder.Text;
            title.setFontStyle(str_TitleTextStyle);
            title.setTextAsIs(string.Empty);
            title.drawGizmos(Color.red);
            myTitleHolder.initSize();
            myContent.addChild(myTitleHolder, default(Vector3), false);

            addLayoutDelegate(() =>
            {
                // Each container is aligned against the one before it, so the indent padding comes
                // before and after the content holder.
                Anchor.AlignTopLeft(topLeft.getAlignmentHolder(), getAlignmentHolder(), false, 0f, 0f, Anchor.TOP_LEFT);
                Anchor.AlignBottomRight(myContentHolder.getAlignmentHolder(), topLeft.getAlignmentHolder(), false, 0f, 0f, Anchor.TOP_LEFT);
                Anchor.AlignBottomRight(rightBottom.getAlignmentHolder(), myContentHolder.getAlignmentHolder(), false, 0f, 0f, Anchor.TOP_LEFT);
            });

            addTailLayoutDelegate(() =>
            {
                // Added as a tail delegate, separate from the alignment above; it gives the
                // background the same size as the popup.
                Anchor.sameSizeAs(myMultilineBack.getAlignmentHolder(), getAlignmentHolder(), false);
            });
        }

        /// <param name="showTimeout">отображение с задержкой</param>
        /// <param name="hideTimeout">скрытие с задержкой</param>
        public virtual void initialize(int showTimeout, int hideTimeout, float showTweenDuration)
        {
            // The timing must exist before any show or hide call, since those go straight to
            // myPopupTiming.
            myPopupTiming = new PopupTiming(this, showTimeout, hideTimeout, showTweenDuration);
            setCalcVars(null);
            createControls();
        }

        public void initBackInfo(Str strTexture)
        {
            myBackTexture = strTexture;
        }

        public void setHorizontalIndent(float indent)
        {
            myHorizontalIndent = indent;
        }

        public void setVerticalIndent(float indent)
        {
            myVerticalIndent = indent;
        }

        protected void cleanUp()
        {
            // Destroys the timing, then requests a forced hide.
            myPopupTiming.destroy();
            hidePopup(true);
        }

        public virtual void showNow()
        {
            setActive(true);
        }

        public virtual void hideNow()
        {
            setActive(false);
        }

        public void enablePopup(bool isEnabled)
        {
            myIsShowEnabled = isEnabled;
        }

        void _hidePopup()
        {
            hideNow();
        }

        public void hidePopup(bool forcedHide = false, int hideTimeOut = -1)
        {
            // forcedHide and hideTimeOut are passed on unchanged; the queued action is _hidePopup,
            // which calls the overridable hideNow.
            myPopupTiming.queueHidePopup(forcedHide, _hidePopup, hideTimeOut);
        }

        public void showPopup(Vector3 position = default(Vector3), int showTimeOut = -1)
        {
            if (!myIsShowEnabled)
            {
                return;
            }

            // The closure captures position and reads it when the timing runs the show, not when
            // showPopup is called.
            myPopupTiming.queueShowPopup(() =>
                {
                    updatePopupInfo();
                    float x = CameraUtils.getClampedX(position.x, myMultilineBack.getWindowWidth());
                    float y = CameraUtils.getClampedY(position.y + myMultilineBack.getWindowHeight() / 2, myMultilineBack.getWindowHeight());
                    // Example, when clamping leaves values unchanged: width 2, height 1 and
                    // position (3, 1) give y = 1.5, and the transform goes to (2, 2).
                    // TransformDataComponent then switches to world space and gets the same
                    // position.
                    transform.position = new Vector3(x - myMultilineBack.getWindowWidth() / 2, y + myMultilineBack.getWindowHeight() / 2, position.z);
					TransformDataComponent.UseLocalSpace = false;
					TransformDataComponent.SetPositionXYZ(transform.position.x, transform.position.y, transform.position.z);
                    showNow();
                }, _hidePopup, showTimeOut);
        }

        protected float clampX(float x)
        {
            // Keeps the popup center at least half its width from both screen edges; e.g. edges -5
            // and 5 with width 4 turn x 4 into 3. If the popup is wider than the screen, the left
            // bound, applied last, wins.
            float clampedX = Mathf.Min(x, CameraUtils.getRightTopPoint().x - getControlWidth() / 2);
            clampedX = Mathf.Max(clampedX, CameraUtils.getLeftTopPoint().x + getControlWidth() / 2);
            return clampedX;
        }

        protected float clampY(float y)
        {
            // Only the top edge limits y; there is no lower bound.
            float clampedY = Mathf.Min(y, CameraUtils.getRightTopPoint().y);
            return clampedY;
        }
    }
}
