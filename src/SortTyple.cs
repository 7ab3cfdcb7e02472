/// <summary>
/// Three layout choices: SquareTiling, TwoTiling and Only.
/// </summary>
public enum SortTyple
{
    SquareTiling,
    TwoTiling,
    Only,
}
