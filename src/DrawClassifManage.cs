/*
 * Builds a Unity UI panel for a 2D hall drawing tool and places scene elements on the plan.
 * InitData runs once. It finds child controls by fixed hierarchy paths, hooks up the toggle and
 * button listeners and initializes three sub-panels that it also stores in static fields. It then
 * reads an XML text resource into DrawData entries, creates one prefab per entry in one of two
 * scroll contents, and lays those out in a wrapping grid. ChangeClassifyMode and the frame toggle
 * handler both read the static FindUIObject.drawLineType to choose between the base list and the
 * divide list. The static LoadSceneElement creates a scene-element prefab under
 * FindUIObject.thingElement, sizes and places it from a SceneElementData, and records it in
 * PointLineManage.colliderObj.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Xml;
using System.Globalization;
using FenvoVan;
using System;

public class DrawClassifManage : MonoBehaviour {

    /// <summary>
    /// Resources path with no file extension, loaded as a TextAsset in LoadTextFile; the XML's root
    /// element must be named UIEelement.
    /// </summary>
    private string loadTextPath = "2DHall/TextFile/DrawHallText";//XML保存的

    private Toggle frameToggle;
    private Toggle toolTextureToggle;
    private GameObject baseShowObj;
    private RectTransform baseShowContent;
    private GameObject divideObj;
    private RectTransform divideContent;

    /// <summary>
    /// Entries parsed from the XML; LoadTextFile clears and refills the list, so it only ever holds
    /// the latest load.
    /// </summary>
    private List<DrawData> drawDatalist = new List<DrawData>();

    /// <summary>
    /// Static so other code can reach the sub-panel without a reference to this component; each
    /// first-time InitData overwrites it.
    /// </summary>
    public static TexturePanleManage texturePanleManage;

    private Toggle materialTg;
    private Text materialText;
    public static MaterialPanleManage materialPanleManage;//更换墙壁材料

    Toggle thingToggle;
    Text thingLable;
    public static DivThingPlaneManage divThingPlane;

    private Text frameToggleText;
    private Text textureTgText;


    private RectTransform framRect;//框类别中，墙体房间等划分方式的标题背景
    private RectTransform toggleGropRect;
    /// <summary>
    /// The active toggle's label is drawn in heightColor; normalColor is captured from the frame
    /// label in InitData and restores it when the toggle turns off.
    /// </summary>
    private Color heightColor = Color.white;
    private Color normalColor;

    private Text showScaleText;

    /// <summary>
    /// Layout sizes in UI units, read by ChangeHeight and CreatClassificItem; only DrawUIItem rows
    /// use itemWidth and itemHeight.
    /// </summary>
    private float itemWidth = 115;//展示物品的宽
    private float itemHeight = 147;//展示物品的高
    private float hspace = 10;
    private float vspace = 10;
    private float topSpace = 18;
    private float bottomSpace = 0;
    private float leftSpave = 20;
    private float rightSpace = 0;
    /// <summary>
    /// Height of the separator rows made for SegmentLine entries.
    /// </summary>
    float lineHeight = 20;

    private Button cancelBut;//取消绘制控件
    /// <summary>
    /// Strip with the cancel button; InitData hides it and OnCancelClick hides it again after a
    /// drawing is cancelled.
    /// </summary>
    [HideInInspector]
    public GameObject tipControllNode;

    private Text showDrawLable;//对应显示当前的绘制状态

    /// <summary>
    /// Set on the first InitData so later calls return at once and do not add listeners or list
    /// items a second time.
    /// </summary>
    private bool isInit = false;

    /// <summary>
    /// The order of steps matters. ShowToggleState needs showDrawLable, the two list objects,
    /// framRect and toggleGropRect to be found already. The sub-panels are initialized before any
    /// toggle handler calls their Load methods, and OnChangeContentHeight runs only after
    /// LoadTextFile has created the items it lays out.
    /// </summary>
    public void InitData() {
        if (isInit) {//解决货架图库在TypeToggle时重复初始化数据的问题
            return;
        }
        isInit = true;
        showScaleText = transform.Find("ShowScaleText").GetComponent<Text>();
        baseShowObj = transform.Find("ShowList/BaseShow").gameObject;
        divideObj = transform.Find("ShowList/DivideShow").gameObject;
        baseShowContent = baseShowObj.transform.Find("Viewport/Content").GetComponent<RectTransform>();
        divideContent = divideObj.transform.Find("Viewport/Content").GetComponent<RectTransform>();
        //框类别
        frameToggle = transform.Find("ToolTogleGroup/HallFrameToggle").GetComponent<Toggle>();
        framRect = frameToggle.GetComponent<RectTransform>();
        showDrawLable = transform.Find("ToolTogleGroup/HallFrameToggle/Label").GetComponent<Text>();
        //贴图类别
        toolTextureToggle = transform.Find("ToolTogleGroup/ToolTextureToggle").GetComponent<Toggle>();


        frameToggleText = frameToggle.transform.Find("Label").GetComponent<Text>();
        textureTgText = toolTextureToggle.transform.Find("Label").GetComponent<Text>();
        // This must be read before the label is recolored white a few lines below, otherwise
        // normalColor would be the highlight color.
        normalColor = frameToggleText.color;//获取它的原始颜色

        frameToggle.onValueChanged.AddListener(OnFrameToggleChange);
        toolTextureToggle.onValueChanged.AddListener(OnToolTextureChange);

        materialTg = transform.Find("ToolTogleGroup/ToolMaterialToggle").GetComponent<Toggle>();
        materialText = materialTg.transform.Find("Label").GetComponent<Text>();
        materialTg.onValueChanged.AddListener(OnMaterialChange);

        toggleGropRect = transform.Find("ToolTogleGroup").GetComponent<RectTransform>();
        thingToggle = transform.Find("ToolTogleGroup/ThingToggle").GetComponent<Toggle>();
        thingLable = thingToggle.transform.Find("Label").GetComponent<Text>();
        thingToggle.onValueChanged.AddListener(OnThingChange);
        // The frame listener is already attached, so if this isOn assignment changes the value,
        // OnFrameToggleChange fires and reads FindUIObject.drawLineType.
        ShowToggleState();

        frameToggleText.color = heightColor;
        showScaleText.text = "缩放100%";

        tipControllNode = transform.Find("TipControllNode").gameObject;
        cancelBut = transform.Find("TipControllNode/Cancel").GetComponent<Button>();
        cancelBut.onClick.AddListener(OnCancelClick);
        tipControllNode.SetActive(false);

        // Each sub-panel gets its InitData here, before its toggle handler later calls
        // LoadTextureClassify, LoadMaterialClassify or LoadClassify.
        texturePanleManage = transform.Find("ShowList/TextureListShow").GetComponent<TexturePanleManage>();
        texturePanleManage.InitData();

        materialPanleManage = transform.Find("ShowList/MaterialListShow").GetComponent<MaterialPanleManage>();
        materialPanleManage.InitData();

        divThingPlane = transform.Find("ShowList/ThingListShow").GetComponent<DivThingPlaneManage>();
        divThingPlane.InitData();

        LoadTextFile();
        // Runs after the items exist, so each content's height covers every row that LoadTextFile
        // created.
        OnChangeContentHeight();
    }

    //删除分类中的项目
    private void ClearClassificData() {
        // Children are gathered first and destroyed afterwards. DestroyImmediate removes a child
        // at once, so destroying inside the index loop would shift the remaining indices and skip
        // children.
        ArrayList objList = new ArrayList();
        for (int i = 0; i < baseShowContent.childCount; i++) {
            objList.Add(baseShowContent.GetChild(i).gameObject);
        }
        for (int i = 0; i < divideContent.childCount; i++) {
            objList.Add(divideContent.GetChild(i).gameObject);
        }
        foreach (GameObject item in objList) {
            GameObject.DestroyImmediate(item);
        }
    }

    /// <summary>
    /// Index 0 shows the base list and only the frame toggle, at half the group width. Index 1
    /// shows the divide list and spreads every toggle in the group side by side. Any other index
    /// changes nothing.
    /// </summary>
    private void ShowToggleState(int typeIndex = 0) {
        if (typeIndex == 0) {
            showDrawLable.text = "创建户型工具";
            baseShowObj.SetActive(true);
            divideObj.SetActive(false);
            frameToggle.isOn = true;
            // Only the width changes; the height is read back from the rect, so it stays the same.
            framRect.sizeDelta = new Vector2(toggleGropRect.rect.width * 0.5f, framRect.rect.height);
            for (int i = 0; i < toggleGropRect.childCount; i++) {
                RectTransform childRt = toggleGropRect.GetChild(i).GetComponent<RectTransform>();
                if (childRt != framRect) {
                    childRt.gameObject.SetActive(false);
                } else {
                    childRt.gameObject.SetActive(true);
                }
            }
        } else if (typeIndex == 1) {
            showDrawLable.text = "造型线";
            baseShowObj.SetActive(false);
            divideObj.SetActive(true);
            frameToggle.isOn = true;
            if (toggleGropRect.childCount > 0) {
                // Equal shares of the group width: a width of 400 with 4 toggles makes each one
                // 100 wide, placed at x 0, 100, 200 and 300.
                float childW = toggleGropRect.rect.width / toggleGropRect.childCount;
                float childH = framRect.rect.height;
                float space = 0;
                for (int i = 0; i < toggleGropRect.childCount; i++) {
                    RectTransform childRt = toggleGropRect.GetChild(i).GetComponent<RectTransform>();
                    childRt.anchoredPosition = new Vector2(space, 0);
                    childRt.sizeDelta = new Vector2(childW, childH);
                    space += childW;
                    childRt.gameObject.SetActive(true);
                }
            }
        }
    }

    //画户型，画造型线
    public void ChangeClassifyMode() {
        // Draw line types other than Normal and AreaDivide leave the panel as it is.
        if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.Normal) {
            ShowToggleState();
        } else if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide) {
            ShowToggleState(1);
        }
    }

    /// <summary>
    /// The percent text is inserted as given, so "150" gives the fixed prefix followed by "150%".
    /// </summary>
    public void SetShowLable(string percent) {
        showScaleText.text = "缩放" + percent + "%";
    }


    //从XML中读取分类
    private void LoadTextFile() {
        // The old entries and UI items are removed first, so loading again does not duplicate
        // them.
        drawDatalist.Clear();
        ClearClassificData();
        XmlDocument xmlDoc = new XmlDocument();
        TextAsset textAsset = Resources.Load<TextAsset>(loadTextPath);
        // If the resource is missing, the method logs and returns with both contents empty;
        // OnChangeContentHeight then skips them because they have no children.
        if (textAsset == null) {
            Debug.Log(loadTextPath + "is not exist.");
            return;
        }
        xmlDoc.LoadXml(textAsset.text);
        // SelectSingleNode returns null when no UIEelement root exists, and ChildNodes is read
        // from that result with no check, so the root element is required.
        XmlNodeList xmlNodeList = xmlDoc.SelectSingleNode("UIEelement").ChildNodes;
        // The foreach casts every child node to XmlElement, so the root's children must all be
        // elements; a comment or text node would throw.
        foreach (XmlElement xl1 in xmlNodeList) {//xml节点
            DrawData item = new DrawData();
            // Only Item elements become entries; other element names are passed over.
            if (xl1.Name == "Item") {//获取所有item标签下的数据（用面积划分时，要先创建对应条目的区分格式再读数据）
                item.ClassificSpritePath = xl1.GetAttribute("texturePath");
                item.ShowName = xl1.GetAttribute("showName");
                item.ByName = xl1.GetAttribute("byName");
                // An unrecognized typeName leaves drawHallType at the DrawData default and
                // sceneEelement null, so no Element children are read for that entry.
                switch (xl1.GetAttribute("typeName")) {
                    case "Line":
                        item.drawHallType = DrawHallType.Line;
                        break;
                    case "SegmentLine":
                        item.drawHallType = DrawHallType.SegmentLine;
                        break;
                    case "SorptLine":
                        item.drawHallType = DrawHallType.SorptLine;
                        // Only SorptLine and Element entries get a SceneElementData, which is the
                        // condition that enables reading their child Element nodes.
                        item.sceneEelement = new SceneElementData();
                        break;
                    case "Element":
                        item.drawHallType = DrawHallType.Element;
                        item.sceneEelement = new SceneElementData();
                        break;
                    default:
                        break;
                }

                if (item.sceneEelement != null) {
                    foreach (XmlElement xl2 in xl1.ChildNodes) {
                        if (xl2.Name == "Element") {
                            // An unrecognized ElementType keeps the elementType the new
                            // SceneElementData started with, but its sizes are still parsed.
                            switch (xl2.GetAttribute("ElementType")) {
                                case "Stage":
                                    item.sceneEelement.elementType = UIThingElement.ElementType.Stage;
                                    break;
                                case "Welcome":
                                    item.sceneEelement.elementType = UIThingElement.ElementType.Welcome;
                                    break;
                                case "Sign":
                                    item.sceneEelement.elementType = UIThingElement.ElementType.Sign;
                                    break;
                                case "Food":
                                    item.sceneEelement.elementType = UIThingElement.ElementType.Food;
                                    break;
                                case "DoorWay":
                                    item.sceneEelement.elementType = UIThingElement.ElementType.DoorWay;
                                    break;
                                case "DoubleDoor":
                                    item.sceneEelement.elementType = UIThingElement.ElementType.DoubleDoor;
                                    break;
                                case "SingDoor":
                                    item.sceneEelement.elementType = UIThingElement.ElementType.SingDoor;
                                    break;
                                case "MultiDoor":
                                    item.sceneEelement.elementType = UIThingElement.ElementType.MultiDoor;
                                    break;
                                case "MainDesk":
                                    item.sceneEelement.elementType = UIThingElement.ElementType.MainDesk;
                                    break;
                                case "GuestDesk":
                                    item.sceneEelement.elementType = UIThingElement.ElementType.GuestDesk;
                                    break;
                                case "Pillar":
                                    item.sceneEelement.elementType = UIThingElement.ElementType.Pillar;
                                    break;
                                case "TrussLight":
                                    item.sceneEelement.elementType = UIThingElement.ElementType.TrussLight;
                                    break;
                                default:
                                    break;
                            }
                            // The element takes the Item's byName attribute as its name, not
                            // showName.
                            item.sceneEelement.Name = item.ByName;
                            // Length, Width, Angle, XScale and YScale must be present and numeric.
                            // float.Parse uses the invariant culture and throws on bad input, which
                            // aborts the whole load.
                            item.sceneEelement.Length = float.Parse(xl2.GetAttribute("Length"), CultureInfo.InvariantCulture);
                            // A static value shared with the property panel: the door length times
                            // enlargeConversion. If several SingDoor elements are parsed, the last
                            // one sets it.
                            if (item.sceneEelement.elementType == UIThingElement.ElementType.SingDoor) {
                                Show2DPropertyManage.doorLength = item.sceneEelement.Length * PointLineManage.enlargeConversion;
                            }
                            item.sceneEelement.Width = float.Parse(xl2.GetAttribute("Width"), CultureInfo.InvariantCulture);
                            item.sceneEelement.Angle = float.Parse(xl2.GetAttribute("Angle"), CultureInfo.InvariantCulture);
                            item.sceneEelement.XScale = float.Parse(xl2.GetAttribute("XScale"), CultureInfo.InvariantCulture);
                            item.sceneEelement.YScale = float.Parse(xl2.GetAttribute("YScale"), CultureInfo.InvariantCulture);
                        }
                    }
                }
                // Every Item is added, whatever its typeName; CreatClassificItem later builds UI
                // only for the four types it checks.
                drawDatalist.Add(item);
            }
        }

        LoadUIItem(drawDatalist);
    }

    private void LoadUIItem(List<DrawData> drawdatas) {
        // A null or empty list only logs, so both contents stay empty.
        if (drawdatas == null || drawdatas.Count <= 0) {
            Debug.Log("Don't read textAssets or textAssets is not data.");
            return;
        }
        for (int i = 0; i < drawdatas.Count; i++) {
            CreatClassificItem(drawdatas[i]);
        }
    }

    //实例化item并显示
    public static string prefabeDirectory2DPath = "2DHall/UIPrefabe/";
    /// <summary>
    /// Joined with prefabeDirectory2DPath to form the Resources folder that holds the list item
    /// prefabs.
    /// </summary>
    private static string classific2Dpath = "Classific/";
    /// <summary>
    /// Joined with prefabeDirectory2DPath by CreatPrefabe to find the scene-element prefabs.
    /// </summary>
    public static string loading2DThingPath = "LoadElement/";

    /// <summary>
    /// Line, SorptLine and Element entries get an Item prefab in the base content, and each Line
    /// entry also gets a copy in the divide content. SegmentLine entries get an ItemLine separator
    /// row with no DrawUIItem. ChangeHeight tells the two kinds apart by that component.
    /// </summary>
    private void CreatClassificItem(DrawData drawData) {
        if (drawData.drawHallType == DrawHallType.Line || drawData.drawHallType == DrawHallType.SorptLine || drawData.drawHallType == DrawHallType.Element) {
            GameObject loadobj = GameObject.Instantiate(Resources.Load<GameObject>(prefabeDirectory2DPath + classific2Dpath + "Item"));
            if (drawData.drawHallType == DrawHallType.Element) {
                loadobj.transform.SetParent(baseShowContent);
            } else {
                loadobj.transform.SetParent(baseShowContent);
            }

            // SetParent keeps the world transform by default, so the local scale is reset to one
            // after reparenting.
            loadobj.transform.localScale = Vector3.one;
            RectTransform loadrt = loadobj.transform as RectTransform;
            // This is a temporary position; ChangeHeight sets the final place of every child.
            loadrt.anchoredPosition = Vector2.zero;;
            loadrt.sizeDelta = new Vector2(itemWidth, itemHeight);
            loadobj.name = drawData.ShowName;
            // The sprite is loaded once and shared by both copies of a Line entry.
            Sprite texture = Resources.Load<Sprite>(drawData.ClassificSpritePath);
            DrawUIItem drawItem = loadobj.GetComponent<DrawUIItem>();
            if (drawItem != null) {
                drawItem.drawData = drawData;
                drawItem.SetShowItem(texture, drawData.ShowName);
            } else {
                Debug.Log("gameObject is miss DrawUIItem.");
            }

            if (drawData.drawHallType == DrawHallType.Line) {
                for (int i = 0; i < 1; i++) {
                    if (i == 0) {
                        //线类条目同时在造型线中创建一份
                        GameObject loadobj2 = GameObject.Instantiate(loadobj);
                        DrawUIItem drawItem2 = loadobj2.GetComponent<DrawUIItem>();
                        if (drawItem2 != null) {
                            drawItem2.drawData = drawData;
                            drawItem2.SetShowItem(texture, drawData.ShowName);
                        } else {
                            Debug.Log("gameObject is miss DrawUIItem.");
                        }
                        loadobj2.transform.SetParent(divideContent);
                        loadobj2.transform.localScale = Vector3.one;
                    }
                }
            }
        } else if (drawData.drawHallType == DrawHallType.SegmentLine) {
            GameObject loadobj = GameObject.Instantiate(Resources.Load<GameObject>(prefabeDirectory2DPath + classific2Dpath + "ItemLine"));
            loadobj.transform.SetParent(baseShowContent);
            loadobj.transform.localScale = Vector3.one;
            RectTransform loadrt = loadobj.transform as RectTransform;
            loadrt.anchoredPosition = Vector2.zero;
            // Only the height becomes lineHeight; the width stays at the prefab's value.
            loadrt.sizeDelta = new Vector2(loadrt.sizeDelta.x, lineHeight);
            // Separators are named by ByName, while Item prefabs take ShowName.
            loadobj.name = drawData.ByName;
        }

    }

    /// <summary>
    /// Empty contents are skipped, so their sizeDelta is left as it was.
    /// </summary>
    private void OnChangeContentHeight() {
        if (baseShowContent.childCount > 0) {
            ChangeHeight(baseShowContent);
        }
        if (divideContent.childCount > 0) {
            ChangeHeight(divideContent);
        }
    }


    /// <summary>
    /// Walks the children in sibling order and keeps a cursor at (ofsetX, ofsetY), the top-left of
    /// the current row. Items with a DrawUIItem flow left to right and wrap to a new row. Any other
    /// child is a separator that gets a full-width row of its own. The content's height is then set
    /// to enclose everything.
    /// </summary>
    private void ChangeHeight(RectTransform rect) {
        int childcount = rect.childCount;
        float ofsetX = leftSpave;
        float ofsetY = -topSpace;

        bool isSortLine = false;
        for (int i = 0; i < childcount; i++) {
            RectTransform rt = rect.GetChild(i).GetComponent<RectTransform>();
            DrawUIItem drawUIItem = rt.GetComponent<DrawUIItem>();
            if (drawUIItem) {
                float x = 0;
                // An item fits if its width plus hspace ends within the usable width. With a width
                // of 400, items go at x 20, 145 and 270. A fourth would end at 520, so it wraps to
                // x 20 one row (157) lower.
                if (ofsetX + itemWidth + hspace <= rect.rect.width - rightSpace) {
                    x = ofsetX;
                    ofsetX += itemWidth + hspace;
                } else {

                    ofsetX = leftSpave;
                    x = ofsetX;
                    ofsetX += itemWidth + hspace;
                    ofsetY -= itemHeight + vspace;
                }
                rt.anchoredPosition = new Vector2(x, ofsetY);
            } else {
                // A separator moves down past the current item row, sits at the left margin, then
                // moves down its own height plus vspace. For example, as the first child it lands
                // at y -175 and the next item row starts at -205.
                ofsetY -= itemHeight + vspace;
                rt.anchoredPosition = new Vector2(leftSpave, ofsetY);
                ofsetX = leftSpave;
                ofsetY -= lineHeight + vspace;
                isSortLine = true;
            }
        }
        // After the loop ofsetY is still the top of the last item row, so one item row is
        // subtracted to include that row's height.
        if (childcount > 0) {
            ofsetY -= itemHeight + vspace;
        }
        if (isSortLine) {
            ofsetY -= lineHeight + vspace;
        }

        // Example: 5 items with a width of 400 and no separators. The rows sit at -18 and -175,
        // ofsetY ends at -332, and the content height becomes 332 plus bottomSpace.
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, -ofsetY + bottomSpace);
    }

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// Removes the five listeners that InitData added; it relies on those fields having been
    /// assigned there.
    /// </summary>
    private void OnDestroy() {
        frameToggle.onValueChanged.RemoveListener(OnFrameToggleChange);
        toolTextureToggle.onValueChanged.RemoveListener(OnToolTextureChange);
        cancelBut.onClick.RemoveListener(OnCancelClick);
        materialTg.onValueChanged.RemoveListener(OnMaterialChange);
        thingToggle.onValueChanged.RemoveListener(OnThingChange);
    }

    /// <summary>
    /// Shows or hides whichever list matches the current drawLineType and highlights the label
    /// while the toggle is on.
    /// </summary>
    public void OnFrameToggleChange(bool value) {
        if (value) {
            if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.Normal) {
                baseShowObj.SetActive(true);
            } else if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide) {
                divideObj.SetActive(true);
            }

            frameToggleText.color = heightColor;
        } else {
            if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.Normal) {
                baseShowObj.SetActive(false);
            } else if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide) {
                divideObj.SetActive(false);
            }

            frameToggleText.color = normalColor;
        }
    }

    /// <summary>
    /// The texture list is reloaded each time the toggle turns on, not only the first time.
    /// </summary>
    public void OnToolTextureChange(bool value) {
        if (value) {
            texturePanleManage.gameObject.SetActive(true);
            texturePanleManage.LoadTextureClassify();
            textureTgText.color = heightColor;
        } else {
            texturePanleManage.gameObject.SetActive(false);
            textureTgText.color = normalColor;
        }
    }

    public void OnMaterialChange(bool value) {
        if (value) {
            materialPanleManage.gameObject.SetActive(true);
            materialPanleManage.LoadMaterialClassify();
            materialText.color = heightColor;
        } else {
            materialPanleManage.gameObject.SetActive(false);
            materialText.color = normalColor;
        }
    }

    /// <summary>
    /// Like the texture and material handlers: it shows the things sub-panel, reloads it on every
    /// switch-on, and highlights the label.
    /// </summary>
    public void OnThingChange(bool value) {
        if (value) {
            divThingPlane.gameObject.SetActive(true);
            divThingPlane.LoadClassify();
            thingLable.color = heightColor;
        } else {
            divThingPlane.gameObject.SetActive(false);
            thingLable.color = normalColor;
        }
    }

    //取消绘制
    public void OnCancelClick() {
        // Does nothing when no brush is active. Otherwise it clears the brush type, cancels
        // drawing in PointLineManage and hides the tip strip.
        if (PointLineManage.brushType == PointLineManage.BrushType.None) {
            return;
        }
        PointLineManage.brushType = PointLineManage.BrushType.None;
        PointLineManage.CancleDrawControll();
        tipControllNode.SetActive(false);
    }

    //载入的是刚开始通过xml构建的element,非物品上墙功能 CRThing可为空
    public static void LoadSceneElement(SceneElementData sceneElement, CRThing cRThing = null, bool isFollow = false) {//解决放置墙贴画和壁柱时的定位问题
        // Steps, in order: create the prefab, copy the type, name and CrThing, add the stage's
        // TStage part if needed, and size the element. Next it either sets the angle and position
        // (placed mode) or only prepares the follow state. Last it sets the pick-up state, records
        // colliderObj, stores the data, and sets the collider and minimum size.
        GameObject loadObj = CreatPrefabe(sceneElement.elementType);
        loadObj.name = sceneElement.Name;
        // Parented under the shared things container; the local scale is reset because SetParent
        // keeps the world scale.
        loadObj.transform.SetParent(FindUIObject.thingElement);
        loadObj.transform.localScale = Vector3.one;
        UIThingElement uIThingElement = loadObj.GetComponent<UIThingElement>();
        // Adds the component when the prefab lacks it, so the code after this always has a
        // UIThingElement.
        if (uIThingElement == null) {
            uIThingElement = loadObj.AddComponent<UIThingElement>();
        }
        uIThingElement.elementType = sceneElement.elementType;
        uIThingElement.Name = sceneElement.Name;
        uIThingElement.CrThing = cRThing;
        //这是一个T台
        if (sceneElement.elementType == UIThingElement.ElementType.Stage) {
            // The Stage prefab must have a child named TStage; it becomes its own element of type
            // TStage.
            UIThingElement other = loadObj.transform.Find("TStage").GetComponent<UIThingElement>();//TStage
            if (other == null) {
                other = loadObj.transform.Find("TStage").gameObject.AddComponent<UIThingElement>();
            }
            // With a CrThing, the TStage size and height come from its stored tStage values times
            // narrowConversion. It is placed straight below the stage: a stage 100 high with a
            // TStage 40 high gives a y of -70.
            if (uIThingElement.CrThing != null) {
                other.CrThing = uIThingElement.CrThing;
                other.Height = uIThingElement.CrThing.tStageHeight * PointLineManage.narrowConversion;
                RectTransform orRet = other.transform as RectTransform;
                RectTransform rect = loadObj.GetComponent<RectTransform>();
                other.SetThingLengthAndScale(uIThingElement.CrThing.tStageSizeX * PointLineManage.narrowConversion, uIThingElement.CrThing.tStageSizeY * PointLineManage.narrowConversion, new Vector2(1, 1));
                orRet.anchoredPosition = new Vector2(0, -(rect.rect.height + orRet.rect.height) * 0.5f);
            } else {//删除其他类型后T台是从整体UI中第一位元素索引的，所以直接获取宽高才是对的
                // Without a CrThing, the TStage keeps its prefab width and height and gets the
                // same below-the-stage placement.
                RectTransform rect = other.transform as RectTransform;
                RectTransform re = loadObj.GetComponent<RectTransform>();
                other.SetThingLengthAndScale(rect.rect.width, rect.rect.height, new Vector2(1, 1));
                rect.anchoredPosition = new Vector2(0, -(re.rect.height + rect.rect.height) * 0.5f);
            }

            other.elementType = UIThingElement.ElementType.TStage;
            other.Name = "T台";
            other.SetBoxCollider();
            other.SetMinWidthHeight(20, 12);
        }
        // Length and Width are used as the element's size, with XScale and YScale as the scale
        // vector.
        uIThingElement.SetThingLengthAndScale(sceneElement.Length, sceneElement.Width, new Vector2(sceneElement.XScale, sceneElement.YScale));
        // GetData runs before Angle is assigned, so it sees the state from before the rotation.
        if (!isFollow) {//非跟随状态直接设置度数
            uIThingElement.GetData();
            uIThingElement.Angle = sceneElement.Angle;
            // Doors, desks, pillars and truss lights take Height and Pos exactly as stored.
            if (sceneElement.elementType == UIThingElement.ElementType.DoorWay || sceneElement.elementType == UIThingElement.ElementType.DoubleDoor || sceneElement.elementType == UIThingElement.ElementType.SingDoor || sceneElement.elementType == UIThingElement.ElementType.MultiDoor || sceneElement.elementType == UIThingElement.ElementType.MainDesk || sceneElement.elementType == UIThingElement.ElementType.GuestDesk || sceneElement.elementType == UIThingElement.ElementType.TrussLight || sceneElement.elementType == UIThingElement.ElementType.Pillar) {
                uIThingElement.Height = sceneElement.Height;
                loadObj.transform.position = sceneElement.Pos;
                // A guest desk shows its CrThing number in a child Text, which is hidden when the
                // number is 0 or when there is no CrThing.
                if (sceneElement.elementType == UIThingElement.ElementType.GuestDesk) {
                    Text tx = loadObj.transform.Find("Text").GetComponent<Text>();
                    if (cRThing != null) {
                        tx.text = cRThing.number.ToString();
                        if (cRThing.number == 0) {
                            tx.gameObject.SetActive(false);
                        } else {
                            tx.gameObject.SetActive(true);
                        }
                    } else {
                        tx.gameObject.SetActive(false);
                    }
                }
            } else {
                // Other types (stage, welcome, sign, food) are not centred on Pos; they are offset
                // by half their depth along -up, multiplied by pointAreaRect's lossyScale.x.
                RectTransform rect = loadObj.transform.GetComponent<RectTransform>();
                if (cRThing == null) {
                    // Without a CrThing the shift uses the prefab's rect height; with one it uses
                    // the stored Width. For example, a Width of 60 moves the object 30 back along
                    // its up vector, scaled to screen units.
                    loadObj.transform.position = new Vector3(sceneElement.Pos.x, sceneElement.Pos.y) - loadObj.transform.up * rect.rect.height * 0.5f * FindUIObject.pointAreaRect.transform.lossyScale.x;
                } else {
                    loadObj.transform.position = new Vector3(sceneElement.Pos.x, sceneElement.Pos.y) - loadObj.transform.up * sceneElement.Width * 0.5f * FindUIObject.pointAreaRect.transform.lossyScale.x;
                }
            }
        } else {//跟随鼠标状态时，对桁架角度做出判定处理
            // While following the cursor only the truss angle and the guest desk label are set; no
            // position is assigned here.
            if (uIThingElement.elementType == UIThingElement.ElementType.TrussLight) {
                uIThingElement.Angle = 90;
            } else if (sceneElement.elementType == UIThingElement.ElementType.GuestDesk) {//跟随状态对其他0号元素不做出处理
                Text tx = loadObj.transform.Find("Text").GetComponent<Text>();
                if (cRThing != null) {
                    tx.text = cRThing.number.ToString();
                    if (cRThing.number == 0) {
                        tx.gameObject.SetActive(false);
                    } else {
                        tx.gameObject.SetActive(true);
                    }
                } else {
                    tx.gameObject.SetActive(false);
                }
            }
        }
        uIThingElement.pickUpState = isFollow ? UIThingElement.PickUpState.Flying : UIThingElement.PickUpState.Ground;//为物体拾起状态赋初始状态值（根据是否跟随进行判断）
        // A static slot that always holds the element created most recently.
        PointLineManage.colliderObj = uIThingElement.gameObject;
        // Door types get their stored Height again after sizing; every other type saves its
        // starting data through SetCrThingData.
        if (sceneElement.elementType == UIThingElement.ElementType.DoorWay || sceneElement.elementType == UIThingElement.ElementType.DoubleDoor || sceneElement.elementType == UIThingElement.ElementType.SingDoor || sceneElement.elementType == UIThingElement.ElementType.MultiDoor) {
            uIThingElement.Height = sceneElement.Height;
        } else {
            uIThingElement.SetCrThingData();//储存初始化数据（不区分模式）
        }
        uIThingElement.SetBoxCollider();
        // Truss lights have a minimum of 8 by 20; every other type has 20 by 12.
        if (uIThingElement.elementType == UIThingElement.ElementType.TrussLight) {
            uIThingElement.SetMinWidthHeight(8, 20);
        } else {
            uIThingElement.SetMinWidthHeight(20, 12);
        }

        // A following element stops taking raycasts while it is created.
        if (isFollow) {
            uIThingElement.ChangeRayCasetEvent(false);//生成时发现是跟随状态就关闭射线检测
        }

    }


    //根据类别实例化预设件
    private static GameObject CreatPrefabe(UIThingElement.ElementType type) {
        // Maps each element type to a prefab name under the LoadElement folder. Only these twelve
        // types have a case; any other type, including TStage, returns null, and LoadSceneElement
        // uses the result without a check.
        GameObject loadObj = null;
        switch (type) {
            case UIThingElement.ElementType.Stage:
                loadObj = GameObject.Instantiate(Resources.Load<GameObject>(prefabeDirectory2DPath + loading2DThingPath + "Stage"));
                break;
            case UIThingElement.ElementType.Welcome:
                loadObj = GameObject.Instantiate(Resources.Load<GameObject>(prefabeDirectory2DPath + loading2DThingPath + "Welcome"));
                break;
            case UIThingElement.ElementType.Sign:
                loadObj = GameObject.Instantiate(Resources.Load<GameObject>(prefabeDirectory2DPath + loading2DThingPath + "Sign"));
                break;
            case UIThingElement.ElementType.Food:
                loadObj = GameObject.Instantiate(Resources.Load<GameObject>(prefabeDirectory2DPath + loading2DThingPath + "Food"));
                break;
            case UIThingElement.ElementType.MainDesk:
                loadObj = GameObject.Instantiate(Resources.Load<GameObject>(prefabeDirectory2DPath + loading2DThingPath + "MainDesk"));
                break;
            case UIThingElement.ElementType.GuestDesk:
                loadObj = GameObject.Instantiate(Resources.Load<GameObject>(prefabeDirectory2DPath + loading2DThingPath + "GuestDesk"));
                break;
            case UIThingElement.ElementType.DoorWay:
                loadObj = GameObject.Instantiate(Resources.Load<GameObject>(prefabeDirectory2DPath + loading2DThingPath + "DoorWay"));
                break;
            case UIThingElement.ElementType.DoubleDoor:
                loadObj = GameObject.Instantiate(Resources.Load<GameObject>(prefabeDirectory2DPath + loading2DThingPath + "DoubleDoor"));
                break;
            case UIThingElement.ElementType.MultiDoor:
                // The MultiDoor prefab file name differs from the enum name, so the file must keep
                // that exact name.
                loadObj = GameObject.Instantiate(Resources.Load<GameObject>(prefabeDirectory2DPath + loading2DThingPath + "MultipDoor"));
                break;
            case UIThingElement.ElementType.SingDoor:
                loadObj = GameObject.Instantiate(Resources.Load<GameObject>(prefabeDirectory2DPath + loading2DThingPath + "SingDoor"));
                break;
            case UIThingElement.ElementType.Pillar:
                loadObj = GameObject.Instantiate(Resources.Load<GameObject>(prefabeDirectory2DPath + loading2DThingPath + "Pillar"));
                break;
            case UIThingElement.ElementType.TrussLight:
                loadObj = GameObject.Instantiate(Resources.Load<GameObject>(prefabeDirectory2DPath + loading2DThingPath + "TrussLight"));
                break;
            default:

                break;
        }
        //以下对预设进行属性初始化不能在这进行（因为这里不能取得scaleParm值，有报错风险，所以到创建后再来对预设件进行赋值）
        return loadObj;
    }
}
