/*
 * Edits one material property of the selected area, pillar or model element through a slider and a
 * decimal input field. The property is the item returned by GetOpenSMRAO. GetData finds the
 * controls, resolves the material with GetMaterial, and loads the property's name, label, range
 * and value with listening off. Slider moves and typed values then go to SetValue. The static
 * GetMaterial is shared with UIMVectorManage.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 区域材质的数值条：滑动条和输入框编辑选中区域、柱子或模型元素材质中打开的金属/光滑属性
/// </summary>
public class UIMPropertyRange : MonoBehaviour
{
    public PropertyType pRangeType = PropertyType.Spin;
    private Text showName;
    private Slider slider;
    private InputField inputField;
    private GameObject maskObj;
    private Transform current;
    /// <summary>
    /// 当前编辑的属性名(ByName)
    /// </summary>
    private string propertyName;
    private bool isListen = false;

    private void InitData()
    {
        showName = transform.Find("Node/Name").GetComponent<Text>();
        slider = transform.Find("Node/Slider").GetComponent<Slider>();
        // Removing before adding keeps repeated GetData calls from registering the handler twice.
        slider.onValueChanged.RemoveListener(OnSliderChange);
        slider.onValueChanged.AddListener(OnSliderChange);
        inputField = transform.Find("Node/InputField").GetComponent<InputField>();
        inputField.contentType = InputField.ContentType.DecimalNumber;
        inputField.onEndEdit.RemoveListener(OnInputFieldChange);
        inputField.onEndEdit.AddListener(OnInputFieldChange);
    }

    private void OnDestroy()
    {
        if (slider != null)
        {
            slider.onValueChanged.RemoveListener(OnSliderChange);
            inputField.onEndEdit.RemoveListener(OnInputFieldChange);
        }
    }

    /// <summary>
    /// 读取选中对象材质的数值
    /// </summary>
    public void GetData(Transform trans)
    {
        isListen = false;
        InitData();
        current = trans;
        // Cleared so that a material without that property makes SetValue do nothing, while the
        // controls keep their old values.
        propertyName = null;
        CRMaterial mat = GetMaterial(trans);
        ShaderPropertyItem item = mat != null ? mat.GetOpenSMRAO() : null;
        if (item != null)
        {
            propertyName = item.BaseProperty.ByName;
            showName.text = item.BaseProperty.ChinaName;
            slider.minValue = item.BaseProperty.FloatMin;
            slider.maxValue = item.BaseProperty.FloatMax;
            // Set while isListen is false, so the slider's change event does not write the value
            // back.
            slider.value = (float)item.Value;
            inputField.text = slider.value.ToString("f2");
        }
        isListen = true;
    }

    public void IsDisable(bool disable = false)
    {
        // disable defaults to false, which hides the mask.
        maskObj = transform.Find("Mask").gameObject;
        maskObj.SetActive(disable);
    }

    public void OnSliderChange(float value)
    {
        if (isListen)
        {
            inputField.text = value.ToString("f2");
            SetValue(value);
        }
    }

    public void OnInputFieldChange(string value)
    {
        if (isListen)
        {
            float v;
            // Unparsable text keeps the current slider value.
            if (!float.TryParse(value, out v))
            {
                v = slider.value;
            }
            // Example: range 0..1 and input 1.7 gives 1, shown as "1.00".
            v = Mathf.Clamp(v, slider.minValue, slider.maxValue);
            // Muted so the slider assignment does not call SetValue a second time through
            // OnSliderChange.
            isListen = false;
            slider.value = v;
            inputField.text = v.ToString("f2");
            isListen = true;
            SetValue(v);
        }
    }

    /// <summary>
    /// 模型元素时改所有选中的元素，其余只改当前对象
    /// </summary>
    private void SetValue(float value)
    {
        if (current == null || string.IsNullOrEmpty(propertyName))
        {
            return;
        }
        // A model element target sends the value to every element in the current selection that
        // has a material.
        if (current.GetComponent<ModelElement>())
        {
            var currSelectObject = SelectModelElement.GetCurrSelectList();
            for (int i = 0; i < currSelectObject.Count; i++)
            {
                ModelElement modelEle = currSelectObject[i].GetComponent<ModelElement>();
                if (modelEle && modelEle.decoMaterial != null)
                {
                    modelEle.decoMaterial.SetProperty(propertyName, value);
                }
            }
        }
        else
        {
            CRMaterial mat = GetMaterial(current);
            if (mat != null)
            {
                mat.SetProperty(propertyName, value);
            }
        }
    }

    /// <summary>
    /// 选中区域、立柱或模型元素的材质（UIMVectorManage共用）
    /// </summary>
    public static CRMaterial GetMaterial(Transform trans)
    {
        // Checked in order: area plane, then model data, then model element; the first component
        // found decides the result.
        if (trans == null)
        {
            return null;
        }
        UIPlane plane = trans.GetComponent<UIPlane>();
        if (plane)
        {
            return plane.cregion.material;
        }
        ModelDataManage manage = trans.GetComponent<ModelDataManage>();
        if (manage)
        {
            // Model data yields a material only for pillars; other divide types return null
            // without checking for a model element.
            return manage.divideType == DivideAreaType.Pillar ? manage.cRThing.GetDecorate().baseMaterial : null;
        }
        ModelElement element = trans.GetComponent<ModelElement>();
        if (element)
        {
            return element.decoMaterial;
        }
        return null;
    }
}
