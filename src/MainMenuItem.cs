/*
 * Builds one entry of a top menu bar as a Toggle whose child DropItemList opens as a drop-down.
 * TopFuctionPanelManage creates each entry from a prefab and calls SetShowName first, which runs
 * InitData to cache child parts and join the parent's ToggleGroup. Only after that are
 * GetShowWidth, CreateDropItemUI and AddDropItemListHeight usable. The static isShowList flag is
 * shared by every entry: pressing one entry sets it, after which hovering another entry turns that
 * one on, and a left click outside the open list clears it. Opening a list runs
 * SetShowMenuItemState, which enables or disables the list's DropItems from the current editor
 * state.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainMenuItem : Toggle
{
    /// <summary>
    /// Padding added on each side of the measured text width in SetBackWidth, so a value of 12 adds
    /// 24 units in total.
    /// </summary>
    private float spaceWidth = 12;
    /// <summary>
    /// Shared by all entries and true once any entry is pressed, so hovering another entry opens
    /// it. InitData, OnDestroy and an outside click in Update reset it.
    /// </summary>
    public static bool isShowList = false;
    Text nameText;
    Transform dropItemListTrans;
    /// <summary>
    /// Highlight color captured from the inspector colors in InitData. ShowHeightColor and
    /// HideHeightColor rebuild the color block from it, so it is the default Color until InitData
    /// has run.
    /// </summary>
    Color heightColor;
    RectTransform rectTransform;
    /// <summary>
    /// Toggle found on this GameObject by InitData; the open state and the value-changed listener
    /// go through it.
    /// </summary>
    Toggle menuToggle;

    protected override void Start()
    {
        base.Start();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // On destroy the list is hidden and the shared flag cleared, so a destroyed open entry
        // does not leave the other entries opening on hover.
        if (dropItemListTrans != null)
            dropItemListTrans.gameObject.SetActive(false);
        isShowList = false;
        if (menuToggle != null)
            menuToggle.onValueChanged.RemoveListener(OnToggleChangeClick);
    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    public void InitData()
    {
        rectTransform = transform.GetComponent<RectTransform>();
        menuToggle = transform.GetComponent<Toggle>();
        // Entries start closed. Joining the parent's ToggleGroup means turning one entry on turns
        // the others off, which reaches their OnToggleChangeClick(false) and hides their lists.
        menuToggle.isOn = false;
        menuToggle.group = transform.parent.GetComponent<ToggleGroup>();
        nameText = transform.Find("Text").GetComponent<Text>();
        dropItemListTrans = transform.Find("DropItemList");
        heightColor = colors.highlightedColor;
        dropItemListTrans.gameObject.SetActive(false);
        isShowList = false;
        // Clearing the runtime listeners first stops repeated InitData calls, such as the one in
        // each SetShowName, from registering OnToggleChangeClick more than once.
        menuToggle.onValueChanged.RemoveAllListeners();
        menuToggle.onValueChanged.AddListener(OnToggleChangeClick);
    }

    /// <summary>
    /// 通过Name设定显示
    /// </summary>
    public void SetShowName(string name)
    {
        // InitData runs here, so SetShowName must come before every other public call that reads
        // the cached fields.
        InitData();
        nameText.text = name;
        // The width is fitted after the text is set, because SetBackWidth measures the current
        // string.
        SetBackWidth(nameText, rectTransform);
    }
    /// <summary>
    /// 设置背景
    /// </summary>
    void SetBackWidth(Text showText, RectTransform rect)
    {
        Font font = showText.font;
        // Glyphs must be requested into the font texture for this size and style before
        // GetCharacterInfo can report their metrics.
        font.RequestCharactersInTexture(showText.text, showText.fontSize, showText.fontStyle);
        CharacterInfo info = new CharacterInfo();
        float preWidth = 0;
        char[] chars = showText.text.ToCharArray();
        // Sums each glyph's horizontal advance to get the rendered width of the text.
        foreach (var c in chars)
        {
            font.GetCharacterInfo(c, out info, showText.fontSize, showText.fontStyle);
            preWidth += info.advance;
        }
        // The new width is the text width, minus the Text's own sizeDelta.x, plus padding on both
        // sides. For example, advances summing to 48 with a Text sizeDelta.x of 0 and spaceWidth
        // 12 give 48 - 0 + 24 = 72. The height is kept, and empty text gives 24 minus that
        // sizeDelta.x.
        rect.sizeDelta = new Vector2(preWidth - showText.rectTransform.sizeDelta.x + spaceWidth * 2, rect.sizeDelta.y);
    }
    /// <summary>
    /// 增加下拉菜单的高度
    /// </summary>
    public void AddDropItemListHeight(float height)
    {
        RectTransform dropRect = dropItemListTrans.GetComponent<RectTransform>();
        // Only the height grows, by the given amount added to the current value, so repeated calls
        // accumulate.
        dropRect.sizeDelta = new Vector2(dropRect.sizeDelta.x, dropRect.sizeDelta.y + height);
    }
    /// <summary>
    /// 设定选择状态
    /// </summary>
    public void SetMenuToggleSelectState(bool value)
    {
        menuToggle.isOn = value;
    }

    public float GetShowWidth()
    {
        // Read after SetShowName has resized the rect; TopFuctionPanelManage adds these widths
        // together to size the menu bar.
        return rectTransform.rect.width;
    }
    /// <summary>
    /// 生成预制件UI
    /// </summary>
    public void CreateDropItemUI(string byName, string showName)
    {
        // Building the drop-down rows is left to the DropItemList component on the DropItemList
        // child.
        DropItemList dropItemList = dropItemListTrans.GetComponent<DropItemList>();
        dropItemList.LoadDropItemUI(byName, showName);
    }

    private void Update()
    {
        // Fires only on a left-button press while this entry's list is open and the pointer is
        // outside both the entry and its list. Clicks on the entry itself are left to the toggle.
        if (Input.GetMouseButtonDown(0) && dropItemListTrans.gameObject.activeSelf && !RectTransformUtility.RectangleContainsScreenPoint(rectTransform, Input.mousePosition) && !RectTransformUtility.RectangleContainsScreenPoint(dropItemListTrans.GetComponent<RectTransform>(), Input.mousePosition))
        {
            if (!dropItemListTrans.gameObject.activeSelf)
            {
                menuToggle.isOn = false;
                dropItemListTrans.gameObject.SetActive(false);
            }
            else
            {
                if (!RectTransformUtility.RectangleContainsScreenPoint(dropItemListTrans.GetComponent<RectTransform>(), Input.mousePosition))
                {
                    // Closing by an outside click also ends hover-to-open mode for every entry,
                    // because it clears the shared flag.
                    isShowList = false;
                    menuToggle.isOn = false;
                    dropItemListTrans.gameObject.SetActive(false);
                }
            }
        }
    }

    public void OnToggleChangeClick(bool value)
    {
        if (value)
        {
            // Turning on flips the list's active state, so a second turn-on while the list is
            // already shown hides it instead.
            dropItemListTrans.gameObject.SetActive(!dropItemListTrans.gameObject.activeSelf);
            if (dropItemListTrans.gameObject.activeSelf)
            {
                // The coroutine runs up to its first yield at once, so item states are set in the
                // same frame the list appears. transform.name is the group byName assigned by
                // TopFuctionPanelManage and is the key into dicAllMenuItem.
                StartCoroutine(SetShowMenuItemState(transform.name));
            }
        }
        else
        {
            // Turning off, for example because another entry in the ToggleGroup turned on, always
            // hides the list.
            dropItemListTrans.gameObject.SetActive(false);
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        // Only marks hover-to-open mode; the base press handler is not called, and the on/off
        // change still comes from the toggle's click handling.
        if (!isShowList)
            isShowList = true;
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        // Restores the highlight color before the base hover transition uses it, since
        // HideHeightColor may have replaced it with the normal color.
        ShowHeightColor();
        base.OnPointerEnter(eventData);
        if (isShowList)
        {
            // In hover-to-open mode, entering an entry opens it, and the ToggleGroup closes
            // whichever entry was open.
            menuToggle.isOn = true;
        }
    }
    IEnumerator SetShowMenuItemState(string Name)
    {
        // Enables or disables the DropItems registered under Name in
        // TopFuctionPanelManage.dicAllMenuItem, choosing per group by item GameObject name and
        // editor state. A name with no entry or no matching case changes nothing, and items whose
        // names a case does not test keep their previous state.
        if (TopFuctionPanelManage.dicAllMenuItem.ContainsKey(Name))
        {
            switch (Name)
            {
                case "Start":
                    {
                        List<DropItem> itemList = TopFuctionPanelManage.dicAllMenuItem[Name];
                        for (int i = 0; i < itemList.Count; i++)
                        {
                            // Start group: in thing-edit mode both case-save items are disabled.
                            // Otherwise they are disabled while kTModelManage holds a model and
                            // enabled when it holds none.
                            if (WeddingManager.Instance.IsEditThingMode)
                            {
                                if (itemList[i].gameObject.name == "SaveCase" || itemList[i].gameObject.name == "SaveNewCase")
                                {
                                    itemList[i].DisableButtonEvent();
                                }
                            }
                            else
                            {
                                if (itemList[i].gameObject.name == "SaveCase" || itemList[i].gameObject.name == "SaveNewCase")
                                {
                                    if (FindUIObject.kTModelManage.GetModel() != null)
                                    {
                                        itemList[i].DisableButtonEvent();
                                    }
                                    else
                                    {
                                        itemList[i].OpenButtonEvent();
                                    }
                                }
                            }
                        }
                        break;
                    }
                case "Source":
                    {
                        List<DropItem> itemList = TopFuctionPanelManage.dicAllMenuItem[Name];
                        for (int i = 0; i < itemList.Count; i++)
                        {
                            // Source group in thing-edit mode: the two thing-save items follow
                            // CanSaveThing, and every other item follows whether the
                            // controllFuction panel is active.
                            if (WeddingManager.Instance.IsEditThingMode)
                            {
                                if (itemList[i].gameObject.name == "SaveThing" || itemList[i].gameObject.name == "SaveNewThing")
                                {
                                    if (!WeddingManager.Instance.CanSaveThing())
                                    {
                                        itemList[i].DisableButtonEvent();
                                    }
                                    else
                                    {
                                        itemList[i].OpenButtonEvent();
                                    }
                                }
                                else
                                {
                                    if (!FindUIObject.topPanelManage.controllFuction.gameObject.activeSelf)
                                    {
                                        itemList[i].DisableButtonEvent();
                                    }
                                    else
                                    {
                                        itemList[i].OpenButtonEvent();
                                    }
                                }
                            }
                            else
                            {
                                // Outside thing-edit mode, hall layout mode disables every item.
                                // Otherwise every item is disabled while controllFuction is
                                // inactive; when it is active, the thing-save items stay disabled
                                // and the rest are enabled.
                                if (WeddingManager.Instance.IsHallLayoutMode)
                                {
                                    itemList[i].DisableButtonEvent();
                                }
                                else
                                {
                                    if (!FindUIObject.topPanelManage.controllFuction.gameObject.activeSelf)
                                    {
                                        itemList[i].DisableButtonEvent();
                                    }
                                    else
                                    {
                                        if (itemList[i].gameObject.name == "SaveThing" || itemList[i].gameObject.name == "SaveNewThing")
                                        {
                                            itemList[i].DisableButtonEvent();
                                        }
                                        else
                                        {
                                            itemList[i].OpenButtonEvent();
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
                case "Editor":
                    {
                        List<DropItem> itemList = TopFuctionPanelManage.dicAllMenuItem[Name];
                        for (int i = 0; i < itemList.Count; i++)
                        {
                            if (itemList[i].gameObject.name == "Move" || itemList[i].gameObject.name == "Rotate" || itemList[i].gameObject.name == "Scale")
                            {
                                // Move, Rotate and Scale are enabled only when at least one object
                                // is selected and hall layout mode is off.
                                if (SelectThing.GetCurrSelectList().Count == 0 || WeddingManager.Instance.IsHallLayoutMode)
                                {
                                    itemList[i].DisableButtonEvent();
                                }
                                else
                                {
                                    itemList[i].OpenButtonEvent();
                                }
                            }
                        }
                        break;
                    }
                case "Manage":
                    {
                        List<DropItem> itemList = TopFuctionPanelManage.dicAllMenuItem[Name];
                        for (int i = 0; i < itemList.Count; i++)
                        {
                            if (itemList[i].gameObject.name == "ChangeHall" || itemList[i].gameObject.name == "ChangeCase")
                            {
                                // Hall and case switching is disabled in thing-edit or hall layout
                                // mode and enabled otherwise.
                                if (WeddingManager.Instance.IsEditThingMode || WeddingManager.Instance.IsHallLayoutMode)
                                {
                                    itemList[i].DisableButtonEvent();
                                }
                                else
                                {
                                    if (itemList[i].gameObject.name == "ChangeHall" || itemList[i].gameObject.name == "ChangeCase")
                                    {
                                        itemList[i].OpenButtonEvent();
                                    }
                                }
                            }
                        }
                        break;
                    }
                case "Help":
                    List<DropItem> helpItemList = TopFuctionPanelManage.dicAllMenuItem[Name];
                    for (int i = 0; i < helpItemList.Count; i++)
                    {
                        if (helpItemList[i].gameObject.name == "ClientShortCut" || helpItemList[i].gameObject.name == "AttributeSet")
                        {
                            // ClientShortCut and AttributeSet follow
                            // FindUIObject.isShowCaseHallCloseBut.
                            if (FindUIObject.isShowCaseHallCloseBut)
                            {
                                helpItemList[i].OpenButtonEvent();
                            }
                            else
                            {
                                helpItemList[i].DisableButtonEvent();
                            }
                        }
                    }
                    break;
                case "KTBoard":
                    {
                        List<DropItem> itemList = TopFuctionPanelManage.dicAllMenuItem[Name];
                        for (int i = 0; i < itemList.Count; i++)
                        {
                            if (itemList[i].gameObject.name == "SaveKT" || itemList[i].gameObject.name == "SaveNewKT")
                            {
                                // The KTBoard save items need a model, which is the opposite test
                                // of the Start group; all other KTBoard items are always enabled.
                                if (FindUIObject.kTModelManage.GetModel() != null)
                                {
                                    itemList[i].OpenButtonEvent();
                                }
                                else
                                {
                                    itemList[i].DisableButtonEvent();
                                }
                            }
                            else
                            {
                                itemList[i].OpenButtonEvent();
                            }
                        }
                    }
                    break;
            }
            // All work is done before this single yield, which only makes the method usable with
            // StartCoroutine.
            yield return null;
        }
    }

    /// <summary>
    /// 设置自定义颜色
    /// </summary>
    public void ShowHeightColor()
    {
        // A default ColorBlock has every color and the multiplier at zero, so each field is set.
        // Highlight and press use the captured heightColor, and disabled reuses the normal color.
        ColorBlock cb = new ColorBlock();
        cb.normalColor = colors.normalColor;
        cb.highlightedColor = heightColor;
        cb.pressedColor = heightColor;
        cb.disabledColor = colors.normalColor;
        cb.colorMultiplier = 1;
        cb.fadeDuration = 0.1f;
        colors = cb;
    }
    public void HideHeightColor()
    {
        ColorBlock cb = new ColorBlock();
        cb.normalColor = colors.normalColor;
        // Hover shows the normal color, so the highlight stays off until ShowHeightColor runs; the
        // press color stays heightColor.
        cb.highlightedColor = colors.normalColor;
        cb.pressedColor = heightColor;
        cb.disabledColor = colors.normalColor;
        cb.colorMultiplier = 1;
        cb.fadeDuration = 0.1f;
        colors = cb;
    }
}
