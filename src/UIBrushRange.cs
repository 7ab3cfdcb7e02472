/*
 * Links an InputField and a Slider for one brush setting, chosen by rangeValueType. Slider changes
 * drive ToolBrushThing: for BrushSize the slider value times 0.1 becomes brushSize, and for
 * ThingNum it becomes thingCount. ShowBrushValue loads the tool's current values into both
 * controls while isListen is off, so nothing is written back. Edits in the input field are clamped
 * to the slider range and passed on by setting slider.value, which in turn fires OnSliderChange.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIBrushRange : MonoBehaviour
{
    public enum RangeValueType
    {
        BrushSize,    //brush size
        ThingNum,       //Thing num
    };
    /// <summary>
    /// 设置范围类型
    /// </summary>
    public RangeValueType rangeValueType;
    public float minValue;
    public float maxValue;
    private InputField inputField;
    private Slider slider;
    private bool isListen;

    // Start is called before the first frame update
    void Start()
    {

    }

    public void InitData()
    {
        inputField = transform.Find("ShowText/InputField").GetComponent<InputField>();
        slider = transform.Find("ShowText/Slider").GetComponent<Slider>();
        // The range is assigned after value is set to 0, so the value is clamped to the new range.
        slider.value = 0;
        slider.minValue = minValue;
        slider.maxValue = maxValue;
        inputField.text = "0";
        inputField.contentType = InputField.ContentType.IntegerNumber;//只能输入数字
        // Earlier listeners are removed first, so calling InitData again does not stack handlers.
        inputField.onEndEdit.RemoveAllListeners();
        inputField.onEndEdit.AddListener(OnInputFieldChange);
        slider.onValueChanged.RemoveAllListeners();
        slider.onValueChanged.AddListener(OnSliderChange);
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnDestroy()
    {
        inputField.onEndEdit.RemoveListener(OnInputFieldChange);
        slider.onValueChanged.RemoveListener(OnSliderChange);
    }
    /// <summary>
    /// 显示刷子值
    /// </summary>
    public void ShowBrushValue()
    {
        isListen = false;
        switch (rangeValueType)
        {
            case RangeValueType.BrushSize:
                // The slider shows the brush size times 10; a brushSize of 0.2 shows as 2.
                slider.value = FindUIObject.toolBrushThing.brushSize * 10f;
                break;
            case RangeValueType.ThingNum:
                slider.value = FindUIObject.toolBrushThing.thingCount;
                break;
        }
        inputField.text = ((int)slider.value).ToString("f0");
        isListen = true;
    }
    /// <summary>
    /// InputFiled改变显示
    /// </summary>
    /// <param name="value"></param>
    private void OnInputFieldChange(string value)
    {
        if (isListen)
        {
            float backValue = 0;
            // This parses the field's current text rather than the value argument. Text outside
            // the range is clamped; for example, 99 with a maximum of 10 becomes 10.
            if (float.TryParse(inputField.text, out backValue)) //转换成功
            {
                if (backValue <= slider.minValue)
                {
                    backValue = slider.minValue;
                    inputField.text = slider.minValue.ToString("f0");
                }
                else if (backValue >= slider.maxValue)
                {
                    backValue = slider.maxValue;
                    inputField.text = slider.maxValue.ToString("f0");
                }
            }
            else  //转换失败
            {
                inputField.text = "0";
            }
            inputField.text = ((int)backValue).ToString("f0");
            // Setting the slider fires OnSliderChange when the value changes, and that handler
            // writes the new value to the tool.
            slider.value = (int)backValue;
        }
    }
    /// <summary>
    /// Slider改变显示
    /// </summary>
    /// <param name="value"></param>
    private void OnSliderChange(float value)
    {
        if (isListen)
        {
            // The rounded value is used only for the text; the tool receives the raw slider.value.
            // For example, a slider value of 3.6 shows "4" but sets brushSize to 0.36.
            value = Mathf.RoundToInt(slider.value);
            inputField.text = ((int)value).ToString("f0");
            switch (rangeValueType)
            {
                case RangeValueType.BrushSize:
                    FindUIObject.toolBrushThing.brushSize = slider.value * 0.1f;
                    break;
                case RangeValueType.ThingNum:
                    FindUIObject.toolBrushThing.thingCount = (int)slider.value;
                    break;
            }
        }
    }
}
