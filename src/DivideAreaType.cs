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
    // Another name for Wall, the wall surface.
    Skin = Wall,
}
