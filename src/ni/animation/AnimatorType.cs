/*
 * Distinguishes a mesh animator (0) from a spline animator (1).
 */
namespace ni.animation
{
    public enum AnimatorType
    {
        meshAnimator = 0,
        splineAnimator = 1,
    }
}
