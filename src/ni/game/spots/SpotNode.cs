/*
 * A node of the level's spot graph that takes its position and type from a spot entity, or stands
 * alone as a path terminator. Each node tracks the entities blocking it. A static set of blocked
 * nodes lets removeBlocker announce when one node, and when every node, has been unblocked.
 */
namespace ni.game.spots {
    using System.Collections.Generic;
    using UnityEngine;
    using ni.game.gameresources.events;
	using ni.game.logic.features;
	using ni.events;
	using ni.utils.str;
	using AppGlobals;
	using Events;

    public class SpotNode {
        public App.Caching.Entity myEntity;
        public Vector3 myPosition;
        public TransformController myTransformData;
        public int myType;
		public float myRadius = .24f;

		private bool myPathTerminator;
        private List<Entity> myBlockers = new List<Entity>();
        /// <summary>
        /// Every node that has had a blocker added through addBlocker and not yet cleared;
        /// blockersCount reports its size.
        /// </summary>
        private static HashSet<SpotNode> myBlockedSpots = new HashSet<SpotNode>();
		private static readonly Str str_AllSpotsUnblocked = Str.create("AllSpotsUnblocked");
        private static ActionEvent myAllSpotsUnblocked = new ActionEvent("AllSpotsUnblocked");
        private static ActionEvent mySpotUnblocked = new ActionEvent("SpotUnblocked");

		/// <summary>
		/// With a null entity the node keeps a zero position and type 0; findPath creates such
		/// terminator nodes and sets the position itself.
		/// </summary>
		public SpotNode( App.Caching.Entity entity, bool isPathTerminator = false ) {
			myPathTerminator = isPathTerminator;
			myEntity = entity;
            if (myEntity != null) {
                myTransformData = myEntity.GetComponentById<TransformController>(TransformController.TypeId);
				myPosition = myTransformData.GetPosition();
				myType = myEntity.GetComponentById<SpotReference>( SpotReference.TypeId ).Spot.myType;
            }
		}

		public bool isTerminator() {
			return myPathTerminator;
		}
		
        public bool isBlocked() {
            return myBlockers.Count > 0;
        }

        public void addBlocker(Entity blocker) {
            myBlockers.Add(blocker);
            myBlockedSpots.Add(this);
        }

        public List<Entity> getBlockers() {
            return myBlockers;
        }

        public void removeBlockers() {
            for (int i = myBlockers.Count - 1; i >= 0; i--) {
                Entity blocker = myBlockers[i];
                removeBlocker(blocker);
            }
        }
        
        /// <summary>
        /// Removes one occurrence of blocker. If the node is left with no blockers, it leaves the
        /// set and SpotUnblocked fires; if the set is then empty, AllSpotsUnblocked fires and its
        /// logic variable is set to 1. Calling it on a node with no blockers still fires
        /// SpotUnblocked.
        /// </summary>
        public void removeBlocker(Entity blocker) {
            myBlockers.Remove(blocker);
            if (myBlockers.Count == 0) {
                myBlockedSpots.Remove(this);
                Globals.Events.fireEvent<ActionEvent>(mySpotUnblocked);
            }
            if (blockersCount() == 0) {
				Globals.Events.fireEvent<ActionEvent>( myAllSpotsUnblocked );
                Globals.MainLogic.getVariable( str_AllSpotsUnblocked ).setValue( 1 );
            }
        }

        public static int blockersCount() {
            return myBlockedSpots.Count;
        }

        /// <summary>
        /// Empties only the static set; each node's own blocker list is kept, so isBlocked is
        /// unchanged.
        /// </summary>
        public static void clearBlockers() {
            myBlockedSpots.Clear();
        }
    }
}
