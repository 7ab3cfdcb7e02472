/*
 * Displays one DLine as a cubic curve between two linked KUIPoint views, redrawn through a
 * UIMeshLine with a RectScaleLine beside it. Awake finds both components and records the mesh's
 * starting colour as the normal colour, so it must run before any other call. Tangent handles are
 * stored in screen pixels and converted back to line units whenever the curve is rebuilt.
 * KLinePlaneManage sets the end points, tangents and colours; DeleteLine unlinks the line from its
 * points before destroying it.
 */
using UnityEngine;
using DorbeLix;

public class KUILine : MonoBehaviour
{
    private DLine m_dline;
    /// <summary>
    /// 线的数据结构不重新定义，使用原来的DTrim类
    /// </summary>
    public DLine DLine
    {
        get { return m_dline; }
        set { m_dline = value; }
    }
    private UIMeshLine uIMeshLine;
    private KUIPoint _startPoint;
    private KUIPoint _endPoint;
    private bool _isOutLine = false;
    private float _width;
    private Vector2 _leftTangentPos = Vector2.zero;
    private Vector2 _rightTangentPos = Vector2.zero;
    private Color normalColor = Color.white;
    /// <summary>
    /// Colour for the Height selection state.
    /// </summary>
    public Color heightColor = Color.white;
    /// <summary>
    /// Colour applied to outer-frame lines, both when created and when deselected.
    /// </summary>
    public Color outFrameColor = Color.white;
    private RectScaleLine rectScaleLine;

    public KUIPoint startPoint
    {
        get { return _startPoint; }
        set
        {
            if (value != _startPoint)
            {
                _startPoint = value;
            }
        }
    }

    public KUIPoint endPoint
    {
        get { return _endPoint; }
        set
        {
            if (value != _endPoint)
            {
                _endPoint = value;
            }
        }
    }

    public Vector2 startPos
    {
        get
        {
            if (_startPoint == null)
            {
                Debug.Log(GetType() + "/_startPoint is null");
                return Vector2.zero;
            }
            // Returns the linked point's screen position; with no linked point it logs and returns
            // zero.
            return _startPoint.Position;
        }
        set
        {
            if (_startPoint != null)
            {
                _startPoint.Position = value;
            }
        }
    }

    public Vector2 endPos
    {
        get
        {
            if (_endPoint == null)
            {
                Debug.Log(GetType() + "/_endPoint is null");
                return Vector2.zero;
            }
            return _endPoint.Position;
        }
        set
        {
            if (_endPoint != null)
            {
                _endPoint.Position = value;
            }
        }
    }

    public bool IsOutLine
    {
        get { return _isOutLine; }
        set { _isOutLine = value; }
    }

    public Vector2 leftTangentPos
    {
        get { return _leftTangentPos; }
        set { _leftTangentPos = value; }
    }
    public Vector2 rightTangentPos
    {
        get { return _rightTangentPos; }
        set { _rightTangentPos = value; }
    }

    public float Width
    {
        get { return _width; }
        set
        {
            _width = value;
            // Setting Width before Awake has found the UIMeshLine throws.
            uIMeshLine.Width = _width;
        }
    }

    void Awake()
    {
        uIMeshLine = transform.GetComponent<UIMeshLine>();
        Texture texture = Resources.Load("CodeModel/Covers/white") as Texture;
        uIMeshLine.texture = texture;
        // The colour set on the mesh at creation becomes the colour restored for the Normal state.
        normalColor = uIMeshLine.color;
        rectScaleLine = transform.Find("ScaleLine").GetComponent<RectScaleLine>();
        rectScaleLine.InitData(false);
    }

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// 设置线段的起止点
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    public void SetLinePoint(Vector2 start, Vector2 end)
    {
        // The width falls back to 2 only while no width has been set through Width.
        uIMeshLine.Points.Clear();
        Vector2 startLine = start;
        Vector2 endLine = end;

        if (_width <= 0f)
        {
            uIMeshLine.Width = 2.0f;
        }
        rectScaleLine.ShowScaleLine(start, end);
        uIMeshLine.Points.Add(new LinePoint(startLine));
        // Tangents go from screen pixels back to line units so all four control points share the
        // units of start and end.
        Vector2 p0 = KLinePlaneManage.PointToLine(_leftTangentPos);
        Vector2 p1 = KLinePlaneManage.PointToLine(_rightTangentPos);
        for (int i = 0; i < KUIType.segmentNum; i++)
        {
            // Samples t = 1/n … 1 after the starting point, e.g. segmentNum 4 gives t 0.25, 0.5,
            // 0.75, 1.0 and five mesh points in all.
            float t = (float)(i + 1) / (float)(KUIType.segmentNum);
            Vector2 pixel = KUIType.GetPointOnCubicCurve(t, startLine, endLine, p0, p1);
            uIMeshLine.Points.Add(new LinePoint(pixel));
        }
    }

    /// <summary>
    /// 切换线段的选中颜色
    /// </summary>
    /// <param name="isShow"></param>
    public void SetShowColor(SelectColorType type, Color color = default(Color))
    {
        if (type == SelectColorType.Normal)
        {
            uIMeshLine.color = normalColor;
        }
        else if (type == SelectColorType.Height)
        {
            uIMeshLine.color = heightColor;
        }
        else if (type == SelectColorType.Custom)
        {
            // Custom with no colour argument gets default(Color), which is fully transparent
            // black.
            uIMeshLine.color = color;
        }
    }

    /// <summary>
    /// 初始化切线位置
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    public void InitTangentPos(Vector2 start, Vector2 end)
    {
        _leftTangentPos = KLinePlaneManage.LineToPoint(start);
        _rightTangentPos = KLinePlaneManage.LineToPoint(end);
    }


    /// <summary>
    /// 删除连线
    /// </summary>
    public void DeleteLine()
    {
        // Unlinks from both points only when both are set. A line with one end linked keeps that
        // point's reference to it.
        if (startPoint != null && endPoint != null)
        {
            startPoint.RemoveLine(this);
            endPoint.RemoveLine(this);
        }
        // DestroyImmediate removes the object at once, so later child scans of the line container
        // in the same frame no longer find it.
        DestroyImmediate(gameObject);
    }
}
