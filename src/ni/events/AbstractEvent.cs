/*
 * Abstract base type for events; it declares no members.
 */
namespace ni.events
{
	public abstract class AbstractEvent
	{
	}
}
