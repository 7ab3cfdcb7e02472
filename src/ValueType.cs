/// <summary>
/// Kinds of editable values: size, angle and OffHeight.
/// </summary>
public enum ValueType
{
    Length,
    Width,
    Height,
    Angle,
    OffHeight,
}
