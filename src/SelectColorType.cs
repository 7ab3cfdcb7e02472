/// <summary>
/// Three colour choices numbered from zero, so default(SelectColorType) is Normal.
/// </summary>
public enum SelectColorType
{
    Normal,
    Height,
    Custom,
}
