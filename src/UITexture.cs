using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Texture property row: shows the current texture and its name; the swatch opens the texture
/// panel, and a texture picked there is set on the material.
/// </summary>
public class UITexture : MonoBehaviour {

    /// <summary>
    /// 材质名称
    /// </summary>
    Text textName;
    /// <summary>
    /// 点击选择贴图
    /// </summary>
    Button textureBut;
    /// <summary>
    /// 当前材质属性
    /// </summary>
    HaloMaterial currMaterialStruct;
    /// <summary>
    /// 材质值是否打开
    /// </summary>
    Toggle openToggle;
    /// <summary>
    /// 材质条的父物体
    /// </summary>
    RectTransform node;


    Text showTextureText;
    /// <summary>
    /// 使用RawImage代替image的原因是可以随意打开图片的大小，但是Image必须是2^n尺寸大小的，貌似
    /// </summary>
    RawImage showRawImage;
    /// <summary>
    /// 当前的图片是否可以调整
    /// </summary>
    bool isDetail;

    bool isListen = false;
    /// <summary>
    /// 初始化数据
    /// </summary>
    void InitData()
    {
        node = transform.Find("Node").GetComponent<RectTransform>();
        textName = transform.Find("Node/Name").GetComponent<Text>();
        openToggle = transform.Find("Open").GetComponent<Toggle>();
        openToggle.onValueChanged.RemoveAllListeners();
        openToggle.onValueChanged.AddListener(OnOpenToggleChange);
        openToggle.isOn = true;
        textureBut = transform.Find("Node/Button").GetComponent<Button>();
        showTextureText = textureBut.transform.Find("Text").GetComponent<Text>();
        showRawImage = textureBut.transform.Find("Image").GetComponent<RawImage>();
        textureBut.onClick.RemoveAllListeners();
        textureBut.onClick.AddListener(OnSelectTextureClick);
    }
    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {

    }
    private void OnDestroy()
    {
        // textureBut is null if SetShowTexture never ran, so it is checked before removing the
        // listener.
        if (textureBut != null)
        {
            textureBut.onClick.RemoveListener(OnSelectTextureClick);
        }
    }
    public void OnSelectTextureClick()
    {
        FindUIObject.cookieShowManage.ShowCookiePanle(FindUIObject.cookieShowManage.GetCookieImage(), showTextureText.text, TextureType.MatTexture, this);
    }
    /// <summary>
    /// 对外提供的修改贴图方法
    /// </summary>
    /// <param name="texture"></param>
    public void ChangeMatTexture(Texture texture)
    {
        currMaterialStruct.SetProperty(gameObject.name, texture);
        showRawImage.texture = texture;
        // texture must not be null here, unlike SetShowTexture, which allows null.
        showTextureText.text = texture.name;
    }
    /// <summary>
    /// 设置值
    /// </summary>
    /// <param name="name"></param>
    /// <param name="texture"></param>
    /// <param name="detail"></param>
    public void SetShowTexture(HaloMaterial materialStruct, string name, Texture texture = null, bool detail = false)
    {
        isListen = false;
        InitData();
        //****************设置层次中材质球数值***********************
        this.currMaterialStruct = materialStruct;

        textName.text = name;
        showRawImage.texture = texture;
        // A null texture shows an empty name instead of throwing.
        showTextureText.text = texture != null ? texture.name : "";

        // Stored only; nothing shown here reads isDetail.
        isDetail = detail;
        isListen = true;
    }
    /// <summary>
    /// 当复选框的值改变的时候触发
    /// </summary>
    /// <param name="value"></param>
    public void OnOpenToggleChange(bool value)
    {
        if (isListen)
        {
            currMaterialStruct.SetPropertyOpen(gameObject.name, value);
        }
    }
    /// <summary>
    /// 隐藏那个点击选择的按钮
    /// </summary>
    public void HideOpenToggle()
    {
        openToggle.gameObject.SetActive(false);
        node.offsetMin = new Vector2(0, 0);
    }
    /// <summary>
    ///显示那个点击选择的按钮
    /// </summary>
    public void ShowOpenToggle(bool isOpen, ShaderPropertyOpen type)
    {
        isListen = false;
        openToggle.gameObject.SetActive(true);
        openToggle.isOn = isOpen;
        // Like the other rows, any type other than Enabled locks the toggle; Enabled unlocks it again.
        openToggle.interactable = type == ShaderPropertyOpen.Enabled;
        float left = openToggle.GetComponent<RectTransform>().rect.width;
        node.offsetMin = new Vector2(left, 0);
        isListen = true;
    }
}
