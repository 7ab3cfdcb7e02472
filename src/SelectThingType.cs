/// <summary>
/// Names the kinds of thing a selection can target, eight in all.
/// </summary>
public enum SelectThingType
{
    SampleThing,
    ThingPrefab,
    MakeGroup,
    ThingGroup,
    AreaNode,
    AreaDifferent,
    SearchUI,
    ThingUISpace,
}
