/*
 * Turns each category button in a list into a single-selection toggle. Clicking one highlights it,
 * uses the shared static currSelectItem to clear the highlight on the previous choice, and asks
 * the DivThingPlaneManage passed in SetText to load page 1 of that category. Hovering shows the
 * highlight, and leaving removes it unless the item is the current selection. Highlighting
 * replaces the Selectable's whole ColorBlock, so the normal color captured in Awake is what later
 * restores the plain look.
 */
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class DivOneThingItem : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler,IPointerExitHandler  {

    [HideInInspector]
    public ThingCategoryItem thingCategoryItem;

    private DivThingPlaneManage divThingPlaneManage;
    private Color normalColor;
    private Selectable selectable;
    private Text showText;
    /// <summary>
    /// Shared by every instance, so only one item at a time keeps its highlight.
    /// </summary>
    public static DivOneThingItem currSelectItem;

    // Use this for initialization
    void Awake()
    {
        selectable = transform.GetComponent<Selectable>();
        // Captured before any highlight swap so HideHightLight can put the original color back.
        normalColor = selectable.colors.normalColor;
        showText = transform.Find("Text").GetComponent<Text>();
    }

    void Start () {
    }

    void OnDestroy()
    {
        // Clears the shared selection whenever any item is destroyed, not only the selected one.
        currSelectItem = null;
    }

    // Update is called once per frame
    void Update () {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
       
        if (currSelectItem == null)
        {
            currSelectItem = this;
        }
        else if (currSelectItem != this) {
            currSelectItem.HideHightLight();
            currSelectItem = this;
        }
        ShowHightLight();
        // Needs SetText to have run first, since divThingPlaneManage and thingCategoryItem are
        // only assigned there.
        divThingPlaneManage.LoadData(thingCategoryItem.Id, 1);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        ShowHightLight();
    }

    public void SetText(ThingCategoryItem data, DivThingPlaneManage showTexture) {
        divThingPlaneManage = showTexture;
        thingCategoryItem = data;
        if (showText != null)
        {
            showText.text = data.Name;
        }
    }

    public void ShowHightLight()
    {
        ColorBlock colorBlock = new ColorBlock();
        // Copying the highlighted color into the normal slot keeps the item looking highlighted
        // after the pointer leaves.
        colorBlock.normalColor = selectable.colors.highlightedColor;
        colorBlock.highlightedColor = selectable.colors.highlightedColor;
        colorBlock.pressedColor = selectable.colors.pressedColor;
        colorBlock.disabledColor = selectable.colors.disabledColor;
        colorBlock.colorMultiplier = 1;
        colorBlock.fadeDuration = 0.1f;
        selectable.colors = colorBlock;
    }

    public void HideHightLight()
    {
        ColorBlock colorBlock = new ColorBlock();
        colorBlock.normalColor = normalColor;
        colorBlock.highlightedColor = selectable.colors.highlightedColor;
        colorBlock.pressedColor = selectable.colors.pressedColor;
        colorBlock.disabledColor = selectable.colors.disabledColor;
        colorBlock.colorMultiplier = 1;
        colorBlock.fadeDuration = 0.1f;
        selectable.colors = colorBlock;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (currSelectItem != this) {
            HideHightLight();
        }
    }
}
