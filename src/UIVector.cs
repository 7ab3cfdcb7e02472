/*
 * Edits one channel (R, G, B or A) of a Vector4 shader property on a HaloMaterial through a
 * slider, a numeric input field and an enable toggle that can be shown or hidden; the property
 * name is this GameObject's name. SetShowValue is the entry point: it calls InitData to find the
 * children and rebind handlers, stores the material, the preview and the current vector, and loads
 * the chosen channel into the controls. User edits go from the input field to the slider to the
 * material, and the slider handler writes the new channel into preVector4 before sending the whole
 * vector on. isListen starts false, so nothing reacts until SetShowValue has run.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIVector : MonoBehaviour
{
    Text textName;
    Slider slider;
    InputField inputField;
    Toggle openToggle;

    RectTransform node;
    HaloMaterial currMaterialStruct;
    ColorChananelTyle type;
    private Vector4 preVector4;
    bool isListen;
    private ShowMaterialPreview currShowMatPreview;

    private void InitData()
    {
        textName = transform.Find("Node/Name").GetComponent<Text>();
        openToggle = transform.Find("Open").GetComponent<Toggle>();
        openToggle.onValueChanged.RemoveListener(OnOpenToggleChange);
        openToggle.onValueChanged.AddListener(OnOpenToggleChange);

        node = transform.Find("Node").GetComponent<RectTransform>();
        slider = transform.Find("Node/Slider").GetComponent<Slider>();
        // RemoveAllListeners keeps a repeated InitData, which runs once per SetShowValue, from
        // stacking handlers.
        slider.onValueChanged.RemoveAllListeners();
        slider.onValueChanged.AddListener(OnSliderChangeClick);
        // These resets run while SetShowValue holds isListen false, so they do not reach the
        // material.
        slider.value = 0;

        inputField = transform.Find("Node/InputField").GetComponent<InputField>();
        inputField.contentType = InputField.ContentType.DecimalNumber;
        inputField.onEndEdit.RemoveAllListeners();
        inputField.onEndEdit.AddListener(OnInputFieldChangeClick);
        inputField.text = "0";
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnDestroy()
    {
        slider.onValueChanged.RemoveListener(OnSliderChangeClick);
        inputField.onEndEdit.RemoveListener(OnInputFieldChangeClick);
        openToggle.onValueChanged.RemoveListener(OnOpenToggleChange);
    }

    public void OnOpenToggleChange(bool value)
    {
        if (isListen)
        {
            // The property is keyed by this GameObject's name, the same key SetProperty uses.
            currMaterialStruct.SetPropertyOpen(gameObject.name, value);
        }
    }

    public void OnSliderChangeClick(float value)
    {
        if (isListen)
        {
            value = slider.value;
            inputField.text = value.ToString("f2");
            if (currMaterialStruct != null)
            {
                switch (type)
                {
                    case ColorChananelTyle.R:
                        // Only one component changes and the rest come from the stored vector:
                        // with preVector4 at (0.2, 0.4, 0.6, 1) and type G set to 0.75, the result
                        // is (0.2, 0.75, 0.6, 1).
                        preVector4 = new Vector4(slider.value, preVector4.y, preVector4.z, preVector4.w);
                        currMaterialStruct.SetProperty(gameObject.name, preVector4, false, true);
                        // The same vector is also passed to the preview under the same property
                        // name.
                        currShowMatPreview.SetSameMaterThing(gameObject.name, ShaderPropertyValueType.Vector4, preVector4);
                        break;
                    case ColorChananelTyle.G:
                        preVector4 = new Vector4(preVector4.x, slider.value, preVector4.z, preVector4.w);
                        currMaterialStruct.SetProperty(gameObject.name, preVector4, false, true);
                        currShowMatPreview.SetSameMaterThing(gameObject.name, ShaderPropertyValueType.Vector4, preVector4);
                        break;
                    case ColorChananelTyle.B:
                        preVector4 = new Vector4(preVector4.x, preVector4.y, slider.value, preVector4.w);
                        currMaterialStruct.SetProperty(gameObject.name, preVector4, false, true);
                        currShowMatPreview.SetSameMaterThing(gameObject.name, ShaderPropertyValueType.Vector4, preVector4);
                        break;
                    case ColorChananelTyle.A:
                        preVector4 = new Vector4(preVector4.x, preVector4.y, preVector4.z, slider.value);
                        currMaterialStruct.SetProperty(gameObject.name, preVector4, false, true);
                        currShowMatPreview.SetSameMaterThing(gameObject.name, ShaderPropertyValueType.Vector4, preVector4);
                        break;
                }
            }
        }
    }

    public void OnInputFieldChangeClick(string value)
    {
        if (isListen)
        {
            float fvalue = 0;
            // Unparseable text leaves fvalue at 0; parsed values are clamped to the slider range
            // with inclusive bounds, so "1.7" with a range of 0..1 becomes "1.00" and sets the
            // slider to 1.
            if (float.TryParse(inputField.text, out fvalue) == true)
            {
                if (fvalue <= slider.minValue)
                {
                    fvalue = slider.minValue;
                }
                else if (fvalue >= slider.maxValue)
                {
                    fvalue = slider.maxValue;
                }
            }

            inputField.text = fvalue.ToString("f2");
            // When the value changes this raises OnSliderChangeClick, which updates the material.
            slider.value = fvalue;
        }
    }

    public void SetShowValue(ShowMaterialPreview showMaterialPreview,HaloMaterial materialStruct, string name, Vector4 value, ColorChananelTyle colorChananelTyle)
    {
        isListen = false;
        currShowMatPreview = showMaterialPreview;
        InitData();
        textName.text = name;
        // For RGBA only the label is set; the material, the range and the stored vector keep
        // whatever they held before.
        if (colorChananelTyle != ColorChananelTyle.RGBA)
        {
            this.currMaterialStruct = materialStruct;
            textName.text = name;
            // Every single channel is edited in the 0..1 range.
            slider.minValue = 0;
            slider.maxValue = 1;

            preVector4 = value;
            SetTypeValue(colorChananelTyle);
        }

        isListen = true;
    }

    public void SetTypeValue(ColorChananelTyle colorChananelTyle)
    {
        isListen = false;
        type = colorChananelTyle;
        switch (type)
        {
            case ColorChananelTyle.R:
                slider.value = preVector4.x;
                break;
            case ColorChananelTyle.G:
                slider.value = preVector4.y;
                break;
            case ColorChananelTyle.B:
                slider.value = preVector4.z;
                break;
            case ColorChananelTyle.A:
                slider.value = preVector4.w;
                break;
        }

        inputField.text = slider.value.ToString("f2");
        isListen = true;
    }

    public void HideOpenToggle()
    {
        openToggle.gameObject.SetActive(false);
        node.offsetMin = new Vector2(0, 0);
    }

    public void ShowOpenToggle(bool isOpen, ShaderPropertyOpen type)
    {
        isListen = false;
        openToggle.gameObject.SetActive(true);
        openToggle.isOn = isOpen;
        // Only the default ShaderPropertyOpen value leaves the toggle clickable; any other value
        // shows the state but locks it.
        openToggle.interactable = type == default(ShaderPropertyOpen);
        var width = openToggle.GetComponent<RectTransform>().rect.width;
        // Moving the node's left edge by the toggle width keeps the slider row from overlapping
        // the visible toggle; HideOpenToggle sets it back to 0.
        node.offsetMin = new Vector2(width, 0);
        isListen = true;

    }
}
