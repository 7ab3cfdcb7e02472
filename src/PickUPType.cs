/// <summary>
/// Three pick-up modes; SelectThing.pickUPType starts at NoPickUp, value 0.
/// </summary>
public enum PickUPType
{
    NoPickUp,
    PickUping,
    ThingBrush,
}
