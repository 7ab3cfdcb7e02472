/*
 * Draws dimension lines around a selected 2D element. InitData collects the ScaleLine children in
 * child order. ShowMeasuring converts the element's world corners into this node's local space and
 * gives the bottom edge to the first line and the left edge to the second. The point width depends
 * on the current drawing mode. Passing null hides the whole node.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 选中2D元素的尺寸标注：第一条刻度线标长度(下边)，第二条标宽度(左边)
/// </summary>
public class UIMeasuring : MonoBehaviour
{
    //当前标注的元素
    public RectTransform target;

    private List<ScaleLine> scaleLines = new List<ScaleLine>();
    private Vector3[] corners = new Vector3[4];

    public void InitData()
    {
        scaleLines.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            ScaleLine line = transform.GetChild(i).GetComponent<ScaleLine>();
            if (line)
            {
                line.InitData();
                scaleLines.Add(line);
            }
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 按元素四角在本节点下的位置画刻度线，元素为空时隐藏
    /// </summary>
    public void ShowMeasuring(RectTransform rect)
    {
        target = rect;
        if (rect == null)
        {
            Hide();
            return;
        }
        gameObject.SetActive(true);
        // Moved to the end of its siblings so the lines draw above the parent's other children.
        transform.SetAsLastSibling();
        //左下、左上、右上、右下
        rect.GetWorldCorners(corners);
        Vector2 leftBottom = transform.InverseTransformPoint(corners[0]);
        Vector2 leftTop = transform.InverseTransformPoint(corners[1]);
        Vector2 rightBottom = transform.InverseTransformPoint(corners[3]);
        // Area dividing uses DivideManage's point width; any other mode uses PointLineManage's.
        float pointWidth = FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide ? DivideManage.PointWidth : PointLineManage.PointWidth;
        if (scaleLines.Count > 0)
        {
            scaleLines[0].ShowScaleLine(leftBottom, rightBottom, pointWidth);
        }
        if (scaleLines.Count > 1)
        {
            //从上往下画，刻度线偏向元素外侧
            scaleLines[1].ShowScaleLine(leftTop, leftBottom, pointWidth);
        }
    }

    public void SetLineWidth(float width)
    {
        for (int i = 0; i < scaleLines.Count; i++)
        {
            scaleLines[i].SetScaleLineWidth(width);
        }
    }
}
