/// <summary>
/// Event kinds for things: creation, undoing a creation, deletion and moving.
/// </summary>
public enum ThingEventType
{
    Create,
    UndoCreate,
    Delete,
    MoveTo,
}
