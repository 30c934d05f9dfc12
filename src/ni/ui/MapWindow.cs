/*
 * Base for level-select maps: setLevelButtonState gives each level button a current, open or
 * locked state from myFirstNotPassedLevel. It also shows saved stars when the current mode is
 * flagged. The first level press sets myIsPlayButtonPressed and disables every button, so only one
 * level start goes through. The icon properties return Str.Empty here, so the current icon is
 * applied only when a subclass overrides them.
 */
using App.Collections;
using AppGlobals;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.utils;
using ni.utils.str;

namespace ni.ui
{
    public class MapWindow : UIWindowBase
    {
        protected virtual Str mapIconOpen
        {
            get
            {
                return Str.Empty;
            }
        }

        protected virtual Str mapIconLocked
        {
            get
            {
                return Str.Empty;
            }
        }

        protected virtual Str mapIconCurrent
        {
            get
            {
                return Str.Empty;
            }
        }

        protected int myFirstNotPassedLevel = 0;
        protected bool myIsPlayButtonPressed = false;

        public MapWindow()
        {

        }

        protected virtual void setLevelButtonState(NIButtonMesh b, int levelToPlay)
        {
            b.setBlockRepeatedClick(true);
            // The level number is parsed from the name after its first 15 characters; shorter
            // names make Substring throw. If parsing fails, levelNum stays 0 and the button gets
            // no state and no listener.
            string name = b.name.Substring(15);
            int levelNum = 0;
            int.TryParse(name, out levelNum);
            if (levelNum > 0)
            {
                if (levelNum == levelToPlay)
                {
                    if (!Str.isNullOrEmpty(mapIconCurrent))
                    {
                        b.setMesh(mapIconCurrent);
                    }

                    if (Globals.IsCurrentModeFlagged())
                    {
                        setStars(b, levelNum);
                    }
                    else
                    {
                        hideStars(b);
                    }

                    hideLevelNumText(levelNum);
                }
                else if (levelNum <= myFirstNotPassedLevel || GameSettings.DebugMode() && GameSettings.CheatMode())
                {
                    if (Globals.IsCurrentModeFlagged())
                    {
                        setStars(b, levelNum);
                    }
                    else
                    {
                        hideStars(b);
                    }
                }
                else
                {
                    b.setMesh(mapIconLocked);
                    b.setEnabled(false);
                    hideStars(b);
                    hideLevelNumText(levelNum);
                }

                b.addListener((ni.game.based.ui.NIButtonBaseMesh btn) =>
                {
                    if (myIsPlayButtonPressed)
                    {
                        // A repeated press clears this button's BUTTON_ACTION to empty.
                        b.BUTTON_ACTION = string.Empty;
                    }
                    else
                    {
                        myIsPlayButtonPressed = true;
                        lockAllButtons();
                    }
                });
            }
        }

        private void setStars(NIButtonBaseMesh button, int levelNum)
        {
            // The star count comes from a tracker key, e.g. level 3 reads the current mode
            // followed by "_STARS_LEVEL_3", and is used as the frame of the starsIcon child.
            int stars = Globals.Tracker.GetInt(Globals.GetCurrentMode() + "_STARS_LEVEL_" + levelNum);
            var starsMC = button.getChildByName<MeshAnimatorObject>("starsIcon");
            starsMC.setFrame(stars);
        }
        
        private void hideStars(NIButtonBaseMesh button)
        {
            var starsMC = button.getChildByName<MeshAnimatorObject>("starsIcon");
            starsMC.setActive(false);
        }

        private void hideLevelNumText(int levelNum)
        {
            TextObjectTMP text = getChildByName<TextObjectTMP>("PlayLevelText" + levelNum);
            text.setActive(false);
        }

        protected void lockAllButtons()
        {
            // Visits NIButtonMesh children, disabling each one and clearing its hover delegate.
            forEachChildren<ni.game.based.ui.NIButtonMesh>((BaseObject child) =>
            {
                ni.game.based.ui.NIButtonMesh b = (ni.game.based.ui.NIButtonMesh)child;
                b.setEnabled(false);
                b.clearOnHoverEnterDelegate();
                return true;
            }, true);
        }
    }
}
