/*
 * Runs the main editor toolbar. It switches between 2D floor-plan drawing, 3D case editing, 3D
 * preview and area decoration, and it handles lighting, transform tools, saving, undo/redo,
 * alignment and the tracing image. InitData must run before most handlers, because it fills
 * lightTextList, text2D3DList and selectLable, which later methods index without checks. Each view
 * switch goes through Change2DOr3DShowNode, which toggles the scene managers and calls
 * TopUIShowHide and OpenDisablePreviewControll; click handlers record the chosen state in
 * FindUIObject.scenenState first. Button label text doubles as state: the layout and light
 * handlers compare it with str2D3DList or lightStrList to decide what to do next.
 */
using FenvoVan;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 主界面 工具按钮及功能
/// </summary>
public class ControllFuction : MonoBehaviour
{
    /// <summary>
    /// 2D界面节点
    /// </summary>
    public GameObject    draw2DHallObj;
    /// <summary>
    /// 2D转3D节点
    /// </summary>
    public GameObject    to3DHallObj;
    /// <summary>
    /// 移动按钮
    /// </summary>
    public Toggle        moveToggle;
    /// <summary>
    /// 旋转按钮
    /// </summary>
    public Toggle        rotateToggle;
    /// <summary>
    /// 缩放按钮
    /// </summary>
    public Toggle        scaleToggle;
    /// <summary>
    /// 白天或夜晚切换节点
    /// </summary>
    public Transform     dayNightNode;
    /// <summary>
    /// 鼠标点击其它UI前的色彩
    /// </summary>
    private Color        preColor;
    /// <summary>
    /// 移动之前的颜色
    /// </summary>
    private Color        movePreColor;
    /// <summary>
    /// 切换2D或3D按钮
    /// </summary>
    public Toggle        chang2D3DToggle;
    /// <summary>
    /// 2D、3D操作界面
    /// </summary>
    public GameObject    modle2DAnd3DNode;
    /// <summary>
    /// ---显示2D比例尺
    /// </summary>
    public Button        show2DRatoBut;
    /// <summary>
    /// ---显示2D复制图片
    /// </summary>
    public Button        show2DCopyImageBut;
    /// <summary>
    /// ---显示2D复制图片的文本
    /// </summary>
    public Text          show2DCopyText;
    /// <summary>
    /// 返回Layout层对象
    /// </summary>
    public GameObject    backLayoutObj;
    /// <summary>
    /// 3D预预按钮
    /// </summary>
    public GameObject    to3DPreviwObj;
    /// <summary>
    /// vr按钮
    /// </summary>
    public GameObject    vrButObj;
    /// <summary>
    /// 漫游按钮
    /// </summary>
    public GameObject    roamObj;
    /// <summary>
    /// Selects the branch taken by Change2DOr3DShowNode and TopUIShowHide. Null matches no case in
    /// either method, so for Null the first only sets isDecorateMode to false, hides the property
    /// panel and refreshes the top-panel name.
    /// </summary>
    public enum ScenenState
    {
        Layout2D,     //2D界面
        Preview3D,    //3D预览
        /// <summary>
        /// Case3D is the one state whose branch in Change2DOr3DShowNode enables
        /// FindUIObject.mouseControl; the 2D states and Change3DPreviewPlane disable it.
        /// </summary>
        Case3D,       //新方案3D状态
        AreaDivide,   //区域设计
        Null          // never assigned; tested in ControllModel.Update
    }
    /// <summary>
    /// 白天与夜语言List
    /// </summary>
    private List<string> lightStrList = new List<string>() { "亮场", "暗场" };
    /// <summary>
    /// lightTextList的Text组件
    /// </summary>
    private List<Text> lightTextList = new List<Text>();
    /// <summary>
    /// 2D@3D --- 方案界面返回按钮
    /// </summary>
    private Transform modle2D3DBackTran;
    /// <summary>
    /// 方案界面的列表
    /// </summary>
    private List<string> str2D3DList = new List<string>() { "3D方案", "2D户型" };
    /// <summary>
    /// 方案界面Text的Text组件
    /// </summary>
    private List<Text> text2D3DList = new List<Text>();
    /// <summary>
    /// 普通颜色
    /// </summary>
    private Color normalColor = Color.white;
    /// <summary>
    /// 高亮颜色
    /// </summary>
    private Color heightColor = Color.white;
    /// <summary>
    /// 预览模式按钮
    /// </summary>
    public Button  selectModeBut;
    /// <summary>
    /// select模式文本
    /// </summary>
    private Text selectLable;
    /// <summary>
    /// 设置select状态切换
    /// </summary>
    private string  previewModeStr = "预览模式";
    /// <summary>
    /// selectModeStr is written to selectLable while SelectModelElement.selectType is ModeMange,
    /// and previewModeStr while it is ModeElement, as To3Dpreview and OnMultiModeClick keep them
    /// paired.
    /// </summary>
    private string selectModeStr = "批量模式";

    /// <summary>
    /// showCopyStr is the button text while the tracing image is hidden, and hideCopyStr while it
    /// is shown. OnShowCopyTextureClick compares show2DCopyText.text with showCopyStr to decide
    /// which way to toggle.
    /// </summary>
    private string showCopyStr   = "显示临摹";
    private string hideCopyStr   = "隐藏临摹";

    /// <summary>
    /// Set when an import is requested over a non-empty canvas, so that ClearCanvas continues into
    /// ImportTexture after the user confirms. It is reset by ClearCancleClick on cancel and by
    /// ImportTexture once a file is chosen.
    /// </summary>
    private bool isClickImport = false;
    private bool isActive = false;
    /// <summary>
    /// 监听灯光开闭事件
    /// </summary>
    private bool isListen = false;

    /// <summary>
    /// Path of the current tracing image. Show2DHallOr3DHall sets it for Case3D and ImportTexture
    /// sets it after an import. OnDraw2DChange reloads the image when it is non-empty, and
    /// LoadImage clears it if loading fails.
    /// </summary>
    [HideInInspector]
    public string copyUrl = string.Empty;
    //最近一次加载的临摹图精灵，换图时销毁
    private Sprite copySprite;

