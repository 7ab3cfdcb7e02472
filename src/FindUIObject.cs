/*
 * Builds the editor's UI panels and scene nodes and exposes them through static fields. Awake
 * finds objects in this canvas's hierarchy or instantiates prefabs from Resources and parents them
 * here, so other classes reach them as FindUIObject members. Static methods then switch which
 * roots are active for the 3D case view, the 2D layout and area-divide editors, the 3D preview,
 * the KT model editor and VR mode, with scenenState recording the current view. Two helpers turn
 * layout data into ThingElement items on the 2D plane. GetAppImage screen-captures the 2D plan,
 * adds a second screen when the plan runs past the bottom edge, crops to the drawing and writes a
 * PNG with a transparent background.
 */
using FenvoVan;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Scene component whose Awake fills the static fields; code that reads them before this Awake has
/// run sees null.
/// </summary>
public class FindUIObject : MonoBehaviour
{
    public CONTROL_EVENT cONTROL_EVENT;

    //3D场景方面 
    public static Transform sceneObjParentNode;
    public static InputSliderManage bottomPanelInputSlider;
    public static Transform axisTrans;
    public static ColorPicker colorPicker;
    public static Transform sorptionNode;
    public static MouseRightShowPanel mouseRightShowPanel;
    public static UpLoadCombinObjectPanel upLoadCombinObjectPanel;
    public static UpdatingTipPanel updatingTipPanel;
    public static LoadRenderImage LoadingRenderImage;  //loading加载渲染出图时
    public static LoadingProgress loadingProgress;  //loading加载进度条
    public static LoadingWait loadingWait;

    public static TopFuctionPanelManage topPanelManage;
    public static CaseFuctionManage casePanelManage;  //案例功能
    public static CaseSaveUpLoading caseSaveUpLoading;   //保存案例或者宴会厅
    public static bool isShowCaseHallCloseBut = true;  //是否显示关闭宴会厅或案例按钮

    public static Transform mesuringDistaneTran;

    public static TopMiddlePanelManage topMiddlePanelManage; //3d场景切换宴会厅待客区面板
    public static BottomMiddlePanelManage bottomMiddleManage;  //主设备、主材质
    public static ShowHallManage showHallManage;
    public static MessageTipShow messageTipShow;
    private static ShowObectListManage obectListManage;
    public static MouseRightMenu mouseRightMenu;
    public static MouseControl mouseControl;
    public static QuickCombineManage quickCombine;
    public static Color copyColor;
    public static bool copyColorState = false;
    private static bool previewSkyboxState = false;  //是否3d场景预览过设置的天空背景
    public static LeftPanelFuctionManage leftPanelFuction;
    public static ShareFuctionManage shareFuctionManage;
    public static CookieShowManage cookieShowManage;
    public static ShortCutManage shortCutManage;
    //以上公共控件
    //2DUI平面上控件
    public static GameObject uI3DRootObj;
    public static GameObject ui2DRootObj;
    public static GameObject uiKTRootObj;
    public static SetAttributeManage setAttributeManage;
    public static GameObject topShadowObj;
    //新手教学
    public static HelpPanelManange helpPanelManage;
    public static QuickOperatorManage quickOperatorManange; //快速帮助
    public bool isDemoVersion = false;  //是否是体验版
    //摄像机动画效果
    public static CaseAniManageTime animateTime;
    public static HallAniManageTime hallAniManage;
    public static GameObject gamePlayer;  //桌面版游戏模式控制器
    public static VRModeManage vrGamePlayer;  //VR模式游戏控制器
    public static RenderImageManage renderImageManage;
    public static RenderPhotoManage renderPhotoManage;
    public static UITitleBar uITitleBar;
    public static string currCaseId = "0";
    public static string currHallId = "0";
    public static ToolBrushThing toolBrushThing;

    //2D编辑区域
    public static RectTransform uiRoot;
    public static OperationControll operationControll;
    public static RectTransform pointAreaRect;
    public static RectTransform lineAreaRect;
    public static RectTransform planeAreaRect;
    public static RectTransform thingElement;  //摆放物品的区域
    public static RectTransform layoutScaleRect;
    public static RectTransform planeLableRect;
    public static RectTransform showCopyImageRect;
    public static ScalePointManage scalePointManage;
    public static RectTransform screenNode;  //显示当前物品操作场景范围
    public static RectTransform screenNodeParent;
    public static Show2DPropertyManage show2DProperty;  //属性面板
    public static List<string> areaList = new List<string>() { "未命名", "宴会厅", "迎宾区"};
    public static List<string> wallList = new List<string>() { "普通", "虚拟墙", "隐形墙" };
    public static Save2DHall save2DHall;
    public static ScreenShowLine screenShowLine;  //显示辅助线
    public static ScreenShowLine sorptionLineY;  //Y轴线
    public static ScreenShowLine sorptionLineX;  //X轴线
    public static TipLableMessage tipLable;  //状态
    public static DrawClassifManage drawClassicManage;
    public static GameObject ui2DPlaneRoot;
    public const float constSpace = 0.1f;
    public static UIMeasuring uIMeasuring;
    public static SetScaleRatio setScaleRatio;


    //2DUI分割区域

    /// <summary>
    /// ////宴会厅顶部头截图
    /// </summary>
    public static bool IsHallCopyImage = false;   //是否显示背景底图
    public static bool IsShowCopyImage = false;  //2d显示截图
    public static float copyImageAlpha = 0.4f;  //2d下截图透明度
    public static int pillarSpaceWall = 1;     //柱子距离墙体

    public static StyleManange styleManange;
    /// <summary>
    /// The 2D drawing mode that DrawUIItem and GetAppImage branch on; it starts as HouseType.
    /// </summary>
    public static DrawLineUtility.DrawLineType drawLineType = DrawLineUtility.DrawLineType.HouseType;   //云平台风格
    public static GameObject layoutNode;
    public static GameObject DivideNode;
    public static RectTransform DivPointRect;
    public static RectTransform DivLineRect;
    public static RectTransform DivPlaneRect;
    public static RectTransform thingElementRect;  //中间区域
    public static RectTransform divScaleRect;       //顶部区域
    public static RectTransform divPlaneLableRect;
    public static Select2DTexture select2DTexture;  //带纹理的矩形（布局使用的）

    //3D预览区域
    public static GameObject preview3DRoot;
    public static RecplaceThingManage recplaceThingManage;

    /// <summary>
    /// The current view. Show3DSceneUIPlane sets it, and KTEditorOpenClose reads it when the KT
    /// editor closes.
    /// </summary>
    public static ControllFuction.ScenenState scenenState =  ControllFuction.ScenenState.Case3D;
    public static DivideTipShow divideTipShow;
    public static PreviewHotelPlane previewHotelPlane;   //预览分割图
    //C#脚本摆放物品

    public static ModelDataManage modelDataManage;
    public static ThingEditorPanle thingEditorPanle;
    public static PropertyManage propertyManage;
    public static CopyMaterialManage copyMaterial;


    //在3D场景中捏造一个KT模型出来
    public static GameObject ktBackRoot;
    public static RectTransform ktScreenParentRect;
    public static RectTransform ktScreenRect;
    public static RectTransform ktPointRect;
    public static RectTransform ktLineRect;
    public static RectTransform ktPlaneRect;
    /// <summary>
    /// 比例线显示文本的节点
    /// </summary>
    public static RectTransform ktScaleRect;
    public static RectTransform ktPlaneLableRect;
    public static KTEditorRightMenu ktEditorRightMenu;
    public static PNGOutLineExtract pNGOutLineExtract;     //截图生成轮廓
    public static KTModelManage kTModelManage;   //模型相关方法管理方法
    public static KTLeftPlaneManage kTLeftPlaneManage;
    public static KTAttributeManage kTAttributeManage;
    public static KTSavePlane kTSavePlane;
    public static LoadObjAndMtl loadObjAndMtl;
    public static Transform ktLoadModelTrans;
    public static KTMouseControll kTMouseControll;

