/*
 * Event carrying the Bounds of a finished rubber-band selection.
 */
using ni.events;
using UnityEngine;

namespace ni.ui
{
	public class RubberBandSelectionEvent : AbstractEvent
	{
		public Bounds bounds;

		public RubberBandSelectionEvent(Bounds bounds)
		{
			this.bounds = bounds;
		}
	}
}
