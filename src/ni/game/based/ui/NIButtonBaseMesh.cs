/*
 * A mesh-based button that keeps a visual state, turns a left mouse press-and-release or a
 * registered keyboard shortcut into a delayed click job on the primary ticker, and then notifies
 * listeners and fires action events. Every state change goes through setState, which calls the
 * onSetState hook for subclasses only on a real change, and the enabled flag gates all input
 * handlers. Unserialization restores the button's settings and, when asked to, calls onCreated,
 * which registers the shortcut. Destroy handlers later unregister that shortcut and cancel any
 * pending click job.
 */
using AppGlobals;
using ni.events;
using ni.game.gameresources.events;
using ni.serialization;
using ni.ui;
using ni.utils.str;
using UnityEngine;

namespace ni.game.based.ui
{
    public class NIButtonBaseMesh : NIContainerMesh
    {
        /// <summary>
        /// Each instance takes the next value in its field initializer (see myId), so shortcut
        /// action names stay distinct between buttons that share a name.
        /// </summary>
        private static int _idGenerator = 0;

        public delegate void onButtonPressed(NIButtonBaseMesh self);

        /// <summary>
        /// When non-empty, a click fires an ActionEvent with this name.
        /// </summary>
        public string BUTTON_ACTION = string.Empty;

        /// <summary>
        /// At most one click job is pending at a time, because createClickJob cancels the previous
        /// job before it schedules a new one.
        /// </summary>
        private Job myButtonPressedJob;

        private onButtonPressed myActionDelegate;

        /// <summary>
        /// When true, a click disables the button, so it cannot be clicked again until
        /// setEnabled(true) is called.
        /// </summary>
        public bool myBlockRepeatedClick;

        public KeyCode myKeyCode;

        [SerializeField]
        private NIButtonStates myCurrentState = NIButtonStates.none;
        
        private int myId = _idGenerator++;

        /// <summary>
        /// Used as the job delay in createClickJob. Since a new click cancels the pending job,
        /// several clicks within this window end up as one delivered click.
        /// </summary>
        public int myTimeBetweenClicksInMilliseconds;

        protected string myHoverSound;
        protected string myClickSound;

        private Str myShortcutActionName;

        public NIButtonBaseMesh() : base()
        {
        }

        public NIButtonStates getCurrentState()
        {
            return myCurrentState;
        }

        public override void setMesh(Str resName)
        {
            base.setMesh(resName);
            // Only state values 0 to 3 pick a frame. Any other value leaves whatever frame
            // base.setMesh set.
            var currentState = (int) myCurrentState;
            if (currentState >= 0 && currentState < 4)
            {
                setFrame((int) myCurrentState);
            }
        }

        public void setBlockRepeatedClick(bool blockRepeatedClick)
        {
            myBlockRepeatedClick = blockRepeatedClick;
        }

        public void setTimeBetweenClicks(int timeInMilliseconds)
        {
            myTimeBetweenClicksInMilliseconds = timeInMilliseconds;
        }

        public void addKeyCode(KeyCode keyCode)
        {
            myKeyCode = keyCode;
        }

        public void addListener(onButtonPressed handler)
        {
            myActionDelegate += handler;
        }

        public void removeListener(onButtonPressed handler)
        {
            myActionDelegate -= handler;
        }

        public void removeAllListeners()
        {
            myActionDelegate = null;
        }

        protected override void onCreated()
        {
            base.onCreated();

            if (myKeyCode != KeyCode.None)
            {
                // The action name joins the object name and the instance id; for example, name
                // "ok" and id 7 give "ok7".
                myShortcutActionName = Str.create(name + myId);
                Globals.Shortcuts.registerShortcutCombination(myKeyCode, myShortcutActionName);
                // The extra condition lets the shortcut act only while this object still exists
                // and is active and enabled.
                Globals.Shortcuts.registerShortcutAction(myShortcutActionName, () =>
                {
                    // This disables the button at key press, before the delayed job. The job's own
                    // setEnabled(false) then finds the flag already cleared and only re-asserts
                    // the disabled state.
                    if (myBlockRepeatedClick)
                        setEnabled(false);

                    createClickJob();
                }, () => this != null && isActiveAndEnabled, false);
            }

            // The destroy handler reads myKeyCode when it runs, so the action is unregistered only
            // if a key code is still set at destroy time.
            addDestroyHandler(new HookHandler(() =>
            {
                if (myKeyCode != KeyCode.None)
                {
                    Globals.Shortcuts.unRegisterShortcutAction(myShortcutActionName);
                }
            }));
        }

        public override void serialize(JsonSerializer serializer)
        {
            base.serialize(serializer);

            serializer.add("buttonAction", BUTTON_ACTION);

            // Optional values are written only when set. Omitted keys read back as the defaults in
            // _unSerializeImpl.
            if (!string.IsNullOrEmpty(myHoverSound))
            {
                serializer.add("hoverSound", myHoverSound);
            }

            if (!string.IsNullOrEmpty(myClickSound))
            {
                serializer.add("clickSound", myClickSound);
            }

            if (myBlockRepeatedClick)
            {
                serializer.add("myBlockRepeatedClick", myBlockRepeatedClick);
            }

            if (myKeyCode != KeyCode.None)
            {
                serializer.add("myKeyCode", SerializerHelper.stringFromKeyCode(myKeyCode));
            }
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            // The base is told not to run onCreated. onCreated then runs once below, after
            // myKeyCode is loaded, so shortcut registration sees the restored key.
            base._unSerializeImpl(serializer, false);
            BUTTON_ACTION = serializer.getString("buttonAction", string.Empty);

            myHoverSound = serializer.getString("hoverSound", string.Empty);
            myClickSound = serializer.getString("clickSound", string.Empty);
            myBlockRepeatedClick = serializer.getBool("myBlockRepeatedClick", false);
            myKeyCode = SerializerHelper.keyCodeFromString(serializer.getString("myKeyCode", string.Empty));

            if (callOnCreate)
            {
                onCreated();
            }

            // This cancels a pending click so its callback cannot run after the button is
            // destroyed.
            addDestroyHandler(new HookHandler(() =>
            {
                if (myButtonPressedJob != null)
                {
                    Globals.PrimaryTicker.CancelJob(myButtonPressedJob);
                }
            }));
        }

