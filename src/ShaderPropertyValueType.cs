/// <summary>
/// Value kinds a shader property can hold, from Int to Texture.
/// </summary>
public enum ShaderPropertyValueType
{
    Int,
    Float,
    Color,
    Vector2,
    Vector4,
    Texture,
}
