/*
 * Builds and runs one drop-down menu of a top menu bar. LoadDropItemUI is called once per entry:
 * each call instantiates an item or separator prefab under the BackGround child, grows the panel
 * to fit, and binds the item's button to a handler chosen by the item's name. The handlers check
 * the isListen flag, close open side panels, and either act right away or first show a save prompt
 * through FindUIObject.messageTipShow. The prompt is given a continuation to run if the user
 * declines to save. The public static lowercase entry points (openCase, createCase, changeHall,
 * changCase) can also be called without a menu instance.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using FenvoVan;

/// <summary>
/// Must sit directly under a GameObject that has a MainMenuItem. InitData reads that component from
/// the parent, and its name is the key into TopFuctionPanelManage.dicAllMenuItem.
/// </summary>
public class DropItemList : MonoBehaviour , IPointerEnterHandler
{
    public static readonly float fontExtraWidth = 20f;

    private MainMenuItem mainMenuItem;
    private Transform backTrans;

    /// <summary>
    /// Child name that marks a separator. LoadDropItemUI builds a separator instead of a button for
    /// this name, and GetLineCount counts children by it. An entry can therefore never be a
    /// clickable item called "Line".
    /// </summary>
    private string lineName = "Line";

    private RectTransform rectTransform;
    /// <summary>
    /// Panel width recorded at the end of each LoadDropItemUI call; GetCompleteLoadTotalHeight
    /// returns it.
    /// </summary>
    private float totalWidth;
    /// <summary>
    /// The -1 sentinel means "not measured yet". InitData replaces both heights with prefab heights
    /// on the first call.
    /// </summary>
    private float lineHeight = -1f;
    private float itemHeight = -1f;

    /// <summary>
    /// Gate checked by every click handler and by HideListPanel. It stays false until the first
    /// AddButtonClickEvent call, so clicks before any item is bound do nothing and the list does
    /// not hide.
    /// </summary>
    private bool isListen;

    private void Start()
    {

    }

	private void Update ()
	{
	   
	}

    /// <summary>
    /// Called at the start of every LoadDropItemUI, so the references are refreshed on each load,
    /// while the measuring block runs only once per instance.
    /// </summary>
    public void InitData()
    {
        mainMenuItem = transform.parent.GetComponent<MainMenuItem>();
        backTrans = transform.Find("BackGround");
        rectTransform = transform.GetComponent<RectTransform>();

        // Runs only while both heights are still negative. In that case it also zeroes the panel
        // size, so the first entry starts from an empty panel and later entries accumulate.
        if (lineHeight < 0 && itemHeight < 0)
        {
            rectTransform.sizeDelta = Vector2.zero;
            // Spawns one copy of each prefab only to read its rect height, then destroys both at
            // once. DestroyImmediate removes them within this call, so they never show up in a
            // frame.
            GameObject itemObj = GameObject.Instantiate<GameObject>(
              Resources.Load<GameObject>("UIPrefabs/DropListItem"));
            GameObject lineObj = GameObject.Instantiate<GameObject>(
                Resources.Load<GameObject>("UIPrefabs/DropListLine"));
            itemHeight = itemObj.GetComponent<RectTransform>().rect.height;
            lineHeight = lineObj.GetComponent<RectTransform>().rect.height;

            GameObject.DestroyImmediate(itemObj);
            GameObject.DestroyImmediate(lineObj);
        }

    }

    //鼠标划入时
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Moving the pointer onto the list clears the highlight on the owning menu item.
        mainMenuItem.HideHeightColor();
    }

    //获取分割线的个数
    public int GetLineCount()
    {
        // Counts separator children by name on each call. It is linear in the child count and is
        // called twice per height computation.
        int lineCount = 0;
        for (int i = 0; i < backTrans.childCount; i++)
        {
            if (backTrans.GetChild(i).name == lineName)
            {
                lineCount++;
            }
        }
        return lineCount;
    }

    //加载下拉按钮布局
    public void LoadDropItemUI(string byname, string showName)
    {
        // Ensures backTrans, rectTransform and the cached heights exist before the new child is
        // added and measured.
        InitData();

        if (byname != lineName)
        {
            GameObject itemObj =
           GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("UIPrefabs/DropListItem"));
            // SetParent keeps world position by default, so only rotation and scale are reset to
            // identity. The layout group on backTrans then positions the child.
            itemObj.transform.SetParent(backTrans);
            itemObj.transform.localRotation = Quaternion.identity;
            itemObj.transform.localScale = Vector3.one;
            // The name set here is what AddButtonClickEvent and DestoryButtonClickEvent switch on
            // to pick the handler.
            itemObj.name = byname;
            DropItem dropItem = itemObj.GetComponent<DropItem>();
            dropItem.SetShowName(showName, rectTransform);

            string mainMenuName = transform.parent.name;
            // Registers the item under its menu's name only when that key already exists;
            // otherwise the item is not registered and no error is raised.
            if (TopFuctionPanelManage.dicAllMenuItem.ContainsKey(mainMenuName))
                TopFuctionPanelManage.dicAllMenuItem[mainMenuName].Add(dropItem);

            VerticalLayoutGroup layout = backTrans.GetComponent<VerticalLayoutGroup>();

            // Required width is the item text's value plus the left and right padding. For
            // example, 120 + 10 + 10 = 140.
            float width = dropItem.GetShowText() + layout.padding.left + layout.padding.right;
            // Height is recomputed from scratch after the new child is parented, so it already
            // counts the new child. With 3 items, 1 separator, itemHeight 30, lineHeight 5 and
            // padding 4 top and 4 bottom: 30*3 + 5*1 + 8 = 103.
            float height = itemHeight * (backTrans.childCount - GetLineCount()) +
                lineHeight * GetLineCount() + layout.padding.top + layout.padding.bottom;

            // Width only grows. A 140-wide item in a panel that is already 160 wide leaves it at
            // 160, so the panel ends up as wide as its widest item.
            if (rectTransform.rect.width < width)
            {
                rectTransform.sizeDelta = new Vector2(width, rectTransform.sizeDelta.y);
            }
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
            // The button is bound after sizing. A name not listed in AddButtonClickEvent leaves
            // the item with no click listener.
            AddButtonClickEvent(itemObj.name, itemObj.GetComponent<Button>());
        }
        else
        {
            GameObject lineObj =
           GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("UIPrefabs/DropListLine"));
            lineObj.transform.SetParent(backTrans);
            lineObj.transform.localRotation = Quaternion.identity;
            lineObj.transform.localScale = Vector3.one;
            lineObj.name = byname;

            // The separator branch uses the same item/line formula but adds no layout padding, and
            // it keeps the current width.
            float height = itemHeight * (backTrans.childCount - GetLineCount()) +
              lineHeight * GetLineCount();
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);

        }

        // Stores the final width after either branch, for GetCompleteLoadTotalHeight.
        totalWidth = rectTransform.sizeDelta.x;
    }

    /// <summary>
    /// Returns the stored panel width, not a height; the value is 0 until LoadDropItemUI has run.
    /// </summary>
    public float GetCompleteLoadTotalHeight()
    {
        return totalWidth;
    }

    public void AddButtonClickEvent(string byname, Button button)
    {
        // The flag is lowered while listeners are replaced and raised at the end, so after this
        // call every handler on this instance accepts clicks.
        isListen = false;

        // Clears every existing listener on the button first, so repeated binding never stacks
        // handlers.
        button.onClick.RemoveAllListeners();
        if (button)
        {
            // Maps item names to handlers. The same table appears in DestoryButtonClickEvent, so a
            // name added here must be added there too, or its listener is left attached when the
            // menu is destroyed.
            switch (byname)
            {
                case "OpenCase":
                    button.onClick.AddListener(OnOpenCaseClick);
                    break;
                case "CreateCase":
                    button.onClick.AddListener(OnCreateCaseClick);
                    break;
                case "SaveCase":
                    button.onClick.AddListener(OnSaveCaseClick);
                    break;
                case "SaveNewCase":
                    button.onClick.AddListener(OnSaveNewCaseClick);
                    break;
                case "CreateThing":
                    button.onClick.AddListener(OnCreateThingClick);
                    break;
                case "SaveThing":
                    button.onClick.AddListener(OnSaveThingClick);
                    break;
                case "SaveNewThing":
                    button.onClick.AddListener(OnSaveNewThingClick);
                    break;
                case "Quit":
                    button.onClick.AddListener(OnQuitClick);
                    break;
                case "Move":
                    button.onClick.AddListener(OnAxisMoveClick);
                    break;
                case "Rotate":
                    button.onClick.AddListener(OnAxisRotateClick);
                    break;
                case "Scale":
                    button.onClick.AddListener(OnAxisScaleClick);
                    break;
                case "ChangeHall":
                    button.onClick.AddListener(OnChangeHallClick);
                    break;
                case "ChangeCase":
                    button.onClick.AddListener(OnChangeCaseClick);
                    break;
                case "ClientShortCut":
                    button.onClick.AddListener(OnClientShortCutClick);
                    break;
                case "AttributeSet":
                    button.onClick.AddListener(OnSetSAttributeClick);
                    break;
                case "CreateKTBoard":
                    button.onClick.AddListener(OnCreatKTBoard);
                    break;
                case "SaveKT":
                    button.onClick.AddListener(OnSaveKTBoard);
                    break;
                case "SaveNewKT":
                    button.onClick.AddListener(OnSaveAsKTBoard);
                    break;
                case "ReadKT":
                    button.onClick.AddListener(OnReadKTBoard);
                    break;
            }
        }
        isListen = true;
    }

    /// <summary>
    /// Walks every child of backTrans and detaches the handler that matches each child's name.
    /// Separators and unmatched names are skipped.
    /// </summary>
    public void DestoryButtonClickEvent()
    {
        for (int i = 0; i < backTrans.childCount; i++)
        {
            Button button = backTrans.GetChild(i).GetComponent<Button>();
            if (button)
            {
                switch (backTrans.GetChild(i).name)
                {
                    case "OpenCase":
                        button.onClick.RemoveListener(OnOpenCaseClick);
                        break;
                    case "CreateCase":
                        button.onClick.RemoveListener(OnCreateCaseClick);
                        break;
                    case "SaveCase":
                        button.onClick.RemoveListener(OnSaveCaseClick);
                        break;
                    case "SaveNewCase":
                        button.onClick.RemoveListener(OnSaveNewCaseClick);
                        break;
                    case "CreateThing":
                        button.onClick.RemoveListener(OnCreateThingClick);
                        break;
                    case "SaveThing":
                        button.onClick.RemoveListener(OnSaveThingClick);
                        break;
                    case "SaveNewThing":
                        button.onClick.RemoveListener(OnSaveNewThingClick);
                        break;
                    case "Quit":
                        button.onClick.RemoveListener(OnQuitClick);
                        break;
                    case "Move":
                        button.onClick.RemoveListener(OnAxisMoveClick);
                        break;
                    case "Rotate":
                        button.onClick.RemoveListener(OnAxisRotateClick);
                        break;
                    case "Scale":
                        button.onClick.RemoveListener(OnAxisScaleClick);
                        break;
                    case "ChangeHall":
                        button.onClick.RemoveListener(OnChangeHallClick);
                        break;
                    case "ChangeCase":
                        button.onClick.RemoveListener(OnChangeCaseClick);
                        break;
                    case "ClientShortCut":
                        button.onClick.RemoveListener(OnClientShortCutClick);
                        break;
                    case "AttributeSet":
                        button.onClick.RemoveListener(OnSetSAttributeClick);
                        break;
                    case "CreateKTBoard":
                        button.onClick.RemoveListener(OnCreatKTBoard);
                        break;
                    case "SaveKT":
                        button.onClick.RemoveListener(OnSaveKTBoard);
                        break;
                    case "SaveNewKT":
                        button.onClick.RemoveListener(OnSaveAsKTBoard);
                        break;
                    case "ReadKT":
                        button.onClick.RemoveListener(OnReadKTBoard);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Detaches listeners before the object goes away and resets the height sentinels.
    /// </summary>
    private void OnDestroy()
    {
        DestoryButtonClickEvent();
        itemHeight = -1f;
        lineHeight = -1f;
    }

    #region 按钮事件
    /// <summary>
    /// Runs the shared open-case flow, then closes this drop-down and deselects its menu toggle.
    /// </summary>
    public void OnOpenCaseClick()
    {
        if (!isListen)
            return;

        openCase();
        HideListPanel();
    }

    //打开方案
    public static void openCase()
    {
        if (WeddingManager.Instance.IsEditThingMode)
        {
            if (WeddingManager.Instance.NeedSaveThing())
            {
                if (WeddingManager.Instance.IsEditThingSimple)
                {
                    // The save prompt receives OpenCaseGiveUpSave as the continuation to run when
                    // the user declines to save.
                    FindUIObject.messageTipShow.ShowButnAndAddEvent(
                        LeftPanelFuctionManage.TipSaveThing, true, OpenCaseGiveUpSave);
                    FindUIObject.messageTipShow.SetShowLable("当前原始素材未保存，是否保存", "是", "否", "提示");
                }
                else if(WeddingManager.Instance.CanSaveThing())
                {
                    FindUIObject.messageTipShow.ShowButnAndAddEvent(
                        LeftPanelFuctionManage.TipSaveThing, true, OpenCaseGiveUpSave);
                    FindUIObject.messageTipShow.SetShowLable("当前婚礼素材未保存，是否保存", "是", "否", "提示");
                }
                else
                {
                    OpenCase();
                }
            }
            else
            {
                OpenCase();
            }
        }
        else if (WeddingManager.Instance.IsHallLayoutMode)
        {
            PointLineManage.SetNotDrawLineState();
            OpeenCaseTipSave(false);
        }
        else
        {
            OpeenCaseTipSave();
        }
    }

    /// <summary>
    /// Discards the unsaved drawing: clears the canvas, clears the hall layout, and stops line
    /// drawing. Every give-up continuation calls it before doing its real action.
    /// </summary>
    private static void GiveUpDrawSave()
    {
        OperationControll.ClearCanvas();
        CloseRegionManager.Instance.hallLayout.ClearAll(true);
        PointLineManage.SetNotDrawLineState();

    }

    /// <summary>
    /// Decline path: throw away the drawing, switch to the case panel, then close the prompt.
    /// </summary>
    public static void OpenCaseGiveUpSave()
    {
        GiveUpDrawSave();
        OpenCase();
        FindUIObject.messageTipShow.HidePanel();
    }

    /// <summary>
    /// Checks the unsaved hall layout before the unsaved case, so when both are dirty only the hall
    /// prompt appears. With nothing unsaved, the case panel opens directly.
    /// </summary>
    private static void OpeenCaseTipSave(bool isLayoutMode = true)
    {
        if (WeddingManager.Instance.NeedSaveHallLaoyout())
        {
            if (isLayoutMode)
            {
                FindUIObject.messageTipShow.ShowButnAndAddEvent(
                    TopFuctionPanelManage.TipSave2DDrawHall, true, OpenCaseGiveUpSave);
            }
            else
            {
                FindUIObject.messageTipShow.ShowButnAndAddEvent(
                    FindUIObject.TipSave2DDrawHall, true, OpenCaseGiveUpSave);
            }
            FindUIObject.messageTipShow.SetShowLable("当前宴会厅户型未保存，请先保存", "是", "否", "提示");
        }
        else if (WeddingManager.Instance.NeedSaveCase())
        {
            FindUIObject.messageTipShow.ShowButnAndAddEvent(
                LeftPanelFuctionManage.TipSaveCase, true, OpenCaseGiveUpSave);
            FindUIObject.messageTipShow.SetShowLable("当前婚礼方案未保存，是否保存", "是", "否", "提示");
        }
        else
        {
            OpenCase();
        }
    }

    /// <summary>
    /// Capitalised OpenCase performs the switch with no save checks; lowercase openCase is the
    /// guarded entry. Side panels are hidden first, and the load type is set before ShowCasePanle
    /// so the case panel knows to load both case and hall.
    /// </summary>
    private static void OpenCase()
    {
        HidePreShowPlane();
        ShowHallManage.loadHallType = LoadHallType.CaseAndHall;
        FindUIObject.casePanelManage.ShowCasePanle();
        FindUIObject.messageTipShow.HidePanel();
    }

    //保存婚礼方案
    public void OnSaveCaseClick()
    {
        if (!isListen)
            return;

        HidePreShowPlane();

        FindUIObject.topMiddlePanelManage.OnShowEditorScenePlatform();

        if (WeddingManager.Instance.IsHallLayoutMode)
        {
            if (FindUIObject.scenenState == ControllFuction.ScenenState.Preview3D || FindUIObject.scenenState == ControllFuction.ScenenState.AreaDivide)
            {
                FindUIObject.messageTipShow.ShowButnAndAddEvent(FindUIObject.TipSave2DDrawHall, false);
                FindUIObject.messageTipShow.SetShowLable("当前宴会厅户型未保存，请先保存", "确定", "取消", "提示");
            }
            else if (WeddingManager.Instance.CanSaveHallLaoyoutOnVersion())
            {
                FindUIObject.save2DHall.ShowSaveCasePanel(UpdataDataType.Save2DHall);

            }
            else
            {
                // The notice's only action is to close itself.
                UnityAction action = new UnityAction(FindUIObject.messageTipShow.HidePanel);
                FindUIObject.messageTipShow.ShowButnAndAddEvent(action, false, null);
                FindUIObject.messageTipShow.SetShowLable("当前应用程序版本比资源数据版本低，不能覆盖保存", "确定", "取消", "提示");
            }
        }
        else if (WeddingManager.Instance.IsHallLayout && WeddingManager.Instance.NeedSaveHallLaoyout())
        {
            FindUIObject.messageTipShow.ShowButnAndAddEvent(FindUIObject.TipSave2DDrawHall, false);
            FindUIObject.messageTipShow.SetShowLable("当前宴会厅户型未保存，请先保存", "确定", "取消", "提示");

        }
        else
        {
            if (WeddingManager.Instance.CanSaveCaseOnVersion())
            {
                // Case overwrite is offered only when CanSaveCaseOnVersion passes; otherwise the
                // same version-too-low message is shown.
                FindUIObject.caseSaveUpLoading.ShowSaveCasePanel(UpdataDataType.SaveCase);

            }
            else
            {
                UnityAction action = new UnityAction(FindUIObject.messageTipShow.HidePanel);
                FindUIObject.messageTipShow.ShowButnAndAddEvent(action, false, null);
                FindUIObject.messageTipShow.SetShowLable("当前应用程序版本比资源数据版本低，不能覆盖保存", "确定", "取消", "提示");
            }
        }

        HideListPanel();
    }

    //方案另存为
    public void OnSaveNewCaseClick()
    {
        if (!isListen)
            return;

        HidePreShowPlane();

        FindUIObject.topMiddlePanelManage.OnShowEditorScenePlatform();

        if (WeddingManager.Instance.IsHallLayoutMode)
        {
            if (FindUIObject.scenenState == ControllFuction.ScenenState.Preview3D || FindUIObject.scenenState == ControllFuction.ScenenState.AreaDivide)
            {
                FindUIObject.messageTipShow.ShowButnAndAddEvent(FindUIObject.TipSaveAs2DDrawHall, false);
                FindUIObject.messageTipShow.SetShowLable("当前宴会厅户型未保存，请先保存", "确定", "取消", "提示");
            }
            else
            {
                FindUIObject.save2DHall.ShowSaveCasePanel(UpdataDataType.SaveAs2DHall);
            }
        }
        else if (WeddingManager.Instance.IsHallLayout && WeddingManager.Instance.NeedSaveHallLaoyout())
        {
            FindUIObject.messageTipShow.ShowButnAndAddEvent(FindUIObject.TipSaveAs2DDrawHall, false);
            FindUIObject.messageTipShow.SetShowLable("当前宴会厅户型未保存，请先保存", "确定", "取消", "提示");
        }
        else
        {
            FindUIObject.caseSaveUpLoading.ShowSaveCasePanel(UpdataDataType.SaveAsCase);

        }
        HideListPanel();
    }


    /// <summary>
    /// Mirrors the open-case guard, but every path ends in QuitAppTip. The application only quits
    /// after the user confirms that final dialog.
    /// </summary>
    public void OnQuitClick()
    {
        if (!isListen)
            return;

        if (WeddingManager.Instance.IsEditThingMode)
        {
            if (WeddingManager.Instance.NeedSaveThing())
            {
                if (WeddingManager.Instance.IsEditThingSimple)
                {
                    FindUIObject.messageTipShow.ShowButnAndAddEvent(
                        LeftPanelFuctionManage.TipSaveThing, true, QuitAppTip);
                    FindUIObject.messageTipShow.SetShowLable("当前原始素材未保存，是否保存", "是", "否", "提示");
                }
                else if(WeddingManager.Instance.CanSaveThing())
                {
                    FindUIObject.messageTipShow.ShowButnAndAddEvent(
                        LeftPanelFuctionManage.TipSaveThing, true, QuitAppTip);
                    FindUIObject.messageTipShow.SetShowLable("当前婚礼素材未保存，是否保存", "是", "否", "提示");
                }
                else
                {
                    QuitAppTip();
                }
            }
            else
            {
                QuitAppTip();
            }
        }
        else if (WeddingManager.Instance.IsHallLayoutMode)
        {
            PointLineManage.SetNotDrawLineState();
            QuitAppTipSave(false);
        }
        else
        {
            QuitAppTipSave();
        }
    }

    /// <summary>
    /// Hall layout is checked before case, as in OpeenCaseTipSave. The isLayoutMode flag only
    /// selects which object's hall-save handler is attached.
    /// </summary>
    private void QuitAppTipSave(bool isLayoutMode = true)
    {
        if (WeddingManager.Instance.NeedSaveHallLaoyout())
        {
            if (isLayoutMode)
            {
                FindUIObject.messageTipShow.ShowButnAndAddEvent(
                    TopFuctionPanelManage.TipSave2DDrawHall, true, QuitAppTip);
            }
            else
            {
                FindUIObject.messageTipShow.ShowButnAndAddEvent(
                   FindUIObject.TipSave2DDrawHall, true, QuitAppTip);
            }
            FindUIObject.messageTipShow.SetShowLable("当前宴会厅户型未保存，请先保存", "是", "否", "提示");
        }
        else if (WeddingManager.Instance.NeedSaveCase())
        {
            FindUIObject.messageTipShow.ShowButnAndAddEvent(
               LeftPanelFuctionManage.TipSaveCase, true, QuitAppTip);
            FindUIObject.messageTipShow.SetShowLable("当前婚礼方案未保存，是否保存", "是", "否", "提示");
        }
        else
        {
            QuitAppTip();
        }
    }

    /// <summary>
    /// Final confirmation dialog. Its confirm action is OnQuitApp, so quitting never happens
    /// without this second prompt.
    /// </summary>
    private void QuitAppTip()
    {
        FindUIObject.messageTipShow.ShowButnAndAddEvent(OnQuitApp, true);
        FindUIObject.messageTipShow.SetShowLable("确定退出客户端", "确定", "取消", "提示");
    }

    private void OnQuitApp()
    {
        // Application.Quit has no effect when running inside the Unity editor.
        Application.Quit();
    }

    /// <summary>
    /// Hides this drop-down and clears the selected state on the owning menu toggle. Like the
    /// handlers, it does nothing while isListen is false.
    /// </summary>
    private void HideListPanel()
    {
        if (!isListen)
            return;

        transform.gameObject.SetActive(false);
        mainMenuItem.SetMenuToggleSelectState(false);
    }

    //新建方案
    public void OnCreateCaseClick()
    {
        if (!isListen)
            return;

        createCase();
        HideListPanel();
    }

    //新建方案
    public static void createCase()
    {
        if (WeddingManager.Instance.IsEditThingMode)
        {
            if (WeddingManager.Instance.NeedSaveThing())
            {
                if (WeddingManager.Instance.IsEditThingSimple)
                {
                    FindUIObject.messageTipShow.ShowButnAndAddEvent(
                        LeftPanelFuctionManage.TipSaveThing, true, CreatCaseGiveUpSave);
                    FindUIObject.messageTipShow.SetShowLable("当前原始素材未保存，是否保存", "是", "否", "提示");
                }
                else if (WeddingManager.Instance.CanSaveThing())
                {
                    FindUIObject.messageTipShow.ShowButnAndAddEvent(
                   LeftPanelFuctionManage.TipSaveThing, true, CreatCaseGiveUpSave);
                    FindUIObject.messageTipShow.SetShowLable("当前婚礼素材未保存，是否保存", "是", "否", "提示");
                }
                else
                {
                    CreateCase();
                }
            }
            else
            {
                CreateCase();
            }
        }
        else if (WeddingManager.Instance.IsHallLayoutMode)
        {
            PointLineManage.SetNotDrawLineState();
            CreateCaseTipSave(false);
        }
        else
        {
            CreateCaseTipSave();

        }
    }

    /// <summary>
    /// Decline path for a new case: discard the drawing, start the empty-hall flow, close the
    /// prompt.
    /// </summary>
    public static void CreatCaseGiveUpSave()
    {
        GiveUpDrawSave();
        CreateCase();
        FindUIObject.messageTipShow.HidePanel();
    }

    /// <summary>
    /// Hall layout before case, as in the other TipSave helpers. With nothing unsaved, it goes
    /// straight to CreateCase.
    /// </summary>
    private static void CreateCaseTipSave(bool isLayoutMode = true)
    {
        if (WeddingManager.Instance.NeedSaveHallLaoyout())
        {
            if (isLayoutMode)
            {
                FindUIObject.messageTipShow.ShowButnAndAddEvent(
                  TopFuctionPanelManage.TipSave2DDrawHall, true, CreatCaseGiveUpSave);
            }
            else
            {
                FindUIObject.messageTipShow.ShowButnAndAddEvent(
                 FindUIObject.TipSave2DDrawHall, true, CreatCaseGiveUpSave);
            }
            FindUIObject.messageTipShow.SetShowLable("当前宴会厅户型未保存，请先保存", "是", "否", "提示");

        }
        else if (WeddingManager.Instance.NeedSaveCase())
        {
            FindUIObject.messageTipShow.ShowButnAndAddEvent(
                LeftPanelFuctionManage.TipSaveCase, true, CreatCaseGiveUpSave);
            FindUIObject.messageTipShow.SetShowLable("当前婚礼方案未保存，是否保存", "是", "否", "提示");
        }
        else
        {
            CreateCase();
        }
    }


    /// <summary>
    /// Clears selection and side panels, then sets loadHallType to CreatEmptyHall before opening
    /// the hall panel, so the hall panel knows a new case is being started.
    /// </summary>
    private static void CreateCase()
    {
        SelectThing.HideAllSelectState();
        HidePreShowPlane();
        ShowHallManage.loadHallType = LoadHallType.CreatEmptyHall;
        FindUIObject.showHallManage.ShowHallPanel(false);
        FindUIObject.messageTipShow.HidePanel();

    }


    //以平移方式显示素材
    public void OnAxisMoveClick()
    {
        // The gizmo mode is changed only while the axis object is active. Otherwise the click just
        // closes the list.
        if (!isListen)
            return;

        if (FindUIObject.axisTrans.gameObject.activeSelf)
        {
            // Sets the axis mode on the gizmo and syncs the toolbar toggle to the same value, so
            // both show the same mode.
            FindUIObject.axisTrans.GetComponent<CoordAxisControl>().coordTypeValue = CoordTypeValue.Positon;
            FindUIObject.topPanelManage.controllFuction.ChangeAxisShowToggle(CoordTypeValue.Positon);
        }
        HideListPanel();
    }

    //以旋转方式显示素材
    public void OnAxisRotateClick()
    {
        if (!isListen)
            return;

        if (FindUIObject.axisTrans.gameObject.activeSelf)
        {
            FindUIObject.axisTrans.GetComponent<CoordAxisControl>().coordTypeValue = CoordTypeValue.Rotation;
            FindUIObject.topPanelManage.controllFuction.ChangeAxisShowToggle(CoordTypeValue.Rotation);
        }
        HideListPanel();
    }

    //以缩放方式显示素材
    public void OnAxisScaleClick()
    {
        if (!isListen)
            return;

        if (FindUIObject.axisTrans.gameObject.activeSelf)
        {
            FindUIObject.axisTrans.GetComponent<CoordAxisControl>().coordTypeValue = CoordTypeValue.Scale;
            FindUIObject.topPanelManage.controllFuction.ChangeAxisShowToggle(CoordTypeValue.Scale);
        }
        HideListPanel();
    }


    //新建婚礼素材（先确认上个素材是否保存）
    public void OnCreateThingClick()
    {
        if (!isListen)
            return;

        if (WeddingManager.Instance.IsEditThingMode)
        {
            if (WeddingManager.Instance.NeedSaveThing())
            {
                if (WeddingManager.Instance.IsEditThingSimple)
                {
                    FindUIObject.messageTipShow.ShowButnAndAddEvent(
                        LeftPanelFuctionManage.TipSaveThing, true, CreatGiveUpSave);
                    FindUIObject.messageTipShow.SetShowLable("当前原始素材未保存，是否保存", "是", "否", "提示");
                }
                else if (WeddingManager.Instance.CanSaveThing())
                {
                    FindUIObject.messageTipShow.ShowButnAndAddEvent(
                     LeftPanelFuctionManage.TipSaveThing, true, CreatGiveUpSave);
                    FindUIObject.messageTipShow.SetShowLable("当前婚礼素材未保存，是否保存", "是", "否", "提示");
                }
                else
                {
                    CreateThing();
                }
            }
            else
            {
                CreateThing();
            }


        }
        else if (WeddingManager.Instance.IsHallLayoutMode)
        {
            PointLineManage.SetNotDrawLineState();
            CreateThingTipSave(false);
        }
        else
        {
            CreateThingTipSave();

        }

        HideListPanel();
    }

    /// <summary>
    /// Instance decline continuation: discard the drawing, enter material editing, close the
    /// prompt.
    /// </summary>
    private void CreatGiveUpSave()
    {
        GiveUpDrawSave();
        CreateThing();
        FindUIObject.messageTipShow.HidePanel();
    }

    private void CreateThingTipSave(bool isLayoutMode = true)
    {
        if (WeddingManager.Instance.NeedSaveHallLaoyout())
        {
            if (isLayoutMode)
            {
                FindUIObject.messageTipShow.ShowButnAndAddEvent(
                  TopFuctionPanelManage.TipSave2DDrawHall, true, CreatGiveUpSave);
            }
            else
            {
                FindUIObject.messageTipShow.ShowButnAndAddEvent(
                FindUIObject.TipSave2DDrawHall, true, CreatGiveUpSave);
            }
            FindUIObject.messageTipShow.SetShowLable("当前宴会厅户型未保存，请先保存", "是", "否", "提示");
        }
        else if (WeddingManager.Instance.NeedSaveCase())
        {
            // Unsaved case work also gets a prompt before switching to material editing.
            FindUIObject.messageTipShow.ShowButnAndAddEvent(LeftPanelFuctionManage.TipSaveCase, true, CreatGiveUpSave);
            FindUIObject.messageTipShow.SetShowLable("当前婚礼方案未保存，是否保存", "是", "否", "提示");
        }
        else
        {
            CreateThing();
        }
    }

    /// <summary>
    /// Shows the loading panel, switches the editor to the material platform, and removes existing
    /// platform objects. It also resets the displayed name, hides the VR and roam buttons, clears
    /// brush state and side panels, and then hides the loading panel. All of this runs
    /// synchronously inside this call.
    /// </summary>
    private void CreateThing()
    {
        FindUIObject.loadingWait.ShowLoadingPanel(true);
        FindUIObject.topMiddlePanelManage.OnShowEditorThingPlatform(true);
        ShowObectListManage.DestoryObjectThingPlatform();
        FindUIObject.topPanelManage.SetCaseOrThingName();
        FindUIObject.topPanelManage.controllFuction.vrButObj.SetActive(false);
        FindUIObject.topPanelManage.controllFuction.roamObj.SetActive(false);
        FindUIObject.leftPanelFuction.ClearBushState(true);
        HidePreShowPlane();
        FindUIObject.loadingWait.HideLoadingPanel();
        FindUIObject.messageTipShow.HidePanel();
    }

    //保存婚礼素材
    public void OnSaveThingClick()
    {
        ToSaveThing(false);
    }

    //婚礼素材另存为
    public void OnSaveNewThingClick()
    {
        ToSaveThing(true);
    }
    //保存婚礼素材
    private void ToSaveThing(bool isSaveAs)
    {
        if (!isListen)
            return;
        bool isCanUpdata = WeddingManager.Instance.CanSaveThing();
        if (!isSaveAs && isCanUpdata)
        {
            isCanUpdata = WeddingManager.Instance.CanSaveThingOnVersion();
        }
        if (isCanUpdata)
        {
            if (isSaveAs)
            {
                FindUIObject.upLoadCombinObjectPanel.
                    ShowSaveCombinePanel(UpdataDataType.SaveAsThing);
            }
            else
            {
                FindUIObject.upLoadCombinObjectPanel.
                  ShowSaveCombinePanel(UpdataDataType.SaveThing);
            }
            HidePreShowPlane();
        }
        else
        {
            HidePreShowPlane();
            FindUIObject.messageTipShow.ShowButnAndAddEvent(FindUIObject.messageTipShow.HidePanel, false);

            // CanSaveThing is queried again to pick the message: false shows "cannot be saved",
            // and true means the version check is what failed.
            if (!WeddingManager.Instance.CanSaveThing())
            {
                FindUIObject.messageTipShow.SetShowLable("当前婚礼素材不能保存", "确定", "取消", "提示");
            }
            else
            {
                FindUIObject.messageTipShow.SetShowLable("当前应用程序版本比资源数据版本低，不能覆盖保存", "确定", "取消", "提示");
            }
        }

        HideListPanel();
    }

    //切换宴会厅
    public void OnChangeHallClick()
    {
        if (!isListen)
            return;

        changeHall();
        HideListPanel();
    }

    //切换宴会厅
    public static void changeHall()
    {
        if (!WeddingManager.Instance.IsEditThingMode)
        {
            SelectThing.HideAllSelectState();
            HidePreShowPlane();
            ShowHallManage.loadHallType = LoadHallType.ChangeHall;
            FindUIObject.showHallManage.ShowHallPanel(false);
        }
    }

    //切换婚礼方案
    public void OnChangeCaseClick()
    {
        if (!isListen)
            return;

        changCase();
        HideListPanel();
    }

    //切换婚礼方案
    public static void changCase()
    {
        if (!WeddingManager.Instance.IsEditThingMode)
        {
            SelectThing.HideAllSelectState();
            HidePreShowPlane();
            ShowHallManage.loadHallType = LoadHallType.OnlyCase;
            FindUIObject.casePanelManage.ShowCasePanle();
        }
    }

    //客户端快捷键
    public void OnClientShortCutClick()
    {
        if (!isListen)
            return;

        HidePreShowPlane();
        FindUIObject.shortCutManage.ShowShortCutPlane();
        HideListPanel();
    }

    //属性设置
    public void OnSetSAttributeClick()
    {
        if (!isListen)
            return;

        HidePreShowPlane();
        FindUIObject.setAttributeManage.ShowPlane();
        HideListPanel();
    }

    /// <summary>
    /// Closes the five side panels that handlers open, so the next panel opened is the only one
    /// visible. Most handlers call it before showing their own panel.
    /// </summary>
    public static void HidePreShowPlane()
    {
        FindUIObject.casePanelManage.HidePlane();
        FindUIObject.showHallManage.HidePlane();
        FindUIObject.shareFuctionManage.HidePlane();
        FindUIObject.shortCutManage.HidePlane();
        FindUIObject.setAttributeManage.HidePlane();
    }

    //新建物料板
    public void OnCreatKTBoard()
    {
        if (!isListen)
            return;

        HidePreShowPlane();
        // Opens the material-board editor after side panels are closed.
        FindUIObject.KTEditorOpenClose(true);
        HideListPanel();
    }

    //保存物料板
    public void OnSaveKTBoard()
    {
        if (!isListen)
            return;

        // Opens the board save panel in Save mode. Side panels are left as they are.
        FindUIObject.kTSavePlane.ShowSaveCombinePanel(KTSaveType.Save);
        HideListPanel();
    }

    //另存物料板
    public void OnSaveAsKTBoard()
    {
        if (!isListen)
            return;

        FindUIObject.kTSavePlane.ShowSaveCombinePanel(KTSaveType.SaveAs);
        HideListPanel();
    }

    //读取物料板
    public void OnReadKTBoard()
    {
        if (!isListen)
            return;

        // Clears loaded objects first. The top panel's load state is cleared only when its board
        // control is active, and the loading progress panel is shown last.
        FindUIObject.ClearLoadObj();
        if(FindUIObject.topPanelManage.kTControllFunction.gameObject.activeSelf)
        {
            FindUIObject.topPanelManage.OnClearLoad();
        }
        FindUIObject.loadObjAndMtl.ShowLoadingProgressPanel();
        HideListPanel();
    }
    #endregion
}