    /// <summary>
    /// The WeddingManager singleton is created before InitFindObject; static methods further down
    /// use WeddingManager.Instance.
    /// </summary>
    private void Awake()
    {
        WeddingManager.CreateSingleton();

        ShaderPropertyTable.InitShaderProperty();
        InitFindObject();
    }

    /// <summary>
    /// Start is a coroutine: the common halo data loads first, then the style data, each awaited in
    /// turn.
    /// </summary>
    IEnumerator Start()
    {
        yield return ThingManager.LoadHaloCommon();
        yield return UtilityStruct.Instance.LoadStyleData();
    }

	/// <summary>
	/// Fills the static fields in a fixed order: the 3D panels, then InitDrawHallData for the 2D
	/// editor, the control mode, and finally InitKTModelData. A missing child path or prefab throws
	/// here and leaves every later field unset.
	/// </summary>
	public void InitFindObject()
    {
        copyColorState = false;

        //3D场景中
        uITitleBar = transform.GetComponent<UITitleBar>();
        topShadowObj = transform.Find("TopShadow").gameObject;

        topPanelManage = transform.Find("TopPanel").GetComponent<TopFuctionPanelManage>();
        topPanelManage.InitData();
        mouseControl = FindObjectOfType<MouseControl>();
        topMiddlePanelManage = transform.Find("TopPanel/ControllFuction/3DSceene/TopMiddlePanel").GetComponent<TopMiddlePanelManage>();

        uI3DRootObj = transform.Find("3DUIRoot").gameObject;
        leftPanelFuction = uI3DRootObj.transform.Find("LeftPanel").GetComponent<LeftPanelFuctionManage>();
        leftPanelFuction.InitData();
        bottomMiddleManage = uI3DRootObj.transform.Find("BottomMiddlePanel").GetComponent<BottomMiddlePanelManage>();
        bottomPanelInputSlider = uI3DRootObj.transform.Find("RightPanel/ViewPort/BottomPanel").GetComponent<InputSliderManage>();
        bottomPanelInputSlider.InitData();
        obectListManage = uI3DRootObj.transform.Find("RightPanel/ViewPort/TopPanel").GetComponent<ShowObectListManage>();
        obectListManage.InitData();
        sceneObjParentNode = GameObject.Find("Environmental").transform;
        sceneObjParentNode.transform.position = Vector3.zero;
        // The axis and measuring-line prefabs are parented under the Environmental node and start
        // hidden.
        axisTrans = Instantiate(Resources.Load<GameObject>("UIPrefabs/CoordAxis")).transform;
        axisTrans.SetParent(sceneObjParentNode);
        axisTrans.gameObject.SetActive(false);

        //半径显示
        mesuringDistaneTran = Instantiate(Resources.Load<GameObject>("UIPrefabs/MeasuringLine")).transform;
        mesuringDistaneTran.SetParent(sceneObjParentNode);
        mesuringDistaneTran.gameObject.SetActive(false);

        cookieShowManage = Instantiate(Resources.Load<GameObject>("UIPrefabs/CookieShowPanle")).GetComponent<CookieShowManage>();
        SetParentAndAnchors(cookieShowManage.transform);

        mouseRightShowPanel = Instantiate(Resources.Load<GameObject>("UIPrefabs/MousRightShow")).GetComponent<MouseRightShowPanel>();
        mouseRightShowPanel.transform.SetParent(transform);
        mouseRightShowPanel.gameObject.SetActive(false);

        mouseRightMenu = Instantiate(Resources.Load<GameObject>("UIPrefabs/MouseRightTipMenu")).GetComponent<MouseRightMenu>();
        mouseRightMenu.transform.SetParent(transform);
        mouseRightMenu.gameObject.SetActive(false);

        shortCutManage = transform.Find("ShortCutPanle").GetComponent<ShortCutManage>();
        shortCutManage.HidePlane();

        //操作属性板
        setAttributeManage = Instantiate(Resources.Load<GameObject>("UIPrefabs/AttributePlane")).GetComponent<SetAttributeManage>();
        // Stretched over this canvas the way SetParentAndAnchors does it, but offsetMax −33 leaves
        // 33 units free at the top.
        RectTransform attrib = setAttributeManage.GetComponent<RectTransform>();
        attrib.SetParent(transform);
        attrib.anchoredPosition = Vector3.zero;
        attrib.anchorMin = new Vector2(0, 0);
        attrib.anchorMax = new Vector2(1, 1);
        attrib.offsetMin = new Vector2(0, 0);
        attrib.offsetMax = new Vector2(0, -33f);
        attrib.localScale = Vector3.one;
        setAttributeManage.HidePlane();

        //上传模型或材质
        upLoadCombinObjectPanel = Instantiate(Resources.Load<GameObject>("UIPrefabs/UpLoadPanel")).GetComponent<UpLoadCombinObjectPanel>();
        SetParentAndAnchors(upLoadCombinObjectPanel.transform);

        showHallManage = Instantiate(Resources.Load<GameObject>("UIPrefabs/BanquetHall")).GetComponent<ShowHallManage>();
        SetParentAndAnchors(showHallManage.transform);

        //保存或者另存方案
        caseSaveUpLoading = Instantiate(Resources.Load<GameObject>("UIPrefabs/SaveCasePanel")).GetComponent<CaseSaveUpLoading>();
        SetParentAndAnchors(caseSaveUpLoading.transform);

        //单个物体修改
        quickCombine = Instantiate(Resources.Load<GameObject>("UIPrefabs/QuickCombineManage")).GetComponent<QuickCombineManage>();
        SetParentAndAnchors(quickCombine.transform);

        //分享
        shareFuctionManage = Instantiate(Resources.Load<GameObject>("UIPrefabs/ShareToPhonePanle")).GetComponent<ShareFuctionManage>();
        SetParentAndAnchors(shareFuctionManage.transform);

        //功能正在开发中...
        updatingTipPanel = Instantiate(Resources.Load<GameObject>("UIPrefabs/UpdatingTip")).GetComponent<UpdatingTipPanel>();
        SetParentAndAnchors(updatingTipPanel.transform);

        //平面图保存方案
        save2DHall = Instantiate(Resources.Load<GameObject>("2DHall/UIPrefabe/Save2DHallPanel")).GetComponent<Save2DHall>();
        SetParentAndAnchors(save2DHall.transform);

        // The help panels are created only when isDemoVersion is ticked in the Inspector;
        // otherwise helpPanelManage and quickOperatorManange stay null.
        if (isDemoVersion)
        {
            //新手帮助
            helpPanelManage = Instantiate(Resources.Load<GameObject>("UIPrefabs/HelpPanel")).GetComponent<HelpPanelManange>();
            helpPanelManage.InitData();
            SetParentAndAnchors(helpPanelManage.transform);
            quickOperatorManange = Instantiate(Resources.Load<GameObject>("UIPrefabs/QuickOpertaorPanel")).GetComponent<QuickOperatorManage>();
            SetParentAndAnchors(quickOperatorManange.transform);
        }

        //相机渲染模式
        renderImageManage = Instantiate(Resources.Load<GameObject>("UIPrefabs/RenderCameraPlane")).GetComponent<RenderImageManage>();
        SetParentAndAnchors(renderImageManage.transform);

        //渲染图片集
        renderPhotoManage = Instantiate(Resources.Load<GameObject>("UIPrefabs/PhotoAlbum")).GetComponent<RenderPhotoManage>();
        SetParentAndAnchors(renderPhotoManage.transform);

        //纹理面板
        colorPicker = Instantiate(Resources.Load<GameObject>("UIPrefabs/Picker")).GetComponent<ColorPicker>();
        SetParentAndAnchors(colorPicker.transform);

        //渲染loading效果
        LoadingRenderImage = Instantiate(Resources.Load<GameObject>("UIPrefabs/LoadingRenderImage")).GetComponent<LoadRenderImage>();
        SetParentAndAnchors(LoadingRenderImage.transform);

        loadingProgress = Instantiate(Resources.Load<GameObject>("UIPrefabs/loadingProgress")).GetComponent<LoadingProgress>();
        SetParentAndAnchors(loadingProgress.transform);

        loadingWait = Instantiate(Resources.Load<GameObject>("UIPrefabs/LoadingWaitPanel")).GetComponent<LoadingWait>();
        SetParentAndAnchors(loadingWait.transform);

        sorptionNode = GameObject.Find("Environmental/SorptionNode").transform;
        casePanelManage = transform.Find("CaseShowPanel").GetComponent<CaseFuctionManage>();

        messageTipShow = Instantiate(Resources.Load<GameObject>("UIPrefabs/MessageTipShow")).GetComponent<MessageTipShow>();
        SetParentAndAnchors(messageTipShow.transform);

        animateTime = GetComponent<CaseAniManageTime>();
        hallAniManage = GetComponent<HallAniManageTime>();

        // InitKTModelData sets ktBackRoot, which Show3DSceneUIPlane and SetVRMode use in every
        // state.
        InitDrawHallData();
        GetAllControllMode();
        InitKTModelData();   //在scene窗口预先创建一个KT模型

        gamePlayer = GameObject.Find("GamePlay");
        gamePlayer.SetActive(true);
        // FindObjectOfType finds only active objects, so the VR controller has to be active in the
        // scene when this runs; it is switched off right after.
        vrGamePlayer = FindObjectOfType<VRModeManage>();
        vrGamePlayer.gameObject.SetActive(false);

        // Creates a holder object with ToolBrushThing when the scene has none, so toolBrushThing
        // is set once init finishes.
        toolBrushThing = FindObjectOfType<ToolBrushThing>();
        if (toolBrushThing == null)
        {
            GameObject obj = new GameObject("ToolBrushThingObj");
            toolBrushThing = obj.AddComponent<ToolBrushThing>();
        }
    }

