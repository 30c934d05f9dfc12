/*
 * Event that carries a single Str text payload set at construction.
 */
using ni.utils.str;
using UnityEngine;

namespace App.Data
{
	public class MessageEvent : global::ni.events.AbstractEvent
	{
		public Str Text;

        public MessageEvent(Str text)
		{
            Text = text;
		}
	}
}
