/*
 * Kinds of animation step: move, rotate, scale, color and fade.
 */
namespace AnimatSpace
{
    public enum AnimatExcuteType
    {
        Move,
        Rotate,
        Scale,
        Color,
        Fade,
    }
}
