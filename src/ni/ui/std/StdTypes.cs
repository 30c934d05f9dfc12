/*
 * Declares a UI control built on a Unity GameObject and RectTransform, anchored by one of sixteen
 * AlignmentStd presets.
 */
using UnityEngine;

namespace ni.ui.std
{
    public enum AlignmentStd
    {
        /// <summary>
        /// Values run row by row as 4 * vertical + horizontal, with vertical Top 0, Middle 1,
        /// Bottom 2, Stretch 3 and horizontal Left 0, Center 1, Right 2, Stretch 3; for example
        /// BottomRight = 4 * 2 + 2 = 10.
        /// </summary>
        TopLeft = 0,
        TopCenter = 1,
        TopRight = 2,
        TopStretch = 3,
        MiddleLeft = 4,
        MiddleCenter = 5,
        MiddleRight = 6,
        MiddleStretch = 7,
        BottomLeft = 8,
        BottomCenter = 9,
        BottomRight = 10,
        BottomStretch = 11,
        StretchLeft = 12,
        StretchCenter = 13,
        StretchRight = 14,
        StretchStretch = 15,
    }

    //=========================================
    //				IControlStd
    //=========================================
    public interface IControlStd
    {
        void addChild(IControlStd control);
        GameObject getGameObject();
        void setAlignment(AlignmentStd alignment);
        void setPivot(Vector2 pivot);
        void setRectTransformOffsets(Vector2 offsetMin, Vector2 offsetMax);
        void setRectTransform(Vector2 position, Vector2 size);
        RectTransform getRectTransform();
    }
}
