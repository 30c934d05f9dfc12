/*
 * Event object carrying the name of a newly selected gameplay mode.
 */
namespace App.Data;

using ni.events;
using ni.utils.str;

public class GameModeChangedEvent : AbstractEvent
{
    public Str ModeName;

    public GameModeChangedEvent(Str modeName)
    {
        this.ModeName = modeName;
    }
}