        #region States

        private bool myEnabled = true;

        /// <summary>
        /// The state changes only when the flag toggles, and enabling always resets the state to
        /// up. The second check restores the disabled state if something else replaced it while the
        /// flag was false.
        /// </summary>
        public void setEnabled(bool isEnabled)
        {
            if (myEnabled != isEnabled)
            {
                myEnabled = isEnabled;
                setState(isEnabled ? NIButtonStates.up : NIButtonStates.disabled);
            }

            if (!myEnabled && getCurrentState() != NIButtonStates.disabled)
            {
                setState(NIButtonStates.disabled);
            }
        }

        public bool isEnabled()
        {
            return myEnabled;
        }

        public bool isHovered()
        {
            return myCurrentState == NIButtonStates.hover;
        }

        public bool isPressed()
        {
            return myCurrentState == NIButtonStates.down;
        }

        protected virtual void onSetState(NIButtonStates previousState, NIButtonStates currentState)
        {
        }

        protected virtual void onBeforeClick()
        {
        }

        /// <summary>
        /// Setting the current state again is a no-op and does not call onSetState.
        /// </summary>
        public void setState(NIButtonStates state)
        {
            if (myCurrentState != state)
            {
                var previousState = myCurrentState;
                myCurrentState = state;

                onSetState(previousState, myCurrentState);
            }
        }

        private bool myWasActive;

        protected override void onUpdateEvent()
        {
            base.onUpdateEvent();

            // Only the change from inactive to active resets the state (to up or disabled), which
            // clears a stale hover or down state. Going inactive just records the flag.
            var currentActive = isActiveDeeply();
            if (myWasActive != currentActive)
            {
                if (currentActive)
                {
                    if (myEnabled)
                    {
                        setState(NIButtonStates.up);
                    }
                    else
                    {
                        setState(NIButtonStates.disabled);
                    }
                }

                myWasActive = currentActive;
            }
        }

        private bool myWasDown;

        protected override void onMouseUp(bool isRButton = false)
        {
            if(isRButton)
                return;

            // myWasDown is cleared on every left release, even one that is ignored. A press whose
            // release lands elsewhere therefore never yields a click later.
            bool isDown = myWasDown;
            myWasDown = false;

            // Comparing against the top collision means the release counts only when it lands on
            // this button and not on something covering it.
            if (!myEnabled || Globals.Windows.getTopCollision().collider != getCollider())
                return;

            if (isDown)
                createClickJob();

            setState(NIButtonStates.hover);
        }

        private void createClickJob()
        {
            // The full name is captured when the job is created and is used in the per-button
            // event name.
            var fullName = getFullnameAsWindowControl();

            if(myButtonPressedJob != null)
            {
                Globals.PrimaryTicker.CancelJob(myButtonPressedJob);
            }

            myButtonPressedJob = Globals.PrimaryTicker.CreateJob(myTimeBetweenClicksInMilliseconds, () =>
                    {
                        // In the callback the order is fixed: block, then the listeners, then the
                        // named action, then "buttonClick:Any", and last "buttonClick:" plus the
                        // full name.
                        WindowEvent.btnClick(this, () =>
                        {
                            if (myBlockRepeatedClick)
                            {
                                this.setEnabled(false);
                            }

                            if (myActionDelegate != null) myActionDelegate(this);

                            if (!string.IsNullOrEmpty(BUTTON_ACTION))
                            {
                                Globals.Events.fireEvent(new ActionEvent(BUTTON_ACTION, this));
                            }
                            
                            Globals.Events.fireEvent(new ActionEvent("buttonClick:Any", this));
                            Globals.Events.fireEvent(new ActionEvent("buttonClick:" + fullName, this));
                        });
                    },
                    "Button pressed", false, 0);
        }

        protected override void onMouseDown(bool isRButton = false)
        {
            // Enabled and collision are checked before the right-button test, so a disabled or
            // covered button ignores both buttons.
            if (!myEnabled || Globals.Windows.getTopCollision().collider != getCollider())
                return;

            if (isRButton)
                return;

            // This marks the press so the matching release in onMouseUp creates the click job.
            myWasDown = true;
            setState(NIButtonStates.down);

            // Runs at press time, before the delayed click job is even scheduled.
            onBeforeClick();
        }

        public void setClickSound(string clickSound)
        {
            myClickSound = clickSound;
        }

        protected override void onHoverEnter()
        {
            // Hover events are ignored while disabled so they do not overwrite the disabled state.
            if (!myEnabled)
                return;

            setState(NIButtonStates.hover);
        }

        protected override void onHoverLeave()
        {
            if (!myEnabled)
                return;

            setState(NIButtonStates.up);
        }

        #endregion
    }
}
