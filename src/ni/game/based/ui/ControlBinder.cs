/*
 * Delays finding a child control until bindControls is called, then caches it and runs the bind
 * callback once for it. If the setter delegate is missing or returns null, nothing is stored, so a
 * later call tries again.
 */
using ni.game.based;
using UnityEngine;

namespace ni.game.based.ui
{
    public class ControlBinder
    {
        /// <summary>
        /// Given the parent, returns the control to bind, or null if it is not available yet.
        /// </summary>
        public delegate BaseObject ControlSetterDelegate(BaseObject parent);
        public delegate void onBindControlDelegate(BaseObject ctrl);
        private BaseObject myControl;

        private BaseObject myParent;

        private onBindControlDelegate myBindDelegate;
        private ControlSetterDelegate myControlSetterDelegate = null;

        public ControlBinder(BaseObject parent, ControlSetterDelegate controlSetterDelegate, onBindControlDelegate bindDelegate)
        {
            myParent = parent;
            myBindDelegate = bindDelegate;
            myControlSetterDelegate = controlSetterDelegate;
        }

        public bool isBinded()
        {
            return myControl != null;
        }

        public BaseObject getControl()
        {
            return myControl;
        }

        public void bindControls()
        {
            // Once a control is stored, later calls do nothing, so the bind callback runs at most
            // once.
            if (myControl != null)
            {
                return;
            }
            if (myControlSetterDelegate != null)
            {
                myControl = myControlSetterDelegate(myParent);
                if (myControl != null)
                {
                    // Runs only for a non-null control, right after it is stored.
                    myBindDelegate(myControl);
                }
            }
        }
    }
}
