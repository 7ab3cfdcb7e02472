/*
 * Draws a measuring ruler between two UI points. It shows a rotated label with the length in
 * meters at the midpoint, a segment running from each end toward the label, a perpendicular tick
 * at each end, and an optional dotted line joining the ticks. InitData must run first, because it
 * caches the child components by path and chooses the length conversion factor. ShowScaleLine sets
 * the dotted line and label colors, then hands off to SetScaleLinePos, which measures the text and
 * places every segment through SetSegmentPos.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScaleLine : MonoBehaviour
{

    private Text showText;
    private RectTransform backRect;
    private RectTransform rectTrans;

    private UIMeshLine segmentPoint0;
    private UIMeshLine segmentLine0;

    private UIMeshLine segmentPoint1;
    private UIMeshLine segmentLine1;

    private UIMeshLine segDottedLien;

    private bool isContainPoint = true;
    public bool IsContainPoint
    {
        get { return isContainPoint; }
        set { isContainPoint = value; }
    }

    /// <summary>
    /// Multiplies the on-screen length before conversion to meters. It stays 1 unless InitData
    /// finds a PointLine or AreaDivide draw type.
    /// </summary>
    private float conversValue = 1;

    /// <summary>
    /// Captured from the dotted line in InitData so that ShowScaleLine can restore it after
    /// limitColor has been shown.
    /// </summary>
    private Color normalColor;
    private Color limitColor = Color.red;
    
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Every field filled here is used later without a null check, so this must be called before
    /// the other public methods.
    /// </summary>
    public void InitData()
    {
        rectTrans = transform.GetComponent<RectTransform>();
        backRect = transform.Find("showText").GetComponent<RectTransform>();
        showText = transform.Find("showText/Text").GetComponent<Text>();

        segmentPoint0 = transform.Find("segPoint0").GetComponent<UIMeshLine>();
        segmentLine0 = transform.Find("segLine0").GetComponent<UIMeshLine>();

        segmentPoint1 = transform.Find("segLine1").GetComponent<UIMeshLine>();
        segmentLine1 = transform.Find("segPoint1").GetComponent<UIMeshLine>();

        segDottedLien = transform.Find("segDottedLine").GetComponent<UIMeshLine>();
        segDottedLien.gameObject.SetActive(false);

        if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.PointLine)
        {
            conversValue = PointLineManage.enlargeConversion;
        }
        else if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide)
        {
            conversValue = DivideManage.enlargeConversion;
        }

        normalColor = segDottedLien.color;
    }

    /// <summary>
    /// 绘制刻度线，p0，p1为线的两点，pointWidth为点的宽度
    /// </summary>
    /// <param name="p0"></param>
    /// <param name="p1"></param>
    /// <param name="pointWidth"></param>
    public void ShowScaleLine(Vector2 p0, Vector2 p1, float pointWidth, bool isDottedline = false)
    {
        // When isRepeatLine is set, the dotted line turns red; otherwise it gets the saved color
        // back. The most recent call therefore decides the color.
        if (isDottedline)
        {
            segDottedLien.BDottedLine = true;
            if (PointLineManage.isRepeatLine)
            {
                segDottedLien.color = limitColor;
            }
            else
            {
                segDottedLien.color = normalColor;
            }
            
            segDottedLien.gameObject.SetActive(true);
        }
        else
        {
            segDottedLien.gameObject.SetActive(false);
        }

        //复制测绘图层中的测绘信息时，文本背景色为白色。
        if (PointLineManage.brushType == PointLineManage.BrushType.CopyMeasuring)
        {
            backRect.GetComponent<Image>().color = Color.white;
        }
        else if (PointLineManage.brushType == PointLineManage.BrushType.PointLine)
        {
            // White with alpha 0 makes the background invisible. Brush types other than these two
            // keep whatever color was set before.
            Color txtBgColor = Color.white;
            backRect.GetComponent<Image>().color = new Color(txtBgColor.r, txtBgColor.g, txtBgColor.b, 0);
        }

        SetScaleLinePos(p0, p1, pointWidth, isDottedline);
    }

    public void SetShowtFontSize(int size)
    {
        showText.fontSize = size;
    }

    private void SetScaleLinePos(Vector2 p0, Vector2 p1, float pointWidth, bool isDottedline = false)
    {
        float pointLineWidth = pointWidth;
        if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.PointLine)
        {
            // This is the tick half-length. For example, a pointWidth of 10 gives 7.
            pointLineWidth = pointWidth - 3;
        }

        //绘制测量文本
        Vector2 dir = (p1 - p0).normalized;
        float distance = Vector2.Distance(p0, p1) - 2;
        // Example: p0 (0,0) and p1 (102,0) give a distance of 100, shortened by 2 so the far
        // segment ends just before p1. With conversValue 10 and screen scale 1, this becomes
        // 100*10*0.001 = 1.0, which the f1 rounding shows as "1m".
        float realVal_ConverToMeter = distance * conversValue * FindUIObject.screenNode.localScale.x * 0.001f;
        float val = float.Parse(realVal_ConverToMeter.ToString("f1"));
        string val_s = val + "m";
        // This call also writes val_s into showText.
        float txtWidth = CalculatTextWidth(val_s);
        backRect.sizeDelta = new Vector2(txtWidth, backRect.sizeDelta.y);
        backRect.anchoredPosition = p0 + dir * (distance * 0.5f);
        float backWidth = backRect.rect.width;
        SetTextBackAngle(dir);

        //绘制线段、点
        Vector2 arrowDirect = Vector3.Cross(dir, new Vector3(0, 0, 1));
        // arrowDirect is dir turned a quarter turn clockwise, because (x,y,0)×(0,0,1) = (y,-x,0).
        // The whole ruler shifts along it; for example, pointLineWidth 7 and pointWidth 10 give 4
        // when dotted and 10.5 otherwise.
        if(isDottedline)
        {
            rectTrans.anchoredPosition = arrowDirect*(pointLineWidth*2- pointWidth);
        }
        else
        {
            rectTrans.anchoredPosition = arrowDirect * (pointLineWidth * 2 - pointLineWidth * 0.5f);
        }
        
        Vector2 pp0 = p0 + arrowDirect * pointLineWidth;
        Vector2 pp1 = p0 - arrowDirect * pointLineWidth;
        SetSegmentPos(segmentPoint0, pp0, pp1);

        Vector2 pl0 = p0;
        // The segments stop 0.8 label widths on either side of the midpoint, which leaves a gap
        // 1.6 label widths wide for the text.
        Vector2 pl1 = p0 + dir * (distance * 0.5f - backWidth * 0.8f);
        SetSegmentPos(segmentLine0, pl0, pl1);

        Vector2 pl2 = p0 + dir * (distance * 0.5f + backWidth * 0.8f);
        Vector2 pl3 = p0 + dir * (distance);
        SetSegmentPos(segmentLine1, pl2, pl3);

        Vector2 pp2 = p1 + arrowDirect * pointLineWidth;
        Vector2 pp3 = p1 - arrowDirect * pointLineWidth;
        SetSegmentPos(segmentPoint1, pp2, pp3);

        if (isDottedline)
        {
            // Joins the tick ends on the -arrowDirect side.
            SetSegmentPos(segDottedLien, pp1, pp3);
        }
    }

    private  void SetTextBackAngle(Vector2 direc)
    {
        // For direc (x,y), the z of this cross product is -y, so the angle is made negative when
        // the line points upward.
        Vector3 croVec = Vector3.Cross(direc, new Vector3(1,0,0));
        float degree = Vector3.Angle(direc, new Vector3(1, 0, 0));
        if(croVec.z <0)
        {
            degree *= -1;
        }

        // Example: (-1,1) gives -135 and a rotation of 315, which keeps the text upright instead
        // of upside down. (0,1) gives -90 and a rotation of 90.
        if ((degree >= 0 && degree <= 90) || (degree < 0 && degree >= -90))
        {
            backRect.localEulerAngles = new Vector3(0, 0, -degree);
        }
        else if ((degree > 90 && degree <= 180) || (degree < -90 && degree >= -180))
        {
            backRect.localEulerAngles = new Vector3(0, 0, 180 - degree);
        }
    }

    /// <summary>
    /// 设置线条宽度*
    /// </summary>
    /// <param name="width"></param>
    public void SetScaleLineWidth(float width = 1)
    {
        segDottedLien.Width = width;
        segmentPoint0.Width = width;
        segmentLine0.Width = width;
        segmentPoint1.Width = width;
        segmentLine1.Width = width;
    }
    /// <summary>
    /// Keeps exactly two points on the line: any other count is rebuilt from scratch, otherwise the
    /// two existing points are moved.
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

    private float CalculatTextWidth(string textLable)
    {
        showText.text = textLable;
        Font myFont = showText.font;
        // Rasterizes these characters first so that GetCharacterInfo has glyph data.
        myFont.RequestCharactersInTexture(showText.text, showText.fontSize, showText.fontStyle);
        float realTxtWidth = 0;
        char[] chars = showText.text.ToCharArray();

        CharacterInfo charTemp;
        charTemp = new CharacterInfo();
        foreach (char c in chars)
        {
            myFont.GetCharacterInfo(c, out charTemp, showText.fontSize, showText.fontStyle);
            // The width is the sum of the horizontal advances at the current font size, with no
            // padding.
            realTxtWidth += charTemp.advance;
        }
        return realTxtWidth;
    }
}
