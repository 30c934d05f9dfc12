/*
 * Turns a stream of drag calls into movement offsets. The first call after a stop records the grab
 * offset and fires the start delegate. Later calls pass the offset-corrected movement to
 * myDragDelegate, and stopDrag ends the drag. Nothing happens while Enabled is false.
 */
using App.Collections;
using AppGlobals;
using UnityEngine;

namespace ni.ui.dragdrop
{
    public class DragDropHelper
    {
        private bool myDrag = false;
        private Vector3 mouseShift;

        public VoidCallback myStartDragDelegate = null;
        public DragDelegate myDragDelegate = null;
        public VoidCallback myStopDragDelegate = null;
        private bool myEnabled = false;

        public DragDropHelper()
        {

        }

        public bool Enabled
        {
            get
            {
                return myEnabled;
            }
            set
            {
                myEnabled = value;
            }
        }

        public void stopDrag()
        {
            if (!Enabled)
            {
                return;
            }

            myDrag = false;

            if (myStopDragDelegate != null)
            {
                myStopDragDelegate();
            }
        }

        public bool drag(Vector3 startPosition, Vector3 delta, Vector3 mouse)
        {
            if (!myEnabled)
            {
                return false;
            }

            Vector3 worldMouse = Globals.MainCamera().ScreenToWorldPoint(mouse);    

            if (!myDrag)
            {
                myDrag = true;
                mouseShift = startPosition - worldMouse;

                if (myStartDragDelegate != null)
                {
                    myStartDragDelegate();
                }

                // Returns false on the first call because no movement is reported yet.
                return false;
            }

            if (myDragDelegate != null)
            {
                Vector3 st = startPosition;
                // Example: start (1,0,0) with the first mouse at (0.5,0,0) gives mouseShift
                // (0.5,0,0); a later mouse at (2,0,0) reports (1.5,0,0).
                Vector3 dlt = (worldMouse + mouseShift) - st;
                myDragDelegate(dlt);
            }

            return true;
        }

        public delegate void DragDelegate(Vector3 delta);
    }
}
