/// <summary>
/// Event kinds: add, delete, modify, LeftTangle, RightTangle and ModelUpdate.
/// </summary>
public enum EventType
{
    ADD,
    DELETE,
    MODIFY,
    LeftTangle,
    RightTangle,
    ModelUpdate,
}
