/*
 * Draws a measuring ruler between two UI points: a label at the midpoint showing the length in
 * metres, a tick across each end, two segments that stop short of the label, and two lines along
 * the full span. InitData must run first; it finds the child objects by path, assigns textures,
 * zeroes positions, reads the scale factor and sets widths. ShowScaleLine then lays everything out
 * through SetScaleLinePos, which fills and sizes the label with CalculatTextWidth, turns it with
 * SetTextBackAngle and places each line with SetSegmentPos.
 */
using UnityEngine;
using UnityEngine.UI;


public class RectScaleLine : MonoBehaviour
{
    private Text showText;                              //显示标尺长度
    private RectTransform backTextRect;                 //显示标尺的UI组件
    private RectTransform segLineNode;                  //外围标尺指示线节点
    private UIMeshLine segmentLine0, segmentLine1, segmentLine2, segmentLine3;   //围绕标尺段的四条边
    private UIMeshLine segDottedLine0, segDottedLine1;  //与标尺连线宽度相等的一条虚线，一条线段加粗的虚线
    /// <summary>
    /// Read only by InitData: with isHide true, Left and Down hide the tick and segment node, while
    /// Up and Right keep it shown.
    /// </summary>
    public SclaeLineType sclaeLineType=SclaeLineType.Left;
    /// <summary>
    /// Starts at 1 and is replaced by KLinePlaneManage.pointWidth in InitData; SetScaleLinePos uses
    /// it both as the length multiplier and as the tick half-length.
    /// </summary>
    private float conversValue = 1;//转换值

    public enum SclaeLineType
    {
        Left,
        Right,
        Up,
        Down
    }

    public void InitData(bool isHide = true)
    {
        segLineNode = transform.Find("ScaleNode").GetComponent<RectTransform>();
        backTextRect = transform.Find("ScaleNode/showNode").GetComponent<RectTransform>();
        showText = transform.Find("ScaleNode/showNode/Text").GetComponent<Text>();

        segmentLine0 = transform.Find("ScaleNode/segment0").GetComponent<UIMeshLine>();
        segmentLine1 = transform.Find("ScaleNode/segment1").GetComponent<UIMeshLine>();
        segmentLine2 = transform.Find("ScaleNode/segment2").GetComponent<UIMeshLine>();
        segmentLine3 = transform.Find("ScaleNode/segment3").GetComponent<UIMeshLine>();


        if (isHide)
        {
            if (sclaeLineType == SclaeLineType.Left || sclaeLineType == SclaeLineType.Down)
            {
                segLineNode.gameObject.SetActive(false);
            }
            else
            {
                segLineNode.gameObject.SetActive(true);
            }           
        }
        else
        {
            segLineNode.gameObject.SetActive(true);
        }
                

        segDottedLine0 = transform.Find("LineNode").GetComponent<UIMeshLine>();
        segDottedLine1 = transform.Find("LineNode/BdottedLine").GetComponent<UIMeshLine>();

        // The long lines are shown exactly when isHide is true; BdottedLine is a child of
        // LineNode, so deactivating segDottedLine0 also hides segDottedLine1.
        if (isHide)
        {
            segDottedLine0.gameObject.SetActive(true);
        }
        else
        {
            segDottedLine0.gameObject.SetActive(false);
        }

        conversValue = KLinePlaneManage.pointWidth;

        Texture2D lineTexture = Resources.Load<Texture2D>("CodeModel/Covers/white");

        segmentLine0.texture = lineTexture;
        segmentLine1.texture = lineTexture;
        segmentLine2.texture = lineTexture;
        segmentLine3.texture = lineTexture;

        segmentLine0.transform.localPosition = Vector3.zero;
        segmentLine1.transform.localPosition = Vector3.zero;
        segmentLine2.transform.localPosition = Vector3.zero;
        segmentLine3.transform.localPosition = Vector3.zero;

        segDottedLine0.texture = lineTexture;
        segDottedLine1.texture = lineTexture;
        segDottedLine0.transform.localPosition = Vector3.zero;
        segDottedLine1.transform.localPosition = Vector3.zero;


        gameObject.transform.localPosition = Vector3.zero;

        // Gives the four ruler lines width 1 and the two long lines widths 3 and 2.
        SetScaleLineWidth(1);
    }


    void Start()
    {

    }


    void Update()
    {

    }

    /// <summary>
    /// 显示标尺
    /// </summary>
    public void ShowScaleLine(Vector2 start, Vector2 end)
    {
        SetScaleLinePos(start, end, conversValue);      
    }


