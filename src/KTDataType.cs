public enum KTDataType
{
    Thick,
    FrontColor,
    EdgeColor,
    InEdgeColor,
    // One thickness value, as Thick.
    InEdgeThick = Thick,
}
