/// <summary>
/// Two progress categories: hall loading and case loading.
/// </summary>
public enum LoadProgressDataType
{
    LOAD_HALL,
    LOAD_CASE,
}
