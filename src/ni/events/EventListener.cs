using System;
using AppGlobals;

namespace ni.events {
  /// <summary>
  /// The main service class representing single listener instance. It basically
  /// implements capability to unlisten by keeping reference to event router and listener ID
  /// for event class.
  /// </summary>
  internal class EventListener<T> : IListenerHolder where T : AbstractEvent {
    /// <summary>
    /// The id.
    /// </summary>
    ulong __id;

    /// <summary>
    /// Initializes a new instance of the <see cref="ni.events.EventListener`1"/> class.
    /// </summary>
    /// <param name="id">Registration ID.</param>
    public EventListener(UInt64 id) {
      __id = id;
    }

    /// <summary>
    /// Stops the listening.
    /// </summary>
    public void unlisten() {
      // Unregisters by id and by T on the global router, so T must be the event type the listener
      // was registered with.
      Globals.Events.unregisterListener<T>(__id);
    }
  }
}
