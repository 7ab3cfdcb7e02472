/*
 * Builds and lays out the property panel for the material selected by a ShowMaterialPreview.
 * InitData caches the panel's child transforms, InitState clears the previous build and sets up
 * the channel toggles, LoadPropertyAndShow creates one UI group per shader property group, and
 * RefreshPropertyShow stacks the visible groups and sizes the scroll content. Selecting a channel
 * toggle runs OnColorChananelChange, which switches the preview channel, shows the matching
 * maskTex item and passes the channel to every vector field. The caches and transforms are static,
 * so all instances share them and each InitData call overwrites them; the other methods read these
 * references, so InitData must run first. The usage mode (Major or Ordinary) decides whether
 * per-property open toggles are shown and whether closed properties are skipped.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;
using System.Collections;

/// <summary>
/// 负责对应面板下的 UI 显示
/// 不操作Mat
/// </summary>
public class LoadShaderPropertyItem : MonoBehaviour
{
    /// <summary>
    /// Grey label colour, 176/255 for each of R, G and B and fully opaque. OnOpenRGBToggle uses it
    /// when a channel's open toggle is off and uses white when it is on.
    /// </summary>
    public Color colorNormal = new Color(176 / 255f, 176 / 255f, 176 / 255f, 1f);

    /// <summary>
    /// Template child "item" under PropertyNode, cloned once per displayed group.
    /// ClearChilidOfContent keeps it while destroying the other children. RefreshPropertyShow's
    /// layout loop starts at child index 1, so the template is expected at index 0.
    /// </summary>
    private GameObject prefab;//属性模板
    /// <summary>
    /// This file only ever sets it to false, in InitState and at the end of RefreshPropertyShow.
    /// Because it is public and static, other code can read or set it.
    /// </summary>
    public static bool isRefreshing = false;//子物体是否在进行属性刷新
    /// <summary>
    /// Every UIVector created by LoadShaderUIItem. OnColorChananelChange pushes the newly selected
    /// channel to each one. The list is cleared in InitState and OnDestroy.
    /// </summary>
    private static List<UIVector> allUIVectorList = new List<UIVector>();//缓存的所有通道物体
    /// <summary>
    /// Holds the key "propetyBack" (the container of the "base" group), the first "color" item, and
    /// the maskTex items of the use_Mask group. ShowMainColor and ShowChananelColor switch
    /// visibility by key. Because of the ContainsKey guards, the first object added under a name
    /// wins.
    /// </summary>
    public static Dictionary<string, GameObject> dicMainAndChananel = new Dictionary<string, GameObject>();//界面根节点和若干个子属性节点
    /// <summary>
    /// Items in ordinary groups whose names start with "mask". RefreshPropertyShow hides them when
    /// no channel is selected, shows them otherwise, and adjusts group heights to match.
    /// </summary>
    public static Dictionary<string, GameObject> dicContainMaskObj = new Dictionary<string, GameObject>();//mask 关闭打开显示物体

    /// <summary>
    /// "Single" header under ShowColorChannel. It is shown when the current channel is None, and
    /// also in Ordinary mode.
    /// </summary>
    private static Transform singleTrans;//用有Mask 时，单通道
    /// <summary>
    /// "Multi" row holding the r, g, b and a channel-select toggles. Each toggle's GameObject name
    /// is the switch key used by the channel handlers.
    /// </summary>
    private static Transform multilTrans;//用有Mask 时，多通道
    private static RectTransform colorChananelRect;
    private static RectTransform content;
    private static RectTransform propertyNode;
    private static RectTransform viewRect;//ScrollView ->Viewport
    private static RectTransform selfRect;//自身
    /// <summary>
    /// "MultiOpen" row of Open_r to Open_a toggles, which switch the mask_* properties on and off.
    /// It is shown only in Major mode, and its children are paired by index with the Multi
    /// children.
    /// </summary>
    private static Transform openMulti;

    /// <summary>
    /// Gate for OnShowHideChananelChange. It is false while InitState sets open-toggle states from
    /// the material, so those programmatic changes are not written back as property changes.
    /// </summary>
    private bool isListen;
    /// <summary>
    /// Preview whose currentThing and currMatIndex select the material shown here. It is set by
    /// InitData and read by almost every method.
    /// </summary>
    private ShowMaterialPreview currShowMatPreview;

    private void Start()
    {
    }

    void Update()
    {

    }

    /// <summary>
    /// Must run before the other methods. It caches the hierarchy, then clears and rebuilds.
    /// InitState has to come first because it destroys the old groups and empties the dictionaries
    /// that LoadPropertyAndShow fills again.
    /// </summary>
    public void InitData(ShowMaterialPreview showMaterialPreview)
    {
        currShowMatPreview = showMaterialPreview;
        // Find returns null for a missing path, so the following GetComponent throws. The object
        // must contain Viewport/Content/PropertyNode/item and ShowColorChannel with Single, Multi
        // and MultiOpen.
        selfRect = transform.GetComponent<RectTransform>();
        viewRect = transform.Find("Viewport").GetComponent<RectTransform>();
        content = transform.Find("Viewport/Content").GetComponent<RectTransform>();
        colorChananelRect = transform.Find("ShowColorChannel").GetComponent<RectTransform>();
        singleTrans = colorChananelRect.Find("Single");
        multilTrans = colorChananelRect.Find("Multi");
        propertyNode = content.Find("PropertyNode").GetComponent<RectTransform>();
        prefab = propertyNode.Find("item").gameObject;
        openMulti = colorChananelRect.Find("MultiOpen");
        // The order matters. InitState sets currentChananel from use_Mask, and LoadPropertyAndShow
        // and its closing RefreshPropertyShow read that channel.
        InitState();
        LoadPropertyAndShow();
    }

    /// <summary>
    /// 初始化状态
    /// </summary>
    public void InitState()
    {
        // Destroys the previous groups before the dictionaries that referenced them are emptied.
        // propertyNode is already assigned by InitData, so this works on the first call too.
        ClearChilidOfContent();
        dicMainAndChananel.Clear();
        dicContainMaskObj.Clear();
        allUIVectorList.Clear();
        // 清除上次初始化加在通道开关上的监听
        foreach (Transform t in openMulti) { t.GetComponent<Toggle>().onValueChanged.RemoveAllListeners(); }
        // Also strips the OnColorChananelChange listeners from a previous initialisation, so the
        // listeners added again below are not stacked on top of the old ones.
        foreach (Transform t in multilTrans) { t.GetComponent<Toggle>().onValueChanged.RemoveAllListeners(); }
        isRefreshing = false;
        if (currShowMatPreview != null)
        {
            // A use_Mask entry overrides the channel: true selects R and false selects None.
            // Without the entry, the channel from before is kept.
            if (LoadShaderUseProperty.GetUseList().ContainsKey("use_Mask"))
            {
                bool IsUseMask = LoadShaderUseProperty.GetUseList()["use_Mask"];
                currShowMatPreview.currentChananel = IsUseMask ? ColorChananelTyle.R : ColorChananelTyle.None;  //如果用通道的，用通道
            }
            // With no channel, only the Single header is shown. The Multi and MultiOpen rows stay
            // hidden.
            if (currShowMatPreview.currentChananel == ColorChananelTyle.None)
            {
                multilTrans.gameObject.SetActive(false);
                openMulti.gameObject.SetActive(false);
                singleTrans.gameObject.SetActive(true);//关闭通道
            }
            else
            {
                singleTrans.gameObject.SetActive(false);
                multilTrans.gameObject.SetActive(true);//打开通道
                // The value becomes the left offset of this panel. offsetMin sets both the left
                // and bottom edges, so the bottom edge stays flush with its parent.
                float width = currShowMatPreview.GetUsePanelWidth();
                if (currShowMatPreview.useType == UseType.Major)
                {
                    selfRect.offsetMin = new Vector2(width, 0);//显示宽度
                    openMulti.gameObject.SetActive(true);
                    // Major also shows the MultiOpen row, so the viewport's top edge is pushed
                    // down by 45 units instead of the 25 used in Ordinary mode.
                    viewRect.offsetMax = new Vector2(0, -45);
                    isListen = false;
                    {//通道选择监听
                        for (int i = 0; i < openMulti.childCount; i++)
                        {
                            // tempGo is declared inside the loop body, so each lambda captures its
                            // own toggle object rather than one shared variable.
                            var tempGo = openMulti.GetChild(i).gameObject;
                            var tempTog = tempGo.GetComponent<Toggle>();
                            tempTog.onValueChanged.AddListener((value) =>
                            {
                                OnShowHideChananelChange(value, tempGo);
                            });
                        }
                    }
                    isListen = true;
                }
                else if (currShowMatPreview.useType == UseType.Ordinary)
                {
                    selfRect.offsetMin = new Vector2(width, 0);//显示宽度
                    openMulti.gameObject.SetActive(false);
                    viewRect.offsetMax = new Vector2(0, -25);
                }
            }
        }



        // Stays false until the end of the channel setup. The ogtTog.isOn assignments below can
        // then update label colours through OnOpenRGBToggle, while OnShowHideChananelChange
        // ignores them.
        isListen = false;
        // 设置通道显示内容
        int count = 0;
        {
            if (currShowMatPreview != null && currShowMatPreview.currentThing != null)
            {
                // With no material at this index, the channel toggles keep their current state and
                // no listeners are added.
                HaloMaterial haloMat = currShowMatPreview.currentThing.GetMaterial(currShowMatPreview.currMatIndex);

                if (haloMat != null)
                {
                    // count tracks how many channel toggles are active. The first active one
                    // becomes the default selection.
                    for (int chananelCount = 0; chananelCount < multilTrans.childCount; chananelCount++)
                    {
                        GameObject go = multilTrans.GetChild(chananelCount).gameObject; //四个通道物体
                        // In Ordinary mode a channel toggle is visible only if its mask_* property
                        // is open. A child with any name other than r, g, b or a keeps its current
                        // active state. GetPropertyItem results are used directly, so the material
                        // is expected to have mask_r through mask_a.
                        if (currShowMatPreview.useType == UseType.Ordinary)         //如果是用通道的
                        {
                            switch (go.name)
                            {
                                case "r":
                                    {
                                        bool isOpen = haloMat.GetPropertyItem("mask_r").IsOpen;
                                        go.SetActive(isOpen);
                                        break;
                                    }
                                case "g":
                                    {
                                        bool isOpen = haloMat.GetPropertyItem("mask_g").IsOpen;
                                        go.SetActive(isOpen);
                                        break;
                                    }
                                case "b":
                                    {
                                        bool isOpen = haloMat.GetPropertyItem("mask_b").IsOpen;
                                        go.SetActive(isOpen);
                                        break;
                                    }
                                case "a":
                                    {
                                        bool isOpen = haloMat.GetPropertyItem("mask_a").IsOpen;
                                        go.SetActive(isOpen);
                                        break;
                                    }
                            }
                        }
                        else if (currShowMatPreview.useType == UseType.Major)
                        {
                            // In Major mode every channel is selectable. The open toggle at the
                            // same child index in MultiOpen is treated as its partner, so both
                            // rows must list the channels in the same order.
                            go.SetActive(true);
                            var openTog = openMulti.GetChild(chananelCount).gameObject;
                            var ogtTog = openTog.GetComponent<Toggle>();

                            // The listener recolours the partner channel label. It is added before
                            // isOn is set from the material below, so that assignment can already
                            // colour the label.
                            ogtTog.onValueChanged.AddListener((value) =>
                            {
                                OnOpenRGBToggle(value, go);
                            });

                            switch (openTog.name)
                            {
                                case "Open_r":
                                    ogtTog.isOn = haloMat.GetPropertyItem("mask_r").IsOpen;
                                    break;
                                case "Open_g":
                                    ogtTog.isOn = haloMat.GetPropertyItem("mask_g").IsOpen;
                                    break;
                                case "Open_b":
                                    ogtTog.isOn = haloMat.GetPropertyItem("mask_b").IsOpen;
                                    break;
                                case "Open_a":
                                    ogtTog.isOn = haloMat.GetPropertyItem("mask_a").IsOpen;
                                    break;
                            }
                        }

                        // Only active toggles get a listener and a place in the count. Example: in
                        // Ordinary mode with mask_r closed and mask_g open, r is hidden, g gets
                        // count 0, and G becomes the default channel.
                        if (go.activeSelf)
                        {
                            Toggle toggle = go.GetComponent<Toggle>();
                            if (count == 0) //因为多选框，每次只能选中一个。那么只默认选一个
                            {
                                // When the use_Mask key is present, the Multi row is active only
                                // if use_Mask is true. This branch therefore selects the first
                                // visible channel and turns its preview on directly.
                                if (multilTrans.gameObject.activeSelf && LoadShaderUseProperty.GetUseList().ContainsKey("use_Mask"))
                                {
                                    toggle.isOn = LoadShaderUseProperty.GetUseList()["use_Mask"];
                                    switch (go.name)
                                    {
                                        case "r":
                                            currShowMatPreview.currentChananel = ColorChananelTyle.R;
                                            currShowMatPreview.SetPreviewRChananel(true);
                                            break;
                                        case "g":
                                            currShowMatPreview.currentChananel = ColorChananelTyle.G;
                                            currShowMatPreview.SetPreviewGChananel(true);
                                            break;
                                        case "b":
                                            currShowMatPreview.currentChananel = ColorChananelTyle.B;
                                            currShowMatPreview.SetPreviewBChananel(true);
                                            break;
                                        case "a":
                                            currShowMatPreview.currentChananel = ColorChananelTyle.A;
                                            currShowMatPreview.SetPreviewAChananel(true);
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                // Every other visible channel toggle is cleared, so only one
                                // channel appears selected.
                                toggle.isOn = false;
                            }
                            // The listener is added after isOn was assigned, so those initial
                            // assignments do not reach OnColorChananelChange. The switch above
                            // sets up the preview instead.
                            toggle.onValueChanged.AddListener(value => { OnColorChananelChange(value, go); });
                            count += 1;
                        }
                    }
                }
            }
            isListen = true;
        }
    }

    /// <summary>
    /// Purely visual. It colours the "Label" Text of the paired channel-select toggle and touches
    /// neither the material nor isListen.
    /// </summary>
    public void OnOpenRGBToggle(bool value, GameObject go)
    {
        if (value)
        {
            var text = go.transform.Find("Label").GetComponent<Text>();
            text.color = Color.white;
        }
        else
        {
            var text = go.transform.Find("Label").GetComponent<Text>();
            text.color = colorNormal;
        }

    }

    /// <summary>
    /// Writes the open state of the matching mask_* property on the current material. It acts only
    /// while isListen is true, and names other than Open_r to Open_a are ignored.
    /// </summary>
    private void OnShowHideChananelChange(bool value, GameObject go)
    {
        if (isListen && currShowMatPreview != null && currShowMatPreview.currentThing != null)
        {
            var thing = currShowMatPreview.currentThing;
            int index = currShowMatPreview.currMatIndex;
            switch (go.name)
            {
                case "Open_r":
                    thing.SetMateiralPropertyOpen(index, "mask_r", value);
                    break;
                case "Open_g":
                    thing.SetMateiralPropertyOpen(index, "mask_g", value);
                    break;
                case "Open_b":
                    thing.SetMateiralPropertyOpen(index, "mask_b", value);
                    break;
                case "Open_a":
                    thing.SetMateiralPropertyOpen(index, "mask_a", value);
                    break;
            }
        }
    }

    /// <summary>
    /// Reacts only when a toggle turns on, so the off event from the previously selected toggle is
    /// ignored. The go check uses Unity's object test, so destroyed objects are skipped too.
    /// </summary>
    private void OnColorChananelChange(bool value, GameObject go)
    {
        if (value && go && currShowMatPreview != null)
        {
            // All preview channels are closed first, so exactly one stays on after the switch.
            currShowMatPreview.ClosePreviewAllChnananel();
            switch (go.name)
            {
                case "r":
                    currShowMatPreview.currentChananel = ColorChananelTyle.R;
                    currShowMatPreview.SetPreviewRChananel(true);
                    break;
                case "g":
                    currShowMatPreview.currentChananel = ColorChananelTyle.G;
                    currShowMatPreview.SetPreviewGChananel(true); 
                    break;
                case "b":
                    currShowMatPreview.currentChananel = ColorChananelTyle.B;
                    currShowMatPreview.SetPreviewBChananel(true);
                    break;
                case "a":
                    currShowMatPreview.currentChananel = ColorChananelTyle.A;
                    currShowMatPreview.SetPreviewAChananel(true);
                    break;
            }
            // currentChananel is assigned above before ShowChananelColor and the SetTypeValue loop
            // run, because both read it.
            ShowChananelColor();

            //更新UIvetrInputField 显示类型
            for (int i = 0; i < allUIVectorList.Count; i++)
            {
                allUIVectorList[i].SetTypeValue(currShowMatPreview.currentChananel);
            }
            currShowMatPreview.RefershPreviewTexture(); //更新纹理
        }
    }

    /// <summary>
    /// Repeats InitState's cleanup. The caches are static, so destroying one instance also empties
    /// them for any other instance.
    /// </summary>
    private void OnDestroy()
    {
        ClearChilidOfContent();
        dicMainAndChananel.Clear();
        dicContainMaskObj.Clear();
        allUIVectorList.Clear();
        // Unity's null test also skips the loop when the Multi transform has already been
        // destroyed.
        if (multilTrans)
        {
            for (int i = 0; i < multilTrans.childCount; i++)
            {
                var go = multilTrans.GetChild(i).gameObject;
                Toggle toggle = go.GetComponent<Toggle>();
                toggle.onValueChanged.RemoveAllListeners();
            }
        }
    }

    /// <summary>
    /// 载入 属性 并安置属性
    /// </summary>
    private void LoadPropertyAndShow()
    {
        // Groups named "mask" are skipped entirely. The "use_Mask" group's children go into the
        // base group's container. Every other group gets its own clone of the template.
        if (currShowMatPreview != null && currShowMatPreview.currentThing != null)
        {
            HaloMaterial haloMat = currShowMatPreview.currentThing.GetMaterial(currShowMatPreview.currMatIndex);
            if (haloMat != null)
            {

                for (int i = 0; i < haloMat.ShaderGroupList.Count; i++)
                {
                    ShaderPropertyGroup group = haloMat.ShaderGroupList[i];//分解的小组
                    if (group.Property.BaseProperty.ByName != "mask")  //除却蒙版
                    {
                        if (group.Property.BaseProperty.ByName != "use_Mask") //除却，使用Mask的组，例如 使用 R 通道和使用蒙版.因为这2个是到材质的属性
                        {
                            //生成小组
                            GameObject go = GameObject.Instantiate(prefab);
                            // Instantiate copies the template's active state, so the clone is
                            // switched on explicitly.
                            go.SetActive(true);
                            go.name = group.Property.BaseProperty.ByName;
                            // SetParent keeps the world position by default, which can change
                            // local scale. RefreshPropertyShow later resets each group's
                            // localScale to one.
                            go.transform.SetParent(propertyNode);
                            RectTransform currProRect = go.GetComponent<RectTransform>();
                            // Anchors stretch across the top edge, so with sizeDelta zero the
                            // group is as wide as PropertyNode. Its height is set after the items
                            // are added.
                            currProRect.anchorMin = new Vector2(0, 1);
                            currProRect.anchorMax = new Vector2(1, 1);
                            currProRect.sizeDelta = Vector2.zero;

                            //修改回退条的名字
                            RectTransform textBack = go.transform.Find("textBack").GetComponent<RectTransform>();
                            Text texttitle = textBack.Find("Text").GetComponent<Text>();
                            texttitle.text = group.Property.BaseProperty.ChinaName;

                            //属性直接接的布
                            RectTransform propetyBack = go.transform.Find("propetyBack").GetComponent<RectTransform>();
                            propetyBack.sizeDelta = Vector2.zero;
                            float childHightAll = 0;
                            // Only the "base" group's container is registered, under its own name
                            // "propetyBack". Both show methods keep that key visible, and use_Mask
                            // children are parented to it.
                            if (go.name == "base" && !dicMainAndChananel.ContainsKey(propetyBack.name))
                            {
                                dicMainAndChananel.Add(propetyBack.name, propetyBack.gameObject); //加入通道管理
                            }
                            //生成 属性 的 UI
                            for (int j = 0; j < group.childs.Count; j++)
                            {
                                // Ordinary mode leaves out closed properties. Major mode shows
                                // them all, each with its open toggle.
                                if (currShowMatPreview.useType == UseType.Ordinary)
                                {
                                    if (!group.childs[j].IsOpen)
                                    {
                                        continue;
                                    }
                                }

                                // A null result means the value type has no UI. Such properties
                                // are skipped and add no height.
                                GameObject item = LoadShaderUIItem(haloMat, group.childs[j]);
                                if (item)
                                {
                                    item.name = group.childs[j].BaseProperty.ByName;

                                    //加入通道管理
                                    if (item.name == "color" && !dicMainAndChananel.ContainsKey(item.name))
                                    {
                                        dicMainAndChananel.Add(item.name, item);
                                    }
                                    //蒙版物体缓存
                                    if (item.name.StartsWith("mask") && !dicContainMaskObj.ContainsKey(item.name))
                                    {
                                        dicContainMaskObj.Add(item.name, item);
                                    }

                                    item.transform.SetParent(propetyBack);

                                    RectTransform itemRect = item.GetComponent<RectTransform>();
                                    itemRect.anchorMin = new Vector2(0, 1);
                                    itemRect.anchorMax = new Vector2(1, 1);
                                    // Step is the item's own height plus a 10-unit gap, and the
                                    // position uses the property index j. Example: a 30-high item
                                    // at j = 2 gets step 40 and y = -80. RefreshPropertyShow
                                    // repositions visible items afterwards, so gaps left by
                                    // skipped indices do not last.
                                    float hight = itemRect.rect.height + 10;
                                    itemRect.anchoredPosition = new Vector2(0, -hight * j);
                                    itemRect.offsetMin = new Vector2(0, itemRect.offsetMin.y);//去除 Left Right 的缩放
                                    itemRect.offsetMax = new Vector2(0, itemRect.offsetMax.y);//去除 Left Right 的缩放
                                    item.transform.localScale = Vector3.one;

                                    childHightAll += hight;
                                }

                            }
                            //小组开拉布
                            propetyBack.sizeDelta = new Vector2(0, childHightAll);
                            // Group height is the title bar plus the summed steps. Example: a
                            // 30-high title and three 40-unit steps give 150.
                            currProRect.sizeDelta = new Vector2(0, textBack.rect.height + propetyBack.sizeDelta.y);

                        }
                        else // 设置 通道使用内容
                        {
                            // Children of the use_Mask group. Each becomes a hidden item inside
                            // the base container, shown later by ShowChananelColor.
                            for (int j = 0; j < group.childs.Count; j++)
                            {
                                // Ordinary mode also drops a maskTex_* item whose mask_* property
                                // is closed. A continue inside the switch continues the for loop.
                                if (currShowMatPreview.useType == UseType.Ordinary)
                                {
                                    if (!group.childs[j].IsOpen)
                                    {
                                        continue;
                                    }

                                    switch (group.childs[j].BaseProperty.ByName)
                                    {
                                        case "maskTex_r":
                                            if (!haloMat.GetPropertyItem("mask_r").IsOpen)
                                            {
                                                continue;
                                            }
                                            break;
                                        case "maskTex_g":
                                            if (!haloMat.GetPropertyItem("mask_g").IsOpen)
                                            {
                                                continue;
                                            }
                                            break;
                                        case "maskTex_b":
                                            if (!haloMat.GetPropertyItem("mask_b").IsOpen)
                                            {
                                                continue;
                                            }
                                            break;
                                        case "maskTex_a":
                                            if (!haloMat.GetPropertyItem("mask_a").IsOpen)
                                            {
                                                continue;
                                            }
                                            break;
                                    }
                                }

                                GameObject item = LoadShaderUIItem(haloMat, group.childs[j]);
                                if (item)
                                {
                                    item.name = group.childs[j].BaseProperty.ByName;

                                    // Throws KeyNotFoundException unless a "base" group was
                                    // handled earlier in ShaderGroupList.
                                    item.transform.SetParent(dicMainAndChananel["propetyBack"].transform);
                                    //加入通道管理
                                    if (!dicMainAndChananel.ContainsKey(item.name))
                                    {
                                        dicMainAndChananel.Add(item.name, item);
                                    }

                                    RectTransform itemRect = item.GetComponent<RectTransform>();
                                    itemRect.anchorMin = new Vector2(0, 1);
                                    itemRect.anchorMax = new Vector2(1, 1);
                                    // Placed at zero for now. RefreshPropertyShow stacks it with
                                    // the container's other visible children.
                                    itemRect.anchoredPosition = new Vector2(0, 0);
                                    itemRect.offsetMin = new Vector2(0, itemRect.offsetMin.y);//去除 Left Right 的缩放
                                    itemRect.offsetMax = new Vector2(0, itemRect.offsetMax.y);//去除 Left Right 的缩放
                                    // As the first sibling, it comes first when
                                    // RefreshPropertyShow stacks children in order, so a visible
                                    // mask texture row sits at the top of the base group.
                                    item.transform.SetAsFirstSibling();//防止遮挡
                                    item.transform.localScale = Vector3.one;
                                    // Starts hidden. ShowChananelColor reveals only the item
                                    // matching the current channel.
                                    item.SetActive(false);
                                }
                            }
                        }
                    }
                }

                //遍历 设置 显示位置
                RefreshPropertyShow();
            }
        }
    }

    /// <summary>
    /// 清除上一个物体下的子通道
    /// </summary>
    private void ClearChilidOfContent()
    {
        if (propertyNode)
        {
            // DestroyImmediate detaches a child at once. Destroying inside the index loop would
            // shift the indices and skip siblings, so the children are collected first.
            ArrayList cacheArray = new ArrayList();
            for (int i = 0; i < propertyNode.childCount; i++) //子元素复制给列表，用于冻结转换Go状态
            {
                if (propertyNode.GetChild(i) != prefab.transform)
                {
                    cacheArray.Add(propertyNode.GetChild(i).gameObject);
                }
            }

            foreach (GameObject item in cacheArray) //逐个移除上一次的子元素
            {
                DestroyImmediate(item);
            }
        }
    }

    /// <summary>
    /// 显示主要颜色
    /// </summary>
    public static void ShowMainColor()
    {
        // Static, because it reads only the static dictionary. The "color" item and the base
        // container are shown, and every other entry, such as the maskTex items, is hidden.
        foreach (var item in dicMainAndChananel)
        {
            if (item.Key == "color") //只打开colorUI
            {
                item.Value.SetActive(true);
            }
            else if (item.Key != "propetyBack") //其他的2货物体不打开
            {
                item.Value.SetActive(false);
            }
            else
            {
                item.Value.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 显示通道颜色
    /// </summary>
    public void ShowChananelColor()
    {
        // Every entry except the base container is hidden first, then the maskTex item for the
        // current channel is shown again. Example: with channel B, only propetyBack and maskTex_b
        // stay active, and "color" is hidden. With None, only the container stays.
        foreach (var item in dicMainAndChananel)
        {
            if (item.Key != "propetyBack") //除却背景，清空全部显示
            {
                item.Value.SetActive(false);
            }
            else
            {
                item.Value.SetActive(true);
            }
            switch (currShowMatPreview.currentChananel)
            {
                case ColorChananelTyle.R:
                    if (item.Key == "maskTex_r")
                    {
                        item.Value.SetActive(true);
                    }
                    break;
                case ColorChananelTyle.G:
                    if (item.Key == "maskTex_g")
                    {
                        item.Value.SetActive(true);
                    }
                    break;
                case ColorChananelTyle.B:
                    if (item.Key == "maskTex_b")
                    {
                        item.Value.SetActive(true);
                    }
                    break;
                case ColorChananelTyle.A:
                    if (item.Key == "maskTex_a")
                    {
                        item.Value.SetActive(true);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// 刷新展示面板
    /// </summary>
    public void RefreshPropertyShow()
    {
        // Phase one sets the channel header rows and item visibility. Phase two stacks each
        // group's visible items, then the groups, and sizes the scroll content.
        if (currShowMatPreview != null)
        {
            if (currShowMatPreview.currentChananel == ColorChananelTyle.None)     //关闭通道，主色通道打开
            {
                multilTrans.gameObject.SetActive(false);
                singleTrans.gameObject.SetActive(true);

                viewRect.offsetMax = new Vector2(0, -25);
                openMulti.gameObject.SetActive(false);
                ShowMainColor();
            }
            else
            {
                singleTrans.gameObject.SetActive(false);
                multilTrans.gameObject.SetActive(true);
                if (currShowMatPreview.useType == UseType.Major)
                {
                    openMulti.gameObject.SetActive(true);
                    viewRect.offsetMax = new Vector2(0, -45);
                }
                else if (currShowMatPreview.useType == UseType.Ordinary)
                {
                    // In Ordinary mode, Single is switched back on next to Multi.
                    singleTrans.gameObject.SetActive(true);
                    viewRect.offsetMax = new Vector2(0, -25);
                }
                // Selecting the toggle can invoke OnColorChananelChange through the listener added
                // in InitState. ShowChananelColor is called directly afterwards in either case.
                switch (currShowMatPreview.currentChananel)
                {
                    case ColorChananelTyle.R:
                        multilTrans.Find("r").GetComponent<Toggle>().isOn = true;
                        break;
                    case ColorChananelTyle.G:
                        multilTrans.Find("g").GetComponent<Toggle>().isOn = true;
                        break;
                    case ColorChananelTyle.B:
                        multilTrans.Find("b").GetComponent<Toggle>().isOn = true;
                        break;
                    case ColorChananelTyle.A:
                        multilTrans.Find("a").GetComponent<Toggle>().isOn = true;
                        break;
                }
                ShowChananelColor();
            }
        }

        float space = 10;
        float nodeHight = 0;
        int showCount = 0;
        bool isShowPropertyNode = false;
        {
            // The height restarts at zero and is rebuilt from the visible groups below.
            propertyNode.sizeDelta = new Vector2(propertyNode.sizeDelta.x, 0); //清空属性节点高度计算

            // Starts at index 1 to skip the template.
            for (int i = 1; i < propertyNode.childCount; i++)
            {
                //子物体属性节点开布
                RectTransform proRect = propertyNode.GetChild(i).GetComponent<RectTransform>();
                proRect.transform.localScale = Vector3.one;
                RectTransform propetyBack = propertyNode.GetChild(i).Find("propetyBack").GetComponent<RectTransform>();
                if (propetyBack.childCount > 0)
                {
                    int childShowCount = 0;
                    float childShowHight = 0;
                    for (int j = 0; j < propetyBack.childCount; j++)
                    {
                        Transform child = propetyBack.GetChild(j);
                        #region 子节点显示隐藏布置
                        // Mask items are hidden when the channel is None and shown otherwise. The
                        // container and group heights change by the item's height only when the
                        // state flips, so repeated refreshes do not shrink or grow them again.
                        // Example: hiding a 30-high item takes a 150-high group to 120.
                        if (dicContainMaskObj.ContainsKey(child.name))//是否有蒙版的物体需要打开关闭  
                        {
                            RectTransform tempRect = dicContainMaskObj[child.name].GetComponent<RectTransform>();
                            if (currShowMatPreview != null)
                            {
                                if (currShowMatPreview.currentChananel == ColorChananelTyle.None)
                                {
                                    if (tempRect.gameObject.activeSelf)
                                    {
                                        tempRect.gameObject.SetActive(false);
                                        propetyBack.sizeDelta = new Vector2(0, propetyBack.sizeDelta.y - tempRect.rect.height);
                                        proRect.sizeDelta = new Vector2(0, proRect.sizeDelta.y - tempRect.rect.height);
                                    }
                                }
                                else
                                {
                                    if (!tempRect.gameObject.activeSelf)
                                    {
                                        tempRect.gameObject.SetActive(true);
                                        propetyBack.sizeDelta = new Vector2(0, propetyBack.sizeDelta.y + tempRect.rect.height);
                                        proRect.sizeDelta = new Vector2(0, proRect.sizeDelta.y + tempRect.rect.height);
                                    }
                                }
                            }
                        }
                        #endregion

                        if (child.gameObject.gameObject.activeSelf)
                        {
                            RectTransform childUI = child.GetComponent<RectTransform>();
                            // Visible items are stacked down from zero. Example: heights 30 and 40
                            // give positions 0 and -40, and childShowHight ends at 90.
                            if (childShowCount == 0)
                            {
                                childUI.anchoredPosition = new Vector2(0, 0);
                            }
                            else
                            {
                                childUI.anchoredPosition = new Vector2(0, -childShowHight);
                            }

                            childShowHight += childUI.rect.height + space;
                            childShowCount += 1;
                        }
                    }

                }
                //修改属性节点的尺寸
                RectTransform itemNode = propertyNode.GetChild(i).GetComponent<RectTransform>();

                // The base group is shown only if its container has children.
                if (itemNode.name == "base")
                {
                    if (propetyBack.childCount > 0)
                    {
                        itemNode.gameObject.SetActive(true);
                    }
                    else
                    {
                        itemNode.gameObject.SetActive(false);
                    }
                }
                // A group whose name is a key in the use list takes its visibility from that flag,
                // and is hidden if it has no children.
                if (LoadShaderUseProperty.GetUseList().ContainsKey(itemNode.name))
                {
                    if (propetyBack.childCount > 0) //为0时，说明没有子物体，隐藏物体
                    {
                        itemNode.gameObject.SetActive(LoadShaderUseProperty.GetUseList()[itemNode.name]);
                    }
                    else
                    {
                        itemNode.gameObject.SetActive(false);
                    }

                }
                // Visible groups are stacked with 10-unit gaps. PropertyNode's height sums the
                // heights without gaps, and content adds 10 per group. Example: groups of 150 and
                // 80 sit at 0 and -160, the node is 230, and the content is 250.
                if (itemNode.gameObject.activeSelf)
                {
                    if (showCount == 0)
                    {
                        itemNode.anchoredPosition = new Vector2(0, 0);
                        propertyNode.sizeDelta = new Vector2(propertyNode.sizeDelta.x, itemNode.rect.height);
                    }
                    else
                    {
                        itemNode.anchoredPosition = new Vector2(0, -nodeHight);
                        propertyNode.sizeDelta = new Vector2(propertyNode.sizeDelta.x, itemNode.rect.height + propertyNode.sizeDelta.y);
                    }
                    nodeHight += itemNode.rect.height + space;
                    showCount += 1;
                    isShowPropertyNode = true;

                }

            }

            content.sizeDelta = new Vector2(0, propertyNode.rect.height + space * showCount);
            // If no group is visible, the whole preview GameObject is deactivated.
            if (!isShowPropertyNode)
            {
                currShowMatPreview.gameObject.SetActive(false);
            }


        }
        isRefreshing = false;
    }

    /// <summary>
    /// 动态加载 属性界面的子UI
    /// </summary>
    /// <param name="haloMaterial"></param>
    /// <param name="shaderPropertyItem"></param>
    /// <returns></returns>
    private GameObject LoadShaderUIItem(HaloMaterial haloMaterial, ShaderPropertyItem shaderPropertyItem)
    {
        // Each call loads the prefab from Resources and instantiates it. It initialises the copy
        // with the display name and the current value, then shows or hides the open toggle
        // depending on the usage mode.
        switch (shaderPropertyItem.BaseProperty.ValueType)  //根据 属性列表类型读取界面
        {
            case ShaderPropertyValueType.Float:
                {
                    GameObject UI_range = GameObject.Instantiate(Resources.Load<GameObject>("UIPrefabs/UIRangle"));
                    UIRange tempRange = UI_range.GetComponent<UIRange>();
                    // Value is unboxed. If it holds another boxed type, such as a double, the cast
                    // throws InvalidCastException.
                    tempRange.SetShowValue(currShowMatPreview, haloMaterial, shaderPropertyItem.BaseProperty.ChinaName, (float)shaderPropertyItem.Value, shaderPropertyItem.BaseProperty.FloatMin, shaderPropertyItem.BaseProperty.FloatMax);
                    if (currShowMatPreview.useType == UseType.Major)
                    {
                        tempRange.ShowOpenToggle(shaderPropertyItem.IsOpen, shaderPropertyItem.BaseProperty.ShaderOpen);
                    }
                    else if (currShowMatPreview.useType == UseType.Ordinary)
                    {
                        tempRange.HideOpenToggle();
                    }
                    return UI_range;
                }
            case ShaderPropertyValueType.Color:
                {
                    GameObject UI_Color = GameObject.Instantiate(Resources.Load<GameObject>("UIPrefabs/UIColor"));
                    UIColor tempColor = UI_Color.GetComponent<UIColor>();
                    tempColor.SetShowValue(currShowMatPreview, haloMaterial, shaderPropertyItem.BaseProperty.ChinaName, (Color)shaderPropertyItem.Value);
                    if (currShowMatPreview.useType == UseType.Major)
                    {
                        tempColor.ShowOpenToggle(shaderPropertyItem.IsOpen, shaderPropertyItem.BaseProperty.ShaderOpen);

                    }
                    else if (currShowMatPreview.useType == UseType.Ordinary)
                    {
                        tempColor.HideOpenToggle();
                    }
                    return UI_Color;
                }
            case ShaderPropertyValueType.Vector4:
                {
                    GameObject UI_Vector = GameObject.Instantiate(Resources.Load<GameObject>("UIPrefabs/UIVector"));
                    UIVector tempVector = UI_Vector.GetComponent<UIVector>();
                    tempVector.SetShowValue(currShowMatPreview, haloMaterial, shaderPropertyItem.BaseProperty.ChinaName, (Vector4)shaderPropertyItem.Value, currShowMatPreview.currentChananel);
                    // Registered so that a later channel change can update its displayed type
                    // through SetTypeValue.
                    allUIVectorList.Add(UI_Vector.GetComponent<UIVector>());
                    if (currShowMatPreview.useType == UseType.Major)
                    {
                        tempVector.ShowOpenToggle(shaderPropertyItem.IsOpen, shaderPropertyItem.BaseProperty.ShaderOpen);
                    }
                    else if (currShowMatPreview.useType == UseType.Ordinary)
                    {
                        tempVector.HideOpenToggle();
                    }
                    return UI_Vector;
                }
            case ShaderPropertyValueType.Texture:
                {
                    // Texture fields show the material's texture and get no on/off toggle here.
                    GameObject UI_Texture = GameObject.Instantiate(Resources.Load<GameObject>("UIPrefabs/UITexture"));
                    // The texture is read from the Unity material by the property's SelfName.
                    // ChinaName is only the label text.
                    UI_Texture.GetComponent<UITexture>().SetShowTexture(haloMaterial, shaderPropertyItem.BaseProperty.ChinaName, haloMaterial.material.GetTexture(shaderPropertyItem.BaseProperty.SelfName));
                    return UI_Texture;
                }

            // Other value types produce no UI. The callers' item checks skip them, so they take no
            // space.
            default:
                break;
        }
        return null;
    }
}
