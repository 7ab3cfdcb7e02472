/// <summary>
/// Two save actions numbered from zero, so default(KTSaveType) is Save.
/// </summary>
public enum KTSaveType
{
    Save,
    SaveAs,
}
