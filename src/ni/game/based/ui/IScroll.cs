/*
 * Declares a scroll control whose position is read and set as a float percentage, with separate
 * switches for the wheel and for the whole control, and separate VoidCallback delegates for a
 * scroll change and for a completed change.
 */
using ni.utils.str;
using ni.game.based;
using App.Collections;

namespace ni.game.based.ui
{
    //=========================================
    //				IScroll
    //=========================================
    public interface IScroll
    {
        void setWheelEnabled(bool isEnabled);
        bool getWheelEnabled();
        void setEnabled(bool isEnabled);
        void setChangeScrollDelegate(VoidCallback changeScrollDelegate);
        void setChangeCompletedScrollDelegate(VoidCallback changeScrollDelegate);
        float getPercentage();
        void setPercentage(float percentage);
    }
}
