/*
 * Drives a render-preview panel in which one off-screen camera, created once and kept in a static
 * field, draws into a RenderTexture shown in either the large or the small window, while the other
 * window shows a 2D floor map with a player icon. Awake looks up every UI node by fixed child
 * path, wires listeners and calls InitCamera; ShowRenderLargeImage then activates the camera,
 * resets the view when the case or hall id changed, allocates the textures and forces 2D mode. The
 * 2D and 3D toggles swap which window holds the map and rescale the map offset between the two map
 * sizes. The FOV slider and input field keep each other and the camera in step. Captures render to
 * PNG files under persistentDataPath and are recorded through DbModelTool, and thumbnails fill a
 * grid whose container height is recomputed after each change.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.UI;


/// <summary>
/// Every node is fetched by an exact path below this object, so renaming or moving a child in the
/// hierarchy makes transform.Find return null and Awake throw when GetComponent is called on it.
/// </summary>
public class RenderImageManage : MonoBehaviour
{

   
    /// <summary>
    /// The static node fields are overwritten by each instance's Awake, so static readers such as
    /// IsCanOperator see the nodes of whichever instance woke last.
    /// </summary>
    public static RectTransform centerLargeRect;  //画布大中心节点

    private RectTransform rect;  //当前总节点为LP_268参考分辨率为1920X1080 RenderImage

    private RawImage largeRaw;  //大界面视频贴图
    public static RectTransform backLargeRect = null;  //大界面用于中键拖动的节点
    private static RectTransform largeRawRect;  //大界面视频节点
  
    private RectTransform maskLargeRect;  //大界面用于半球形遮罩 (状态存储位置)
    private RectTransform largeImageRect;  //大界面缩放节点
    private RawImage raw2DLarge;      //大界面2D
    private RenderPlayerIcon largePlayer; //人物节点参数

    private RectTransform largeBackRect; //大界面缩放节点容器
    public static RectTransform backSmallRect;  //小界面用于中键拖动的节点

    public static RectTransform centerSmallRect; //中心节点
    private RawImage smallRaw;   //小界面视频贴图
    private static RectTransform smallRawRect;   //小界面视频节点
    private RectTransform maskSmallRect;  //小界面用于半球形遮罩
    private RectTransform smallCenterRect;//小界面半球形中心点节点 不用
    private RectTransform smallImageRect;//小图片2D节点  （状态存储位置）
    private RawImage raw2DSmall; //小界面2D
    private RenderPlayerIcon smallPlayer; //人物节点参数




    /// <summary>
    /// Static and created only when null, so one camera outlives and is shared by every instance;
    /// SetCameraAngle and SetCameraPosition reach it without an instance.
    /// </summary>
    public static Camera largeCamera;  //用于预览图的相机
    public Color toggleLableColor = new Color(120f / 255, 123f / 255, 127f / 255);  //用于设置toggle文本的颜色
   
    /// <summary>
    /// Output size for OnRenderCurrImage: 960x540 from the normal toggle, 1920x1080 from the high
    /// one.
    /// </summary>
    private int width = 960;   //存储图片的宽度
    private int height = 540; //存储图片的高度

    /// <summary>
    /// Both textures are created on the first ShowRenderLargeImage and reused, so the large one
    /// keeps the width and height passed on that first call.
    /// </summary>
    private RenderTexture largeRenderTexture;  //大图片的輸出贴图
    private RenderTexture smallRenderTexture;  //小图片的输出贴图

    private Toggle toggle2D;  //用于进入二维模式的Toggle
    private Text text2D;       //用于显示2D内容的节点
    private Toggle toggle3D;  //用于进入三维模式的Toggle
    private Text text3D;       //用于显示3D内容的节点

    private Toggle normalDF;   //用于低清图片设置的节点
    private Toggle heightDF;    //用于高清图片设置的节点

    private Button CloseBut;    //用于关闭面板的按钮
    private Button photoAlbumBut;  //用于进入照片列表的按钮
 

    private Button changeWindowBut;  //用于小窗口切换按钮

    private Button restCamerAttBut;   //恢复相机相机属性按钮
    private InputField fovInputField;   //相机属性的输入框
    private Slider fovSlider;   //相机属性滑动器
   

    /// <summary>
    /// Static so that the static camera setters can refresh its readout after moving the camera.
    /// </summary>
    private static RenderHeightRotateControll heightRotateControll;  //自定义的旋转控件上节点

    /// <summary>
    /// Held false while Awake sets isOn and slider values, so the handlers triggered by those
    /// assignments return without acting.
    /// </summary>
    private bool isListen = false;  //判断是否允许执行函数

    /// <summary>
    /// Counts full-size renders since the album was last opened; it drives the badge on the album
    /// button and is cleared by InitCamera and OnPhotoAlbumBut.
    /// </summary>
    public static int unReadNum = 0; //未读的消息的数量
    private RectTransform photoTip;  //提示条节点
    private RectTransform photoIcon;  //用于显示图片的容器.大小是(42,42)
    private Text photoTipLabel;  //提示文本

    /// <summary>
    /// Default field of view, applied at startup and again by OnRestoreRenderData; the slider's
    /// show point appears at 60 or above.
    /// </summary>
    private float fovAngle=60;   //相机的视野角度

    private GameObject fovShowPoint;    //用于显示标准视角的圆点

    private RectTransform connectRight;  //用于根据状态加载相机截图列表的节点
    private Button createBut;               //创建截图的按钮
    private RectTransform cameraCaptureNode;  //相机截图列表节点

    private RenderEffectManage renderEffectManage; //灯光与氛围控制类

    /// <summary>
    /// The "-1" start values never match a real id, so the first ShowRenderLargeImage always runs
    /// the full reset.
    /// </summary>
    private string preCaseId = "-1"; //最近一次的案例主键
    private string preHallId = "-1"; //之前的宴会厅主键
    /// <summary>
    /// Runs the whole lookup and wiring once; the order matters because InitCamera and the slider
    /// setup below rely on nodes found earlier in this method.
    /// </summary>
    void Awake()
    {
        rect = GetComponent<RectTransform>();

        backLargeRect = transform.Find("BackGround").GetComponent<RectTransform>();
        centerLargeRect = transform.Find("BackGround/MiddleNode/LargeBackNode/CenterNode").GetComponent<RectTransform>(); //大界面整体缩放节点
        largeBackRect = transform.Find("BackGround/MiddleNode/LargeBackNode").GetComponent<RectTransform>();

        largeRawRect = transform.Find("BackGround/MiddleNode/Back3D").GetComponent<RectTransform>();
        largeRaw = largeRawRect.GetComponent<RawImage>();
        maskLargeRect = transform.Find("BackGround/MiddleNode/Back3D/MaskGroup").GetComponent<RectTransform>();
        largeImageRect = transform.Find("BackGround/MiddleNode/LargeBackNode/CenterNode/Back2D").GetComponent<RectTransform>();
        raw2DLarge = transform.Find("BackGround/MiddleNode/LargeBackNode/CenterNode/Back2D").GetComponent<RawImage>();
        largePlayer = raw2DLarge.transform.Find("PlayerIcon").GetComponent<RenderPlayerIcon>();

        // Both player icons are initialised right after lookup, before any later call positions
        // them.
        largePlayer.Init();

        backSmallRect = transform.Find("BackGround/RightNode/PreviewNode").GetComponent<RectTransform>();
        centerSmallRect = transform.Find("BackGround/RightNode/PreviewNode/CenterNode").GetComponent<RectTransform>();
        smallRawRect = transform.Find("BackGround/RightNode/PreviewNode/Back3D").GetComponent<RectTransform>();
        smallRaw = smallRawRect.GetComponent<RawImage>();
        maskSmallRect = smallRawRect.transform.Find("MaskGroup").GetComponent<RectTransform>();

        smallImageRect = transform.Find("BackGround/RightNode/PreviewNode/CenterNode/Back2D").GetComponent<RectTransform>();
        raw2DSmall = transform.Find("BackGround/RightNode/PreviewNode/CenterNode/Back2D").GetComponent<RawImage>();
        smallCenterRect = transform.Find("BackGround/RightNode/PreviewNode/CenterNode").GetComponent<RectTransform>(); //小界面缩放节点
        smallPlayer = raw2DSmall.transform.Find("PlayerIcon").GetComponent<RenderPlayerIcon>();



        //设置2D与3D转换按钮的监听方法
        isListen = false;
        Transform toggleNode = transform.Find("BackGround/BottomNode/Bottom/Node");

        smallPlayer.Init();

        toggle2D = toggleNode.Find("2D").GetComponent<Toggle>();
        text2D = toggle2D.transform.Find("Label").GetComponent<Text>();
        toggle3D = toggleNode.Find("3D").GetComponent<Toggle>();
        text3D = toggle3D.transform.Find("Label").GetComponent<Text>();
        toggle2D.onValueChanged.AddListener(OnToggle2DChange);
        toggle3D.onValueChanged.AddListener(OnToggle3DChange);
        // This fires OnToggle2DChange while isListen is still false, so the handler exits early
        // and the label colours are set by hand on the next two lines.
        toggle2D.isOn = true;
        text2D.color = Color.white;
        text3D.color = toggleLableColor;

        //创建输出时的容器
        normalDF = transform.Find("BackGround/LeftNode/Scroll View/Viewport/Content/SizeNode/Normal").GetComponent<Toggle>();
        heightDF = transform.Find("BackGround/LeftNode/Scroll View/Viewport/Content/SizeNode/Height").GetComponent<Toggle>();
        normalDF.onValueChanged.AddListener(OnToggleNormalDF);
        heightDF.onValueChanged.AddListener(OnToggleHeightDF);
        normalDF.isOn = true;
        
        //关闭按钮
        CloseBut = transform.Find("BackGround/TopNode/CloseBut").GetComponent<Button>();
        photoAlbumBut = transform.Find("BackGround/TopNode/PhotoBut").GetComponent<Button>();
        photoIcon = photoAlbumBut.transform.Find("icon").GetComponent<RectTransform>();
        photoTip = photoIcon.transform.Find("Tip").GetComponent<RectTransform>();
        photoTipLabel = photoTip.transform.Find("Text").GetComponent<Text>();
        // The badge stays hidden until OnRenderCurrImage raises unReadNum.
        photoTip.gameObject.SetActive(false);
       
        changeWindowBut = transform.Find("BackGround/RightNode/PreviewNode/Button").GetComponent<Button>();

        CloseBut.onClick.AddListener(Hide);
        photoAlbumBut.onClick.AddListener(OnPhotoAlbumBut);
      
        changeWindowBut.onClick.AddListener(OnChangeWindowBut);

        connectRight= transform.Find("BackGround/RightNode/Property/Scroll View/Viewport/Content").GetComponent<RectTransform>();
        cameraCaptureNode = connectRight.Find("BackGround/CaptureImage").GetComponent<RectTransform>();
        createBut= cameraCaptureNode.Find("Create").GetComponent<Button>();
        createBut.onClick.AddListener(OnCreateCurrViewImageClick);

        //获得相机属性设置的两个组件
        heightRotateControll = connectRight.Find("BackGround/Camera/PreviewNode").GetComponent<RenderHeightRotateControll>();
        //自定义控件上节点初始化
        heightRotateControll.InitData();
        restCamerAttBut = connectRight.Find("BackGround/Title/Recover").GetComponent<Button>();
        fovInputField = connectRight.Find("BackGround/Camera/Node/Range/InputField").GetComponent<InputField>();
        fovSlider = connectRight.Find("BackGround/Camera/Node/CameraText/Slider").GetComponent<Slider>();
        //标准远近视觉点节点
        fovShowPoint = fovSlider.transform.Find("showPoint").gameObject;
        fovShowPoint.SetActive(false);

        restCamerAttBut.onClick.AddListener(OnCameraDataRestorBut);
        fovInputField.onEndEdit.AddListener(OnInputFieldChange);
        fovSlider.onValueChanged.AddListener(OnSliderChange);
        // The range is set before the value because a Slider clamps to its current range; with the
        // default 0..1 range a value of 60 would be cut down to 1.
        fovSlider.minValue = 30;
        fovSlider.maxValue = 120;
        fovSlider.value = fovAngle;
        fovInputField.text = fovSlider.value.ToString();
        // On the very first Awake the static camera does not exist yet and is created by
        // InitCamera just below; later instances find the camera already built.
        if(largeCamera)
        {
            largeCamera.fieldOfView = fovAngle;
        }
        InitCamera();

        //获得灯光与氛围控制类
        renderEffectManage=transform.Find("BackGround/LeftNode/Scroll View/Viewport/Content/LightNode").GetComponent<RenderEffectManage>();
        renderEffectManage.InitData();    //初始化数据

        // From here on the toggle, slider and input handlers act on user input.
        isListen = true;
    }



    /// <summary>
    /// 判断是否可以进行节点的缩放位移 0-都不能 1-可以给大小节点显示贴图的节点  2-可以给背景节点
    /// </summary>
    /// <param name="go"></param>
    /// <returns></returns>
   public static int IsCanOperator(GameObject go)
    {
        // Returns 1 for either raw video node and 2 for either drag background. The video nodes
        // are tested first, and any other object, including a child of these nodes, gives 0.
        if(go==largeRawRect.gameObject || go == smallRawRect.gameObject)
        {
            return 1;
        }
        if (go == backLargeRect.gameObject|| go == backSmallRect.gameObject)
        {
            return 2;
        }
        return 0;
    }


    #region 进入节点操作
    /// <summary>
    /// In 2D mode the large window shows the map (see OnChangeLargeSmallWindow), so the large
    /// centre node is moved; otherwise the small one is.
    /// </summary>
    public void SetCenterNodePosition(Vector3 position)
    {
        RectTransform centerRect = toggle2D.isOn ? centerLargeRect : centerSmallRect;

        //设置转换方法 在class:pointerController类中的节点拖拽行为完成后调用
        centerRect.position = position;
    }
    /// <summary>
    /// The icons get the inverse of the map scale so they keep a constant on-screen size; a map
    /// scale of 2 gives icons a local scale of 0.5, and both icons always share the same value.
    /// </summary>
    public void SetCenterNodeScale(Vector3 scale)
    {
        RectTransform centerRect = toggle2D.isOn ? centerLargeRect : centerSmallRect;
      
        //设置转换方法 用于设置class:pointerController类中的节点缩放行为
        centerRect.localScale = scale;
        //相应放大小地图上的人物位置节点
        float x = 1f / scale.x ;
        float y= 1f / scale.y;
        //按照大地图的缩放倍数缩放人物节点
        largePlayer.transform.localScale = new Vector3(x, y, 1);
        smallPlayer.transform.localScale = largePlayer.transform.localScale;
    }

    /// <summary>
    /// 获得背景节点
    /// </summary>
    /// <returns></returns>
    public RectTransform GetBackNode()
    {

        // Returns the 2D map image that is currently in view: the large one in 2D mode, the small
        // one otherwise.
        if (toggle2D.isOn)
        {
            return raw2DLarge.rectTransform;
        }
        else
        {
            return raw2DSmall.rectTransform;
        }
    }
    #endregion



    void Start()
    {
       
    }

    void Update()
    {
      
    }

    /// <summary>
    /// Removes exactly the listeners added in Awake, one by one, so any new listener added there
    /// needs a matching removal here.
    /// </summary>
    void OnDestroy()
    {
        //卸载监听函数
        toggle2D.onValueChanged.RemoveListener(OnToggle2DChange);
        toggle3D.onValueChanged.RemoveListener(OnToggle3DChange);
        normalDF.onValueChanged.RemoveListener(OnToggleNormalDF);
        heightDF.onValueChanged.RemoveListener(OnToggleHeightDF);
        CloseBut.onClick.RemoveListener(Hide);
        photoAlbumBut.onClick.RemoveListener(OnPhotoAlbumBut);

        changeWindowBut.onClick.RemoveListener(OnChangeWindowBut);
        restCamerAttBut.onClick.RemoveListener(OnCameraDataRestorBut);
        createBut.onClick.RemoveListener(OnCreateCurrViewImageClick);
        fovInputField.onEndEdit.RemoveListener(OnInputFieldChange);
        fovSlider.onValueChanged.RemoveListener(OnSliderChange);
    }


   
    /// <summary>
    /// In 2D mode the large window shows the map and the small window shows the camera feed, so the
    /// camera targets the 300x300 small texture; in 3D mode this is reversed. The map offset is
    /// carried across by the size ratio of the two Back2D rects: if the large one is 800 wide and
    /// the small one 200, the ratio is 4 and a local x of 25 becomes 100. Zoom is copied unchanged
    /// because each map scales relative to its own size.
    /// </summary>
    public void OnChangeLargeSmallWindow(bool is2DMode=true)
    {
        if (is2DMode)
        {
            largeRawRect.gameObject.SetActive(false);
            raw2DLarge.gameObject.SetActive(true);
            smallRawRect.gameObject.SetActive(true);
            raw2DSmall.gameObject.SetActive(false);
            // Before ShowRenderLargeImage has created the textures this assigns null, and the
            // camera then renders to the screen.
            if (largeCamera != null) largeCamera.targetTexture = smallRenderTexture;
            float rateWidth = largeImageRect.rect.width / smallImageRect.rect.width;
            float rateHeight = largeImageRect.rect.height / smallImageRect.rect.height;
            //变换节点大小 2D大节点中心
            Vector3 pos = new Vector3(
                 centerSmallRect.localPosition.x * rateWidth,
                 centerSmallRect.localPosition.y * rateHeight);
            centerLargeRect.localPosition = pos;
            centerLargeRect.localScale = centerSmallRect.localScale;
            //变换节点大小 3D大节点
            pos = new Vector3(
                 raw2DSmall.transform.localPosition.x * rateWidth,
                 raw2DSmall.transform.localPosition.y * rateHeight);
            raw2DLarge.transform.localPosition = pos;
        }
        else
        {
            largeRawRect.gameObject.SetActive(true);
            raw2DLarge.gameObject.SetActive(false);
            smallRawRect.gameObject.SetActive(false);
            centerSmallRect.gameObject.SetActive(true);
            raw2DSmall.gameObject.SetActive(true);
            if (largeCamera != null) largeCamera.targetTexture = largeRenderTexture;
            float rateWidth = smallImageRect.rect.width / largeImageRect.rect.width;
            float rateHeight = smallImageRect.rect.height / largeImageRect.rect.height;
            Vector3 pos = new Vector3(
                 centerLargeRect.localPosition.x * rateWidth,
                 centerLargeRect.localPosition.y * rateHeight);
            centerSmallRect.localPosition = pos;
            centerSmallRect.localScale = centerLargeRect.localScale;
            //变换节点大小 3D大节点
            pos = new Vector3(
                 raw2DLarge.transform.localPosition.x * rateWidth,
                 raw2DLarge.transform.localPosition.y * rateHeight);
            raw2DSmall.transform.localPosition = pos;
        }
        //设置人物位置和朝向
        GetPositionAndAngle();
    }


    /// <summary>
    /// Builds the camera only when the static field is empty: it is parented under the object named
    /// "OtherPlay", cleared to solid black, and given a post-processing profile from Resources.
    /// Each call ends with the camera switched off and the unread count cleared.
    /// </summary>
    public void InitCamera()
    {
        if (largeCamera==null)
        {
            GameObject go = new GameObject("LargeCamera");
            // GameObject.Find returns null when no object has that name, and reading .transform
            // from null throws.
            go.transform.parent = GameObject.Find("OtherPlay").transform;
            if (go.GetComponent<Camera>() == null)
            {
                largeCamera= go.AddComponent<Camera>();
                //设置遮罩
                largeCamera.clearFlags = CameraClearFlags.SolidColor;
                largeCamera.backgroundColor = new Color(0, 0, 0, 1);
                //添加后期处理
                PostProcessingBehaviour pos = largeCamera.gameObject.AddComponent<PostProcessingBehaviour>();
                pos.profile = Resources.Load<PostProcessingProfile>("MovieTexture/PostEffect");
                //预设相机属性值
                PostEffectDataInit(pos.profile);
            }

        }
        // The camera stays inactive until ShowRenderLargeImage turns it on.
        largeCamera.gameObject.SetActive(false); //关闭相机绘制
        unReadNum = 0;  //初始化相机消息
    }

    //预设相机属性
    private void PostEffectDataInit(PostProcessingProfile post)
    {
        // Switches off every listed effect, leaves bloom enabled but at zero intensity with preset
        // radius and knee, stores preset depth-of-field values with the effect off, and copies
        // colour grading from the main camera's profile so the preview is graded like the main
        // view.
        if (post!=null)
        {
            //关闭状态
            post.fog.enabled=false;
            post.ambientOcclusion.enabled = false;
            post.antialiasing.enabled = false;
            post.chromaticAberration.enabled = false;
            post.debugViews.enabled = false;
            post.eyeAdaptation.enabled = false;
            post.grain.enabled = false;
            post.motionBlur.enabled = false;
            post.screenSpaceReflection.enabled = false;
            post.userLut.enabled = false;
            post.vignette.enabled = false;
            //预设值设置
            post.bloom.enabled = true;
            post.bloom.Reset();
            BloomModel.Settings bloomSettings = post.bloom.settings;
            bloomSettings.bloom.intensity = 0.0f;
            bloomSettings.bloom.radius = 6f;
            bloomSettings.bloom.softKnee = 0.6f;
            post.bloom.settings = bloomSettings;
            //后处理景深设置
            post.depthOfField.enabled = false;
            post.depthOfField.Reset();
            DepthOfFieldModel.Settings dofBlurSettings = post.depthOfField.settings;
            dofBlurSettings.focusDistance = 10;
            dofBlurSettings.focalLength = 40;
            dofBlurSettings.aperture = 2f;
            post.depthOfField.settings = dofBlurSettings;
            //修改预设颜色效果
            PostProcessingBehaviour pos = Camera.main.GetComponent<PostProcessingBehaviour>();
            post.colorGrading.enabled = pos.profile.colorGrading.enabled;
            post.colorGrading.Reset();
            post.colorGrading.settings = pos.profile.colorGrading.settings;
        }
       
    }
       


    //设置相机视角
    public static void SetCameraAngle(float angle)
    {
        // Keeps pitch and roll and replaces only the yaw with the map angle converted by
        // WeddingManager, then refreshes the height and rotation readout.
        if (largeCamera != null)
        {
            float x = largeCamera.transform.localEulerAngles.x;
            float z = largeCamera.transform.localEulerAngles.z;
            float newAngle = WeddingManager.Instance.RERotate2dTo3d(angle);
            largeCamera.transform.localEulerAngles = new Vector3(x, newAngle, z);
            heightRotateControll.ShowCameraProperty(largeCamera);
        }
    }

    //设置相机位置
    public static void SetCameraPosition(Vector3 value)
    {
        // Moves the camera in world space and refreshes the same readout; nothing happens while no
        // camera exists.
        if (largeCamera != null)
        {
            largeCamera.transform.position = value;
            heightRotateControll.ShowCameraProperty(largeCamera);
        }
    }


   
    //用于远视角时设置人物位置和角度
    public  void GetPositionAndAngle()
    {
        // Pushes the camera's yaw, world position and FOV into both player icons. Setting
        // fovSlider.value fires OnSliderChange when the value changes and isListen is true, which
        // writes the rounded value back to the camera, so a FOV of 72.4 becomes 72.
        if (largeCamera != null)
        {
            float eulerAngleY = largeCamera.transform.localEulerAngles.y;
            Vector3 position = largeCamera.transform.position;
            largePlayer.SetPlayerPositionAngle(eulerAngleY, position, largeCamera.fieldOfView);
            smallPlayer.SetPlayerPositionAngle(eulerAngleY, position, largeCamera.fieldOfView);
            heightRotateControll.ShowCameraProperty(largeCamera);
            fovSlider.value = largeCamera.fieldOfView;

            //根据缩放比例修改人物图标的大小
            RectTransform centerRect = toggle2D.isOn ? centerLargeRect : centerSmallRect;
            Vector3 scale = centerRect.localScale;
            float x = 1f / scale.x;
            float y = 1f / scale.y;
            //按照大地图的缩放倍数缩放人物节点
            largePlayer.transform.localScale = new Vector3(x, y, 1);
            smallPlayer.transform.localScale= largePlayer.transform.localScale;

            
        }
    }


    //重置相机状态
    public void OnRestoreRenderData()
    {
        // Places the camera above the hall area's x and z at a fixed height of 1.4, turned 180
        // degrees from the hall's yaw, and resets the FOV. It uses largeCamera without a null
        // check.
        Transform trans = WeddingManager.Instance.GetArea(WeddingAreaType.Hall).transform;
        Vector3 pos = trans.position;
        Vector3 angle = trans.localEulerAngles;
        largeCamera.transform.position = new Vector3(pos.x, 1.4f, pos.z);
        largeCamera.transform.rotation = Quaternion.Euler(angle.x, angle.y-180, angle.z);
        largeCamera.transform.localScale = Camera.main.transform.localScale;
        //重置视野角度
        largeCamera.fieldOfView = fovAngle;

        GetPositionAndAngle();
    }
    //重置状态
    public void OnRestroreRenderAllData(bool isInit=false)
    {
        // With isInit true, the top panel's light refresh is skipped; ShowRenderLargeImage passes
        // true for this reset.
        OnRestoreRenderData();
        WeddingManager.Instance.HideHallObject(false);    //显示 水晶球/灯柱
        WeddingManager.Instance.HideTrussLightGroup(false); //显示天幕模型
        if (!isInit)
        {
            FindUIObject.topPanelManage.controllFuction.SetOpenCloseLightByUIText();//显示天幕灯光
        }
    
        // Reapplies the preset profile values, which undoes effect changes made while the panel
        // was open.
        PostProcessingBehaviour pos = largeCamera.gameObject.GetComponent<PostProcessingBehaviour>();
        PostEffectDataInit(pos.profile);

    }

    /// <summary>
    /// 打开预览图渲染的方法
    /// </summary>
    public void ShowRenderLargeImage(int width = 1600, int height = 900)
    {
        // Order matters here: the textures must exist before OnChangeLargeSmallWindow assigns one
        // as the camera target, and old thumbnails are cleared before LoadCameraTexure adds the
        // current case's items.
        FindUIObject.topPanelManage.OnRenderPlaneHide(false);
        gameObject.SetActive(true);
        largeCamera.gameObject.SetActive(true);   //打开预览图的相机
        ClearCamerCaptureChild();  //清除当前节点下的截图节点
        // The camera pose is kept when the panel reopens on the same case and hall, and reset only
        // when either id differs from the previous opening.
        if (!preCaseId.Equals(FindUIObject.currCaseId) || !preHallId.Equals(FindUIObject.currHallId))
        {
            preCaseId = FindUIObject.currCaseId;
            preHallId = FindUIObject.currHallId;
            OnRestroreRenderAllData(true);   //恢复到初始观察视角
        }
        renderEffectManage.GetEffectData();
        if (smallRenderTexture == null)
        {
            smallRenderTexture = new RenderTexture(300, 300, 0, RenderTextureFormat.ARGB32);
            smallRaw.texture = smallRenderTexture;
        }
        if (largeRenderTexture == null)
        {
            largeRenderTexture = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32);
            largeRaw.texture = largeRenderTexture;
        }

        // If 2D was off, this fires OnToggle2DChange, which also swaps the windows; the explicit
        // call on the next line covers the case where 2D was already on and no event fires.
        toggle2D.isOn = true;                 //设置为2D视角
        OnChangeLargeSmallWindow(true);      //切换到大窗口
        StartCoroutine(LoadCameraTexure());  //加载当前案例缓存的相机截图
        StartCoroutine(LoadCameraData());
    }

    /// <summary>
    /// Unity treats a yielded int like null and resumes the next frame, so the icon and slider
    /// update runs one frame after the panel opens.
    /// </summary>
    private IEnumerator LoadCameraData()
    {
        yield return 2;
        GetPositionAndAngle();
    }

    /// <summary>
    /// Only the toggle turning on swaps the windows; the call for the toggle turning off just sets
    /// its label back to the grey colour.
    /// </summary>
    public void OnToggle2DChange(bool value)
    {
        if (!isListen) return;
        if (value)
        {
            OnChangeLargeSmallWindow(true);
            text2D.color = Color.white;
        }
        else
        {
            text2D.color = toggleLableColor;
        }
    }

    public void OnToggle3DChange(bool value)
    {
        if (!isListen) return;
        if (value)
        {
            OnChangeLargeSmallWindow(false);
            text3D.color = Color.white;
        }
        else
        {
            text3D.color = toggleLableColor;
        }
    }

    /// <summary>
    /// Only a toggle turning on changes the size; the off event is ignored and the newly selected
    /// toggle sets its own values.
    /// </summary>
    public void OnToggleNormalDF(bool value)
    {
        if (!isListen) return;
        if (value)
        {
            width = 960;
            height = 540;
        }
    }

    public void OnToggleHeightDF(bool value)
    {
        if (!isListen) return;
        if (value)
        {
            width = 1920;
            height = 1080;
        }
    }



    /// <summary>
    /// Opening the album clears the unread count and hides the badge.
    /// </summary>
    public void OnPhotoAlbumBut()
    {
        unReadNum = 0;
        photoTip.gameObject.SetActive(false);
        FindUIObject.renderPhotoManage.ShowPhotoPanle();
    }

    /// <summary>
    /// Temporarily points the camera at a new texture of the chosen size, renders it, copies it
    /// with ReadPixels from the active texture, and writes a PNG named from the case id (0 for a
    /// new case) and a timestamp, such as case 12 giving "12-&lt;timestamp&gt;.png" in RenderImage.
    /// The database row stores the file name only, so readers must prepend the folder.
    /// </summary>
    public void OnRenderCurrImage()
    {

        if (largeCamera != null)
        {
            RenderTexture current = largeCamera.targetTexture;
            RenderTexture rt = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32);
            largeCamera.targetTexture = rt;
            RenderTexture.active = rt;

            largeCamera.Render();
            Texture2D temp = new Texture2D(width, height, TextureFormat.ARGB32, false);
            temp.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            byte[] buf = temp.EncodeToPNG();
            string dirPath = Application.persistentDataPath + "/RenderImage/";
            string fileName = WeddingManager.Instance.IsNewCase ? "0" : WeddingManager.Instance.EditCaseId;
            string saveTime = DateTime.Now.ToString("yyyyMMdd-HHmmss");
            fileName = fileName + "-" + saveTime + ".png";
            string path = dirPath + fileName;
           
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            File.WriteAllBytes(path, buf);
            // Restores the previous target and active texture and renders once more so the
            // on-screen preview is refreshed before the temporary texture is freed.
            largeCamera.targetTexture = current;
            RenderTexture.active = current;
            largeCamera.Render();
            rt.Release();
            Destroy(rt);
            Destroy(temp);
            unReadNum++;
            Debug.Log("<<<path:" + path);
            if (unReadNum > 0)
            {
                SetLableAndState(unReadNum.ToString());
            }
            //将截图信息存储到数据库
            DbModelTool dbModel = new DbModelTool();
            dbModel.OpenDB();
            DbModelTool.PictureModel dbItem = new DbModelTool.PictureModel();
            dbItem.sn = WeddingManager.Instance.EditCaseId;
            dbItem.title = WeddingManager.Instance.EditCaseName;
            dbItem.cover = fileName;
            dbItem.time = saveTime;
            dbItem.picWidth = width;
            dbItem.picHeight = height;
            dbModel.InsertPicture(dbItem, true);
            dbModel.CloseDB();
        }
    }

    /// <summary>
    /// Shows the badge and adds a Canvas with override sorting at order 3000 so it draws above
    /// neighbouring UI. DOScale(...).From() animates from 3x down to the current scale over one
    /// second.
    /// </summary>
    public void SetLableAndState(string showLable)
    {
        photoTip.gameObject.SetActive(true);
        Canvas canvas = photoTip.GetComponent<Canvas>();
        if (canvas == null)  //设置新增的Canvas成为顶层画布
        {
            canvas = photoTip.gameObject.AddComponent<Canvas>();
        }
        canvas.overrideSorting = true;
        canvas.sortingOrder = 3000;
        photoTip.transform.DOScale(new Vector3(3, 3, 1), 1).From().SetEase(Ease.InOutCirc);
        photoTipLabel.text = showLable;
        
        Font myFont = photoTipLabel.font;
        // Glyphs must be requested into the font texture before GetCharacterInfo returns valid
        // advances for them.
        myFont.RequestCharactersInTexture(photoTipLabel.text, photoTipLabel.fontSize, photoTipLabel.fontStyle);
        CharacterInfo tempChar = new CharacterInfo();
        float totalWidth = 0;
        //得到字符串的长度
        char[] tempTextArray = photoTipLabel.text.ToCharArray();
        int tempNum = tempTextArray.Length;

        for (int i = 0; i < tempNum; i++)
        {
            myFont.GetCharacterInfo(tempTextArray[i], out tempChar, photoTipLabel.fontSize, photoTipLabel.fontStyle);
            totalWidth += tempChar.advance;
        }
        // This local width hides the field of the same name, so the output image size is
        // untouched. Example: advances summing to 21 with a label sizeDelta.x of 0 give 21, made
        // even as 22, plus 16 padding, for a badge 38 wide.
        float width = totalWidth - photoTipLabel.rectTransform.sizeDelta.x;
        //取整相同的时候奇数要加1才能居中
        width = Mathf.RoundToInt(width);
        width = width % 2 != 0 ? width + 1 : width;
        width += 16;//两边间距各8

        photoTip.sizeDelta = new Vector2(width, photoTip.sizeDelta.y);
    }

    /// <summary>
    /// Flips the mode by switching the other toggle on; that toggle's handler does the actual
    /// window swap.
    /// </summary>
    public void OnChangeWindowBut()
    {
        //进行2D与3D视角的变换
        if (toggle2D.isOn)
        {
            toggle3D.isOn = true;
        }
        else
        {
            toggle2D.isOn = true;
        }
    }

    public void OnCameraDataRestorBut()
    {
        //恢复相机视野
        if (largeCamera != null)
        {
            OnRestoreRenderData();
        }
    }

    /// <summary>
    /// Reads the field's text rather than the argument and clamps the parsed number to the slider
    /// range, so 150 becomes 120. If parsing fails, range stays 0, and the slider clamps that to 30
    /// when it is assigned.
    /// </summary>
    public void OnInputFieldChange(string value)
    {
        if (isListen)
        {
            float range = 0;

            if (float.TryParse(fovInputField.text, out range))
            {
                if (range <= fovSlider.minValue)
                {
                    range = fovSlider.minValue;
                }
                else if (range >= fovSlider.maxValue)
                {
                    range = fovSlider.maxValue;
                }
            }
            fovInputField.text = range.ToString("f0");
            fovSlider.value = range;
        }
    }

    /// <summary>
    /// Rounds the slider value, so 72.6 becomes 73, and mirrors it into the input field. Setting
    /// text from code does not raise onEndEdit, so the two handlers do not loop. The show point is
    /// visible at 60 degrees or more.
    /// </summary>
    public void OnSliderChange(float value)
    {
        if (isListen)
        {
            //4舍5入
            value = Mathf.Round(fovSlider.value);
            fovInputField.text = value.ToString("f0");

            if (largeCamera != null)
            {
                largeCamera.fieldOfView = value;
                if (value >= 60)
                {
                    fovShowPoint.SetActive(true);
                }
                else
                {
                    fovShowPoint.SetActive(false);
                }

                heightRotateControll.SetCameraFOV(value);
                largePlayer.SetCameraFOV(largeCamera.fieldOfView);
                smallPlayer.SetCameraFOV(largeCamera.fieldOfView);
            }
        }
    }


    //加载缓存的相机截屏
    IEnumerator LoadCameraTexure()
    {
        // Keeps one database connection open across frames while adding one thumbnail per frame. A
        // row whose file is missing from CameraData is deleted and skipped, and the container
        // height is recomputed only after the whole list is in place.
        DbModelTool dbModel = new DbModelTool();
        dbModel.OpenDB();
        List<DbModelTool.PictureModel> itemList = dbModel.GetPictureList(WeddingManager.Instance.EditCaseId, false);
        string dirpath = Application.persistentDataPath + "/CameraData/";
        foreach (var picItem in itemList)
        {
            string filepath = dirpath + picItem.cover;
            if (!File.Exists(filepath))
            {
                dbModel.DeletePicture(picItem.rowid, false);
                continue;
            }
            // LoadImage resizes the texture to the PNG's own size, so the stored width and height
            // only set its starting size.
            Texture2D tex2D = new Texture2D(picItem.picWidth, picItem.picHeight);
            tex2D.LoadImage(GetTextureByte(filepath));
            tex2D.name = picItem.title;
            GameObject item = Instantiate(Resources.Load<GameObject>("UIPrefabs/CamerTransItem"));
            if (item != null)
            {
                CameraTransItem itemCtrl = item.GetComponent<CameraTransItem>();
                if (itemCtrl)
                {
                    itemCtrl.transform.SetParent(cameraCaptureNode);
                    itemCtrl.SetData(picItem, tex2D);
                }
            }
            yield return null;
        }
        //截屏容器高度处理
        ChangeCameraCaptureHeight();
        dbModel.CloseDB();
        yield return null;
    }

    /// <summary>
    /// 创建相机截屏
    /// </summary>
    public void OnCreateCurrViewImageClick()
    {
        StartCoroutine(CreateCameraImage());
    }
    /// <summary>
    /// Renders a 320x180 thumbnail the same way as OnRenderCurrImage, saves it under CameraData,
    /// and records the camera's FOV, local position and local Euler angles with the row. The
    /// returned row id is kept on the item. The item is placed at sibling index 1, directly after
    /// the container's first child.
    /// </summary>
    IEnumerator CreateCameraImage()
    {
        RenderTexture current = largeCamera.targetTexture;
        int cameraWidth = 320, cameraHeight = 180;
        RenderTexture rt = new RenderTexture(cameraWidth, cameraHeight, 0, RenderTextureFormat.ARGB32);
        largeCamera.targetTexture = rt;
        RenderTexture.active = rt;

        largeCamera.Render();
        Texture2D tex2D = new Texture2D(cameraWidth, cameraHeight, TextureFormat.ARGB32, false);
        tex2D.ReadPixels(new Rect(0, 0, cameraWidth, cameraHeight), 0, 0);
        byte[] bytedata = tex2D.EncodeToPNG();
        string dirpath = Application.persistentDataPath + "/CameraData/";
        string fileName = WeddingManager.Instance.IsNewCase ? "0" : WeddingManager.Instance.EditCaseId;
        string saveTime = DateTime.Now.ToString("yyyyMMdd-HHmmss");
        fileName = fileName + "-" + saveTime + ".png";
        string path = dirpath + fileName;

        if (!Directory.Exists(dirpath))
        {
            Directory.CreateDirectory(dirpath);
        }
        File.WriteAllBytes(path, bytedata);
        largeCamera.targetTexture = current;
        RenderTexture.active = current;
        largeCamera.Render();
        rt.Release();
        Destroy(rt);
        Destroy(tex2D);
        Debug.Log("<<<path:" + path);

        DbModelTool dbModel = new DbModelTool();
        dbModel.OpenDB();
        //将截图信息存储到数据库
        DbModelTool.PictureModel dbItem = new DbModelTool.PictureModel();
        dbItem.sn = WeddingManager.Instance.EditCaseId;
        dbItem.title = WeddingManager.Instance.EditCaseName;
        dbItem.cover = fileName;
        dbItem.time = saveTime;
        dbItem.picWidth = cameraWidth;
        dbItem.picHeight = cameraHeight;
        dbItem.camFov = largeCamera.fieldOfView;
        dbItem.camPos = largeCamera.transform.localPosition;
        dbItem.camRot = largeCamera.transform.localEulerAngles;
        dbItem.rowid = dbModel.InsertPicture(dbItem, false);

        GameObject item = Instantiate(Resources.Load<GameObject>("UIPrefabs/CamerTransItem"));
        if (item != null)
        {
            CameraTransItem itemCtrl = item.GetComponent<CameraTransItem>();
            if (itemCtrl)
            {
                //加载当前截取的预览罚图
                string filepath = dirpath + dbItem.cover;
                Texture2D coverTex = new Texture2D(dbItem.picWidth, dbItem.picHeight);
                coverTex.LoadImage(GetTextureByte(filepath));
                coverTex.name = dbItem.title;
                itemCtrl.transform.SetParent(cameraCaptureNode);
                itemCtrl.transform.SetSiblingIndex(1);
                itemCtrl.SetData(dbItem, coverTex);
            }
        }

        dbModel.CloseDB();
        //最后调用布局方法
        ChangeCameraCaptureHeight();
        yield return null;
    }
    /// <summary>
    /// 根据路径获得文件流
    /// </summary>
    /// <param name="filepath"></param>
    /// <returns></returns>
    private byte[] GetTextureByte(string filepath)
    {
        // Reads the whole file in one call; opening throws if the file is missing, which
        // LoadCameraTexure checks before calling this.
        FileStream fileStream = new FileStream(filepath, FileMode.Open);
        byte[] bytes = new byte[fileStream.Length];
        fileStream.Read(bytes, 0, (int)fileStream.Length);
        fileStream.Close();
        return bytes;
    }

    /// <summary>
    /// 清除当前容器下的子节点
    /// </summary>
    public void ClearCamerCaptureChild()
    {
        // Collects the items first and destroys them afterwards, and only children carrying
        // CameraTransItem are removed, so other children such as the Create button stay. Destroy
        // takes effect at the end of the frame, so childCount still counts these items until then.
        ArrayList childArray = new ArrayList();
        foreach (Transform item in cameraCaptureNode)
        {
            CameraTransItem itemCtrl = item.GetComponent<CameraTransItem>();
            if (itemCtrl)
            {
                childArray.Add(item.gameObject); 
            }
        }
        foreach (GameObject item in childArray)
        {
            Destroy(item);
        }
    }

    /// <summary>
    /// 根据宽高调整节点的布局的方法
    /// </summary>
    /// <param name="content"></param>
    /// <param name="reduseOne"></param>
    private void ChangeContentHeight(RectTransform content, bool reduseOne = false)
    {
        // Derives the column count from the content width, then sets the height to fit the rows.
        // Example: width 300, padding 10 on each side, cell 80x60, spacing 10 gives
        // (300-20+10)/90, which is 3 columns; 7 children make 3 rows, so the height is 70*3+20-10
        // = 220. It requires a GridLayoutGroup on the content.
        if (content != null && content.childCount > 0)
        {
            GridLayoutGroup grid = content.GetComponent<GridLayoutGroup>();
            float width = grid.cellSize.x;
            float height = grid.cellSize.y;
            float spacingx = grid.spacing.x;
            float spacingy = grid.spacing.y;
            float l = grid.padding.left;
            float r = grid.padding.right;
            float t = grid.padding.top;
            float b = grid.padding.bottom;
            // Guards the column division against a zero or negative divisor.
            if (width + spacingx > 0)
            {
                int constraintCount = (int)((content.rect.width - l - r + spacingx) / (width + spacingx));
                if (constraintCount <= 0)
                {
                    constraintCount = 1;
                }
                // With reduseOne, one child fewer is counted; if none remain after that, the
                // height is left as it was.
                int total = reduseOne ? content.childCount - 1 : content.childCount;
                if ((total) < 1 && reduseOne)
                {
                    return;
                }
                int rowNum = ((total) - 1) / constraintCount + 1;
                float containerHeight = (height + spacingy) * rowNum + t + b - spacingy;
                content.sizeDelta = new Vector2(content.sizeDelta.x, containerHeight);
            }
        }
    }
    /// <summary>
    /// Resizes the grid, then sets the outer scroll content height from the grid's offset and
    /// height: an anchored y of -40 with a height of 220 gives 260.
    /// </summary>
    public void ChangeCameraCaptureHeight()
    {
        ChangeContentHeight(cameraCaptureNode);
        float height = Math.Abs(cameraCaptureNode.anchoredPosition.y - cameraCaptureNode.rect.height);
        connectRight.sizeDelta = new Vector2(0, height);
    }

    /// <summary>
    /// Same as ChangeCameraCaptureHeight, except that one child fewer is counted when sizing the
    /// grid.
    /// </summary>
    public void RemoveItemChangeHeight()
    {
        ChangeContentHeight(cameraCaptureNode, true);
        float height = Math.Abs(cameraCaptureNode.anchoredPosition.y - cameraCaptureNode.rect.height);
        connectRight.sizeDelta = new Vector2(0, height);
    }

    //用于关闭渲染图界面
    public void Hide()
    {
        // Restores the hall objects and lights hidden for the preview, notifies the top panel,
        // then switches off the camera and this panel; it assumes the camera exists.
        WeddingManager.Instance.HideHallObject(false);    //显示 水晶球/灯柱
        WeddingManager.Instance.HideTrussLightGroup(false); //显示天幕模型
        FindUIObject.topPanelManage.controllFuction.SetOpenCloseLightByUIText();//显示天幕灯光
        FindUIObject.topPanelManage.OnRenderPlaneHide(true);
        largeCamera.gameObject.SetActive(false);   //关闭预览图的相机
        rect.gameObject.SetActive(false);
    }

}
