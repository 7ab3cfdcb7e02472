public enum ShaderPropertyOpen
{
    // The switchable kind: tested as default(ShaderPropertyOpen), as Enabled and, when its
    // open state is saved, as Param.
    Normal = 0,
    Always,
    Disable,
    Enabled = Normal,
    Param = Normal,
}
