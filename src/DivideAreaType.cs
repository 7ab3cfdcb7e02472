public enum DivideAreaType
{
    // Tested as default(DivideAreaType).
    Wall = 0,
    Floor,
    SkyBoard,
    Door,
    Pillar,
    WallThing,
    SkyThing,
    Skin,
}
