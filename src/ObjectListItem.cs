/*
 * Drives one row of a nested object list UI that is bound to a ThingObject: a toggle for the
 * thing's active flag, a select button, a fold button and an editable name. Child rows are child
 * transforms of a row, so expanding activates them and grows the row's RectTransform to fit them,
 * and ShowObectListManage then repositions the list. Dragging a row selects it, calls
 * SelectThing.CutThing, raycasts under the pointer each frame of the drag into the shared static
 * itemList, and marks the target with guide lines or a frame. Resting over a collapsed group for a
 * second expands it, and releasing turns the target into a paste position for
 * SelectThing.DragThing. The isListen flag keeps toggle changes made from code from being written
 * back to the thing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ObjectListItem : MonoBehaviour, IBeginDragHandler ,IDragHandler, IEndDragHandler
{
    /// <summary>
    /// True while child rows are shown; the fold arrow is rotated to -90 degrees in that state and
    /// to 0 when collapsed.
    /// </summary>
    public bool IsExpand = false;
    /// <summary>
    /// Passed to SelectThing.MouseRightTriggerShowUI, and makes SetSearchUIItem copy the toggle
    /// state from the linked row.
    /// </summary>
    public bool isSearchUI = false;

    private ThingObject selectThingObj = null;
    /// <summary>
    /// Linked row in the other list; toggle changes are mirrored to it, and a row that has one
    /// ignores all drag events.
    /// </summary>
    private ObjectListItem searchUIItem = null;

    private Toggle itemToggle = null;
    private Button itemButton = null;
    private Button flodOutButton = null;

    private InputField itemNameInput = null;

    private Text typeText = null;

    /// <summary>
    /// Both colors are read from the prefab's button in InitData, so later color swaps can restore
    /// the original look.
    /// </summary>
    private Color btnNormalColor;
    private Color btnHeightColor;

    private RectTransform thingItemRect = null;

    private GameObject upLineObj = null;
    private GameObject downLineObj = null;
    private GameObject showFrameObj = null;
    private GameObject baseLineObj = null;

    /// <summary>
    /// While false, OnChangeToggleValue does nothing, so setting the toggle from code does not
    /// change the thing's active flag.
    /// </summary>
    private bool isListen = false;

    /// <summary>
    /// Shared by all rows; it turns true only once OnDrag accepts the single selected thing as
    /// draggable.
    /// </summary>
    public static bool isDraging = false;
    /// <summary>
    /// Shared drop target of the current drag: IsPointOverGameObject clears it and adds at most one
    /// transform, so only index 0 is ever used.
    /// </summary>
    public static List<Transform> itemList = new List<Transform>();

    private bool isHoving = false;
    /// <summary>
    /// Hover timer of the dragged row; it runs in Update and expands the target row once it passes
    /// endTime seconds.
    /// </summary>
    private float curTime = 0;
    private float endTime = 1.0f;

    void Awake()
    {
        InitData();
    }

    public void InitData()
    {
        thingItemRect = transform.Find("ThingItem").GetComponent<RectTransform>();

        flodOutButton = thingItemRect.Find("FlodOutNode/FlodOut").GetComponent<Button>();
        // At Awake selectThingObj is still null, so this call changes nothing until a thing has
        // been bound.
        ShowChildUIItem();

        itemToggle = transform.Find("ToggleNode/Toggle").GetComponent<Toggle>();
        // Set before the listener below is added, so it does not reach OnChangeToggleValue.
        itemToggle.isOn = true;

        itemNameInput = thingItemRect.Find("TextNode").GetComponent<InputField>();
        typeText = thingItemRect.Find("TextNode/TypeLable").GetComponent<Text>();

        itemButton = transform.Find("SelectButton").GetComponent<Button>();
        btnNormalColor = itemButton.colors.normalColor;
        btnHeightColor = itemButton.colors.highlightedColor;

        baseLineObj = transform.Find("line").gameObject;
        upLineObj = transform.Find("ThingItem/TextNode/upLine").gameObject;
        downLineObj = transform.Find("ThingItem/TextNode/downLine").gameObject;
        showFrameObj = transform.Find("SelectButton/ShowFrame").gameObject;

        itemButton.onClick.AddListener(OnShowTransformClick);
        flodOutButton.onClick.AddListener(OnFlodOutClick);
        itemToggle.onValueChanged.AddListener(OnChangeToggleValue);
        itemNameInput.onValueChanged.AddListener(OnChangeNameClick);

        // The list is static, so creating any row also drops a drop target that another row
        // recorded.
        itemList.Clear();
        isHoving = false;
    }

    void Start()
    {

    }

    void Update()
    {
        // A right click on the select button opens the context UI only when this row's object is
        // already in the current selection.
        if (Input.GetMouseButtonDown(1) && RectTransformUtility.RectangleContainsScreenPoint(itemButton.GetComponent<RectTransform>(), Input.mousePosition))
        {
            if (SelectThing.IsExitCurrSelectList(selectThingObj.gameOjbect.transform))
            {
                SelectThing.MouseRightTriggerShowUI(Input.mousePosition, true, isSearchUI);
            }
        }

        // isHoving is set by OnDrag on the row being dragged, so the timer runs here while the
        // expand acts on the row under the pointer.
        if (isHoving)
        {
            if (curTime <= endTime)
            {
                // With endTime 1.0 and 60 frames per second, about 61 frames pass before the else
                // branch runs.
                curTime += Time.deltaTime;
            }
            else
            {
                curTime = 0;
                isHoving = false;

                if (itemList.Count > 0)
                {
                    GameObject goBj = itemList[0].gameObject;

                    // The list view itself has no row to expand.
                    if (goBj != ShowObectListManage.GetViewObj())
                    {
                        ObjectListItem objectListItem = goBj.transform.parent.GetComponent<ObjectListItem>();
                        if (objectListItem)
                        {
                            if (objectListItem.CanHovingExpand(itemList[0]))
                            {
                                objectListItem.ShowChildUIItem();
                            }
                        }
                    }
                }
            }
        }
    }

    void OnDestroy()
    {
        // Listeners are removed to match the four added in InitData.
        itemButton.onClick.RemoveListener(OnShowTransformClick);
        flodOutButton.onClick.RemoveListener(OnFlodOutClick);
        itemToggle.onValueChanged.RemoveListener(OnChangeToggleValue);
        itemNameInput.onValueChanged.RemoveListener(OnChangeNameClick);

        itemList.Clear();
    }

    //显示或隐藏展开按钮
    public void ShowHideExpandButtonClick()
    {
        // The fold button shows only for a thing with children that is a normal group or an Area;
        // otherwise it is hidden.
        if (flodOutButton != null && selectThingObj != null)
        {
            if (selectThingObj.ChildThings.Count > 0)
            {
                if (selectThingObj.IsNormalGroup || selectThingObj.ObjectType == ThingObjectType.Area)
                {
                    flodOutButton.gameObject.SetActive(true);
                }
                else
                {
                    flodOutButton.gameObject.SetActive(false);
                }
            }
            else
            {
                flodOutButton.gameObject.SetActive(false);
            }
        }
    }

    public void HideFlodButton()
    {
        flodOutButton.gameObject.SetActive(false);
    }

    //更新组名字
    public void OnChangeNameClick(string showName)
    {
        // Typing is written back only for normal groups that are not Areas; other rows keep their
        // thing's name.
        if (selectThingObj != null && selectThingObj.IsNormalGroup && selectThingObj.ObjectType != ThingObjectType.Area)
        {
            selectThingObj.Name = showName;
        }

    }

    public void DisableChangeNameInput(bool value = false)
    {
        itemNameInput.interactable = value;
    }

    //设置类型名字
    public void SetThingTypeName(string name="")
    {
        typeText.text = name;
    }

    //销毁节点 子类挂载父节点下
    public void DestroyObjectAndTransferChild()
    {
        Transform parentTrans = transform.parent;

        if (parentTrans)
        {
            // Matching children are collected first because SetParent during the loop would shift
            // the GetChild indices.
            List<Transform> childs = new List<Transform>();
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).GetComponent<ObjectListItem>())
                {
                    childs.Add(transform.GetChild(i));
                }
            }

            for (int i = 0; i < childs.Count; i++)
            {
                childs[i].SetParent(parentTrans);

                RectTransform childTRans = childs[i].GetComponent<RectTransform>();

                // Anchors stretch the child across the top of its new parent with zero extra
                // width, and the position is reset.
                childTRans.anchorMin = new Vector2(0, 1);
                childTRans.anchorMax = new Vector2(1, 1);
                childTRans.sizeDelta = new Vector2(0, childTRans.sizeDelta.y);
                childTRans.anchoredPosition = Vector2.zero;
            }
        }
       
    }

    //显示的boxToggle
    public void OnChangeToggleValue(bool value)
    {
        // Skipped while isListen is false and when the thing has no scene object.
        if (isListen && selectThingObj != null && selectThingObj.gameOjbect != null)
        {
            selectThingObj.active = value;
            if (searchUIItem != null)
            {
                // SetObjectItemToggleState only assigns a changed value, so if the linked row
                // links back, its echo stops here.
                searchUIItem.SetObjectItemToggleState(value);
            }

            if (value)
            {
                if (selectThingObj.GetComponent<HighlightableObject>())
                {
                    selectThingObj.GetComponent<SceneObjectRecordUIItem>().ShowOutlineAndUIHeightLight();
                }
            }
            OpenNameInputState(false);
        }

    }
    //展开和收起子节点按钮
    public void OnFlodOutClick()
    {
        if (IsExpand)
        {
            // Collapsing sorts the child rows by default, and expanding always does.
            HideChildeUIItem(true);
        }
        else
        {
            ShowChildUIItem();
        }
        OpenNameInputState(false);
    }

    //隐藏子节点
    public void HideChildeUIItem( bool isSortChild = true)
    {
        if (selectThingObj != null)
        {
            IsExpand = false;

            // Rotation 0 is the collapsed look of the fold arrow.
            flodOutButton.GetComponent<RectTransform>().localRotation = Quaternion.Euler(new Vector3(0, 0, 0));

            // Heights are changed on the row that the thing's SceneObjectRecordUIItem points to,
            // which may be a different row from this one.
            SceneObjectRecordUIItem sceneObjRUIItem = selectThingObj.gameOjbect.GetComponent<SceneObjectRecordUIItem>();
            if (sceneObjRUIItem == null ||sceneObjRUIItem.objectListItem == null)
            {
                return;
            }
            RectTransform parentTans = sceneObjRUIItem.objectListItem.GetComponent<RectTransform>();

            for (int i = 0; i < parentTans.childCount; i++)
            {

                if (parentTans.GetChild(i).GetComponent<ObjectListItem>())
                {
                    parentTans.GetChild(i).gameObject.SetActive(false);
                }
                else
                {
                    // The header keeps its height and becomes the whole row's height, so hidden
                    // children take no space.
                    if (parentTans.GetChild(i)== thingItemRect)
                    {
                        parentTans.sizeDelta = new Vector2(parentTans.sizeDelta.x, thingItemRect.rect.height);
                    }                    
                }
            }
            // Relayout runs after the resize so rows below move up.
            ShowObectListManage.SetRootNodeThingUIItemPos(selectThingObj, isSortChild);
        }
    }

    //显示子节点
    public void ShowChildUIItem()
    {
        if (selectThingObj != null)
        {
            UpdateUIItemHeightWithShowChild();
            ShowObectListManage.SetRootNodeThingUIItemPos(selectThingObj, true);
        }
    }

    public void UpdateUIItemHeightWithShowChild()
    {
        // IsExpand and the arrow change before the null check, so they are set even when no record
        // row is found.
        IsExpand = true;

        flodOutButton.GetComponent<RectTransform>().localRotation = Quaternion.Euler(new Vector3(0, 0, -90));

        SceneObjectRecordUIItem sceneObjRUIItem = selectThingObj.gameOjbect.GetComponent<SceneObjectRecordUIItem>();
        if (sceneObjRUIItem == null || sceneObjRUIItem.objectListItem == null)
        {
            return;
        }
        RectTransform parentTans = sceneObjRUIItem.objectListItem.GetComponent<RectTransform>();

        // Height is the header plus every child row, for example a 30 high header with children of
        // 30 and 90 gives 150; a child's own height already includes its expanded children.
        float parentTransH = thingItemRect.rect.height;

        for (int i = 0; i < parentTans.childCount; i++)
        {
            if (parentTans.GetChild(i).GetComponent<ObjectListItem>())
            {
                parentTans.GetChild(i).gameObject.SetActive(true);

                parentTransH += parentTans.GetChild(i).GetComponent<RectTransform>().rect.height;
            }
        }
        parentTans.sizeDelta = new Vector2(parentTans.sizeDelta.x, parentTransH);
    }

    //设置搜索的Item
    public void SetSearchUIItem(ObjectListItem showUI)
    {
        // isListen is off while syncing so copying the toggle does not write back to the thing.
        isListen = false;

        if (showUI!=null)
        {
            searchUIItem = showUI;

            if (isSearchUI)
            {
                itemToggle.isOn = showUI.GetObjectItemToggleState();
            }
        }

        isListen = true;
    }

    /// <summary>
    /// Keeps a matching search row highlighted in the same way as the selected row.
    /// </summary>
    public void SetSearchUIHeightState()
    {
        SetButtonHeight();
    }

    //搜索的Item
    public ObjectListItem GetSearchUIItem()
    {
       return searchUIItem;
    }
    //返回 该Item 的选中物体
    public ThingObject GetThingObject()
    {
        return selectThingObj;
    }

    public void SetSelectThingObject(ThingObject thingobj)
    {
        isListen = false;

        // A null argument keeps the previous binding, and the toggle shows the thing's active flag
        // without changing it.
        if (thingobj!=null)
        {
            selectThingObj = thingobj;

            itemToggle.isOn= selectThingObj.active; 
        }
        isListen = true;
    }

    public string Name
    {
        get
        {
            return itemNameInput.text;
        }
        set
        {
            // Unity's InputField raises onValueChanged when text is set, so this also renames a
            // bound normal group through OnChangeNameClick.
            itemNameInput.text = value;
        }
    }

    //设置 Item 背景高度
    public void SetObjectItemHeight()
    {
        SetButtonHeight();

        if (selectThingObj != null && selectThingObj.gameOjbect != null)
        {
           // When the row has a scene object, the bottom slider panel is refreshed after
           // highlighting.
           FindUIObject.bottomPanelInputSlider.ShowUIWithTransform();
        }
    }

    private void SetButtonHeight()
    {
        if (itemButton != null)
        {
            // A new ColorBlock starts with zeroed fields, so every field, including the
            // multiplier, is filled in.
            ColorBlock colorBlock = new ColorBlock();
            // Setting the normal color to the highlight color keeps the row lit even when the
            // pointer is not over it.
            colorBlock.normalColor = btnHeightColor;
            colorBlock.pressedColor = btnHeightColor;
            colorBlock.highlightedColor = btnHeightColor;
            colorBlock.disabledColor = itemButton.colors.disabledColor;
            colorBlock.colorMultiplier = 1;
            colorBlock.fadeDuration = 0.1f;
            itemButton.colors= colorBlock;
        }
    } 

    //恢复 Item 颜色
    public void RestoreButtonColor()
    {
        OpenNameInputState(false);
        if (itemButton != null)
        {
            ColorBlock colorBlock = new ColorBlock();
            // Back to the prefab's normal color, while hover and press still show the highlight.
            colorBlock.normalColor = btnNormalColor;
            colorBlock.pressedColor = btnHeightColor;
            colorBlock.highlightedColor = btnHeightColor;
            colorBlock.disabledColor = itemButton.colors.disabledColor;
            colorBlock.colorMultiplier = 1;
            colorBlock.fadeDuration = 0.1f;
            itemButton.colors= colorBlock;
        }
    }

    public void HideUIButtonHeightEffect()
    {
        OpenNameInputState(false);
        if (itemButton != null)
        {
            ColorBlock colorBlock = new ColorBlock();
            colorBlock.normalColor = btnNormalColor;
            colorBlock.pressedColor = btnHeightColor;
            // Unlike RestoreButtonColor, hovering also shows the normal color, so the row gives no
            // hover feedback.
            colorBlock.highlightedColor = btnNormalColor;
            colorBlock.disabledColor = itemButton.colors.disabledColor;
            colorBlock.colorMultiplier = 1;
            colorBlock.fadeDuration = 0.1f;
            itemButton.colors = colorBlock;
        }
    }

    //设置itemToggle 的ison
    public void SetObjectItemToggleState(bool isOn, bool isSetListen = false)
    {
        // With isSetListen true the change only moves the toggle; the thing's active flag and the
        // linked row are not updated.
        if (isSetListen)
        {
            isListen = false;
        }
        if (itemToggle!=null)
        {
            if (itemToggle.isOn!= isOn)
            {
                itemToggle.isOn = isOn;
            }
        }
        if (isSetListen)
        {
            isListen = true;
        }
    }

    public bool GetObjectItemToggleState()
    {
      return  itemToggle.isOn;
    }

    //点选显示特效
    public void OnShowTransformClick()
    {
        if (selectThingObj != null && selectThingObj.gameOjbect!=null)
        {
            // Left Control adds to the selection, left Shift selects the rows between the first
            // selected item's row and this one, and a plain click selects only this thing.
            if (Input.GetKey(KeyCode.LeftControl))
            {
                SelectThing.MultipleSelectObject(selectThingObj, true);
            }
            else if (Input.GetKey(KeyCode.LeftShift))
            {
                if (SelectThing.GetCurrSelectList().Count > 0)
                {
                    SceneObjectRecordUIItem sceneObjIR = SelectThing.GetCurrSelectList()[0].GetComponent<SceneObjectRecordUIItem>();
                    if (sceneObjIR)
                    {
                        ShowObectListManage.SeekAllUIItemWhithStartUIToEndUI(sceneObjIR.objectListItem, this);
                    }
                }
            }
            else
            {
                SelectThing.SimpleObjectSelectEffect(selectThingObj, true);
            }
        }
    }

    //开启nameInput 点击功能
    public void OpenNameInputState(bool  value)
    {
        if (itemNameInput != null && itemNameInput.textComponent!=null)
        {
            // The text takes clicks only while editing, and mouseControl stays off for that time;
            // every call with false turns it back on.
            itemNameInput.textComponent.raycastTarget = value;
            if (value)
            {
                itemNameInput.Select();
                FindUIObject.mouseControl.enabled = false;
            }
            else
            {
                FindUIObject.mouseControl.enabled = true;
            }
        }
    }

    private void HideLineFrame()
    {
        upLineObj.SetActive(false);
        downLineObj.SetActive(false);
        showFrameObj.SetActive(false);
    }

    //计算放置位置 上边界 下边界 里面
    private int PastePos()
    {
        // Result: -1 for no row target, 0 to drop above this row, 1 to drop below it, 2 to drop
        // inside it as a child; itemList must not be empty.
        int value = -1;

        Transform tempTrans = itemList[0];
        if (tempTrans.gameObject != ShowObectListManage.GetViewObj())
        {
            if (tempTrans.gameObject == baseLineObj)
            {
                //父节点如果是群组 且展示子节点
                ObjectListItem objectListItem = tempTrans.parent.GetComponent<ObjectListItem>();
                if (objectListItem.selectThingObj.IsNormalGroup && objectListItem.IsExpand)
                {
                    // The guide line is split at the select button's height: a pointer above it
                    // drops before the row.
                    if (Input.mousePosition.y > itemButton.transform.position.y)
                    {
                        value = 0;
                    }
                    else
                    {
                        // Below the line of an expanded normal group the drop goes inside it
                        // instead of after it.
                        value = 2;
                    }
                }
                else
                {
                    if (Input.mousePosition.y > itemButton.transform.position.y)
                    {
                        value = 0;
                    }
                    else
                    {
                        value = 1;
                    }
                }
            }
            else if (tempTrans.gameObject == itemButton.gameObject)
            {
                ObjectListItem objectListItem = tempTrans.parent.GetComponent<ObjectListItem>();
                // Dropping on the button itself nests into groups and Areas, and places other
                // things after the row.
                if (objectListItem.selectThingObj.IsNormalGroup || objectListItem.selectThingObj.IsArea)
                {
                    value = 2;
                }
                else
                {
                    value = 1;
                }
            }
            else
            {
                // Any other hit leaves the result at -1.
                Debug.Log(tempTrans.name + "____" + tempTrans.parent.name);
            }
        }

        return value;
    }

    private void ShowLineFrame(Transform trans)
    {
        // Shows the same split as PastePos: upper line above the button's height, lower line
        // below, frame when over the button.
        if (trans.gameObject == baseLineObj)
        {
            if (Input.mousePosition.y > itemButton.transform.position.y)
            {
                upLineObj.SetActive(true);
            }
            else
            {
                downLineObj.SetActive(true);
            }
        }
        else if (trans.gameObject == itemButton.gameObject)
        {
            showFrameObj.SetActive(true);
        }
    }

    private bool CanHovingExpand(Transform trans)
    {
        // Only a collapsed normal group hovered on its select button expands by itself.
        if (!IsExpand && trans.gameObject == itemButton.gameObject && selectThingObj.IsNormalGroup)
        {
            return true;
        }
        return false;
    }

    //////
    /// <mark desc="IBeginDragHandler, IDragHandler, IEndDragHandler"></mark>
    /// 
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (searchUIItem != null)
        {
            return;
        }
        // isDraging stays false until OnDrag accepts the selection.
        isDraging = false;

        // The dragged row is selected first, with Control and Shift handled as in a click, so
        // CutThing acts on it.
        OnShowTransformClick();

        SelectThing.CutThing();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (searchUIItem != null)
        {
            return;
        }
        // Dragging works only with exactly one selected thing, and Area or Normal things end the
        // event here.
        if (SelectThing.GetCurrSelectList().Count == 1)
        {
            SceneObjectRecordUIItem sceneObjIR = SelectThing.GetCurrSelectList()[0].GetComponent<SceneObjectRecordUIItem>();
            if (sceneObjIR.objectListItem != null && sceneObjIR.objectListItem.GetThingObject()!=null)
            {
                ThingObject tempObj = sceneObjIR.objectListItem.GetThingObject();
                if (tempObj.ObjectType == ThingObjectType.Area || tempObj.ObjectType == ThingObjectType.Normal)
                {
                    return;
                }
            }
            isDraging = true;

            // The old target's lines are hidden before the new raycast, so only one row shows a
            // marker at a time.
            isHoving = false;
            if (itemList.Count > 0)
            {
                GameObject goBj = itemList[0].gameObject;

                if (goBj != ShowObectListManage.GetViewObj())
                {
                    ObjectListItem objectListItem = goBj.transform.parent.GetComponent<ObjectListItem>();
                    if (objectListItem)
                    {
                        objectListItem.HideLineFrame();
                    }
                }
            }

            // Updates the shared itemList to the topmost valid hit.
            IsPointOverGameObject(Input.mousePosition);

            if (itemList.Count > 0)
            {
                GameObject goBj = itemList[0].gameObject;

                if (goBj != ShowObectListManage.GetViewObj())
                {
                    ObjectListItem objectListItem = goBj.transform.parent.GetComponent<ObjectListItem>();
                    if (objectListItem)
                    {
                        ThingObject copyThing = WeddingManager.Instance.GetCopyThing();
                        bool isCopy = false;
                        // Walks up the parents while each has a SceneObjectRecordUIItem, checking
                        // whether the target is the copy thing or lies inside it; then no marker
                        // or hover is shown.
                        if (objectListItem.selectThingObj == copyThing)
                        {
                            isCopy = true;
                        }
                        else
                        {
                            ThingObject tempParentObj = objectListItem.selectThingObj;
                            while (tempParentObj.ParentThing != null)
                            {
                                if (!tempParentObj.ParentThing.gameOjbect.GetComponent<SceneObjectRecordUIItem>())
                                {
                                    break;
                                }
                                if (tempParentObj == copyThing)
                                {
                                    isCopy = true;
                                    objectListItem = copyThing.GetComponent<SceneObjectRecordUIItem>().objectListItem;
                                    break;
                                }
                                tempParentObj = tempParentObj.ParentThing;
                            }
                        }
                        if (isCopy)
                        {
                            return;
                        }
                        objectListItem.ShowLineFrame(itemList[0].transform);
                        if (objectListItem.CanHovingExpand(itemList[0]))
                        {
                            // OnDrag runs as the pointer moves and resets the timer each time, so
                            // a group expands one second after the pointer stops over it.
                            isHoving = true;
                            curTime = 0;
                        }
                    }
                }
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (searchUIItem != null)
        {
            return;
        }
        isDraging = false;

        if (itemList.Count > 0)
        {
            GameObject goBj = itemList[0].gameObject;

            ObjectListItem objectListItem = null;

            int pastePos = -1;

            bool shouldCopy = false;

            if (goBj != ShowObectListManage.GetViewObj())
            {
                objectListItem = goBj.transform.parent.GetComponent<ObjectListItem>();
                if (objectListItem)
                {
                    objectListItem.HideLineFrame();

                    // PastePos is taken from the target row, since it compares the pointer with
                    // that row's button.
                    pastePos = objectListItem.PastePos();

                    ThingObject parentChild = objectListItem.selectThingObj;//父节点
                    ThingObject currChild = WeddingManager.Instance.GetCopyThing();                    
                    if (parentChild == currChild)
                    {
                        // Dropping on the copy thing or inside it marks shouldCopy, which skips
                        // DragThing below.
                        pastePos = 1;
                        shouldCopy = true;
                    }
                    else
                    {
                        ThingObject tempParentObj = parentChild;
                        while (tempParentObj.ParentThing!=null)
                        {
                            if (!tempParentObj.ParentThing.gameOjbect.GetComponent<SceneObjectRecordUIItem>())
                            {
                                break;
                            }
                            if (tempParentObj == currChild)
                            {
                                pastePos = 1;
                                shouldCopy = true;
                                objectListItem = currChild.GetComponent<SceneObjectRecordUIItem>().objectListItem;
                                break;
                            }
                            tempParentObj = tempParentObj.ParentThing;
                        }
                    }
                }
            }

            if (!shouldCopy)
            {
                // A null row means the list view was hit and DragThing gets a null row with -1; an
                // Area row accepts only a drop inside it, and only when CanPlaceThing is set.
                if (objectListItem == null ||( objectListItem != null && objectListItem.IsPlaceThing(pastePos)))
                {
                    SelectThing.DragThing(objectListItem, pastePos);
                }
            }
        }
        // The copy state and the target are cleared after every drag end, including a drop with no
        // target.
        WeddingManager.Instance.CancelCopyThing();
        itemList.Clear();
    }

    private bool IsPlaceThing(int index)
    {
        // Non-Area things always accept; an Area needs CanPlaceThing and index 2, inside.
        if (selectThingObj.ObjectType != ThingObjectType.Area ||
           (selectThingObj.ObjectType == ThingObjectType.Area && ((WeddingArea)selectThingObj).CanPlaceThing && index == 2))
        {
            return true;
        }
        return false;
    }

    private bool IsPointOverGameObject(Vector2 screenPos)
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = screenPos;
        eventData.pressPosition = screenPos;
        List<RaycastResult> list = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, list);
        if (list.Count > 0)
        {
            // RaycastAll returns results sorted front to back, so index 0 is the topmost UI
            // element under the pointer.
            GameObject goBj = list[0].gameObject;

            ObjectListItem objectListItem = goBj.transform.parent.GetComponent<ObjectListItem>();

            // Accepted hits are the list view itself or direct parts of a row, such as its select
            // button or base line; anything else clears the target.
            if (goBj == ShowObectListManage.GetViewObj() || objectListItem != null)
            {
                itemList.Clear();
                itemList.Add(goBj.transform);
                return true;
            }
        }
        itemList.Clear();
        return false;
    }

}
