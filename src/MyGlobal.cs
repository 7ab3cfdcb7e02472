/*
 * Holds app-wide static values: version numbers, the current GameMode, REST endpoint strings built
 * from root URLs, Unity layer indices, tag names, folder prefixes and Chinese user-facing
 * messages. Static fields are initialized in textual order, so the roots must stay above the
 * endpoints built from them. The endpoints are concatenated once at type initialization, so
 * reassigning a root later does not change them. Const members are copied into calling code at
 * compile time, while the public static fields can be changed at runtime.
 */
using UnityEngine;

public class MyGlobal {

    public enum GameMode {
        Tool,
        Game,
    }
    public static string APP_Version_Launcher = "0.6.4";
    public static string APP_Version = "0.8.4";
    public static int DATA_Version = 143;

    /// <summary>
    /// A mutable static field, shared by all code reading MyGlobal.gameMode; it starts in Tool
    /// mode.
    /// </summary>
    public static GameMode gameMode = GameMode.Tool;

    public static string API_RootUrl = "https://api.example/api/material/client/v1";
    public static string API_RootUrl_V2 = "https://api.example/api/material/client/v2";
    /// <summary>
    /// Unlike the two roots above, no endpoint in this class is built from this one.
    /// </summary>
    public static string API_RootUrl_Test = "http://192.168.2.168/mytest";

    /// <summary>
    /// Endpoints ending in "/" or "=" expect the caller to append an id or a query value.
    /// </summary>
    public static string API_LoginUrl = API_RootUrl + "/authorization";
    public static string API_UpTokenUrl = API_RootUrl + "/upToken";
    public static string API_SoftVersionUrl = API_RootUrl + "/soft/version/";
    public static string API_SoftBannerUrl = API_RootUrl + "/soft/banner";

    public static string API_CommonListUrl = API_RootUrl + "/common/resource";

    public static string API_ThingRawCategoryUrl = API_RootUrl + "/original/material/category";
    public static string API_ThingCategoryUrl = API_RootUrl + "/material/category";

    public static string API_CaseCategoryUrl = API_RootUrl + "/program/category";
    public static string API_TexturCategoryUrl = API_RootUrl + "/texture/category";
    public static string API_MaterialCategoryUrl = API_RootUrl + "/material/ball/category";

    public static string API_ThingRawListUrl = API_RootUrl + "/original/material?parent_category_id=";
    public static string API_ThingListUrl = API_RootUrl + "/material?parent_category_id=";
    /// <summary>
    /// Both add endpoints share one path, so the two operations are told apart by request content
    /// or suffix, not by URL.
    /// </summary>
    public static string API_ThingSimpleAddUrl = API_RootUrl + "/material/";    // 新增单一素材
    public static string API_ThingGroupAddUrl = API_RootUrl + "/material/"; // 新增组合素材

    public static string API_HallListUrl = API_RootUrl + "/hall";   // 宴会厅列表
    /// <summary>
    /// The house-type list, info and save endpoints use the v2 root, while the delete endpoint
    /// below stays on v1.
    /// </summary>
    public static string API_HallLayoutListUrl = API_RootUrl_V2 + "/house/type";  // 宴会厅户型列表
    public static string API_HallLayoutInfoUrl = API_RootUrl_V2 + "/house/type/"; // 宴会厅户型信息
    public static string API_HallLayoutAddUrl = API_RootUrl_V2 + "/house/type/"; // 宴会厅户型保存
    /// <summary>
    /// Same path as the v2 endpoints above, but built from the v1 root.
    /// </summary>
    public static string API_HallLayoutDelUrl = API_RootUrl + "/house/type/";  // 宴会厅户型删除
    public static string API_HouseThingListUrl = API_RootUrl + "/house/resource";

    /// <summary>
    /// Ends with "category_id=", so the caller appends the category id directly.
    /// </summary>
    public static string API_TextureListUrl = API_RootUrl + "/texture?category_id=";
    public static string API_MaterialListUrl = API_RootUrl + "/material/ball?category_id=";

