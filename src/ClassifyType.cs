/// <summary>
/// Seven resource categories, valued 0 to 6 in declaration order.
/// </summary>
public enum ClassifyType
{
    ORIGINAL,
    SOURCE,
    MYSOURCE,
    GROUP,
    MYGROUP,
    COLLECTSOURCE,
    SURFACE,
}
