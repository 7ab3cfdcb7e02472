/*
 * Keeps a slider and a decimal input field in step for one angle of the selected beam light.
 * InitData must run first to find both controls and hook their events. ShowLightValue then loads
 * the angle with isListen off. Typed values are clamped and reach the light through the slider's
 * change event, which sets the handler or tuber angle and marks the wedding as edited.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Slider and input field pair bound to one angle of the selected beam light: YAngle turns the
/// light base, XAngle tilts the tube.
/// </summary>
public class UIBeamLightRangle : MonoBehaviour {
    public enum BeamLightRangType
    {
        YAngle,
        XAngle
    }
    public BeamLightRangType beamLightRangType;
    public float minValue;
    public float maxValue;
    InputField inputField;
    Slider slider;
    BeamLightManage currBeamLight;
    bool isListen;

    public void InitData()
    {
        inputField = transform.Find("ShowText/InputField").GetComponent<InputField>();
        slider = transform.Find("ShowText/Slider").GetComponent<Slider>();
        slider.minValue = minValue;
        slider.maxValue = maxValue;
        slider.value = 0;
        inputField.text = "0";
        inputField.contentType = InputField.ContentType.DecimalNumber;
        // Clearing first keeps a repeated InitData from stacking duplicate handlers.
        inputField.onEndEdit.RemoveAllListeners();
        inputField.onEndEdit.AddListener(OnInputFieldChange);
        slider.onValueChanged.RemoveAllListeners();
        slider.onValueChanged.AddListener(OnSliderChange);
    }

    private void OnDestroy()
    {
        if (inputField != null)
        {
            inputField.onEndEdit.RemoveListener(OnInputFieldChange);
            slider.onValueChanged.RemoveListener(OnSliderChange);
        }
    }

    public void ShowLightValue(ThingObject thingObject)
    {
        // Muted so that setting the slider below does not write the shown value back to the light.
        isListen = false;
        currBeamLight = thingObject != null ? thingObject.GetComponent<BeamLightManage>() : null;
        if (currBeamLight != null)
        {
            // With no beam light the slider keeps its previous value.
            slider.value = beamLightRangType == BeamLightRangType.YAngle ? currBeamLight.LightHandlerAngle : currBeamLight.LightTuberAngle;
        }
        inputField.text = slider.value.ToString("f2");
        isListen = true;
    }

    void OnInputFieldChange(string value)
    {
        if (isListen)
        {
            float number = 0;
            // Unparsable text leaves number at 0, so with minValue 10 the text "abc" ends as
            // 10.00.
            float.TryParse(inputField.text, out number);
            // This assignment fires OnSliderChange, which applies the value to the light.
            slider.value = Mathf.Clamp(number, slider.minValue, slider.maxValue);
            inputField.text = slider.value.ToString("f2");
        }
    }

    void OnSliderChange(float value)
    {
        if (isListen)
        {
            inputField.text = slider.value.ToString("f2");
            if (currBeamLight != null)
            {
                if (beamLightRangType == BeamLightRangType.YAngle)
                {
                    currBeamLight.LightHandlerAngle = slider.value;
                }
                else
                {
                    currBeamLight.LightTuberAngle = slider.value;
                }
                WeddingManager.Instance.SetEdited();
            }
        }
    }
}
