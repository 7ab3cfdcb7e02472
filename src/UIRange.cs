/*
 * Drives a float-property row made of a slider and a decimal input field kept in step, plus an
 * open toggle. SetShowValue mutes the row, rebuilds the listeners through InitData, sets the range
 * and the value, then unmutes it. After that, a slider move writes the value to the material under
 * this game object's name and to objects sharing the material. An edited input is clamped and
 * pushed into the slider, which goes through the same write path.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIRange : MonoBehaviour {
    /// <summary>
    /// 太阳材质名称
    /// </summary>
    Text textName;
    /// <summary>
    /// 滑动条
    /// </summary>
    Slider slider;
    /// <summary>
    /// 填写
    /// </summary>
    InputField inputField;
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

    /// <summary>
    /// Muted while values are set from code, so resetting the widgets does not write to the
    /// material.
    /// </summary>
    bool isListen = false;
    /// <summary>
    /// 变换预览材质的触发事件
    /// </summary>
    ShowMaterialPreview currShowMatPreview;
    void InitData()
    {
        node = transform.Find("Node").GetComponent<RectTransform>();
        textName = transform.Find("Node/Name").GetComponent<Text>();
        openToggle = transform.Find("Open").GetComponent<Toggle>();
        // Clearing every listener before adding keeps a single handler on each widget when
        // SetShowValue runs again.
        openToggle.onValueChanged.RemoveAllListeners();
        openToggle.onValueChanged.AddListener(OnOpenToggleChange);
        openToggle.isOn = true;

        slider = transform.Find("Node/Slider").GetComponent<Slider>();
        slider.onValueChanged.RemoveAllListeners();
        slider.onValueChanged.AddListener(OnSliderChangeClick);
        slider.value = 0;
        inputField = transform.Find("Node/InputField").GetComponent<InputField>();
        inputField.contentType = InputField.ContentType.DecimalNumber;
        inputField.onEndEdit.RemoveAllListeners();
        inputField.onEndEdit.AddListener(OnInputFieldChangeClick);
        inputField.text = "0";
    }
	// Use this for initialization
	void Start () {
    }
    // Update is called once per frame
    void Update () {

    }
    private void OnDestroy()
    {
        slider.onValueChanged.RemoveListener(OnSliderChangeClick);
        inputField.onEndEdit.RemoveListener(OnInputFieldChangeClick);
        openToggle.onValueChanged.RemoveListener(OnOpenToggleChange);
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
    //当滑动条的值改变的时候出发改变
    public void OnSliderChangeClick(float value)
    {
        if (isListen)
        {
            value = slider.value; //为了提高精确度，将slider值传过去一次
            // The field always shows two decimals, so 3.14159 appears as 3.14 while the slider
            // keeps the full value.
            inputField.text = value.ToString("f2");
            //****************设置层次中材质球数值***********************
            if (currMaterialStruct != null)
            {
                currMaterialStruct.SetProperty(gameObject.name, slider.value);
                //检查是否有子节点是共用材质球的，如果有就赋值
                currShowMatPreview.SetSameMaterThing(gameObject.name, ShaderPropertyValueType.Float, slider.value);
            }  //****************设置层次中材质球数值***********************
        }
    }
    //当inputField值改变的时候触发的事件
    public void OnInputFieldChangeClick(string value)
    {
        if (isListen)
        {
            float v = 0;
            // If parsing fails, v stays 0, and that 0 is written to both widgets without clamping.
            if (float.TryParse(inputField.text, out v))
            {
                //判断这个v值是否在范围内
                if (v <= slider.minValue)
                {
                    v = slider.minValue;
                }
                else if (v >= slider.maxValue)
                {
                    // With a range of 0 to 10, typing 12.345 becomes 10 and is shown as 10.00.
                    v = slider.maxValue;
                }
            }
            inputField.text = v.ToString("f2");
            // Setting the slider raises onValueChanged when the value differs, and
            // OnSliderChangeClick then writes it to the material.
            slider.value = v;    //可以让两个同步变化
        }
    }
    /// <summary>
    /// 设置值
    /// </summary>
    /// <param name="name"></param>
    /// <param name="value"></param>
    /// <param name="min"></param>
    /// <param name="max"></param>
    public void SetShowValue(ShowMaterialPreview showMaterialPreview,HaloMaterial materialStruct, string name, float value, float min, float max)
    {
        isListen = false;
        this.currShowMatPreview = showMaterialPreview;
        InitData();
        //****************设置层次中材质球数值***********************
        this.currMaterialStruct = materialStruct;

        textName.text = name;
        inputField.text = value.ToString("f2");
        // The range is set before the value, so the value is clamped against the new limits rather
        // than the old ones.
        slider.minValue = min;
        slider.maxValue = max;
        slider.value = value;
        isListen = true;
    }
    public void HideOpenToggle()
    {
        openToggle.gameObject.SetActive(false);
        node.offsetMin = new Vector2(0, 0);
    }
    /// <summary>
    /// 关闭调整，lable界面也只有它才需要调整界面的
    /// </summary>
    /// <param name="isOpen"></param>
    public void ShowOpenToggle(bool isOpen, ShaderPropertyOpen type)
    {
        isListen = false;
        openToggle.gameObject.SetActive(true);
        openToggle.isOn = isOpen;
        // Any type other than Enabled shows the state but locks the toggle.
        openToggle.interactable = type == ShaderPropertyOpen.Enabled;
        float left = openToggle.GetComponent<RectTransform>().rect.width;
        node.offsetMin = new Vector2(left, 0);
        isListen = true;
    }
}
