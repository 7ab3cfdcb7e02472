/*
 * Shows one case tile in the list and handles its download-or-apply flow. CaseItemManage assigns
 * rDCaseItem, then calls InitData, then SetCaseName. InitData must come first because it finds the
 * child widgets and records the name's normal height. While the case is Downloading, Update polls
 * its progress every frame. A click runs an update check followed by either a download or the
 * loading progress panel, and pointer enter and exit switch the mask and the highlight colour.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class CaseItem : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
{
    public RDCaseItem rDCaseItem;

    private Image sourceIamge;
    private GameObject maskImageObj;
    private Text maskText;

    private GameObject loadSuccessObj;
    private Text caseName;
    private Text describeText;
    private Slider progressSlider;

    /// <summary>
    /// Mask captions. OnPointerEnter compares maskText with lodingComplete and replaces it with
    /// clickUseText.
    /// </summary>
    private const string clickLoadText = "点击下载";
    private const string clickUseText = "点击应用";
    private const string clickLoding = "正在下载中";
    private const string lodingComplete = "下载完成，点击应用";


    /// <summary>
    /// Tile colours given as channel values out of 255, for the normal and the hovered state.
    /// </summary>
    public Color normalColor = new Color(216 / 255f, 216 / 255f, 216 / 255f);
    public Color heightColor = new Color(129 / 255f, 214 / 255f, 96 / 255f);
    private Image showImage;

    public Sprite clickLoadSprite;
    public Sprite clickUseSprite;
    private Image maskShowImage;

    void Start()
    {

    }
    public void InitData()
    {
        showImage = transform.Find("ShowImage").GetComponent<Image>();
        showImage.color = normalColor;

        sourceIamge = transform.Find("ShowImage/SourceImage").GetComponent<Image>();
        maskImageObj = transform.Find("ShowImage/MaskImage").gameObject;
        maskText = transform.Find("ShowImage/MaskImage/Text").GetComponent<Text>();
        maskShowImage = transform.Find("ShowImage/MaskImage/Image").GetComponent<Image>();
        progressSlider = transform.Find("ShowImage/LoadingBack/Slider").GetComponent<Slider>();
        loadSuccessObj = transform.Find("ShowImage/LoadingBack/Loading").gameObject;

        caseName = transform.Find("ShowText/Name").GetComponent<Text>();
        describeText = transform.Find("ShowText/Describe").GetComponent<Text>();

        progressSlider.gameObject.SetActive(false);
        loadSuccessObj.SetActive(false);

        maskImageObj.SetActive(false);
        // Read before SetCaseName can change the name's height, so it keeps the prefab's layout
        // height.
        normalHeight = caseName.GetComponent<RectTransform>().rect.height;
        // A case that is already downloaded starts in the apply state with the loaded marker
        // shown; any other case shows the download caption.
        if (rDCaseItem.downstate == RDThingState.HasDown)
        {
            maskText.text = clickUseText;
            maskShowImage.sprite = clickUseSprite;
            loadSuccessObj.SetActive(true);
            caseName.text = rDCaseItem.name;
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
    public void SetCaseName(string name, string describe)
    {
        caseName.text = name;
        describeText.text = describe;

        RectTransform tran = caseName.transform.GetComponent<RectTransform>();
        RectTransform parentTran = caseName.transform.parent.GetComponent<RectTransform>();
        // With no description the name takes its parent's full height; otherwise it goes back to
        // normalHeight.
        if (string.IsNullOrEmpty(describeText.text))
        {
            tran.sizeDelta = new Vector2(tran.sizeDelta.x, parentTran.rect.height);
        }
        else
        {
            tran.sizeDelta = new Vector2(tran.sizeDelta.x, normalHeight);
        }
    }
    private float normalHeight;

    void Update()
    {
        // Each frame while Downloading, the result of UpdateCase picks the state. True shows
        // progress from downprogress; false switches the tile to the complete caption and the
        // apply sprite.
        if (rDCaseItem != null && rDCaseItem.downstate == RDThingState.Downloading)
        {
            if (ThingDownload.UpdateCase(rDCaseItem))
            {
                progressSlider.value = rDCaseItem.downprogress;
                maskImageObj.SetActive(true);
                maskText.text = clickLoding;
            }
            else
            {
                progressSlider.gameObject.SetActive(false);
                loadSuccessObj.SetActive(true);
                maskText.text = lodingComplete;
                maskShowImage.sprite = clickUseSprite;
                caseName.text = rDCaseItem.name;
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks during a download are ignored, so GotoCase does not start again mid-download.
        if (rDCaseItem.downstate == RDThingState.Downloading)
        {
            return;
        }

        StartCoroutine(GotoCase());
    }

    IEnumerator GotoCase()
    {
        FindUIObject.loadingWait.ShowLoadingPanel(true);
        yield return ThingDownload.CaseCheckForUpdate(rDCaseItem, 0, false);
        // A failed update check only shows a tip; the flow still goes on to DownloadCase.
        if (!ThingDownload.isSuccess)
        {
            FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("网络异常，请求失败");
        }
        FindUIObject.loadingWait.HideLoadingPanel();

        // True means a download has started, so the tile switches to progress. False hands the
        // case to the loading progress panel with LOAD_CASE.
        if (ThingDownload.DownloadCase(rDCaseItem))
        {
            loadSuccessObj.SetActive(false);
            maskText.text = clickLoding;
            progressSlider.gameObject.SetActive(true);
        }
        else
        {
            FindUIObject.loadingProgress.ShowLoadingProgressPanel(rDCaseItem, LoadProgressDataType.LOAD_CASE);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hovering shows the mask. Once the tile is hovered, the complete caption becomes the
        // plain apply caption.
        maskImageObj.SetActive(true);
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
