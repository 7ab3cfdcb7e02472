/*
 * Builds a filled UI polygon from an ordered ring of KUIPoint objects and traces curved edges as
 * sampled cubic Bézier vertices. SetPlanePoint finds the KUILine between each pair of neighbours
 * by searching the points' own line lists. It writes the same vertex list into the main mesh and
 * its mask mesh. A thickness label with an integer input field is placed at the corner point that
 * GetMaxXMinY returns. Editing that field resizes the label, moves it and writes the value into
 * the DRegion. Awake must run first, because it resolves the child components that every other
 * method uses.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DorbeLix;

public class KUIPlane : MonoBehaviour
{
    /// <summary>
    /// Model region behind this plane; OnInpuFieldEvent writes the edited thickness into it, so it
    /// must be set before the field is edited.
    /// </summary>
    private DRegion m_region;
    public DRegion dRegion
    {
        set { m_region = value; }
        get { return m_region; }
    }

    //渲染网格面
    private List<KUIPoint> m_points = new List<KUIPoint>();
    /// <summary>
    /// Returns the live list rather than a copy, so callers that modify it change the corners that
    /// GetMaxXMinY scans.
    /// </summary>
    public List<KUIPoint> Points { get { return m_points; } }

    //墙体遮罩
    private UIMeshPlane m_meshPlane, m_maskPlane;
    //墙体厚度
    private RectTransform thickNodeRect, thickNameRect;
    private Text thickNameText;


    private InputField inputField;
    /// <summary>
    /// Replaced in Awake by the mask's initial colour, which the Height colour mode later restores.
    /// </summary>
    private Color normalColor = Color.white;
    void Awake()
    {
        m_meshPlane = transform.GetComponent<UIMeshPlane>();
        m_maskPlane = transform.Find("Mask").GetComponent<UIMeshPlane>();
        // Both meshes share one texture, so their look comes from their colour; the mask stays
        // hidden until SetShowColor turns it on.
        Texture emptyTexture = Resources.Load<Texture>("CodeModel/Covers/white");
        m_meshPlane.texture = emptyTexture;
        m_maskPlane.texture = emptyTexture;
        m_maskPlane.gameObject.SetActive(false);
        normalColor = m_maskPlane.color;

        thickNodeRect = transform.Find("ThickNode").GetComponent<RectTransform>();
        thickNameRect = transform.Find("ThickNode/Text").GetComponent<RectTransform>();
        thickNameText = transform.Find("ThickNode/Text").GetComponent<Text>();

        inputField = transform.Find("ThickNode/InputField").GetComponent<InputField>();
        inputField.contentType = InputField.ContentType.IntegerNumber;
        // Removed again in OnDestroy, so the listener does not outlive this component.
        inputField.onEndEdit.AddListener(OnInpuFieldEvent);

        thickNodeRect.gameObject.SetActive(true);
    }
    void Start()
    {
    }

    void Update()
    {

    }

    private void OnDestroy()
    {
        inputField.onEndEdit.RemoveListener(OnInpuFieldEvent);
    }

    /// <summary>
    /// 设置显示平面points
    /// </summary>
    /// <param name="points"></param>
    /// <param name="region"></param>
    public void SetPlanePoint(List<KUIPoint> points, DRegion region)
    {
        // All three lists are rebuilt from scratch. With two points or fewer they stay empty:
        // nothing is drawn and GetMaxXMinY returns Vector2.zero.
        m_meshPlane.Points.Clear();
        m_maskPlane.Points.Clear();
        m_points.Clear();
        m_region = region;
        //得到平面的所有能renderPoint,为了将贝塞尔线模拟能很好的渲染
        if (points.Count > 2)
        {
            for (int i = 0; i < points.Count; i++)
            {
                // Every input point is kept as a corner, including those whose outgoing edge is
                // skipped below.
                m_points.Add(points[i]);

                KUIPoint startPoint = points[i];
                KUIPoint endPoint = points[(i + 1) % points.Count];
                KUILine line = GetLine(startPoint, endPoint);
                // If no KUILine joins the pair, the edge is dropped entirely and its start vertex
                // is not added to either mesh.
                if (line == null)
                {
                    continue;
                }

                Vector2 point0 = KLinePlaneManage.PointToLine(startPoint.transform.position);
                Vector2 point3 = KLinePlaneManage.PointToLine(endPoint.transform.position);

                Vector2 point1 = KLinePlaneManage.PointToLine(line.leftTangentPos);
                Vector2 point2 = KLinePlaneManage.PointToLine(line.rightTangentPos);

                // When neither tangent segment is reported as intersecting the chord, the edge is
                // drawn straight and only its start vertex is added.
                if (!KUIType.IntersectLineSegment(point0, point3, point0, point1) && !KUIType.IntersectLineSegment(point0, point3, point3, point2))
                {
                    m_meshPlane.Points.Add(point0);
                    m_maskPlane.Points.Add(point0);
                    continue;
                }

                m_meshPlane.Points.Add(point0);
                m_maskPlane.Points.Add(point0);
                //模拟添加贝塞尔曲线上的点
                for (int j = 0; j < KUIType.segmentNum; j++)
                {
                    // For example, with segmentNum = 10 the samples run t = 0.1 to 1.0; the t =
                    // 1.0 sample is dropped, so each curved edge adds its start vertex plus 9
                    // inner vertices.
                    float t = (j + 1f) / KUIType.segmentNum;
                    Vector2 segmentPos = KUIType.GetPointOnCubicCurve(t, point0, point3, point1, point2);
                   
                    //过滤重复顶点
                    if (j >= KUIType.segmentNum - 1)
                    {
                        // The t = 1 sample equals the next edge's start, which the next pass adds.
                        // For the edge that closes the ring, that start is the first vertex.
                        continue;
                    }

                    // Both meshes receive identical vertices, so the mask always covers the filled
                    // area exactly.
                    m_meshPlane.Points.Add(segmentPos);
                    m_maskPlane.Points.Add(segmentPos);
                }
            }
        }
    }

    /// <summary>
    /// Searches only p0's line list and matches the two endpoints in either order, so a line stored
    /// from p1 to p0 is also found. It returns null when p0 is null or no line matches.
    /// </summary>
    private KUILine GetLine(KUIPoint p0, KUIPoint p1)
    {
        KUILine tempLine = null;
        if (p0 == null)
        {
            return tempLine;
        }

        List<KUILine> tempLines = p0.GetLineList();
        for (int i = 0; i < tempLines.Count; i++)
        {
            KUIPoint tempP0 = tempLines[i].startPoint;
            KUIPoint tempP1 = tempLines[i].endPoint;
            if ((tempP0 == p0 && tempP1 == p1) || (tempP0 == p1 && tempP1 == p0))
            {
                tempLine = tempLines[i];
                break;
            }
        }
        return tempLine;
    }

    /// <summary>
    /// 设置平面显示颜色
    /// </summary>
    public void SetShowColor(SelectColorType type, Color color = default(Color))
    {
        // The main mesh is left untouched. Normal hides the mask, Height shows it in its colour
        // from Awake, and Custom shows it in the given colour.
        if (type == SelectColorType.Normal)
        {
            m_maskPlane.gameObject.SetActive(false);
        }
        else if (type == SelectColorType.Height)
        {
            m_maskPlane.gameObject.SetActive(true);
            m_maskPlane.color = normalColor;
        }
        else if (type == SelectColorType.Custom)
        {
            m_maskPlane.gameObject.SetActive(true);
            m_maskPlane.color = color;
        }
    }

    /// <summary>
    /// 当闭面厚度值改变时
    /// </summary>
    public void OnInpuFieldEvent(string value)
    {
        int tempValue = 0;
        // int.TryParse fails on empty text, a lone minus sign or values beyond the int range, and
        // in all these cases the field is reset to "0" and the region is not changed.
        if (int.TryParse(value, out tempValue))
        {
            float tempNodeWidth = thickNameRect.rect.width;
            float inputFieldWidth = ComputeTextLength(inputField.textComponent, inputField.text);
            RectTransform tempRectTransform = inputField.textComponent.GetComponent<RectTransform>();
            // The new width is the label width plus the typed text's advance width, minus twice
            // the text rect's sizeDelta.x. It is measured from the text as typed, before it is
            // normalised below.
            thickNodeRect.sizeDelta = new Vector2(tempNodeWidth + inputFieldWidth - tempRectTransform.sizeDelta.x * 2, thickNodeRect.sizeDelta.y);

            UpdataHumpPos();
            // Writes back the parsed form, so input such as "007" is shown as "7".
            inputField.text = tempValue.ToString();
            if (dRegion.regionThick != tempValue)
            {
                dRegion.regionThick = tempValue;  //填充模块的厚度
            }
        }
        else
        {
            inputField.text = "0";
        }

    }

    /// <summary>
    /// 设置厚度显示状态
    /// </summary>
    public void SetHumpShow(int thick)
    {
        // Hides the thickness node, then loads the value into the field and positions the node for
        // when it is shown again.
        thickNodeRect.gameObject.SetActive(false);
        inputField.text = thick.ToString();
        UpdataHumpPos();
    }

    /// <summary>
    /// 计算文本长度
    /// </summary>
    /// <returns></returns>
    private float ComputeTextLength(Text text, string value)
    {
        float textWidth = 0;

        // RequestCharactersInTexture must come before GetCharacterInfo so the glyphs exist at this
        // size and style. Otherwise the advances read may be empty.
        Font m_font = text.font;
        //加载字符纹理信息
        m_font.RequestCharactersInTexture(value, text.fontSize, text.fontStyle);
        var str = value.ToCharArray();
        CharacterInfo config = new CharacterInfo();
        for (int i = 0; i < str.Length; i++)
        {
            //获取每一个字符的配置信息
            m_font.GetCharacterInfo(str[i], out config, text.fontSize, text.fontStyle);
            // The width is the sum of the per-character advances; an empty string gives 0.
            textWidth += config.advance;
        }
        return textWidth;
    }

    /// <summary>
    /// 厚度显示状态
    /// </summary>
    public void IsShowUpdata(bool isUpdata = true)
    {
        if (isUpdata)
        {
            UpdataHumpPos();
        }
    }

    /// <summary>
    /// 更新厚度中心显示位置
    /// </summary>
    private void UpdataHumpPos()
    {
        // The offset is half the node's size scaled by ktPlaneRect's lossy scale times the node's
        // local scale. For example, a width of 100 with scales of 0.5 and 1 moves the node 25
        // units left of the corner.
        Vector2 maxXMinY = GetMaxXMinY();
        Vector2 rectLocalScale = FindUIObject.ktPlaneRect.transform.lossyScale;
        Vector2 localScale = thickNodeRect.transform.localScale;
        thickNodeRect.transform.position = new Vector3(maxXMinY.x - thickNodeRect.rect.width * 0.5f * rectLocalScale.x * localScale.x, maxXMinY.y + thickNodeRect.rect.height * 0.5f * rectLocalScale.y * localScale.y);
    }

    //获取X坐标最大,Y轴最小的点
    private Vector2 GetMaxXMinY()
    {
        // Without corners, the label falls back to the origin.
        if (m_points.Count <= 0)
        {
            Debug.Log("Plane is not exist uipont");
            return Vector2.zero;
        }

        Vector2 tempMaxMinPos = m_points[0].transform.position;
        for (int i = 1; i < m_points.Count; i++)
        {
            Vector2 tempPos = m_points[i].transform.position;
            if (tempPos.x > tempMaxMinPos.x)
            {
                tempMaxMinPos = tempPos;
                continue;
            }

            if (tempPos.y < tempMaxMinPos.y)
            {
                tempMaxMinPos = tempPos;
                continue;
            }

            if (Mathf.Abs(tempPos.y - tempMaxMinPos.y) < 0.01f && tempPos.x > tempMaxMinPos.x) //当纵坐标一样时
            {
                tempMaxMinPos = tempPos;
            }
        }

        return tempMaxMinPos;
    }

    /// <summary>
    /// 删除当前平面
    /// </summary>
    public void DeletePlane()
    {
        // DestroyImmediate removes the object within this call, so later code in the same frame
        // cannot reach the plane.
        DestroyImmediate(this.gameObject);
    }

}
