/*
 * Runs the 2D hall editor's item palette and its material browser. DrawUIItem entries either arm a
 * line brush or load a scene element into the plan, depending on FindUIObject.drawLineType;
 * DrawData and SceneElementData carry what an entry loads. MaterialPanleManage links
 * MaterialOneClassify, a category list filled from ThingCategoryManager, to ShowMaterialManage,
 * which requests one page of materials for the chosen category and builds ShowMaterialItem cells.
 * Clicking a downloaded cell does one of two things: it hands a texture copy to Select2DTexture,
 * which follows the mouse until a left click paints the plane under it, or it applies the material
 * to the first selected 3D model. The selected category is shared through the static
 * MaterialOneItem.currSelectItem.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DrawLineUtility;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine.Events;

/// <summary>
/// Palette entry in the 2D editor. A pointer press runs OnClickChange, and hovering shows the frame
/// image. Whoever builds the entry must assign drawData; without it a press does nothing.
/// </summary>
public class DrawUIItem : MonoBehaviour, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler, UnityEngine.EventSystems.IPointerDownHandler
{
    public DrawData drawData;
    private Text showText;
    private Image showImage;
    private Image showFrame;
    void Awake()
    {
        // Child paths are fixed: the prefab must contain "line", "ImageNode/Icon" and "Text". If
        // Find returns null for any of them, the GetComponent call on it throws here.
        showFrame = transform.Find("line").GetComponent<Image>();
        showImage = transform.Find("ImageNode/Icon").GetComponent<Image>();
        showText = transform.Find("Text").GetComponent<Text>();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDestroy()
    {

    }

    /// <summary>
    /// Reacts on pointer down rather than waiting for a full click.
    /// </summary>
    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        OnClickChange();
    }

    public void SetShowItem(Sprite sprite, string lable)
    {
        showImage.sprite = sprite;
        showText.text = lable;
    }

    /// <summary>
    /// Picks the action from the editor mode and the entry type. In Classic mode, a Line entry arms
    /// the point-line brush. An element entry clears any selection, hides the property panel,
    /// cancels drawing and loads its element. In AreaDivide mode the same steps run against
    /// DivideManage, but an element entry only clears the selection and loads nothing. Any other
    /// drawLineType is ignored.
    /// </summary>
    public void OnClickChange()
    {
        if (drawData != null)
        {
            if (FindUIObject.drawLineType == DrawLineType.Classic)
            {
                FindUIObject.scalePointManage.HideDragPoint();
                // Only the Classic branch disables the 2D ratio button; the AreaDivide branch
                // leaves it as it is.
                FindUIObject.topPanelManage.controllFuction.show2DRatoBut.interactable = false;
                if (drawData.drawHallType == DrawHallType.Line)
                {
                    // The brush is set up only when ClickCount is 0; a press at any other count
                    // changes nothing.
                    if (PointLineManage.ClickCount == 0)
                    {
                        PointLineManage.InitDrawState();
                        PointLineManage.brushType = PointLineManage.BrushType.PointLine;
                        FindUIObject.drawClassicManage.tipControllNode.SetActive(true);
                        UIThingElement.ClearTableList();
                    }
                }
                else
                {
                    /// 取消选中状态
                    if (PointLineManage.colliderObj != null)
                    {
                        PointLineManage.CancleSelectState(PointLineManage.colliderObj);
                    }
                    UIThingElement.ClearTableList();
                    FindUIObject.show2DProperty.HideAtrribute();
                    /// 加载场景元素
                    PointLineManage.CancleDrawControll();

                    // Stage, Welcome, Sign and Food areas may exist only once. CheckAnchorLoad
                    // returns true when the hall layout already holds that anchor and shows the
                    // message box, and the return then skips loading. Other element types load
                    // without this check.
                    if (drawData.drawHallType == DrawHallType.Element)
                    {
                        if (drawData.sceneEelement != null)
                        {
                            if (drawData.sceneEelement.elementType == UIThingElement.ElementType.Stage)
                            {
                                if (FindUIObject.CheckAnchorLoad(FenvoVan.CRThingType.Stage, true, "已存在舞台，不能再加入舞台"))
                                    return;
                            }
                            else if (drawData.sceneEelement.elementType == UIThingElement.ElementType.Welcome)
                            {
                                if (FindUIObject.CheckAnchorLoad(FenvoVan.CRThingType.Welcome, true, "已存在迎宾区，不能再加入迎宾区"))
                                    return;
                            }
                            else if (drawData.sceneEelement.elementType == UIThingElement.ElementType.Sign)
                            {
                                if (FindUIObject.CheckAnchorLoad(FenvoVan.CRThingType.Sign, true, "已存在签到区，不能再加入签到区"))
                                    return;
                            }
                            else if (drawData.sceneEelement.elementType == UIThingElement.ElementType.Food)
                            {
                                if (FindUIObject.CheckAnchorLoad(FenvoVan.CRThingType.Food, true, "已存在甜品区，不能再加入甜品区"))
                                    return;
                            }
                            DrawClassifManage.LoadSceneElement(drawData.sceneEelement, null, true);
                        }
                    }
                    else
                    {
                        // Entries whose drawHallType is neither Line nor Element load their
                        // sceneEelement directly, with no uniqueness check.
                        DrawClassifManage.LoadSceneElement(drawData.sceneEelement, null, true);
                    }
                }
            }
            else if (FindUIObject.drawLineType == DrawLineType.AreaDivide)
            {
                FindUIObject.scalePointManage.HideDragPoint();
                if (drawData.drawHallType == DrawHallType.Line)
                {
                    // Same ClickCount guard as in the Classic branch, but on DivideManage's
                    // counter, and the table list is not cleared here.
                    if (DivideManage.ClickCount == 0)
                    {
                        DivideManage.InitDrawState();
                        DivideManage.brushType = DivideManage.BrushType.PointLine;
                        FindUIObject.drawClassicManage.tipControllNode.SetActive(true);
                    }
                }
                else
                {
                    /// 取消选中状态
                    if (DivideManage.colliderObj != null)
                    {
                        DivideManage.CancleSelectState(DivideManage.colliderObj);
                    }
                    UIThingElement.ClearTableList();
                    FindUIObject.show2DProperty.HideAtrribute();
                    // Unlike Classic mode, nothing is loaded after drawing is cancelled.
                    DivideManage.CancleDrawControll();
                }
            }
        }
    }

    public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // The frame only marks hover; OnPointerExit hides it again.
        showFrame.gameObject.SetActive(true);
    }

    public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
        showFrame.gameObject.SetActive(false);
    }
}
/// <summary>
/// Describes one palette entry. drawHallType defaults to Element, so an entry built without setting
/// it takes the element-loading path in OnClickChange.
/// </summary>
public class DrawData
{
    public DrawHallType drawHallType = DrawHallType.Element;
    public string ClassificSpritePath;
    public string ShowName;
    public string ByName;
    /// <summary>
    /// Read only for entries that are not Line; a Line entry never looks at it.
    /// </summary>
    public SceneElementData sceneEelement;
}

/// <summary>
/// Placement values for one scene element, passed whole to DrawClassifManage.LoadSceneElement.
/// elementType decides whether the uniqueness check in OnClickChange applies.
/// </summary>
public class SceneElementData
{
    public UIThingElement.ElementType elementType;
    public Vector2 Pos;
    public string Name;
    public float Length;
    public float Width;
    public float Angle;
    public float XScale;
    public float YScale;
    public float Height;
}
/// <summary>
/// Left-hand category list of the material browser. InitData must run first: it caches the content
/// node and the GridLayoutGroup top padding, vertical spacing and cell height that
/// ChangeGridGroupHeight uses.
/// </summary>
public class MaterialOneClassify : MonoBehaviour
{
    List<RectTransform> gridItemList = new List<RectTransform>();
    Transform gridGroupTran;
    float topHeight;
    float spaceHeight;
    float cellHeight;
    public void InitData()
    {
        gridGroupTran = transform.Find("Viewport/Content");
        var gridGroupLayout = gridGroupTran.GetComponent<GridLayoutGroup>();
        topHeight = gridGroupLayout.padding.top;
        spaceHeight = gridGroupLayout.spacing.y;
        cellHeight = gridGroupLayout.cellSize.y;
    }

	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    /// <summary>
    /// Empties the list and destroys the old cells before waiting on the category request, so old
    /// entries are gone while the request is pending.
    /// </summary>
    public IEnumerator LoadMenuCategoryData(MaterialPanleManage materialMg)
    {
        gridItemList.Clear();
        ClearPreData();
        yield return LoadCategory(materialMg);
    }

    IEnumerator LoadCategory(MaterialPanleManage materialMg)
    {
        // Waits for the Material category request, then builds the cells from
        // GetMaterialCategoryList; the content height is set only after every cell exists.
        yield return ThingCategoryManager.RequestCategory(ThingCategoryType.Material, false);
        LoadOneMenuUI(ThingCategoryManager.GetMaterialCategoryList(), materialMg);
        ChangeGridGroupHeight();
    }

    /// <summary>
    /// Creates one cell per category, in list order. The first cell is highlighted, becomes the
    /// shared selection and at once loads page 1 of its materials, so the browser opens on the
    /// first category. An empty list creates no cells, selects nothing and requests no materials.
    /// </summary>
    void LoadOneMenuUI(List<ThingCategoryItem> categoryList, MaterialPanleManage materialMg)
    {
        for (int i = 0; i < categoryList.Count; i++)
        {
            var cell = Instantiate(Resources.Load<GameObject>("2DHall/UIPrefabe/OneMaterialItem"));
            if (cell)
            {
                cell.transform.SetParent(gridGroupTran);
                cell.transform.localScale = Vector3.one;
                var item = cell.GetComponent<MaterialOneItem>();
                item.SetText(categoryList[i], materialMg);
                if (i == 0)
                {
                    item.ShowHightLight();
                    MaterialOneItem.currSelectItem = item;
                    materialMg.LoadMaterialData(categoryList[i].Id, 1);
                }
            }
            gridItemList.Add(cell.GetComponent<RectTransform>());
        }
    }

    /// <summary>
    /// Children are destroyed immediately, from the last index down, so indices stay valid. Each
    /// MaterialOneItem.OnDestroy therefore clears currSelectItem before the new first cell sets it.
    /// </summary>
    void ClearPreData()
    {
        for (int i = gridGroupTran.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(gridGroupTran.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Treats the grid as a single column: height = count × (cell + spacing) + top padding + 20.
    /// For 6 items with cell 40, spacing 5 and padding 10, that is 6 × 45 + 10 + 20 = 300. With no
    /// items the previous height is kept.
    /// </summary>
    void ChangeGridGroupHeight()
    {
        if (gridItemList.Count > 0)
        {
            float totalHeight = gridItemList.Count * (cellHeight + spaceHeight) + topHeight + 20;
            var contentUIRect = gridGroupTran.GetComponent<RectTransform>();
            contentUIRect.sizeDelta = new Vector2(contentUIRect.sizeDelta.x, totalHeight);
        }
    }
}
/// <summary>
/// One category entry. Selection is a single static reference shared by all entries. Highlighting
/// works by swapping the Selectable's ColorBlock, not through the Selectable's own state.
/// </summary>
public class MaterialOneItem : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    [HideInInspector]public ThingCategoryItem thingCategoryItem;
    MaterialPanleManage materialManage;
    Color normalColor;
    Selectable selectable;
    Text showText;
    public static MaterialOneItem currSelectItem;
    void Awake()
    {
        selectable = transform.GetComponent<Selectable>();
        // The normal colour is captured before ShowHightLight replaces it, so HideHightLight can
        // put it back.
        normalColor = selectable.colors.normalColor;
        showText = transform.Find("Text").GetComponent<Text>();
    }

	// Use this for initialization
	void Start ()
    {
		
	}

    void OnDestroy()
    {
        // Any destroyed entry resets the shared selection, whether or not it was the selected one.
        currSelectItem = null;
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    /// <summary>
    /// Moves the highlight from the previous selection to this entry, then loads page 1 of this
    /// category. Clicking the already selected entry reloads its first page.
    /// </summary>
    public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (currSelectItem == null)
        {
            currSelectItem = this;
        }
        else
        {
            if (currSelectItem != this)
            {
                currSelectItem.HideHightLight();
                currSelectItem = this;
            }
        }
        ShowHightLight();
        materialManage.LoadMaterialData(thingCategoryItem.Id, 1);
    }

    /// <summary>
    /// Hover reuses the selection highlight; OnPointerExit removes it again unless this entry is
    /// the current selection.
    /// </summary>
    public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
    {
        ShowHightLight();
    }

    /// <summary>
    /// SetText must run before any click, because OnPointerClick calls the stored materialMg. If
    /// the Text child was not found in Awake, the label is left unchanged.
    /// </summary>
    public void SetText(ThingCategoryItem data, MaterialPanleManage materialMg)
    {
        materialManage = materialMg;
        thingCategoryItem = data;
        if (showText != null)
        {
            showText.text = data.Name;
        }
    }

    /// <summary>
    /// Builds a fresh ColorBlock whose normal colour is the highlighted colour, so the entry stays
    /// lit without the pointer over it. The other colours are copied over, colorMultiplier is set
    /// to 1 and fadeDuration to 0.1 seconds.
    /// </summary>
    public void ShowHightLight()
    {
        ColorBlock color = new ColorBlock();
        color.normalColor = selectable.colors.highlightedColor;
        color.highlightedColor = selectable.colors.highlightedColor;
        color.pressedColor = selectable.colors.pressedColor;
        color.disabledColor = selectable.colors.disabledColor;
        color.colorMultiplier = 1;
        color.fadeDuration = 0.1f;
        selectable.colors = color;
    }

    /// <summary>
    /// Same block as ShowHightLight, except the normal colour is the one saved in Awake.
    /// </summary>
    public void HideHightLight()
    {
        ColorBlock color = new ColorBlock();
        color.normalColor = normalColor;
        color.highlightedColor = selectable.colors.highlightedColor;
        color.pressedColor = selectable.colors.pressedColor;
        color.disabledColor = selectable.colors.disabledColor;
        color.colorMultiplier = 1;
        color.fadeDuration = 0.1f;
        selectable.colors = color;
    }

    public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (currSelectItem != this)
        {
            HideHightLight();
        }
    }
}
/// <summary>
/// Links the category list and the material grid. InitData must run before LoadMaterialClassify,
/// because it finds both children and initialises the category list. Both loaders run as coroutines
/// on this component, so they stop if its object is deactivated or destroyed.
/// </summary>
public class MaterialPanleManage : MonoBehaviour
{
    MaterialOneClassify oneClassify;
    ShowMaterialManage showMaterialManage;
    public void InitData()
    {
        showMaterialManage = transform.Find("RightArea").GetComponent<ShowMaterialManage>();
        oneClassify = transform.Find("LeftClassify/OneClassify").GetComponent<MaterialOneClassify>();
        oneClassify.InitData();
    }
    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public int GetClassifyId()
    {
        // Returns 0 when no category is selected, for example right after the list was cleared.
        int id = MaterialOneItem.currSelectItem == null ? 0 : MaterialOneItem.currSelectItem.thingCategoryItem.Id;
        return id;
    }

    public int GetPageNum()
    {
        return showMaterialManage.GetPageNum();
    }

    public void LoadMaterialClassify()
    {
        StartCoroutine(oneClassify.LoadMenuCategoryData(this));
    }

    public void LoadMaterialData(int id, int pageNum)
    {
        StartCoroutine(showMaterialManage.OnLoadMaterialData(id, pageNum));
    }
}
/// <summary>
/// One material cell. materialData must be set before InitData, which reads its download state to
/// choose the mask text and sprite. Update follows a running download. A left click either starts
/// the download or, once the material is downloaded, applies it according to clickType.
/// </summary>
public class ShowMaterialItem : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
{
    [HideInInspector]public RDMaterialItem materialData;
    public Color normalColor = new Color(216 / 255f, 216 / 255f, 216 / 255f, 255f / 255f);
    public Color heightColor = new Color(129 / 255f, 214 / 255f, 96 / 255f, 255f / 255f);
    Image sourceImage;
    GameObject maskObject;
    Text maskText;
    GameObject loadSuccessObj;
    Text ImageName;
    Slider progressSlider;
    /// <summary>
    /// The mask label also serves as state: OnPointerEnter compares it with lodingComplete to swap
    /// in clickUseText.
    /// </summary>
    const string clickLoadText = "点击下载";
    const string clickUseText = "点击应用";
    const string clickLoding = "正在下载中";
    const string lodingComplete = "下载完成，点击应用";
    public Sprite clickLoadSprite;
    public Sprite clickUseSprite;
    Image maskShowImage;
    Image showImage;
    public ClickType clickType = ClickType.Layout2D;

    /// <summary>
    /// Hides the progress slider, success marker and mask, then shows the "use" state for materials
    /// already downloaded and the "download" state otherwise. The name is set here only for
    /// downloaded materials; LoadTextureUIData sets it for every cell through SetShowInfo.
    /// </summary>
    public void InitData()
    {
        showImage = transform.Find("ShowImage").GetComponent<Image>();
        showImage.color = normalColor;
        sourceImage = transform.Find("ShowImage/SourceItem").GetComponent<Image>();
        maskObject = transform.Find("ShowImage/MaskImage").gameObject;
        maskText = maskObject.transform.Find("text").GetComponent<Text>();
        maskShowImage = maskObject.transform.Find("Image").GetComponent<Image>();
        loadSuccessObj = transform.Find("LoadingBack/LoadSuccess").gameObject;
        ImageName = transform.Find("TextShow/Name").GetComponent<Text>();
        progressSlider = transform.Find("LoadingBack/Slider").GetComponent<Slider>();
        progressSlider.gameObject.SetActive(false);
        loadSuccessObj.SetActive(false);
        maskObject.SetActive(false);
        if (materialData.downstate == RDThingState.HasDown)
        {
            maskText.text = clickUseText;
            maskShowImage.sprite = clickUseSprite;
            loadSuccessObj.SetActive(true);
            ImageName.text = materialData.name;
        }
        else
        {
            maskText.text = clickLoadText;
            maskShowImage.sprite = clickLoadSprite;
        }
    }

	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Runs only while downstate is Downloading. While UpdateThing returns true, the slider
        // follows downprogress and the mask shows the downloading text. Once it returns false, the
        // cell switches to the completed look with the use sprite.
        if (materialData != null && materialData.downstate == RDThingState.Downloading)
        {
            if (ThingDownload.UpdateThing(materialData))
            {
                progressSlider.value = materialData.downprogress;
                maskObject.SetActive(true);
                maskText.text = clickLoding;
            }
            else
            {
                progressSlider.gameObject.SetActive(false);
                loadSuccessObj.SetActive(true);
                maskText.text = lodingComplete;
                maskShowImage.sprite = clickUseSprite;
                ImageName.text = materialData.name;
            }
        }
	}

    public void SetShowInfo(string value)
    {
        ImageName.text = value;
    }

    public Image GetShowImge()
    {
        return sourceImage;
    }

    public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Only the left button acts. When DownloadTexture returns true the cell switches to its
        // progress display; otherwise the material is applied.
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            if (ThingDownload.DownloadTexture(materialData))
            {
                loadSuccessObj.SetActive(false);
                maskText.text = clickLoding;
                progressSlider.gameObject.SetActive(true);
            }
            else
            {
                if (clickType == ClickType.Layout2D)
                {
                    // Layout2D hands Select2DTexture a readable copy of the cover image shown in
                    // this cell, which it then carries under the mouse.
                    FindUIObject.select2DTexture.SetShowTexture(TextureToTexture2D(sourceImage.mainTexture), materialData);
                }
                else if (clickType == ClickType.Layout3D)
                {
                    // Layout3D applies the material to the first selected transform only, and only
                    // when that transform has a ModelElement.
                    List<Transform> list = SelectModelElement.GetCurrSelectList();
                    if (list.Count > 0)
                    {
                        var model = list[0].GetComponent<ModelElement>();
                        if (model)
                        {
                            model.SetMaterial(materialData);
                        }
                    }
                }
            }
        }
    }

    public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
    {
        maskObject.SetActive(true);
        // The completion text shows until the first hover; after that the mask reads the plain use
        // text.
        if (maskText.text == lodingComplete)
        {
            maskText.text = clickUseText;
        }
        showImage.color = heightColor;
    }

    public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
        maskObject.SetActive(false);
        showImage.color = normalColor;
    }

    /// <summary>
    /// Copies any texture into a new readable RGBA32 Texture2D. The texture is blitted into a
    /// temporary RenderTexture, read back with ReadPixels from the active target, and the
    /// previously active target is restored before the temporary one is released. The caller owns
    /// the result; Select2DTexture destroys it when a new texture replaces it.
    /// </summary>
    Texture2D TextureToTexture2D(Texture texture)
    {
        Texture2D texture2D = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false);
        RenderTexture currentRT = RenderTexture.active;

        RenderTexture renderTexture = RenderTexture.GetTemporary(texture.width, texture.height, 32);
        Graphics.Blit(texture, renderTexture);

        RenderTexture.active = renderTexture;
        texture2D.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        texture2D.Apply();

        RenderTexture.active = currentRT;
        RenderTexture.ReleaseTemporary(renderTexture);
        return texture2D;
    }
}
/// <summary>
/// Right-hand material grid with search and paging. Awake runs InitData, which wires the search
/// events and caches the GridLayoutGroup sizes used by UpdataContentHeight. OnLoadMaterialData
/// clears the grid, requests one page and rebuilds the cells.
/// </summary>
public class ShowMaterialManage : MonoBehaviour
{
    InputField searchInput;
    Button searchBut;
    RectTransform contentRect;
    PagingManage pageManage;
    List<RectTransform> showItemList = new List<RectTransform>();
    Scrollbar scrollBar;
    GridLayoutGroup gridLayout;
    public ClickType clickType = ClickType.Layout2D;
    float imageWidth;
    float imageHeight;
    float spaceWidth;
    float spaceHeight;
    float lefteSpace;
    float topSpace;
    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    void Awake()
    {
        InitData();
    }

    public void InitData()
    {
        searchInput = transform.Find("SearchPanle/Back/InputField").GetComponent<InputField>();
        // Removing before adding keeps a single subscription even if InitData is called again
        // after Awake.
        searchInput.onValueChanged.RemoveListener(SearchInputFieldEvent);
        searchInput.onValueChanged.AddListener(SearchInputFieldEvent);
        searchBut = transform.Find("SearchPanle/Back/SearchButton").GetComponent<Button>();
        searchBut.onClick.RemoveListener(SeachButtonClick);
        searchBut.onClick.AddListener(SeachButtonClick);
        contentRect = transform.Find("ShowTextureNode/Scroll View/Viewport/Content").GetComponent<RectTransform>();
        scrollBar = transform.Find("ShowTextureNode/Scroll View/Scrollbar Vertical").GetComponent<Scrollbar>();
        pageManage = transform.Find("ShowTextureNode/BottomPanle").GetComponent<PagingManage>();
        pageManage.InitData();
        pageManage.HidePagingPanle();
        gridLayout = contentRect.GetComponent<GridLayoutGroup>();
        imageWidth = gridLayout.cellSize.x;
        imageHeight = gridLayout.cellSize.y;
        spaceWidth = gridLayout.spacing.x;
        spaceHeight = gridLayout.spacing.y;
        lefteSpace = gridLayout.padding.left;
        topSpace = gridLayout.padding.top;
    }

    void OnDestroy()
    {
        searchInput.onValueChanged.RemoveListener(SearchInputFieldEvent);
        searchBut.onClick.RemoveListener(SeachButtonClick);
    }

    public void SearchInputFieldEvent(string value)
    {
        FilterShowItem(value);
    }

    public void SeachButtonClick()
    {
        FilterShowItem(searchInput.text);
    }

    /// <summary>
    /// 只显示名称包含搜索文字的项，空文字时全部显示
    /// </summary>
    private void FilterShowItem(string value)
    {
        for (int i = 0; i < showItemList.Count; i++)
        {
            ShowMaterialItem item = showItemList[i].GetComponent<ShowMaterialItem>();
            // A null or empty filter shows every item. Otherwise an item is shown when its
            // material name contains the text, matched case-sensitively. While a filter is set,
            // items without a ShowMaterialItem or a name are hidden.
            bool isShow = string.IsNullOrEmpty(value) || (item != null && item.materialData.name != null && item.materialData.name.Contains(value));
            showItemList[i].gameObject.SetActive(isShow);
        }
        // UpdataContentHeight counts every entry in showItemList, hidden ones included.
        UpdataContentHeight();
    }

    public int GetPageNum()
    {
        return pageManage.currSelectIndex;
    }

    public IEnumerator OnLoadMaterialData(int id, int pagNum)
    {
        // ClearItem's Destroy takes effect at the end of the frame, while the list that the sizing
        // code reads is emptied at once.
        ClearItem();
        showItemList.Clear();
        yield return RequestMaterialData(id, pagNum);
    }

    IEnumerator RequestMaterialData(int id, int pagNum)
    {
        // The loading panel stays up for the whole request and is hidden only after the cells and
        // height are set.
        FindUIObject.loadingWait.ShowLoadingPanel(true);
        RequestData requestData = new RequestData();
        yield return requestData.RequestMaterial(id, pagNum);
        LoadTextureUIData(requestData.GetMaterialList(), showItemList);
        // The pager is rebuilt only for page 1; requests for other pages keep the existing pager.
        if(pagNum == 1)
        {
            pageManage.ShowPagingPanle(requestData.GetMaterialPages(), pagNum, PagingType.Material, 5);
        }
        // With no materials returned, the content keeps its previous height.
        if (showItemList.Count > 0)
        {
            UpdataContentHeight();
        }
        FindUIObject.loadingWait.HideLoadingPanel();
    }

    void LoadTextureUIData(List<RDMaterialItem> materialItems, List<RectTransform> rectList)
    {
        for (int i = 0; i < materialItems.Count; i++)
        {
            var itemCell = Instantiate(Resources.Load<GameObject>("2DHall/UIPrefabe/MaterialItem"));
            if (itemCell)
            {
                itemCell.transform.SetParent(contentRect);
                var cellRect = itemCell.GetComponent<RectTransform>();
                cellRect.localRotation = Quaternion.identity;
                cellRect.localScale = Vector3.one;
                cellRect.localPosition = Vector3.zero;

                var cellResView = itemCell.GetComponent<ShowMaterialItem>();
                if (cellResView != null)
                {
                    // materialData is set before InitData because InitData reads its download
                    // state.
                    cellResView.materialData = materialItems[i];
                    cellResView.InitData();
                    // The cover image is fetched asynchronously into the cell's source image, so
                    // the cell is shown before its picture arrives.
                    AsyncImageDownload.Instance.SetAsyncImage(materialItems[i].cover, cellResView.GetShowImge());
                    cellResView.SetShowInfo(materialItems[i].name);
                    cellResView.clickType = clickType;
                }
                var rectTran = itemCell.GetComponent<RectTransform>();
                showItemList.Add(rectTran);
            }
        }
        // Value 1 is the top end of Unity's default bottom-to-top vertical scrollbar, so each
        // newly loaded page starts scrolled up.
        scrollBar.value = 1;
    }

    public IEnumerator LoadLocalTexture(string path, Image image)
    {
        image.enabled = false;
        path = "file:///" + path;
        WWW www = new WWW(path);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D texture2D = www.texture;
            if (image != null && !image.IsDestroyed())
            {
                Sprite showSprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
                image.sprite = showSprite;
                image.enabled = true;
            }
        }
        else
        {
            Debug.LogError("-----" + www.error);
        }
    }

    void ClearItem()
    {
        for (int i = contentRect.childCount - 1; i >= 0; i--)
        {
            Destroy(contentRect.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Works out how many columns fit and sizes the content to the rows needed. Columns = (width −
    /// left padding + spacing) / (cell + spacing), at least 1; rows = (count − 1) / columns + 1.
    /// For width 800, padding 10, spacing 10 and cell 150: 800 / 160 = 5 columns. 12 items give 11
    /// / 5 + 1 = 3 rows, so the height is 3 × (cell height + spacing) + top padding. The
    /// cell-plus-spacing check keeps the divisor above zero.
    /// </summary>
    void UpdataContentHeight()
    {
        if (showItemList.Count > 0 && imageWidth + spaceWidth > 0)
        {
            int xCount = (int)((contentRect.rect.width - lefteSpace + spaceWidth) / (imageWidth + spaceWidth));
            if (xCount <= 0)
                xCount = 1;
            int yCount = (showItemList.Count - 1) / xCount + 1;
            float height = (imageHeight + spaceHeight) * yCount + topSpace;
            contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, height);
        }
    }
}
/// <summary>
/// Carries a chosen texture under the mouse in the 2D layout. SetShowTexture enters PickUp. A left
/// click applies the texture to the UIPlane on DivideManage.colliderObj and a right click cancels;
/// both return to PickDown and hide the object.
/// </summary>
public class Select2DTexture : MonoBehaviour
{
    Image showImage;
    RequestDataItem textData;
    Sprite showSprite;
    public enum SelectType
    {
        PickUp,
        PickDown
    }
    public SelectType selectType = SelectType.PickDown;
    void Awake()
    {
        showImage = GetComponent<Image>();
    }

	// Use this for initialization
	void Start ()
    {

    }
	
	// Update is called once per frame
	void Update ()
    {
        if (selectType == SelectType.PickUp)
        {
            transform.position = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                if (DivideManage.colliderObj != null)
                {
                    var uiPlane = DivideManage.colliderObj.GetComponent<UIPlane>();
                    if (uiPlane)
                    {
                        // Texture items pass the displayed texture. Material items load their
                        // Material and pass its main texture and colour instead.
                        if (textData is RDTextureItem)
                        {
                            uiPlane.SetMaterialTexture(showImage.mainTexture, textData);
                        }
                        else if (textData is RDMaterialItem)
                        {
                            Material material = TextureManager.LoadMaterial(textData.id, textData.asset_file);
                            var materTex = material.mainTexture;
                            uiPlane.SetMaterialTexture(materTex, textData);
                            uiPlane.SetDataColor(material.color);
                        }
                        // The child material update and UV refresh run only when
                        // FindUIObject.modelDataManage is set.
                        if (FindUIObject.modelDataManage != null)
                        {
                            FindUIObject.modelDataManage.UpdataChildMaterial();
                            uiPlane.SetUV();
                        }
                    }
                }
                // Hiding and returning to PickDown happen even when no plane was under the cursor.
                // Only the left-click path clears UIRayCastCollider.isCanSelect.
                Hide();
                selectType = SelectType.PickDown;
                UIRayCastCollider.isCanSelect = false;
            }
            else if (Input.GetMouseButtonDown(1))
            {
                Hide();
                selectType = SelectType.PickDown;
            }
        }
    }

    public void SetShowTexture(Texture2D image, RequestDataItem data)
    {
        gameObject.SetActive(true);
        // The previous sprite was made here and is shown nowhere else. A material item's texture
        // is the cover copy made only for this display; a texture item's texture may already be
        // on a plane, so it is kept.
        if (showSprite != null)
        {
            if (textData is RDMaterialItem)
            {
                Destroy(showSprite.texture);
            }
            Destroy(showSprite);
        }
        textData = data;
        // The sprite spans the whole image with a centred pivot.
        showSprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f));
        showImage.sprite = showSprite;
        selectType = SelectType.PickUp;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Same copy-through-RenderTexture routine as ShowMaterialItem.TextureToTexture2D.
    /// </summary>
    Texture2D TextureToTexture2D(Texture texture)
    {
        Texture2D texture2D = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false);
        RenderTexture currentRT = RenderTexture.active;

        RenderTexture renderTexture = RenderTexture.GetTemporary(texture.width, texture.height, 32);
        Graphics.Blit(texture, renderTexture);

        RenderTexture.active = renderTexture;
        texture2D.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        texture2D.Apply();

        RenderTexture.active = currentRT;
        RenderTexture.ReleaseTemporary(renderTexture);
        return texture2D;
    }
}
