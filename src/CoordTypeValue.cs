/// <summary>
/// Gizmo modes. The order matches the CoordAxisControl.modeNames indexes.
/// </summary>
public enum CoordTypeValue
{
    Positon,
    Rotation,
    Scale,
}
