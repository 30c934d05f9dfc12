/*
 * Event with no data, raised by Globals when the paused state actually changes.
 */
namespace App.Data;

using ni.events;

public class PauseChangedEvent : AbstractEvent
{}
