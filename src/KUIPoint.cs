/*
 * A clickable vertex of the line editor that keeps the KUILine objects attached to it and displays
 * an icon, an index label and two tangent handles. KUIPlane reads its line list to find the edges
 * between neighbouring vertices. ShowTangent positions the handles from those lines and uses the
 * stored tangent when one is set, or a default offset along the line otherwise. The index label's
 * text is also the value GetID parses, so SetID is expected to run before GetID.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DorbeLix;

public class KUIPoint : MonoBehaviour
{
    //连接线集合
    private List<KUILine> lines = new List<KUILine>();
    private DPoint m_dPoint;
    public DPoint dPoint
    {
        set { m_dPoint = value; }
        get { return m_dPoint; }
    }
    public Vector3 Position
    {
        set { this.transform.position = value; }
        get { return this.transform.position; }
    }

    [HideInInspector]
    public Color normalColor = Color.black;
    /// <summary>
    /// Highlight colour for hover. normalColor is overwritten in InitData with the Icon's colour in
    /// the prefab.
    /// </summary>
    public Color heightColor = new Color(194f / 255, 222f / 255, 255f / 255, 1);

    private Image showImage;
    private Text showId;

    private GameObject tangentNodeObj;
    private TangentControll leftTangentHandle, rightTangentHandle;

    void Awake()
    {
        // Runs InitData from Awake, so the Text, Icon and TangentNode/Left and TangentNode/Right
        // children must exist when the object is created.
        InitData();
    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    private void InitData()
    {
        showId = transform.Find("Text").GetComponent<Text>();
        showImage = transform.Find("Icon").GetComponent<Image>();
        normalColor = showImage.color;
        tangentNodeObj = transform.Find("TangentNode").gameObject;
        leftTangentHandle = transform.Find("TangentNode/Left").GetComponent<TangentControll>();
        rightTangentHandle = transform.Find("TangentNode/Right").GetComponent<TangentControll>();
        // Each handle holds a reference back to this point. Both handles start hidden.
        leftTangentHandle.kUIPoint = this;
        rightTangentHandle.kUIPoint = this;
        ShowTangent(false);
    }

    void Start()
    {
    }

    void Update()
    {

    }

    /// <summary>
    /// 设置原点显示颜色
    /// </summary>
    /// <param name="type"></param>
    public void SetShowColor(SelectColorType type, Color color = default(Color))
    {
        if (type == SelectColorType.Normal)
        {
            showImage.color = normalColor;
        }
        else if (type == SelectColorType.Height)
        {
            showImage.color = heightColor;
        }
        else if (type == SelectColorType.Custom)
        {
            showImage.color = color;
        }
    }

    /// <summary>
    /// 设置宽度
    /// </summary>
    /// <param name="width"></param>
    public void SetWidth(float width)
    {
        RectTransform tempRect = showImage.GetComponent<RectTransform>();
        tempRect.sizeDelta = new Vector2(width, width);
    }

    /// <summary>
    /// 设置ID显示
    /// </summary>
    /// <param name="index"></param>
    /// <param name="isShow"></param>
    public void SetID(int index, bool isShow = true)
    {
        showId.gameObject.SetActive(isShow);
        //处理位置的问题
        RectTransform tempRectTransform = showId.GetComponent<RectTransform>();
        // CalculatTextWidth also writes the label text, which is what GetID parses later.
        float width = CalculatTextWidth(index.ToString());
        tempRectTransform.sizeDelta = new Vector2(width, tempRectTransform.sizeDelta.y);
        // The GameObject is renamed to the index as well, so the object's name matches its label.
        this.gameObject.name = index.ToString();
    }

    /// <summary>
    /// 计算文本宽度
    /// </summary>
    /// <param name="textLable"></param>
    /// <returns></returns>
    private float CalculatTextWidth(string textLable)
    {
        showId.text = textLable;
        Font m_font = showId.font;
        //加载字符纹理信息
        m_font.RequestCharactersInTexture(showId.text, showId.fontSize, showId.fontStyle);
        float lg = 0.0f;
        char[] chars1 = showId.text.ToCharArray();
        CharacterInfo config = new CharacterInfo();
        foreach (var ch in chars1)
        {
            //获取每一个字符的配置信息
            m_font.GetCharacterInfo(ch, out config, showId.fontSize, showId.fontStyle);
            lg += config.advance;
        }
        return lg;
    }

    /// <summary>
    /// 获取ID
    /// </summary>
    /// <returns></returns>
    public int GetID()
    {
        // int.Parse throws if the label text is not an integer.
        return int.Parse(showId.text);
    }

    /// <summary>
    /// 得到连接线
    /// </summary>
    /// <returns></returns>
    public List<KUILine> GetLineList()
    {
        return lines;
    }

    /// <summary>
    /// 增加连接线
    /// </summary>
    public void AddLine(KUILine lineItem)
    {
        if (lineItem == null)
        {
            Debug.LogError("Add lineItem is not exist.");
            return;
        }

        if (!lines.Contains(lineItem))
        {
            lines.Add(lineItem);
        }
    }

    /// <summary>
    /// 显示切线
    /// </summary>
    public void ShowTangent(bool isShow)
    {
        // The node is enabled first and then hidden again when there are no lines. When there are
        // more than two lines it stays active but only logs a warning, and the handles are not
        // repositioned.
        tangentNodeObj.SetActive(isShow);
        if (!isShow)
        {
            return;
        }
        if (lines.Count <= 0)
        {
            tangentNodeObj.SetActive(false);
        }
        else if (lines.Count == 1) //当只有一根线时
        {
            leftTangentHandle.gameObject.SetActive(true);
            rightTangentHandle.gameObject.SetActive(false);
            KUILine tempLinkLine = lines[0]; //哪个点连接的这根线
            SetTouchPointPos(tempLinkLine, leftTangentHandle);
        }
        else if (lines.Count == 2)
        {
            leftTangentHandle.gameObject.SetActive(true);
            rightTangentHandle.gameObject.SetActive(true);

            KUILine tempFirst = lines[0];
            KUILine tempSecond = lines[1];
            // Whether this point is the start of the first line decides which handle serves which
            // line. The handle for the line that starts here is the right handle.
            if (tempFirst.startPoint == this)
            {
                SetTouchPointPos(tempFirst, rightTangentHandle);
                SetTouchPointPos(tempSecond, leftTangentHandle);
            }
            else
            {
                SetTouchPointPos(tempFirst, leftTangentHandle);
                SetTouchPointPos(tempSecond, rightTangentHandle);
            }
        }
        else
        {
            Debug.LogWarning(this.GetType() + "/ShowTangent()/point connect line more than 2.");
        }
    }

    /// <summary>
    /// 设置控制点位置
    /// </summary>
    /// <param name="uILine"></param>
    /// <param name="tangentControll"></param>
    private void SetTouchPointPos(KUILine uILine, TangentControll tangentControll)
    {
        if (uILine != null)
        {
            // If the two endpoints coincide, Unity's normalized returns a zero vector and the
            // default handle sits on the point itself.
            Vector3 normalLinePos = (uILine.endPos - uILine.startPos).normalized;
            if (uILine.startPoint == this)
            {
                // Vector2.zero marks an unset tangent, so a tangent placed exactly at the origin
                // is replaced by the default offset.
                if (uILine.leftTangentPos != Vector2.zero)
                {
                    tangentControll.SetLinePoint(uILine.startPos, uILine.leftTangentPos);
                }
                else
                {
                    // The default handle is initDis units from the point along the line. For
                    // example, a line running along +x puts it 30 units to the right of the start.
                    tangentControll.SetLinePoint(uILine.startPos, transform.position + normalLinePos * initDis);
                }
            }
            else if (uILine.endPoint == this)
            {
                if (uILine.rightTangentPos != Vector2.zero)
                {
                    tangentControll.SetLinePoint(uILine.endPos, uILine.rightTangentPos);
                }
                else
                {
                    tangentControll.SetLinePoint(uILine.endPos, transform.position - normalLinePos * initDis);
                }
            }
        }
    }

    /// <summary>
    /// Default handle distance, in world units, for lines that have no stored tangent.
    /// </summary>
    private float initDis = 30;
    /// <summary>
    /// 设置线的左切线
    /// </summary>
    /// <param name="pos"></param>
    public void SetLeftTangent(Vector2 pos)
    {
        Vector2 startPoint = transform.position;
        leftTangentHandle.SetLinePoint(startPoint, pos);
    }

    /// <summary>
    /// 设置线的右切线
    /// </summary>
    /// <param name="pos"></param>
    public void SetRightTangent(Vector2 pos)
    {
        Vector2 startPoint = transform.position;
        rightTangentHandle.SetLinePoint(startPoint, pos);
    }

    /// <summary>
    /// 移除线
    /// </summary>
    public void RemoveLine(KUILine lineItem)
    {
        if (lineItem == null)
        {
            Debug.LogError("Add lineItem is not exist.");
            return;
        }

        if (lines.Contains(lineItem))
        {
            lines.Remove(lineItem);
        }
    }

    /// <summary>
    /// 删除当前的点
    /// </summary>
    public void DeletePoint()
    {
        // DestroyImmediate does not remove this point from the lines in its list.
        DestroyImmediate(this.gameObject);
    }

}
