/*
 * Declares a grid layout control and the callback that fills each item view, plus numbered button
 * states. setup takes an item count and an OnProvideViewDelegate that receives each index with its
 * control; none is -1, so the real states start at 0.
 */
using ni.ui;

namespace ni.game.based.ui
{
    //=========================================
    //				IGridLayout
    //=========================================
    public interface IGridLayout : IWindowControl
    {
        void setParameters(uint columns, uint rows, float columnGap, float rowGap);
        string getGridItemTemplate();
        void setGridItemTemplate(string templatePath);
        void setup(uint count, OnProvideViewDelegate onProvideView);
        IWindowControl getVisibleItemView(int index);
    }

    public delegate void OnProvideViewDelegate(int index, IWindowControl control);

    public enum NIButtonStates
    {
        none = -1,
        up = 0,
        hover = 1,
        down = 2,
        disabled = 3,
    }
}
