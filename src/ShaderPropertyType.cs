public enum ShaderPropertyType
{
    BaseGroup,
    Property,
    Keyword,
    MaskGroup,
    // Tables make Property; Normal names the same kind.
    Normal = Property,
}