    /// <summary>
    /// 初始化新建方案数据
    /// </summary>
    public void InitData()
    {
        // Prepares the toolbar for a new case. It must run before the light, layout-switch and
        // select-mode handlers, which index the lists and labels filled here.
        to3DHallObj.SetActive(true);
        // Captured before any ShowHeightColor call can overwrite moveToggle.colors.
        // HideHeightColor restores this one color for the move, rotate and scale toggles alike.
        movePreColor = moveToggle.colors.normalColor ;
        // To3Dpreview and OnMultiModeClick write to this label, so they fail if InitData has not
        // run.
        selectLable = selectModeBut.transform.Find("Text").GetComponent<Text>();
        show2DCopyText.text = hideCopyStr;
        show2DCopyImageBut.gameObject.SetActive(false);
        // Clearing the path means a later OnDraw2DChange shows no tracing image until a new one is
        // imported or passed in.
        this.copyUrl = string.Empty;

        //第一次初始化灯光文本
        lightTextList.Clear();
        // isListen stays false while the toggles below are reset, so any OnDayChange call caused
        // by t.isOn changing returns at once instead of switching the lights. It is set back to
        // true after the loop.
        isListen = false;
        // Inactive children are skipped, but the label text uses the child index i, not the count
        // added so far. For example, if child 0 is inactive and child 1 is active, child 1 gets
        // lightStrList[1] and becomes lightTextList[0], the only entry the light methods read.
        for (int i = 0; i < dayNightNode.childCount; i++)
        {
            GameObject child = dayNightNode.GetChild(i).gameObject;
            if (!child.activeSelf)
            {
                continue;
            }
            Text lable = child.transform.Find("Label").GetComponent<Text>();
            lable.text = lightStrList[i];
            Toggle t = child.GetComponent<Toggle>();
            t.isOn = false;
            lightTextList.Add(lable);
        }
        isListen = true;
        //第一次初始化界面切换按钮文本
        text2D3DList.Clear();
        // Child i of CasePreviewBut gets label str2D3DList[i]. text2D3DList keeps child order, and
        // ChangeCaseAndPreviewLable later rewrites those labels by position.
        modle2D3DBackTran = modle2DAnd3DNode.transform.Find("CasePreviewBut") ;
        for (int i = 0; i < modle2D3DBackTran.childCount; i++)
        {
            GameObject child = modle2D3DBackTran.GetChild(i).gameObject;
            Text lable = child.transform.Find("Label").GetComponent<Text>();
            lable.text = str2D3DList[i];
            text2D3DList.Add(lable);
            Button but = child.GetComponent<Button>();
            if (but != null)
            {
                // Removing existing listeners first keeps repeated InitData calls from stacking
                // duplicate OnButChangeEvent handlers. The lambda captures the child variable
                // declared inside the loop body, so each button passes its own child.
                but.onClick.RemoveAllListeners();
                but.onClick.AddListener(delegate () { this.OnButChangeEvent(child); });
            }
            // The first label's starting color becomes normalColor, which OnDraw2DChange(false)
            // and OnDrawTo3DChange(false) restore.
            if (i == 0)
            {
                normalColor = lable.color;
            }
        }

        vrButObj.SetActive(true);
        roamObj.SetActive(true);
    }
    // Use this for initialization
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// 资源和场景更新
    /// </summary>
    public void OnVRModeChange()
    {
        FindUIObject.SetVRMode(true, null);
    }
    /// <summary>
    /// 2D、3D界面切换
    /// </summary>
    /// <param name="value"></param>
    public void Show2DHallOr3DHall(ScenenState state , string copyImageUrl = "")
    {
        // Within this class, isClearAll is set true only here; OnDrawTo3DChange and OnTo3DPreview
        // set it false before switching views.
        Hall3D.isClearAll = true;
        // In hall-layout mode the 2D/3D operation panel is shown and the current model data
        // reference is dropped before the switch.
        if (WeddingManager.Instance.IsHallLayout)
        {
            modle2DAnd3DNode.SetActive(true);
            FindUIObject.modelDataManage = null;
        }

        // The view is switched before the labels are reordered. Case3D puts str2D3DList[0] first
        // and Layout2D puts str2D3DList[1] first; Preview3D and AreaDivide leave the labels,
        // toggle and copyUrl untouched.
        Change2DOr3DShowNode(state);
        switch (state)
        {
            case ScenenState.Case3D:
                ChangeCaseAndPreviewLable(0);
                // Assigning isOn raises the toggle's value-changed event only when the value
                // actually changes, so nothing fires if it is already on.
                chang2D3DToggle.isOn = true;
                // The image path is stored, not loaded; OnDraw2DChange loads it when the 2D view
                // is later opened.
                this.copyUrl = copyImageUrl;
                break;
            case ScenenState.Layout2D:
                ChangeCaseAndPreviewLable(1);
                chang2D3DToggle.isOn = true;
                // Leaving for the 2D layout hides the tracing image and clears IsHallCopyImage, so
                // OnShowCopyTextureClick falls back to full exit-plane alpha.
                FindUIObject.showCopyImageRect.gameObject.SetActive(false);
                FindUIObject.IsHallCopyImage = false;
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 更改方案预览名字
    /// </summary>
    /// <param name="index"></param>
    private void ChangeCaseAndPreviewLable(int index)
    {
        // Clamps index into 0..Count-1, then builds a list with the chosen entry first and the
        // rest in their original order. With the two entries, index 1 gives [str2D3DList[1],
        // str2D3DList[0]] and index 0 leaves the order unchanged. The loop below requires
        // text2D3DList to hold no more labels than str2D3DList has entries.
        if (index <= 0)
        {
            index = 0;
        }
        else if (index >= str2D3DList.Count)
        {
            index = str2D3DList.Count - 1;
        }

        List<string> lableStrList = new List<string>();
        lableStrList.Add(str2D3DList[index]);
        for (int i = 0; i < str2D3DList.Count; i++)
        {
            if (index == i)
            {
                continue;
            }
            lableStrList.Add(str2D3DList[i]);
        }

        for (int i = 0; i < text2D3DList.Count; i++)
        {
            text2D3DList[i].text = lableStrList[i];
        }
    }
    /// <summary>
    /// 2D、3D显示内容切换
    /// </summary>
    /// <param name="value"></param>
    private void Change2DOr3DShowNode(ScenenState state)
    {
        // Decorate mode in the undo manager is on only for AreaDivide and is cleared by every
        // other state passed here.
        CRUndoManager.Instance.isDecorateMode = state == ScenenState.AreaDivide;
        //显示操作界面
        FindUIObject.propertyManage.Hide();
        switch (state)
        {
            // The two 2D states share hall layout mode, the Layout UI plane and hidden 3D buttons,
            // then differ. Layout2D enables line drawing and disables the preview controllers.
            // AreaDivide disables line drawing and the grid, clears the decorate canvas and
            // enables the preview controllers, which also resets the camera.
            case ScenenState.Layout2D:
            case ScenenState.AreaDivide:
                {
                    #region 2D界面相关
                    WeddingManager.Instance.SwitchHallLayoutMode(true);
                    //显示Layout层节点
                    FindUIObject.Show2DOr3DUIPlaneNode(state);
                    to3DHallObj.SetActive(false);
                    to3DPreviwObj.SetActive(false);
                    if (state == ScenenState.Layout2D)
                    {
                        TopUIShowHide(ScenenState.Layout2D);
                        FindUIObject.drawLineType = DrawLineUtility.DrawLineType.HouseType;
                        FindUIObject.Set2DNodeShow(state);
                        OpenDisablePreviewControll(false);
                        DrawLineMesh drawLine = FindUIObject.screenNode.GetComponent<DrawLineMesh>();
                        if (drawLine != null)
                        {
                            drawLine.enabled = true;
                        }
                        // The Unity object bool check skips ClearAll when the model manager is
                        // missing or destroyed.
                        if (HotelGeneraterManage.instance.hallModelManage)
                        {
                            HotelGeneraterManage.instance.hallModelManage.ClearAll();
                        }
                    }
                    else if (state == ScenenState.AreaDivide)
                    {
                        //--------------刷新区域设计界面节点-----------------------
                        TopUIShowHide(ScenenState.AreaDivide);
                        FindUIObject.drawLineType = DrawLineUtility.DrawLineType.AreaDivide;
                        FindUIObject.Set2DNodeShow(state);
                        // The operation panel is hidden in area design, while Layout2D leaves it
                        // as it was; backLayoutObj, shown by TopUIShowHide, is the way back.
                        modle2DAnd3DNode.SetActive(false);
                        DivideControll.ClearCanvas(true);
                        OpenDisablePreviewControll(true);
                        DrawLineMesh drawLine = FindUIObject.screenNode.GetComponent<DrawLineMesh>();
                        if (drawLine != null)
                        {
                            drawLine.enabled = false;
                        }
                        GenteraterGrid grid = Hall3D.hall3DRoot.GetComponent<GenteraterGrid>();
                        if (grid != null)
                        {
                            grid.enabled = false;
                        }
                    }
                    // Both 2D states refresh the property display and the classification mode and
                    // disable the 3D mouse control.
                    FindUIObject.show2DProperty.SetProperShow();
                    FindUIObject.drawClassicManage.ChangeClassifyMode();
                    FindUIObject.mouseControl.enabled = false;
                    #endregion
                }
                break;
            case ScenenState.Case3D:
                {
                    // Scene preview and layout mode are both switched off for case editing.
                    WeddingManager.Instance.ChangeHallScenePreview(false);
                    WeddingManager.Instance.SwitchHallLayoutMode(false);
                    FindUIObject.Show2DOr3DUIPlaneNode(state);

                    if (HotelGeneraterManage.instance.hallModelManage)
                    {
                        // Models are reactivated before ClearAll runs on them.
                        HotelGeneraterManage.instance.hallModelManage.ActiveObject();
                        HotelGeneraterManage.instance.hallModelManage.ClearAll();
                    }

                    TopUIShowHide(ScenenState.Case3D);
                    FindUIObject.mouseControl.enabled = true;
                    OpenDisablePreviewControll(false);
                    FindUIObject.topMiddlePanelManage.OnShowEditorScenePlatform();
                }
                break;
            case ScenenState.Preview3D:
                {
                    // Preview is turned on and the 3D hall is rebuilt from the first Hall3D found
                    // in the scene before the preview plane is set up. Change3DPreviewPlane then
                    // turns layout mode back on.
                    WeddingManager.Instance.ChangeHallScenePreview(true);
                    Hall3D hall3d = GameObject.FindObjectOfType<Hall3D>();
                    Make3DHall(hall3d);
                    Change3DPreviewPlane();
                }
                break;
            default:
                break;
        }
        // Runs for every state, including Null, so the top panel name always reflects the latest
        // switch.
        FindUIObject.topPanelManage.SetCaseOrThingName();
    }
    /// <summary>
    /// 切换3D预览图层
    /// </summary>
    private void Change3DPreviewPlane()
    {
        // Also used by OnBackPreviewClick, which reaches the preview without rebuilding the hall.
        // It enables the layout grid, hides every selection outline, disables the 3D mouse control
        // and enables the preview controllers, resetting the camera.
        WeddingManager.Instance.SwitchHallLayoutMode(true);
        //显示Layout层节点
        FindUIObject.Show2DOr3DUIPlaneNode(ScenenState.Preview3D);
        FindUIObject.previewHotelPlane.IsPreviewControll = false;
        modle2DAnd3DNode.SetActive(true);
        TopUIShowHide(ScenenState.Preview3D);

        GenteraterGrid grid = Hall3D.hall3DRoot.GetComponent<GenteraterGrid>();
        if (grid != null)
        {
            grid.enabled = true;
        }
        SelectThing.HideAllSelectState();
        FindUIObject.mouseControl.enabled = false;
        OpenDisablePreviewControll(true);      
    }
    /// <summary>
    /// 顶部UI切换
    /// </summary>
    /// <param name="state"></param>
    private void TopUIShowHide(ScenenState state)
    {
        // Each known state activates exactly one of the four top objects: Layout2D draw2DHallObj,
        // AreaDivide backLayoutObj, Case3D to3DHallObj, and Preview3D to3DPreviwObj. Null leaves
        // all four as they were.
        switch (state)
        {
            case ScenenState.Layout2D:
                {
                    draw2DHallObj.SetActive(true);
                    to3DHallObj.SetActive(false);
                    to3DPreviwObj.SetActive(false);
                    backLayoutObj.SetActive(false);
                }
                break;
            case ScenenState.AreaDivide:
                {
                    draw2DHallObj.SetActive(false);
                    to3DHallObj.SetActive(false);
                    to3DPreviwObj.SetActive(false);
                    backLayoutObj.SetActive(true);
                }
                break;
            case ScenenState.Case3D:
                {
                    draw2DHallObj.SetActive(false);
                    to3DHallObj.SetActive(true);
                    to3DPreviwObj.SetActive(false);
                    backLayoutObj.SetActive(false);
                }
                break;
            case ScenenState.Preview3D:
                {
                    draw2DHallObj.SetActive(false);
                    to3DHallObj.SetActive(false);
                    to3DPreviwObj.SetActive(true);
                    backLayoutObj.SetActive(false);
                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 创建2D转3D图层
    /// </summary>
    private void Make3DHall(Hall3D hall3D)
    {
        // With no Hall3D in the scene, only a log line is written and the preview plane is still
        // set up by the caller.
        if (hall3D != null)
        {
            hall3D.MakeHall3D();
        }
        else
        {
            Debug.Log("Error__Make3DHall____Hall3D is not exist");
        }
    }
    /// <summary>
    /// 开启和关闭预览模式下的控制脚本
    /// </summary>
    /// <param name="value"></param>
    private void OpenDisablePreviewControll(bool value)
    {
        // Components missing from Hall3D.hall3DRoot are skipped, so either controller can be
        // absent.
        if (Hall3D.hall3DRoot.GetComponent<SelectModelElement>())
        {
            Hall3D.hall3DRoot.GetComponent<SelectModelElement>().enabled = value;
        }

        if (Hall3D.hall3DRoot.GetComponent<ControllModel>())
        {
            ControllModel controllModel = Hall3D.hall3DRoot.GetComponent<ControllModel>();
            controllModel.enabled = value;
            // Only enabling recenters the camera, using the 3D size of the current hall layout;
            // disabling leaves the camera where it is.
            if (value)
            {
                //---------------------初始化水平摄像机位置-----------------------------
                Vector3 vector = FenvoVan.CloseRegionManager.Instance.hallLayout.layoutSize3D;

                controllModel.InitCameraPos(vector);
            }
        }
    }
    /// <summary>
    /// 坐标的相关操作
    /// </summary>
    #region CoordinatesOpe
    /// <summary>
    /// 选择变色
    /// </summary>
    /// <param name="value"></param>
    public void ShowHeightColor(Toggle toggle)
    {
        // The normal color is replaced with the toggle's own highlighted color, so the toggle
        // stays highlighted without hover. A new ColorBlock is built rather than edited, so any
        // field not set here keeps the struct default.
        ColorBlock cb = new ColorBlock();
        cb.normalColor = toggle.colors.highlightedColor;
        cb.highlightedColor = toggle.colors.highlightedColor;
        cb.pressedColor = toggle.colors.highlightedColor;
        cb.disabledColor = toggle.colors.disabledColor;
        cb.colorMultiplier = 1;
        cb.fadeDuration = 0.1f;
        toggle.colors = cb;
    }
    /// <summary>
    /// 非选择变色
    /// </summary>
    /// <param name="value"></param>
    public void HideHeightColor(Toggle toggle)
    {
        ColorBlock cb = new ColorBlock();
        // The normal color comes from movePreColor, captured from moveToggle in InitData, even
        // when the rotate or scale toggle is passed.
        cb.normalColor = movePreColor;
        cb.highlightedColor = toggle.colors.highlightedColor;
        cb.pressedColor = toggle.colors.highlightedColor;
        cb.disabledColor = toggle.colors.disabledColor;
        cb.colorMultiplier = 1;
        cb.fadeDuration = 0.1f;
        toggle.colors = cb;
    }
    /// <summary>
    /// 保存场景事件
    /// </summary>
    public void OnSaveCaseClick()
    {
        #region 3D方案保存
        // Nothing happens when WeddingManager.Instance is null. In edit-thing mode, an element is
        // saved only if CanSaveThing and CanSaveThingOnVersion both pass; otherwise a message
        // panel is shown. Otherwise the editor platform is shown first, then the checks run in
        // order: hall layout mode saves the 2D hall if the version allows; an unsaved hall layout
        // prompts a layout save; a failed case version check shows a message; and otherwise the
        // case save panel opens.
        if (WeddingManager.Instance != null)
        {
            if (WeddingManager.Instance.IsEditThingMode)
            {
                //元素上传保存
                if (WeddingManager.Instance.CanSaveThing() && WeddingManager.Instance.CanSaveThingOnVersion())
                {
                    FindUIObject.upLoadCombinObjectPanel.ShowSaveCombinePanel(UpdataDataType.SaveThing);
                }
                else
                {
                    // The confirm action only closes the message panel.
                    UnityEngine.Events.UnityAction unity = FindUIObject.messageTipShow.HidePanel;
                    FindUIObject.messageTipShow.ShowButnAndAddEvent(unity, false, null, 460, 200);
                    // CanSaveThing is checked again to pick the message: a failed CanSaveThing
                    // gets its own text, and otherwise the failure came from the version check.
                    if (!WeddingManager.Instance.CanSaveThing())
                    {
                        FindUIObject.messageTipShow.SetShowLable("当前婚礼素材不能保存", "确定", "取消", "提示");
                    }
                    else
                    {
                        FindUIObject.messageTipShow.SetShowLable("当前应用程序版本比资源数据版本低，不能覆盖保存", "确定", "取消", "提示");
                    }
                }
            }
            else
            {
                FindUIObject.topMiddlePanelManage.OnShowEditorScenePlatform();
                if (WeddingManager.Instance.IsHallLayoutMode)
                {
                    if (!WeddingManager.Instance.CanSaveHallLaoyoutOnVersion())
                    {
                        UnityEngine.Events.UnityAction unity = FindUIObject.messageTipShow.HidePanel;
                        FindUIObject.messageTipShow.ShowButnAndAddEvent(unity, false, null, 460, 200);
                        FindUIObject.messageTipShow.SetShowLable("当前应用程序版本比资源数据版本低，不能覆盖保存", "确定", "取消", "提示");
                    }
                    else
                    {
                        FindUIObject.save2DHall.ShowSaveCasePanel(UpdataDataType.Save2DHall);
                    }
                }
                else if (WeddingManager.Instance.IsHallLayout && WeddingManager.Instance.NeedSaveHallLaoyout())
                {
                    // Here the confirm action is TipSave2DDrawHall, so confirming moves on to
                    // saving the hall layout instead of just closing the panel.
                    UnityEngine.Events.UnityAction unity = FindUIObject.TipSave2DDrawHall;
                    FindUIObject.messageTipShow.ShowButnAndAddEvent(unity, false, null, 460, 200);
                    FindUIObject.messageTipShow.SetShowLable("当前宴会厅户型未保存，请先保存", "确定", "取消", "提示");
                }
                else if (!WeddingManager.Instance.CanSaveCaseOnVersion())
                {
                    UnityEngine.Events.UnityAction unity = FindUIObject.messageTipShow.HidePanel;
                    FindUIObject.messageTipShow.ShowButnAndAddEvent(unity, false, null, 460, 200);
                    FindUIObject.messageTipShow.SetShowLable("当前应用程序版本比资源数据版本低，不能覆盖保存", "确定", "取消", "提示");
                }
                else
                {
                    FindUIObject.caseSaveUpLoading.ShowSaveCasePanel(UpdataDataType.SaveCase);
                }
            }
        }
        #endregion
    }
    /// <summary>
    /// 撤销事件
    /// </summary>
    public void OnRevokeClick()
    {
        // Undo reports whether anything was undone. On success the selection outlines are hidden,
        // since the selected objects may have changed; on failure a bubble tip is shown.
        if (UndoManager.Instance.Undo())
        {
            SelectThing.HideAllSelectState();
        }
        else
        {
            FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("无法撤销");
        }
    }
    /// <summary>
    /// 恢复事件
    /// </summary>
    public void OnRecoveryClick()
    {
        // Mirrors OnRevokeClick for redo: success hides selection outlines and failure shows a
        // bubble tip.
        if (UndoManager.Instance.Redo())
        {
            SelectThing.HideAllSelectState();
        }
        else
        {
            FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("无法恢复");
        }
    }
    /// <summary>
    /// 移动事件
    /// </summary>
    /// <param name="value"></param>
    public void OnMoveClick(bool value)
    {
        // Turning on highlights the toggle and, if the axis gizmo is active, switches it to
        // position mode and refreshes it. With the gizmo inactive only the color changes. Turning
        // off restores the normal color.
        if (value)
        {
            ShowHeightColor(moveToggle);
            if (FindUIObject.axisTrans.gameObject.activeSelf)
            {
                FindUIObject.axisTrans.GetComponent<CoordAxisControl>().coordTypeValue = CoordTypeValue.Positon;
                FindUIObject.axisTrans.GetComponent<CoordAxisControl>().SetAxisShow();
            }
        }
        else
        {
            HideHeightColor(moveToggle);
        }
    }
    /// <summary>
    /// 旋转事件
    /// </summary>
    /// <param name="value"></param>
    public void OnRotateClick(bool value)
    {
        // Same pattern as OnMoveClick, with the gizmo switched to rotation.
        if (value)
        {
            ShowHeightColor(rotateToggle);
            if (FindUIObject.axisTrans.gameObject.activeSelf)
            {
                FindUIObject.axisTrans.GetComponent<CoordAxisControl>().coordTypeValue = CoordTypeValue.Rotation;
                FindUIObject.axisTrans.GetComponent<CoordAxisControl>().SetAxisShow();
            }
        }
        else
        {
            HideHeightColor(rotateToggle);
        }
    }
    /// <summary>
    /// 缩放事件
    /// </summary>
    /// <param name="value"></param>
    public void OnScaleClick(bool value)
    {
        // Same pattern as OnMoveClick, with the gizmo switched to scale.
        if (value)
        {
            ShowHeightColor(scaleToggle);
            if (FindUIObject.axisTrans.gameObject.activeSelf)
            {
                FindUIObject.axisTrans.GetComponent<CoordAxisControl>().coordTypeValue = CoordTypeValue.Scale;
                FindUIObject.axisTrans.GetComponent<CoordAxisControl>().SetAxisShow();
            }
        }
        else
        {
            HideHeightColor(scaleToggle);
        }
    }
    #endregion
    #region DayNight.切换
    /// <summary>
    /// 昼夜切换事件
    /// </summary>
    /// <param name="value"></param>
    public void OnDayChange(bool value)
    {
        // Ignored until InitData finishes resetting the light toggles. True sets the label to
        // lightStrList[1] and applies night lighting; false sets it to lightStrList[0] and
        // switches the lights back on.
        if (!isListen)
        {
            return;
        }
        if (value)
        {
            ChangeDayNightText(1);
            OnNightChange();
        }
        else
        {
            ChangeDayNightText(0);
            WeddingManager.Instance.SwitchLightOff(false, false);
        }
    }
    /// <summary>
    /// 切换白天或黑夜
    /// </summary>
    public void SetOpenCloseLightByUIText()
    {
        // Reapplies the lighting that matches the current label without changing the label. A
        // label matching neither entry does nothing.
        if (string.Equals(lightTextList[0].text, lightStrList[0]))
        {
            WeddingManager.Instance.SwitchLightOff(false, false);
        }
        else if (string.Equals(lightTextList[0].text, lightStrList[1]))
        {
            OnNightChange();
        }
    }
    /// <summary>
    /// 更改日夜显示
    /// </summary>
    public void ChangeDayNightShow()
    {
        // Flips both the label and the lighting but does not touch the toggle's isOn, so the
        // toggle can disagree with the label afterwards.
        if (string.Equals(lightTextList[0].text, lightStrList[1]))//暗场显示时切换到亮场
        {
            ChangeDayNightText(0);
            WeddingManager.Instance.SwitchLightOff(false, false);
        }
        else if (string.Equals(lightTextList[0].text, lightStrList[0])) //亮场显示时切换到暗场
        {
            ChangeDayNightText(1);
            OnNightChange();
        }
    }
    /// <summary>
    /// 改变日夜文本
    /// </summary>
    /// <param name="index"></param>
    private void ChangeDayNightText(int index)
    {
        // Only lightTextList[0] is written. An index of 5 clamps to 1 and a negative index clamps
        // to 0.
        if (index <= 0)
        {
            index = 0;
        }
        else if (index >= lightStrList.Count)
        {
            index = lightStrList.Count - 1;
        }
        lightTextList[0].text = lightStrList[index];
    }
    /// <summary>
    /// 修改白天和黑夜按钮事件
    /// </summary>
    /// <param name="index"></param>
    public void OnChangeDayNightEvent(int index)
    {
        if (index <= 0)
        {
            index = 0;
        }
        else if (index >= lightStrList.Count)
        {
            index = lightStrList.Count - 1;
        }
        ChangeDayNightText(index);

        // The toggle is the label's parent. Its isOn is matched to the new label, and assigning
        // isOn raises its value-changed event only when the value differs.
        Toggle t = lightTextList[0].transform.parent.GetComponent<Toggle>();
        if (lightTextList[0].text.Equals(lightStrList[0]))
        {
            t.isOn = false;
        }
        else if (lightTextList[0].text.Equals(lightStrList[1]))
        {
            t.isOn = true;
        }
    }
    /// <summary>
    /// 调用黑夜设置灯光方法
    /// </summary>
    private void OnNightChange()
    {
        // The lights are switched before the environment properties are applied.
        WeddingManager.Instance.SwitchLightOff(true, false);
        ShowObectListManage.SetEnvironProperty();
    }
    #endregion
    /// <summary>
    /// 更改Toggle显示
    /// </summary>
    /// <param name="type"></param>
    public void ChangeAxisShowToggle(CoordTypeValue type)
    {
        // Turns on the matching toggle and leaves the others as they are. Any other type changes
        // nothing.
        switch (type)
        {
            case CoordTypeValue.Positon:
                moveToggle.isOn = true;
                break;
            case CoordTypeValue.Rotation:
                rotateToggle.isOn = true;
                break;
            case CoordTypeValue.Scale:
                scaleToggle.isOn = true;
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 漫游执行
    /// </summary>
    public void OnRoamClick()
    {
        // Roaming toggles path playback only when nothing is picked up, a manager exists, the main
        // camera is perspective and no element is being edited. Camera.main must exist for the
        // check to run.
        if (SelectThing.pickUPType == PickUPType.NoPickUp)
        {
            if (WeddingManager.Instance != null && !Camera.main.orthographic && !WeddingManager.Instance.IsEditThingMode)
            {
                WeddingManager.Instance.MovePathToPlay(!WeddingManager.Instance.IsMovePathPlaying());
            }
        }

    }
    /// <summary>
    ///--------------保存宴会厅布局事件---------------------
    /// </summary>
    public void OnSave2DDrawHall()
    {
        // Like the 2D hall branch of OnSaveCaseClick, but after opening the save panel it also
        // takes the line tool out of drawing state.
        if (!WeddingManager.Instance.CanSaveHallLaoyoutOnVersion())
        {
            UnityEngine.Events.UnityAction unity = FindUIObject.messageTipShow.HidePanel;
            FindUIObject.messageTipShow.ShowButnAndAddEvent(unity, false, null, 460, 200);
            FindUIObject.messageTipShow.SetShowLable("当前应用程序版本比资源数据版本低，不能覆盖保存", "确定", "取消", "提示");
        }
        else
        {
            FindUIObject.save2DHall.ShowSaveCasePanel(UpdataDataType.Save2DHall);
            PointLineManage.SetNotDrawLineState();
        }
    }
    /// <summary>
    /// 撤销
    /// </summary>
    public void On2DRevokeClick()
    {
        // The result of the undo is not checked, so a failed undo shows no tip, unlike
        // OnRevokeClick.
        OperationControll.Undo();
    }
    /// <summary>
    /// 恢复
    /// </summary>
    public void On2DRecoveryClick()
    {
        OperationControll.Redo();
    }
    /// <summary>
    /// 清理画布
    /// </summary>
    public void OnClearCanvasClick()
    {
        // Confirming runs ClearCanvas. Cancelling runs ClearCancleClick, which also drops a
        // pending import.
        FindUIObject.messageTipShow.ShowButnAndAddEvent(ClearCanvas, true, ClearCancleClick, 460, 200);
        FindUIObject.messageTipShow.SetShowLable("是否要清理画布", "是", "否", "提示");
    }
    /// <summary>
    /// 清理画布
    /// </summary>
    private void ClearCanvas()
    {
        // Clears the 2D operations and the hall layout, leaves drawing state and closes the
        // prompt. If the clear came from OnImportTextureClick, the import continues.
        OperationControll.ClearCanvas();
        FenvoVan.CloseRegionManager.Instance.hallLayout.ClearAll(true);
        PointLineManage.SetNotDrawLineState();
        FindUIObject.messageTipShow.HidePanel();
        if (isClickImport)
        {
            ImportTexture();
        }
    }
    /// <summary>
    /// 清理画框取消按钮事件
    /// </summary>
    private void ClearCancleClick()
    {
        isClickImport = false;
        FindUIObject.messageTipShow.HidePanel();
    }
    /// <summary>
    /// 刪除对象
    /// </summary>
    public void OnDeleteObject()
    {
        // Deletion only happens when no brush is active, so it does not interrupt drawing or
        // measuring.
        if (PointLineManage.brushType == PointLineManage.BrushType.None)
        {
            OperationControll.OnDeleteObj();
        }
    }
    /// <summary>
    /// 导入临摹图按钮
    /// </summary>
    public void OnImportTextureClick()
    {
        // A canvas that already holds lines or elements must be cleared first. The flag lets the
        // confirmed ClearCanvas resume the import; an empty canvas imports at once.
        if (!OperationControll.IsNoneLineAndElement())
        {
            isClickImport = true;
            OnClearCanvasClick();
        }
        else
        {
            ImportTexture();
        }
    }
    /// <summary>
    /// 导入图片
    /// </summary>
    private void ImportTexture()
    {
        //使用窗口打开文件保存路径
        string path = string.Empty;
        // FileControll.OpenFile reports whether a path was chosen. The extension test is
        // case-insensitive, so a file ending in .FBX returns here silently.
        if (FileControll.OpenFile(out path))
        {
            if (System.IO.Path.GetExtension(path).ToLower() == ".obj" ||
                System.IO.Path.GetExtension(path).ToLower() == ".fbx")
            {
                return;
            }
            Image img = FindUIObject.showCopyImageRect.GetComponent<Image>();
            //复制到临时文件
            if (KUIType.CheckStringChineseReg(path))
            {
                // Paths that pass KUIType.CheckStringChineseReg are copied into TempTexture under
                // persistentDataPath and loaded from there. The directory is created on first use.
                string tempPath = Application.persistentDataPath + "/TempTexture/";
                if (!System.IO.Directory.Exists(tempPath))
                {
                    System.IO.Directory.CreateDirectory(tempPath);
                }
                string newPath = string.Empty;

                string fileName = System.IO.Path.GetFileName(path);
                string ext = System.IO.Path.GetExtension(path);
                if (KUIType.CheckStringChineseReg(path))
                {
                    // Because the outer check already passed, the copy gets the fixed name
                    // tempFile plus the original extension; a chosen file ending in plan.png is
                    // copied to TempTexture/tempFile.png.
                    newPath = tempPath + "tempFile" + ext;
                }
                else
                {
                    newPath = tempPath + fileName;
                }
                // Overwrite is allowed, so each import replaces an earlier temp copy that has the
                // same extension.
                System.IO.File.Copy(path, newPath, true);
                path = newPath;
            }


            // The load runs as a coroutine, so the UI steps below run before the image arrives. If
            // loading fails, LoadImage later hides the copy button and clears copyUrl again.
            StartCoroutine(LoadImage(img, path));
            IsShowCopyButton(true);
            PointLineManage.InitDrawState();
            // The measuring brush is selected so that the user's next stroke sets the scale
            // against the new tracing image.
            PointLineManage.brushType = PointLineManage.BrushType.CopyMeasuring;
            FindUIObject.drawClassicManage.tipControllNode.SetActive(false);
            isClickImport = false;
            OperationControll.InitGridBack();
            FindUIObject.IsShowCopyImage = true;
            //导入图纸文件
            AsyncThingUpload.Instance.importPaintingFile = true;
            // A second coroutine copies the file's bytes to the hall painting path separately from
            // the on-screen load.
            StartCoroutine(www_copy(path, AsyncThingUpload.Instance.TempHall2DPaintingFilePath()));
            //进入婚礼包时需要复制临摹图
            copyUrl = path;
        }
        else
        {
            // Cancelling the dialog is silent; a tip appears only when FileControll reports an
            // error.
            if (FileControll.isFileError)
            {
                FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState(FileControll.errorTip);
            }
        }
    }
    /// <summary>
    /// 导出临摹图按钮
    /// </summary>
    public void OnExportTextureClick()
    {
        //使用窗口打开文件保存路径
        string path = string.Empty;
        Image img = FindUIObject.showCopyImageRect.GetComponent<Image>();
        // The export writes the sprite texture of the tracing image, not a screen capture. Nothing
        // happens if the image has no sprite.
        if (FileControll.SaveFile(out path))
        {
            //导出图片
            SaveImge(img, path);
        }
        else
        {
            if (FileControll.isFileError)
            {
                FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState(FileControll.errorTip);
            }
        }
    }
    /// <summary>
    /// 导出APP图按钮
    /// </summary>
    public void OnExportAppImageClick()
    {
        //使用窗口打开文件保存路径
        string path = string.Empty;
        if (FileControll.SaveFile(out path))
        {
            // The FindUIObject instance is looked up in the scene here, and the export is skipped
            // if none is found.
            FindUIObject findUI = GameObject.FindObjectOfType<FindUIObject>();
            if (findUI)
            {
                findUI.GetAppImage1(path);
            }
        }
        else
        {
            if (FileControll.isFileError)
            {
                FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState(FileControll.errorTip);
            }
        }
    }
    /// <summary>
    /// 比例尺按钮
    /// </summary>
    public void OnMeasuringClick()
    {
        // Cancels any drawing in progress and arms the measuring brush, then tells the user to
        // match one wall of the tracing image and enter its real length.
        PointLineManage.CancleDrawControll();
        PointLineManage.InitDrawState();
        PointLineManage.brushType = PointLineManage.BrushType.CopyMeasuring;
        FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("请使用比例尺对齐临摹图一段墙，输入实际墙的长度");
    }
    /// <summary>
    /// 显示和隐藏临摹图
    /// </summary>
    public void OnShowCopyTextureClick()
    {
        // The current button text decides the direction: showCopyStr means the image is hidden, so
        // it is shown and the text becomes hideCopyStr, and the other way round.
        if (show2DCopyText.text == showCopyStr)
        {
            show2DCopyText.text = hideCopyStr;
            FindUIObject.showCopyImageRect.gameObject.SetActive(true);
            FindUIObject.IsShowCopyImage = true;
        }
        else
        {
            show2DCopyText.text = showCopyStr;
            FindUIObject.showCopyImageRect.gameObject.SetActive(false);
            FindUIObject.IsShowCopyImage = false;
        }

        //透明度
        if (FindUIObject.IsHallCopyImage && FindUIObject.IsShowCopyImage)
        {
            // The exit plane is dimmed to copyImageAlpha only when a tracing image exists and is
            // visible; otherwise it is reset to full opacity.
            OperationControll.SetExitPlaneAlpha(FindUIObject.copyImageAlpha);
        }
        else
        {
            OperationControll.SetExitPlaneAlpha(1f);
        }
    }
    /// <summary>
    /// 隐藏或显示临摹按钮
    /// </summary>
    /// <param name="isShow"></param>
    private void IsShowCopyButton(bool isShow,string str = "隐藏临摹")
    {
        // Keeps the button, its text, the image and IsHallCopyImage in step. The default text
        // equals hideCopyStr, matching a visible image; IsShowCopyImage is not changed here.
        show2DCopyImageBut.gameObject.SetActive(isShow);
        show2DCopyText.text = str;
        FindUIObject.showCopyImageRect.gameObject.SetActive(isShow);
        FindUIObject.IsHallCopyImage = isShow;
    }
    /// <summary>
    /// 水平对齐
    /// </summary>
    public void HoverzontalAlign()
    {
        // Needs at least two selected elements, and the first is the reference. The T-stage check
        // skips index 0, so a T-stage may be the reference but not a moved element. Each other
        // element keeps x and z and takes the reference's y: with the reference at y 120, an
        // element at (40, 80) moves to (40, 120).
        if (UIThingElement.seleTableList.Count > 1)
        {
            if (IsContainTStageWithSelect())
            {
                FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("T台只能作为对齐参考对象");
                return;
            }
            Transform first = UIThingElement.seleTableList[0].transform;
            for (int i = 1; i < UIThingElement.seleTableList.Count; i++)
            {
                Transform child = UIThingElement.seleTableList[i].transform;
                UIThingElement uIThing = child.GetComponent<UIThingElement>();
                if (uIThing)
                {
                    UIThingElement.ElementType elementType = uIThing.elementType;
                    if (elementType == UIThingElement.ElementType.DoorWay || elementType == UIThingElement.ElementType.DoubleDoor || elementType == UIThingElement.ElementType.SingDoor || elementType == UIThingElement.ElementType.MultiDoor)
                    {
                        // Doors are moved inside a begin/end drag pair and detached from and then
                        // re-attached to a wall line, so they attach to the wall at the new
                        // position.
                        uIThing.OnBeginDrag(null);
                        child.position = new Vector3(child.position.x, first.position.y, child.position.z);
                        uIThing.RemoveDoorContainLine();
                        uIThing.SeekDoorContainLine();
                        uIThing.OnEndDrag(null);
                    }
                    else
                    {
                        child.position = new Vector3(child.position.x, first.position.y, child.position.z);
                    }
                    // The element's data is updated after every move, door or not.
                    uIThing.SetCrThingData();
                }
            }
            // The measuring overlay is redrawn for its current target once all elements have
            // moved.
            FindUIObject.uIMeasuring.ShowMeasuring(FindUIObject.uIMeasuring.target);
        }

    }
    /// <summary>
    /// 垂直对齐
    /// </summary>
    public void VericalAlign()
    {
        // Same rules as HoverzontalAlign, but each element keeps y and z and takes the reference's
        // x.
        if (UIThingElement.seleTableList.Count > 1)
        {
            if (IsContainTStageWithSelect())
            {
                FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("T台只能作为对齐参考对象");
                return;
            }
            Transform first = UIThingElement.seleTableList[0].transform;
            for (int i = 1; i < UIThingElement.seleTableList.Count; i++)
            {
                Transform child = UIThingElement.seleTableList[i].transform;
                UIThingElement uIThing = child.GetComponent<UIThingElement>();
                if (uIThing)
                {
                    UIThingElement.ElementType elementType = uIThing.elementType;
                    if (elementType == UIThingElement.ElementType.DoorWay || elementType == UIThingElement.ElementType.DoubleDoor || elementType == UIThingElement.ElementType.SingDoor || elementType == UIThingElement.ElementType.MultiDoor)
                    {
                        uIThing.OnBeginDrag(null);
                        child.position = new Vector3(first.position.x, child.position.y, child.position.z);
                        uIThing.RemoveDoorContainLine();
                        uIThing.SeekDoorContainLine();
                        uIThing.OnEndDrag(null);
                    }
                    else
                    {
                        child.position = new Vector3(first.position.x, child.position.y, child.position.z);
                    }
                    uIThing.SetCrThingData();
                }
            }
            FindUIObject.uIMeasuring.ShowMeasuring(FindUIObject.uIMeasuring.target);
        }

    }
    #region 区域装饰
    /// <summary>
    /// 区域装饰
    /// </summary>
    public void OnAreaDivideClick()
    {
        // The state is recorded before it is applied, then the decorate grid is reset and the
        // divide tip hidden.
        FindUIObject.scenenState = ScenenState.AreaDivide;
        Change2DOr3DShowNode(FindUIObject.scenenState);
        DivideControll.InitGridBack();
        FindUIObject.divideTipShow.HidePanel();
    }
    /// <summary>
    /// 返回3D预览
    /// </summary>
    public void OnBackPreviewClick()
    {
        // Calls Change3DPreviewPlane directly rather than Change2DOr3DShowNode(Preview3D), so the
        // hall is not rebuilt and ChangeHallScenePreview is not called. It then resets the drawing
        // tools, clears the table selection and drops the model data reference.
        FindUIObject.previewHotelPlane.Hide();
        FindUIObject.scenenState = ScenenState.Preview3D;
        Change3DPreviewPlane();
        To3Dpreview();
        FindUIObject.propertyManage.Hide();
        ThingElement.ClearTableList ();
        FindUIObject.modelDataManage = null;
    }
    /// <summary>
    /// 返回上一步
    /// </summary>
    public void OnDecorateUndoClick()
    {
        DivideControll.Undo();
    }
    /// <summary>
    /// 返回下一步
    /// </summary>
    public void OnDecorateRedoClick()
    {
        DivideControll.Redo();
    }
    /// <summary>
    /// 清理
    /// </summary>
    public void OnClearDecorate()
    {
        // The cancel action only closes the panel; there is no pending action to reset here.
        FindUIObject.messageTipShow.ShowButnAndAddEvent(clear, true, FindUIObject.messageTipShow.HidePanel, 460, 200);
        FindUIObject.messageTipShow.SetShowLable("是否要清理画布", "是", "否", "提示");
    }
    /// <summary>
    /// Clears both the decorate canvas and the decorate layout data, then closes the prompt.
    /// </summary>
    private void clear()
    {
        DivideControll.ClearCanvas(true);
        FenvoVan.CloseRegionManager.Instance.decorateLayout.ClearAll();
        FindUIObject.messageTipShow.HidePanel();
    }
    #endregion

    /// <summary>
    /// 判断选择的条只能对象中是否包含T台
    /// </summary>
    /// <returns>The selecte T stage.</returns>
    public bool IsContainTStageWithSelect()
    {
        // Starts at index 1, so the reference element is never counted. An empty or single-element
        // selection returns false.
        for (int i = 1; i < UIThingElement.seleTableList.Count; i++)
        {
            Transform child = UIThingElement.seleTableList[i].transform;
            UIThingElement uIThing = child.GetComponent<UIThingElement>();
            if (uIThing && uIThing.elementType == UIThingElement.ElementType.TStage)
            {
                return true;
            }
        }
        return false;
    }

    private IEnumerator LoadImage(Image imge, string path, float width = 0, float height = 0)
    {
        WWW www = new WWW(path);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D tempTx = www.texture;
            // The previous tracing sprite and its texture were made here and are shown nowhere else.
            if (copySprite != null)
            {
                Destroy(copySprite.texture);
                Destroy(copySprite);
            }
            copySprite = Sprite.Create(tempTx, new Rect(0, 0, tempTx.width, tempTx.height), new Vector2(0.5f, 0.5f));
            imge.sprite = copySprite;
            // Sizes of at least 100 on both sides, such as the stored painting size passed by
            // OnDraw2DChange, are used unchanged.
            if (width < 100 || height < 100)
            {
                width = tempTx.width;
                height = tempTx.height;
                if (tempTx.width > tempTx.height)
                {
                    width = tempTx.width > Screen.width * 0.6f ? Screen.width * 0.6f : tempTx.width;
                    float temp_ratio = width / tempTx.width;
                    height = tempTx.height * temp_ratio;
                }
                else
                {
                    height = tempTx.height > Screen.height * 0.6f ? Screen.height * 0.6f : tempTx.height;
                    float temp_ratio = height / tempTx.height;
                    width = tempTx.width * temp_ratio;
                }
            }
            (imge.transform as RectTransform).sizeDelta = new Vector2(width, height);
        }
        else
        {
            // On failure the path is cleared and the copy button and image are hidden, so the 2D
            // view does not keep offering a missing image.
            copyUrl = string.Empty;
            IsShowCopyButton(false);
            HBLog.Warning("load image failed: " + www.error);
        }
    }
    /// <summary>
    /// Encodes the sprite texture as JPG, writes it to the chosen path and opens the containing
    /// folder. Any exception is logged and stops the remaining steps, so the folder is not opened.
    /// The directory is taken from the path before the slashes are converted.
    /// </summary>
    private void SaveImge(Image imge, string path)
    {
        if (imge != null && imge.sprite != null)
        {
            try
            {
                string dir = System.IO.Path.GetDirectoryName(path);
                path = path.Replace("\\", "/");
                Texture2D tx = imge.sprite.texture;
                byte[] bytes = tx.EncodeToJPG();
                System.IO.File.WriteAllBytes(path, bytes);
                System.Diagnostics.Process.Start(dir);
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
    }
    /// <summary>
    /// Copies the source file's bytes through WWW to the destination. File.Create replaces any
    /// existing file. On a load error it logs and stops without writing.
    /// </summary>
    IEnumerator www_copy(string srcfile, string dstfile)
    {
        WWW www = new WWW(srcfile);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("error: " + www.error);
            yield break;
        }
        var fs = System.IO.File.Create(dstfile);
        fs.Write(www.bytes, 0, www.bytes.Length);
        fs.Flush();
        fs.Close();
        HBLog.Debug("painting file >> " + System.IO.File.Exists(dstfile));
    }
    /// <summary>
    /// 第一次界面按钮，更换2D户型界面
    /// </summary>
    private void OnDraw2DChange(bool value)
    {
        // Switches to Layout2D and shows the copy button only when copyUrl is set. In that case it
        // reloads the image at the hall layout's stored painting size, which LoadImage recomputes
        // if either side is under 100. Tables are then rebuilt from the stage.
        if (value)
        {
            FindUIObject.scenenState = ScenenState.Layout2D;
            Change2DOr3DShowNode(FindUIObject.scenenState);

            bool haveCopyImage = false;
            if (!string.IsNullOrEmpty(copyUrl))
            {
                haveCopyImage = true;
            }
            IsShowCopyButton(haveCopyImage);
            if (haveCopyImage)
            {
                Image img = FindUIObject.showCopyImageRect.GetComponent<Image>();
                var temp_size = FenvoVan.CloseRegionManager.Instance.hallLayout.paintingImageSize;
                StartCoroutine(LoadImage(img, copyUrl, temp_size.x, temp_size.y));
            }
            OperationControll.InitGridBack();
            OperationControll.CreateTableByStage();
            text2D3DList[0].color = Color.white;
        }
        else
        {
            text2D3DList[0].color = normalColor;
        }
    }
    /// <summary>
    /// 切换方案预览事件
    /// </summary>
    /// <param name="value"></param>
    public void OnLayoutChangeEvent(bool value)
    {
        // Only the turn-on event acts. The first label, placed there by ChangeCaseAndPreviewLable,
        // picks the target view.
        if (value)
        {
            // The third (3D preview) label exists only if str2D3DList holds three entries.
            if (string.Equals(text2D3DList[0].text, str2D3DList[0]))
            {
                //切换到3D界面
                OnDrawTo3DChange(value);
            }
            else if (string.Equals(text2D3DList[0].text, str2D3DList[1]))
            {
                OnDraw2DChange(true);
            }
            else if (str2D3DList.Count > 2 && string.Equals(text2D3DList[0].text, str2D3DList[2]))
            {
                OnTo3DPreview(true);
            }
        }
    }
    /// <summary>
    /// 按钮切换事件
    /// </summary>
    /// <param name="go"></param>
    public void OnButChangeEvent(GameObject go)
    {
        // The clicked button's label is moved to the first position. If the switch toggle is off,
        // setting it on raises its value-changed event. If it is already on, assigning true raises
        // nothing, so the matching view method is called directly.
        Text lable = go.transform.Find("Label").GetComponent<Text>();
        if (string.Equals(lable.text, str2D3DList[0]))
        {
            ChangeCaseAndPreviewLable(0);
            if (!chang2D3DToggle.isOn)
            {
                chang2D3DToggle.isOn = true;
            }
            else
            {
                OnDrawTo3DChange(true);
            }
        }
        else if (string.Equals(lable.text, str2D3DList[1]))
        {
            ChangeCaseAndPreviewLable(1);
            if (!chang2D3DToggle.isOn)
            {
                chang2D3DToggle.isOn = true;
            }
            else
            {
                OnDraw2DChange(true);
            }
        }
        else if (str2D3DList.Count > 2 && string.Equals(lable.text, str2D3DList[2]))
        {
            ChangeCaseAndPreviewLable(2);
            if (!chang2D3DToggle.isOn)
            {
                chang2D3DToggle.isOn = true;
            }
            else
            {
                OnTo3DPreview(true);
            }
        }
        // Afterwards, labels whose parent has a Toggle are shown and those under plain buttons are
        // hidden.
        for (int i = 0; i < text2D3DList.Count; i++)
        {
            Transform tran = text2D3DList[i].transform.parent;
            if (tran.GetComponent<Toggle>())
            {
                tran.gameObject.SetActive(true);
            }
            else
            {
                tran.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// 2D界面切换到方案预览
    /// </summary>
    /// <param name="value"></param>
    public void OnDrawTo3DChange(bool value)
    {
        // isClearAll is cleared and tables are built from the stage before the switch to Case3D.
        // Then the line tool stops drawing, the hotel connection data and area panel are
        // refreshed, and the first label is highlighted.
        if (value)
        {
            Hall3D.isClearAll = false;
            OperationControll.CreateTableByStage();
            FindUIObject.scenenState = ScenenState.Case3D;
            Change2DOr3DShowNode(FindUIObject.scenenState);
            PointLineManage.SetNotDrawLineState();
            //---------------------------判断是否要显示连接酒店----------------------
            ShowObectListManage.ShowConnectHotelData();
            FindUIObject.topMiddlePanelManage.SetAreaShowHide();
            //显示高亮
            text2D3DList[0].color = heightColor;
        }
        else
        {
            text2D3DList[0].color = normalColor;
        }
    }
    /// <summary>
    /// 切换到3D预览
    /// </summary>
    /// <param name="value"></param>
    private void OnTo3DPreview(bool value)
    {
        // Like OnDrawTo3DChange but for Preview3D. It then resets the drawing tools and the select
        // mode through To3Dpreview.
        if (value)
        {
            Hall3D.isClearAll = false;
            OperationControll.CreateTableByStage();
            FindUIObject.scenenState = ScenenState.Preview3D;
            Change2DOr3DShowNode(FindUIObject.scenenState);
            To3Dpreview();
        }
    }
    /// <summary>
    /// 初始化3D预览界面
    /// </summary>
    private void To3Dpreview()
    {
        // Resets the 2D line and divide tools, their grids and the divide tip, and starts the
        // preview in ModeMange with its matching label.
        PointLineManage.SetNotDrawLineState();
        OperationControll.InitGridBack();
        DivideManage.SetNotDrawLineState();
        DivideControll.InitGridBack();//------------加载的时候不要取消墙体选中
        FindUIObject.divideTipShow.HidePanel();
        SelectModelElement.selectType = SelectType.ModeMange;
        selectLable.text = selectModeStr;
    }

    /// <summary>
    /// 多选按钮
    /// </summary>
    public void OnMultiModeClick()
    {
        // The selection is cleared first, since outlines are hidden by the current mode.
        SelectModelElement.HideAllSelectState();
        // Alternates selectType between ModeMange and ModeElement and updates the label to match,
        // so repeated clicks flip the mode back and forth.
        if (SelectModelElement.selectType == SelectType.ModeMange)
        {
            SelectModelElement.selectType = SelectType.ModeElement;
            selectLable.text = previewModeStr;
        }
        else
        {
            SelectModelElement.selectType = SelectType.ModeMange;
            selectLable.text = selectModeStr;
        }
    }
}
