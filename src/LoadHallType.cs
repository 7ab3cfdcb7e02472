/// <summary>
/// Four kinds of hall load: case plus hall, empty hall, hall change, case only.
/// </summary>
public enum LoadHallType
{
    CaseAndHall,
    CreatEmptyHall,
    ChangeHall,
    OnlyCase,
}
