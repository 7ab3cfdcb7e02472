/*
 * Shows a scrollable grid of selectable textures, each item a Toggle built from a prefab, and
 * applies the chosen texture to the light cookie, the dark-light cookie or a given UITexture
 * material. Awake runs InitData, which finds the close button and content panel and caches the
 * grid layout's cell size, spacing and padding. ShowCookiePanle compares the requested type with
 * the stored type field and then either rebuilds the items or only reactivates the panel and turns
 * on the item whose object name matches textureName. Each item's Toggle handler routes the
 * selected texture by type. After a rebuild, the content height is recomputed from the cached
 * layout values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 显示饼干界面管理
/// </summary>
public class CookieShowManage : MonoBehaviour
{
    Button closeButton;

    RectTransform contentRect;
    /// <summary>
    /// Filled from Resources by the two Load methods and handed out as the same list object by
    /// GetCookieImage, so a later reload changes what callers hold.
    /// </summary>
    List<Texture2D> cookieList = new List<Texture2D>();
    /// <summary>
    /// 显示饼干类型
    /// </summary>
    private TextureType type;
    /// <summary>
    /// 显示物体列表
    /// </summary>
    List<RectTransform> showItemList = new List<RectTransform>();


    GridLayoutGroup gridLayout;
    float imageWidth;
    float imageHeight;
    float spaceWidth;
    float spaceHeight;
    float lefteSpace;
    float topSpace;
    private void Awake()
    {
        InitData();
    }

    void Start()
    {

    }

    public void InitData()
    {
        closeButton = transform.Find("BakcGround/ShowArea/TopTip/CloseButton").GetComponent<Button>();
        closeButton.onClick.AddListener(OnHidePanleClick);
        contentRect=transform.Find("BakcGround/ShowArea/ShowCookie/Viewport/Content").GetComponent<RectTransform>();

        //缓存信息
        gridLayout = contentRect.GetComponent<GridLayoutGroup>();
        // Read once here; OnChangeShowImagePanleSize uses these copies, so layout changes made
        // after Awake are not seen by the height calculation.
        imageWidth = gridLayout.cellSize.x;
        imageHeight = gridLayout.cellSize.y;
        spaceWidth = gridLayout.spacing.x;
        spaceHeight = gridLayout.spacing.y;
        lefteSpace = gridLayout.padding.left;
        topSpace = gridLayout.padding.top;

        // With None stored, any call to ShowCookiePanle with another type takes the rebuild
        // branch.
        type = TextureType.None;
    }
    private void OnDestroy()
    {
        cookieList.Clear();
        type = TextureType.None;
        closeButton.onClick.RemoveListener(OnHidePanleClick);
    }

    /// <summary>
    /// 清空物体数据
    /// </summary>
    private void ClearThingList()
    {
        // Children are gathered first and destroyed afterwards because DestroyImmediate detaches a
        // child at once, which would shift the indices of a loop over childCount and skip items.
        ArrayList tempList = new ArrayList();
        for (int i = 0; i < contentRect.childCount; i++)
        {
            tempList.Add(contentRect.GetChild(i).gameObject);
        }
        foreach (GameObject item in tempList)
        {
            DestroyImmediate(item);
        }
    }

    void Update()
    {

    }
    /// <summary>
    /// 显示饼干界面
    /// </summary>
    /// <param name="cookieList"></param>
    public void ShowCookiePanle(List<Texture2D> cookieList, string textureName, TextureType textureType = TextureType.CookieTexture, UITexture uITexture = null)
    {
        // The field is reloaded only for CookieTexture and CookieLDark; for MatTexture or other
        // types it stays empty after this call.
        this.cookieList.Clear();
        if (textureType == TextureType.CookieTexture)
        {
            LoadCookieTexture2D();
        }
        else if (textureType == TextureType.CookieLDark)
        {
            LoadCookieLDarkTexture();
        }
        if (type != textureType)
        {
            showItemList.Clear();
            ClearThingList();

            this.gameObject.SetActive(true);

            ToggleGroup toggleGroup = contentRect.GetComponent<ToggleGroup>();
            // This loop reads the cookieList parameter, which shadows the field, so the items come
            // from the caller's list rather than the Resources load above.
            for (int i = 0; i < cookieList.Count; i++)
            {

                GameObject comeObj = GameObject.Instantiate(Resources.Load<GameObject>("UIPrefabs/CookieItem"));
                Text nameLabel = comeObj.transform.Find("Label").GetComponent<Text>();
                nameLabel.text = cookieList[i].name;
                // The object is named after its texture so that the non-rebuild branch can find it
                // again by name.
                comeObj.name = cookieList[i].name;
                comeObj.transform.SetParent(contentRect);

                RawImage cookieRawImage = comeObj.transform.Find("mask/Background").GetComponent<RawImage>();
                cookieRawImage.texture = cookieList[i];
                Toggle cookieToggle = comeObj.GetComponent<Toggle>();
                cookieToggle.group = toggleGroup;
                // Reset before the listener is attached, so this reset applies nothing. The match
                // below is set after attachment, so the preselected item runs OnCookieToggleChange
                // and applies its texture at once.
                cookieToggle.isOn = false;
                cookieToggle.onValueChanged.AddListener((value) =>
                {
                    // The lambda captures this iteration's comeObj, so each toggle reports its own
                    // item.
                    OnCookieToggleChange(comeObj, value, textureType, uITexture);
                });
                if (textureName == cookieList[i].name)
                {
                    cookieToggle.isOn = true;
                }
                showItemList.Add(comeObj.GetComponent<RectTransform>());
            }

            // The height is recomputed only after a rebuild, because only then can the item count
            // change.
            OnChangeShowImagePanleSize();
        }
        else
        {
            this.gameObject.SetActive(true);
            for (int i = 0; i < contentRect.childCount; i++)
            {
                Transform showTransform = contentRect.GetChild(i);
                // If no child name matches textureName, no toggle changes and the previous
                // selection stays.
                if (textureName == showTransform.name)
                {
                    Toggle cookieToggle = showTransform.GetComponent<Toggle>();

                    cookieToggle.isOn = true;
                }

            }
        }
    }



    /// <summary>
    /// 饼干toggle改变 显示选中状态
    /// </summary>
    /// <param name="go"></param>
    /// <param name="value"></param>
    public void OnCookieToggleChange(GameObject go, bool value, TextureType textureType, UITexture uITexture)
    {
        // Because the toggles share a ToggleGroup, turning one on switches the previous one off,
        // and that call hides its SelectImage marker.
        GameObject selectImage = go.transform.Find("mask/SelectImage").gameObject;
        if (value)
        {
            //卡片选中  设置饼干
            Texture textureTemp = go.transform.Find("mask/Background").GetComponent<RawImage>().texture;
            if (textureType == TextureType.CookieTexture)
            {
                EnvironmentalLightManage.SetCookieLight(textureTemp);
            }
            else if (textureType == TextureType.MatTexture)
            {
                // For MatTexture with no UITexture given, selecting only shows the marker.
                if (uITexture != null)
                {
                    uITexture.ChangeMatTexture(textureTemp);
                }
            }
            else if (textureType == TextureType.CookieLDark)
            {
                EnvironmentalLightManage.SetLightDarkCookieLight(textureTemp);
            }

            selectImage.SetActive(true);

        }
        else
        {
            selectImage.SetActive(false);
        }

    }

    /// <summary>
    /// 改变显示图片面板尺寸
    /// </summary>
    private void OnChangeShowImagePanleSize()
    {
        // The guard prevents a division by zero and leaves the height unchanged when there are no
        // items.
        if (showItemList.Count > 0 && imageWidth + spaceWidth > 0)
        {
            //根据一行显示的个数计算高度
            //一共显示的列数=(宽度-左边距 + 间距)/(图片宽度+间距)
            int lineCount = (int)((contentRect.rect.width - lefteSpace + spaceWidth) / (imageWidth + spaceWidth));
            // A content area narrower than one cell still counts as one column, so the division
            // below is valid.
            if (lineCount <= 0)
            {
                lineCount = 1;
            }
            //显示行数=总数量/一行数量
            int needLine = (showItemList.Count - 1) / lineCount + 1;
            //设置内容面板高度
            float allHeight = (imageHeight + spaceHeight) * needLine + topSpace;

            // Only the height changes; the width set in the layout is kept.
            Vector2 tempSize = new Vector2(contentRect.sizeDelta.x, allHeight);
            contentRect.sizeDelta = tempSize;
        }
    }

    void LoadCookieTexture2D()
    {
        cookieList.Clear();
        // Loads every Texture2D under the Resources path CookieTex.
        Texture2D[] showCookieArray = Resources.LoadAll<Texture2D>("CookieTex");
        cookieList.AddRange(showCookieArray);
    }
    /// <summary>
    /// 加载漆黑情况下的cookie texture
    /// </summary>
    void LoadCookieLDarkTexture()
    {
        cookieList.Clear();
        Texture2D[] showCookieArray = Resources.LoadAll<Texture2D>("CookieLDark");
        cookieList.AddRange(showCookieArray);
    }

    /// <summary>
    /// 获取饼干图片
    /// </summary>
    /// <returns></returns>
    public List<Texture2D> GetCookieImage()
    {
        return cookieList;
    }

    /// <summary>
    /// 关闭面板
    /// </summary>
    public void OnHidePanleClick()
    {
        // Only hides the panel; the built items stay under the content for the next show.
        this.gameObject.SetActive(false);
    }
}
