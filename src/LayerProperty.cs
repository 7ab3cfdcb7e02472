using UnityEngine;

/// <summary>
/// Maps a thing layer (1 to 5) to its Unity layer: hall things use 21–25, corridor things 26–30.
/// </summary>
public class LayerProperty
{
    /// <summary>
    /// Layers outside 1 to 5 are clamped, so an unset layer (0) gives the first thing layer.
    /// </summary>
    public static int layerValue(int thingLayer, bool inHall)
    {
        int index = Mathf.Clamp(thingLayer, 1, 5) - 1;
        if (inHall)
        {
            return MyGlobal.Layer_Hall_Thing1 + index;
        }
        return MyGlobal.Layer_Corrider_Thing1 + index;
    }
}
