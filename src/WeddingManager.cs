/*
 * Coordinates a wedding-planning editor as a single MonoBehaviour: a thing area for building
 * single items, a case area holding a wedding case's things, and a hall scene loaded from asset
 * bundles and XML. Start builds both areas and loads a default hall, and later loads are coroutine
 * chains that must run in order, such as clearing the case, then loading the hall, waiting, then
 * loading the case things. The edit targets (m_EditCaseItem, m_EditHallItem, the thing id fields)
 * and the edited flags are shared by every load, save and quit path, and they decide which save
 * prompt appears before quitting. The light flags are mirrored into static fields on LightProperty
 * and ThingObject. Other parts render an orthographic top-down effect image and map between its 2D
 * coordinates and the world, tween the camera between case series, and drive a walkthrough path
 * for the player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using DG.Tweening;
using FenvoVan;

// 主控对象：相关变量
public partial class WeddingManager : MonoBehaviour {

    /// <summary>
    /// Assigned by CreateSingleton; no other assignment appears in this class.
    /// </summary>
    static public WeddingManager Instance = null;

    /// <summary>
    /// True for every working area except Thing; written only by SwitchWorkingArea, and
    /// IsEditThingMode is its negation.
    /// </summary>
    private bool m_IsCaseMode = false;          // 是否婚礼方案
    private WeddingAreaThing m_ThingArea;       // 素材区
    private WeddingAreaCase m_CaseArea;         // 方案区

    /// <summary>
    /// Changed only by SwitchHallLayoutMode, and only while the edited hall is a layout hall.
    /// </summary>
    private bool m_IsHallLayoutMode = false;  // 是否婚礼布局类型
    private Hall3D m_Hall3D;                    // 布局室内区
    private SceneObject m_HallScene;            // 宴会厅场景对象
    /// <summary>
    /// Rebuilt by UpdateHallScene outside Tool mode; RenderEffectImage centres its camera on it and
    /// sizes the view from it.
    /// </summary>
    private Bounds m_HallBounds = new Bounds(); // 宴会厅范围
    /// <summary>
    /// Topmost ancestor of the scene's HBLightSwitchItem, or null when there is none, in which case
    /// HideHallObject does nothing.
    /// </summary>
    private GameObject m_HallRootObject = null; // 宴会厅根节点

    private RDCaseItem m_EditCaseItem;         // 编辑的方案
    private RDHallItem m_EditHallItem;         // 编辑的宴会厅（和方案匹配的宴会厅对象 同 m_EditCaseItem.hallItem）
    /// <summary>
    /// Set by SetEdited outside the Decorate area and by SwitchCase and SwitchHall; cleared by
    /// ClearCase, UnloadCase and a finished SaveCase. NeedSaveCase requires it.
    /// </summary>
    private bool m_IsCaseEdited = false;       // 方案是否编辑过

    private string m_EditThingId = string.Empty;        // 编辑的素材
    private string m_EditThingName = string.Empty;      // 编辑的素材名称
    private int m_EditThingCategoryId = 0;              // 编辑的素材分类
    /// <summary>
    /// Switches CanSaveThing between a one-thing and a two-thing minimum, and switches SaveThing
    /// between saving the first thing alone and saving a group.
    /// </summary>
    private bool m_IsEditThingSimple = false;           // 编辑的素材是0号布置场景里的素材
    /// <summary>
    /// Raised only through SetEdited while in thing mode; cleared by ClearThings, SaveThing and
    /// DeleteThing when the area empties.
    /// </summary>
    private bool m_IsThingEdited = false;               // 素材是否编辑过

    // 8-3: 布置LM灯光场景的控制，是否开关灯，是否CookieAnim
    // 默认布置演示场景默认灯是关的
    private bool m_IsLightOff = false;          // 是否关灯
    /// <summary>
    /// Update advances the cookie light only when this and m_IsLightOff are both true.
    /// </summary>
    private bool m_IsLightAnim = false;         // cookie灯光动画
    private bool m_IsCameraTopView = false;     // 顶视图模式

    /// <summary>
    /// Cleared by GetCopyThing once the thing has lost its parent or sits in the recycle area, and
    /// by ClearCase, UnloadCase and a cut paste.
    /// </summary>
    private ThingObject m_CopyingThing;        // 剪切板物件
    /// <summary>
    /// Read by PasteThingTo: true pastes a clone, false moves the original.
    /// </summary>
    private bool m_IsCopyMode = false;         // 复制模式
}

// 效果预览
public partial class WeddingManager : MonoBehaviour {
    /// <summary>
    /// Width-to-depth ratio (4:3) of the effect image, in world X over Z; used both to size the
    /// camera and to convert map coordinates.
    /// </summary>
    public float RESceneMapAspect = 1.3333334f;
    /// <summary>
    /// Loaded lazily from Resources the first time RenderEffectImage runs.
    /// </summary>
    private RenderTexture m_RETargetTexture = null;
    private Camera m_RECamera = null;       // 用于渲染效果图的2d相机
    /// <summary>
    /// Set by RenderEffectImage; the 2D/3D conversion methods pick one of four axis mappings from
    /// it.
    /// </summary>
    private float m_RECameraRotYAngle = 0;  // 相机rot.y
    /// <summary>
    /// Replaced by the hall bounds centre (keeping the camera height) on every render; the
    /// conversion methods use it as the map centre.
    /// </summary>
    private Vector3 m_RECameraPosition = new Vector3(-10.0f, 10.0f, -8.0f);  // 相机pos
    /// <summary>
    /// Orthographic half-height of the last render, in world units; the conversions scale map
    /// coordinates by twice this value.
    /// </summary>
    private float m_RECameraSize = 20;      // 相机正交size
}

// 生长动画
public partial class WeddingManager : MonoBehaviour {
    /// <summary>
    /// Looked up on Root/Canvas in Start; when it is absent, series switches happen without the
    /// transition animation.
    /// </summary>
    private CaseAniManageTime m_growAnimate = null;         // 生长动画控制
    /// <summary>
    /// Holds the requested series between SwitchCaseSeriesWithAni and the camera tween's completion
    /// callback.
    /// </summary>
    private WeddingSeriesType m_nextSeries;                 // 下一个系列
    /// <summary>
    /// Area whose camera anchor the tween moves to; also handed to the grow animation as its
    /// target.
    /// </summary>
    private WeddingArea m_growAniArea;                      // 镜头调整到的某个系列的anchor
}

// 检视系统
public partial class WeddingManager : MonoBehaviour {
    /// <summary>
    /// Object tagged Player; its parent must hold the LightOffMusic child for the walkthrough
    /// sound.
    /// </summary>
    private GameObject playerRoot;              // 角色根物件
    /// <summary>
    /// Stays null when no Player object exists, and every walkthrough method checks for that.
    /// </summary>
    private MovePath m_MovePath = null;
    /// <summary>
    /// Camera local pose saved at walkthrough start and restored at its end.
    /// </summary>
    private Vector3 savePlayerPosition;
    private Quaternion savePlayerRotate;
    /// <summary>
    /// Walkthrough state: 0 idle, 1 play requested, 2 playing (set by the begin callback), 3 stop
    /// requested; CheckMovePath acts only in state 2.
    /// </summary>
    private int m_MovePathState = 0;
    /// <summary>
    /// Seconds since the walkthrough began; movement input can stop the path only once this passes
    /// 3.
    /// </summary>
    private float m_MovePathPlayTime = 0;
    private AudioSource lightOffMusic;          // 检视环境音
}

public partial class WeddingManager : MonoBehaviour {
    public bool IsEditThingMode { get { return !m_IsCaseMode; } }
    public WeddingAreaCase CaseArea { get { return m_CaseArea; } }
    /// <summary>
    /// In case mode this resolves to the case area's currently selected sub-area, not the case area
    /// itself.
    /// </summary>
    public WeddingArea WorkingArea { get { return m_IsCaseMode ? m_CaseArea.WorkingArea : m_ThingArea; } }
    public bool IsHallLayoutMode { get { return m_IsHallLayoutMode; } }
    /// <summary>
    /// Reads m_HallScene, which Start creates, so it is not usable before Start runs.
    /// </summary>
    public string HallSceneName { get { return m_HallScene.SceneName; } }
    public Bounds HallBounds { get { return m_HallBounds; } }

    public RDCaseItem EditCaseItem { get { return m_EditCaseItem; } }
    public string EditCaseId { get { return m_EditCaseItem != null ? m_EditCaseItem.id : string.Empty; } }
    public string EditCaseName { get { return m_EditCaseItem != null ? m_EditCaseItem.name : string.Empty; } }
    public string EditCaseDescription { get { return m_EditCaseItem != null ? m_EditCaseItem.description : string.Empty; } }
    /// <summary>
    /// True with no case item or with an empty id; SaveCase then takes the id returned by the
    /// upload.
    /// </summary>
    public bool IsNewCase { get { return m_EditCaseItem != null ? (string.IsNullOrEmpty(m_EditCaseItem.id)) : true; } }

    public bool IsHallLayout { get { return m_EditHallItem != null ? m_EditHallItem.is_layout : false; } }
    public string EditHallId { get { return m_EditHallItem != null ? m_EditHallItem.id : string.Empty; } }
    public string EditHallName { get { return m_EditHallItem != null ? m_EditHallItem.name : string.Empty; } }
    public string EditHallHotelName { get { return m_EditHallItem != null ? m_EditHallItem.hotel_name : string.Empty; } }
    public string EditHallDescription { get { return m_EditHallItem != null ? m_EditHallItem.description : string.Empty; } }
    /// <summary>
    /// Same rule as IsNewCase, applied to the hall item.
    /// </summary>
    public bool IsNewHall { get { return m_EditHallItem != null ? (string.IsNullOrEmpty(m_EditHallItem.id)) : true; } }

    public string EditThingId { get { return m_EditThingId; } }
    public string EditThingName { get { return m_EditThingName; } }
    /// <summary>
    /// An empty id makes SaveThing store the returned id after upload.
    /// </summary>
    public bool IsNewThing { get { return string.IsNullOrEmpty(m_EditThingId); } }
    public int EditThingCategoryId { get { return m_EditThingCategoryId; } }

    public bool IsEditThingSimple { get { return m_IsEditThingSimple; } }
    public bool IsLightOff { get { return m_IsLightOff; } }
    public bool IsLightAnim { get { return m_IsLightAnim; } }
    public bool IsCameraTopView { get { return m_IsCameraTopView; } }

    //////////////////////////////////////////////////////////////////////////

    static public WeddingManager CreateSingleton() {
        // Reuses an existing object named WeddingManager; only a newly created one is marked
        // DontDestroyOnLoad. A component is added on every call and Instance points to the newest
        // one.
        GameObject go = GameObject.Find("WeddingManager");
        if (go == null) {
            go = new GameObject("WeddingManager");
            GameObject.DontDestroyOnLoad(go);
        }
        Instance = go.AddComponent<WeddingManager>();
        return Instance;
    }

    private void Awake() {
        // Root object that the effect camera is parented under in CreateRECamera; HideHallObject
        // also looks up a camera at OtherPlay/LargeCamera.
        new GameObject("OtherPlay");
    }

    /// <summary>
    /// Runs as a coroutine, so the default hall bundle is fully loaded before the walkthrough, grow
    /// animation and temporary case are set up. Both areas must exist before UpdateHallScene, which
    /// anchors them.
    /// </summary>
    IEnumerator Start() {
        // 素材相关：加载素材区
        m_ThingArea = new GameObject("WaThing").AddComponent<WeddingAreaThing>();
        // The final true argument is passed through to InitArea unchanged.
        m_ThingArea.InitArea("WaThing", "素材", WeddingAreaType.Thing, true);

        // 方案相关（宴会厅、素材）
        m_CaseArea = new GameObject("WaCase").AddComponent<WeddingAreaCase>();
        m_CaseArea.InitCase("WaCase", "方案");

        // 婚礼场景（和方案匹配）：首次加载宴会厅
        m_HallScene = new GameObject("WsHall").AddComponent<SceneObject>();
        // Default hall bundle and its lightmap-data bundle are read from StreamingAssets; the true
        // flag forces the load.
        string filePath = Application.streamingAssetsPath + "/console02.unity3d";
        string lmd_filePath = Application.streamingAssetsPath + "/console02_lmd.unity3d";
        yield return m_HallScene.LoadFromFile(filePath, lmd_filePath, true);

        // 大型婚礼：3d布局宴会
        m_Hall3D = new GameObject("WsHall3D").AddComponent<Hall3D>();

        // 检视相关：载入检视区域和剧情动画
        InitMovePath();

        // 生长动画
        m_growAnimate = GameObject.Find("Root/Canvas").GetComponent<CaseAniManageTime>();
        if (m_growAnimate) {
            m_growAnimate.RegisterAniEvent(OnSeriesAniEvent, "diy");
        }

        // 全部加载完成，建个临时方案，设置当前方案和宴会厅，开关灯状态
        m_EditCaseItem = new RDCaseItem(true);
        m_EditHallItem = m_EditCaseItem.hallItem;
        m_IsLightOff = false;
        // Both static flags mirror m_IsLightOff, as SwitchLightOff does later.
        LightProperty.enableLight = m_IsLightOff;
        ThingObject.isLightOff = m_IsLightOff;
        // Anchors the areas to the loaded scene, builds the walkthrough path, measures the hall
        // bounds and applies the light state.
        UpdateHallScene();
    }

    private void OnDestroy() {
        if (m_growAnimate != null) {
            // Uses the same handler and key as Start so the animation no longer calls into a
            // destroyed manager.
            m_growAnimate.UnregisterAniEvent(OnSeriesAniEvent, "diy");
        }
    }

    /// <summary>
    /// Per-frame work: the cookie light animation only while lights are off and the animation is
    /// enabled, then the walkthrough stop check.
    /// </summary>
    void Update() {
        if (m_IsLightOff && m_IsLightAnim) {
            m_HallScene.CookieLightUpdate();
        }
        CheckMovePath();
    }

}

#region 退出
public partial class WeddingManager : MonoBehaviour {

    void OnEnable() {
        // Registered under "main"; OnDisable removes it with the same key.
        UITitleBar.RegisterCloseEvent(CloseApp, "main");
    }

    void OnDisable() {
        UITitleBar.UnregisterCloseEvent(CloseApp, "main");
    }

    // 点击了退出按钮 优先：编辑素材之外退出前确认保存；编辑素材时退出前确认保存
    private void CloseApp() {
        // Thing mode prompts only for unsaved edits. A raw or opened simple item prompts with one
        // thing present, while a composed item prompts only when CanSaveThing allows saving (at
        // least two things), else the app quits at once.
        if (IsEditThingMode) {
            if (NeedSaveThing()) {
                if (IsEditThingSimple) {
                    FindUIObject.messageTipShow.ShowButnAndAddEvent(LeftPanelFuctionManage.TipSaveThing, true, OnQuitApp, 460f, 200f);
                    FindUIObject.messageTipShow.SetShowLable("当前原始素材未保存，是否保存", "是", "否", "提示");
                } else {
                    if (CanSaveThing()) {
                        FindUIObject.messageTipShow.ShowButnAndAddEvent(LeftPanelFuctionManage.TipSaveThing, true, OnQuitApp, 460f, 200f);
                        FindUIObject.messageTipShow.SetShowLable("当前婚礼素材未保存，是否保存", "是", "否", "提示");
                    } else {
                        OnQuitApp();
                    }
                }
            } else {
                OnQuitApp();
            }
        } else {
            // Line drawing is stopped before prompting so the layout editor leaves its draw state.
            if (IsHallLayoutMode) {  // 布置模式绘制墙可退出
                PointLineManage.SetNotDrawLineState();
                QuitAppTipSave();
            } else {
                QuitAppTipSave(false);
            }
        }
    }

    /// <summary>
    /// Asks for confirmation before quitting; when no message tip object exists it quits
    /// immediately.
    /// </summary>
    private void QuitAppTip() {
        if (FindUIObject.messageTipShow != null) {
            FindUIObject.messageTipShow.ShowButnAndAddEvent(OnQuitApp, true, null, 460f, 200f);
            FindUIObject.messageTipShow.SetShowLable("确定退出客户端", "确定", "取消", "提示");
        } else {
            OnQuitApp();
        }
    }

    private void OnQuitApp() {
        Application.Quit();
    }

    /// <summary>
    /// Unsaved hall layout is checked before the case, so only one prompt shows. isLayoutMode
    /// chooses whether the top panel's or FindUIObject's hall-save handler is attached; with
    /// nothing unsaved the app quits.
    /// </summary>
    private void QuitAppTipSave(bool isLayoutMode = true) {
        if (NeedSaveHallLaoyout()) {
            if (isLayoutMode) {
                FindUIObject.messageTipShow.ShowButnAndAddEvent(TopFuctionPanelManage.TipSave2DDrawHall, true, OnQuitApp, 460f, 200f);
            } else {
                FindUIObject.messageTipShow.ShowButnAndAddEvent(FindUIObject.TipSave2DDrawHall, true, OnQuitApp, 460f, 200f);
            }
            FindUIObject.messageTipShow.SetShowLable("当前宴会厅户型未保存，请先保存", "是", "否", "提示");
        } else if (NeedSaveCase()) {
            FindUIObject.messageTipShow.ShowButnAndAddEvent(LeftPanelFuctionManage.TipSaveCase, true, OnQuitApp, 460f, 200f);
            FindUIObject.messageTipShow.SetShowLable("当前婚礼方案未保存，是否保存", "是", "否", "提示");
        } else {
            OnQuitApp();
        }
    }
}
#endregion

#region 方案 方案的卸载加载 方案的可保存性
public partial class WeddingManager : MonoBehaviour {

    /// <summary>
    /// A new temporary case keeps its own hall item, and the Hall area is selected before the old
    /// content is cleared.
    /// </summary>
    public IEnumerator NewCase() {
        m_EditCaseItem = new RDCaseItem(true);
        m_EditHallItem = m_EditCaseItem.hallItem;

        SwitchWorkingArea(WeddingAreaType.Hall);
        yield return ClearCase();
    }

    // 清理方案的时候也卸载
    private IEnumerator ClearCase() {
        // Things are cleared before the hall is unloaded, with a frame between; textures, asset
        // bundles, undo history and the clipboard are released last so nothing still references
        // them.
        HBLog.Debug("--> to clear case");
        m_IsCaseEdited = false;
        m_CaseArea.ClearThings(true);
        m_CaseArea.DataVersion = 0;
        yield return null;
        yield return UnloadHall();
        TextureManager.UnloadTextures();
        ThingManager.UnloadAssetBundles();
        UndoManager.Instance.Reset();
        m_CopyingThing = null;
    }

    // 卸载方案的素材和关联的宴会厅
    private IEnumerator UnloadCase() {
        // Unlike ClearCase, keeps the hall scene and textures loaded; SwitchCase relies on this to
        // reuse the current hall.
        HBLog.Debug("--> to unload case");
        m_IsCaseEdited = false;
        m_CaseArea.UnloadCaseThings();
        m_CaseArea.DataVersion = 0;
        yield return null;
        ThingManager.UnloadAssetBundles();
        UndoManager.Instance.Reset();
        m_CopyingThing = null;
    }

    // 编辑作品（包含宴会厅加载，不包含机械光加载）
    public IEnumerator LoadCase(RDCaseItem item) {
        // The hall loads completely before the one-second wait, and only then are the case things
        // loaded against it.
        yield return LoadCaseHall(item);
        yield return new WaitForSeconds(1.0f);
        yield return LoadCaseThings(item);
    }

    // 载入方案的宴会厅，包含清理现有方案
    // 注意：方案的卸载加载由网络资源载入流程管理，不含渲染纹理的清理
    public IEnumerator LoadCaseHall(RDCaseItem item) {
        // Clearing runs before the new item is assigned, so the old case is released first.
        yield return ClearCase();
        m_EditCaseItem = item;
        m_EditHallItem = m_EditCaseItem.hallItem;
        // Only stored here; LoadHall applies it through UpdateHallScene. When the case has no hall
        // item, LoadHall is skipped and the flag stays unapplied.
        m_IsLightOff = true;
        if (item.hallItem != null) {
            yield return LoadHall(item.hallItem);
        }
    }

    // 载入方案的素材，包含工作素材区切换到婚礼方案素材，机械光关联到宴会厅
    // 注意：素材清理放到卸载宴会厅之前
    public IEnumerator LoadCaseThings(RDCaseItem item) { 
        HBProfileManager.Instance.StartProfile();
        HBLog.Debug("--> to load things of case: " + item.id);
        // 载入素材
        if (item.type == RDThingType.WeddingCase) {
            string filePath = ThingDownload.GetThingLocalFile(item.id, item.xml_file, item.type);
            yield return LoadCaseFromXml(filePath, item);
        }
        yield return null;
        SwitchWorkingArea(WeddingAreaType.Hall);
        // timelineName comes from the hall scene, which LoadCaseFromXml fills from the case file's
        // Scene element.
        if (!string.IsNullOrEmpty(m_HallScene.timelineName)) {
            m_CaseArea.LoadTrussLightTimeline(m_HallScene.timelineName);
        }
        UpdateMovePath();

        HBProfileManager.Instance.EndProfile();
        HBProfileManager.Instance.ShowProfile();
    }

    // 方案切换宴会厅的时候，隐藏宴会厅和方案素材（如果宴会厅不匹配，就先载入）
    public IEnumerator SwitchCase(RDCaseItem item, bool loadThing = true) {
        // 卸载素材和宴会厅
        yield return UnloadCase();

        // Marks the case as edited because it is now attached to the current hall, so quitting
        // asks to save.
        m_CaseArea.hallMatchMode = true;
        m_IsCaseEdited = true;

        m_EditCaseItem = item;
        // The new case takes over the hall already loaded instead of the hall stored with it.
        m_EditCaseItem.hallItem = m_EditHallItem;

        yield return null;
        if (loadThing) {
            yield return LoadCaseThings(item);
        }
    }

    // 方案切换宴会厅
    public IEnumerator SwitchHall(RDHallItem hallItem) {
        // Marked edited before unloading so the hall change counts as an unsaved case change.
        m_IsCaseEdited = true;
        yield return UnloadHall();
        yield return null;
        yield return LoadHall(hallItem);
        yield return null;
        SwitchWorkingArea(WeddingAreaType.Hall);
    }

    public bool NeedSaveCase() {
        // An edited but empty case is not reported as needing a save.
        return m_CaseArea.GetThingNums(true) > 0 && m_IsCaseEdited;
    }

    // 保存方案时版本判断
    public bool CanSaveCaseOnVersion() {
        // New cases (empty id) always pass; an existing case fails when the case area reports a
        // higher data version.
        if (!string.IsNullOrEmpty(m_EditCaseItem.id) && m_CaseArea.IsHigherVersion()) {
            return false;
        }
        return true;
    }

    public IEnumerator SaveCase(string name, string description, int cate_id) {
        // Cover image and XML are written to the upload's temp paths before the version check, so
        // they are written even when the save stops there.
        RTShowThing.SaveCaseToPng(AsyncThingUpload.Instance.TempCoverFilePath());
        SaveToXml(AsyncThingUpload.Instance.TempXmlFilePath());

        // A case not owned by the user loses its id and becomes owned, so it is posted as a new
        // case; with the id cleared the version check below always passes.
        if (!m_EditCaseItem.isOwn) {
            m_EditCaseItem.id = string.Empty;
            m_EditCaseItem.SetOwn();
        }

        if (!CanSaveCaseOnVersion()) {
            yield break;
        }

        m_EditCaseItem.name = name;
        m_EditCaseItem.description = description;
        m_EditCaseItem.category_id = cate_id;
        PostDataItem data = new PostDataItem(PDThingType.WeddingCase);
        data.id = m_EditCaseItem.id;
        data.name = m_EditCaseItem.name;
        data.description = m_EditCaseItem.description;
        data.category_id = m_EditCaseItem.category_id;
        data.hall_is_layout = m_EditHallItem.is_layout;
        data.hall_id = m_EditHallItem.id;
        // Child ids list every thing in the case area.
        data.childs = m_CaseArea.AllThingIds;
        yield return AsyncThingUpload.Instance.PostData(data);
        
        // Only a newly created case takes the returned id and stamps the area with the current
        // data version; an update keeps its id.
        m_IsCaseEdited = false;
        if (string.IsNullOrEmpty(m_EditCaseItem.id)) {
            m_EditCaseItem.id = AsyncThingUpload.Instance.GetReturnId();
            m_CaseArea.DataVersion = MyGlobal.DATA_Version;
        }
    }

    public IEnumerator SaveAsCase(string name, string description, int cate_id) {
        // Clearing the id makes SaveCase post a new record; afterwards the id is read from the
        // upload result.
        m_EditCaseItem.id = string.Empty;
        yield return SaveCase(name, description, cate_id);
        m_EditCaseItem.id = AsyncThingUpload.Instance.GetReturnId();
    }

    // 存取记录素材和布置素材等的方案值
    private bool SaveToXml(string filePath) {
        // 保存结构
        // <WeddingCase>
        //   <WeddingHall id=HB002>
        //     <Scene CloseRegion=0 HallId=HB002> <0 wall, 1 roof, 2 floor > + ...
        //   <WeddingAreas>

        // 方案文件
        XmlDocument xmlDoc = new XmlDocument();
        XmlElement xmlWeddingCase = xmlDoc.CreateElement("WeddingCase");

        // 记录素材版本
        XmlElement xmlVersion = xmlDoc.CreateElement("Version");
        // Read back in LoadCaseFromXml with int.Parse into the case area's DataVersion.
        xmlVersion.InnerText = string.Empty + MyGlobal.DATA_Version;
        xmlWeddingCase.AppendChild(xmlVersion);
            
        // 宴会厅
        XmlElement xmlWeddingHall = xmlDoc.CreateElement("WeddingHall");

        XmlElement xmlHall = xmlDoc.CreateElement("Hall");
        xmlHall.SetAttribute("id", m_EditHallItem.id);
        xmlHall.SetAttribute("type", m_EditHallItem.is_layout?"1":"0");
        xmlWeddingHall.AppendChild(xmlHall);

        XmlElement xmlScene = m_HallScene.SaveToXml(xmlDoc);
        xmlWeddingHall.AppendChild(xmlScene);
        
        xmlWeddingCase.AppendChild(xmlWeddingHall);

        // 保存素材
        XmlElement xmlThingArea = m_CaseArea.SaveToXml(xmlDoc, 0);
        xmlWeddingCase.AppendChild(xmlThingArea);

        // 保存
        xmlDoc.AppendChild(xmlWeddingCase);
        xmlDoc.Save(filePath);

        HBLog.Debug("save xml: " + filePath + " hall:" + m_EditHallItem.id);
        return true;
    }

    private IEnumerator LoadCaseFromXml(string filePath, RDCaseItem item) {
        // A missing file leaves the case without things and does not raise an error.
        if (!File.Exists(filePath)) {
            yield break;
        }

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(filePath);
        XmlNodeList nodeList = xmlDoc.SelectSingleNode("WeddingCase").ChildNodes;  // WeddingCase
        // Children are handled in document order with a frame yielded after each. Only Scene
        // elements under WeddingHall are applied, so the Hall id and type are not read here.
        foreach (XmlElement node in nodeList) {
            if (node.Name == "WeddingHall") {  // 加载宴会厅
                foreach (XmlElement xmlItem in node) {
                    if (xmlItem.Name == "Scene") {  // 场景
                        m_HallScene.LoadFromXml(xmlItem);
                    }
                }
            } else if (node.Name == "WeddingAreas") {
                yield return m_CaseArea.LoadFromXml(node, item);
            } else if (node.Name == "Version") {
                // The text must be an integer or int.Parse throws.
                m_CaseArea.DataVersion = int.Parse(node.InnerText);
            }
            yield return null;
        }
    }
}
#endregion

#region 宴会厅 宴会厅的卸载加载 和宴会厅存取
// 载入（包含清理现有宴会厅）
public partial class WeddingManager : MonoBehaviour {
    /// <summary>
    /// The hall item becomes the edited hall first. is_layout_hall is tested before is_layout, and
    /// an empty id skips loading entirely but still runs the area switch and UpdateHallScene.
    /// </summary>
    public IEnumerator LoadHall(RDHallItem item) {
        HBLog.Info("--> to load hall: " + item.id);
        m_EditHallItem = item;
        // Both grow flags are reset on every load; only a layout hall without a model turns
        // HasGrowHall back on.
        GrowHallManager.Instance.HasGrowHall = false;
        GrowThingManager.Instance.EnableGrow = false;
        if (!string.IsNullOrEmpty(m_EditHallItem.id)) {
            if (m_EditHallItem.is_layout_hall) {  // 整体模型场景
                string filePath = ThingDownload.GetThingLocalFile(item.layout_hall_id, item.asset_file, item.type);
                // When the hall model bundle is not downloaded, the plain layout base scene is
                // loaded instead.
                if (File.Exists(filePath)) {
                    // Decorate things are hidden whenever the hall model bundle is used.
                    m_CaseArea.notShowDecorate = true;
                    string lmd_filePath = ThingDownload.GetThingLocalFile(item.layout_hall_id, item.asset_file_lm, item.type);
                    yield return m_HallScene.LoadFromFile(filePath, lmd_filePath, true, true);
                } else {
                    yield return LoadHallLayoutScene();
                }
                filePath = ThingDownload.GetThingLocalFile(item.id, item.xml_file, item.type);
                yield return LoadHallFromXml(filePath, item);
                // The 3D hall is built after the XML so it uses the loaded 2D layout.
                m_Hall3D.MakeHall3D();
            } else if (m_EditHallItem.is_layout) {  // 大型婚礼布置场景
                GrowHallManager.Instance.HasGrowHall = true;
                yield return LoadHallLayoutScene();
                string filePath = ThingDownload.GetThingLocalFile(item.id, item.xml_file, item.type);
                yield return LoadHallFromXml(filePath, item);
                m_Hall3D.MakeHall3D();
            } else {  // 素材场景
                string filePath = ThingDownload.GetThingLocalFile(item.id, item.asset_file, item.type);
                string lmd_filePath = ThingDownload.GetThingLocalFile(item.id, item.asset_file_lm, item.type);
                yield return m_HallScene.LoadFromFile(filePath, lmd_filePath, true);
            }
        }

        SwitchWorkingArea(WeddingAreaType.Hall);
        AsyncThingUpload.Instance.importPaintingFile = false;
        yield return null;
        // Runs after a frame so the newly loaded scene objects can be found.
        UpdateHallScene();
    }

    private IEnumerator UnloadHall() {
        // Decorate things and the 3D hall are removed before the scene bundle is unloaded.
        m_CaseArea.UnloadDecorateThings();
        m_Hall3D.ClearHall3D(false);
        yield return m_HallScene.UnloadScene();
    }

    private void UpdateHallScene() {
        // Layout halls take anchors from the 2D layout's things, table group and room region;
        // other halls take them from the scene's MakeScene node.
        if (IsHallLayout) {
            CRRegion roomRegion = CloseRegionManager.Instance.hallLayout.GetRegionWithType(true);
            List<CRThing> matchTableGroup = CloseRegionManager.Instance.hallLayout.tableWorkingList;  // 使用当前搭建的台型
            // With no tables built yet (or no working list), table group 0 is used so that area
            // anchors still have something to attach to.
            if (matchTableGroup == null || matchTableGroup.Count == 0) {
                // 使用zero台型
                matchTableGroup = CloseRegionManager.Instance.hallLayout.GetMatchTableGroup(0);
            }
            m_CaseArea.SetAreaAnchorFromHall2D(CloseRegionManager.Instance.hallLayout.thingList, matchTableGroup, roomRegion);
        } else {
            GameObject anchorSource = GameObject.Find("MakeScene");
            if (anchorSource) {
                m_ThingArea.SetAreaAnchorFromNode(anchorSource.transform);
                m_CaseArea.SetAreaAnchorFromNode(anchorSource.transform);
            }
        }
        // Puts the camera back on the working area's anchor now that the anchors are updated.
        WorkingArea.RestoreCameraAnchor();

        UpdateMovePath();

        if (MyGlobal.gameMode != MyGlobal.GameMode.Tool) {
            // 自动布置场景的主舞台自动追尾顶光灯
            BoxCollider[] sceneColliderList = FindObjectsOfType(typeof(BoxCollider)) as BoxCollider[];
            // Starts from an empty box at the origin, so the origin is always inside. For one
            // collider centred at (5,0,5) with size 2, the result spans (0,-1,0) to (6,1,6).
            // Colliders with |x| of 100 or more, unparented ones and those under a hallroof-tagged
            // parent are skipped.
            m_HallBounds = new Bounds();
            foreach (BoxCollider tCollider in sceneColliderList) {
                if (Math.Abs(tCollider.transform.position.x) < 100.0f && tCollider.transform.parent != null) {
                    if (!tCollider.transform.parent.CompareTag("hallroof")) {
                        m_HallBounds.Encapsulate(tCollider.bounds);
                    }
                }
            }

            // 查找宴会厅的模型根节点
            m_HallRootObject = null;            
            // Only the first HBLightSwitchItem found is used; its topmost ancestor becomes the
            // hall root.
            HBLightSwitchItem lItem = FindObjectOfType(typeof(HBLightSwitchItem)) as HBLightSwitchItem;
            if(lItem != null){
                GameObject go = lItem.gameObject;
                Transform tran = go.transform;
                while (tran.parent != null) {
                    tran = tran.parent;
                }
                m_HallRootObject = tran.gameObject;
            }
        }

        // 8-3: 增加场景灯光变化
        if (m_IsCameraTopView) {
            // A fresh scene shows its roof, so top view hides it again.
            m_HallScene.ShowHallRoof(!m_IsCameraTopView);
        }

        // 8-8：宴会厅相关变化需要刷新光照
        SwitchLightOff(m_IsLightOff, false);
    }

    // 设置检视路径
    private void UpdateMovePath() {
        if (m_MovePath != null) {
            TextAsset mpTextAsset = m_HallScene.GetMovePath();
            // The scene's own path asset is used when it exists, and for one hard-coded case id;
            // otherwise the path is built from the case area's anchors.
            if (mpTextAsset != null || m_EditCaseItem.id == "984") {  // 新素材检视路径支持
                string pathName = "diy_" + m_HallScene.SceneName;
                m_MovePath.InitMovePath(pathName, pathName, mpTextAsset);
            } else {
                m_CaseArea.SetMovePathWithAnchor(m_MovePath, IsHallLayout, m_HallScene.IsOutdoorHall());  // 根据素材更新流程背包范围
            }

            // 2018-7-25: 如果是多功能厅，忽略婚礼和宴会区，即要求无婚礼宴会点
            if (m_HallScene.IsOutdoorHall()) {
                // Applied after either branch, so an outdoor hall's path never stops at the main
                // or guest table areas.
                m_MovePath.SetIgnoreAreaType(MovePath.PathAreaType.MainTable, true);
                m_MovePath.SetIgnoreAreaType(MovePath.PathAreaType.GuestTable, true);
            }
        }
    }
}
// 场景属性
public partial class WeddingManager : MonoBehaviour {
    public List<string> GetMovePathNameList() {
        return m_HallScene.GetMovePathNames();
    }
    public string GetMovePathName() {
        return m_HallScene.movePathName;
    }
    public void SetMovePathName(string pathName) {
        // Rebuilds the walkthrough so the newly named path takes effect immediately.
        m_HallScene.movePathName = pathName;
        UpdateMovePath();
    }
    public List<string> GetTimelineNameList() {
        return m_HallScene.GetTimelineNames();
    }
    public string GetTimelineName() {
        return m_HallScene.timelineName;
    }
    public void SetTimelineName(string timelineName, bool isPlayer = true) {
        m_HallScene.timelineName = timelineName;
        // The timeline is always loaded, but it is played only while lights are off.
        m_CaseArea.LoadTrussLightTimeline(timelineName);

        // 8-8: 布置演示中总会进行布置区域重置，所以总会开关一次灯光和时间轴
        if (m_IsLightOff) {
            m_CaseArea.PlayTrussLTimeline(isPlayer);
        }
    }
    public void HideHallObject(bool isHide) {
        if (m_HallRootObject != null) {
            // Nothing changes when no hall root was found. While the hall is hidden the other
            // camera clears to a solid colour instead of the skybox.
            m_HallRootObject.SetActive(!isHide);
            Camera otherCamera = GameObject.Find("OtherPlay/LargeCamera").GetComponent<Camera>();
            if (isHide) {
                otherCamera.clearFlags = CameraClearFlags.SolidColor;
            } else {
                otherCamera.clearFlags = CameraClearFlags.Skybox;
            }
        }
    }
    public void HideTrussLightGroup(bool isHide) {
        // Does nothing when the case has no truss light area.
        WeddingAreaTrussGroup targetArea = m_CaseArea.GetArea(WeddingAreaType.TrussLight, false) as WeddingAreaTrussGroup;
        if (targetArea) {
            targetArea.HideTrussLight(isHide);
        }
    }
}
// 布置宴会厅相关
public partial class WeddingManager : MonoBehaviour {
    public IEnumerator NewHallLayout() {
        // Unloads the current hall, loads the base layout scene, clears the 2D layout and resets
        // its undo history with a starting snapshot. A new hall item is then linked to the layout
        // before layout mode is entered.
        yield return UnloadHall();
        yield return null;
        yield return LoadHallLayoutScene();
        
        CloseRegionManager.Instance.hallLayout.ClearAll(true);
        CloseRegionManager.Instance.hallLayout.DataVersion = 0;
        CRUndoManager.Instance.isDecorateMode = false;
        CRUndoManager.Instance.Reset();
        // Records the empty layout as the first undo state.
        CRUndoManager.Instance.SaveAction(true);
        AsyncThingUpload.Instance.importPaintingFile = false;

        m_EditHallItem = new RDHallItem(true);
        CloseRegionManager.Instance.hallLayout.hallItem = m_EditHallItem;
        SwitchWorkingArea(WeddingAreaType.Hall);
        SwitchHallLayoutMode(true);
    }

    public bool IsHallLoadDone() {
        return m_HallScene.IsLoadDone;
    }

    public float GetHallLoadProgress() {
        return m_HallScene.LoadProgresss();
    }

    public bool IsThingsLoadDone() {
        return m_CaseArea.IsLoadDone;
    }

    public float GetThingsLoadProgress() {
        return m_CaseArea.LoadedProgress();
    }

    public bool NeedSaveHallLaoyout() {
        // Requires both at least one region and the edited flag.
        return (CloseRegionManager.Instance.hallLayout.regionList.Count > 0 && CloseRegionManager.Instance.hallLayout.isEdited);
    }

    // 保存宴会厅版本判断
    public bool CanSaveHallLaoyoutOnVersion() {
        // New halls always pass; an existing hall fails when the layout reports a higher data
        // version.
        if (!string.IsNullOrEmpty(m_EditHallItem.id) && CloseRegionManager.Instance.hallLayout.IsHigherVersion()) {
            return false;
        }
        return true;
    }

    public IEnumerator SaveHallLayout(string name, string hotel_name, string description, bool bSaveAppImage = false) {
        // Written before the version check, so the XML is written even when the save stops there.
        SaveHallToXml(AsyncThingUpload.Instance.TempXmlFilePath());

        // 保存App摆台数据
        if (!CanSaveHallLaoyoutOnVersion()) {  // 检查版本
            yield break;
        }
        // Returns the number of table groups written to the app text file.
        int tableGroupNum = CloseRegionManager.Instance.hallLayout.SaveTableToJson(
            AsyncThingUpload.Instance.TempHall2DAPPTxtFilePath(), m_EditHallItem.id);

        m_EditHallItem.name = name;
        m_EditHallItem.hotel_name = hotel_name;
        m_EditHallItem.description = description;
        PostDataItem data = new PostDataItem(PDThingType.HallLayout);
        data.id = m_EditHallItem.id;
        data.name = m_EditHallItem.name;
        data.hotel_name = m_EditHallItem.hotel_name;
        data.description = m_EditHallItem.description;
        data.painting_file = m_EditHallItem.painting_file;
        data.app_hall_image_file = m_EditHallItem.app_house_image;

        data.layout_hall_id = CloseRegionManager.Instance.hallLayout.usingHallModelId;

        // app素材使用变更：保存数据到云图
        // 覆盖原始图片
        data.has_app_hall_image = bSaveAppImage;
        // The app table file is flagged only when at least one table group was written.
        data.has_app_hall_txt = tableGroupNum > 0;
        data.app_hall_table_num = tableGroupNum;

        List<string> allDecorateList = new List<string>();
        WeddingArea decorateArea = GetArea(WeddingAreaType.Decorate);
        // Ids of every decorate thing are collected into one list for the upload.
        foreach (ThingObject decorateThing in decorateArea.ThingList) {
            decorateThing.GetThingAllIds(allDecorateList, false);
        }
        data.childs = allDecorateList;

        // 新增malt,texture数据
        List<string> allDecorateMatList = new List<string>();
        List<string> allDecorateTexList = new List<string>();
        data.mat_childs = allDecorateMatList;
        data.tex_childs = allDecorateTexList;

        // 新增区分风格
        List<string> allStyleList = CloseRegionManager.Instance.hallLayout.houseStyleList;
        string stylesInfo = string.Empty;
        // Joins the style names with commas; ["a","b","c"] gives "a,b,c", and an empty list gives
        // an empty string.
        for (int iSql = 0; iSql < allStyleList.Count; iSql++) {
            if (iSql == 0) {
                stylesInfo = allStyleList[iSql];
            } else {
                stylesInfo = stylesInfo + "," + allStyleList[iSql];
            }
        }
        data.styles = stylesInfo;

        yield return AsyncThingUpload.Instance.PostData(data);

        // Only a new hall takes the returned id and the current data version.
        if (string.IsNullOrEmpty(m_EditHallItem.id)) {
            m_EditHallItem.id = AsyncThingUpload.Instance.GetReturnId();
            CloseRegionManager.Instance.hallLayout.DataVersion = MyGlobal.DATA_Version;
        }
        yield return null;
    }

    public IEnumerator SaveAsHallLayout(string name, string hotel_name, string description, bool bSaveAppImage = false) {
        // Clearing the id makes SaveHallLayout post a new hall and take the returned id.
        m_EditHallItem.id = string.Empty;
        yield return SaveHallLayout(name, hotel_name, description, bSaveAppImage);
    }

    // 切换宴会厅布置模式
    public void SwitchHallLayoutMode(bool isLayoutMode) {
        HBLog.Debug("-- switch hall layout: " + isLayoutMode);
        // Ignored for non-layout halls and when the mode is unchanged. Leaving layout mode
        // rebuilds the 3D hall and anchors before returning to Hall; entering it selects Decorate.
        if (IsHallLayout && isLayoutMode != IsHallLayoutMode) {
            m_IsHallLayoutMode = isLayoutMode;
            if (!IsHallLayoutMode) {
                m_Hall3D.MakeHall3D();
                UpdateHallScene();
                SwitchWorkingArea(WeddingAreaType.Hall);
            } else {
                SwitchWorkingArea(WeddingAreaType.Decorate);
            }
        }
    }

    // 切换宴会厅预览场景
    public void ChangeHallScenePreview(bool bPreviewMode) {
        CloseRegionManager.Instance.hallLayout.isPreviewMode = bPreviewMode;
        // Decorate things are hidden only for a layout hall outside preview that uses a hall
        // model.
        m_CaseArea.notShowDecorate = false;
        if (m_EditHallItem != null && m_EditHallItem.is_layout && !bPreviewMode && CloseRegionManager.Instance.hallLayout.IsUsingHallModel()) {
            m_CaseArea.notShowDecorate = true;
        }
        StartCoroutine(ChangeHallSceneObject(bPreviewMode));
    }

    private IEnumerator ChangeHallSceneObject(bool bPreviewMode) {
        // Non-layout halls keep their scene and only have the light state reapplied. The false
        // argument passes bForceLoad as false to the scene loads.
        if (m_EditHallItem != null && m_EditHallItem.is_layout) {
            if (!bPreviewMode && CloseRegionManager.Instance.hallLayout.IsUsingHallModel()) {
                string hall_id = CloseRegionManager.Instance.hallLayout.usingHallModelId;
                string asset_file = CloseRegionManager.Instance.hallLayout.hallModelAssetFile;
                string asset_file_lm = CloseRegionManager.Instance.hallLayout.hallModelAssetFileLm;
                string filePath = ThingDownload.GetThingLocalFile(hall_id, asset_file, RDThingType.WeddingHall);
                if (File.Exists(filePath)) {
                    string lmd_filePath = ThingDownload.GetThingLocalFile(hall_id, asset_file_lm, RDThingType.WeddingHall);
                    yield return m_HallScene.LoadFromFile(filePath, lmd_filePath, false, true);
                } else {
                    yield return LoadHallLayoutScene(false);
                }
            } else {
                yield return LoadHallLayoutScene(false);
            }
        }
        SwitchLightOff(m_IsLightOff, bPreviewMode);
    }

    // 载入布置宴会厅的基础场景
    private IEnumerator LoadHallLayoutScene(bool bForceLoad = true) {
        // Base scene is per platform under StreamingAssets and has no lightmap-data file.
        string filePath = Application.streamingAssetsPath + "/" + Utility.GetPlatformName() + "/WeddingHall/diyhotel.unity3d";
        yield return m_HallScene.LoadFromFile(filePath, string.Empty, bForceLoad);
    }

#region 布置宴会厅 存取记录布置宴会厅
    /// <summary>
    /// Writes Version, the 2D layout written directly into the root, then the decorate area. Always
    /// returns true.
    /// </summary>
    private bool SaveHallToXml(string filePath) {
	    // 保存结构
        // <WeddingHall>
        //   <0 main region, 1 to n function regions>
        //   <DecorateObject ...>
        //     <DecorateArea ...>
		
        // 方案文件
        XmlDocument xmlDoc = new XmlDocument();
        XmlElement xmlWeddingHall = xmlDoc.CreateElement("WeddingHall");

        // 记录素材版本
        XmlElement xmlVersion = xmlDoc.CreateElement("Version");
        xmlVersion.InnerText = string.Empty + MyGlobal.DATA_Version;
        xmlWeddingHall.AppendChild(xmlVersion);

        // 宴会厅
        CloseRegionManager.Instance.hallLayout.SaveToXml(xmlDoc, xmlWeddingHall);
            
        // 装饰物
        XmlElement xmlThingArea = m_CaseArea.SaveDecorateToXml(xmlDoc);
        xmlWeddingHall.AppendChild(xmlThingArea);

        // 保存
        xmlDoc.AppendChild(xmlWeddingHall);
        xmlDoc.Save(filePath);

        HBLog.Debug("save hall xml: " + filePath + " hall:" + m_EditHallItem.id);
        return true;
    }

    private IEnumerator LoadHallFromXml(string filePath, RDHallItem item) {
        if (!File.Exists(filePath)) {
            yield break;
        }

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(filePath);
        XmlNodeList nodeList = xmlDoc.SelectSingleNode("WeddingHall").ChildNodes;  // WeddingHall
        // The hall item is assigned before the layout reads the XML.
        CloseRegionManager.Instance.hallLayout.hallItem = item;
        CloseRegionManager.Instance.hallLayout.LoadFromXml(nodeList);

        // app素材使用变更：从云图读取数据
        if (!string.IsNullOrEmpty(item.app_xml)) {
            // When the item has an app table file, tables are read from that JSON after the XML
            // layout.
            string tableFile = ThingDownload.GetThingLocalFile(item.id, item.app_xml, item.type);
            CloseRegionManager.Instance.hallLayout.LoadTableFromJson(tableFile);
        }

        // Model hall ids are copied so ChangeHallSceneObject can reload the model later.
        if (item.is_layout_hall) {
            CloseRegionManager.Instance.hallLayout.usingHallModelId = item.layout_hall_id;
            CloseRegionManager.Instance.hallLayout.hallModelAssetFile = item.asset_file;
            CloseRegionManager.Instance.hallLayout.hallModelAssetFileLm = item.asset_file_lm;
        }

        // Only WeddingAreas children load decorate things; a frame is yielded after every child.
        foreach (XmlElement node in nodeList) {
            if (node.Name == "WeddingAreas") {
                yield return m_CaseArea.LoadDecorateFromXml(node, item);
            }
            yield return null;
        }
    }
}
#endregion
#endregion

#region 素材
// 素材属性
public partial class WeddingManager : MonoBehaviour {
    public void NewThing() {
        // Clears the thing area and its edit identity, then selects it as the working area.
        ClearThings();
        SwitchWorkingArea(WeddingAreaType.Thing);
    }

    private void ClearThings() {
        HBLog.Debug("--> to clear things");
        m_IsThingEdited = false;
        m_IsEditThingSimple = false;
        m_EditThingId = string.Empty;
        m_EditThingName = string.Empty;
        m_EditThingCategoryId = 0;
        m_ThingArea.ClearThings(true);
        m_ThingArea.DataVersion = 0;
        // Asset bundles and undo history are released along with the things.
        ThingManager.UnloadAssetBundles();
        UndoManager.Instance.Reset();
    }

    // 0号布置场景，至少1个物体，有复合物件
    // 婚礼素材，至少2个物体，有复合节点
    public bool CanSaveThing() {
        bool canSave = false;
        // Counts all things, nested ones included. A simple edit saves with one thing; a composed
        // item needs two, so a single thing in a composed item cannot be saved.
        int allNum = m_ThingArea.GetThingAllNum();
        if (m_IsEditThingSimple) {
            canSave = (allNum > 0);
        } else {
            canSave = (allNum > 1);
        }
        HBLog.Debug(">>>> save ? " + canSave + " | " + allNum);
        return canSave;
    }

    // 保存素材时版本判断
    public bool CanSaveThingOnVersion() {
        // New items always pass; an existing item fails when the area reports a higher data
        // version.
        if (!string.IsNullOrEmpty(m_EditThingId) && m_ThingArea.IsHigherVersion()) {
            return false;
        }
        return true;
    }

    public bool NeedSaveThing() {
        // Counts only top-level things, unlike CanSaveThing.
        return (m_ThingArea.ThingList.Count > 0 && m_IsThingEdited);
    }

    public IEnumerator SaveThing(string name, int cate_id) {
        // Name and category are stored even when the version check then stops the save.
        m_EditThingName = name;
        m_EditThingCategoryId = cate_id;

        // 保存素材时版本判断
        if (!CanSaveThingOnVersion()) {
            yield break;
        }

        List<ThingObject> thingObjList = m_ThingArea.ThingList;
        // A simple edit saves only the first top-level thing; otherwise all top-level things are
        // grouped into one.
        if (m_IsEditThingSimple) {
            // 编辑原始素材，保存为单素材
            ThingObject thing = thingObjList[0];
            yield return ThingManager.SaveThingSimple(thing, m_EditThingName, m_EditThingCategoryId, m_EditThingId, string.Empty);
        } else {
            ThingObject thing = ThingManager.MakeThingGroup(thingObjList);
            yield return ThingManager.SaveThingGroup(thing, m_EditThingName, m_EditThingCategoryId, m_EditThingId);
        }

        m_IsThingEdited = false;
        // Only a new item takes the returned id and the current data version.
        if (string.IsNullOrEmpty(m_EditThingId)) {
            m_EditThingId = AsyncThingUpload.Instance.GetReturnId();
            m_ThingArea.DataVersion = MyGlobal.DATA_Version;
        }
    }

    public IEnumerator SaveAsThing(string name, int cate_id) {
        // Clearing the id makes SaveThing post a new item and take the returned id.
        m_EditThingId = string.Empty;
        yield return SaveThing(name, cate_id);
    }
}

// 载入素材
public partial class WeddingManager : MonoBehaviour {

    // 素材区载入物件
    public ThingObject LoadThing(RDThingItem item, bool isEdit = false) {
        if (IsEditThingMode) {
            // In thing mode the area is cleared before opening an item for editing, before loading
            // a raw item, and when the previous content was a simple edit.
            if (isEdit || m_IsEditThingSimple || item.type == RDThingType.ThingRaw) {
                ClearThings();  // 编辑模式下，原始素材或编辑原始素材，先清理
            }

            if (item.type == RDThingType.ThingRaw) {  // 原生素材，打开素材文件夹素材
                m_IsEditThingSimple = true;
            } else if (item.type == RDThingType.ThingSimple && isEdit) {  // 开打的原始素材文件
                m_IsEditThingSimple = true;
            }
        }

        // ThingType.ThingSimple and ThingGroup
        ThingObject thingObject = ThingManager.LoadThing(item, WorkingArea, MyGlobal.gameMode == MyGlobal.GameMode.Tool);
        if (thingObject != null) {
            WorkingArea.HasEdited = true;

            // 素材激活事件
            ThingManager.DoThingEvent(thingObject, WorkingArea, ThingEventType.Create);

            // In thing mode only the area's HasEdited is set here, not m_IsThingEdited.
            if (IsEditThingMode) {  // 编辑模式
                if (item.type == RDThingType.ThingSimple || item.type == RDThingType.ThingGroup) {
                    if (isEdit) {  // 编辑婚礼素材素材
                        m_EditThingId = item.id;
                        m_EditThingCategoryId = item.category_id;
                        m_EditThingName = item.name;
                        m_ThingArea.DataVersion = thingObject.DataVersion;
                    } else {  // 素材文件夹的素材
                        // A thing dragged in from the folder sets the category only while the item
                        // has no id yet.
                        if (string.IsNullOrEmpty(m_EditThingId)) {
                            m_EditThingCategoryId = item.category_id;
                        }
                    }
                }
            } else {
                // In case mode every loaded thing marks the case edited and records an undo Add.
                SetEdited();
                UndoManager.Instance.StartAction(thingObject, UndoManager.ActionType.Add);
                UndoManager.Instance.EndAction();
            }
        }
        return thingObject;
    }
}

// 素材创建
public partial class WeddingManager : MonoBehaviour {
    // 创建灯光物体
    public ThingObject CreateLight(string name, LightType type) {
        if (WorkingArea.AreaType == WeddingAreaType.Hall) {
            return null;  // 2-25：宴会厅内不能创建灯光物件
        }

        ThingObject thingObject = ThingManager.CreateLight(name, type);
        if (thingObject != null) {
            // Both the thing's parent and its transform parent are set so the hierarchy and the
            // scene agree.
            thingObject.ParentThing = WorkingArea;
            thingObject.gameOjbect.transform.parent = WorkingArea.gameOjbect.transform;
            WorkingArea.HasEdited = true;

            // 素材激活事件
            ThingManager.DoThingEvent(thingObject, null, ThingEventType.Create);
            
            SetEdited();
            UndoManager.Instance.StartAction(thingObject, UndoManager.ActionType.Add);
            UndoManager.Instance.EndAction();
        }
        return thingObject;
    }
}

// 删除素材
public partial class WeddingManager : MonoBehaviour {
    public void DeleteThing(ThingObject to, bool bUsingUndo = true) {
        // Does nothing when the thing belongs to no area.
        WeddingArea area = WeddingAreaCase.GetThingArea(to);
        if (area != null) {
            // Thing mode removes directly without undo; case mode removes through the case area
            // and records undo only when asked.
            if (IsEditThingMode) {
                area.RemoveThing(to);
            } else {
                if (bUsingUndo) {
                    UndoManager.Instance.StartAction(to, UndoManager.ActionType.Delete);
                }
                WeddingAreaCase.RemoveThingFromArea(to);
                if (bUsingUndo) {
                    UndoManager.Instance.EndAction();
                }
            }

            SetEdited();
            // When the thing area becomes empty its edit identity is reset, so the next save
            // creates a new item; this also clears the flag SetEdited just raised.
            if (IsEditThingMode && area.ThingList.Count < 1) {
                m_IsThingEdited = false;
                m_IsEditThingSimple = false;
                m_EditThingId = string.Empty;
                m_EditThingName = string.Empty;
                m_EditThingCategoryId = 0;
            }
        }
    }

    // 撤销恢复时的素材添加、删除和移动
    public void LoadThingFromSlice(ThingObject to, ThingObject parent, bool isAdd, bool isDelete, bool isMoveTo) {
        // Only one of add, delete or move is handled, in that order of priority.
        if (to != null && parent != null) {
            if (isAdd) {
                WeddingAreaCase.RestoreThingFromRecycle(to, parent);
                ThingManager.DoThingEvent(to, parent, ThingEventType.UndoCreate);
            } else if (isDelete) {
                // Undo is not recorded again while replaying undo.
                DeleteThing(to, false);
                ThingManager.DoThingEvent(to, parent, ThingEventType.Delete);
            } else if (isMoveTo && to != null && to.ParentThing != parent) {
                to.ParentThing = parent;
                to.gameOjbect.transform.parent = to.ParentThing.transform;
                ThingManager.DoThingEvent(to, parent, ThingEventType.MoveTo);
            }
        }
    }
}

// 剪切复制粘贴素材
public partial class WeddingManager : MonoBehaviour {
    public bool CanCopyThing(ThingObject selectedThing) {
        // Areas and objects of type None cannot be copied.
        if (selectedThing.ObjectType != ThingObjectType.Area && selectedThing.ObjectType != ThingObjectType.None) {
            return true;
        }
        return false;
    }

    public ThingObject GetCopyThing() {
        if (m_CopyingThing != null) {
            // A thing that lost its parent or was moved to the recycle area has been deleted, so
            // the clipboard is emptied.
            if (m_CopyingThing.ParentThing == null || m_CopyingThing.ParentThing == WeddingAreaCase.recycleArea) {
                m_CopyingThing = null;
            }
        }
        return m_CopyingThing;
    }

    public void CancelCopyThing() {
        m_CopyingThing = null;
    }

    public bool IsCopyMode() {
        return m_IsCopyMode;
    }

    /// <summary>
    /// Marks a move, so the first paste moves the original and empties the clipboard.
    /// </summary>
    public bool CutThingFrom(ThingObject selectedThing) {
        if (selectedThing.ObjectType != ThingObjectType.Area && selectedThing.ObjectType != ThingObjectType.None) {
            m_CopyingThing = selectedThing;
            m_IsCopyMode = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Marks a copy, so each paste makes a new clone and the clipboard is kept.
    /// </summary>
    public bool CopyThingFrom(ThingObject selectedThing) {
        if (selectedThing.ObjectType != ThingObjectType.Area && selectedThing.ObjectType != ThingObjectType.None) {
            m_CopyingThing = selectedThing;
            m_IsCopyMode = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// With children [A,B,C] and sibling B, pasting in front uses index 1 and behind uses index 2.
    /// Cutting A and pasting behind B first removes A, giving [B,C], so the index is 1 and the
    /// result is [B,A,C].
    /// </summary>
    public ThingObject PasteThingTo(ThingObject parentThing, ThingObject siblingThing = null, bool bSiblingFront = true) {
        ThingObject resultThing = null;
        if (GetCopyThing() != null) {
            if (m_IsCopyMode) {
                resultThing = m_CopyingThing.Clone();
                // The clone has no parent yet; undo of an Add removes the thing from the parent it is recorded with.
                resultThing.ParentThing = parentThing;
                UndoManager.Instance.StartAction(resultThing, UndoManager.ActionType.Add);
            } else {
                resultThing = m_CopyingThing;
                UndoManager.Instance.StartAction(resultThing, UndoManager.ActionType.MoveTo);
                m_CopyingThing = null;
            }
            if (siblingThing != null) {
                // The thing leaves its old place first, so a cut thing moved within its own
                // parent does not land one place too far.
                resultThing.ParentThing = null;
                int idx = parentThing.ChildThings.IndexOf(siblingThing);
                if (!bSiblingFront) {
                    idx++;
                }
                resultThing.SetParentThing(parentThing, idx);
            } else {
                resultThing.ParentThing = parentThing;
            }
            // The transform parent follows the thing's new parent in both cases.
            resultThing.gameOjbect.transform.parent = resultThing.ParentThing.gameOjbect.transform;
            SetEdited();
            UndoManager.Instance.EndAction();
        }
        return resultThing;
    }
}

// 批量操作和替换
public partial class WeddingManager : MonoBehaviour {
    public ThingObject DuplicateThing(ThingObject selectedThing) {
        // The clone joins the original's parent and is recorded as one undo Add.
        ThingObject newThing = selectedThing.Clone();
        newThing.ParentThing = selectedThing.ParentThing;
		SetEdited();        
		UndoManager.Instance.StartAction(newThing, UndoManager.ActionType.Add);
        UndoManager.Instance.EndAction();
        return newThing;
    }

    public List<ThingObject> DuplicateThings(List<ThingObject> selectedThings) {
        List<ThingObject> copyThings = new List<ThingObject>();
        foreach (ThingObject selectedThing in selectedThings) {
            ThingObject newThing = DuplicateThing(selectedThing);
            copyThings.Add(newThing);
        }
        return copyThings;
    }

    public ThingObject CopyThingWithRound(ThingObject selectedThing, int copyNum, float radius, float rotateAngle = 0) {
        ThingObject groupThing = ThingManager.CreateEmpty(selectedThing.name + " Group");
        groupThing.ParentThing = selectedThing.ParentThing;
        groupThing.gameOjbect.transform.parent = selectedThing.ParentThing.gameOjbect.transform;
        groupThing.gameOjbect.transform.localPosition = selectedThing.gameObject.transform.localPosition;

        // The count is clamped to 1..100 and the circle is split evenly. For 4 copies the step is
        // π/2, and the loop runs 3,2,1,0 at angles 0, π/2, π and 3π/2, giving positions (0,0,r),
        // (r,0,0), (0,0,-r) and (-r,0,0); the original takes the last slot.
        copyNum = Mathf.Clamp(copyNum, 1, 100);
        float angleRadStep = 2 * Mathf.PI / copyNum;
        float angleRad = 0;
        for (int iSql = copyNum - 1; iSql >= 0; iSql--) {
            ThingObject newThing = null;
            if (iSql == 0) {
                newThing = selectedThing;
            } else {
                newThing = selectedThing.Clone();
                // Only clones are moved to layer 16; the original keeps its layer.
                newThing.gameObject.layer = 16;
            }
            newThing.ParentThing = groupThing;
            newThing.gameOjbect.transform.parent = groupThing.gameOjbect.transform;
            Vector3 newPos = new Vector3(radius * Mathf.Sin(angleRad), 0.0f, radius * Mathf.Cos(angleRad));
            newThing.transform.localPosition = newPos;
            // 57.29578 converts radians to degrees; Rotate adds to the existing rotation, so each
            // copy is turned by 180° plus its angle plus rotateAngle.
            newThing.transform.Rotate(Vector3.up, 180 + angleRad * 57.29578f  + rotateAngle);
            angleRad += angleRadStep;
        }

        return groupThing;
    }

    public ThingObject CopyThingWithRect(ThingObject selectedThing, int rowNums, int colNums, float rowSpace, float colSpace) {
        // Each count is capped at 20. The grid is centred on the group. With 3 rows, 2 columns,
        // rowSpace 2 and colSpace 4, the offset is (2,0,2), so X runs -2,0,2 and Z runs -2,2, with
        // the original at (-2,0,-2).
        if (rowNums > 20) { rowNums = 20; }
        if (colNums > 20) { colNums = 20; }
        ThingObject groupThing = ThingManager.CreateEmpty(selectedThing.name + " Group");
        groupThing.ParentThing = selectedThing.ParentThing;
        groupThing.gameOjbect.transform.parent = selectedThing.ParentThing.gameOjbect.transform;
        groupThing.gameOjbect.transform.localPosition = selectedThing.gameObject.transform.localPosition;

        Vector3 offsetPos = new Vector3((rowNums - 1) * rowSpace * 0.5f, 0.0f, (colNums - 1) * colSpace * 0.5f);
        for (int iRow = 0; iRow < rowNums; iRow++) {
            for (int iCol = 0; iCol < colNums; iCol++) {
                // Cell (0,0) is skipped here and given to the original below.
                if (iRow > 0 || iCol > 0) {  // 0，0位置让给原来物体
                    ThingObject newThing = selectedThing.Clone();
                    newThing.gameObject.layer = 16;
                    newThing.ParentThing = groupThing;
                    newThing.gameOjbect.transform.parent = groupThing.gameOjbect.transform;
                    Vector3 newPos = new Vector3(iRow * rowSpace, 0.0f, iCol * colSpace);
                    newThing.transform.localPosition = newPos - offsetPos;
                }
            }
        }
        // 设置行0，列0的位置
        selectedThing.ParentThing = groupThing;
        selectedThing.gameOjbect.transform.parent = groupThing.gameOjbect.transform;
        selectedThing.transform.localPosition = Vector3.zero - offsetPos;
        return groupThing;
    }

    public bool ReplaceThing(ThingObject oldThing, ThingObject newThing) {
        newThing.ParentThing = oldThing.ParentThing;
        newThing.gameOjbect.transform.parent = oldThing.gameOjbect.transform.parent;
        newThing.transform.localPosition = oldThing.transform.localPosition;
        // Scale matches the old size axis by axis. With an old size (2,1,2), a new size (1,1,4)
        // and scale 1, the new scale is (2,1,0.5). Axes with a size of 0.001 or less keep their
        // scale.
        if (newThing.IsPlaceMatchSize) {
            Vector3 oldSize = oldThing.Size;
            Vector3 newSize = newThing.Size;
            Vector3 newScale = newThing.transform.localScale;
            Vector3 matchScale = Vector3.one;
            if (newSize.x > 0.001f) {
                matchScale.x = oldSize.x / newSize.x;
            }
            if (newSize.y > 0.001f) {
                matchScale.y = oldSize.y / newSize.y;
            }
            if (newSize.z > 0.001f) {
                matchScale.z = oldSize.z / newSize.z;
            }
            newThing.transform.localScale = Vector3.Scale(newScale, matchScale);
        } else {
            newThing.transform.localScale = oldThing.transform.localScale;
        }
        newThing.transform.localRotation = oldThing.transform.localRotation;

        // 新物体层次调整
        newThing.SetHallLayer(oldThing.layer, oldThing.isInHall);

        // The old thing is deleted with undo after the new one has taken its place.
        DeleteThing(oldThing);

        // 宴会厅中桌子和桌组号灯设置
        if (WorkingArea.AreaType == WeddingAreaType.Hall) {
            WeddingArea tArea = WeddingAreaCase.GetThingArea(newThing);
            if (tArea.AreaType == WeddingAreaType.MainTable || tArea.AreaType == WeddingAreaType.GuestTable) {
                WeddingAreaTableGroup parentArea = tArea.ParentThing as WeddingAreaTableGroup;
                parentArea.Toggle(true);
            }
        }

        return true;
    }

    // 批量操作
    public List<ThingObject> GetSameThings(ThingObject theThing) {
        // Only Group or Thing objects that have an id are matched, and only within their own area;
        // the thing itself is included.
        List<ThingObject> sameThingList = new List<ThingObject>();
        ThingObjectType theType = theThing.ObjectType;
        WeddingArea subArea = WeddingAreaCase.GetThingArea(theThing);
        if (subArea != null) {
            if (theType == ThingObjectType.Group || theType == ThingObjectType.Thing) {
                if (theThing.HasThingId()) {
                    FindSameThings(theThing, subArea, sameThingList);
                }
            }
        }
        return sameThingList;
    }

    // 批量替换素材
    public List<ThingObject> GetBatchReplaceThing(ThingObject oldThing) {
        List<ThingObject> sameThingList = GetSameThings(oldThing);
        return sameThingList;
    }

    public List<ThingObject> BatchReplaceThing(List<ThingObject> sameThingList, ThingObject newThing) {
        List<ThingObject> replaceList = new List<ThingObject>();

        // The first match reuses newThing and the rest get clones, so each match gets its own
        // object; the list holds them in match order.
        for (int i = 0; i < sameThingList.Count; i++) {
            ThingObject oldThing = sameThingList[i];
            ThingObject replaceThing = newThing;
            if (i > 0) {
                replaceThing = newThing.Clone();
            }
            replaceList.Add(replaceThing);
            this.ReplaceThing(oldThing, replaceThing);
        }
        return replaceList;
    }

    public bool BatchReplaceThing(ThingObject oldThing, ThingObject newThing) {
        List<ThingObject> sameThingList = GetBatchReplaceThing(oldThing);

        // Same replacement as the list overload, without returning the new objects.
        for (int i = 0; i < sameThingList.Count; i++) {
            ThingObject tThing = sameThingList[i];
            ThingObject replaceThing = newThing;
            if (i > 0) {
                replaceThing = newThing.Clone();
            }
            this.ReplaceThing(tThing, replaceThing);
        }
        return true;
    }

    /// <summary>
    /// Recurses into normal groups and compares everything else by ThingId; returns whether any
    /// match was found in this subtree.
    /// </summary>
    private bool FindSameThings(ThingObject findThing, ThingObject findGroup, List<ThingObject> sameThingList) {
        bool hasSame = false;
        foreach (ThingObject gItem in findGroup.ChildThings) {
            if (gItem.IsNormalGroup) {
                if (FindSameThings(findThing, gItem, sameThingList)) {
                    hasSame = true;
                }
            } else {
                if (findThing.ThingId == gItem.ThingId) {
                    sameThingList.Add(gItem);
                    hasSame = true;
                }
            }
        }
        return hasSame;
    }
}
#endregion

#region 布置层级
public partial class WeddingManager : MonoBehaviour {

    public void SwitchAreaMode(bool isCaseMode) {
        SwitchWorkingArea(isCaseMode ? WeddingAreaType.Case : WeddingAreaType.Thing);
    }

    public void SwitchWorkingArea(WeddingAreaType areaType) {
        HBLog.Debug("-- switch area to " + areaType);
        // Any type other than Thing counts as case mode; the two root areas are toggled opposite
        // each other.
        m_IsCaseMode = (areaType != WeddingAreaType.Thing);
        m_ThingArea.Toggle(!m_IsCaseMode);
        m_CaseArea.Toggle(m_IsCaseMode);
        // Relies on the enum order: only types after Case are sub-areas of the case area.
        if (areaType > WeddingAreaType.Case) {
            m_CaseArea.SwitchWorkingArea(areaType);
        }
    }

    /// <summary>
    /// Thing and Case map to the root areas; every other type is looked up inside the case area.
    /// </summary>
    public WeddingArea GetArea(WeddingAreaType areaType) {
        if (areaType == WeddingAreaType.Thing) {
            return m_ThingArea;
        }
        if (areaType == WeddingAreaType.Case) {
            return m_CaseArea;
        }
        return m_CaseArea.GetArea(areaType);
    }

    public void SwitchCaseSeries(WeddingSeriesType seriesType) {
        m_CaseArea.SwitchCaseSeries(seriesType);
    }

    // 当前活跃的工作区被编辑了
    public void SetEdited() {
        // Thing mode marks the item; the Decorate area marks the hall layout; any other case area
        // marks the case.
        if (IsEditThingMode) {
            m_IsThingEdited = true;
        } else {
            if (WorkingArea.AreaType == WeddingAreaType.Decorate) {
                CloseRegionManager.Instance.hallLayout.SetEdited();
            } else {
                m_IsCaseEdited = true;
            }
        }
    }
}
#endregion

#region 效果预览
public partial class WeddingManager : MonoBehaviour {
    // 渲染区域效果图
    public bool RenderEffectImage() {
        // The roof is hidden for the render and shown again at the end.
        CreateRECamera();
        m_HallScene.ShowHallRoof(false);

        // Camera moves to the hall bounds centre but keeps its current height.
        m_RECameraPosition = m_HallBounds.center;
        m_RECameraPosition.y = m_RECamera.transform.position.y;
        m_RECamera.transform.position = m_RECameraPosition;

        // 计算相机方向（找到stage设备，相机方向于其垂直
        WeddingArea stageTruss = m_CaseArea.GetArea(WeddingAreaType.Stage, false);
        // Camera yaw is set perpendicular to the stage: a stage at 0° gives 90°, and one at 270°
        // gives 180°.
        float stageRotY = stageTruss.transform.rotation.eulerAngles.y;
        stageRotY = stageRotY < -10.0f ? stageRotY + 360.0f : stageRotY;
        if (stageRotY < 190) {
            m_RECameraRotYAngle = stageRotY + 90.0f;
        } else {
            m_RECameraRotYAngle = stageRotY - 90.0f;
        }
        // Pitch 90 looks straight down, and the Z component rolls the image by the computed yaw.
        Vector3 rot3D = new Vector3(90.0f, 0f, m_RECameraRotYAngle);
        m_RECamera.transform.rotation = Quaternion.Euler(rot3D);

        // 计算相机size（obj的bounds在相机方向的投影长度是1/2size）
        Vector3 charSize = m_HallBounds.size;
        charSize.y = 0f;
        // Hall footprint is rotated into camera space. A 40x30 hall at yaw 90 becomes (30,0,-40),
        // so the half size is max(40, 30/1.333)·0.5 = 20, then ceil + 2 margin = 22.
        charSize = Quaternion.Euler(0, rot3D.z, 0) * charSize;
        m_RECameraSize = Mathf.Max(Mathf.Abs(charSize.z), 
            Mathf.Abs(charSize.x) / this.RESceneMapAspect) * 0.5f;
        m_RECameraSize = Mathf.CeilToInt(m_RECameraSize) + 2.0f;
        m_RECamera.orthographicSize = m_RECameraSize;

        // 渲染效果图
        m_RECamera.enabled = true;
        if (m_RETargetTexture == null) {
            m_RETargetTexture = Resources.Load("Materials/RECaseMap", typeof(RenderTexture)) as RenderTexture;
        }
        m_RECamera.targetTexture = m_RETargetTexture;
        // Renders once by hand; the texture is detached afterwards and keeps the image for later
        // reading.
        m_RECamera.Render();
        m_RECamera.targetTexture = null;

        // 渲染完成关闭相机，纹理留待读取利用
        m_RECamera.enabled = false;

        m_HallScene.ShowHallRoof(true);
        return true;
    }

    // 计算成像区域内2d坐标对应的3d位置（cross by plane x-z）
    public Vector3 REPosition2dTo3d(Vector2 pos2d) {
        float mapAspect = this.RESceneMapAspect;  // in X:Z
        float camSize = m_RECameraSize;
        Vector3 camPos = m_RECameraPosition;

        Vector3 mapSize = new Vector3(camSize * mapAspect, 1.0f, camSize) * 2;
        Vector3 pos3d = Vector3.zero;
        // Each yaw quadrant swaps or negates axes to match the rolled image; the fourth branch
        // covers angles up to 45 and from 315.
        if (m_RECameraRotYAngle > 45.0 && m_RECameraRotYAngle < 135.0f) {
            pos3d.x = -pos2d.y * mapSize.z;
            pos3d.z = pos2d.x * mapSize.x;
        } else if (m_RECameraRotYAngle >= 135.0f && m_RECameraRotYAngle < 225.0f) {
            pos3d.x = -pos2d.x * mapSize.x;
            pos3d.z = -pos2d.y * mapSize.z;
        } else if (m_RECameraRotYAngle >= 225.0f && m_RECameraRotYAngle < 315.0f) {
            pos3d.x = pos2d.y * mapSize.z;
            pos3d.z = -pos2d.x * mapSize.x;
        } else {
            pos3d.x = pos2d.x * mapSize.x;
            pos3d.z = pos2d.y * mapSize.z;
        }
        pos3d += camPos;
        return pos3d;
    }

    // 计算成像区域内3d位置对应的2d坐标
    public Vector2 REPosition3dTo2d(Vector3 pos3d) {
        float mapAspect = this.RESceneMapAspect;
        float camSize = m_RECameraSize;
        Vector3 camPos = m_RECameraPosition;
        Vector3 mapSize = new Vector3(camSize * mapAspect, 1.0f, camSize) * 2;

        pos3d -= camPos;
        Vector2 pos2d = new Vector2(pos3d.x, pos3d.z);
        if (m_RECameraRotYAngle > 45.0 && m_RECameraRotYAngle < 135.0f) {
            pos2d.x = pos3d.z / mapSize.x;
            pos2d.y = - pos3d.x / mapSize.z;
        } else if (m_RECameraRotYAngle >= 135.0f && m_RECameraRotYAngle < 225.0f) {
            pos2d.x = - pos3d.x / mapSize.x;
            pos2d.y = - pos3d.z / mapSize.z;
        } else if (m_RECameraRotYAngle >= 225.0f && m_RECameraRotYAngle < 315.0f) {
            pos2d.x = - pos3d.z / mapSize.x;
            pos2d.y = pos3d.x / mapSize.z;
        } else {
            // normal mode x==>x and  y==>z
            pos2d.x = pos3d.x / mapSize.x;
            pos2d.y = pos3d.z / mapSize.z;
        }
        return pos2d;
    }

    // 2d相机的相机方向:向下（-z）的方向矢量，3d旋转角是2d方向与该方向的夹角
    public float RERotate2dTo3d(float rotAngle) {
        float camRot = m_RECameraRotYAngle;
        // Camera yaw 90 with a 2D angle of 30 gives -120.
        float tarRot = -(camRot + rotAngle);
        return tarRot;
    }

    // 3d旋转角是2d方向与-z方向的夹角
    public float RERotate3dTo2d(float rotAngle) {
        float camRot = m_RECameraRotYAngle;
        // Uses the same formula as RERotate2dTo3d.
        float tarRot = -(camRot + rotAngle);
        return tarRot;
    }

    // 将相机作为子物体
    private void CreateRECamera() {
        // Created only once, under the OtherPlay object made in Awake, and left disabled so it
        // draws only when RenderEffectImage calls Render.
        if (m_RECamera == null) {
            GameObject cameraGo = new GameObject("RECamera");
            cameraGo.transform.parent = GameObject.Find("OtherPlay").transform;
            m_RECamera = cameraGo.AddComponent<Camera>();
            m_RECamera.transform.localPosition = new Vector3(-10.0f, 10.0f, -8.0f);
            m_RECamera.transform.localRotation = Quaternion.Euler(90.0f, 0.0f, 90.0f);
            m_RECamera.clearFlags = CameraClearFlags.SolidColor;
            m_RECamera.orthographic = true;
            m_RECamera.nearClipPlane = 1.0f;
            m_RECamera.farClipPlane = 100.0f;
            // Index 1 targets the second display, keeping it off the main screen.
            m_RECamera.targetDisplay = 1;
            RenderTexture targetTexture = Resources.Load("Materials/RECaseMap", typeof(RenderTexture)) as RenderTexture;
            m_RECamera.targetTexture = targetTexture;
            m_RECamera.enabled = false;
        }
    }
}
#endregion

#region 布置场景相关
public partial class WeddingManager : MonoBehaviour {
    // 开关场景灯光
    public void SwitchLightOff(bool bLightOff, bool bPreviewMode = false) {
        // Scene lights switch first; the cookie light runs only when lights are off and the
        // animation is on. The truss timeline plays with lights off, the static flags follow, and
        // both areas are reset to the new lighting.
        m_IsLightOff = bLightOff;
        m_HallScene.SwitchLightOff(m_IsLightOff, bPreviewMode);
        m_HallScene.SwitchCookieLight(m_IsLightOff && m_IsLightAnim);
        m_CaseArea.PlayTrussLTimeline(bLightOff);
        LightProperty.enableLight = m_IsLightOff;
        ThingObject.isLightOff = m_IsLightOff;
        m_CaseArea.ForceResetWithLight();
        m_ThingArea.ForceResetWithLight();
    }

    public void SwitchCameraMode(bool isOrthographic) {
        // Top view hides the roof so the hall can be seen from above.
        m_IsCameraTopView = isOrthographic;
        WorkingArea.SwitchCameraMode(m_IsCameraTopView);
        m_HallScene.ShowHallRoof(!m_IsCameraTopView);
    }

    public void SetLightColor(Color color, bool bLightOn, bool bInhall) {
        m_HallScene.SetLightColor(color, bLightOn, bInhall);
    }

    public Color GetLightColor(bool bLightOn, bool bInhall) {
        return m_HallScene.GetLightColor(bLightOn, bInhall);
    }

    public void SetCookieLightColor(Color colorStart, Color colorEnd) {
        m_HallScene.SetCookieLightColor(colorStart, colorEnd);
    }

    public void SetCookieLightColor(Color color, bool bStart) {
        m_HallScene.SetCookieLightColor(color, bStart);
    }

    public Color GetCookieLightColor(bool bStart) {
        return m_HallScene.GetCookieLightColor(bStart);
    }

    public void SwitchLightAnim(bool bLightAnim) {
        // Stored even when lights are on; the cookie light starts only once lights go off.
        m_IsLightAnim = bLightAnim;
        m_HallScene.SwitchCookieLight(m_IsLightOff && m_IsLightAnim);
    }
}
#endregion

#region 生长动画
public partial class WeddingManager : MonoBehaviour {
    public bool HasPrintbox() {
        return m_HallScene.hasPrintbox;
    }
    public Vector3 PrintboxPosition() {
        return m_HallScene.printboxPosition;
    }

    public void SwitchCaseSeriesWithAni(WeddingSeriesType nextSeries, bool moveCamera) {
        m_nextSeries = nextSeries;
        ToMoveCameraClosestArea(moveCamera, nextSeries);
    }

    private void ToMoveCameraClosestArea(bool moveCamera, WeddingSeriesType nextSeries) {
        // The target area is chosen before the tween, and OnSeriesMoveCameraEnd uses it.
        m_growAniArea = m_CaseArea.FindClosestCameraArea(true, nextSeries);
        if (moveCamera) {
            AnchorObject toAnchor = m_growAniArea.cameraAnchor;
            Transform fromTrans = Camera.main.transform;
            float distance = Vector3.Distance(fromTrans.position, toAnchor.position);
            float angle = Quaternion.Angle(Quaternion.Euler(toAnchor.rotation), fromTrans.rotation);
            // Time scales at 0.8 s per 10 units or per 90°, taking the larger and clamping to
            // 0.1–0.8 s. At 5 units and 45° that is 0.4 s; at 20 units it clamps to 0.8 s.
            float distanceTime = distance * 0.8f / 10.0f;
            float angleTime = angle * 0.8f / 90.0f;
            float moveTime = Mathf.Clamp(Mathf.Max(distanceTime, angleTime), 0.1f, 0.8f);
            fromTrans.DOMove(toAnchor.position, moveTime);
            // Rotation lasts 0.1 s longer than the move, and its completion triggers the series
            // change.
            fromTrans.DORotate(toAnchor.rotation, moveTime + 0.1f).OnComplete(OnSeriesMoveCameraEnd);
        } else {
            OnSeriesMoveCameraEnd();
        }
    }

    // 相机移动完毕变更系列
    private void OnSeriesMoveCameraEnd() {
        WeddingSeriesType currenSeries = m_CaseArea.currentSeries;
        // Nothing happens when the series is unchanged. With grow things and an animator, the
        // switch waits for OnSeriesAniEvent; otherwise it happens immediately.
        if (currenSeries != m_nextSeries) {
            if (GrowThingManager.Instance.HasGrowThing && m_growAnimate != null) {
                // 播放灯光从0号方案到1号方案的过度动画
                m_growAnimate.OnSetAnimat(m_growAniArea, (int)currenSeries, (int)m_nextSeries);
            } else {
                m_CaseArea.SwitchCaseSeries(m_nextSeries);
            }
        }
    }

    private void OnSeriesAniEvent(int aniState, int nextSeries) {
        // Only the ToShow state switches the series.
        if (aniState == (int)CaseAniManageTime.AniState.ToShow) {
            m_CaseArea.SwitchCaseSeries((WeddingSeriesType)nextSeries);
        }
    }
}
#endregion

#region 检视
public partial class WeddingManager : MonoBehaviour {
    private void InitMovePath() {
        playerRoot = GameObject.FindGameObjectWithTag("Player");
        if (playerRoot) {
            // voice for move path
            Transform l_music = playerRoot.transform.parent.Find("LightOffMusic");
            if (l_music) {
                this.lightOffMusic = l_music.GetComponent<AudioSource>();
            }

            // move path manage
            m_MovePath = playerRoot.GetComponent<MovePath>();
            m_MovePath.InitMoveObject(playerRoot.transform);
            // Begin and end callbacks drive the state, UI and sound; the default path is set until
            // UpdateMovePath replaces it.
            m_MovePath.OnPlayBegin += OnMovePathBegin;
            m_MovePath.OnPlayEnd += OnMovePathEnd;
            m_MovePath.InitMovePath("diy_hotel_01", "diy_hotel_01");
        }
    }

    private void OnMovePathBegin() {
        Debug.Log("-- move path begin..");

        // hide walk UI and move player
        Camera cam = Camera.main;
        // Saves the camera's local pose, then puts the camera at eye height on the moving player.
        savePlayerPosition = cam.transform.localPosition;
        savePlayerRotate = cam.transform.localRotation;
        cam.transform.localPosition = new Vector3(0, 0.6f, 0);
        cam.transform.localRotation = Quaternion.identity;
        Transform walkRoot = GameObject.Find("Root").transform;
        // The walking UI under Root/Canvas is hidden during playback.
        walkRoot.Find("Canvas").gameObject.SetActive(false);

        // all data flag
        m_MovePathState = 2;
        PlayMusic(true);
    }

    private void OnMovePathEnd() {
        Debug.Log("-- move path end..");

        // show walk UI and reset player
        Camera cam = Camera.main;
        cam.transform.localPosition = savePlayerPosition;
        cam.transform.localRotation = savePlayerRotate;
        // The player is put back at its parent's origin and the walking UI is shown again.
        playerRoot.transform.localPosition = Vector3.zero;
        playerRoot.transform.localRotation = Quaternion.identity;
        Transform walkRoot = GameObject.Find("Root").transform;
        walkRoot.Find("Canvas").gameObject.SetActive(true);

        // all data flag
        m_MovePathState = 0;
        PlayMusic(false);
    }

    // 播放或停止
    public void MovePathToPlay(bool bPlay) {
        // State changes only when the path accepts the play or stop request; the callbacks then
        // set 2 or 0.
        if (m_MovePath && m_MovePath.PlayMovePath(bPlay)) {
            // playing before call OnMovePathBegin()
            if (bPlay) {
                m_MovePathState = 1;
                m_MovePathPlayTime = 0;
            } else {
                // stoped before call OnMovePathEnd()
                m_MovePathState = 3;
            }
        }
    }

    public bool IsMovePathPlaying() {
        return m_MovePath != null && m_MovePath.IsPlaying;
    }

    private void CheckMovePath() {
        // A mouse click stops playback at once; movement or mouse-look input stops it only after
        // the first 3 seconds.
        if (m_MovePathState == 2) {
            m_MovePathPlayTime += Time.deltaTime;
            if (Input.GetMouseButtonDown(0) || 
                (m_MovePathPlayTime > 3.0f && CheckPlayerMoving())) {
                MovePathToPlay(false);
            }
        }
    }

    private bool CheckPlayerMoving() {
        bool moving = false;
        float horizontal = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Horizontal");
        float vertical = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Vertical");
        float mouseX = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Mouse X");
        float mouseY = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Mouse Y");
        // Any of the four axes beyond 0.01 counts as moving.
        if ((Math.Abs(horizontal) > 0.01f || Math.Abs(vertical) > 0.01f) ||
            (Math.Abs(mouseX) > 0.01f || Math.Abs(mouseY) > 0.01f)) {
            moving = true;
        }
        return moving;
    }

    // 控制环境音播放
    private void PlayMusic(bool bPlay) {
        if (this.lightOffMusic != null) {
            // Checks isPlaying so repeated calls neither restart nor stop the sound twice.
            if (bPlay && !lightOffMusic.isPlaying) {
                lightOffMusic.Play();
            }
            if (!bPlay && lightOffMusic.isPlaying) {
                lightOffMusic.Stop();
            }
        }
    }
}
#endregion

#region 布置市场
public partial class WeddingManager : MonoBehaviour {
    // 提交服务器异常
    public void SubmitException() {
        // The uploader is reset before the debug submission coroutine starts.
        AsyncThingUpload.Instance.ForceReset();
        StartCoroutine(AsyncThingUpload.Instance.SubmitDebug());
    }
}
#endregion
