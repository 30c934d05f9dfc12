/*
 * Partial command named "visible" or "invisible" by its flag, which it keeps.
 */
namespace ni.animation.mesh
{
    public partial class VisibleCommand
    {
        public VisibleCommand(bool visible) : base(visible ? "visible" : "invisible")
        {
            myVisible = visible;
        }
    }
}
