/*
 * Lays out a grid over a rectangle centred on the local origin, with horizontal lines stepped
 * upward from the bottom edge and vertical lines stepped rightward from the left edge, each drawn
 * solid or as dashes. segmentSetting must be assigned before DrawBaseMesh runs, which
 * GraphicLineBase does.
 */
using UnityEngine;

public class SegmentGraphicBase : SegmentBase, IGraphicFactory
{
    protected SegmentSettingBase segmentSetting;

    public virtual UnityEngine.UI.VertexHelper DrawBaseMesh(UnityEngine.UI.VertexHelper vh, Rect rect)
    {
        if (!segmentSetting.MeshEnable)
        {
            return vh;
        }
        Vector2 size = rect.size;
        // Only the rect size is used, so the grid spans -size/2 to +size/2 around the origin
        // whatever the rect's position.
        Vector2 firstPoint = new Vector2(-size.x * 0.5f, -size.y * 0.5f);
        if (segmentSetting.HorizontalMeshEnable)
        {
            if (!segmentSetting.imaginaryLine)
            {
                // Lines sit at every multiple of VerticalSpace up to the height: height 100 with
                // space 50 gives lines at y -50, 0 and 50. Each line is centred on its position,
                // so half of meshWidth lies outside the rect at the edges.
                for (float horIndex = 0; horIndex <= size.y; horIndex += segmentSetting.VerticalSpace)
                {
                    Vector2 startPos = firstPoint + new Vector2(0, horIndex);
                    Vector2 endPos = startPos + new Vector2(size.x, 0);
                    vh.AddUIVertexQuad(GetQuad(startPos, endPos, segmentSetting.meshColor, segmentSetting.meshWidth));
                }
            }
            else
            {
                // Dashes are 8 long with a 2-unit gap, so one starts every 10 units while that
                // offset stays below the width, and the last end is clamped to the right edge. For
                // width 25 the dashes run -12.5 to -4.5, -2.5 to 5.5 and 7.5 to 12.5.
                for (float horIndex = 0; horIndex <= size.y; horIndex += segmentSetting.VerticalSpace)
                {
                    float lineW = 8;
                    float lineSpace = 2;
                    Vector2 startPos = firstPoint + new Vector2(0, horIndex);
                    Vector2 endPos = startPos + new Vector2(lineW, 0);
                    float horIndex1 = 0;
                    while (horIndex1 < size.x)
                    {
                        vh.AddUIVertexQuad(GetQuad(startPos, endPos, segmentSetting.meshColor, segmentSetting.meshWidth));
                        startPos = startPos + new Vector2(lineW + lineSpace, 0);
                        endPos = startPos + new Vector2(lineW, 0);
                        if (endPos.x > size.x * 0.5f)
                        {
                            endPos = new Vector2(size.x * 0.5f, endPos.y);
                        }
                        horIndex1 += lineW + lineSpace;
                    }
                }
            }
        }
        if (segmentSetting.VerticalMeshEnable)
        {
            if (!segmentSetting.imaginaryLine)
            {
                for (float verIndex = 0; verIndex <= size.x; verIndex += segmentSetting.HorizontalSpace)
                {
                    Vector2 startPos = firstPoint + new Vector2(verIndex, 0);
                    Vector2 endPos = startPos + new Vector2(0, size.y);
                    vh.AddUIVertexQuad(GetQuad(startPos, endPos, segmentSetting.meshColor, segmentSetting.meshWidth));
                }
            } else
            {
                // Same dash layout as the horizontal case, but along y with the end clamped to the
                // top edge.
                for (float verIndex = 0; verIndex <= size.x; verIndex += segmentSetting.HorizontalSpace)
                {
                    float lineH = 8;
                    float lineSpace = 2;
                    Vector2 startPos = firstPoint + new Vector2(verIndex, 0);
                    Vector2 endPos = startPos + new Vector2(0, lineH);
                    float verIndex1 = 0;
                    while (verIndex1< size.y)
                    {
                        vh.AddUIVertexQuad(GetQuad(startPos, endPos, segmentSetting.meshColor, segmentSetting.meshWidth));
                        startPos = startPos + new Vector2(0, lineH + lineSpace);
                        endPos = startPos + new Vector2(0, lineH);
                        if(endPos.y > size.y*0.5f)
                        {
                            endPos = new Vector2(endPos.x, size.y * 0.5f) ;
                        }

                        verIndex1 += lineH + lineSpace;
                    }
                }
            }

        }
        return vh;
    }
}
