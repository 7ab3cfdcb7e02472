/// <summary>
/// Kinds of category; the save panel requests categories of kind Thing.
/// </summary>
public enum ThingCategoryType
{
    Thing,
    ThingRaw,
    ThingGroup,
    Case,
    Texture,
    Material,
    DecoThing,
}
