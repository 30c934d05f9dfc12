/*
 * Declares event callback types limited to AbstractEvent subclasses, a listener handle with an
 * unlisten method, and an internal holder contract that reports liveness, invokes a callback and
 * matches a ulong id.
 */
namespace ni.events
{
    //=========================================
    //			    NIEvent
    //=========================================
    public delegate void EventCallback<T>(T anEvent) where T : AbstractEvent;

    public delegate void HookHandler();

    public interface IListenerHolder
    {
        void unlisten();
    }

    internal interface IEventCallbackHolder<T> where T : AbstractEvent
    {
        bool isAlive();
        void invoke(T evt);
        bool equals(ulong id);
    }
}
