// Saved as int (thing XML "ani", "outani"), in the order of the AnimateDropDown animation list.
public enum GrowAniType
{
    None = 0,
    MoveUp,
    MoveDown,
    Zoom,
    ZoomY,
    Collect,
    MoveFront,
    MoveBack,
}
