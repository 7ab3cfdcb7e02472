/// <summary>
/// Hall animation kinds: none, fade, and three directional scale variants.
/// </summary>
public enum HallAniType
{
    None,
    Fade,
    Scale_DU,
    Scale_LR,
    Scale_RL,
}
