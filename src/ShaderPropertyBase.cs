/*
 * Holds the fixed description of one shader property or property group as read from the property
 * table: its kind, open mode, names and value type. It also carries a float range and a parent
 * link, which stay settable after construction.
 */
using UnityEngine;

public class ShaderPropertyBase
{
    private ShaderPropertyType shaderType;
    private ShaderPropertyOpen shaderOpen;
    private string byName;
    private string chinaName;
    private string selfName;
    private ShaderPropertyValueType valueType;
    /// <summary>
    /// Float range. The constructor leaves both at 0, and the table loader sets them only for Float
    /// values, so any other range must be assigned through FloatMin and FloatMax afterwards.
    /// </summary>
    private float floatMin;
    private float floatMax;

    private ShaderPropertyBase parentProperty;

    public ShaderPropertyBase(ShaderPropertyType shaderType, ShaderPropertyOpen shaderOpen, string byName, string chinaName, string selfName, ShaderPropertyValueType valueType)
    {
        this.shaderType = shaderType;
        this.shaderOpen = shaderOpen;
        this.byName = byName;
        this.chinaName = chinaName;
        this.selfName = selfName;
        this.valueType = valueType;
    }

    public ShaderPropertyType ShaderType { get { return shaderType; } }
    public ShaderPropertyOpen ShaderOpen { get { return shaderOpen; } }
    public string ByName { get { return byName; } }
    public string ChinaName { get { return chinaName; } }
    public string SelfName { get { return selfName; } }
    public ShaderPropertyValueType ValueType { get { return valueType; } }
    public float FloatMin { get { return floatMin; } set { floatMin = value; } }
    public float FloatMax { get { return floatMax; } set { floatMax = value; } }

    public ShaderPropertyBase Parent { get { return parentProperty; } set { parentProperty = value; } }
}
