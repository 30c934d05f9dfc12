/*
 * One layer of windows kept as a stack, with the last entry on top, at a base depth given by the
 * window manager that owns it. Adding or removing a window restacks the depths, and removals are
 * reported back to the manager. Event routing walks the stack from the top down, and a modal layer
 * lets no event past its top active window. Stoppable layers can have all their windows
 * deactivated and reactivated together.
 */
using System;
using ni.events;
using ni.game.based;
using ni.utils;
using App.Math;
using AppGlobals;
using UnityEngine;
using Object = System.Object;
using System.Collections.Generic;
using System.Linq;

namespace ni.ui {
    public class WindowsLayer {
        private readonly WindowManager myWindowManager;

        private List<BaseObject> myWindows = new List<BaseObject>();
        private float myZOffset;
        private bool myIsModal;
        private bool myStoppable;

        public WindowsLayer(WindowManager windowManager, float zOffset, bool isModal, bool stoppable) {
            myWindowManager = windowManager;
            myStoppable = stoppable;
            myZOffset = zOffset;
            myIsModal = isModal;
        }

        public bool isModal() {
            return myIsModal;
        }

        public void addWindow(BaseObject window) {
            // Duplicates are ignored, so a window appears once and keeps its place in the stack.
            if (myWindows.Contains(window))
                return;

            myWindows.Add(window);
            window._setWindowLayer(this);
            updateZOffsets();
        }

        public void removeWindow(BaseObject window) {
            int index = myWindows.IndexOf(window);
            if (index != -1) {
                myWindows.RemoveAt(index);
                updateZOffsets();
                
                // The manager is told only when a window was actually in this layer.
                myWindowManager.afterRemoveWindow();
            }
        }

        public BaseObject getWindowOnTop() {
            for (int i = myWindows.Count - 1; i >= 0; --i) {
                BaseObject obj = myWindows[i];
                if (obj != null && obj.isActiveDeeply())
                    return obj;
            }

            return null;
        }

        public void updateZOffsets() {
            for (int i = 0, len = myWindows.Count; i < len; i++) {
                BaseObject obj = myWindows[i];
                if (obj != null)
                    TransformUtils.SetPositionZ(obj.transform, myZOffset - (i << 1));
            }
        }

        public bool isWindowAccessibleForEvents(BaseObject obj) {
            int activeWinCount = 0;
            for (int i = myWindows.Count - 1; i >= 0; --i) {
                BaseObject curWindow = myWindows[i];
                // A window in this layer is always accessible, whatever lies above it.
                if (curWindow == obj)
                    return true;

                if (curWindow != null && curWindow.isActiveDeeply())
                    activeWinCount++;
            }

            // Reached only when obj is not in the layer; a modal layer then allows it only if no
            // window here is active.
            return !myIsModal || activeWinCount == 0;
        }

        public bool dispatchEvent(WindowEvent _event) {
            int activeWinCount = 0;

            for (int i = myWindows.Count - 1; i >= 0; --i) {
                BaseObject curWindow = myWindows[i];
                if (_event.myIsThrough) {
                    // A through event goes only to the top entry, active or not, and that window's
                    // answer is returned.
                    return curWindow.dispatchEvent(_event);
                } else {
                    bool isActiveDeeply = curWindow.isActiveDeeply();
                    if (isActiveDeeply && curWindow.dispatchEvent(_event))
                        return true;

                    // In a modal layer the first active window consumes the event even if it did
                    // not handle it.
                    if (isActiveDeeply && isModal()) {
                        return true;
                    }

                    if (isActiveDeeply)
                        activeWinCount++;
                }
            }

            return myIsModal && activeWinCount != 0;
        }

        public void removeAllWindows() {
            while (myWindows.Count > 0) {
                int i = myWindows.Count - 1;
                BaseObject window = myWindows[i];
                myWindows.RemoveAt(i);
                // Windows that Globals reports as registered leave the list without being
                // destroyed.
                if (Globals.IsRegistered(window))
                    continue;
                
                try {
                    window.destroy();
                } catch (Exception e) {
                    // A failing destroy is reported, and the loop continues with the next window.
                    Globals.Errors.registerException(e);
                }
            }

            myWindows.Clear();
        }
        
        public void removeWindowsByName(string name) {
            for (int i = myWindows.Count - 1; i >= 0; --i) {
                BaseObject window = myWindows[i];
                if (window != null && window.name == name) {
                    myWindows.Remove(window);
                    try {
                        window.destroy();
                    } catch (Exception e) {
                        Globals.Errors.registerException(e);
                    }
                }
            }
        }

        public void stopUpdatingWindows() {
            // Layers that are not stoppable keep their windows active.
            if (!myStoppable)
                return;

            for (int i = myWindows.Count - 1; i >= 0; --i) {
                BaseObject window = myWindows[i];
                if (window != null)
                    window.setActive(false);
            }
        }

        public void startUpdatingWindows() {
            if (!myStoppable)
                return;

            for (int i = myWindows.Count - 1; i >= 0; --i) {
                BaseObject window = myWindows[i];
                if (window != null)
                    window.setActive(true);
            }
        }

        public bool resetUpdatingWindowsAfterSystemRemoved() {
            for (int i = myWindows.Count - 1; i >= 0; --i) {
                BaseObject window = myWindows[i];
                if (window != null) {
                    // Only the top-most non-null window is reactivated; the result tells whether
                    // there was one.
                    window.setActive(true);
                    return true;
                }
            }

            return false;
        }
    }
}
