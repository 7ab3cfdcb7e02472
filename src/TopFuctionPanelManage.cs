/*
 * Runs the editor's top bar: InitData caches child parts, wires the sync and render buttons and
 * builds the main menu from the MainMenu XML resource. LoadMainMenuXml turns each Group element
 * into a MainMenuProperty. LoadMainMenuUI then instantiates one MainMenuItem per group, registers
 * an empty DropItem list per group in the static dicAllMenuItem, and sizes the bar from the items'
 * widths. The button handlers and coroutines check WeddingManager's modes and either show a
 * message prompt or open the next panel through FindUIObject. InitData has to run before Start,
 * which reads a field it sets.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TopFuctionPanelManage : MonoBehaviour
{
    Text sceneText;
    List<MainMenuProperty> menuPropertyList = new List<MainMenuProperty>();
    GameObject SceneShowTextObj;
    Transform mainMenuTrans;
    [HideInInspector]
    public ControllFuction controllFuction;
    [HideInInspector]
    public BubbleTipMessage bubbleTipShow;
    Text userName;
    Button syncIphonButton;
    private RectTransform nodeFucRect;
    Button renderImageBut;
    [HideInInspector]
    public KTControllFunction kTControllFunction;

    static UnityAction nx = null;
    static UnityAction ny = null;
    /// <summary>
    /// Keyed by group byName, which is also each MainMenuItem's GameObject name. LoadMainMenuUI
    /// rebuilds it, and MainMenuItem reads it when a drop-down opens.
    /// </summary>
    public static Dictionary<string, List<DropItem>> dicAllMenuItem = new Dictionary<string, List<DropItem>>();
    public void InitData()
    {
        SceneShowTextObj = transform.Find("MainMenuShow/SceneShowText").gameObject;
        sceneText = transform.Find("MainMenuShow/SceneShowText/Label").GetComponent<Text>();
        mainMenuTrans = transform.Find("MainMenuShow/MainMenuNode");
        nodeFucRect = transform.Find("MainMenuShow/Node").GetComponent<RectTransform>();
        syncIphonButton = nodeFucRect.Find("SnycIphone").GetComponent<Button>();
        renderImageBut = nodeFucRect.Find("RenderImage").GetComponent<Button>();
        controllFuction = transform.Find("ControllFuction").GetComponent<ControllFuction>();
        // controllFuction is initialised here, while the KT controls start hidden.
        controllFuction.InitData();
        kTControllFunction = transform.Find("KTControllFuction").GetComponent<KTControllFunction>();
        kTControllFunction.Hide();
        bubbleTipShow = transform.Find("BubbleTipShow").GetComponent<BubbleTipMessage>();
        userName = transform.Find("MainMenuShow/UserInfo/Text").GetComponent<Text>();
        userName.text = "用户名：" + MySettings.UserName;
        syncIphonButton.onClick.AddListener(OnSyncIphoneClick);
        renderImageBut.onClick.AddListener(OnRenderImageClick);

        // The menu is built last, after mainMenuTrans and nodeFucRect are cached, because
        // LoadMainMenuUI sizes the first and moves the second.
        LoadMainMenuXml();
    }

    void Start()
    {
        // SceneShowTextObj comes from InitData, so that call has to happen before this Start.
        if (MySettings.CanEditThing)
        {
            SceneShowTextObj.SetActive(true);
        }
        else
        {
            SceneShowTextObj.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnDestroy()
    {
        syncIphonButton.onClick.RemoveListener(OnSyncIphoneClick);
        renderImageBut.onClick.RemoveListener(OnRenderImageClick);
    }

    // 渲染图片
    public void OnRenderImageClick()
    {
        // Rendering needs an opened, saved wedding case. Thing-edit mode, hall layout mode and an
        // unsaved new case each show a prompt instead; only the remaining case renders and opens
        // the image panel at 1600 by 900.
        if (!WeddingManager.Instance.IsEditThingMode)
        {
            // 有没有打开婚礼方案
            if (!WeddingManager.Instance.IsHallLayoutMode)
            {
                if (WeddingManager.Instance.IsNewCase) // 有没有保存婚礼方案
                {
                    FindUIObject.messageTipShow.ShowButnAndAddEvent(FindUIObject.messageTipShow.HidePanel, false, null, 460f, 200f);
                    FindUIObject.messageTipShow.SetShowLable("需要先保存方案，才能渲染图片", "确定", "取消", "提示");
                }
                else
                {
                    WeddingManager.Instance.RenderEffectImage();//开始渲染图片
                    FindUIObject.renderImageManage.ShowRenderLargeImage(1600, 900);//弹出图片面板
                }
            }
            else
            {
                FindUIObject.messageTipShow.ShowButnAndAddEvent(FindUIObject.messageTipShow.HidePanel, false, null, 460f, 200f);
                FindUIObject.messageTipShow.SetShowLable("打开婚礼方案才能渲染图片", "确定", "取消", "提示");
            }
        }
        else
        {
            FindUIObject.messageTipShow.ShowButnAndAddEvent(FindUIObject.messageTipShow.HidePanel, false, null, 460f, 200f);
            FindUIObject.messageTipShow.SetShowLable("打开婚礼方案才能渲染图片", "确定", "取消", "提示");
        }
    }

    public void OnRenderPlaneHide(bool isShow = true)
    {
        // Passing true shows, and false hides, the scene label, the Node button group, the sync
        // button inside it and the main menu. The sync button's own state is set as well, so it
        // matches when the group comes back.
        SceneShowTextObj.SetActive(isShow);
        syncIphonButton.gameObject.SetActive(isShow);
        nodeFucRect.gameObject.SetActive(isShow);
        mainMenuTrans.gameObject.SetActive(isShow);
    }

    // 保存2D用的底图
    public static void TipSave2DDrawHall()
    {
        // Overwriting a saved hall is refused with a prompt when CanSaveHallLaoyoutOnVersion is
        // false. Otherwise the 2D hall save panel opens and the message prompt is hidden.
        if (!WeddingManager.Instance.CanSaveHallLaoyoutOnVersion())
        {
            UnityAction nx = FindUIObject.messageTipShow.HidePanel;
            FindUIObject.messageTipShow.ShowButnAndAddEvent(nx, false, null, 460f, 200f);
            FindUIObject.messageTipShow.SetShowLable("当前应用程序版本比资源数据版本低，不能覆盖保存", "确定", "取消", "提示");
        }
        else
        {
            FindUIObject.save2DHall.ShowSaveCasePanel(UpdataDataType.Save2DHall);
            FindUIObject.messageTipShow.HidePanel();
        }
    }

    // 设置Node按钮的位置
    void SetNodeButPos(float leftPos)
    {
        // Only x changes; LoadMainMenuUI passes the menu bar's right edge so that the button group
        // sits just after the menu.
        nodeFucRect.anchoredPosition = new Vector2(leftPos, nodeFucRect.anchoredPosition.y);
    }
    public void OnSyncIphoneClick()
    {
        // Any open drop-down is closed first, whichever branch follows.
        DropItemList.HidePreShowPlane();
        if (!WeddingManager.Instance.IsEditThingMode)
        {
            if (!WeddingManager.Instance.IsHallLayoutMode)
            {
                // Sharing needs an existing case, outside thing-edit and hall layout mode. With
                // unsaved changes the prompt offers TipSaveCase, with CaseGiveUpSave as the other
                // choice that shares without saving; with none, the share panel opens directly.
                if (!WeddingManager.Instance.IsNewCase)
                {
                    if (WeddingManager.Instance.NeedSaveCase()) // 需要保存
                    {
                        FindUIObject.messageTipShow.ShowButnAndAddEvent(LeftPanelFuctionManage.TipSaveCase, true, CaseGiveUpSave, 460f, 200f);   // 保存并放弃保存
                        FindUIObject.messageTipShow.SetShowLable("当前婚礼方案未保存，是否保存", "是", "否", "提示");
                    }
                    else
                    {
                        FindUIObject.shareFuctionManage.ShowSharePanle();
                    }
                }
                else
                {
                    // A new case cannot be shared: unsaved changes bring a TipSaveCase prompt with
                    // no alternative action, and otherwise a prompt asks for a save first.
                    if (WeddingManager.Instance.NeedSaveCase())
                    {
                        FindUIObject.messageTipShow.ShowButnAndAddEvent(LeftPanelFuctionManage.TipSaveCase, true, null, 460f, 200f);
                        FindUIObject.messageTipShow.SetShowLable("当前婚礼方案未保存，是否保存", "是", "否", "提示");
                    }
                    else
                    {
                        FindUIObject.messageTipShow.ShowButnAndAddEvent(FindUIObject.messageTipShow.HidePanel, false, null, 460f, 200f);
                        FindUIObject.messageTipShow.SetShowLable("需要先保存，才能同步到手机", "确定", "取消", "提示");
                    }
                }
            }
            else
            {
                FindUIObject.messageTipShow.ShowButnAndAddEvent(FindUIObject.messageTipShow.HidePanel, false, null, 460f, 200f);
                FindUIObject.messageTipShow.SetShowLable("打开婚礼方案才能同步到手机", "确定", "取消", "提示");
            }
        }
        else
        {
            FindUIObject.messageTipShow.ShowButnAndAddEvent(FindUIObject.messageTipShow.HidePanel, false, null, 460f, 200f);
            FindUIObject.messageTipShow.SetShowLable("打开婚礼方案才能同步到手机", "确定", "取消", "提示");
        }
    }

    /// <summary>
    /// The other choice of the unsaved-case prompt: it opens sharing without saving and closes the
    /// prompt.
    /// </summary>
    public void CaseGiveUpSave()
    {
        FindUIObject.shareFuctionManage.ShowSharePanle();
        FindUIObject.messageTipShow.HidePanel();
    }

    // 创建2D场景
    IEnumerator Create2DHall()
    {
        // Starts a blank 2D hall by clearing the brush state, canvas, grid, 2D floor boards and
        // the objects' 2D UI before the new case is made.
        FindUIObject.loadingWait.ShowLoadingPanel(true);
        FindUIObject.leftPanelFuction.ClearBushState(true);

        OperationControll.ClearCanvas();
        OperationControll.InitGridBack();
        // 清除2D中生成的底板
        if (HotelGeneraterManage.instance.hallModelManage)
            HotelGeneraterManage.instance.hallModelManage.ClearAll();
        // 清除节点下所有物体的2D
        ShowObectListManage.DestroyALLThingUIOfPaltformNode();

        Hall3D.isClearAll = true;
        // Each yield waits for that coroutine to finish, so the hall layout is created only after
        // the new case exists.
        yield return WeddingManager.Instance.NewCase();

        yield return WeddingManager.Instance.NewHallLayout();
        // The UI switches to the 2D layout state only after both steps are done. Then the name
        // label, hall panel, loading panel and mouse control are updated, and the VR and roam
        // buttons are shown.
        FindUIObject.Show3DSceneUIPlane(ControllFuction.ScenenState.Layout2D, string.Empty);

        FindUIObject.topPanelManage.SetCaseOrThingName();
        FindUIObject.showHallManage.HidePlane();
        FindUIObject.loadingWait.HideLoadingPanel();
        FindUIObject.mouseControl.enabled = false;
        // 显示3D场景上的控制按钮 显示VR按钮和做漫游按钮   
        FindUIObject.topPanelManage.controllFuction.vrButObj.SetActive(true);
        FindUIObject.topPanelManage.controllFuction.roamObj.SetActive(true);
    }
    public void NewCreate2DHall()
    {
        StartCoroutine(Create2DHall());
    }


    public void SetCaseOrThingName()
    {
        // Label visibility follows FindUIObject.isShowCaseHallCloseBut.
        if (!FindUIObject.isShowCaseHallCloseBut)
        {
            SceneShowTextObj.SetActive(false);
        }
        else
        {
            SceneShowTextObj.SetActive(true);
        }
        // With no WeddingManager instance only the visibility changes. Otherwise the label shows
        // the thing name in thing-edit mode, the case name outside hall layout mode, or else the
        // hall name, each falling back to a placeholder when null or empty.
        if (WeddingManager.Instance)
        {
            if (WeddingManager.Instance.IsEditThingMode)
            {
                if (!string.IsNullOrEmpty(WeddingManager.Instance.EditThingName))
                {
                    sceneText.text = WeddingManager.Instance.EditThingName;
                }
                else
                {
                    sceneText.text = "未命名素材";
                }
            }
            else
            {
                if (!WeddingManager.Instance.IsHallLayoutMode)
                {
                    if (!string.IsNullOrEmpty(WeddingManager.Instance.EditCaseName))
                    {
                        sceneText.text = WeddingManager.Instance.EditCaseName;
                    }
                    else
                        sceneText.text = "未命名方案";
                }
                else
                {
                    if (!string.IsNullOrEmpty(WeddingManager.Instance.EditHallName))
                    {
                        sceneText.text = WeddingManager.Instance.EditHallName;
                    }
                    else
                        sceneText.text = "未命名户型";
                }
            }
        }
    }

    //讲主菜单的功能项
    public void LoadMainMenuXml()
    {
        TextAsset xmlAsset = Resources.Load<TextAsset>("TextFile/MainMenu");
        // A missing resource is logged and the method returns, leaving the menu bar empty.
        if (xmlAsset == null)
        {
            Debug.Log("Isn't exit MainMenu file.");
            return;
        }
        XmlDocument xmldocument = new XmlDocument();
        // With no resolver, external DTDs and entities are not fetched during parsing.
        xmldocument.XmlResolver = null;
        xmldocument.LoadXml(xmlAsset.text);
        XmlNodeList nl = xmldocument.SelectSingleNode("MainMenu").ChildNodes;
        foreach (XmlElement xe in nl)
        {
            MainMenuProperty pro = new MainMenuProperty();
            // Only Group elements become menus, and the Source group is dropped when
            // MySettings.CanEditThing is false. Each child element becomes one drop-down entry,
            // with name as display text and byName as identifier.
            if (xe.Name == "Group")
            {
                if (!MySettings.CanEditThing)
                {
                    if (xe.GetAttribute("byName") == "Source")
                        continue;
                }
                pro.selfProperty = new MenuButtonProperty();
                pro.selfProperty.name = xe.GetAttribute("name");
                pro.selfProperty.byName = xe.GetAttribute("byName");
                foreach (XmlElement childXe in xe.ChildNodes)
                {
                    MenuButtonProperty childPro = new MenuButtonProperty();
                    childPro.name = childXe.GetAttribute("name");
                    childPro.byName = childXe.GetAttribute("byName");
                    pro.childList.Add(childPro);
                }
                menuPropertyList.Add(pro);
            }
        }
        LoadMainMenuUI();
    }

    //结合Xml数据来设置UI面板的显示
    private void LoadMainMenuUI()
    {
        // Cleared before the items are recreated, so the dictionary holds only the groups from
        // this build.
        dicAllMenuItem.Clear();
        RectTransform nodeRect = mainMenuTrans.GetComponent<RectTransform>();
        if (menuPropertyList.Count > 0)
        {
            // The running width starts at the layout's left padding and adds each item's fitted
            // width; spacing and right padding are not counted. Padding 10 with items 72 and 60
            // wide gives 82, then 142.
            float preWidth = mainMenuTrans.GetComponent<HorizontalLayoutGroup>().padding.left;
            //生成一个ToggleItem
            for (int i = 0; i < menuPropertyList.Count; i++)
            {
                GameObject tItem = GameObject.Instantiate(Resources.Load<GameObject>("UIPrefabs/MainMenuItem"));
                tItem.transform.SetParent(mainMenuTrans);
                tItem.transform.localRotation = Quaternion.identity;
                tItem.transform.localScale = Vector3.one;
                MainMenuItem mainMenuItem = tItem.GetComponent<MainMenuItem>();
                // The name is set to byName before SetShowName, so the item's coroutine key
                // matches the dictionary key.
                tItem.name = menuPropertyList[i].selfProperty.byName;
                mainMenuItem.SetShowName(menuPropertyList[i].selfProperty.name);
                preWidth += mainMenuItem.GetShowWidth();

                // A repeated byName keeps the first list.
                if (!dicAllMenuItem.ContainsKey(tItem.name))
                {
                    dicAllMenuItem[tItem.name] = new List<DropItem>();
                }

                for (int j = 0; j < menuPropertyList[i].childList.Count; j++)
                {
                    mainMenuItem.CreateDropItemUI(menuPropertyList[i].childList[j].byName, menuPropertyList[i].childList[j].name);
                }
                // The drop-down gets 5 more units of height after its rows are created.
                mainMenuItem.AddDropItemListHeight(5);
                nodeRect.sizeDelta = new Vector2(preWidth, nodeRect.sizeDelta.y);
            }
        }
        // The Node group is placed at the menu bar's right edge: a bar at x 100 with width 142
        // puts it at 242.
        SetNodeButPos(nodeRect.anchoredPosition.x + nodeRect.rect.width);
    }

    public void OnClearLoad()
    {
        StartCoroutine(ClearCase(true));
    }

    /// <summary>
    /// When isLoad is true, as from OnClearLoad, only kTModelManage.Init is called after the new
    /// case; when false, the method waits for GenerateCurveModel. Either way the KT controls switch
    /// to GenerateModel, ktBackRoot is hidden and the name label is refreshed.
    /// </summary>
    public IEnumerator ClearCase(bool isLoad = false)
    {
        yield return WeddingManager.Instance.NewCase();
        if (!isLoad)
        {
            yield return FindUIObject.kTModelManage.GenerateCurveModel();
        }
        else
        {
            FindUIObject.kTModelManage.Init();
        }
        FindUIObject.topPanelManage.kTControllFunction.SetShowModel(KTControllFunction.ShowState.GenerateModel);
        FindUIObject.ktBackRoot.SetActive(false);
        FindUIObject.topPanelManage.SetCaseOrThingName();
    }
}

/// <summary>
/// Holds display text in name and an identifier in byName; byName is used for GameObject names and
/// dictionary keys.
/// </summary>
public class MenuButtonProperty
{
    public string name;
    public string byName;
}
/// <summary>
/// One menu group with its drop-down entries; childList is created empty so parsing can add to it
/// directly.
/// </summary>
public class MainMenuProperty
{
    public MenuButtonProperty selfProperty;
    public List<MenuButtonProperty> childList = new List<MenuButtonProperty>();
}
