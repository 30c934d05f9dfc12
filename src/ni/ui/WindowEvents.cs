/*
 * Input and window event types. WindowEvent pairs a target and an event type with a dispatcher
 * callback and a through flag. It can only be built by its static helpers, which fire it on the
 * global event router. Listeners registered through listen receive it and may call dispatch to run
 * the callback.
 */
using ni.events;
using ni.game.based;
using ni.utils;
using AppGlobals;
using UnityEngine;

namespace ni.ui {
    public class MouseClickEvent : AbstractEvent {
        public bool isLeftButtonClick;
        
        public MouseClickEvent(bool isLeftBtnClick) {
            isLeftButtonClick = isLeftBtnClick;
        }
    }
    
    public class KeyDownEvent : AbstractEvent {
        public KeyCode myKeyCode;
        
        public KeyDownEvent(KeyCode keyCode) {
            myKeyCode = keyCode;
        }
    }
    
    public class KeyUpEvent : AbstractEvent {
        public KeyCode myKeyCode;
        
        public KeyUpEvent(KeyCode keyCode) {
            myKeyCode = keyCode;
        }
    }

    public class WindowEvent : AbstractEvent {
        /// <summary>
        /// Taken from Globals.Events once, when the class is first initialized.
        /// </summary>
        private static readonly EventRouter staticEventRouter = Globals.Events;

        public delegate void Dispatcher();
       
        private readonly WindowEventType EventType;
        private readonly Dispatcher myDispatcher;
        public readonly object Target;
        /// <summary>
        /// When set, a windows layer passes the event straight to its top window instead of
        /// searching the active ones.
        /// </summary>
        public readonly bool myIsThrough;

        private WindowEvent(object target, WindowEventType eventType, Dispatcher dispatcher, bool isThrough = false) {
            Target = target;
            EventType = eventType;
            this.myDispatcher = dispatcher;
            this.myIsThrough = isThrough;
        }

        public void dispatch() {
            myDispatcher();
        }

        public static void listen(EventCallback<WindowEvent> callback) {
            staticEventRouter.registerListener(callback);
        }

        public static void btnClick(BaseObject target, Dispatcher dispatcher) {
            staticEventRouter.fireEvent(new WindowEvent(target, WindowEventType.BTN_CLICK, dispatcher));
        }

        public static void fireEvent(BaseObject target, WindowEventType eventType, Dispatcher dispatcher,
            bool isThrough = false) {
            staticEventRouter.fireEvent(new WindowEvent(target, eventType, dispatcher, isThrough));
        }

        public override string ToString() {
            // Formats as the target, then " - ", then the event type.
            return string.Empty + Target + " - " + EventType;
        }
    }
}
