/*
 * Contract for filling a VertexHelper with a base mesh inside a rectangle.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 网格底图绘制
/// </summary>
public interface IGraphicFactory
{
    VertexHelper DrawBaseMesh(VertexHelper vh, Rect rect);
}
