public enum ColorChananelTyle
{
    None,
    // No mask channel, as None.
    SINGLE = None,
    R,
    G,
    B,
    A,
    RGBA,
}
