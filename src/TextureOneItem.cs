/*
 * One clickable category entry that keeps a single current selection in the static currSelectItem
 * and leaves it highlighted. Highlighting replaces the Selectable's ColorBlock so its normal
 * colour equals the highlighted colour; un-highlighting restores the normal colour captured in
 * Awake. Clicking moves the highlight from the previous selection to this entry and asks the
 * TexturePanleManage set through SetText to load page 1 of this category.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 分类菜单项
/// </summary>
public class TextureOneItem : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    [HideInInspector]
    public ThingCategoryItem thingCategoryItem;

    private TexturePanleManage textureManage;    //显示纹理贴图菜单脚本

    private Color normalColor;
    private Selectable selectable;
    private Text showText;
    /// <summary>
    /// Shared by all entries; TexturePanleManage reads it to get the selected category id, and it
    /// is null when nothing is selected.
    /// </summary>
    public static TextureOneItem currSelectItem;    //当前选择item

    #region 初始化  
    private void Awake()
    {
        selectable = transform.GetComponent<Selectable>();
        // Captured before any highlight changes the colours, so HideHightLight can restore it.
        normalColor = selectable.colors.normalColor;

        Transform tran = transform.Find("Text");
        showText = tran.GetComponent<Text>();
    }
    // Use this for initialization
    void Start()
    {

    }

    private void OnDestroy()
    {
        // Destroying any entry clears the selection, not only the selected one, which drops it
        // whenever the list is rebuilt.
        currSelectItem = null;
    }
    #endregion

    // Update is called once per frame
    void Update()
    {

    }

    #region 操作处理
    //点击
    public void OnPointerClick(PointerEventData eventData)
    {
        if (null == currSelectItem)
        {
            currSelectItem = this;
        }
        else if(currSelectItem != this)
        {
            currSelectItem.HideHightLight();
            currSelectItem = this;
        }
        ShowHightLight();
        // The load is requested again even when the already selected entry is clicked.
        textureManage.LoadTextureData(thingCategoryItem.Id, 1);
    }

    //鼠标进入
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hover highlights every entry; OnPointerExit removes it again unless the entry is
        // selected.
        ShowHightLight();
    }

    #region 自定义函数
    /// <summary>
    /// 设置名字
    /// </summary>
    /// <param name="data"></param>
    /// <param name="showTexture"></param>
    public void SetText(ThingCategoryItem data, TexturePanleManage showTexture)
    {
        textureManage = showTexture;
        thingCategoryItem = data;
        if (null != showText)
        {
            showText.text = data.Name;
        }
    }

    /// <summary>
    /// 显示高亮
    /// </summary>
    public void ShowHightLight()
    {
        // A fresh ColorBlock starts empty, so every field is set here, with multiplier 1 and a 0.1
        // second fade.
        ColorBlock block = new ColorBlock();
        block.normalColor = selectable.colors.highlightedColor;
        block.highlightedColor = selectable.colors.highlightedColor;
        block.pressedColor = selectable.colors.pressedColor;
        block.disabledColor = selectable.colors.disabledColor;
        block.colorMultiplier = 1;
        block.fadeDuration = 0.1f;

        selectable.colors = block;
    }

    /// <summary>
    /// 隐藏
    /// </summary>
    public void HideHightLight()
    {
        ColorBlock block = new ColorBlock();
        block.normalColor = normalColor;
        block.highlightedColor = selectable.colors.highlightedColor;
        block.pressedColor = selectable.colors.pressedColor;
        block.disabledColor = selectable.colors.disabledColor;
        block.colorMultiplier = 1;
        block.fadeDuration = 0.1f;

        selectable.colors = block;
    }
    #endregion

    //鼠标离开
    public void OnPointerExit(PointerEventData eventData)
    {
        // The selected entry keeps its highlight after the pointer leaves.
        if (currSelectItem != this)
        {
            HideHightLight();
        }
    }
    #endregion
}
