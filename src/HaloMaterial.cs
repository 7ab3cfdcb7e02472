/*
 * Holds one material, its extra LOD materials and the property groups that describe its shader.
 * Lookups go by ByName across each group's header item and its children. SetProperty stores the
 * value on the found item and reads it back, since the item may clamp it. It then pushes Property
 * and Keyword kinds onto the main material and every LOD copy through ApplyProperty, which picks
 * the setter from the value type.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One Halo material of a thing (with its LOD copies) and the property groups read from it;
/// values set here reach the material and every LOD copy.
/// </summary>
public class HaloMaterial
{
    private Material m_Material;
    private List<Material> m_LodList = new List<Material>();
    private List<ShaderPropertyGroup> m_ShaderGroupList = new List<ShaderPropertyGroup>();

    // 是否使用自发光
    public bool useEmiss = false;

    public HaloMaterial(Material material)
    {
        m_Material = material;
    }

    public Material material { get { return m_Material; } }

    public List<ShaderPropertyGroup> ShaderGroupList { get { return m_ShaderGroupList; } }

    public void AddLod(Material lodMat)
    {
        // Skips null, the main material itself and duplicates, so SetProperty never writes the
        // same material twice.
        if (lodMat != null && lodMat != m_Material && !m_LodList.Contains(lodMat))
        {
            m_LodList.Add(lodMat);
        }
    }

    /// <summary>
    /// Looks the name up among the group properties and their children; null if absent.
    /// </summary>
    public ShaderPropertyItem GetPropertyItem(string name)
    {
        // The first match wins in group order, checking a header before its children, so a name
        // shared between groups resolves to the earlier group.
        foreach (ShaderPropertyGroup group in m_ShaderGroupList)
        {
            if (group.Property.BaseProperty.ByName == name)
            {
                return group.Property;
            }
            foreach (ShaderPropertyItem item in group.childs)
            {
                if (item.BaseProperty.ByName == name)
                {
                    return item;
                }
            }
        }
        return null;
    }

    public void SetPropertyOpen(string name, bool isOpen)
    {
        ShaderPropertyItem item = GetPropertyItem(name);
        if (item != null)
        {
            item.IsOpen = isOpen;
        }
    }

    /// <summary>
    /// With isChangeValue off only the material changes. Group headers and mask flags live in
    /// the model only; properties and keywords reach the material.
    /// </summary>
    public void SetProperty(string name, object value, bool isOpenDefault = false, bool isChangeValue = true)
    {
        ShaderPropertyItem item = GetPropertyItem(name);
        // Null values are dropped before the casts in ApplyProperty could throw on them.
        if (item == null || value == null)
        {
            return;
        }
        if (isChangeValue)
        {
            item.Value = value;
            if (isOpenDefault)
            {
                item.OpenDefaultValue = value;
            }
            // 取夹紧后的值
            value = item.Value;
        }
        ShaderPropertyType type = item.BaseProperty.ShaderType;
        if (type != ShaderPropertyType.Property && type != ShaderPropertyType.Keyword)
        {
            return;
        }
        ApplyProperty(m_Material, item.BaseProperty, value);
        foreach (Material lodMat in m_LodList)
        {
            ApplyProperty(lodMat, item.BaseProperty, value);
        }
    }

    private static void ApplyProperty(Material mat, ShaderPropertyBase property, object value)
    {
        // A null main or LOD material is skipped without error.
        if (mat == null)
        {
            return;
        }
        string selfName = property.SelfName;
        // The value must already hold the boxed type that matches ValueType. For example, an Int
        // property needs a boxed int, not a float, or the cast throws.
        switch (property.ValueType)
        {
            case ShaderPropertyValueType.Int:
                mat.SetInt(selfName, (int)value);
                // Keyword properties also set the int, then toggle the shader keyword of the same
                // name: 0 disables it, and any other value enables it.
                if (property.ShaderType == ShaderPropertyType.Keyword)
                {
                    if ((int)value == 0)
                    {
                        mat.DisableKeyword(selfName);
                    }
                    else
                    {
                        mat.EnableKeyword(selfName);
                    }
                }
                break;
            case ShaderPropertyValueType.Float:
                mat.SetFloat(selfName, (float)value);
                break;
            case ShaderPropertyValueType.Color:
                mat.SetColor(selfName, (Color)value);
                break;
            case ShaderPropertyValueType.Vector4:
                mat.SetVector(selfName, (Vector4)value);
                break;
            case ShaderPropertyValueType.Texture:
                // Texture uses as, so a value that is not a texture sets the slot to null instead
                // of throwing.
                mat.SetTexture(selfName, value as Texture);
                break;
        }
    }
}
