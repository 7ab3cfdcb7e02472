/*
 * Draws a grid of solid or dashed lines as a maskable UI graphic, handing vertex building to a
 * GraphicLineBase on each mesh rebuild.
 */
using UnityEngine;
using UnityEngine.UI;

public class DrawLineMesh : MaskableGraphic
{
    [SerializeField]
    public SegmentSettingBase segmentSetting;

    public SegmentSettingBase Setting
    {
        get
        {
            // Marks the mesh dirty on every read, so fields edited through this property are
            // picked up at the next rebuild.
            SetVerticesDirty();
            return segmentSetting;
        }
    }

    private IGraphicLine m_graphicLine;
    private IGraphicLine graphicLine
    {
        get
        {
            if (m_graphicLine == null)
            {
                m_graphicLine = new GraphicLineBase();
            }
            return m_graphicLine;
        }
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
        Rect rect = GetPixelAdjustedRect();
        graphicLine.DrawGraphicLine(vh, rect, segmentSetting);
    }
}
