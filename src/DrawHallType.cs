/// <summary>
/// Palette item kinds: Line starts drawing, while the other kinds load scene elements.
/// </summary>
public enum DrawHallType
{
    Line,
    SegmentLine,
    SorptLine,
    Element,
}
