/*
 * Acts as one clickable replacement-category button whose selection is shared through the static
 * currSelectItem. Hovering lights the button, and leaving it turns the light off unless it is the
 * selected one. Clicking moves the highlight from the previous selection to this item and asks the
 * manager for page 1 of its category. SetText must run before any click, since it supplies the
 * category data and the manager used by the request.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OneReplaceItem : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    [HideInInspector]
    public ThingCategoryItem thingCategoryItem;
    private RecplaceThingManage replaceManage;
    private Color normalColor;
    private Selectable selectable;
    private Text showText;//分类名称
    public static OneReplaceItem currSelectItem;
    void Awake()
    {
        selectable = transform.GetComponent<Selectable>();
        // Cached before ShowHightLight overwrites the colors, so HideHightLight can put the
        // original normal color back.
        normalColor = selectable.colors.normalColor;
        showText = transform.Find("Text").GetComponent<Text>();
    }
    void Start()
    {

    }
    void OnDestroy()
    {
        // Destroying any item, selected or not, sets the shared selection to null.
        currSelectItem = null;
    }
    void Update()
    {
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        // Covers the first click after the list is rebuilt; clicking the already selected item
        // only re-highlights it and repeats the request.
        if (currSelectItem == null)
        {
            currSelectItem = this;
        }
        else if (currSelectItem != this)
        {
            currSelectItem.HideHightLight();
            currSelectItem = this;
        }
        ShowHightLight();
        StartCoroutine(replaceManage.RequestMaterialTexture(thingCategoryItem.Id, 1, replaceManage.type, replaceManage.divideAreaType));
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        ShowHightLight();
    }

    public void SetText(ThingCategoryItem data, RecplaceThingManage replaceMg)
    {
        replaceManage = replaceMg;
        thingCategoryItem = data;
        if (showText != null)
        {
            showText.text = data.Name;
        }
    }
    /// <summary>
    /// 显示高亮
    /// </summary>
    public void ShowHightLight()
    {
        ColorBlock tempColor;
        // A fresh ColorBlock starts with default fields, so the multiplier and fade time are set
        // explicitly below.
        tempColor = new ColorBlock();
        // Setting the normal color to the highlighted color keeps the button lit after the pointer
        // leaves.
        tempColor.normalColor = selectable.colors.highlightedColor;
        tempColor.highlightedColor = selectable.colors.highlightedColor;
        tempColor.pressedColor = selectable.colors.pressedColor;
        tempColor.disabledColor = selectable.colors.disabledColor;
        tempColor.colorMultiplier = 1;
        tempColor.fadeDuration = 0.1f;
        selectable.colors = tempColor;
    }
    /// <summary>
    /// 取消高亮
    /// </summary>
    public void HideHightLight()
    {
        ColorBlock tempColor;
        tempColor = new ColorBlock();
        tempColor.normalColor = normalColor;
        tempColor.highlightedColor = selectable.colors.highlightedColor;
        tempColor.pressedColor = selectable.colors.pressedColor;
        tempColor.disabledColor = selectable.colors.disabledColor;
        tempColor.colorMultiplier = 1;
        tempColor.fadeDuration = 0.1f;
        selectable.colors = tempColor;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (currSelectItem != this)
        {
            HideHightLight();
        }
    }
}
