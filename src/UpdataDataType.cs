/// <summary>
/// Names the save and save-as operations for halls, cases and things. UpdatingTipPanel treats
/// SaveCase apart from all the other values.
/// </summary>
public enum UpdataDataType
{
    Save2DHall,
    SaveAs2DHall,
    SaveCase,
    SaveAsCase,
    SaveThing,
    SaveAsThing,
    SaveThingGroup,
    SAVEOVER,
}