    public static string API_CaseListUrl = API_RootUrl + "/program?category_id=";
    /// <summary>
    /// Info and add share the same v2 path, and the share endpoint uses the same segment on v1.
    /// </summary>
    public static string API_CaseInfoUrl = API_RootUrl_V2 + "/program/";
    public static string API_CaseAddUrl = API_RootUrl_V2 + "/program/";
    public static string API_CaseShareUrl = API_RootUrl + "/program/";

    /// <summary>
    /// A separate absolute URL that is not built from the roots.
    /// </summary>
    public static string API_VoiceInfoUrl = "https://review.example/api/app/v1/unity/review/";

    public static string API_ThingFavoriteListUrl = API_RootUrl + "/material/favorite";
    public static string API_ThingFavoriteAddUrl = API_RootUrl + "/material/";

    public static string API_ThingFogetPswCodeUrl = API_RootUrl + "/phone/code";//获取效验码
    public static string API_ThingFogetPswCodeCheckUrl = API_RootUrl + "/phone/code/check";//检查效验码
    public static string API_ThingFogetPswSetUrl = API_RootUrl + "/password/forget";//重置密码

    /// <summary>
    /// 二进制流上传文件
    /// </summary>
    public static string API_UploadFileUrl = "http://upload.qiniup.com";
    /// <summary>
    /// Same value as the file upload endpoint; the two names point to one host.
    /// </summary>
    public static string API_UploadPictureUrl = "http://upload.qiniup.com";

    /// <summary>
    /// 连接断开后，发送崩溃调试日志
    /// </summary>
    public static string API_SubmitDebugUrl = API_RootUrl + "/exception/notice";

    /// <summary>
    /// These numbers are Unity layer indices, which must fall in 0–31 and match the layers defined
    /// in the project; a layer mask is formed as 1 &lt;&lt; index.
    /// </summary>
    public const int Layer_Hall = 8;
    public const int Layer_Corrider = 9;
    public const int Layer_3DAxis = 15;
    public const int Layer_3DThing = 16;
    public const int Layer_RTShowThing = 17;
    public const int Layer_3DSelected = 18;


    /// <summary>
    /// Five consecutive hall layers, 21–25, followed by five corridor layers, 26–30.
    /// </summary>
    public const int Layer_Hall_Thing1 = 21;
    public const int Layer_Hall_Thing2 = 22;
    public const int Layer_Hall_Thing3 = 23;
    public const int Layer_Hall_Thing4 = 24;
    public const int Layer_Hall_Thing5 = 25;

    public const int Layer_Corrider_Thing1 = 26;
    public const int Layer_Corrider_Thing2 = 27;
    public const int Layer_Corrider_Thing3 = 28;
    public const int Layer_Corrider_Thing4 = 29;
    public const int Layer_Corrider_Thing5 = 30;

    //* 灯光照物件范围
    public const string lightToAllLayout = "-1";

    //* 灯光不照物件范围
    public const string lightNotToAllLayout = "-2";

    /// <summary>
    /// 灯光标签
    /// </summary>
    public const string Tag_Light = "Light";

    /// <summary>
    /// Compared as a plain string, so it must match the name used on the scene objects exactly.
    /// </summary>
    public const string LightIcon = "LightIcon";

    /// <summary>
    /// 灯光光圈标签
    /// </summary>
    public const string CookieLightTag = "cooklight";

    /// <summary>
    /// 宴会厅顶标签
    /// </summary>
    public const string hallTopTag = "hallroof";


    /// <summary>
    /// 暗光烘培时产生的光圈
    /// </summary>
    public const string Tag_lightDarkLight = "cooklightdark";

    /// <summary>
    /// 物件新建组
    /// </summary>
    public const int ThingGroupIndex = 81;
    /// <summary>
    /// 物件选择组
    /// </summary>
    public const int ThingDecoIndex = 76;

    /// <summary>
    /// 摄像机照片保存文件夹前缀
    /// </summary>
    public const string Dir_RenderImage = "/RenderImage/";
    /// <summary>
    /// 摄像机参数保存文件夹前缀
    /// </summary>
    public const string Dir_CameraDataImage = "/CameraData/";

