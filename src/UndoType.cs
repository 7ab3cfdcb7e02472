/// <summary>
/// Undoable operations on points and regions, plus thickness and colour edits.
/// </summary>
public enum UndoType
{
    ADDPoint,
    DeletePoint,
    MovePoint,
    ADDRegion,
    DeleteRegion,
    Thick,
    FrontColor,
    EdgeColor,
    HoleColor,
}
