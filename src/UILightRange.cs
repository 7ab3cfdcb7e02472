/*
 * Edits one light value through a slider and a decimal input field that mirror each other;
 * rangeValueType picks intensity, range or spot angle. InitData must run first, because it finds
 * both controls, applies the inspector minValue and maxValue to the slider and wires the
 * listeners. ShowLightValue loads the chosen ThingObject's value into the slider while isListen is
 * false, then shows it in the field with two decimals. Typing commits through onEndEdit into the
 * slider, and only the slider handler writes to the light.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class UILightRange : MonoBehaviour {
    public float minValue;
    public float maxValue;
    InputField inputField;
    Slider slider;
    ThingObject currThingObj;
    bool isListen;
    public enum RangeValueType
    {
        Instensity,
        Range,
        SpotAngle
    }
    public RangeValueType rangeValueType;
    void Start () {
      
	}

    public void InitData()
    {
        inputField = transform.Find("ShowText/InputField").GetComponent<InputField>();
        slider = transform.Find("ShowText/Slider").GetComponent<Slider>();
        slider.value = 0;
        slider.minValue = minValue;
        slider.maxValue = maxValue;
        inputField.text = "0";
        inputField.contentType = InputField.ContentType.DecimalNumber;
        // Removing all listeners first keeps a repeated InitData call from adding the handlers
        // twice.
        inputField.onEndEdit.RemoveAllListeners();
        inputField.onEndEdit.AddListener(OnInputFieldChange);
        slider.onValueChanged.RemoveAllListeners();
        slider.onValueChanged.AddListener(OnSliderChange);
    }


    void Update ()
    {
		
	}
    private void OnDestroy()
    {
        inputField.onEndEdit.RemoveListener(OnInputFieldChange);
        slider.onValueChanged.RemoveListener(OnSliderChange);
    }

    public void ShowLightValue(ThingObject thingObject)
    {
        isListen = false;
        currThingObj = thingObject;
        // With a null object the slider keeps its current value, and only the text is refreshed.
        if (currThingObj != null)
        {
            switch (rangeValueType)
            {
                case RangeValueType.Instensity:
                    slider.value = currThingObj.thingLight.intensity;
                    break;
                case RangeValueType.Range:
                    slider.value= currThingObj.thingLight.range;
                        break;
                case RangeValueType.SpotAngle:
                    slider.value = currThingObj.thingLight.spotAngle;
                    break;

            }
        }
        // Two-decimal text, so an intensity of 1.5 shows as "1.50".
        inputField.text = slider.value.ToString("f2");
        isListen = true;
    }
    void OnInputFieldChange(string value)
    {
        if(isListen)
        {
            float number = 0;
            if (float.TryParse(inputField.text,out number))
            {
                if (number <= slider.minValue)
                {
                    inputField.text = slider.minValue.ToString("f2");
                }
                else if(number >= slider.maxValue)
                {
                    inputField.text = slider.maxValue.ToString("f2");
                }
            }
            else
            {
               
                inputField.text = "0";
            }
            inputField.text = number.ToString("f2");
            // Assigning the slider keeps the value within its limits and, if the value changes,
            // raises OnSliderChange, which writes the light.
            slider.value = number;
        }
    }
    void OnSliderChange(float value)
    {
        if(isListen)
        {
            // Uses the slider's own value as the one to apply.
            value = slider.value;
            inputField.text = value.ToString("f2");
            if (currThingObj != null)
            {
                switch (rangeValueType)
                {
                    case RangeValueType.Instensity:
                        currThingObj.thingLight.intensity = value;
                        break;
                    case RangeValueType.Range:
                        currThingObj.thingLight.range= value;
                        // A range change alters the drawn gizmo, so LightGizmo redraws its lines;
                        // if the component is missing, only a warning is logged.
                        LightGizmo lightGizmo = currThingObj.GetComponent<LightGizmo>();
                        if (lightGizmo)
                        {
                            lightGizmo.DrawRangleLine();
                        }
                        else
                        {
                            HBLog.Warning("light miss script of draw line.");
                        }
                        break;
                    case RangeValueType.SpotAngle:
                        currThingObj.thingLight.spotAngle = value;
                        // Spot angle also changes the gizmo shape, so it is redrawn the same way
                        // as for range.
                        LightGizmo light = currThingObj.GetComponent<LightGizmo>();
                        if (light)
                        {
                            light.DrawRangleLine();
                        }
                        else
                        {
                            HBLog.Warning("light miss script of draw line.");
                        }
                        break;
                }
            }
        }
    }
}
