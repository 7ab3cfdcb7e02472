/*
 * Draws a four-sided scale frame from a set of child RectScaleLine components. InitData must run
 * first, since it collects those children, initialises them, hides the frame and resets its local
 * position. ShowRectScale then gives each line the edge that starts at its own index, and SetWidth
 * passes one width to every line.
 */
using System.Collections.Generic;
using UnityEngine;

public class RectScaleFrame : MonoBehaviour
{
    private List<RectScaleLine> rectScaleLines = new List<RectScaleLine>();

    private List<Vector2> m_points = new List<Vector2>();

    /// <summary>
    /// 初始化
    /// </summary>
    public void InitData()
    {
        //查找脚本
        for (int i = 0; i < this.transform.childCount; i++)
        {
            RectScaleLine tempLine = this.transform.GetChild(i).GetComponent<RectScaleLine>();
            if (tempLine)
            {
                tempLine.InitData(true);
                rectScaleLines.Add(tempLine);
            }
        }
        this.gameObject.SetActive(false);
        this.gameObject.transform.localPosition = Vector3.zero;
    }


    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// 显示边框
    /// </summary>
    /// <param name="points"></param>
    public void ShowRectScale(List<Vector2> points)
    {
        // Any count other than four is rejected and leaves the lines where they were.
        if (points.Count != 4)
        {
            Debug.Log("rect point not equal 4");
            return;
        }

        m_points.Clear();
        //拷贝数据
        for (int i = 0; i < points.Count; i++)
        {
            m_points.Add(points[i]);
        }

        //设置位置
        for (int i = 0; i < rectScaleLines.Count; i++)
        {
            RectScaleLine tempLine = rectScaleLines[i].GetComponent<RectScaleLine>();
            if (tempLine)
            {
                Vector2 startPos = m_points[i];
                Vector2 endPos = m_points[(i + 1) % rectScaleLines.Count];
                // A line is drawn only when its type matches its index: Left at 0, Up at 1, Right
                // at 2, Down at 3. For example, with corners A, B, C, D the Up line draws B to C
                // only if it is the second child found.
                if (tempLine.sclaeLineType == RectScaleLine.SclaeLineType.Left)
                {
                    if (i == 0)
                    {
                        tempLine.ShowScaleLine(startPos, endPos);
                    }
                }
                else if (tempLine.sclaeLineType == RectScaleLine.SclaeLineType.Up)
                {
                    if (i == 1)
                    {
                        tempLine.ShowScaleLine(startPos, endPos);
                    }
                }
                else if (tempLine.sclaeLineType == RectScaleLine.SclaeLineType.Right)
                {
                    if (i == 2)
                    {
                        tempLine.ShowScaleLine(startPos, endPos);
                    }
                }
                else if (tempLine.sclaeLineType == RectScaleLine.SclaeLineType.Down)
                {
                    if (i == 3)
                    {
                        tempLine.ShowScaleLine(startPos, endPos);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 设置宽度
    /// </summary>
    /// <param name="width"></param>
    public void SetWidth(float width)
    {
        // Applies the width to every collected line, whether or not it is currently shown.
        for (int i = 0; i < rectScaleLines.Count; i++)
        {
            RectScaleLine tempLine = rectScaleLines[i].GetComponent<RectScaleLine>();
            if (tempLine)
            {
                tempLine.SetScaleLineWidth(width);
            }
        }
    }
}
