/*
 * Adapts SegmentGraphicBase to the IGraphicLine interface by storing the passed settings before
 * drawing.
 */
using UnityEngine;
using UnityEngine.UI;

public interface IGraphicLine
{

    VertexHelper DrawGraphicLine(VertexHelper vh, Rect rect, SegmentSettingBase settingBase);
}

public class GraphicLineBase : SegmentGraphicBase, IGraphicLine
{
    public VertexHelper DrawGraphicLine(VertexHelper vh, Rect rect, SegmentSettingBase settingBase)
    {
        // DrawBaseMesh reads the inherited field, so it must be set first.
        segmentSetting = settingBase;
        return DrawBaseMesh(vh, rect);
    }
}
