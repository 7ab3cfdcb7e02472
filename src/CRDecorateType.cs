/// <summary>
/// The surface a decoration goes on: wall, ceiling or floor.
/// </summary>
public enum CRDecorateType
{
    Wall,
    Ceiling,
    Floor,
}
