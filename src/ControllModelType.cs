// Stored as PlayerPrefs "KeyMouse": 0 = left button orbits, 1 = right button orbits.
public enum ControllModelType
{
    KeyBoard = 0,
}
