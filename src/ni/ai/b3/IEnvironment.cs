/*
 * Empty interface for environment objects.
 */
namespace ni.ai.b3
{
    public interface IEnvironment
    {
    }
}
