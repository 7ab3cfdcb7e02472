/*
 * Seven event kinds, from Add and Delete through Attribute and Create.
 */
namespace FenvoVan
{
    public enum CREventType
    {
        Add,
        Delete,
        Modify,
        Moving,
        Finish,
        Attribute,
        Create,
    }
}
