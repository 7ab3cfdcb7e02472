/// <summary>
/// Where a thing is placed: hall, wall, ceiling or floor, or None.
/// </summary>
public enum ThingObjectPlaceType
{
    None,
    Hall,
    Wall,
    Ceiling,
    Floor,
}
