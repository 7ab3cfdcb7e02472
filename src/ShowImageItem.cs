/*
 * Drives one tile in the material grid. The tile binds to an RDThingItem, shows download progress
 * and a hover mask, and toggles the favorite flag through AsyncThingUpload. A click either starts
 * a download or loads the thing into the scene. InitStatData must run after thingItem is assigned
 * and before any pointer event, because it caches the child components every other method uses.
 * Loading goes through SetCreateObjectTransformAndState, which places the thing before the camera
 * and then replaces the current replace target or picks the thing up, sharing state through the
 * static SelectThing and WeddingManager.Instance.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
/// <summary>
/// 展示图片的元素
/// </summary>
public class ShowImageItem : MonoBehaviour,  IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
{
    /// <summary>
    /// Set by the owning list before InitStatData runs. InitStatData and the click handlers read it
    /// without a null check, while Update skips its work when it is null.
    /// </summary>
    [HideInInspector]
    public RDThingItem thingItem;
    private Image sourceImage;
    private GameObject maskObject;
    private Text maskText;
    private GameObject loadSuccessObj;
    private Text ImageName;
    private Slider progressSlider;
    /// <summary>
    /// Mask captions for the tile states. OnPointerEnter compares maskText against lodingComplete,
    /// so that text must stay distinct from the others.
    /// </summary>
    private const string clickLoadText = "点击下载";
    private const string clickUseText = "点击应用";
    private const string clickLoding = "正在下载中";
    private const string lodingComplete = "下载完成，点击应用";
    public Sprite clickLoadSprite;//下载素材
    public Sprite clickUseSprite;//应用素材

    private Image maskShowImage;
    public Color normalColor = new Color(216f / 255f, 216f / 255f, 216/255f, 1);
    public Color heightColor = new Color(129f / 255f, 214f / 255f, 96f / 255f, 1);
    private Image showImage;
    private Button collectBtn;
    private Image collectBtnImage;
    public Sprite collectSprite;//已收藏方案图片
    public Sprite disCollectSprite;//未收藏方案图片
    /// <summary>
    /// Favorite state of the tile. Progressing makes OnCollectClick ignore clicks until
    /// CollectThingData sets Collect or CancelCollect again.
    /// </summary>
    private CollectState isCoLlect = CollectState.CancelCollect;

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Looks up every child by a fixed path under the prefab and hides the progress bar, success
    /// marker and mask. isFavorite only takes effect for the SOURCE, GROUP and COLLECTSOURCE
    /// classify types; for any other type the favorite button is hidden.
    /// </summary>
    public void InitStatData(bool isFavorite)
    {
        showImage = transform.Find("Mask/ShowImage").GetComponent<Image>();
        showImage.color = normalColor;
        sourceImage = transform.Find("Mask/ShowImage/SourceItem").GetComponent<Image>();
        maskObject = transform.Find("Mask/ShowImage/MaskImage").gameObject;
        maskText = maskObject.transform.Find("text").GetComponent<Text>();
        maskShowImage = maskObject.transform.Find("Image").GetComponent<Image>();

        loadSuccessObj = transform.Find("Mask/LoadingBack/LoadSuccess").gameObject;
        ImageName = transform.Find("TextShow/Name").GetComponent<Text>();

        progressSlider = transform.Find("Mask/LoadingBack/Slider").GetComponent<Slider>();

        progressSlider.gameObject.SetActive(false);
        loadSuccessObj.SetActive(false);
        maskObject.SetActive(false);

        collectBtn = transform.Find("Mask/ShowImage/CollectButton").GetComponent<Button>();
        collectBtnImage = collectBtn.GetComponent<Image>();
        collectBtn.onClick.AddListener(OnCollectClick);
        if (LeftPanelFuctionManage.classifyType == ClassifyType.SOURCE ||
            LeftPanelFuctionManage.classifyType == ClassifyType.GROUP ||
            LeftPanelFuctionManage.classifyType == ClassifyType.COLLECTSOURCE)
        {
            collectBtn.gameObject.SetActive(true);
            SetCollectState(isFavorite ? CollectState.Collect : CollectState.CancelCollect);

        }
        else
        {
            collectBtn.gameObject.SetActive(false);
        }



        
        // A thing already downloaded starts in its apply state with its name shown; every other
        // download state gets the download caption and sprite.
        if (thingItem.downstate == RDThingState.HasDown)
        {
            maskText.text = clickUseText;
            maskShowImage.sprite = clickUseSprite;
            loadSuccessObj.SetActive(true);
            ImageName.text = thingItem.name;
        }
        else
        {
            maskText.text = clickLoadText;
            maskShowImage.sprite = clickLoadSprite;
        }

    }

    // Update is called once per frame
    void Update()
    {
        // Polling runs only while the item is Downloading. A true return from UpdateThing keeps
        // the progress view. False switches the tile to the completion caption, apply sprite and
        // item name.
        if (thingItem != null && thingItem.downstate == RDThingState.Downloading)
        {
            if (ThingDownload.UpdateThing(thingItem))
            {
                progressSlider.value = thingItem.downprogress;
                maskObject.SetActive(true);
                maskText.text = clickLoding;
            }
            else
            {
                progressSlider.gameObject.SetActive(false);
                loadSuccessObj.SetActive(true);
                maskText.text = lodingComplete;
                maskShowImage.sprite = clickUseSprite;
                ImageName.text = thingItem.name;
            }
        }
    }

    private void OnDestroy()
    {
        // Unity's bool check on the button is false when InitStatData never ran or the button is
        // already destroyed, so no listener removal is attempted then.
        if (collectBtn)
        {
            collectBtn.onClick.RemoveListener(OnCollectClick);
        }
        
    }

    /// <summary>
    /// 获取展示图片
    /// </summary>
    /// <returns></returns>
    public Image GetSourceImage()
    {
        return sourceImage;
    }

    /// <summary>
    /// 设置展示图片的名称
    /// </summary>
    /// <param name="name"></param>
    public void SetImageItemName(string name)
    {
        ImageName.text = name;
    }

    /// <summary>
    /// The icon flips to the requested state before the request finishes, and the state becomes
    /// Progressing so repeated clicks do nothing. The old state is passed by value, so the
    /// coroutine still knows the direction. For example, from Collect the icon shows
    /// disCollectSprite and success then sets CancelCollect.
    /// </summary>
    public void OnCollectClick()
    {
        if (isCoLlect == CollectState.Collect)
        {
            StartCoroutine(CollectThingData(isCoLlect));
            isCoLlect = CollectState.Progressing;
            collectBtnImage.sprite = disCollectSprite;
        }
        else if (isCoLlect == CollectState.CancelCollect)
        {
            StartCoroutine(CollectThingData(isCoLlect));
            isCoLlect = CollectState.Progressing;
            collectBtnImage.sprite = collectSprite;
        }
    }

    /// <summary>
    /// Calls FavoriteThing with the item's id for both directions; collectState only decides how a
    /// success is applied. The bubble tip shows GetErrorInfo after success and failure alike.
    /// Without an uploader it logs, waits one frame and restores the previous state so the button
    /// does not stay in Progressing.
    /// </summary>
    IEnumerator CollectThingData(CollectState collectState)
    {
        if (AsyncThingUpload.Instance != null)
        {
            yield return AsyncThingUpload.Instance.FavoriteThing(thingItem.id);
            // On success the state is toggled; after a failure the previous state and icon return.
            if (AsyncThingUpload.Instance.IsDone() && !AsyncThingUpload.Instance.IsFailed())
            {
                if (collectState == CollectState.Collect)
                {
                    isCoLlect = CollectState.CancelCollect;
                    thingItem.is_favorite = false;
                }
                else if (collectState == CollectState.CancelCollect)
                {
                    isCoLlect = CollectState.Collect;
                    thingItem.is_favorite = true;
                }
            }
            else
            {
                SetCollectState(collectState);
            }
            FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState(AsyncThingUpload.Instance.GetErrorInfo());
        }
        else
        {
            HBLog.Error("AsyncThingUpload.Instance is null.", null);
            yield return null;
            SetCollectState(collectState);
        }
    }

    /// <summary>
    /// Sets state and icon together. Any state other than Collect, including Progressing, shows
    /// disCollectSprite.
    /// </summary>
    private void SetCollectState(CollectState collectState)
    {
        isCoLlect = collectState;
        collectBtnImage.sprite = collectState == CollectState.Collect ? collectSprite : disCollectSprite;
    }

    /// <summary>
    /// 鼠标点击
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData)
    {
        //包含下载只有的都要加载。

        if (ThingDownload.DownloadThing(thingItem))
        {
            // A true return from DownloadThing is taken as a started download: the success marker
            // is hidden and the progress bar shown, which Update then drives.
            loadSuccessObj.SetActive(false);
            maskText.text = clickLoding;
            progressSlider.gameObject.SetActive(true);
        }
        else
        {
            //加载素材
            if (!WeddingManager.Instance)
            {
                // Every loading path below needs WeddingManager.Instance, so the click stops here
                // when it is missing.
                HBLog.Error("wedding data don't inlitization.", null);
                return;
            }
            
            //在宴会厅中无法摆放婚礼素材和灯光部分.
            if (WeddingManager.Instance.WorkingArea.AreaType == WeddingAreaType.Hall &&
                SelectThing.replaceThingObj == null)
            {
                // In the hall area a click only gets past this point when
                // SelectThing.replaceThingObj is set.
                FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("宴会厅中不能摆放婚礼素材和灯光，请到婚礼方案区域摆放");
                return;
            }

            // In brush mode the thing is loaded only outside edit-thing mode and handed to the
            // brush tool. Both branches return, so the normal placement below never runs.
            if (SelectThing.pickUPType == PickUPType.ThingBrush)
            {
                //先取消其他物体的提起操作。
                SelectThing.HideAllSelectState();
                if (!WeddingManager.Instance.IsEditThingMode)
                {
                    ThingObject thingObject =WeddingManager.Instance.LoadThing(thingItem, false);
                    FindUIObject.toolBrushThing.OpenBrushLoadThing(thingObject);
                }
                else
                {
                    FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("请选择婚礼方案后，再使用描画工具");
                    return;
                }

                return;
            }

            

            //先取消其他物体的提起操作。
            SelectThing.HideAllSelectState();
            if (WeddingManager.Instance.IsEditThingMode)
            {
                if (eventData.button == PointerEventData.InputButton.Left)
                {
                    // When the editor holds an original thing, or the item is raw, the platform is
                    // cleared and the item loaded. A save prompt comes first when NeedSaveThing is
                    // true.
                    if (SelectThing.IsHaveOringThingInEditorThing())
                    {
                        if (WeddingManager.Instance.NeedSaveThing())
                        {
                            TipNeedSaveOriginalThing();
                        }
                        else
                        {
                            ClearThingAndLoadThing();
                        }
                    }
                    else
                    //编辑器可以随意编辑内部包括组合。
                    if (thingItem.type == RDThingType.ThingRaw)
                    {
                        if (WeddingManager.Instance.NeedSaveThing())
                        {
                            TipNeedSaveSourceThing();
                        }
                        else
                        {
                            ClearThingAndLoadThing();
                        }
                    }
                    else
                    {
                        // Other item types are loaded next to what is on the platform, which is
                        // cleared only while rightEditorThingObj is set.
                        if (LeftPanelFuctionManage.rightEditorThingObj!=null)//如果是编辑展示环节，则拖出物体的时候直接替换了
                        {
                            ShowObectListManage.DestoryObjectThingPlatform();
                        }
                        ThingObject thingObject = WeddingManager.Instance.LoadThing(thingItem, false);
                        SetCreateObjectTransformAndState(thingObject);
                    }
                }
                else if (eventData.button == PointerEventData.InputButton.Right)
                {

                    if (thingItem.type == RDThingType.ThingSimple || thingItem.type == RDThingType.ThingGroup)
                    {
                        // Only the first menu entry gets an action; the second entry is passed
                        // null.
                        UnityEngine.Events.UnityAction editorAction = EditorThing;
                        FindUIObject.mouseRightMenu.ShowMenuPanel(editorAction, "编辑", null, "粘贴");
                    }
                }

            }
            else
            {
                // Outside edit mode the thing is loaded first so its own area can be checked. When
                // either the working area or that area is Decorate, it is moved to hall layer 5
                // before placement.
                ThingObject tempThing = WeddingManager.Instance.LoadThing(thingItem, false);
                if (WeddingManager.Instance.WorkingArea.AreaType == WeddingAreaType.Decorate || WeddingAreaCase.GetThingArea(tempThing).AreaType == WeddingAreaType.Decorate)
                {
                    if (tempThing != null)
                    {
                        tempThing.SetHallLayer(5, true, true);
                    }


                }
                SetCreateObjectTransformAndState(tempThing);
            }
        }
    }

    /// <summary>
    /// 显示或隐藏灯光图标
    /// </summary>
    /// <param name="value"></param>
    public void ShowOrHideChildLightIcon(Transform trans,bool value)
    {
        // Walks the whole subtree depth first, so every descendant named LightIcon is switched at
        // any depth, including ones nested under another LightIcon.
        for (int i = 0; i < trans.childCount;i++)
        {
            if (trans.GetChild(i).name == "LightIcon")
            {
                trans.GetChild(i).gameObject.SetActive(value);
            }
            ShowOrHideChildLightIcon(trans.GetChild(i), value);
        }
    }

    /// <summary>
    /// 生成物体后的变换
    /// </summary>
    /// <param name="go"></param>
    void SetCreateObjectTransformAndState(ThingObject go)
    {
        
        // Puts the thing two units along the main camera's forward axis; for example, a camera at
        // (0, 1, 0) facing (0, 0, 1) gives (0, 1, 2). Light icons follow the global toggle.
        if (go != null && go.gameOjbect != null)
        {
            go.gameOjbect.transform.position = Camera.main.transform.position + Camera.main.transform.forward * 2;
            //如果灯光图标显示开关是打开的话，则摄入菜单选中的物体也能显示灯光图标
            if (BottomMiddlePanelManage.IsShowLightIcon())
            {
                ShowOrHideChildLightIcon(go.gameOjbect.transform, true);
            }
            else
            {
                ShowOrHideChildLightIcon(go.gameOjbect.transform, false);
            }

            // Both paths below read SceneObjectRecordUIItem, so it is added here when absent.
            if (!go.gameOjbect.GetComponent<SceneObjectRecordUIItem>())
            {
                go.gameOjbect.AddComponent<SceneObjectRecordUIItem>();
            }

            // With a replace target outside edit mode, the new thing takes the target's place.
            // Otherwise it is marked Landing and picked up so the user can position it.
            if (IsReplaceThingObj())
            {
                ReplaceThingObjInCase(go);
            }
            else
            {
                go.gameOjbect.GetComponent<SceneObjectRecordUIItem>().objectState = ObjectState.Landing;
                SelectThing.pickUPType = PickUPType.PickUping;
                CeateUICombineToThingObj(go, false);
                SelectThing.SimpleObjectSelectEffect(go, true);
            }
        }
    }

    /// <summary>
    /// True only outside edit-thing mode and only while a replace target is set.
    /// </summary>
    private bool IsReplaceThingObj()
    {
        //只有方案区域中对物体进行替换操作
        if (!WeddingManager.Instance.IsEditThingMode && SelectThing.replaceThingObj != null)
        {
            return true;
        }
        return false;

    }

    /// <summary>
    /// Collects the object-list UI items of the things being replaced, swaps the things through
    /// WeddingManager, then rebinds those UI items to the results by index.
    /// </summary>
    private void ReplaceThingObjInCase(ThingObject thingObject)
    {
        if (!WeddingManager.Instance.IsEditThingMode && SelectThing.replaceThingObj != null)
        {
            //更换素材对象
           List<ThingObject> replaceList=new List<ThingObject>();
            //更换ui对象列表
            List<ObjectListItem> replaceObjectListItem=new List<ObjectListItem>();
            
            
            
            //如果是同类替换，则找找同类物体做替换操作
            List<ThingObject> batchReplaceThing=null;
            // Batch mode gathers every thing GetBatchReplaceThing returns. Things without a
            // SceneObjectRecordUIItem add no UI item.
            if (SelectThing.isBatchReplace)
            {
                //同类替换开始
                batchReplaceThing = WeddingManager.Instance.GetBatchReplaceThing(SelectThing.replaceThingObj);
                foreach (var VARIABLE in batchReplaceThing)
                {
                    var tempItem= VARIABLE.gameOjbect.GetComponent<SceneObjectRecordUIItem>();
                    if (tempItem!=null)//将其进行收集
                    {
                        replaceObjectListItem.Add(tempItem.objectListItem);
                    }
                }
            }
            else
            {
                //单个物体替换
                SceneObjectRecordUIItem tempItem= SelectThing.replaceThingObj.gameOjbect.GetComponent<SceneObjectRecordUIItem>();
                if (tempItem!=null)
                {
                    replaceObjectListItem.Add(tempItem.objectListItem);
                }
            }
            
            
            SceneObjectRecordUIItem sceneObject = thingObject.gameOjbect.GetComponent<SceneObjectRecordUIItem>();
            // The new thing is set on the ground and pick-up cleared, since a replacement is
            // placed at once rather than carried.
            sceneObject.objectState = ObjectState.LandGround;
            SelectThing.pickUPType = PickUPType.NoPickUp;

            if (SelectThing.isBatchReplace)
            {
                replaceList = WeddingManager.Instance.BatchReplaceThing(batchReplaceThing, thingObject);
            }
            else
            {
                //替换方法本身包含利用lastThing信息注册事件
                WeddingManager.Instance.ReplaceThing(SelectThing.replaceThingObj, thingObject);
                replaceList.Add(thingObject);    //更换素材只有一个
            }
            // Pairs the i-th UI item with the i-th resulting thing, so replaceList must hold at
            // least as many entries as replaceObjectListItem. The first pair moves the new thing's
            // own list item to the old item's parent and position and destroys the old item. Later
            // pairs rebind the existing UI item to the new thing.
            for (int i=0;i<replaceObjectListItem.Count;i++)
            {
                var tempListItem = replaceObjectListItem[i];
                var tempThing = replaceList[i];
                
                if (i == 0)
                {
                    sceneObject = tempThing.gameOjbect.GetComponent<SceneObjectRecordUIItem>();
                    sceneObject.objectListItem.transform.SetParent(tempListItem.transform.parent);
                    sceneObject.objectListItem.transform.position = tempListItem.transform.position;
                    GameObject.DestroyImmediate(tempListItem.gameObject);
                }
                else
                {
                    ShowObectListManage.BingingThingToObjectListItem(tempListItem,tempThing);
                    
                }
                //修改ui对象的图标效果
                ShowObectListManage.SetRootNodeThingUIItemPos(tempThing, true);
            }
            
            // Finishes by selecting the new thing, clearing the replace target and returning the
            // axis gizmo to position mode.
            SelectThing.ActiveSelectObjectState(thingObject);
            SelectThing.CancleReplaceThing(null);              //替换操作完成取消替换标识
            FindUIObject.axisTrans.GetComponent<CoordAxisControl>().coordTypeValue = CoordTypeValue.Positon;
            
        }
    }
    /// <summary>
    /// 创建ui组合对象
    /// </summary>
    /// <param name="thingObject"></param>
    /// <param name="isOpenCollider">是否打开子物体的碰撞盒</param>
    void CeateUICombineToThingObj(ThingObject thingObject,bool isOpenCollider)
    {
        // When the component is present, it switches the children's colliders according to
        // isOpenCollider; the landing path passes false. The displayed name and axis mode are
        // refreshed either way.
        SceneObjectRecordUIItem tempSceneObjectRecordUIItem = thingObject.gameObject.GetComponent<SceneObjectRecordUIItem>();
        if (tempSceneObjectRecordUIItem)
        {
            tempSceneObjectRecordUIItem.OpenAllChildCollider(thingObject,isOpenCollider);
            
        }
        FindUIObject.topPanelManage.SetCaseOrThingName();
        FindUIObject.axisTrans.GetComponent<CoordAxisControl>().coordTypeValue = CoordTypeValue.Positon;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        maskObject.SetActive(true);
        // The completion caption lasts only until the first hover; after that the tile shows the
        // plain apply caption.
        if (maskText.text == lodingComplete)
        {
            maskText.text = clickUseText;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        maskObject.SetActive(false);

        // An exit event can arrive while the cursor is still inside the tile's rectangle, for
        // example over UI drawn above it. The right-click menu is hidden only once the cursor has
        // really left.
        if (!RectTransformUtility.RectangleContainsScreenPoint(transform.GetComponent<RectTransform>(), Input.mousePosition))
        {
            FindUIObject.mouseRightMenu.HideMenuPanel();
        }
    }


    /// <summary>
    /// 清除物体并且加载新物体。
    /// </summary>
    public void ClearThingAndLoadThing()
    {
        // Removes what the edit platform holds before loading, so the new thing replaces it.
        ShowObectListManage.DestoryObjectThingPlatform();
        ThingObject thingObject = WeddingManager.Instance.LoadThing(thingItem, false);
        SetCreateObjectTransformAndState(thingObject);


    }

    /// <summary>
    /// 编辑物体
    /// </summary>
    void EditorThing()
    {

        // Loads with the flag set to true and records the result as rightEditorThingObj, which a
        // later left click on a non-raw item checks. The context menu is hidden in both branches.
        if (SelectThing.IsHaveOringThingInEditorThing() && WeddingManager.Instance.NeedSaveThing())//如果有未保存的组合物体，则先提示保存。
        {
            TipNeedSaveOriginalThing();
        }
        else
        {
            ShowObectListManage.DestoryObjectThingPlatform();
            ThingObject tempThing = WeddingManager.Instance.LoadThing(thingItem,true);
            SetCreateObjectTransformAndState(tempThing);
             LeftPanelFuctionManage.rightEditorThingObj = tempThing;
        }
       


        FindUIObject.mouseRightMenu.HideMenuPanel();

    }

    void TipNeedSaveOriginalThing()
    {

        UnityEngine.Events.UnityAction confirmAction = LeftPanelFuctionManage.TipSaveThing;
        UnityEngine.Events.UnityAction canelAction = GiveUpThingSave;
        // Yes runs LeftPanelFuctionManage.TipSaveThing; no runs GiveUpThingSave, which discards
        // the edit and loads this item.
        FindUIObject.messageTipShow.ShowButnAndAddEvent(confirmAction, true, canelAction, 460, 200);
        FindUIObject.messageTipShow.SetShowLable("当前原始素材未保存，是否保存", "是", "否", "提示");

    }

    void TipNeedSaveSourceThing()
    {
        // The prompt appears only when CanSaveThing is true; otherwise the current thing is
        // replaced without asking.
        if (WeddingManager.Instance.CanSaveThing())
        {
            UnityEngine.Events.UnityAction confirmAction = LeftPanelFuctionManage.TipSaveThing;
            UnityEngine.Events.UnityAction canelAction = GiveUpThingSave;
            FindUIObject.messageTipShow.ShowButnAndAddEvent(confirmAction, true, canelAction, 460, 200);
            FindUIObject.messageTipShow.SetShowLable("当前婚礼素材未保存，是否保存", "是", "否", "提示");
        }
        else
        {
            ClearThingAndLoadThing();
        }
        


    }

    private void GiveUpThingSave()
    {
        // Cancel path of both save prompts: replaces the current edit with this item, then closes
        // the dialog.
        ClearThingAndLoadThing();
        FindUIObject.messageTipShow.HidePanel();
    }

}
