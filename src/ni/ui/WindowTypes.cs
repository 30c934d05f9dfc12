/*
 * Declares window-level UI contracts: a control with width, height and position getters and
 * setters plus applyModifications, a fixed z depth for level objects, the window event kinds, and
 * the window layers.
 */
namespace ni.ui
{
    //=========================================
    //				IWindowControl
    //=========================================
    public interface IWindowControl
    {
        void setWindowWidth(float width);
        void setWindowHeight(float height);
        float getWindowWidth();
        float getWindowHeight();
        void setWindowX(float x);
        void setWindowY(float y);
        float getWindowX();
        float getWindowY();
        void applyModifications();
    }

    public static class UIParameters
    {
        /// <summary>
        /// The z depth for level objects, kept in one place so all users share the value 900.
        /// </summary>
        public const float LEVEL_OBJECTS_Z = 900f;
    }

    public enum WindowEventType
    {
        BTN_CLICK = 0,
        CHECKBOX_TOGGLE = 1,
        MOUSE_UP = 2,
        MOUSE_DOWN = 3,
        MOUSE_HOVER = 4,
        MOUSE_ENTER = 5,
        MOUSE_LEAVE = 6,
        MOUSE_WHEEL = 7,
        DRAG_START = 8,
        DRAG = 9,
        DRAG_STOP = 10,
        RAYCAST_ENTER = 11,
        RAYCAST_LEAVE = 12,
    }

    public enum WindowType
    {
        Main = 0,
        HUD = 1,
        Form = 2,
        Popup = 3,
        Tooltip = 4,
        System = 5,
        SystemTop = 6,
        SystemTopNoModal = 7,
    }
}
