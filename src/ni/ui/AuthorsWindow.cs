/*
 * Credits window that counts how many numbered credit keys have a localization, fills a one-column
 * grid inside a slide area with one line per key, and runs a looping tween that moves the content.
 * The tween is stopped through a destroy handler when the window is destroyed.
 */
using EditorFactories;
using Events;
using AppGlobals;
using ni.game.based;
using ni.game.based.ui;
using ni.utils.str;
using UnityEngine;
using TweenManager = EditorFactories.TweenManager;

namespace ni.ui
{
    public class AuthorsWindow : UIWindowBase
    {
        private NISlideArea mySlider;
        private uint myItemsCount;

        /// <summary>
        /// The order matters: setup needs the slider and the item count, so both are fetched first.
        /// </summary>
        protected override void onCreated()
        {
            base.onCreated();

            mySlider = getChildByName<NISlideArea>("NISlideArea");
            myItemsCount = getItemsCount();
            setup();
        }

        public void setBackButtonAction(string action)
        {
            getChildByName<NIButtonMesh>("BackButton").BUTTON_ACTION = action;
        }

        private uint getItemsCount()
        {
            uint count = 0;
            while (true)
            {
                // A key with no translation comes back unchanged, so counting stops at the first
                // gap; if keys 1 to 3 translate and key 4 does not, the count is 3.
                if (Globals.Platform.LocalizeKey(Str.create("%CREDITS_" + (count + 1) + "%")) == "%CREDITS_" + (count + 1) + "%") break;
                count++;
            }

            return count;
        }

        private void setup()
        {
            IGridLayout grid = mySlider.getContentContainer();

            grid.setGridItemTemplate("Data/Windows/AuthorsBoxLine");
            grid.setParameters(1, 0, 0.1f, 0.1f);
            // Grid ids start at zero while credit keys start at one, hence id + 1.
            grid.setup(myItemsCount, (id, item) =>
            {
                ((BaseObject)item).setText("lineText", "%CREDITS_" + (id + 1) + "%", string.Empty);
            });
            
            IDisposableHandle tween =
                new TweenSequence(new FloatTween((float)myItemsCount * 1.2f, 0, 1, EasingFunctions.Sine, value => {
                    // The slider is checked on every update because the tween can still fire after
                    // the slider is gone.
                    if(mySlider != null && mySlider.isAlive()) mySlider.setContentPosition((float) value);
                }, false), false).SetLoop(true);

            TweenManager.AddTween(tween);

            addDestroyHandler(() => tween.destroy(false), null);
        }
    }
}
