/*
 * Abstract base for objects that apply a change to an entity.
 */
namespace EditorFactories
{
    public abstract class EntityModifier
    {
        public abstract void apply(Events.Entity entity);
    }
}
