// Compared with the wall type, the index in FindUIObject.wallList.
public enum BaseType
{
    Light = 1,
    Inviable = 2,
}
