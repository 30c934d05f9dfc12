using System.Collections.Generic;
using App.Collections;
using ni.utils.str;

namespace ni.events {
  /// <summary>
  /// Generic Hook for Destroy events for external compability
  /// with DestroyWatch
  /// </summary>
  public class Hook {
    /// <summary>
    /// List of handlers to call when destroying gamObject
    /// </summary>
    private List<HookHandler> myDestroyHandlers = new List<HookHandler>();

    /// <summary>
    /// Temporary map key-HandlerFunction
    /// </summary>
    private HashMap<Str, HookHandler> myDestroyHandlersMap = new HashMap<Str, HookHandler>();

    /// <summary>
    /// Adds the handler.
    /// </summary>
    public void addHandler (HookHandler destroyHandler, Str key = null) {
      // Handlers run in the order added. Adding the same delegate twice makes it run twice.
      myDestroyHandlers.Add(destroyHandler);
      if (key != null) {
        myDestroyHandlersMap.Put(key, destroyHandler);
      }
    }

    /// <summary>
    /// Gets the handler and remove the handler.
    /// </summary>
    /// <returns>The handler and remove.</returns>
    /// <param name="key">Key.</param>
    public HookHandler getHandlerAndRemove(Str key) {
      HookHandler tRetVal = myDestroyHandlersMap.GetValue(key);
      if (tRetVal != null) {
        // List.Remove drops only the first occurrence of the delegate.
        removeHandler(tRetVal);
        myDestroyHandlersMap.Remove(key);
      }
      return tRetVal;
    }

    /// <summary>
    /// Removes the handler.
    /// </summary>
    public void removeHandler (HookHandler destroyHandler) {
      myDestroyHandlers.Remove(destroyHandler);
    }

    /// <summary>
    /// Processs the handlers.
    /// </summary>
    public void processHandlers () {
      // Count is re-read on every pass, so a handler added while processing also runs in the same
      // pass.
      for (var i = 0; i < myDestroyHandlers.Count; i++) {
        myDestroyHandlers[i]();
      }
    }
  }
}
