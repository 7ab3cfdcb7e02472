/*
 * Drives a single UIMeshLine on this object as a two-point segment. InitData must run before
 * SetLine, which sets the width and then the endpoints.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenShowLine : MonoBehaviour
{

    private UIMeshLine uIMeshLine;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void InitData()
    {
        uIMeshLine = GetComponent<UIMeshLine>();
    }

    /// <summary>
    /// 调整线段，start，end是线段两端的位置，width 宽度
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <param name="width"></param>
    public void SetLine(Vector2 start, Vector2 end, float width = 1)
    {
        uIMeshLine.Width = width;
        SetSegmentPos(uIMeshLine, start, end);
    }

    /// <summary>
    /// Rebuilds the point list unless it holds exactly two points, in which case those two points
    /// are moved in place.
    /// </summary>
    private void SetSegmentPos(UIMeshLine uIMeshLine, Vector2 p0, Vector2 p1)
    {
        if (uIMeshLine.GetPointCount() != 2)
        {
            uIMeshLine.Points.Clear();
            uIMeshLine.Points.Add(new LinePoint(p0));
            uIMeshLine.Points.Add(new LinePoint(p1));
        }
        else
        {
            uIMeshLine.SetPointPosition(0, p0);
            uIMeshLine.SetPointPosition(1, p1);
        }
    }
}
