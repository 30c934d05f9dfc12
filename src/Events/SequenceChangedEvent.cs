/*
 * An empty event that MeshAnimatorEditorPanel fires after switching the animator's sequence.
 */
using ni.events;

namespace Events
{
    public class SequenceChangedEvent : AbstractEvent
    {
        public SequenceChangedEvent() { }
    }
}
