/*
 * Entity type in this namespace, adding nothing to App.Caching.Entity.
 */
namespace Events
{
    public class Entity : App.Caching.Entity
    {
    }
}
