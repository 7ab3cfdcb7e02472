/*
 * Binds one numeric field of the panel's hotel data, chosen by type, to a slider plus a text
 * field, and lets the pair be greyed out. Init must run first: it finds the child controls, sets
 * the slider range from minValue and maxValue, records the label's starting colour and subscribes
 * with remove-then-add so repeated calls add no duplicate listeners. Edits from either control are
 * sent to the panel through AssignTranformValue. Panel change events are written back into both
 * controls with isListen lowered, so those writes are not echoed back to the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 数据可控制拖拽区域
/// </summary>
public class HotelValueRange : MonoBehaviour
{
    public ConnectHotlePanle connectHotle;
    /// <summary>
    /// Selects which of angle, x, y or z this control reads and writes; other types are not handled
    /// in OnHotelChangeEvent.
    /// </summary>
    public ConnectHotlePanle.Type type = ConnectHotlePanle.Type.X;   //类型
    private InputField inputField;
    private Slider slider;
    public float minValue;
    public float maxValue;
    /// <summary>
    /// False during Init and while panel data is being written into the controls.
    /// </summary>
    private bool isListen = true;  //设置是否监听  
    private Text showLabel;   //禁用时，名字颜色
    private Image dragImage;  //禁用时，拖拽按钮
    private Color normalColor;
    /// <summary>
    /// Grey used for the label and input text while disabled.
    /// </summary>
    private Color heightColor = new Color(177f/255, 177f/255, 177f/255, 1);

    #region 初始化
    public void Init()
    {
        isListen = false;

        Transform tran = transform.Find("ShowText/InputField");
        inputField = tran.GetComponent<InputField>();
        tran = transform.Find("ShowText/Slider");
        slider = tran.GetComponent<Slider>();
        
        connectHotle.onChangeTranform.RemoveListener(OnHotelChangeEvent);
        connectHotle.onChangeTranform.AddListener(OnHotelChangeEvent);
        inputField.onEndEdit.RemoveListener(OnInputFieldEndEdit);
        inputField.onEndEdit.AddListener(OnInputFieldEndEdit);
        slider.onValueChanged.RemoveListener(OnSliderChangeValue);
        slider.onValueChanged.AddListener(OnSliderChangeValue);

        // The slider clamps any value assigned to it to this range, which OnHotelChangeEvent
        // relies on.
        slider.minValue = minValue;
        slider.maxValue = maxValue;

        tran = transform.Find("Name");
        showLabel = tran.GetComponent<Text>();
        tran = transform.Find("dragChange");
        dragImage = tran.GetComponent<Image>();
        normalColor = showLabel.color;
        isListen = true;
    }

    private void OnDestroy()
    {
        if(connectHotle)
        {
            connectHotle.onChangeTranform.RemoveListener(OnHotelChangeEvent);
        }
        if(inputField)
        {
            inputField.onEndEdit.RemoveListener(OnInputFieldEndEdit);
        }
        if(slider)
        {
            slider.onValueChanged.RemoveListener(OnSliderChangeValue);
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

    }

    #region 相应函数
    /// <summary>
    /// 得到酒店数据发生变化
    /// </summary>
    /// <param name="hoteData"></param>
    private void OnHotelChangeEvent(ConnectHoteData hoteData)
    {
        isListen = false;
        switch (type)
        {
            case ConnectHotlePanle.Type.Angle:
                // The slider clamps the incoming value to [minValue, maxValue] and the text is
                // taken from the clamped slider value with two decimals, e.g. 3.14159 shows
                // "3.14".
                slider.value = hoteData.angle;
                inputField.text = slider.value.ToString("f2");
                break;
            case ConnectHotlePanle.Type.X:
                slider.value = hoteData.xValue;
                inputField.text = slider.value.ToString("f2");
                break;
            case ConnectHotlePanle.Type.Y:
                slider.value = hoteData.yValue;
                inputField.text = slider.value.ToString("f2");
                break;
            case ConnectHotlePanle.Type.Z:
                slider.value = hoteData.zValue;
                inputField.text = slider.value.ToString("f2");
                break;
        }
        isListen = true;
    }

    //文件修改
    private void OnInputFieldEndEdit(string strValue)
    {
        if(isListen)
        {
            float value = 0;
            // Values at or beyond a limit snap to that limit; unparseable text becomes 0, which
            // snaps the same way.
            if (!float.TryParse(inputField.text, out value))
            {
                inputField.text = "0";
            }
            if (value <= minValue)
            {
                inputField.text = minValue.ToString("f1");
                value = minValue;
            }
            else if(value >= maxValue)
            {
                inputField.text = maxValue.ToString("f1");
                value = maxValue;
            }
            // Typed values are rounded to one decimal by a string round trip, e.g. 2.36 becomes
            // "2.4" and then 2.4; an in-range value leaves the user's own text in the field.
            strValue = value.ToString("f1");
            connectHotle.AssignTranformValue(type, float.Parse(strValue));
        }
    }

    //滚动条修改
    private void OnSliderChangeValue(float value)
    {
        if (isListen)
        {
            // Slider values are sent unrounded, unlike typed ones.
            value = slider.value;
            connectHotle.AssignTranformValue(type, value);
        }
    }

    /// <summary>
    /// 控制启用和禁用
    /// </summary>
    /// <param name="isOpen"></param>
    public void OpenDisable(bool isOpen)
    {
        // Uses normalColor captured in Init, so Init has to run before this.
        if (isOpen)
        {
            dragImage.raycastTarget = true; 
            showLabel.color = normalColor; 
            inputField.interactable = true;
            inputField.textComponent.color = normalColor;
            slider.interactable = true;
        }
        else
        {
            // Stopping raycasts on the drag image means it no longer reacts to pointer input while
            // disabled.
            dragImage.raycastTarget = false;
            showLabel.color = heightColor;
            inputField.interactable = false;
            slider.interactable = false;
            inputField.textComponent.color = heightColor;
        }
    }
    #endregion
}
