public enum ThingObjectType
{
    None = 0,
    Thing,
    Group,
    Light,
    Area,
    Background,
    Normal,
    Origin,
    // The raw thing, as Origin.
    ThingRaw = Origin,
}
