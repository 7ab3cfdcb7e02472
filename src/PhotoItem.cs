/*
 * Handles one preview tile in a grid run by FindUIObject.renderPhotoManage, whose GetMode decides
 * the behaviour. In mode 0, hover shows a view-large button and a selection toggle, and ticking
 * the toggle adds the tile to the manager's removPhotoItems list. In mode 1, a click makes this
 * tile the large image held in the static RenderPhotoManage.currLargeRawSelect. Init must run
 * first to find the children and hook listeners, and SetProperty then fills in the texture, path,
 * id and size. isListen mutes OnToggleEvent while code sets the toggle, so only user changes touch
 * the shared list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 预览图单个条目
/// </summary>
public class PhotoItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{

    private Text tipText;//分辨率文本标签
    private RawImage showImage;//展示预览图
    private Button largeBut;//查看大图按钮
    private GameObject lineObj;//边框背景
    private Toggle selectTg;//下载时候选择的图标
    private GameObject tipCirclObj;//统计按钮按下后开启遮罩 
    private string texturePath;//预览图地址

    private bool isListen;//监听事件是否开启
    private int m_rawId;//预览图的唯一id值
    private int m_width;//预览图的宽
    private int m_height;//预览图的高

    /// <summary>
    /// 预览图的宽
    /// </summary>
    public int Width
    {
        get { return m_width; }
    }
    /// <summary>
    /// 预览图的高
    /// </summary>
    public int Height
    {
        get { return m_height; }
    }

    //初始化数据
    public void Init()
    {
        isListen = false;
        showImage = transform.Find("showIcon").GetComponent<RawImage>();
        tipText = transform.Find("Title/Text").GetComponent<Text>();
        largeBut = transform.Find("LargeImage").GetComponent<Button>();
        lineObj = transform.Find("Line").gameObject;
        selectTg = transform.Find("Toggle").GetComponent<Toggle>();
        selectTg.onValueChanged.AddListener(OnToggleEvent);
        tipCirclObj = transform.Find("TipCircle").gameObject;
        largeBut.gameObject.SetActive(false);
        largeBut.onClick.AddListener(OnLargeImage);
        lineObj.gameObject.SetActive(false);
        tipCirclObj.SetActive(false);
        selectTg.gameObject.SetActive(false);
        isListen = true;
    }
    #region  事件监听
    public void OnPointerEnter(PointerEventData eventData)
    {
        lineObj.gameObject.SetActive(true);
        if (FindUIObject.renderPhotoManage.GetMode() == 0)
        {
            largeBut.gameObject.SetActive(true);
            selectTg.gameObject.SetActive(true);
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (FindUIObject.renderPhotoManage.GetMode() == 0)
        {
            largeBut.gameObject.SetActive(false);
            // A ticked tile keeps its border and toggle after the pointer leaves, so the selection
            // stays visible.
            if (!selectTg.isOn)
            {
                lineObj.gameObject.SetActive(false);
                selectTg.gameObject.SetActive(false);
            }
        }
        else
        {
            // In mode 1 the border stays lit only on the current large-image tile. When nothing is
            // selected yet, leaving the tile changes nothing.
            if (RenderPhotoManage.currLargeRawSelect != null && RenderPhotoManage.currLargeRawSelect != this)
            { 
                lineObj.gameObject.SetActive(false);
            }
        }
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        if (FindUIObject.renderPhotoManage.GetMode() == 1)
        {
            // Clicks do nothing until some tile is the current large image, because
            // UpdateSelectImage dereferences it first.
            if (RenderPhotoManage.currLargeRawSelect != null)
            {
                UpdateSelectImage();
            }
        }
    }

    #endregion
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// 获取图片rawid值
    /// </summary>
    /// <returns></returns>
    public int GetRawId()
    {
        return m_rawId;
    }
    void OnDestroy()
    {
        largeBut.onClick.RemoveListener(OnLargeImage);
    }
    /// <summary>
    /// 有放大图后，更换放大图配置文件并且配置底部的属性
    /// </summary>
    public void UpdateSelectImage()
    {
        // The previous selection's border is switched off before the static reference moves to
        // this tile. ShowSelectLine acts only in mode 1.
        RenderPhotoManage.currLargeRawSelect.ShowSelectLine(false);
        RenderPhotoManage.currLargeRawSelect = this;
        lineObj.gameObject.SetActive(true);
        string tip = m_width+"*"+m_height;
        // The class depends on width alone, with strict greater-than tests. For example, 2560
        // gives "超清" and 1920 gives "高清", while exactly 1000 falls to "标清", as in "分辨率：标清
        // 1000*750".
        if (m_width > 2000)
        {
            FindUIObject.renderPhotoManage.bottomShowLabel.text = "分辨率：超清 "+ tip;
        }
        else if (m_width > 1000)
        {
            FindUIObject.renderPhotoManage.bottomShowLabel.text = "分辨率：高清 " + tip;
        }
        else
        {
            FindUIObject.renderPhotoManage.bottomShowLabel.text = "分辨率：标清 " + tip;
        }
        FindUIObject.renderPhotoManage.showPreviewImage.texture = showImage.texture;
        FindUIObject.renderPhotoManage.SetLeftRightButState();
        FindUIObject.renderPhotoManage.RefreshItemShowHeight();
    }
    /// <summary>
    /// 显示选择时候的光效
    /// </summary>
    /// <param name="isShow">true为显示，false隐藏</param>
    public void ShowSelectLine(bool isShow = false)
    {
        if (FindUIObject.renderPhotoManage.GetMode() == 1)
        {
            lineObj.gameObject.SetActive(isShow);
        }
    }
    public void HideSelectEffect()
    {
        isListen = false;
        largeBut.gameObject.SetActive(false);
        lineObj.gameObject.SetActive(false);
        selectTg.gameObject.SetActive(false);
        // isOn is set while isListen is false, so OnToggleEvent does not remove this tile from
        // removPhotoItems. OnLargeImage loops over that list and clears it afterwards, and
        // removing an item during the foreach would throw.
        selectTg.isOn = false;
        isListen = true;
    }
    /// <summary>
    /// 获取toggle
    /// </summary>
    /// <returns></returns>
    public Toggle GetSelectToggle()
    {
        return selectTg;
    }
    /// <summary>
    /// 查看大图
    /// </summary>
    public void OnLargeImage()
    {
        if (FindUIObject.renderPhotoManage.GetMode() == 0)
        {
            List<PhotoItem> photoItems = FindUIObject.renderPhotoManage.removPhotoItems;
            foreach (PhotoItem item in photoItems)
            {
                item.HideSelectEffect();
            }
            photoItems.Clear();
            // The tile's position among its siblings is the value that identifies it to
            // OnToLargeImagePlane.
            int index = this.transform.GetSiblingIndex();
            FindUIObject.renderPhotoManage.ShowSmallPhotoBottomBut(false);
            FindUIObject.renderPhotoManage.OnToLargeImagePlane(index);
        }
    }
    /// <summary>
    /// 加载预览图
    /// </summary>
    /// <param name="filePath">缩略图地址</param>
    public void SetProperty(Texture2D texture,string filePath,int rawId,int width,int height)
    {
        isListen = false;
        m_rawId = rawId;
        showImage.texture = texture;
        this.texturePath = filePath;
        this.m_width = width;
        this.m_height = height;
        // Same width thresholds as UpdateSelectImage; for example, width 1500 gives "优质 高清".
        if (width>2000)
        {
            tipText.text = "优质 超清";
        }
        else if(width>1000)
        {
            tipText.text = "优质 高清";
        }
        else
        {
            tipText.text = "优质 标清";
        }
        // A reused tile starts unticked. Because isListen is false here, OnToggleEvent does not
        // run for this change.
        selectTg.isOn = false;
        isListen = true;
    }
    /// <summary>
    /// 获取大图的地址
    /// </summary>
    /// <returns></returns>
    public string GetTexturePath()
    {
        return texturePath;
    }
    public RawImage GetShowImage()
    {
        return showImage;
    }
    /// <summary>
    /// 是哪个toggle被点击
    /// </summary>
    /// <param name="value"></param>
    public void OnToggleEvent(bool value)
    {
        if (!isListen)
            return;
        if (value)
        {
            lineObj.gameObject.SetActive(true);
            selectTg.gameObject.SetActive(true);
            // Add has no duplicate check. It relies on the toggle firing only when its value
            // actually changes from off to on.
            FindUIObject.renderPhotoManage.removPhotoItems.Add(this);
            FindUIObject.renderPhotoManage.ShowSmallPhotoBottomBut(true);
        }
        else
        {
            FindUIObject.renderPhotoManage.removPhotoItems.Remove(this);
            // The bottom buttons hide once the last ticked tile is unticked.
            if (FindUIObject.renderPhotoManage.removPhotoItems.Count == 0)
            {
                FindUIObject.renderPhotoManage.ShowSmallPhotoBottomBut(false);
            }
            // If the pointer is still over the toggle, the border and toggle stay visible until
            // OnPointerExit.
            if (!RectTransformUtility.RectangleContainsScreenPoint(selectTg.GetComponent<RectTransform>(), Input.mousePosition))
            {
                lineObj.gameObject.SetActive(false);
                selectTg.gameObject.SetActive(false);
            }
        }
    }
}
