/*
 * Drives one downloadable thing card. InitData finds its child widgets and shows either the apply
 * or the download state from thingData.downstate. A left click either starts a download through
 * ThingDownload.DownloadThing or, in Layout2D mode, hands the thing to FindUIObject.LoadUIElement.
 * While the state is Downloading, Update polls ThingDownload.UpdateThing each frame to move the
 * progress slider or switch to the finished look. Hovering shows the mask overlay and tints the
 * frame, and leaving hides both.
 */
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class DivThingItem : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler,IPointerExitHandler  {

    [HideInInspector]
    public RDThingItem thingData;
    private Image sourceImage;
    private GameObject maskObject;
    private Text maskText;
    private GameObject loadSuccessObj;
    private Text ImageName;
    /// <summary>
    /// Mask captions: click to download, click to apply, downloading, and download finished, click
    /// to apply. The caption also serves as state, since OnPointerEnter compares it against
    /// lodingComplete.
    /// </summary>
    private const string clickLoadText = "点击下载";
    private const string clickUseText = "点击应用";
    private const string clickLoding = "正在下载中";
    private const string lodingComplete = "下载完成，点击应用";
    private Slider progressSlider;
    public Sprite clickLoadSprite;
    public Sprite clickUseSprite;
    private Image maskShowImage;
    public Color normalColor = new Color(216 / 255.0f, 216 / 255.0f, 216 / 255.0f, 255 / 255.0f);
    public Color heightColor = new Color(129 / 255.0f, 214 / 255.0f, 96 / 255.0f, 255.0f / 255.0f);
    private Image showImage;
    public ClickType clickType = ClickType.Layout2D;

    /// <summary>
    /// Must run after thingData is assigned and before the first Update, since both read thingData
    /// and Update uses the widgets found here.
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
        //判断下载状态
        if (thingData.downstate == RDThingState.HasDown)
        {
            maskText.text = clickUseText;
            maskShowImage.sprite = clickUseSprite;
            loadSuccessObj.SetActive(true);
            ImageName.text = thingData.name;
        }
        else
        {
            maskText.text = clickLoadText;
            maskShowImage.sprite = clickLoadSprite;
        }
    }
    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {
        if (thingData != null && thingData.downstate == RDThingState.Downloading)
        {
            // True means the download is still under way, so the slider follows downprogress.
            // False switches the card to the finished look with the apply caption and sprite.
            if (ThingDownload.UpdateThing(thingData))
            {
                progressSlider.value = thingData.downprogress;
                maskObject.SetActive(true);
                maskText.text = clickLoding;
            }
            else
            {
                progressSlider.gameObject.SetActive(false);
                loadSuccessObj.SetActive(true);
                maskText.text = lodingComplete;
                maskShowImage.sprite = clickUseSprite;
                ImageName.text = thingData.name;
            }
        }
    }

    public void SetShowInfo(string value) {
        ImageName.text = value;
    }

    public Image GetShowImge() {
        return sourceImage;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks with any other button are ignored.
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            //判断下载状态,如果未下载，开始下载
            if (ThingDownload.DownloadThing(thingData))
            {
                loadSuccessObj.SetActive(false);
                maskText.text = clickLoding;
                progressSlider.gameObject.SetActive(true);
            }
            else if (clickType == ClickType.Layout2D)
            {
                // Reached only when DownloadThing returned false, so this click started no
                // download.
                FindUIObject.LoadUIElement(thingData);
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        maskObject.SetActive(true);
        // The first hover after a finished download swaps in the plain apply caption, so the
        // completion message is shown only until then.
        if (maskText.text == lodingComplete)
        {
            maskText.text = clickUseText;
        }
        showImage.color = heightColor;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        maskObject.SetActive(false);
        showImage.color = normalColor;
    }
}
