using System;
using System.Collections.Generic;

namespace ni.events {
  /// <summary>
  /// A structure to register a new callback function in with the router.
  /// </summary>
  public class EventRouter {
    /// <summary>
    /// We store the main channels here. We typically need quick access to
    /// Type variables from the system, which is exactly what dictionary objects
    /// provide us.
    /// </summary>
    readonly Dictionary<Type, object> myChannels;

    /// <summary>
    /// Initializes a new instance of the <see cref="ni.events.EventRouter"/> class.
    /// </summary>
    public EventRouter() {
      myChannels = new Dictionary<Type, object>();
    }

    /// <summary>
    /// Starts to listen for <c>T</c>.
    /// </summary>
    /// <returns>The listener holder, which allows to stop listening if needed.</returns>
    /// <typeparam name="T">The type of event <paramref name="value"/> handles.</typeparam>
    /// <param name="value">Callback method to process events.</param>
    /// <param name="weak">If set to <c>true</c> then listener will be weak, i.e. event object won't
    /// be kept alive only because of reference from this listener.</param>
    public IListenerHolder registerListener<T>(EventCallback<T> value, bool weak = false) where T : AbstractEvent {
      // One channel per exact event type, created lazily on first registration; the value stored
      // under typeof(T) is always an EventChannel<T>, which makes the casts below hold.
      Type tType = typeof(T);
      if (!myChannels.ContainsKey(tType)) {
        myChannels.Add(tType, new EventChannel<T>());
      }
      
      return ((EventChannel<T>)myChannels[tType]).registerListener(value, weak);
    }

    /// <summary>
    /// Stop listening events by ID.
    /// </summary>
    /// <param name="id">ID.</param>
    /// <typeparam name="T">Event type. </typeparam>
    public void unregisterListener<T>(ulong id) where T : AbstractEvent {
      Type tType = typeof(T);

      // Unregistering a type with no channel does nothing and creates none.
      if (myChannels.ContainsKey(tType))  {
       	((EventChannel<T>)myChannels[tType]).unregisterListener(id);
      }
    }

    /// <summary>
    /// Fires the event.
    /// </summary>
    /// <param name="anEvent">An event.</param>
    /// <typeparam name="T">Event type.</typeparam>
    public void fireEvent<T>(T anEvent) where T : AbstractEvent {
      // Note that we _use_runtime_Type_ instead of generic T inside the method.
      // So, we will fire event on RT channel even if user called method on _base_ channel.
      Type tType = anEvent.GetType();

      // Lookup uses the runtime type, so base-class listeners never receive subclass events, and
      // unheard types are dropped. A null event throws on GetType.
      if (myChannels.ContainsKey(tType)) {
        object channel = myChannels[tType];
        if (channel is EventChannel<T>) {
          ((EventChannel<T>)channel).fireEvent(anEvent);
        } else {
          // Here T is a base of the runtime type, so the channel is another generic instance; its
          // fireEvent is found by reflection on the runtime type.
          channel.GetType().GetMethod("fireEvent", new Type[] { tType }).Invoke(channel, new object[] { anEvent });
        }
      }
    }
  }
}
