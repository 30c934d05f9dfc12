/*
 * IMGUI helpers that cap each control's width at the size its style computes for the content, so
 * buttons, toggles and labels do not stretch across the layout row.
 */
using UnityEngine;

namespace ni.ui
{
    public class BaseGUIWindow : UnityEngine.MonoBehaviour
    {
        // ReSharper disable once InconsistentNaming
        public bool buttonClamped(string text, GUIStyle style) =>
            GUILayout.Button(text, style, GUILayout.MaxWidth(style.CalcSize(new GUIContent(text)).x));

        public bool toggleClamped(bool state, string text, GUIStyle style) =>
            GUILayout.Toggle(state, text, style, GUILayout.MaxWidth(style.CalcSize(new GUIContent(text)).x));

        // ReSharper disable once InconsistentNaming
        public bool toggleClamped(bool state, GUIContent content, GUIStyle style, params GUILayoutOption[] par) =>
            GUILayout.Toggle(state, content, style, GUILayout.MaxWidth(style.CalcSize(content).x));

        // ReSharper disable once InconsistentNaming
        public void labelClamped(string text, GUIStyle style) =>
            GUILayout.Label(text, style, GUILayout.MaxWidth(style.CalcSize(new GUIContent(text)).x));
    }
}
