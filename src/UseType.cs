/// <summary>
/// Distinguishes major use from ordinary use.
/// </summary>
public enum UseType
{
    Major,
    Ordinary,
}
