public enum ShowValueType
{
    // UI2DDropDown never sets its type, so Area is the default.
    Area = 0,
    Name,
    Length,
    Width,
    Height,
    Angle,
    XScale,
    YScale,
    EqualRatio,
    DoorNum,
    TableNum,
    TableId,
    Style1,
    Style2,
}
