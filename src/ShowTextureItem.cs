/*
 * One tile in the texture grid that reflects the download state of its RDTextureItem and acts on a
 * left click. InitData must run after textData is set: it finds child objects, hides the progress
 * bar, mask and done badge, then picks the hover text and icon by whether the item is already
 * downloaded. While the item is Downloading, Update polls ThingDownload each frame to move the
 * progress bar and switches to the completed look once polling returns false. A left click first
 * tries to start a download; when none starts it applies the texture, either loaded from the local
 * file into the 2D layout or set on the first selected model element.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 显示图片的信息
/// </summary>
public class ShowTextureItem : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
{
    /// <summary>
    /// Assigned from code before InitData, which reads its download state.
    /// </summary>
    [HideInInspector]
    public RDTextureItem textData;

    private Image sourceImage;  //图片
    private GameObject maskObject; //遮罩
    private Text maskText;
    private GameObject loadSuccessObj;    //下载完成
    private Text ImageName;   //名字
    private Slider progressSlider;    //下载进度
    private const string clickLoadText = "点击下载";
    private const string clickUseText = "点击应用";
    private const string clickLoding = "正在下载中";
    /// <summary>
    /// Also used as a marker: OnPointerEnter compares maskText with this exact string.
    /// </summary>
    private const string lodingComplete = "下载完成，点击应用";

    #region 2d布局纹理库
    /// <summary>
    /// Back image colour at rest; heightColor replaces it while hovered.
    /// </summary>
    public Color normalColor = new Color(216f/255, 216f/255, 216f/255, 1);
    public Color heightColor = new Color(129f/255, 214f/255, 96f/255, 1);
    public Sprite clickLoadSprite;
    public Sprite clickUseSprite;
    private Image maskShowImage;
    private Image showImage;
    #endregion

    #region 3d物体纹理库
    /// <summary>
    /// Decides what a click does when no download starts; Layout2D loads the local file, Model3D
    /// sets it on a selected element.
    /// </summary>
    public ClickType clickType = ClickType.Layout2D;    //点击类型
    #endregion

    #region 初始化
    public void InitData()
    {
        Transform tran = transform.Find("ShowImage");
        showImage = tran.GetComponent<Image>();
        showImage.color = normalColor;

        tran = transform.Find("Mask/ShowImage/SourceItem");
        sourceImage = tran.GetComponent<Image>();
       
        tran = transform.Find("Mask/ShowImage/MaskImage");
        maskObject = tran.gameObject;
        tran = maskObject.transform.Find("text");
        maskText = tran.GetComponent<Text>();
        tran = maskObject.transform.Find("Image");
        maskShowImage = tran.GetComponent<Image>();

        tran = transform.Find("Mask/LoadingBack/LoadSuccess");
        loadSuccessObj = tran.gameObject;
        tran = transform.Find("TextShow/Name");
        ImageName = tran.GetComponent<Text>();

        tran = transform.Find("LoadingBack/Slider");
        progressSlider = tran.GetComponent<Slider>();
        progressSlider.gameObject.SetActive(false);

        loadSuccessObj.SetActive(false);
        maskObject.SetActive(false);

        // Only downloaded items get their name here; for others the name comes from SetShowInfo.
        if (textData.downstate == RDThingState.HasDown)
        {
            maskText.text = clickUseText;
            maskShowImage.sprite = clickUseSprite;
            loadSuccessObj.SetActive(true);
            ImageName.text = textData.name;
        }
        else
        {
            maskText.text = clickLoadText;
            maskShowImage.sprite = clickLoadSprite;
        }
    }
    #endregion

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Nothing happens until textData is assigned, and only while its state is Downloading.
        if (textData != null && textData.downstate == RDThingState.Downloading)
        {
            // A true return is treated as still downloading and a false one as finished.
            if (ThingDownload.UpdateThing(textData))
            {
                progressSlider.value = textData.downprogress;
                // The mask is forced visible during a download even without hover; OnPointerExit
                // still hides it.
                maskObject.SetActive(true);
                maskText.text = clickLoding;
            }
            else
            {
                progressSlider.gameObject.SetActive(false);
                loadSuccessObj.SetActive(true);
                maskText.text = lodingComplete;
                maskShowImage.sprite = clickUseSprite;

                ImageName.text = textData.name;
            }
        }
    }

    /// <summary>
    /// 设置显示名字
    /// </summary>
    /// <param name="value"></param>
    public void SetShowInfo(string value)
    {
        ImageName.text = value;
    }

    /// <summary>
    /// 获取图片
    /// </summary>
    /// <returns></returns>
    public Image GetShowImge()
    {
        return this.sourceImage;
    }

    #region 数据处理
    //点击事件 
    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            // When this returns true the tile switches to the downloading look and Update takes
            // over; otherwise the click applies the texture.
            if (ThingDownload.DownloadTexture(textData))
            {
                loadSuccessObj.SetActive(false);
                maskText.text = clickLoding;
                progressSlider.gameObject.SetActive(true);
            }
            else if (clickType == ClickType.Layout2D)
            {
                StartCoroutine(LoadLocalTexture());
            }
            else if (clickType == ClickType.Model3D)
            {
                // Only the first selected element receives the texture; with nothing selected the
                // click does nothing.
                List<Transform> elementList = SelectModelElement.GetCurrSelectList();
                if (elementList.Count > 0)
                {
                    ModelElement element = elementList[0].GetComponent<ModelElement>();
                    if (element)
                    {
                        element.SetTexture(this.textData);  //由输入参数决定是模型库还是贴图库
                    }
                }
            }
        }
    }

    /// <summary>
    /// 鼠标进入
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerEnter(PointerEventData eventData)
    {
        maskObject.SetActive(true);
        // After a finished download, the first hover replaces the completion text with the plain
        // apply text.
        if (maskText.text == lodingComplete)
        {
            maskText.text = clickUseText;
        }

        showImage.color = heightColor;
    }

    /// <summary>
    /// 鼠标退出
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerExit(PointerEventData eventData)
    {
        maskObject.SetActive(false);
        showImage.color = normalColor;
    }

    /// <summary>
    /// 加载本地贴图资源
    /// </summary>
    /// <returns></returns>
    public IEnumerator LoadLocalTexture()
    {
        var path = ThingDownload.GetThingLocalFile(textData.id, textData.asset_file, RDThingType.Texture);
        path = "file:///" + path;
        WWW www = new WWW(path);
        yield return www;
        // On error nothing is applied and the error is only logged; on success only Layout2D
        // passes the texture on.
        if (string.IsNullOrEmpty(www.error))
        {
            var texturemap = www.texture;
            if (clickType == ClickType.Layout2D)
            {
                FindUIObject.select2DTexture.SetShowTexture(texturemap, textData);
            }
        }
        else
        {
            Debug.LogError("-----" + www.error);
        }
    }
    #endregion
}
