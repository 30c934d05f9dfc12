using System;
using ni.events;
using App.Collections;

namespace App.Math
{
    public class HookSubscriber : Hook, IDestroyable
    {
        private HookHandler handler;
        private bool _exists = true;
        
        ///<summary>Make an on destroy event</summary>
        public HookSubscriber (HookHandler n = null) 
        {
            // handler may be null; destroy then runs only processHandlers.
            handler = n;
        }
        
        ///<summary>Returns true if this hook has not been destroyed</summary>
        public bool isAlive() { return _exists; }

        ///<summary>Calling this destroys the hook handler, and will cause callbacks to occur if needed</summary> 
        public void destroy()
        {
            if (_exists)
            {
                // Cleared before any callback, so a destroy reached again from a callback does
                // nothing. processHandlers runs before the handler.
                _exists = false;
                processHandlers();
                if (handler != null) handler();
            }
        }
    }
}
