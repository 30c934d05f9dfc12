/*
 * Shared behaviour for clickable controls. It covers the state machine (up, hover, down,
 * disabled), mouse and keyboard input, click listeners, and saving and loading. A click needs a
 * mouse-down and a mouse-up that both land on this object's collider as the topmost hit, or a
 * press of the assigned key. Each click is scheduled as a delayed ticker job. Any pending job is
 * cancelled first, so clicks that arrive within the delay collapse into the last one. When the job
 * runs, it raises the window click event, then calls onBeforeClick, the listeners and the action
 * events in a fixed order.
 */
using UnityEngine;
using ni.serialization;
using ni.ui;
using ni.game.gameresources.events;
using AppGlobals;

namespace ni.game.based.ui {
    public class NIButtonBase : NIContainer {
        /// <summary>
        /// A multicast delegate. addListener and removeListener combine and remove handlers, and
        /// removeAllListeners drops all of them.
        /// </summary>
        private onButtonPressed myActionDelegate;
        /// <summary>
        /// The pending click job, if any. It is cancelled when a new click arrives and when the
        /// object is destroyed.
        /// </summary>
        private Job myButtonPressedJob;

        public void addListener(onButtonPressed handler) {
            myActionDelegate += handler;
        }

        public void removeListener(onButtonPressed handler) {
            myActionDelegate -= handler;
        }

        public void removeAllListeners() {
            myActionDelegate = null;
        }

        [SerializeField]
        private NIButtonStates myCurrentState = NIButtonStates.none;
        public string BUTTON_ACTION = string.Empty;
        protected string myHoverSound;
        protected string myClickSound;

        public bool myBlockRepeatedClick;
        public KeyCode myKeyCode;
        public int myTimeBetweenClicksInMilliseconds;

        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);
            serializer.add("buttonAction", BUTTON_ACTION);

            if (!string.IsNullOrEmpty(myHoverSound)) {
                serializer.add("hoverSound", myHoverSound);
            }
            if (!string.IsNullOrEmpty(myClickSound)) {
                serializer.add("clickSound", myClickSound);
            }

            if (myBlockRepeatedClick)
                serializer.add("myBlockRepeatedClick", myBlockRepeatedClick);
            // The key is saved only when one is set, so a value of 0 means no key.
            if ((int)(myKeyCode) > 0)
                serializer.add("myKeyCode", SerializerHelper.stringFromKeyCode(myKeyCode));

