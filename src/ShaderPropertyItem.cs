/*
 * Wraps one property definition with its editable state: default, current and open-default values
 * plus an open flag. A Float item whose parent is a Vector4 item acts as a view of one component
 * of the parent's vector, chosen by its ByName (vx, vy, vz or vw). Its getters read that component
 * from the parent and cache it locally, and its setters write it back. The parent link is set
 * after construction and is not copied by Clone.
 */
using UnityEngine;

public class ShaderPropertyItem
{
    private ShaderPropertyBase m_Property;
    private object m_DefaultValue;
    private object m_Value;
    private object m_OpenDefaultValue;
    /// <summary>
    /// Starts true only for Always-open definitions. The IsOpen setter changes it only for Normal
    /// ones, so Always stays open and Disable stays closed.
    /// </summary>
    private bool m_IsOpen;

    private ShaderPropertyItem m_ParentProperty;
    private float floatMin;
    private float floatMax;

    public ShaderPropertyItem(ShaderPropertyBase property, object defaultValue)
    {
        m_Property = property;
        m_DefaultValue = defaultValue;
        m_Value = m_DefaultValue;
        m_OpenDefaultValue = m_DefaultValue;

        if (property.ShaderOpen == ShaderPropertyOpen.Always)
        {
            m_IsOpen = true;
        }
        else
        {
            m_IsOpen = false;
        }

        floatMin = property.FloatMin;
        FloatMax = property.FloatMax;
    }

    public ShaderPropertyBase BaseProperty { get { return m_Property; } }

    public bool IsOpen
    {
        get
        {
            return m_IsOpen;
        }
        set
        {
            if (m_Property.ShaderOpen == ShaderPropertyOpen.Normal)
            {
                m_IsOpen = value;
            }
        }
    }

    public object DefaultValue
    {
        get
        {
            // Reads the parent's stored default rather than the parent's DefaultValue property,
            // and overwrites the local field with the result on each read.
            if (m_ParentProperty != null && m_Property.ValueType == ShaderPropertyValueType.Float && m_ParentProperty.m_Property.ValueType == ShaderPropertyValueType.Vector4)
            {
                m_DefaultValue = GetValueFromParentVector((Vector4)m_ParentProperty.m_DefaultValue, m_Property.ByName);
            }
            return m_DefaultValue;
        }
    }

    public object Value
    {
        get
        {
            if (m_ParentProperty != null && m_Property.ValueType == ShaderPropertyValueType.Float && m_ParentProperty.m_Property.ValueType == ShaderPropertyValueType.Vector4)
            {
                m_Value = GetValueFromParentVector((Vector4)m_ParentProperty.m_Value, m_Property.ByName);
            }
            return m_Value;
        }
        set
        {
            // When ValueType is Float the value must be a boxed float, or the unboxing cast below
            // throws.
            m_Value = value;
            if (m_Property.ValueType == ShaderPropertyValueType.Float)
            {
                // Clamps to the range of the underlying definition (m_Property). Example: with
                // range 0..1, setting 1.5 stores 1.
                m_Value = Mathf.Clamp((float)m_Value, m_Property.FloatMin, m_Property.FloatMax);

                // 同步父属性值
                if (m_ParentProperty != null && m_ParentProperty.m_Property.ValueType == ShaderPropertyValueType.Vector4)
                {
                    // Rebuilds the parent vector with this component replaced. With parent
                    // (1,2,3,4) and ByName vy, a new value 0.5 makes the parent (1,0.5,3,4); the
                    // parent's own setter just stores the vector.
                    Vector4 tempValue = (Vector4)m_ParentProperty.Value;
                    SetValueToParentVector(ref tempValue, m_Property.ByName, (float)m_Value);
                    m_ParentProperty.Value = tempValue;
                }
            }
        }
    }

    public object OpenDefaultValue
    {
        get
        {
            if (m_ParentProperty != null && m_Property.ValueType == ShaderPropertyValueType.Float && m_ParentProperty.m_Property.ValueType == ShaderPropertyValueType.Vector4)
            {
                m_OpenDefaultValue = GetValueFromParentVector((Vector4)m_ParentProperty.m_OpenDefaultValue, m_Property.ByName);
            }
            return m_OpenDefaultValue;
        }
        set
        {
            // Unlike Value, nothing is clamped here, and the parent's field is written directly
            // rather than through its setter.
            m_OpenDefaultValue = value;
            if (m_Property.ValueType == ShaderPropertyValueType.Float && m_ParentProperty != null && m_ParentProperty.m_Property.ValueType == ShaderPropertyValueType.Vector4)
            {
                Vector4 tempValue = (Vector4)m_ParentProperty.m_OpenDefaultValue;
                SetValueToParentVector(ref tempValue, m_Property.ByName, (float)m_OpenDefaultValue);
                m_ParentProperty.m_OpenDefaultValue = tempValue;
            }
        }
    }

    public float FloatMin { get { return floatMin; } set { floatMin = value; } }
    public float FloatMax { get { return floatMax; } set { floatMax = value; } }

    public ShaderPropertyItem Parent { get { return m_ParentProperty; } set { m_ParentProperty = value; } }

    /// <summary>
    /// Maps vx/vy/vz/vw to the vector's x/y/z/w as a boxed float; any other name gives 0f.
    /// </summary>
    public object GetValueFromParentVector(Vector4 parentValue, string byName)
    {
        if (byName == "vx")
        {
            return parentValue.x;
        }
        else if (byName == "vy")
        {
            return parentValue.y;
        }
        else if (byName == "vz")
        {
            return parentValue.z;
        }
        else if (byName == "vw")
        {
            return parentValue.w;
        }
        return 0f;
    }

    /// <summary>
    /// Writes one component in place through ref; an unknown name leaves the vector unchanged.
    /// </summary>
    private void SetValueToParentVector(ref Vector4 parentValue, string byName, float subValue)
    {
        if (byName == "vx")
        {
            parentValue.x = subValue;
        }
        else if (byName == "vy")
        {
            parentValue.y = subValue;
        }
        else if (byName == "vz")
        {
            parentValue.z = subValue;
        }
        else if (byName == "vw")
        {
            parentValue.w = subValue;
        }
    }
    /// <summary>
    /// The initializer runs the setters, so the copied Value is clamped again. The copy has no
    /// parent, so nothing is synced, and IsOpen only takes effect for Normal definitions.
    /// </summary>
    public ShaderPropertyItem Clone()
    {
        ShaderPropertyItem result = new ShaderPropertyItem(m_Property, m_DefaultValue)
        {
            Value = this.Value,
            OpenDefaultValue = this.OpenDefaultValue,
            IsOpen = this.IsOpen
        };
        return result;
    }

}
