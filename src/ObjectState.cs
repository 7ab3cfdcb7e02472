/// <summary>
/// Declares three object states, LandGround, OnMouse and Landing, default-numbered 0 to 2.
/// </summary>
public enum ObjectState
{
    LandGround,
    OnMouse,
    Landing,
}