            // Do not save myTimeBetweenClicksInMilliseconds on purpose
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate) {
            base._unSerializeImpl(serializer, false);
            BUTTON_ACTION = serializer.getString("buttonAction", string.Empty);
            myHoverSound = serializer.getString("hoverSound", string.Empty);
            myClickSound = serializer.getString("clickSound", string.Empty);

            myBlockRepeatedClick = serializer.getBool("myBlockRepeatedClick", false);
            myKeyCode = SerializerHelper.keyCodeFromString(serializer.getString("myKeyCode", string.Empty));

            if (callOnCreate)
                onCreated();

            // Cancels a click job that is still pending when the object is destroyed.
            addDestroyHandler(() => {
                if (myButtonPressedJob != null)
                    Globals.PrimaryTicker.CancelJob(myButtonPressedJob);
            }, null);
        }

        private bool myEnabled = true;

        public void setEnabled(bool isEnabled) {
            // When the flag changes, the state switches between up and disabled. The second check
            // forces disabled even when the flag was already false but some other state had been
            // set. The collider is switched on every call, so a disabled button gets no mouse
            // input.
            if (myEnabled != isEnabled) {
                myEnabled = isEnabled;
                setState(isEnabled ? NIButtonStates.up : NIButtonStates.disabled);
            }
            if (!myEnabled && getCurrentState() != NIButtonStates.disabled) {
                setState(NIButtonStates.disabled);
            }
            setColliderEnabled(myEnabled);
        }

        public bool isEnabled() {
            return myEnabled;
        }

        public NIButtonStates getCurrentState() {
            return myCurrentState;
        }

        public bool isHovered() {
            return myCurrentState == NIButtonStates.hover;
        }

        public bool isPressed() {
            return myCurrentState == NIButtonStates.down;
        }

        protected virtual void onSetState(NIButtonStates previousState, NIButtonStates currentState) {
        }

        protected virtual void onBeforeClick() {
        }

        protected void setState(NIButtonStates state) {
            // onSetState fires only on a real change, so setting the same state twice does not
            // call subclasses again.
            if (myCurrentState != state) {
                NIButtonStates oldState = myCurrentState;
                myCurrentState = state;
                onSetState(oldState, myCurrentState);
            }
        }

        public void setBlockRepeatedClick(bool blockRepeatedClick) {
            myBlockRepeatedClick = blockRepeatedClick;
        }

        public void setTimeBetweenClicks(int timeInMilliseconds) {
            myTimeBetweenClicksInMilliseconds = timeInMilliseconds;
        }

        public void addKeyCode(KeyCode keyCode) {
            myKeyCode = keyCode;
        }

        private void processKeyboard() {
            // Skipped while disabled or when no key is assigned, since a key code of 0 means no
            // key.
            if (!myEnabled || (int)myKeyCode == 0)
                return;

            if (Globals.Windows.isKeyPressed(myKeyCode)) {
                // With blocking on, the button disables itself at once. Later frames return early,
                // so holding or repeating the key queues no more clicks.
                if (myBlockRepeatedClick) {
                    setEnabled(false);
                }
                createClickJob();
            }
        }

        protected override void onUpdateEvent() {
            // The keyboard is checked before the base update runs.
            processKeyboard();
            base.onUpdateEvent();
        }

        private bool myWasDown;

        protected override void onMouseUp(bool isRButton = false) {
            if (isRButton)
                return;

            // The down flag is read and cleared before the early return. A release that misses the
            // button still cancels the pending press.
            bool wasDown = myWasDown;
            myWasDown = false;
            if (!myEnabled || Globals.Windows.getTopCollision().collider != getCollider()) {
                return;
            }

            // A click is created only if the matching mouse-down landed on this button. Either way
            // the button returns to hover, because the pointer is still over it.
            if (wasDown) {
                createClickJob();
            }
            setState(NIButtonStates.hover);
        }

        public delegate void onButtonPressed(NIButtonBase self);

        private void createClickJob() {
            // The full name is captured when the job is created, not when it runs.
            string fullName = getFullnameAsWindowControl();

            // Cancelling the previous job before scheduling makes rapid clicks within
            // myTimeBetweenClicksInMilliseconds fire only the last one.
            if (myButtonPressedJob != null) {
                Globals.PrimaryTicker.CancelJob(myButtonPressedJob);
            }
            myButtonPressedJob = Globals.PrimaryTicker.CreateJob(myTimeBetweenClicksInMilliseconds, () => {
                // Fire ui events and handlers
                WindowEvent.btnClick(this, () => {
                    // Order inside the window click event: optional self-disable, onBeforeClick,
                    // the listeners, the BUTTON_ACTION event if one is set, then "buttonClick:Any"
                    // and "buttonClick:<full name>".
                    if (myBlockRepeatedClick)
                        setEnabled(false);

                    onBeforeClick();

                    if (myActionDelegate != null) {
                        myActionDelegate(this);
                    }

                    if (!string.IsNullOrEmpty(BUTTON_ACTION)) {
                        Globals.Events.fireEvent(new ActionEvent(BUTTON_ACTION, this));
                    }

                    Globals.Events.fireEvent(new ActionEvent("buttonClick:Any", this));
                    Globals.Events.fireEvent(new ActionEvent("buttonClick:" + fullName, this));
                });
            }, "Button pressed", false, 0);
        }

        protected override void onMouseDown(bool isRButton = false) {
            if (isRButton)
                return;
            // Presses are ignored unless this button's collider is the topmost hit, so a button
            // covered by another control is not pressed.
            if (!myEnabled || Globals.Windows.getTopCollision().collider != getCollider())
                return;

            myWasDown = true;
            setState(NIButtonStates.down);
        }

        protected override void onHoverEnter() {
            if (!myEnabled)
                return;
            setState(NIButtonStates.hover);
        }

        protected override void onHoverLeave() {
            if (!myEnabled)
                return;
            setState(NIButtonStates.up);
        }
    }
}
