/*
 * Two event types for the ni.events system, each carrying one int set by its constructor; they
 * differ only in their type.
 */
namespace HsvColorPicker.Components {
    using ni.events;
    using ni.serialization;
    using UnityEngine;
    public class IntPayloadEvent : ni.events.AbstractEvent {
        public int Value;
        public IntPayloadEvent(int maxWave) {
            Value = maxWave;
        }
    }
    public class IntPayloadChangedEvent : ni.events.AbstractEvent {
        public int Value;
        public IntPayloadChangedEvent(int globalCurrentWave) {
            Value = globalCurrentWave;
        }
    }
}
