/*
 * Keeps the game window's resolution, position and camera layers in step with the monitor, driven
 * through the global event bus. CheckScreenChanged compares the display size and fullscreen flag
 * with the last values it saw, and fires AssetUnloadedEvent or AssetFailedEvent when they differ.
 * Both handlers call ApplyResolution, which either re-applies camera layers directly or starts a
 * coroutine that sets the resolution and later fires AssetLoadedEvent. Every handler also
 * reschedules a ticker job that recentres a windowed game on the monitor.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using App.Collections;
using AppGlobals;
using Events;
using ni.camera;
using UnityEngine;

namespace EditorFactories
{
    public class WindowController
    {
        /// <summary>
        /// Last display size and fullscreen state seen by CheckScreenChanged. They start at zero
        /// and false, so the first call fires the size event.
        /// </summary>
        private int lastSystemWidth;
        private int lastSystemHeight;
        private bool lastIsFullScreen;
        /// <summary>
        /// The pending recentring job, kept so that a newer event can cancel it before creating
        /// another.
        /// </summary>
        private Job setPositionJob;

        /// <summary>
        /// The same overloaded resolutionChanged name is bound to three event types. Loaded only
        /// refreshes the cameras; unloaded and failed re-run ApplyResolution first.
        /// </summary>
        public WindowController()
        {
            Globals.Events.registerListener<AssetLoadedEvent>(resolutionChanged, false);
            Globals.Events.registerListener<AssetUnloadedEvent>(resolutionChanged, false);
            Globals.Events.registerListener<AssetFailedEvent>(resolutionChanged, false);
        }

        private void captureScreenSizes() {
            lastSystemWidth = Display.main.systemWidth;
            lastSystemHeight = Display.main.systemHeight;
            lastIsFullScreen = Screen.fullScreen;
        }

        /// <summary>
        /// Each difference is recorded right after its event fires, so one change raises one event.
        /// Size changes and fullscreen toggles are checked separately, so both can fire in a single
        /// call.
        /// </summary>
        public void CheckScreenChanged()
        {
            var currWidth = Display.main.systemWidth;
            var currHeight = Display.main.systemHeight;

            if (currWidth != lastSystemWidth || currHeight != lastSystemHeight)
            {
                Globals.Events.fireEvent(new AssetUnloadedEvent());
                lastSystemWidth = currWidth;
                lastSystemHeight = currHeight;
            }

            var isFullScreen = Screen.fullScreen;
            if (isFullScreen != lastIsFullScreen)
            {
                Globals.Events.fireEvent(new AssetFailedEvent());
                lastIsFullScreen = isFullScreen;
            }
        }

        /// <summary>
        /// Fullscreen uses the full system size, while windowed divides each side by 1.1 and
        /// truncates. For example, 1920x1080 becomes 1745x981. The coroutine runs only when the
        /// current screen differs in width, height or mode; otherwise only the camera layers are
        /// reapplied.
        /// </summary>
        public void ApplyResolution(bool fullscreen)
        {
            int targetToSetWidth;
            if (fullscreen)
                targetToSetWidth = Display.main.systemWidth;
            else
                targetToSetWidth = (int)((float)Display.main.systemWidth / 1.1f);


            int targetToSetHeight;
            if (fullscreen)
                targetToSetHeight = Display.main.systemHeight;
            else
                targetToSetHeight = (int)((float)Display.main.systemHeight / 1.1f);


            //check if already setted
            if (Screen.height != targetToSetHeight || Screen.width != targetToSetWidth || Screen.fullScreen != fullscreen)
                Globals.GetBootManager().startCoroutine(() => _setFullScreen(targetToSetWidth, targetToSetHeight, fullscreen));
            else
                ApplyCameraLayers();
        }

        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        private static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, int flags);

        [DllImport("user32.dll", EntryPoint = "GetActiveWindow")]
        private static extern IntPtr GetActiveWindow();

        /// <summary>
        /// Cached after the first non-zero result of GetActiveWindow. While it stays zero, the
        /// lookup is retried on the next call and the move is skipped.
        /// </summary>
        private static IntPtr windowHandle = IntPtr.Zero;

        /// <summary>
        /// Passes 0 as the insert-after handle. Flags is 1 (SWP_NOSIZE) when width or height is
        /// zero, so a move-only call keeps the current size.
        /// </summary>
        public static void SetWindowPosition(int x, int y, int width = 0, int height = 0)
        {
            if (windowHandle == IntPtr.Zero)
                windowHandle = GetActiveWindow();

            if(windowHandle != IntPtr.Zero)
                SetWindowPos(windowHandle, 0, x, y, width, height, width * height == 0 ? 1 : 0);
        }
      

        /// <summary>
        /// Waits four end-of-frame points after SetResolution before announcing the change, so that
        /// listeners read the new Screen size.
        /// </summary>
        IEnumerator _setFullScreen(int targetToSetWidth, int targetToSetHeight, bool fullscreen)
        {
            Screen.SetResolution(targetToSetWidth, targetToSetHeight, fullscreen);

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            Globals.Events.fireEvent(new AssetLoadedEvent());
        }

        /// <summary>
        /// Reached after the resolution coroutine completes; does not call ApplyResolution again,
        /// which ends the chain.
        /// </summary>
        private void resolutionChanged(AssetLoadedEvent _)
        {
            ApplyCameraLayers();
            setJobPosition();
        }

        /// <summary>
        /// Reapplies the current fullscreen mode, which recomputes the target size from the new
        /// display dimensions.
        /// </summary>
        private void resolutionChanged(AssetUnloadedEvent _)
        {
            ApplyResolution(Screen.fullScreen);
            setJobPosition();
        }

        private void resolutionChanged(AssetFailedEvent _)
        {
            ApplyResolution(Screen.fullScreen);
            setJobPosition();
        }

        /// <summary>
        /// Only in windowed mode: centres the window horizontally and places it one third of the
        /// way down. For example, a 1745x981 window on 1920x1080 goes to (87, 33).
        /// </summary>
        private static void setPositionByMonitor() {
            if (!Screen.fullScreen)
                WindowController.SetWindowPosition(
                    (Display.main.systemWidth - Screen.width) / 2,
                    (Display.main.systemHeight - Screen.height) / 3
                );
        }

        /// <summary>
        /// Cancels any outstanding job before creating a new one, so a burst of events leaves only
        /// the latest job.
        /// </summary>
        void setJobPosition()
        {
            if(setPositionJob != null)
                Globals.PrimaryTicker.CancelJob(setPositionJob);
            setPositionJob = Globals.PrimaryTicker.CreateJob(200, setPositionByMonitor, "SetWindowPositionJob", false, 0);
        }
        /// <summary>
        /// Aspect adjustment runs only when the setting allows it and the game is not paused; the
        /// four layers are excluded on every call.
        /// </summary>
        public void ApplyCameraLayers()
        {
            if (GameSettings.AdjustCamera() && !Globals.IsPaused())
                CameraUtils.adjustBetween_21x9_And_4x3(Globals.MainCamera(), 5.4f);

            CameraUtils.excludeLayer(Globals.MainCamera(), "CompoundButton");
            CameraUtils.excludeLayer(Globals.MainCamera(), "SlideArea");
            CameraUtils.excludeLayer(Globals.MainCamera(), "Offscreen");
            CameraUtils.excludeLayer(Globals.MainCamera(), "Offscreen1");
        }
    }
  
}
