/*
 * A foldable panel that loads a window layout and turns its two flip buttons into simulated key
 * presses. Pressing X fires a Home key-down and pressing Y fires an End key-down on the global
 * event bus. Whatever listens for those keys does the flipping. This panel never touches a
 * selected object itself.
 */
using AppGlobals;
using EditorPanels;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;
using UnityEngine;

namespace App.Editor.Panels
{
    public class FlipButtonsPanel : FoldablePanel
    {
        private static readonly Str _fileName = Str.create("Data/Windows/EditorMultipleSelectedObjectsPanel");
        
        private NIButton _buttonFlipX;
        private NIButton _buttonFlipY;

        protected override void onCreated()
        {
            // componentName is not set here, so the window is created under whatever value the
            // panel already holds.
            panel = Globals.Windows.createAsControl<UIWindowBaseObject>(componentName);
            panel.loadFromFile(_fileName);

            addChild(panel);
            
            _buttonFlipX = getChildByName<NIButton>("FlipXButton");
            // The null checks let a layout that lacks either button still load; the missing button
            // simply gets no listener.
            if (_buttonFlipX != null) _buttonFlipX.addListener(FlipX);
            _buttonFlipY = getChildByName<NIButton>("FlipYButton");
            if (_buttonFlipY != null) _buttonFlipY.addListener(FlipY);
        }
        
        private static void FlipX(NIButtonBase obj)
        {
            Globals.Events.fireEvent(new KeyDownEvent(KeyCode.Home));
        }

        private static void FlipY(NIButtonBase obj)
        {
            Globals.Events.fireEvent(new KeyDownEvent(KeyCode.End));
        }
    }
}
