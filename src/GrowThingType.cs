// Saved as int (thing XML "cate"), in the order of the AnimateDropDown thing list.
public enum GrowThingType
{
    None = 0,
    Base,
    Truss,
    Plate,
    Desk,
    Prop,
    SmallProp,
}
