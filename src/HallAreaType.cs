/// <summary>
/// Hall area kinds: wall, wall pillar, pillar, fill, door, SkyBoard, floor.
/// </summary>
public enum HallAreaType
{
    Wall,
    WallPillar,
    Pillar,
    WallFill,
    Door,
    SkyBoard,
    Floor,
}