    /// <summary>
    /// 设置标尺
    /// </summary>
    private void SetScaleLinePos(Vector2 p0, Vector2 p1, float pointWidth)
    {
        // The tick half-length equals the factor passed in, so a factor of 5 gives end ticks 10
        // units long, reaching 5 to each side of the endpoint.
        float halfWidth = pointWidth;

        Vector2 direc = (p1 - p0).normalized;
        float distance = Vector2.Distance(p0, p1);

        //计算长度Ｍ
        float showDistance = distance * conversValue 
            * FindUIObject.ktScreenRect.localScale.x * 0.001f;
        // Rounded to one decimal by formatting and parsing back: distance 200, factor 5 and scale
        // 1 give 1.0, so the label reads "1m"; distance 1234 with the same values gives 6.17,
        // shown as "6.2m".
        showDistance = float.Parse(showDistance.ToString("f1"));
        //开始显示
        string showStr = showDistance + "m";
        // CalculatTextWidth also writes the string into the label, so this is where the displayed
        // text is set; the label background is then widened to the summed glyph advances and
        // centred on the midpoint.
        float showWidth = CalculatTextWidth(showStr);
        backTextRect.sizeDelta = new Vector2(showWidth, backTextRect.sizeDelta.y);
        backTextRect.anchoredPosition = p0 + direc * (distance * 0.5f);

        // Read back after resizing; the two inner segments stop 0.8 times this width from the
        // midpoint, leaving a gap of 1.6 label widths for the text.
        float textLength = backTextRect.rect.width;
        SetTextBackAngle(direc);

        /*两侧标尺端线*/
        Vector2 crossDirec = Vector3.Cross(direc, new Vector3(0, 0, 1));

        // crossDirec is direc turned 90 degrees clockwise, (dx, dy) becoming (dy, -dx), so (1, 0)
        // gives (0, -1); the whole ScaleNode is shifted one half-length along it.
        segLineNode.anchoredPosition = crossDirec * halfWidth; ;      
        Vector2 p0Up = p0 + crossDirec * halfWidth;
        Vector2 p0Down = p0 - crossDirec * halfWidth;
        SetSegmentPos(segmentLine0, p0Up, p0Down);

        Vector2 leftSegup = p0;
        Vector2 leftSegDown = p0 + direc * ((distance * 0.5f) - textLength * 0.8f);
        SetSegmentPos(segmentLine1, leftSegup, leftSegDown);

        Vector2 rightSegup = p0 + direc * ((distance * 0.5f) + textLength * 0.8f);
        Vector2 rightSegDown = p0 + direc * distance;
        SetSegmentPos(segmentLine2, rightSegup, rightSegDown);

        Vector2 p1Up = p1 + crossDirec * halfWidth;
        Vector2 p1Down = p1 - crossDirec * halfWidth;
        SetSegmentPos(segmentLine3, p1Up, p1Down);

        //虚线
        SetSegmentPos(segDottedLine0, p0, p1);
        SetSegmentPos(segDottedLine1, p0, p1);
    }


    /// <summary>
    /// 设置标尺背景角度
    /// </summary>
    private void SetTextBackAngle(Vector2 direc)
    {
        // For a direction in the xy plane this cross product is (0, 0, -dy), so axis.z is negative
        // exactly when the ruler points upward; negating the unsigned 0 to 180 angle for those
        // directions gives the clockwise angle from +x.
        Vector3 axis = Vector3.Cross(direc, new Vector3(1.0f, 0, 0));
        float cosAngle = Vector3.Angle(direc, new Vector3(1, 0, 0));

        if (axis.z < 0)
        {
            cosAngle = cosAngle * -1;
        }

        // Directions within 90 degrees of +x turn the label to match the line; the rest get an
        // extra 180 degrees so the text is not upside down, e.g. direction (-1, 0.1) yields -174
        // and a rotation of 354, that is -6 degrees.
        if ((cosAngle >= 0 && cosAngle <= 90) || (cosAngle < 0 && cosAngle >= -90))
        {
            backTextRect.transform.localEulerAngles = new Vector3(0, 0, -cosAngle);

        }
        else if ((cosAngle > 90 && cosAngle <= 180) || (cosAngle < -90 && cosAngle >= -180))
        {
            backTextRect.transform.localEulerAngles = new Vector3(0, 0, 180 - cosAngle);
        }
    }


    /// <summary>
    /// 设置线条宽度
    /// </summary>
    public void SetScaleLineWidth(float width = 1)
    {

        segmentLine0.Width = width;
        segmentLine1.Width = width;
        segmentLine2.Width = width;
        segmentLine3.Width = width;

        segDottedLine0.Width = width+2;
        segDottedLine1.Width = width+1;
    }


    //set the segment of p0 and p1
    private void SetSegmentPos(UIMeshLine uIMeshLine, Vector2 p0, Vector2 p1)
    {
        // Rebuilds the point list when it does not hold exactly two points, otherwise moves the
        // existing two in place.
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


    //计算显示文字的宽度
    private float CalculatTextWidth(string textLable)
    {
        showText.text = textLable;
        Font myFont = showText.font;
        // Glyphs must be in the font texture at this size and style before GetCharacterInfo
        // reports their metrics.
        myFont.RequestCharactersInTexture(showText.text, showText.fontSize, showText.fontStyle);

        float width = 0;

        char[] showChar = showText.text.ToCharArray();

        CharacterInfo characterInfo = new CharacterInfo();

        foreach (char aChar in showChar)
        {
            myFont.GetCharacterInfo(aChar, out characterInfo, showText.fontSize, showText.fontStyle);
            width += characterInfo.advance;
        }
        return width;
    }

}
