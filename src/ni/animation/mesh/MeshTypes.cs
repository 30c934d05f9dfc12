/*
 * Declares mesh-part callbacks, where ForeachPartDelegate takes a PartDelegate that in turn takes
 * a RendererHolder, plus the part types and the sequence alignments.
 */
namespace ni.animation.mesh
{
    public delegate void ForeachPartDelegate(PartDelegate partDelegate);
    public delegate void PartDelegate(RendererHolder rendererHolder);

    public enum PartTypeEnum
    {
        normal = 0,
        shadow = 1,
        hotzone = 2,
        bounds = 3,
        up = 4,
    }

    public enum SequenceAlignment
    {
        LEFT = 0,
        RIGHT = 1,
        TOP = 2,
        BOTTOM = 3,
        UP = 4,
        DOWN = 5,
        IN = 6,
        OUT = 7,
        NORMAL = 8,
        SHADOW = 9,
    }
}
