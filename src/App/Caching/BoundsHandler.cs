/*
 * Delegate type that hands a sender and a Unity Bounds to subscribers.
 */
using UnityEngine;

namespace App.Caching
{
	public delegate void BoundsHandler(object sender, Bounds bounds);
}
