/// <summary>
/// Nine paging categories, from Thing to HallPillar, default-numbered 0 to 8.
/// </summary>
public enum PagingType
{
    Thing,
    BrushThing,
    Case,
    Hall,
    Texture,
    Material,
    HallThing,
    HallDoor,
    HallPillar,
}
