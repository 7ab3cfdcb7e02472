/*
 * Binds one slider and one input field to a single local-position axis of the object tagged
 * "cooklightdark", picked by angleType. Init must run first: it finds the child controls, hooks
 * both events and copies minValue and maxValue onto the slider. ShowAngleData then pulls the
 * current axis value into the controls. User edits flow one way: the input field clamps its value
 * and sets the slider, and the slider handler rewrites the text and writes the axis back. isListen
 * is dropped while code sets control values, so those writes are not taken as user edits.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICookieLDarkRange : MonoBehaviour
{
    private InputField inputField;
    private Slider slider;
    public float minValue;
    public float maxValue;
    private bool isListen = true;
    private Text showLabel;
    public CookieAngleType angleType;
    private Image dragImage;
    private Color normalColor;
    Color heightColor = new Color(177f / 255, 177f / 255, 177f / 255);

    public void Init()
    {
        // Setting slider.minValue and maxValue below can clamp the current value and raise
        // onValueChanged; with isListen false that does not move the tagged object.
        isListen = false;
        inputField = transform.Find("ShowText/InputField").GetComponent<InputField>();
        slider = transform.Find("ShowText/Slider").GetComponent<Slider>();

        // Removing before adding keeps a repeated Init from registering the same handler twice.
        inputField.onEndEdit.RemoveListener(OnInputFieldEndEdit);
        inputField.onEndEdit.AddListener(OnInputFieldEndEdit);
        slider.onValueChanged.RemoveListener(OnSliderChangeValue);
        slider.onValueChanged.AddListener(OnSliderChangeValue);

        slider.minValue = minValue;
        slider.maxValue = maxValue;

        showLabel = transform.Find("Name").GetComponent<Text>();
        dragImage = transform.Find("dragChange").GetComponent<Image>();
        normalColor = showLabel.color;
        isListen = true;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void ShowAngleData()
    {
        isListen = false;

        var obj = GameObject.FindWithTag("cooklightdark");
        if (obj == null)
        {
            return;
        }

        switch (angleType)
        {
            case CookieAngleType.XAngle:
                // The slider clamps to its range before the text is read back, so with a range of
                // 0..5 and x = 7.3 the slider holds 5 and the field shows "5.00".
                slider.value = obj.transform.localPosition.x;
                inputField.text = slider.value.ToString("f2");
                break;
            case CookieAngleType.YAngle:
                slider.value = obj.transform.localPosition.y;
                inputField.text = slider.value.ToString("f2");
                break;
            case CookieAngleType.ZAngle:
                slider.value = obj.transform.localPosition.z;
                inputField.text = slider.value.ToString("f2");
                break;
        }

        isListen = true;
    }

    private void OnInputFieldEndEdit(string strValue)
    {
        if (isListen)
        {
            float value = 0;
            if (float.TryParse(inputField.text, out value))
            {
                // Both bounds are inclusive and rewrite the text in one-decimal form: with
                // minValue -2 and maxValue 2, typing 3.456 gives "2.0" and a value of 2, while
                // in-range input keeps the text as typed.
                if (value <= minValue)
                {
                    inputField.text = minValue.ToString("f1");
                    value = minValue;
                }
                else if (value >= maxValue)
                {
                    inputField.text = maxValue.ToString("f1");
                    value = maxValue;
                }
            }
            else
            {
                // Unparseable text falls back to 0, which the slider then clamps if 0 lies outside
                // its range.
                inputField.text = "0";
                value = 0;
            }
            strValue = value.ToString("f1");
            // When this differs from the slider's current value it raises OnSliderChangeValue,
            // which rewrites the field and moves the object.
            slider.value = value;
        }
    }

    private void OnSliderChangeValue(float value)
    {
        if (isListen)
        {
            // The slider's own clamped value is used, and it is shown with one decimal while
            // ShowAngleData shows two.
            value = slider.value;
            inputField.text = value.ToString("f1");

            var obj = GameObject.FindWithTag("cooklightdark");
            if (obj == null)
            {
                return;
            }

            switch (angleType)
            {
                case CookieAngleType.XAngle:
                    // Only the chosen component changes; the other two are kept from the current
                    // local position.
                    Vector3 v1 = obj.transform.localPosition;
                    obj.transform.localPosition = new Vector3(value, v1.y, v1.z);
                    break;
                case CookieAngleType.YAngle:
                    Vector3 v2 = obj.transform.localPosition;
                    obj.transform.localPosition = new Vector3(v2.x, value, v2.z);
                    break;
                case CookieAngleType.ZAngle:
                    Vector3 v3 = obj.transform.localPosition;
                    obj.transform.localPosition = new Vector3(v3.x, v3.y, value);
                    break;
            }
        }
    }

    public enum CookieAngleType
    {
        XAngle,
        YAngle,
        ZAngle,
    }
}
