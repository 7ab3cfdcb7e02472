/*
 * Sets this area's anchor from a child named hallAnchor under the given node, with rotation forced
 * to zero, then applies it; without that child nothing changes.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class WeddingAreaThing : WeddingArea
{
    public void SetAreaAnchorFromNode(Transform anchorRoot)
    {
        Transform hallAnchor = anchorRoot.Find("hallAnchor");
        if (hallAnchor)
        {
            areaAnchor.FromObject(hallAnchor);
            areaAnchor.rotation = Vector3.zero;

            ApplyAnchor(null);
            HBLog.Debug("-- thing anchor position: " + areaAnchor.position);
        }
    }
}
