/// <summary>
/// Click target kind: 2D layout, 3D layout or 3D model.
/// </summary>
public enum ClickType
{
    Layout2D,
    Layout3D,
    Model3D,
}
