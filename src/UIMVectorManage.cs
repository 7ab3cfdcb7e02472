/*
 * Shows the X and Y tiling of the material found by UIMPropertyRange.GetMaterial and lets either
 * one be edited. An edit becomes a ratio against the current value. That ratio scales both axes
 * and the material's tilingScale together, so their proportion is kept. Planes apply it through
 * their own setters, model element targets rescale every selected element, and other targets set
 * the material directly. Afterwards the fields are always redrawn from the material.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 区域材质的平铺行：显示平铺X、Y，改其中一个时按同一比例缩放两者并记入材质的 tilingScale
/// </summary>
public class UIMVectorManage : MonoBehaviour
{
    private InputField xInput;
    private InputField yInput;
    private GameObject maskObj;
    private Transform current;
    private bool isListen = false;

    private void InitData()
    {
        xInput = transform.Find("X/InputField").GetComponent<InputField>();
        yInput = transform.Find("Y/InputField").GetComponent<InputField>();
        xInput.contentType = InputField.ContentType.DecimalNumber;
        yInput.contentType = InputField.ContentType.DecimalNumber;
        xInput.onEndEdit.RemoveListener(OnXInputChange);
        xInput.onEndEdit.AddListener(OnXInputChange);
        yInput.onEndEdit.RemoveListener(OnYInputChange);
        yInput.onEndEdit.AddListener(OnYInputChange);
    }

    private void OnDestroy()
    {
        if (xInput != null)
        {
            xInput.onEndEdit.RemoveListener(OnXInputChange);
            yInput.onEndEdit.RemoveListener(OnYInputChange);
        }
    }

    /// <summary>
    /// 读取选中对象材质的平铺值
    /// </summary>
    public void GetData(Transform trans)
    {
        isListen = false;
        InitData();
        current = trans;
        ShowTiling();
        isListen = true;
    }

    public void IsDisable(bool disable = false)
    {
        maskObj = transform.Find("Mask").gameObject;
        maskObj.SetActive(disable);
    }

    public void OnXInputChange(string value)
    {
        if (isListen)
        {
            // The current X tiling is read before the change, to form the ratio.
            ChangeTiling(value, GetTiling(UIMPropertyRange.GetMaterial(current)).x);
        }
    }

    public void OnYInputChange(string value)
    {
        if (isListen)
        {
            ChangeTiling(value, GetTiling(UIMPropertyRange.GetMaterial(current)).y);
        }
    }

    private void ShowTiling()
    {
        Vector2 tiling = GetTiling(UIMPropertyRange.GetMaterial(current));
        xInput.text = tiling.x.ToString("f2");
        yInput.text = tiling.y.ToString("f2");
    }

    /// <summary>
    /// 新值与原值之比就是平铺缩放的变化量
    /// </summary>
    private void ChangeTiling(string value, float oldValue)
    {
        CRMaterial mat = UIMPropertyRange.GetMaterial(current);
        float v;
        // Zero, negative or unparsable input, or a stored value of zero, changes nothing; the
        // fields are just redrawn.
        if (mat != null && float.TryParse(value, out v) && v > 0 && oldValue > 0)
        {
            // Example: X edited from 2 to 3 gives a ratio of 1.5, so tiling (2, 4) becomes (3, 6)
            // and tilingScale 1 becomes 1.5.
            float ratio = v / oldValue;
            float scale = mat.tilingScale * ratio;
            Vector2 tiling = GetTiling(mat) * ratio;
            UIPlane plane = current.GetComponent<UIPlane>();
            ModelElement element = current.GetComponent<ModelElement>();
            if (plane)
            {
                plane.SetTilingX(tiling.x, scale);
                plane.SetTilingY(tiling.y, scale);
            }
            else if (element)
            {
                var currSelectObject = SelectModelElement.GetCurrSelectList();
                for (int i = 0; i < currSelectObject.Count; i++)
                {
                    ModelElement modelEle = currSelectObject[i].GetComponent<ModelElement>();
                    if (modelEle && modelEle.decoMaterial != null)
                    {
                        // Each element is rescaled from its own default tiling times the shared
                        // scale, not from its current tiling.
                        Vector2 def = modelEle.GetDefaultTiling();
                        modelEle.decoMaterial.tilingScale = scale;
                        modelEle.decoMaterial.SetTiling(def.x * scale, def.y * scale);
                    }
                }
            }
            else
            {
                mat.tilingScale = scale;
                mat.SetTiling(tiling.x, tiling.y);
            }
        }
        // Runs for rejected input too, so bad text is replaced by the material's values.
        isListen = false;
        ShowTiling();
        isListen = true;
    }

    private Vector2 GetTiling(CRMaterial mat)
    {
        // A missing material or property reads as 1 on that axis.
        Vector2 tiling = Vector2.one;
        if (mat != null)
        {
            ShaderPropertyItem x = mat.GetPropertyTilingX();
            ShaderPropertyItem y = mat.GetPropertyTilingY();
            if (x != null)
            {
                tiling.x = (float)x.Value;
            }
            if (y != null)
            {
                tiling.y = (float)y.Value;
            }
        }
        return tiling;
    }
}
