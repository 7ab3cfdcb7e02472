/*
 * Drives a loading panel while halls, cases and their things are loaded. The two-argument
 * ShowLoadingProgressPanel resets the widgets and clears the 2D and list state. It then goes
 * through UpdateProgress to one of three coroutines, chosen by the request type and
 * ShowHallManage.loadHallType. While isStartLoad is true, Update polls WeddingManager each frame
 * and copies hall or things progress into the slider and label. Each coroutine clears isStartLoad
 * after its loads and a one-second wait, restores lighting and UI, and hides the panel. A
 * thing-event listener, registered in Awake and removed in OnDestroy, passes create, undo and
 * delete events to the object list and selection code.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
/// <summary>
/// 加载进度条
/// </summary>
public class LoadingProgress : MonoBehaviour
{
    private Slider lodingProgress;//进度
    private Text progressValue;//进度值
    private Text showTipText;//进度文字提示
    /// <summary>
    /// Set only by the two-argument show overload and cleared by each load coroutine; it gates the
    /// polling in Update and the refresh flag passed on Create events.
    /// </summary>
    private bool isStartLoad;//是否启动下载场景
    private RequestDataItem requestDataItem;//下载数据
    /// <summary>
    /// One cached one-second delay shared by the three load coroutines before they clear
    /// isStartLoad.
    /// </summary>
    private WaitForSeconds waitForSeconds;//协程第三方
    /// <summary>
    /// Panel background; hiding it hides the bar while this component's GameObject stays active.
    /// </summary>
    private GameObject groundBack;

    private void Awake()
    {
        // The same name is passed to UnregisterThingEvent in OnDestroy, so registration and
        // removal match.
        ThingManager.RegisterThingEvent(OnThingEventHandler, "LoadingProgress");
    }

    void Start()
    {
        waitForSeconds = new WaitForSeconds(1);
    }

    private void Update()
    {
        // Polling needs both a running load and an existing WeddingManager. When hall and things
        // are both unfinished, the things check runs second and overwrites that frame's text and
        // value.
        if (isStartLoad && WeddingManager.Instance)
        {
            if (!WeddingManager.Instance.IsHallLoadDone())
            {
                showTipText.text = "加载宴会厅....";
                SetProgressValue(WeddingManager.Instance.GetHallLoadProgress());
            }
            if (!WeddingManager.Instance.IsThingsLoadDone())
            {
                showTipText.text = "加载婚礼素材....";
                SetProgressValue(WeddingManager.Instance.GetThingsLoadProgress());
            }
        }

    }

    /// <summary>
    /// 创建素材事件
    /// </summary>
    /// <param name="to"></param>
    /// <param name="parent"></param>
    /// <param name="type"></param>
    void OnThingEventHandler(ThingObject to, ThingObject parent, ThingEventType type)
    {
        if(type== ThingEventType.Create)
        {
            ShowObectListManage.CreateUIItemDependentThingObject(to, true, !isStartLoad, false);//创建对象后刷新显示，如果isStartLoad启动下载。不刷新有可能出现找不到相应的树节点
        }
        else if(type== ThingEventType.UndoCreate)
        {
            ShowObectListManage.CreateUIItemDependentThingObject(to, true, true, true);//撤销删除对象后刷新显示
        }else if(type== ThingEventType.Delete)
        {
            // Delete events are passed only to SelectThing; no list refresh is requested here.
            SelectThing.DeleteThingObj(to);
        }

    }

    /// <summary>
    /// 初始化下载进度条
    /// </summary>
    private void InitLodingProgressData()
    {
        // SetProgressValue and HideLoadingProgressPanel use these references, so one of the show
        // methods must run before them.
        groundBack = transform.Find("GroundBack").gameObject;
        progressValue = transform.Find("GroundBack/ProgressBackGrond/ShowText/LoadingRate").GetComponent<Text>();
        showTipText = transform.Find("GroundBack/ProgressBackGrond/ShowText/Name").GetComponent<Text>();
        lodingProgress = transform.Find("GroundBack/ProgressBackGrond/ShowSlider/Slider").GetComponent<Slider>();
        progressValue.text = "0%";
        lodingProgress.value = 0;
    }

    /// <summary>
    /// 显示加载进度条
    /// </summary>
    public void ShowLoadingProgressPanel()
    {
        // This overload leaves isStartLoad unchanged, so Update does not poll unless a load is
        // already running; callers can drive the bar through SetProgressValue.
        gameObject.SetActive(true);
        InitLodingProgressData();
        groundBack.SetActive(true);
    }

    public void ShowLoadingProgressPanel(RequestDataItem item, LoadProgressDataType type)
    {
        gameObject.SetActive(true);
        InitLodingProgressData();
        groundBack.SetActive(true);

        isStartLoad = true;
        requestDataItem = item;
        // In OnlyCase mode the 2D canvas and grid are kept; every other mode rebuilds them before
        // loading.
        if (ShowHallManage.loadHallType != LoadHallType.OnlyCase)
        {
            OperationControll.ClearCanvas();
            OperationControll.InitGridBack();//重新加载场景时 2D控制面板也需重新初始化
        }
            
        FindUIObject.ClearLoadObj();

        FindUIObject.topPanelManage.controllFuction.Show2DHallOr3DHall(ControllFuction.ScenenState.Case3D);//显示3D场景，（婚礼场景没下载前默认显示，下载后再重新设置状态）
        // StartCoroutine runs the chosen coroutine up to its first yield, so the next line runs
        // while loading is still in progress.
        UpdateProgress(requestDataItem, type);
        ShowObectListManage.ShowConnectHotelData();
    }

    /// <summary>
    /// 更新下载数据
    /// </summary>
    /// <param name="item"></param>
    /// <param name="type"></param>
    public void UpdateProgress(RequestDataItem item, LoadProgressDataType type)
    {
        // Pairs not listed below, such as LOAD_HALL with OnlyCase or LOAD_CASE with ChangeHall,
        // start no coroutine here.
        switch (type)
        {
            case LoadProgressDataType.LOAD_HALL:
                RDHallItem hallItem = item as RDHallItem;
                // A new case (CreatEmptyHall) also starts empty, then loads the hall.
                if (ShowHallManage.loadHallType == LoadHallType.CaseAndHall || ShowHallManage.loadHallType == LoadHallType.CreatEmptyHall) 
                {
                    StartCoroutine(OnLoadHall(hallItem));//同时加请案例和场景
                }
                else if (ShowHallManage.loadHallType == LoadHallType.ChangeHall)
                {
                    StartCoroutine(OnChangeHall(hallItem));//只切换宴会场景
                }
                break;
            case LoadProgressDataType.LOAD_CASE:
                RDCaseItem caseItem = item as RDCaseItem;
                if (ShowHallManage.loadHallType == LoadHallType.CaseAndHall) //同时加请案例和场景
                {
                    StartCoroutine(OnLoadCase(caseItem));
                }
                else if (ShowHallManage.loadHallType == LoadHallType.OnlyCase)//只加载案例
                {
                    StartCoroutine(OnLoadCase(caseItem, true));
                }
                break;
        }
        // The VR and roam buttons are shown on every call, whichever branch ran.
        FindUIObject.topPanelManage.controllFuction.vrButObj.SetActive(true);
        FindUIObject.topPanelManage.controllFuction.roamObj.SetActive(true);
    }


    /// <summary>
    /// 切换宴会场景
    /// </summary>
    /// <param name="rDHallItem"></param>
    /// <returns></returns>
    IEnumerator OnChangeHall(RDHallItem rDHallItem)
    {
        // Only the hall is swapped: unlike OnLoadHall there is no NewCase call and no table clone
        // nodes are rebuilt.
        FindUIObject.leftPanelFuction.ClearBushState();//清除布景状态
        yield return WeddingManager.Instance.SwitchHall(rDHallItem);//加载宴会场景
        yield return null;
        yield return waitForSeconds;//延时一秒
        // Cleared only after the one-second wait, so Update keeps writing progress until then.
        isStartLoad = false;
        FindUIObject.Show3DSceneUIPlane(ControllFuction.ScenenState.Case3D, rDHallItem.painting_file);
        // IsLightOff true passes 1 to the day/night handler, otherwise 0.
        if (WeddingManager.Instance.IsLightOff)//是否白昼切换
        {
            FindUIObject.topPanelManage.controllFuction.OnChangeDayNightEvent(1);
        }
        else
        {
            FindUIObject.topPanelManage.controllFuction.OnChangeDayNightEvent(0);
        }
        ShowObectListManage.SetEnvironProperty();
        FindUIObject.showHallManage.HidePlane();
        // Unloading and collection run in the same frame, before the panel is hidden.
        Resources.UnloadUnusedAssets();//卸载无用资源
        System.GC.Collect();//垃圾回收
        OperationControll.Focus2DDrawCenter();//初始化2D绘制中心点
        HideLoadingProgressPanel();
        HallCaseAniManage.Instance.PlayCaseHallAni(FindUIObject.animateTime,FindUIObject.hallAniManage);
        // The id is read back from WeddingManager after loading, not taken from rDHallItem.
        FindUIObject.currHallId = WeddingManager.Instance.EditHallId;
    }

    /// <summary>
    /// 加载宴会场景
    /// </summary>
    /// <param name="rDHallItem"></param>
    /// <returns></returns>
    IEnumerator OnLoadHall(RDHallItem rDHallItem)
    {
        // Used for CaseAndHall and CreatEmptyHall: NewCase runs before LoadHall, so the hall is
        // loaded into an empty case.
        FindUIObject.leftPanelFuction.ClearBushState();//清除布景状态
        FindUIObject.topMiddlePanelManage.OnShowEditorScenePlatform();//是否展示二号场景
        ShowObectListManage.DestroyALLThingUIOfPaltformNode();//清除二号场景的对象
        yield return WeddingManager.Instance.NewCase();
        yield return WeddingManager.Instance.LoadHall(rDHallItem);//加载宴会场景
        yield return null;
        FindUIObject.Show3DSceneUIPlane(ControllFuction.ScenenState.Case3D, rDHallItem.painting_file);
        // Clone nodes are created right after the hall loads, before the one-second wait.
        ShowObectListManage.CreateMainAndGusetTableCloneNode();//创建主台和桌台克隆节点
        yield return waitForSeconds;//延时一秒
        isStartLoad = false;
        FindUIObject.isShowCaseHallCloseBut = true;//是否显示布景切换按钮
        if (WeddingManager.Instance.IsLightOff)//是否白昼切换
        {
            FindUIObject.topPanelManage.controllFuction.OnChangeDayNightEvent(1);
        }
        else
        {
            FindUIObject.topPanelManage.controllFuction.OnChangeDayNightEvent(0);
        }
        ShowObectListManage.SetEnvironProperty();
        FindUIObject.topPanelManage.SetCaseOrThingName();//设置显示桌号信息
        FindUIObject.showHallManage.HidePlane();
        Resources.UnloadUnusedAssets();//卸载无用资源
        System.GC.Collect();//垃圾回收
        OperationControll.Focus2DDrawCenter();//初始化2D绘制中心点
        HideLoadingProgressPanel();
        HallCaseAniManage.Instance.PlayCaseHallAni(FindUIObject.animateTime, FindUIObject.hallAniManage);
        FindUIObject.currHallId = WeddingManager.Instance.EditHallId;
    }

    /// <summary>
    /// 加载婚礼
    /// </summary>
    /// <param name="rDCaseItem"></param>
    /// <param name="bSwitchCase"></param>
    /// <returns></returns>
    IEnumerator OnLoadCase(RDCaseItem rDCaseItem, bool bSwitchCase = false)
    {
        // bSwitchCase true (OnlyCase mode) uses SwitchCase; otherwise LoadCaseHall loads the
        // case's hall too. Things are loaded afterwards on both paths.
        FindUIObject.leftPanelFuction.ClearBushState();
        FindUIObject.topMiddlePanelManage.OnShowEditorScenePlatform();//是否展示二号场景
        ShowObectListManage.DestroyALLThingUIOfPaltformNode();//清除二号场景的对象

        if (bSwitchCase)//是否直接切换布景
        {
            yield return WeddingManager.Instance.SwitchCase(rDCaseItem, false);
        }
        else
        {
            yield return WeddingManager.Instance.LoadCaseHall(rDCaseItem);//加载案例的宴会场景
        }
        yield return null;

        // When the case has no hallItem, the 3D scene UI plane is not refreshed.
        if (rDCaseItem.hallItem != null)
            FindUIObject.Show3DSceneUIPlane(ControllFuction.ScenenState.Case3D, rDCaseItem.hallItem.painting_file);

        if (WeddingManager.Instance.IsLightOff)//灯光
        {
            FindUIObject.topPanelManage.controllFuction.OnChangeDayNightEvent(1);
        }
        else
        {
            FindUIObject.topPanelManage.controllFuction.OnChangeDayNightEvent(0);
        }

        FindUIObject.casePanelManage.HidePlane();//隐藏下载平面

        ShowObectListManage.CreateMainAndGusetTableCloneNode();//创建主台和桌台克隆节点
        // Things load only after the clone nodes exist; during this yield Update shows the things
        // progress.
        yield return WeddingManager.Instance.LoadCaseThings(rDCaseItem);//加载婚礼素材
        yield return null;
        FindUIObject.vrGamePlayer.InitGameplay(rDCaseItem);//初始化VR数据
        FindUIObject.isShowCaseHallCloseBut = true;//是否展示布景切换按钮
        BottomMiddlePanelManage.GetIconShowState();//婚礼铺设状态按钮
        ShowObectListManage.SetEnvironProperty();//初始化场景属性
        FindUIObject.topPanelManage.SetCaseOrThingName();//设置显示桌号信息
        SelectThing.HideAllSelectState();//取消所有场景写包括人的选中状态
        yield return waitForSeconds;//延时一秒
        isStartLoad = false;
        Resources.UnloadUnusedAssets();//卸载无用资源
        System.GC.Collect();//垃圾回收
        OperationControll.Focus2DDrawCenter();//初始化2D绘制中心点
        HideLoadingProgressPanel();
        // Unlike the hall coroutines, this one also records the case id and plays no hall
        // animation.
        FindUIObject.currCaseId = WeddingManager.Instance.EditCaseId;
        FindUIObject.currHallId = WeddingManager.Instance.EditHallId;
    }

    /// <summary>
    /// 设置条数值
    /// </summary>
    /// <param name="value"></param>
    public void SetProgressValue(float value)
    {
        lodingProgress.value = value;
        // value is expected in 0..1 and the label truncates: 0.456 gives (int)45.6, shown as 45%.
        progressValue.text = (int)(value * 100) + "%";
    }

    /// <summary>
    /// 隐藏进度条
    /// </summary>
    public void HideLoadingProgressPanel()
    {
        // Only the background is hidden; the component stays active, so Update and the thing-event
        // listener keep running.
        groundBack.SetActive(false);
        lodingProgress.value = 0;
        progressValue.text = "0%";
    }

    private void OnDestroy()
    {
        ThingManager.UnregisterThingEvent(OnThingEventHandler, "LoadingProgress");
        waitForSeconds = null;
    }

}
