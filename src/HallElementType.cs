/// <summary>
/// Hall element kinds: wall, door, pillar, SkyBoard, floor and outside.
/// </summary>
public enum HallElementType
{
    Wall,
    Door,
    Pillar,
    SkyBoard,
    Floor,
    Outside,
}
