/*
 * Builds and lays out the left tool panel. InitData looks up the UI parts once, reads an XML list
 * of drawing tools from Resources and instantiates a prefab for each entry under the scroll
 * content. ChangeHeight then arranges those prefabs in rows and sizes the content. The frame
 * toggle shows or hides the list and recolours its label, OnCancelClick aborts a rectangle
 * drawing, and SetShowLable updates the zoom text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using UnityEngine.UI;
using System;

public class KTLeftPlaneManage : MonoBehaviour
{
    List<DrawData> drawDatalist = new List<DrawData>();
    /// <summary>
    /// Resources folder that holds the Item and ItemLine prefabs.
    /// </summary>
    public static string prefabeDirectory2DPath = "KTModel/Prefabes/";

    private string loadTextPath = "KTModel/TextFile/KTDrawText";

    /// <summary>
    /// Layout sizes used by ChangeHeight and CreatClassificItem. bottomSpace and rightSpace are
    /// never assigned here, so they stay 0.
    /// </summary>
    float itemWidth = 115;
    float itemHeight = 147;
    float hspace = 10;
    float vspace = 10;
    float topSpace = 18;
    float leftSpave = 20;
    float lineHeight = 20;

    Toggle frameToggle;
    GameObject baseShowObj;
    RectTransform baseShowContent;
    Text frameToggleText;
    RectTransform framRect;
    Text showDrawLable;

    Text showScaleText;

    Color normalColor;
    /// <summary>
    /// InitData hides this hint node, and OnCancelClick hides it again after a cancel.
    /// </summary>
    [HideInInspector]
    public GameObject tipControllNode;
    Button cancelBut;

    Color heightColor = new Color(254 / 255f, 62 / 255f, 98 / 255f, 1f);

    float bottomSpace;
    float rightSpace;

    bool isInit = false;
    /// <summary>
    /// 初始化数据
    /// </summary>
    public void InitData()
    {
        if (isInit)
        {
            return;
        }
        isInit = true;
        baseShowObj = transform.Find("ShowList/BaseShow").gameObject;
        baseShowContent = baseShowObj.transform.Find("Viewport/Content").GetComponent<RectTransform>();
        frameToggle = transform.Find("ToolTogleGroup/HallFrameToggle").GetComponent<Toggle>();
        framRect = frameToggle.GetComponent<RectTransform>();
        showDrawLable = transform.Find("ToolTogleGroup/HallFrameToggle/Label").GetComponent<Text>();
        frameToggleText = frameToggle.transform.Find("Label").GetComponent<Text>();
        normalColor = frameToggleText.color;
        showScaleText = transform.Find("ShowScaleText").GetComponent<Text>();
        frameToggle.onValueChanged.AddListener(OnFrameToggleChange);

        showDrawLable.text = "创建户型工具";
        // Set after the listener is added, so if the toggle was off, OnFrameToggleChange runs and
        // shows the list.
        frameToggle.isOn = true;

        tipControllNode = transform.Find("TipControllNode").gameObject;
        cancelBut = transform.Find("TipControllNode/Cancel").GetComponent<Button>();
        cancelBut.onClick.AddListener(OnCancelClick);
        tipControllNode.SetActive(false);

        frameToggleText.color = heightColor;
        showScaleText.text = "缩放100%";
        LoadTextFile();
        OnChangeContentHeight();
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    /// <summary>
    /// Places children left to right and sets the content height, with y growing more negative
    /// downward from -topSpace. An item takes itemWidth plus hspace and wraps when it would pass
    /// the width minus rightSpace. Example: at width 400, three items land at x 20, 145 and 270,
    /// all at y -18, and the height becomes 18+157=175.
    /// </summary>
    void ChangeHeight(RectTransform rect)
    {
        int count = rect.childCount;
        float currentWidth = leftSpave;
        float currentHeight = -topSpace;
        bool isOpen = false;
        for (int i = 0; i < count; i++)
        {
            RectTransform child = rect.GetChild(i).GetComponent<RectTransform>();
            KTLeftItem item = child.GetComponent<KTLeftItem>();
            if (item)
            {
                float tempx = 0;
                if (currentWidth + itemWidth + hspace <= rect.rect.width - rightSpace)
                {
                    tempx = currentWidth;
                    currentWidth += itemWidth + hspace;
                }
                else
                {
                    currentWidth = leftSpave;
                    tempx = currentWidth;
                    currentWidth += itemWidth + hspace;
                    currentHeight -= itemHeight + vspace;
                }
                child.anchoredPosition = new Vector2(tempx, currentHeight);
            }
            else
            {
                // A child without KTLeftItem counts as a divider: it moves below the current row,
                // sits there, then reserves lineHeight plus vspace so that the next item starts a
                // fresh row at leftSpave.
                currentHeight -= itemHeight + vspace;
                child.anchoredPosition = new Vector2(leftSpave, currentHeight);
                currentWidth = leftSpave;
                currentHeight -= lineHeight + vspace;
                isOpen = true;
            }
        }

        if (count > 0)
        {
            currentHeight -= itemHeight + vspace;
        }

        // Adds one extra line height when any divider was seen, on top of the final row's height
        // added above.
        if (isOpen)
        {
            currentHeight -= lineHeight + vspace;
        }
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, -currentHeight + bottomSpace);
    }


    /// <summary>
    /// 读取本地文件
    /// </summary>
    void LoadTextFile()
    {
        drawDatalist.Clear();
        // Destroys the existing items first, so the panel only ever shows entries from this read.
        ClearClassificData();
        // A null XmlResolver stops external DTDs and entities from being fetched during parsing.
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        TextAsset txt = Resources.Load<TextAsset>(loadTextPath);
        if (txt == null)
        {
            Debug.Log(loadTextPath + "is not exist.");
            return;
        }
        xmlDoc.LoadXml(txt.text);
        // Expects a root element named UIEelement. Only its child elements named Item become
        // DrawData, and an unknown typeName leaves drawHallType at its default.
        XmlNodeList nodeList = xmlDoc.SelectSingleNode("UIEelement").ChildNodes;

        foreach (XmlElement xe in nodeList)
        {
            DrawData drawData = new DrawData();
            if (xe.Name == "Item")
            {
                drawData.ClassificSpritePath = xe.GetAttribute("texturePath");
                drawData.ShowName = xe.GetAttribute("showName");
                drawData.ByName = xe.GetAttribute("byName");
                switch (xe.GetAttribute("typeName"))
                {
                    case "Line":
                        drawData.drawHallType = DrawHallType.Line;
                        break;
                    case "SegmentLine":
                        drawData.drawHallType = DrawHallType.SegmentLine;
                        break;
                }
                drawDatalist.Add(drawData);
            }
        }
        LoadUIItem(drawDatalist);
    }

    void LoadUIItem(List<DrawData> drawdatas)
    {
        if (drawdatas == null || drawdatas.Count <= 0)
        {
            Debug.Log("Don't read textAssets or textAssets is not data.");
            return;
        }
        for (int i = 0; i < drawdatas.Count; i++)
        {
            CreatClassificItem(drawdatas[i]);
        }
    }


    /// <summary>
    /// 取消鼠标的左键绘制
    /// </summary>
    public void OnCancelClick()
    {
        // Nothing happens unless a rectangle drawing is in progress; otherwise the state and
        // canvas are reset and the hint is hidden.
        if (KLinePlaneManage.drawRectState == KLinePlaneManage.DrawRectState.None)
        {
            return;
        }
        KLinePlaneManage.drawRectState = KLinePlaneManage.DrawRectState.None;
        KLinePlaneManage.InitCanvas();
        tipControllNode.SetActive(false);
    }

    /// <summary>
    /// 根据图形的material等条件创建uiItem
    /// </summary>
    /// <param name="drawData"></param>
    void CreatClassificItem(DrawData drawData)
    {
        
        // Line entries get the Item prefab at itemWidth by itemHeight, named by ShowName and given
        // their icon. SegmentLine entries get the ItemLine divider at lineHeight tall, named by
        // ByName, and any other type creates nothing. Positions are zeroed here because
        // ChangeHeight sets the real ones.
        if (drawData.drawHallType == DrawHallType.Line)
        {
            GameObject classificItem = GameObject.Instantiate(Resources.Load<GameObject>(prefabeDirectory2DPath + "Item"));
            // SetParent keeps the world position by default, so the scale and anchored position
            // are reset right after it.
            classificItem.transform.SetParent(baseShowContent);
            classificItem.transform.localScale = Vector3.one;
            RectTransform rect = classificItem.transform as RectTransform;//设置保持坐标的位置
            rect.anchoredPosition = Vector2.zero;
            rect.sizeDelta = new Vector2(itemWidth, itemHeight);
            classificItem.name = drawData.ShowName;
            Sprite sprite = Resources.Load<Sprite>(drawData.ClassificSpritePath);
            KTLeftItem showItem = classificItem.GetComponent<KTLeftItem>();
            if (showItem != null)
            {
                showItem.drawData = drawData;
                showItem.SetShowItem(sprite, drawData.ShowName);
            }else
            {
                Debug.Log("gameObject is miss DrawUIItem.");
            }

        }else if (drawData.drawHallType == DrawHallType.SegmentLine)
        {
            GameObject classificItem = GameObject.Instantiate(Resources.Load<GameObject>(prefabeDirectory2DPath + "ItemLine"));
            classificItem.transform.SetParent(baseShowContent);
            classificItem.transform.localScale = Vector3.one;
            RectTransform rect = classificItem.transform as RectTransform;//设置保持坐标的位置
            rect.anchoredPosition = Vector2.zero;
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, lineHeight);
            classificItem.name = drawData.ByName;
        }
    }

    /// <summary>
    /// 设置百分比
    /// </summary>
    /// <param name="percent"></param>
    public void SetShowLable(string percent)
    {
        // Inserts percent as given, so "150" shows as 缩放150%.
        showScaleText.text = "缩放" + percent +"%";
    }

    void OnChangeContentHeight()
    {
        // With no children the layout is skipped and the content keeps its current height.
        if (baseShowContent.childCount > 0)
        {
            ChangeHeight(baseShowContent);
        }
    }



    public void OnFrameToggleChange(bool value)
    {
        if (value)
        {
            baseShowObj.SetActive(true);
            frameToggleText.color = heightColor;
        }
        else
        {
            baseShowObj.SetActive(false);
            frameToggleText.color = normalColor;
        }
    }

    private void ClearClassificData()
    {
        // Children are collected first and destroyed afterwards, because DestroyImmediate detaches
        // them at once and would shift the GetChild indices inside a single loop.
        System.Collections.ArrayList arryList = new System.Collections.ArrayList();
        for (int i = 0; i < baseShowContent.childCount; i++)
        {
            arryList.Add(baseShowContent.GetChild(i).gameObject);
        }
        foreach (GameObject value in arryList)
        {
            DestroyImmediate(value);
        }
    }
}
