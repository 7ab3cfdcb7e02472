/*
 * Acts as one cell in the hall grid. It shows a cover image, a name and a description, plus a
 * hover mask whose text and sprite follow the entry's download state. InitData must run after
 * rDHallItem is set, because it reads downstate. It must also run before SetHallName or
 * GetSourceImage, since it looks up the child widgets they use. While downstate is Downloading,
 * Update polls ThingDownload each frame to move the slider, and it switches to the finished look
 * once polling returns false. A single left click runs GotoHall, which starts a download, opens a
 * progress panel, or applies the hall to the scene layout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FenvoVan;
using UnityEngine.EventSystems;


public class ShowHallItem : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler , IPointerExitHandler {

    /// <summary>
    /// Must be assigned before InitData. Update and the click handler also read it directly.
    /// </summary>
    public RDHallItem rDHallItem;
    private Image sourceIamge;      //显示图片的地方
    private GameObject maskImageObj;   //蒙皮图片
    private Text maskText;              //蒙皮上的文字
    private GameObject loadSuccessObj;  //下载成功的对号
    private Text hallName;              //户型名称
    private Text describeText;           //描述
    private Slider progressSlider;       //显示进度

    //鼠标放上时，并下载成功的情况下，文字会变化
    private const string clickLoadText = "点击下载";
    private const string clickUseText = "点击应用";
    /// <summary>
    /// The mask text also serves as state: OnPointerEnter compares it against lodingComplete.
    /// </summary>
    private const string clickLoding="正在下载中";
    private const string lodingComplete="下载完成，点击应用";

    private Image showImage;            //自己的图片控制其背景颜色
    public Sprite clickLoadSprite;       //蒙皮加载时的图片
    public Sprite clickUseSprite;           //蒙皮加载完成时的图片
    private Image maskShowImage;       //显示在蒙皮上的图片

    /// <summary>
    /// Components are byte values divided by 255 to fit Color's 0–1 range. normalColor is the
    /// resting background; heightColor is shown while hovered.
    /// </summary>
    public Color normalColor = new Color(216.0f / 255.0f, 216.0f / 255.0f, 216.0f / 255.0f, 1.0f);
    public Color heightColor = new Color(129.0f / 255.0f, 214.0f / 255.0f, 96.0f / 255.0f, 1.0f);

    /// <summary>
    /// Taken in InitData before SetHallName resizes the label, so a non-empty description can
    /// restore it.
    /// </summary>
    private float normalHeight;
    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
        if(rDHallItem!=null&&rDHallItem.downstate== RDThingState.Downloading)
        {
            // While this returns true the download is still running, so the slider tracks
            // downprogress and the mask stays visible.
            if (ThingDownload.UpdateThing(rDHallItem))
            {
                //设置进度
                progressSlider.value = rDHallItem.downprogress;
                maskImageObj.SetActive(true);
                maskText.text = clickLoding;
            }
            else
            {
                // When polling stops, the slider is swapped for the success mark and the mask
                // switches to the finished text and sprite.
                progressSlider.gameObject.SetActive(false);
                loadSuccessObj.SetActive(true);
                maskText.text = lodingComplete;
                maskShowImage.sprite = clickUseSprite;
                hallName.text = rDHallItem.name;
            }
        }
    }

    public void InitData()
    {
        // All these child paths must exist in the prefab, or Find returns null and the
        // GetComponent calls throw.
        showImage = transform.Find("ShowImage").GetComponent<Image>();
        showImage.color = normalColor;
        sourceIamge = transform.Find("ShowImage/SourceImage").GetComponent<Image>();
        maskImageObj = transform.Find("ShowImage/MaskImage").gameObject;
        maskText= transform.Find("ShowImage/MaskImage/Text").GetComponent<Text> ();
        maskShowImage= transform.Find("ShowImage/MaskImage/Image").GetComponent<Image> ();
        progressSlider = transform.Find("ShowImage/LoadingBack/Slider").GetComponent<Slider> ();
        loadSuccessObj= transform.Find("ShowImage/LoadingBack/Loading").gameObject;
        hallName = transform.Find("ShowText/Name").GetComponent<Text> ();
        describeText = transform.Find("ShowText/Describe").GetComponent<Text> ();
        progressSlider.gameObject.SetActive(false);
        loadSuccessObj.SetActive(false);
        maskImageObj.SetActive(false);
        
        // Read here, before any call to SetHallName changes it.
        normalHeight = hallName.GetComponent<RectTransform>().rect.height;
        //判断是否下载过，如果下载过不显示下载图标,显示户型名称和下载成功的标志
        if (rDHallItem.downstate == RDThingState.HasDown)
        {
            // Entries already downloaded start in the "use" look: check mark shown and name filled
            // in.
            maskText.text = clickUseText;
            maskShowImage.sprite = clickUseSprite;
            loadSuccessObj.SetActive(true);
            hallName.text = rDHallItem.name;
        }
        else
        {
            maskText.text = clickLoadText;
            maskShowImage.sprite = clickLoadSprite;
        }
    }

    public Image GetSourceImage()
    {
        return sourceIamge;
    }

    /// <summary>
    /// 设置户型名与描述
    /// </summary>
    /// <param name="name"></param>
    /// <param name="describe"></param>
    public void SetHallName(string name,string describe)
    {
        hallName.text = name;
        describeText.text = describe;
        RectTransform tempRect = hallName.transform.GetComponent<RectTransform>();
        RectTransform panelRect = hallName.transform.parent.GetComponent<RectTransform>();

        //如果描述为空的情况下，将文字居中显示
        if (string.IsNullOrEmpty(describeText.text))
        {
            // A null or empty description lets the name fill the whole parent height, so it can
            // sit in the middle.
            tempRect.sizeDelta = new Vector2(tempRect.sizeDelta.x, panelRect.rect.height);
        }
        else
        {
            tempRect.sizeDelta = new Vector2(tempRect.sizeDelta.x, normalHeight);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Only a single left click counts; the second click of a double click has clickCount 2 and
        // is ignored.
        if (eventData.button == PointerEventData.InputButton.Left && eventData.clickCount == 1)
        {
            //判断如果是正在下载中的item的时候不执行点击事件
            if(rDHallItem.downstate == RDThingState.Downloading)
            {
                // Clicks during a download are ignored so a second download or apply can't start.
                return;
            }
            StartCoroutine(GotoHall());
        }
    }

    /// <summary>
    /// 进入户型
    /// </summary>
    /// <returns></returns>
    private IEnumerator GotoHall()
    {
        // The loading panel stays up for the whole coroutine and is hidden at its end on every
        // branch.
        FindUIObject.loadingWait.ShowLoadingPanel(true);
        //如果户型为在线户型先更新数据
        if (rDHallItem.is_layout)
        {
            // Layout entries are refreshed first. On failure a tip is shown, but the code still
            // goes on to DownloadHall.
            yield return ThingDownload.HallLayoutForUpdate(rDHallItem);
            if (!ThingDownload.isSuccess)
            {
                FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("网络异常，请求失败");
            }
        }
        // A true result means a download has started, which Update will now poll.
        if (ThingDownload.DownloadHall(rDHallItem))
        {
            loadSuccessObj.SetActive(false);
            maskText.text = clickLoding;
            progressSlider.gameObject.SetActive(true);
        }
        else if(!ShowHallManage.isConnect)
        {
            // When the library was not opened in connect mode, the progress panel handles loading
            // the hall.
            FindUIObject.loadingProgress.ShowLoadingProgressPanel(rDHallItem, LoadProgressDataType.LOAD_HALL);
        }
        else
        {
            // In connect mode the hall's id, name, cover and asset files are copied into the
            // current layout, and the library panel closes.
            CloseRegionManager.Instance.hallLayout.usingHallModelId = rDHallItem.id;
            CloseRegionManager.Instance.hallLayout.hallModelName = rDHallItem.name;
            CloseRegionManager.Instance.hallLayout.hallModelCover = rDHallItem.cover;
            CloseRegionManager.Instance.hallLayout.hallModelAssetFile = rDHallItem.asset_file;
            CloseRegionManager.Instance.hallLayout.hallModelAssetFileLm = rDHallItem.asset_file_lm;
            FindUIObject.show2DProperty.RefeshHotelData();
            FindUIObject.showHallManage.HidePlane();
        }
        FindUIObject.loadingWait.HideLoadingPanel();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        maskImageObj.SetActive(true);
        // Once hovered, the finished message becomes the plain "use" text and is not restored.
        if (maskText.text == lodingComplete)
        {
            maskText.text = clickUseText;
        }
        showImage.color = heightColor;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        maskImageObj.SetActive(false);
        showImage.color = normalColor;
    }
}
