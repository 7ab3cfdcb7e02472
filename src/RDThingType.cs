/// <summary>
/// Ten request item kinds, from ThingRaw to Music, default-numbered 0 to 9.
/// </summary>
public enum RDThingType
{
    ThingRaw,
    ThingSimple,
    ThingGroup,
    WeddingCase,
    WeddingHall,
    Common,
    HouseThing,
    Texture,
    Material,
    Music,
}
