// Stored as PlayerPrefs "KeyMouse".
public enum ControllType
{
    RotatSelfCenterMouse = 0,
    RotatMouseCenter = 1,
}