    /// <summary>
    /// Texts shown in dialogs and tips; changing one changes what the user sees.
    /// </summary>
    public const string thingUpdatError = "当前婚礼素材不能保存";
    public const string notSaveOnVersion = "当前应用程序版本比资源数据版本低，不能覆盖保存";
    public const string quitAppTipStr = "确定退出客户端";
    public const string revokeTipStr = "无法撤销";
    public const string recoveryTipStr = "无法恢复";
    public const string areaNodeCopyError = "区域节点无法复制、无法删除等除移动位置外的所有操作";
    public const string sampleMakeGroupError = "物件数据出错无法成组";
    public const string diffAreaMakeGroupError = "不同区域婚礼素材不能成组";
    public const string multiThingRemoveGroupError = "不是单个组合物件不能解组";
    public const string sampleRemoveGroupError = "单一素材不能解组";
    public const string prefabThingRemoveGroupError = "不能解组，必须拆分后变成组合件才可以解组";
    public const string originalSourceCopyError = "当前原始素材无法复制";
    public const string autoGeneratError = "只能对单个婚礼素材、单个组合物件进行自动生成功能";
    public const string replaceThingError = "只能对单个婚礼素材、单个组合物件进行替换";

    /// <summary>
    /// Prompts asking whether to save unsaved original material, wedding material or a wedding
    /// plan.
    /// </summary>
    public const string modifyOriginalSaveTip = "当前原始素材未保存，是否保存";
    public const string modifySourceSaveTip = "当前婚礼素材未保存，是否保存";
    public const string modifyCaseSaveTip = "当前婚礼方案未保存，是否保存";

    /// <summary>
    /// Button labels for yes and no.
    /// </summary>
    public const string yesTipStr = "是";
    public const string noTipStr = "否";

    public const string hallLoadThingErrorTip = "宴会厅中不能摆放婚礼素材和灯光，请到婚礼方案区域摆放";
    public const string shareIPhoneSaveTip = "需要先保存，才能同步到手机";
    public const string shareIPhoneModleTip = "打开婚礼方案才能同步到手机";
    public const string renderImageModleTip = "打开婚礼方案才能渲染图片";
    public const string renderImageSaveTip = "需要先保存方案，才能渲染图片";

    public const string timeOutErrorSave = "请求超时，保存失败";
    public const string timeOutErrorLoading = "请求超时，加载失败";
    public const string modifyDrawHallSaveTip = "当前宴会厅户型未保存，请先保存";
    public const string clearCanvasTip = "是否要清理画布";

    public const string deletePointTip = "双击这里可以删除改点";
    /// <summary>
    /// Each anchor area (stage, sign-in, dessert, welcome) has one message for a duplicate area and
    /// one for a missing area.
    /// </summary>
    public const string stageAnchorExistTip = "已存在舞台，不能再加入舞台";
    public const string signAnchorExistTip = "已存在签到区，不能再加入签到区";
    public const string foodAnchorExistTip = "已存在甜品区，不能再加入甜品区";
    public const string welcomeAnchorExistTip = "已存在迎宾区，不能再加入迎宾区";
    public const string notStageAchors = "请在2D户型中加入舞台";
    public const string notSignAchors = "请在2D户型中加入签到区";
    public const string notFoodAchors = "请在2D户型中加入甜品区";
    public const string notWelcomeAchors = "请在2D户型中加入迎宾区";
    public const string notHallLoyoutDecorateTip = "请在有2D户型的酒店尝试";

    public const string ratioSetTip = "请使用比例尺对齐临摹图一段墙，输入实际墙的长度";
    public const string alignmentTStageTip = "T台只能作为对齐参考对象";
    
    public const string decoLoadThingErrTip = "宴会物件编辑中不能摆放灯光";

    public const string networkRequestEerrtip = "网络异常，请求失败";
    public const string multipCopyCutEerrtip = "多物件操作，可以CTR+D的复制方式";
    public const string renderDowloadTip = "下载图片完成";
    public const string renderYesTip = "确定";
    public const string renderDeleteTip = "删除图片？";

    public const string toolBrushTip = "请选择婚礼方案后，再使用描画工具";
    public const string toolBrushClearTip = "描画工具为清除状态时，加载刷子物件无效";
    
    /// <summary>
    /// A plain string constant; callers compare against it or use it as a key.
    /// </summary>
    public const string keyAndMouseStr = "KeyMouse";
}
