/*
 * Event payloads for windows: one reports whether the pause window is open, and the other carries
 * a loaded window object together with the path it was loaded from.
 */
using ni.events;
using ni.game.based;
using ni.utils;
using ni.utils.str;
using UnityEngine;

namespace ni.ui
{
public class PauseWindowEvent : AbstractEvent {
    public bool isOpen;

    public PauseWindowEvent(bool isOpen) {
        this.isOpen = isOpen;
    }
}

public class UIWindowLoadedEvent : AbstractEvent {
    public Str windowPath;
    public UIWindowBaseObject windowObject;

    public UIWindowLoadedEvent(Str windowPath, UIWindowBaseObject windowObject) {
        this.windowPath = windowPath;
        this.windowObject = windowObject;
    }
}
}