    /// <summary>
    /// 3D控制方式
    /// </summary>
    public static void GetAllControllMode()
    {
        // On first run KeyBoard is stored as the default, so GetInt below always has a saved
        // value.
        if (!PlayerPrefs.HasKey("KeyMouse"))
        {
            PlayerPrefs.SetInt("KeyMouse", (int)ControllModelType.KeyBoard);
        }
        // One stored KeyMouse value (0 or 1) drives all three; it is passed on as the int it is.
        int type = PlayerPrefs.GetInt("KeyMouse");

        ControllModel.SetControllMode(type);
        MouseControl.SetControllMode(type);
        KTMouseControll.SetControllMode(type);
    }


    #region 2D方案模式UIPlane

    /// <summary>
    /// Finds the 2D editor's nodes under 2DDrawHall. The layout and divide layers are sized to the
    /// screen before the scale points and measuring tool are parented under thingElement. Helper
    /// overlays are stretched over uiRoot and start hidden.
    /// </summary>
    private void InitDrawHallData()
    {
        ui2DRootObj = transform.Find("2DDrawHall").gameObject;
        uiRoot = ui2DRootObj.transform.Find("UIRoot").GetComponent<RectTransform>();
        ui2DPlaneRoot = uiRoot.transform.Find("UIPlaneRoot").gameObject;
        operationControll = uiRoot.GetComponent<OperationControll>();

        screenShowLine = uiRoot.Find("ScreenLine").GetComponent<ScreenShowLine>();
        screenShowLine.InitData();
        screenShowLine.gameObject.SetActive(false);
        sorptionLineX = uiRoot.Find("ScreenLineX").GetComponent<ScreenShowLine>();
        sorptionLineX.InitData();
        sorptionLineX.gameObject.SetActive(false);
        sorptionLineY = uiRoot.Find("ScreenLineY").GetComponent<ScreenShowLine>();
        sorptionLineY.InitData();
        sorptionLineY.gameObject.SetActive(false);

        screenNode = ui2DRootObj.transform.Find("UIRoot/ScaleParentNode/ScreenNode").GetComponent<RectTransform>();
        screenNodeParent = ui2DRootObj.transform.Find("UIRoot/ScaleParentNode").GetComponent<RectTransform>();
        layoutNode = screenNode.Find("LayoutNode").gameObject;
        DivideNode = screenNode.Find("DivideNode").gameObject;
        thingElement = screenNode.Find("LayoutNode/ThingElement").GetComponent<RectTransform>();
        pointAreaRect = screenNode.Find("LayoutNode/PointArea").GetComponent<RectTransform>();
        lineAreaRect = screenNode.Find("LayoutNode/LineArea").GetComponent<RectTransform>();
        planeAreaRect = screenNode.Find("LayoutNode/PlaneArea").GetComponent<RectTransform>();
        layoutScaleRect = screenNode.Find("LayoutNode/ScaleArea").GetComponent<RectTransform>();
        showCopyImageRect = screenNode.Find("LayoutNode/CopyImage").GetComponent<RectTransform>();
        planeLableRect = screenNode.Find("LayoutNode/PlaneLable").GetComponent<RectTransform>();

        DivPointRect = screenNode.Find("DivideNode/PointArea").GetComponent<RectTransform>();
        DivLineRect = screenNode.Find("DivideNode/LineArea").GetComponent<RectTransform>();
        DivPlaneRect = screenNode.Find("DivideNode/PlaneArea").GetComponent<RectTransform>();
        thingElementRect = screenNode.Find("DivideNode/ThingElement").GetComponent<RectTransform>();
        divScaleRect = screenNode.Find("DivideNode/ScaleArea").GetComponent<RectTransform>();
        divPlaneLableRect = screenNode.Find("DivideNode/PlaneLable").GetComponent<RectTransform>();

        // The texture carrier starts hidden; Select2DTexture.SetShowTexture activates it.
        select2DTexture = uiRoot.Find("ScaleParentNode/2DSelectTexture").GetComponent<Select2DTexture>();
        select2DTexture.gameObject.SetActive(false);

        SetNodeSize();

        scalePointManage = Instantiate(Resources.Load<GameObject>("2DHall/UIPrefabe/ControllPoint")).GetComponent<ScalePointManage>();
        scalePointManage.InitData();
        scalePointManage.HideDragPoint();
        scalePointManage.transform.SetParent(thingElement);

        uIMeasuring = Instantiate(Resources.Load<GameObject>("2DHall/UIPrefabe/UIMeasuring")).GetComponent<UIMeasuring>();
        uIMeasuring.InitData();
        uIMeasuring.Hide();
        uIMeasuring.transform.SetParent(thingElement);

        setScaleRatio = Instantiate<GameObject>(Resources.Load<GameObject>("2DHall/UIPrefabe/SetScaleRatioNode")).GetComponent<SetScaleRatio>();
        setScaleRatio.InitData();
        Set2DParentAnchors(setScaleRatio.transform, uiRoot);
        // As the last sibling under uiRoot, the ratio panel draws above the other overlays there.
        setScaleRatio.transform.SetAsLastSibling();

        show2DProperty = ui2DRootObj.transform.Find("UIRoot/UIPlaneRoot/AttributePlane").GetComponent<Show2DPropertyManage>();
        show2DProperty.InitData();
        show2DProperty.HideAtrribute();

        drawClassicManage = ui2DRootObj.transform.Find("UIRoot/UIPlaneRoot/ShowUIThing").GetComponent<DrawClassifManage>();
        drawClassicManage.InitData();

        styleManange = Instantiate(Resources.Load<GameObject>("2DHall/UIPrefabe/StyleShowPanle")).GetComponent<StyleManange>();
        Set2DParentAnchors(styleManange.transform, uiRoot);

        tipLable = Instantiate(Resources.Load<GameObject>("2DHall/UIPrefabe/LableTipMessage")).GetComponent<TipLableMessage>();
        tipLable.transform.SetParent(uiRoot);
        tipLable.gameObject.SetActive(false);

        //3D预览区域
        preview3DRoot = transform.Find("3DPreviewRoot").gameObject;
        recplaceThingManage = preview3DRoot.GetComponent<RecplaceThingManage>();
        recplaceThingManage.InitData();
        recplaceThingManage.Hide();
        // The preview root is initialised while still active and deactivated only afterwards.
        preview3DRoot.SetActive(false);

        divideTipShow = Instantiate(Resources.Load<GameObject>("UIPrefabs/DivideTipShow")).GetComponent<DivideTipShow>();
        divideTipShow.transform.SetParent(transform);
        divideTipShow.gameObject.SetActive(false);

        previewHotelPlane = ui2DPlaneRoot.transform.Find("PreviewNode").GetComponent<PreviewHotelPlane>();
        previewHotelPlane.Hide();

        thingEditorPanle = Instantiate(Resources.Load<GameObject>("CodeModel/Prefabes/ThingEditorPanle")).GetComponent<ThingEditorPanle>();
        thingEditorPanle.transform.SetParent(transform);
        thingEditorPanle.gameObject.SetActive(false);

        propertyManage = transform.Find("Proproperty").GetComponent<PropertyManage>();
        propertyManage.gameObject.SetActive(true);
        propertyManage.Hide();

        copyMaterial = Instantiate(Resources.Load<GameObject>("CodeModel/Prefabes/CopyRoot")).GetComponent<CopyMaterialManage>();
        copyMaterial.transform.SetParent(transform);
        copyMaterial.transform.localPosition = Vector3.zero;
        copyMaterial.Hide();
    }

