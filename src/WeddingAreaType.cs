public enum WeddingAreaType
{
    // Every type after Case is a case sub-area (tested as areaType > Case).
    None,
    Thing,
    Case,
    Hall,
    Decorate,
    Stage,
    TStage,
    Ceiling,
    TCeiling,
    Welcome,
    Sign,
    Food,
    MainTable,
    GuestTable,
    MainTableClone,
    GuestTableClone,
    TrussLight,
    Recycle,
}
