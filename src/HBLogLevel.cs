/// <summary>
/// Logging level for HBLog; Log enables its Debug and Info output.
/// </summary>
public enum HBLogLevel
{
    Log,
}
