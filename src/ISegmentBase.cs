/*
 * Contract for turning a line segment between two points into quad vertices, either returned as an
 * array or added to a VertexHelper, solid or dotted.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 线段网格：把线段做成四边形顶点
/// </summary>
public interface ISegmentBase
{
    UIVertex[] GetQuad(Vector2 startPos, Vector2 endPos, Color color0, float lineWidth = 2);
    VertexHelper GetQuad(VertexHelper vh, Vector2 startPos, Vector2 endPos, Color color0, float lineWidth = 2);
    VertexHelper GetQuadDottedLine(VertexHelper vh, Vector2 startPos, Vector2 endPos, Color color0, float lineWidth = 2);
}
