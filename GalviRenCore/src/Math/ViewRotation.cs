/*
 * Eight view orientations numbered 1 to 8, so default zero matches none.
 */
namespace GalviRen.Core.Math
{
    public enum ViewRotation
    {
        ISO = 1,
        FRONT = 2,
        TOP = 3,
        RIGHT = 4,
        NONE = 5,
        LEFT = 6,
        BOTTOM = 7,
        BACK = 8
    }
}
