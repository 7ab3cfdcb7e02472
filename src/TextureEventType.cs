/// <summary>
/// Event kinds for textures; no members are declared, so only the default zero value exists.
/// </summary>
public enum TextureEventType
{
}
