public enum RDThingState
{
    // Default of RequestDataItem.downstate.
    NotDown = 0,
    Downloading,
    HasDown,
}
