/*
 * Binds a slider and a numeric input field to one numeric model attribute, within
 * minValue..maxValue. Only InEdgeThick is refreshed from model data. Slider moves and confirmed
 * text edits write through AssignmentValue, gated by isListen, which stays false until the first
 * data refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class KTUIRange : MonoBehaviour
{
    public KTAttributeManage kTAttributeManage;
    public float minValue;
    public float maxValue;
    public KTDataType colorType;
    private Slider slider;
    private InputField inputField;
    private bool isListen = false;
    private GameObject maskObj;
    void Awake()
    {
        InitData();
    }

    void Start()
    {

    }

    void Update()
    {

    }
    //初始化控件
    public void InitData()
    {
        slider = transform.Find("Node/Slider").GetComponent<Slider>();
        // Removing all listeners before adding keeps a repeated InitData call from stacking
        // handlers.
        slider.onValueChanged.RemoveAllListeners();
        slider.onValueChanged.AddListener(OnSliderChangeClick);
        // These initial values are set while isListen is still false, so they write nothing to the
        // model.
        slider.value = 0;
        inputField = transform.Find("Node/InputField").GetComponent<InputField>();
        inputField.contentType = InputField.ContentType.DecimalNumber;
        inputField.onEndEdit.RemoveAllListeners();
        inputField.onEndEdit.AddListener(OnInputFieldChangeClick);
        inputField.text = "0";
        slider.minValue = minValue;
        slider.maxValue = maxValue;
        kTAttributeManage.onKTModelEvent.AddListener(OnKTAttributeChange);
    }

    void OnDestroy()
    {
        slider.onValueChanged.RemoveListener(OnSliderChangeClick);
        inputField.onEndEdit.RemoveListener(OnInputFieldChangeClick);
        kTAttributeManage.onKTModelEvent.RemoveListener(OnKTAttributeChange);
    }

    public void OnKTAttributeChange(KTAttributeManage.KTModelData data)
    {
        isListen = false;
        if (colorType == KTDataType.InEdgeThick)
        {
            slider.value = data.thick;
            // "f0" shows a whole number; for example, a thickness of 3.6 displays as "4".
            inputField.text = slider.value.ToString("f0");
        }

        isListen = true;
    }

    public void IsDisable(bool disable = false)
    {
        maskObj = transform.Find("Node/Mask").gameObject;
        if (disable)
        {
            maskObj.SetActive(true);
        }
        else
        {
            maskObj.SetActive(false);
        }
    }
    //滑动条改变

    public void OnSliderChangeClick(float value)
    {
        if (isListen == true)
        {
            value = slider.value;
            kTAttributeManage.AssignmentValue(colorType, value);
        }

    }
    //输入框改变
    public void OnInputFieldChangeClick(string value)
    {
        if (isListen == true)
        {
            float newValue = 0;

            // Text that cannot be parsed leaves 0, which is then clamped to the slider range like
            // any other entry.
            float.TryParse(inputField.text, out newValue);
            // Clamps to the slider range. With min 1 and max 20, "35" becomes 20, and "abc" parses
            // to 0 and becomes 1.
            if (newValue <= slider.minValue)
            {
                newValue = slider.minValue;
            }
            else if (newValue >= slider.maxValue)
            {
                newValue = slider.maxValue;
            }

            // Rounding through "f0" and parsing back means a whole number is written; for example,
            // 7.6 becomes "8" and then 8.
            inputField.text = newValue.ToString("f0");
            float setValue = float.Parse(inputField.text);
            kTAttributeManage.AssignmentValue(colorType, setValue);
        }
    }
    /// <summary>
    /// 获取滑动条的值
    /// </summary>
    /// <returns></returns>
    public float GetSliderValue()
    {
        // Reads the last accepted text, not the slider, so the result is whole unless it comes
        // from OnKTAttributeChange or InitData text.
        return float.Parse(inputField.text);
    }
}