    private void Update()
    {

    }

    public void ShowHelpPanel()
    {
        helpPanelManage.ShowPanel();
    }

    /// <summary>
    /// Stretches trans to fill parent with zero offsets and unit scale, and always hides it.
    /// </summary>
    private void Set2DParentAnchors(Transform trans,Transform parent)
    {
        trans.SetParent(parent);
        RectTransform rect = trans.GetComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(0, 0);
        rect.anchorMin = new Vector2(0, 0);
        rect.anchorMax = new Vector2(1, 1);
        rect.offsetMin = new Vector2(0, 0);
        rect.offsetMax = new Vector2(0, 0);
        rect.localScale = Vector3.one;
        trans.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each layer takes the screen size at the moment this runs; later resolution changes are not
    /// picked up here.
    /// </summary>
    private static void SetNodeSize()
    {
        pointAreaRect.sizeDelta = new Vector2(Screen.width, Screen.height);
        lineAreaRect.sizeDelta = new Vector2(Screen.width, Screen.height);
        planeAreaRect.sizeDelta = new Vector2(Screen.width, Screen.height);
        layoutScaleRect.sizeDelta = new Vector2(Screen.width, Screen.height);
        thingElement.sizeDelta = new Vector2(Screen.width, Screen.height);
        showCopyImageRect.sizeDelta= new Vector2(Screen.width, Screen.height);
        planeLableRect.sizeDelta = new Vector2(Screen.width, Screen.height);

        DivPointRect.sizeDelta = new Vector2(Screen.width, Screen.height);
        DivLineRect.sizeDelta = new Vector2(Screen.width, Screen.height);
        DivPlaneRect.sizeDelta = new Vector2(Screen.width, Screen.height);
        thingElementRect.sizeDelta = new Vector2(Screen.width, Screen.height);
        divScaleRect.sizeDelta = new Vector2(Screen.width, Screen.height);
        divPlaneLableRect.sizeDelta= new Vector2(Screen.width, Screen.height);
    }

    #endregion

    /// <summary>
    /// Parents the panel under this canvas, stretches it to fill with zero offsets and unit scale,
    /// and hides it unless isShow is true.
    /// </summary>
    private void SetParentAndAnchors(Transform trans, bool isShow = false)
    {
        trans.SetParent(transform);
        RectTransform rect = trans.GetComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(0, 0);
        rect.anchorMin = new Vector2(0, 0);
        rect.anchorMax = new Vector2(1, 1);
        rect.offsetMin = new Vector2(0, 0);
        rect.offsetMax = new Vector2(0, 0);
        rect.localScale = Vector3.one;
        trans.gameObject.SetActive(isShow);
    }

#region 场景位置切换
    /// <summary>
    /// 场景位置切换时，UI显示的操作
    /// </summary>
    public static void Show3DSceneUIPlane(ControllFuction.ScenenState state,string copyImageUrl ="")
    {
        // Outside hall layout mode the 2D/3D toggle is hidden. In hall layout mode it is shown,
        // the table generator's best toggle is reset and, for HouseType, the stage area label is
        // repositioned.
        if (!WeddingManager.Instance.IsHallLayout)
        {
            topPanelManage.controllFuction.modle2DAnd3DNode.SetActive(false);
        }
        else
        {
            show2DProperty.tableGenerate.SetInitBestToggle(true);
            topPanelManage.controllFuction.modle2DAnd3DNode.SetActive(true);
            if (drawLineType == DrawLineUtility.DrawLineType.HouseType)
            {
                OperationControll.SetStageAreaLablePos();
            }
        }

        // scenenState is stored before KTEditorOpenClose because its closing branch re-enables
        // roots based on that state; the switch below then sets the final active roots.
        scenenState = state;
        KTEditorOpenClose(); //关闭KT模型编辑器

        // Each handled state enables exactly one of the 3D UI, 2D UI and preview roots and hides
        // the KT editor background. AreaDivide also hides the replace-thing panel.
        switch (state)
        {
            case ControllFuction.ScenenState.Case3D:
                topMiddlePanelManage.SetAreaShowHide();
                uI3DRootObj.SetActive(true);
                ui2DRootObj.SetActive(false);
                preview3DRoot.SetActive(false);
                ktBackRoot.SetActive(false);

                break;
            case ControllFuction.ScenenState.Layout2D:
                uI3DRootObj.SetActive(false);
                ui2DRootObj.SetActive(true);
                preview3DRoot.SetActive(false);
                ktBackRoot.SetActive(false);

                break;
            case ControllFuction.ScenenState.AreaDivide:
                uI3DRootObj.SetActive(false);
                ui2DRootObj.SetActive(true);
                preview3DRoot.SetActive(false);
                ktBackRoot.SetActive(false);
                recplaceThingManage.Hide();

                break;
            case ControllFuction.ScenenState.Preview3D:
                uI3DRootObj.SetActive(false);
                ui2DRootObj.SetActive(false);
                preview3DRoot.SetActive(true);
                ktBackRoot.SetActive(false);

                break;
            default:
                break;
        }

        // Runs for every state, including any the switch leaves unchanged.
        topPanelManage.controllFuction.Show2DHallOr3DHall(state, copyImageUrl);
    }

    /// <summary>
    /// Switches the active roots and the lighting between views. Preview3D sets a fixed camera
    /// background, removes the skybox, sets a custom reflection cubemap, calls
    /// OpenCloseHideWall(true) and sets previewSkyboxState. Case3D restores the day skybox and
    /// camera colour only when that flag is set, and then calls OpenCloseHideWall(false). Layout2D
    /// and AreaDivide only swap roots.
    /// </summary>
    public static void Show2DOr3DUIPlaneNode(ControllFuction.ScenenState state)
    {
        switch (state)
        {
            case ControllFuction.ScenenState.Case3D:
                uI3DRootObj.SetActive(true);
                ui2DRootObj.SetActive(false);
                preview3DRoot.SetActive(false);

                if (previewSkyboxState)
                {
                    previewSkyboxState = false;
                    Camera.main.backgroundColor = new Color(49f/255f, 77f / 255f, 121f/255f,1f);
                    RenderSettings.skybox = Resources.Load<Material>("Materials/testsky-day");
                    RenderSettings.defaultReflectionMode = UnityEngine.Rendering.DefaultReflectionMode.Custom;
                    RenderSettings.customReflection = Resources.Load<Cubemap>("tex/tex_fx_cube_03");
                }
                HotelGeneraterManage.instance.OpenCloseHideWall(false);

                break;
            case ControllFuction.ScenenState.Layout2D:
            case ControllFuction.ScenenState.AreaDivide:
                uI3DRootObj.SetActive(false);
                ui2DRootObj.SetActive(true);
                preview3DRoot.SetActive(false);
                break;
            case ControllFuction.ScenenState.Preview3D:
                uI3DRootObj.SetActive(false);
                ui2DRootObj.SetActive(false);
                preview3DRoot.SetActive(true);
                previewSkyboxState = true;

                Camera.main.backgroundColor = new Color(232f / 255f, 232f / 255f, 232f / 255f, 1f);
                RenderSettings.skybox = null;
                RenderSettings.defaultReflectionMode = UnityEngine.Rendering.DefaultReflectionMode.Custom;
                RenderSettings.customReflection = Resources.Load<Cubemap>("tex/tex_fx_cube_03");
                HotelGeneraterManage.instance.OpenCloseHideWall(true);

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 2d编辑场景切换
    /// </summary>
    public static void Set2DNodeShow(ControllFuction.ScenenState state)
    {
        
        // States other than Layout2D and AreaDivide change nothing.
        switch (state)
        {
            case ControllFuction.ScenenState.Layout2D:
                show2DProperty.ShowPlane();
                DivideNode.SetActive(false);
                layoutNode.SetActive(true);
                previewHotelPlane.Hide();


                break;
            case ControllFuction.ScenenState.AreaDivide:
                show2DProperty.HidePlane();
                DivideNode.SetActive(true);
                layoutNode.SetActive(false);
                previewHotelPlane.Show();
                break;

        }
    }
    #endregion

    #region 保存创意方案
    /// <summary>
    /// 提示保存一个2D分割方案
    /// </summary>
    public static void TipSave2DDrawHall()
    {
        // Switches to the Layout2D view first so the save panel opens over the 2D plan. When
        // CanSaveHallLaoyoutOnVersion is false, a message box is shown whose confirm button only
        // closes it, and the save panel is not opened.
        Show3DSceneUIPlane(ControllFuction.ScenenState.Layout2D, topPanelManage.controllFuction.copyUrl);
        //保存2D创意方案
        if (WeddingManager.Instance.CanSaveHallLaoyoutOnVersion() == false)
        {
            UnityAction sureAction = messageTipShow.HidePanel;
            messageTipShow.ShowButnAndAddEvent(sureAction, false, null, 460, 200);
            messageTipShow.SetShowLable("当前应用程序版本比资源数据版本低，不能覆盖保存", "确定", "取消", "提示");
            return;
        }
        save2DHall.ShowSaveCasePanel(UpdataDataType.Save2DHall);
        messageTipShow.HidePanel();
    }
    /// <summary>
    /// 提示另存2D分割方案
    /// </summary>
    public static void TipSaveAs2DDrawHall()
    {
        // Save-as skips the version check that TipSave2DDrawHall applies.
        Show3DSceneUIPlane(ControllFuction.ScenenState.Layout2D, topPanelManage.controllFuction.copyUrl);
        //另存2D创意方案
        save2DHall.ShowSaveCasePanel(UpdataDataType.SaveAs2DHall);
        messageTipShow.HidePanel();
    }
    #endregion

    /// <summary>
    /// 判断出入口装载
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool CheckAnchorLoad(CRThingType type,bool isShowMessage = false,string message = "")
    {
        // Returns true when the hall layout already holds a thing for this anchor type. The
        // message box shows only when isShowMessage is set, and the caller decides whether a true
        // result blocks loading.
        CRThing crThing = CloseRegionManager.Instance.hallLayout.GetThingAnchor(type);
        if (crThing != null)
        {
            if (isShowMessage)
            {
                UnityAction sureAction = messageTipShow.HidePanel;
                messageTipShow.ShowButnAndAddEvent(sureAction, false, null, 460, 200);
                messageTipShow.SetShowLable(message, "确定", "取消", "提示");
            }
            return true;
        }
        return false;
    }

    #region 编辑布局
    /// <summary>
    /// （布局区域）读取一个物品在界面上显示出来
    /// </summary>
    /// <param name="data"></param>
    public static void LoadUIElement(RDThingItem data)
    {
        // Creates a plan item for a catalogue thing. decorateLayout.LoadThing builds its CRThing,
        // the item starts in the Flying state and becomes the scale-point target. It is parented
        // under thingElementRect, the ThingElement node of the divide layer.
        GameObject thingObj = Instantiate(Resources.Load<GameObject>("CodeModel/Prefabes/ThingItem"));
        thingObj.name = data.name;
        thingObj.transform.SetParent(thingElementRect);
        thingObj.transform.localScale = Vector3.one;

        ThingElement thingElement = thingObj.GetComponent<ThingElement>();
        if (thingElement == null)
        {
            thingElement = thingObj.AddComponent<ThingElement>();
        }
        thingElement.Name = data.name;
        thingElement.CrThing = CloseRegionManager.Instance.decorateLayout.LoadThing(data);
        if (thingElement.CrThing.thing3d != null)
        {
            ThingObject cTObj = thingElement.CrThing.thing3d;
            // Components are added only when missing, so a 3D object that was loaded before does
            // not collect duplicates.
            if (!cTObj.gameObject.GetComponent<SceneObjectRecordUIItem>())
            {
                cTObj.gameObject.AddComponent<SceneObjectRecordUIItem>();
            }
            ModelDataManage modelDataManageTemp = cTObj.gameObject.GetComponent<ModelDataManage>();
            if (!modelDataManageTemp)
            {
                modelDataManageTemp = cTObj.gameObject.AddComponent<ModelDataManage>();
            }

            modelDataManageTemp.cRThing = thingElement.CrThing;

            // Wall and ceiling things get matching element and divide types; any other placement
            // keeps the prefab's default thingType.
            if (cTObj.PlaceType == ThingObjectPlaceType.Wall)
            {
                thingElement.thingType = ThingElement.ThingType.WallElement;
                modelDataManageTemp.divideType = DivideAreaType.WallThing;
            }
            else if(cTObj.PlaceType == ThingObjectPlaceType.Ceiling)
            {
                thingElement.thingType = ThingElement.ThingType.SkyElement;
                modelDataManageTemp.divideType = DivideAreaType.SkyThing;
            }
        }
        
        thingElement.pickUpState = ThingElement.PickUpState.Flying;
        // Sizes and offset height are converted from layout values by narrowConversion. With size
        // (2, 3), height 1 and a conversion of 100, the element is 200 × 300 with height 100.
        float conversion = DivideManage.narrowConversion;
        float width = thingElement.CrThing.size.x * conversion;
        float length = thingElement.CrThing.size.y * conversion;
        float height = thingElement.CrThing.sizeHeight * conversion;
        thingElement.SetThingLengthAndScale(width,length,height, Vector2.one);
        thingElement.Angle = thingElement.CrThing.rotateAngle;
        thingElement.OffHeight = thingElement.CrThing.offsetHeight * conversion;
        ScalePointManage.target = thingElement.transform;
        thingElement.SetBoxCollider();
        ThingElement.ClearTableList();
    }

    /// <summary>
    /// 读取一个CR物体在界面上显示
    /// </summary>
    public static void ReadUIElement(CRThing rThing)
    {
        // Shows an existing CRThing on the plan. Its position is scaled by narrowConversion and
        // mapped to a screen point by DivideManage.LinePointToPoint, and the item starts in the
        // Ground state rather than Flying.
        CRThing cRThing = rThing;
        GameObject thingObj = Instantiate(Resources.Load<GameObject>("CodeModel/Prefabes/ThingItem"));
        thingObj.name = "ThingItem";
        thingObj.transform.SetParent(thingElementRect);
        thingObj.transform.localScale = Vector3.one;
        Vector2 tempV2 = cRThing.position * DivideManage.narrowConversion;
        Vector2 tempPoint = DivideManage.LinePointToPoint(tempV2);
        thingObj.transform.position = tempPoint;

        ThingElement thingElement = thingObj.GetComponent<ThingElement>();
        if (thingElement == null)
        {
            thingElement = thingObj.AddComponent<ThingElement>();
        }
        // SkyElement is the default here. Wall and ceiling things then set their own type below,
        // and every other thing stays SkyElement.
        thingElement.thingType = ThingElement.ThingType.SkyElement;
        thingElement.pickUpState = ThingElement.PickUpState.Ground;
        thingElement.CrThing = cRThing;
        if (thingElement.CrThing.thing3d != null)
        {
            ThingObject cTObj = thingElement.CrThing.thing3d;
            if (!cTObj.gameObject.GetComponent<SceneObjectRecordUIItem>())
            {
                cTObj.gameObject.AddComponent<SceneObjectRecordUIItem>();
            }
            ModelDataManage modelDataManageTemp = cTObj.gameObject.GetComponent<ModelDataManage>();
            if (!modelDataManageTemp)
            {
                modelDataManageTemp = cTObj.gameObject.AddComponent<ModelDataManage>();
            }

            modelDataManageTemp.cRThing = thingElement.CrThing;

            if (cTObj.PlaceType == ThingObjectPlaceType.Wall)
            {
                thingElement.thingType = ThingElement.ThingType.WallElement;
                modelDataManageTemp.divideType = DivideAreaType.WallThing;
            }
            else if (cTObj.PlaceType == ThingObjectPlaceType.Ceiling)
            {
                thingElement.thingType = ThingElement.ThingType.SkyElement;
                modelDataManageTemp.divideType = DivideAreaType.SkyThing;
            }
        }

        float conversion = DivideManage.narrowConversion;
        float width = thingElement.CrThing.size.x * conversion;
        float length = thingElement.CrThing.size.y * conversion;
        float height = thingElement.CrThing.sizeHeight * conversion;
        thingElement.SetThingLengthAndScale(width, length, height, Vector2.one);
        thingElement.Angle = thingElement.CrThing.rotateAngle;
        thingElement.OffHeight = thingElement.CrThing.offsetHeight * conversion;
        ScalePointManage.target = thingElement.transform;
        thingElement.SetBoxCollider();
        ThingElement.ClearTableList();
    }
    #endregion

    #region KT模型相关
    /// <summary>
    /// Prepares the KT model editor. Its plane is active, but UIRoot (ktBackRoot) and the KT mouse
    /// control stay off until KTEditorOpenClose(true).
    /// </summary>
    public void InitKTModelData()
    {
        uiKTRootObj = transform.Find("KTModelPlane").gameObject;
        uiKTRootObj.SetActive(true);
        kTMouseControll = uiKTRootObj.GetComponent<KTMouseControll>();
        kTMouseControll.enabled = false;

        ktBackRoot = transform.Find("KTModelPlane/UIRoot").gameObject;
        ktBackRoot.SetActive(false);
        
        ktScreenParentRect = ktBackRoot.transform.Find("ScaleParentNode").GetComponent<RectTransform>();
        ktScreenRect = ktScreenParentRect.Find("ScreenNode").GetComponent<RectTransform>();
        ktPointRect = ktScreenRect.transform.Find("LayoutNode/PointArea").GetComponent<RectTransform>();
        ktLineRect = ktScreenRect.transform.Find("LayoutNode/LineArea").GetComponent<RectTransform>();
        ktPlaneRect = ktScreenRect.transform.Find("LayoutNode/PlaneArea").GetComponent<RectTransform>();
        ktScaleRect = ktScreenRect.transform.Find("LayoutNode/ScaleArea").GetComponent<RectTransform>();
        ktPlaneLableRect = ktScreenRect.transform.Find("LayoutNode/PlaneLable").GetComponent<RectTransform>();
        pNGOutLineExtract = ktBackRoot.GetComponent<PNGOutLineExtract>();
        kTModelManage = ktBackRoot.GetComponent<KTModelManage>();

        kTLeftPlaneManage = ktBackRoot.transform.Find("UIPlaneRoot/ShowUIThing").GetComponent<KTLeftPlaneManage>();
        kTLeftPlaneManage.InitData();

        kTAttributeManage = Instantiate(Resources.Load<GameObject>("KTModel/Prefabes/KTModeAttribute")).GetComponent<KTAttributeManage>();
        kTAttributeManage.transform.SetParent(transform);
        RectTransform rtrans = kTAttributeManage.transform.GetComponent<RectTransform>();
        rtrans.anchoredPosition = Vector2.zero;
        rtrans.localRotation = Quaternion.identity;
        rtrans.anchorMin = new Vector2(0, 0);
        // Anchored to the left edge at full height and 300 units wide.
        rtrans.anchorMax = new Vector2(0, 1);
        rtrans.sizeDelta = new Vector2(300, 0);
        rtrans.localScale = Vector2.one;
        // Placed directly after the KT plane among its siblings, so it draws above it.
        rtrans.SetSiblingIndex(uiKTRootObj.transform.GetSiblingIndex() + 1);
        kTAttributeManage.Hide();


        ktEditorRightMenu = Instantiate(Resources.Load<GameObject>("KTModel/Prefabes/KTEditorMenu")).GetComponent<KTEditorRightMenu>();
        ktEditorRightMenu.transform.SetParent(transform);
        ktEditorRightMenu.transform.localScale = Vector3.one;
        ktEditorRightMenu.transform.localPosition = Vector3.zero;
        ktEditorRightMenu.Hide();

        kTSavePlane = Instantiate(Resources.Load<GameObject>("KTModel/Prefabes/KTSavePanel")).GetComponent<KTSavePlane>();
        SetParentAndAnchors(kTSavePlane.transform);

        loadObjAndMtl = Instantiate(Resources.Load<GameObject>("KTModel/Prefabes/TestLoadKtModel")).GetComponent<LoadObjAndMtl>();
        SetParentAndAnchors(loadObjAndMtl.transform);
        ktLoadModelTrans = new GameObject("LoadKTModel").transform;
        ktLoadModelTrans.SetParent(transform);
        SetSize();
    }

    /// <summary>
    /// Destroys every model loaded under ktLoadModelTrans and empties the DUndoManage history.
    /// </summary>
    public static void ClearLoadObj()
    {
        if (ktLoadModelTrans != null)
        {
            foreach (Transform item in ktLoadModelTrans)
            {
                GameObject.DestroyObject(item.gameObject);
            }
        }
        DorbeLix.DUndoManage.Instance.Clear();
    }

    /// <summary>
    /// The KT layers take the current screen size, as SetNodeSize does for the 2D editor.
    /// </summary>
    private void SetSize()
    {
        ktPointRect.sizeDelta = new Vector2(Screen.width, Screen.height);
        ktLineRect.sizeDelta = new Vector2(Screen.width, Screen.height);
        ktPlaneRect.sizeDelta = new Vector2(Screen.width, Screen.height);
        ktScaleRect.sizeDelta = new Vector2(Screen.width, Screen.height);
        ktPlaneLableRect.sizeDelta = new Vector2(Screen.width, Screen.height);
    }

    /// <summary>
    /// Shows or hides the KT editor background and swaps the top bar between the KT controls and
    /// the normal controls. The model root follows when one exists, and hiding also hides the
    /// attribute panel.
    /// </summary>
    private static void KTEditorShow(bool isShow)
    {
        ktBackRoot.SetActive(isShow);
        if (isShow)
        {
            topPanelManage.kTControllFunction.Show();
            topPanelManage.controllFuction.gameObject.SetActive(false);
            topPanelManage.kTControllFunction.SetShowModel(KTControllFunction.ShowState.Editor2D);
            if (kTModelManage.RootTrans != null)
            {
                kTModelManage.RootTrans.gameObject.SetActive(true);
            }
        }
        else
        {
            topPanelManage.kTControllFunction.Hide();
            topPanelManage.controllFuction.gameObject.SetActive(true);
            kTAttributeManage.Hide();
            if (kTModelManage.RootTrans != null)
            {
                kTModelManage.RootTrans.gameObject.SetActive(false);
            }
        }

    }

    /// <summary>
    /// Opening hides the 3D and 2D UI, the thing and case areas, the hall and its outside view and
    /// the property panel, and hands mouse input to the KT control. Closing re-enables only what
    /// scenenState needs: an area and the 3D mouse control for Case3D, the 2D root for the 2D
    /// editors, the property panel for Preview3D. The hall returns in every state, but its outside
    /// view stays hidden in Preview3D.
    /// </summary>
    public static void KTEditorOpenClose(bool isKTEditor = false)
    {
        if (isKTEditor)
        {
            uI3DRootObj.SetActive(false);
            ui2DRootObj.SetActive(false);
            KTEditorShow(true);
            var thingArea = WeddingManager.Instance.GetArea(WeddingAreaType.Thing);
            thingArea.gameObject.SetActive(false);
            var caseArea = WeddingManager.Instance.GetArea(WeddingAreaType.Case);
            caseArea.gameObject.SetActive(false);
            Hall3D hall3d = FindObjectOfType<Hall3D>();
            if (hall3d)
            {
                Hall3D.hall3DRoot.gameObject.SetActive(false);
                hall3d.outViewRoot.gameObject.SetActive(false);
            }

            propertyManage.gameObject.SetActive(false);
            mouseControl.enabled = false;
            kTMouseControll.enabled = true;
        }
        else
        {
            kTMouseControll.enabled = false;
            KLinePlaneManage.InitCanvas();
            KTEditorShow(false);
            if (scenenState == ControllFuction.ScenenState.Case3D)
            {
                if (WeddingManager.Instance.IsEditThingMode)
                {
                    var thingArea = WeddingManager.Instance.GetArea(WeddingAreaType.Thing);
                    thingArea.gameObject.SetActive(true);
                }
                else
                {
                    var caseArea = WeddingManager.Instance.GetArea(WeddingAreaType.Case);
                    caseArea.gameObject.SetActive(true);
                }

                uI3DRootObj.SetActive(true);
                mouseControl.enabled = true;
            }
            else if (scenenState == ControllFuction.ScenenState.AreaDivide || scenenState == ControllFuction.ScenenState.Layout2D)
            {
                ui2DRootObj.SetActive(true);
            }
            else if (scenenState == ControllFuction.ScenenState.Preview3D)
            {
                propertyManage.gameObject.SetActive(true);
            }
            Hall3D hall3d = FindObjectOfType<Hall3D>();
            if (hall3d)
            {
                Hall3D.hall3DRoot.gameObject.SetActive(true);
                if (scenenState != ControllFuction.ScenenState.Preview3D)
                {
                    hall3d.outViewRoot.gameObject.SetActive(true);
                }
            }
        }
    }

    #endregion

#region 体验模式
    /// <summary>
    /// Entering VR hides every editor root, the top bar and shadow, the scene objects and the
    /// desktop player, then starts the VR controller. Leaving always returns to the 3D case UI,
    /// whichever view was active before.
    /// </summary>
    public static void SetVRMode(bool isVR,RDCaseItem m_EditCaseItem = null)
    {
        if (isVR)
        {
            uI3DRootObj.SetActive(false);
            ui2DRootObj.SetActive(false);
            preview3DRoot.SetActive(false);
            ktBackRoot.SetActive(false);
            topShadowObj.SetActive(false);
            topPanelManage.gameObject.SetActive(false);
            sceneObjParentNode.gameObject.SetActive(false);
            gamePlayer.SetActive(false);
            vrGamePlayer.gameObject.SetActive(true);
            vrGamePlayer.OpenVRMode();
        }
        else
        {
            uI3DRootObj.SetActive(true);
            ui2DRootObj.SetActive(false);
            preview3DRoot.SetActive(false);
            ktBackRoot.SetActive(false);
            topShadowObj.SetActive(true);
            topPanelManage.gameObject.SetActive(true);
            sceneObjParentNode.gameObject.SetActive(true);
            gamePlayer.SetActive(true);
            vrGamePlayer.gameObject.SetActive(false);
        }
        
    }
    #endregion

    /// <summary>
    /// Starts the export as a coroutine on this component.
    /// </summary>
    public void GetAppImage1(string filePath)
    {
        StartCoroutine(GetAppImage(filePath));
    }
    /// <summary>
    /// Exports the 2D plan to filePath. It hides the top bar, shadow, plane UI and line mesh, and
    /// sets a fixed light-grey background so the crop can separate the plan from the background.
    /// Everything is restored after the capture.
    /// A null filePath keeps only the temp file, which a hall save uploads.
    /// </summary>
    public static IEnumerator GetAppImage(string filePath)
    {
        topPanelManage.gameObject.SetActive(false);
        topShadowObj.SetActive(false);
        ui2DPlaneRoot.SetActive(false);
        DrawLineMesh lineMesh = screenNode.GetComponent<DrawLineMesh>();
        if (lineMesh != null)
        {
            lineMesh.enabled = false;
        }

        Color bgColor = Color.white;
        Image bgImage = uiRoot.GetComponent<Image>();
        Color recordColor = bgImage.color;
        // bgColor takes this grey, and the crop treats this colour as background, so plan pixels
        // of the same colour also end up transparent.
        bgImage.color = new Color(240f/255f,240f/255f,240f/255f);
        if (bgImage != null)
        {
            bgColor = bgImage.color;
        }

        //2d平面图缩放后字体和线大小也变化
        int planeFsize = 17;
        float planeSpace = 40;
        int lineFsize = 14;
        // In HouseType mode, plan text and spacing grow with the plan's width once it passes 1000:
        // factor = width × 0.001. For a width of 2500, the plane font becomes (int)(2.5 × 17) =
        // 42, the spacing 100 and the line font 35. Narrower plans keep 17, 40 and 14.
        if (drawLineType == DrawLineUtility.DrawLineType.HouseType)
        {
            Vector2 minLimit = Vector2.zero;
            Vector2 maxLimit = Vector2.zero;
            PointLineManage.GetMinMaxPos(out minLimit, out maxLimit);
            float maxWidth = Mathf.Abs(maxLimit.x - minLimit.x);
            int scaledPlaneFsize = planeFsize;
            float scaledPlaneSpace = planeSpace;
            int scaledLineFsize = lineFsize;
            const float scale = 0.001f;
            if (maxWidth > 1000)
            {
                scaledPlaneFsize = (int)(maxWidth * scale * planeFsize);
                scaledPlaneSpace = maxWidth * scale * planeSpace;
                scaledLineFsize = (int)(maxWidth * scale * lineFsize);
                Save2DHall.SetThingShow(false, 0f, 2, scaledPlaneFsize, scaledPlaneSpace, scaledLineFsize);
            }
            else
            {
                Save2DHall.SetThingShow(false, 0f, 2, planeFsize, planeSpace, lineFsize);
            }
        }

        // The first capture either writes the file or, if the plan touches the bottom screen edge,
        // only stores the frame. In that case the screen node is moved up by one screen height,
        // the part below is captured and stitched to the first, and the node is moved back.
        yield return SaveHall2DToPng2(AsyncThingUpload.Instance.TempHall2DAPPImageFilePath(), bgColor,stepOne:true);
        if (m_Hall2DAppHasMore)
        {
            //拷贝一份PNG
            Vector3 nodePos = screenNode.position;
            nodePos.y += Screen.height;
            screenNode.position = nodePos;
            yield return SaveHall2DToPng2(AsyncThingUpload.Instance.TempHall2DAPPImageFilePath(), bgColor, stepOne: false);
            nodePos.y -= Screen.height;
            screenNode.position = nodePos;
        }
        //拷贝一份PNG（一屏或两屏拼接的结果），覆盖已有文件
        if (filePath != null)
        {
            File.Copy(AsyncThingUpload.Instance.TempHall2DAPPImageFilePath(), filePath, true);
        }
        if (lineMesh != null)
        {
            lineMesh.enabled = true;
        }

        topPanelManage.gameObject.SetActive(true);
        topShadowObj.SetActive(true);
        ui2DPlaneRoot.SetActive(true);
        bgImage.color = recordColor;

        //2d平面图缩放后字体和线大小也变化
        if (drawLineType == DrawLineUtility.DrawLineType.HouseType)
        {
            Save2DHall.SetThingShow(true, 1, 5, planeFsize, planeSpace, lineFsize);
        }
    }
    /// <summary>
    /// State shared by the two SaveHall2DToPng2 calls of one export: the first capture and whether
    /// a second screen is needed. Both are reset whenever a file is written.
    /// </summary>
    private static Texture2D m_Hall2DAppTexture = null;
    private static bool m_Hall2DAppHasMore = false;

    /// <summary>
    /// Captures the screen, finds the bounding box of non-background pixels and writes that box as
    /// a PNG with background pixels made transparent. In step one it may store the capture and
    /// return without writing.
    /// </summary>
    static IEnumerator SaveHall2DToPng2(string filePath,Color bgColor,bool stepOne = false)
    {
        Rect rec = new Rect(0, 0, Screen.width, Screen.height);
        Texture2D png = new Texture2D((int)rec.width, (int)rec.height, TextureFormat.RGB24, false);
        // ReadPixels has to wait for the end of the frame so the finished frame is the one read.
        yield return new WaitForEndOfFrame();
        png.ReadPixels(rec, 0, 0);//这个就是截取的图片
        // ReadPixels row 0 is the bottom of the screen. In step one, any non-background pixel in
        // that row means the plan runs off the bottom, so the capture is kept and nothing is
        // written yet.
        if (stepOne)
        {
            m_Hall2DAppHasMore = false;
            for (int i = 0; i < png.width; i++)
            {
                if (png.GetPixel(i, 0) != bgColor)
                {
                    m_Hall2DAppHasMore = true;
                    break;
                }
            }
            if (m_Hall2DAppHasMore)
            {
                if (m_Hall2DAppTexture != null)
                {
                    Destroy(m_Hall2DAppTexture);
                }
                m_Hall2DAppTexture = png;
                yield break;
            }
        }

        Color[] oneColors = png.GetPixels();
        int width = png.width;
        int height = png.height;
        Rect rect = new Rect(0, 0, width, height);
        Color[] colors = oneColors;
        // The second capture's rows come first in the pixel array, so it forms the lower half and
        // the stored first capture sits above it. If the sizes differ, no stitching happens and
        // the current capture is cropped alone.
        if (m_Hall2DAppHasMore && m_Hall2DAppTexture != null
            && m_Hall2DAppTexture.width == png.width
            && m_Hall2DAppTexture.height == png.height)
        {
            height += m_Hall2DAppTexture.height;
            rect.height = height;
            Color[] nextColors = m_Hall2DAppTexture.GetPixels();
            colors = new Color[oneColors.Length + nextColors.Length];
            oneColors.CopyTo(colors, 0);
            nextColors.CopyTo(colors, oneColors.Length);
        }
        // Four scans find the box. The first row from the bottom with content sets rect.y and the
        // last such row sets the top edge; the first and last columns set x and the right edge,
        // which are then made relative. Content in rows 10–49 and columns 5–94 gives (5, 10, 90,
        // 40). With no content at all, the rect stays the full capture and every pixel becomes
        // transparent.
        int idx = 0;
        for (int j = 0; j < height; j++)
        {
            for (int k = 0; k < width; k++)
            {
                if (colors[idx + k] != bgColor)
                {
                    rect.y = j;
                    j = height;
                    break;
                }
            }
            idx += width;
        }

        idx = 0;
        for (int j = height - 1; j > 0; j--)
        {
            idx = j * width;
            for (int k = 0; k < width; k++)
            {
                if (colors[idx + k] != bgColor)
                {
                    rect.height = j + 1;
                    j = 0;
                    break;
                }
            }
        }

        for (int k = 0; k < width; k++)
        {
            idx = 0;
            for (int j = 0; j < height; j++)
            {
                if (colors[idx + k] != bgColor)
                {
                    rect.x = k;
                    k = width;
                    break;
                }
                idx += width;
            }
        }

        for (int k = width - 1; k > 0; k--)
        {
            idx = 0;
            for (int j = 0; j < height; j++)
            {
                if (colors[idx + k] != bgColor)
                {
                    rect.width = k + 1;
                    k = 0;
                    break;
                }
                idx += width;
            }
        }
        rect.width -= rect.x;
        rect.height -= rect.y;

        // ARGB32 keeps an alpha channel, so background pixels inside the box are written in the
        // background colour with alpha 0.
        Texture2D clipImage2D = new Texture2D((int)rect.width, (int)rect.height,TextureFormat.ARGB32,false);
        Color alphaBgColor = new Color(bgColor.r, bgColor.g, bgColor.b, 0);
        for (int j = 0; j < clipImage2D.height; j++)
        {
            idx = ((int)rect.y+j) * width + (int)rect.x;
            for (int k = 0; k < clipImage2D.width; k++)
            {
                var bgC = colors[idx + k];

                if (bgC == bgColor)
                {
                    clipImage2D.SetPixel(k, j, alphaBgColor);
                }
                else
                {
                    clipImage2D.SetPixel(k, j, bgC);
                }
            }
        }
        clipImage2D.Apply();
        byte[] bytes = clipImage2D.EncodeToPNG();
        // Overwrites filePath; GetAppImage always passes the temp path and copies the result from
        // there afterwards.
        File.WriteAllBytes(filePath, bytes);

        // Resets the shared flag and frees the current texture, the cropped texture and any stored
        // first capture.
        m_Hall2DAppHasMore = false;
        Debug.Log("save png: " + filePath + " | " + rect.ToString());
        Destroy(png);
        Destroy(clipImage2D);
        if (m_Hall2DAppTexture != null)
        {
            Destroy(m_Hall2DAppTexture);
            m_Hall2DAppTexture = null;
        }
    }
}
