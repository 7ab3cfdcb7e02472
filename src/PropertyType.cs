/// <summary>
/// Single-member enum; Spin is its only and default value, 0.
/// </summary>
public enum PropertyType
{
    Spin,
}
