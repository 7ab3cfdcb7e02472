public enum PDThingType
{
    ThingSimple,
    ThingGroup,
    WeddingCase,
    HallLayout,
    // The upload handles a simple thing as Material.
    Material = ThingSimple,
}
