/*
 * Returns a vector with each component replaced by its absolute value.
 */
using UnityEngine;

namespace FenvoVan
{
    public static class ExtensionsVector3
    {
        public static Vector3 Abs(Vector3 v)
        {
            return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
        }
    }
}
