/*
 * Holds a point on an entity with an id (default -1), data and owner strings and an editor
 * visibility flag; clone copies each field into a new Dot. DotSelectedEvent and DotMovedEvent
 * carry a dot to event listeners.
 */
namespace ni.game.spots {
    using ni.utils;
    using ni.utils.str;
    using UnityEngine;
    using ni.events;

    public class Dot {
        public Vector3 myPosition = new Vector3();
        public long myId = -1;
        public Str myData = Str.Empty;
        public Str myOwner = Str.Empty;
        public bool myIsVisibleInEditor = true;

        public Dot() {
        }

        public Dot clone() {
            return new Dot {
                myData = myData,
                myId = myId,
                myIsVisibleInEditor = myIsVisibleInEditor,
                myOwner = myOwner,
                myPosition = myPosition
            };
        }
    }
    public class DotSelectedEvent : AbstractEvent {
        public Dot dot;
        public DotSelectedEvent(Dot dot) {
            this.dot = dot;
        }
    }

    public class DotMovedEvent : AbstractEvent {
        public Dot dot;
        public DotMovedEvent(Dot dot) {
            this.dot = dot;
        }
    }
}
