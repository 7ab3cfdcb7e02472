/// <summary>
/// Picks one transform value: a position axis, a scale axis, a size or an angle.
/// </summary>
public enum TransformTypeValue
{
    X,
    Y,
    Z,
    XScale,
    YScale,
    ZScale,
    Length,
    Width,
    height,
    XAngle,
    YAngle,
    ZAngle,
}
