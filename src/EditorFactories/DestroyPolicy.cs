/*
 * Abstract entity modifier that adds no members of its own.
 */
namespace EditorFactories
{
    public abstract class DestroyPolicy : EntityModifier
    {
    }
}
