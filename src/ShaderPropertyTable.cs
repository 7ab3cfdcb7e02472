/*
 * Loads shader property definitions from an XML text resource into a static ordered list of groups
 * and a static name lookup. It also keeps a fixed list of shader names that are checked by exact
 * match. InitShaderProperty must run before the lookups return anything. Loading parses groups,
 * then their parameters and value elements, skips anything marked hidden, and indexes every kept
 * group and parameter by its name.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class ShaderPropertyTable
{
    // 圣光Shader
    private static string[] m_HaloShaderNames = new string[]
    {
        "Halo/Opaque",

        "Halo/Opaque_2side",

        "Halo/Transparent/AlphaBlend",

        "Halo/Transparent/AlphaBlend_2side",

        "Halo/Transparent/AlphaCut",

        "Halo/Transparent/AlphaCut_2side",

        "Halo/Flower/general_2side",

        "Halo/FX/Cotton",

        "Halo/FX/Glow/Lightplane",

        "Halo/FX/Glow/Blinking",

        "Halo/FX/Glow/Sphereglow"
    };

    /// <summary>
    /// Groups in file order, as indexed by GetHaloGroup and counted by GetHaloGroupNums.
    /// </summary>
    private static List<ShaderPropertyBaseGroup> m_ShaderPropertyList = new List<ShaderPropertyBaseGroup>();
    /// <summary>
    /// Every kept group and parameter definition, keyed by ByName; group and parameter names share
    /// one key space.
    /// </summary>
    private static Dictionary<string, ShaderPropertyBase> m_ShaderPropertys = new Dictionary<string, ShaderPropertyBase>();

    /// <summary>
    /// Exact, case-sensitive comparison against the fixed list, so a null or unlisted name returns
    /// false.
    /// </summary>
    public static bool BelongToHaloShader(string shaderName)
    {
        foreach (string name in m_HaloShaderNames)
        {
            if (shaderName == name) return true;
        }
        return false;
    }
    /// <summary>
    /// Returns null for names that were not loaded, including hidden entries. A null name makes
    /// TryGetValue throw.
    /// </summary>
    public static ShaderPropertyBase GetShaderProperty(string byName)
    {
        ShaderPropertyBase result = null;
        m_ShaderPropertys.TryGetValue(byName, out result);
        return result;
    }

    /// <summary>
    /// Clears both tables and reloads them, so calling it again replaces the earlier definitions.
    /// The decorate table is loaded with it.
    /// </summary>
    public static void InitShaderProperty()
    {
        LoadShaderXmlFile();
        DecorateShaderPropertyTable.InitShaderProperty();
    }

    // 载入属性XML
    private static void LoadShaderXmlFile()
    {
        m_ShaderPropertys.Clear();
        m_ShaderPropertyList.Clear();

        Debug.Log("-- to load shader property xml.");

        string xmlURL = "TextFile/ShaderProperty10";

        TextAsset textAsset = (TextAsset)Resources.Load(xmlURL, typeof(TextAsset));

        // A missing resource leaves both tables empty, since they were already cleared above.
        if (textAsset == null)
        {
            Debug.Log("error -- can't find xml file: " + xmlURL);
            return;
        }

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(textAsset.text);
        // The root element must be ShaderProperty, or SelectSingleNode returns null and this line
        // throws; only its Group children are read.
        XmlNodeList NodeList = xmlDoc.SelectSingleNode("ShaderProperty").ChildNodes;

        foreach (XmlElement groupNode in NodeList)
        {
            if (groupNode.Name == "Group")
            {
                bool groupShow = true;
                if (groupNode.HasAttribute("show"))
                {
                    // bool.Parse accepts only true/false text in any letter case; any other text
                    // throws and stops the load.
                    groupShow = bool.Parse(groupNode.GetAttribute("show"));
                }
                if(!groupShow)
                {
                    continue;
                }
                
                string groupName = groupNode.GetAttribute("name");
                string groupChinaName = groupNode.GetAttribute("chinaName");
                string groupSelfName = groupNode.GetAttribute("selfName");

                // The type attribute maps base to BaseGroup, mask to MaskGroup, key to Keyword,
                // and anything else or an absent attribute to Property.
                string groupType = groupNode.GetAttribute("type");
                ShaderPropertyType propertyType = ShaderPropertyType.Property;
                if (groupType == "base")
                {
                    propertyType = ShaderPropertyType.BaseGroup;
                }
                else if (groupType == "mask")
                {
                    propertyType = ShaderPropertyType.MaskGroup;
                }
                else if (groupType == "key")
                {
                    propertyType = ShaderPropertyType.Keyword;
                }
                // An absent open attribute gives Normal, true gives Always and false gives
                // Disable; parameters follow the same rule.
                ShaderPropertyOpen paramOpen = ShaderPropertyOpen.Normal;
                if(groupNode.HasAttribute("open"))
                {
                    if(bool.Parse(groupNode.GetAttribute("open")))
                    {
                        paramOpen = ShaderPropertyOpen.Always;
                    }
                    else
                    {
                        paramOpen = ShaderPropertyOpen.Disable;
                    }
                }

                // Group entries always get the Int value type; only their children carry real
                // value types.
                ShaderPropertyBase baseProperty = new ShaderPropertyBase(propertyType, paramOpen, groupName, groupChinaName, groupSelfName, ShaderPropertyValueType.Int);

                ShaderPropertyBaseGroup group = new ShaderPropertyBaseGroup(baseProperty);

                foreach (XmlElement paramNode in groupNode)
                {
                    groupShow = true;
                    if (paramNode.HasAttribute("show"))
                    {
                        groupShow = bool.Parse(paramNode.GetAttribute("show"));
                    }
                    if(!groupShow)
                    {
                        continue;
                    }

                    string paramName = paramNode.GetAttribute("name");
                    string paramChinaName = paramNode.GetAttribute("chinaName");
                    string paramSelfName = paramNode.GetAttribute("selfName");

                    // Every child of a mask group becomes MaskGroup regardless of its own type
                    // attribute. Elsewhere only key yields Keyword.
                    if (group.BaseProperty.ShaderType == ShaderPropertyType.MaskGroup)
                    {
                        propertyType = ShaderPropertyType.MaskGroup;
                    }
                    else
                    {
                        string paramType = paramNode.GetAttribute("type");
                        propertyType = paramType == "key" ? ShaderPropertyType.Keyword : ShaderPropertyType.Property;
                    }
                    paramOpen = ShaderPropertyOpen.Normal;
                    if (paramNode.HasAttribute("open"))
                    {
                        if (bool.Parse(paramNode.GetAttribute("open")))
                        {
                            paramOpen = ShaderPropertyOpen.Always;
                        }
                        else
                        {
                            paramOpen = ShaderPropertyOpen.Disable;
                        }
                    }
                    ShaderPropertyValueType paramValueType = ShaderPropertyValueType.Int;

                    // These defaults apply when no FloatValue element appears; they are only
                    // copied onto Float definitions.
                    float minValue = 0;
                    float maxValue = 1;

                    // When several value elements are present, the last recognised one decides the
                    // type. Unknown element names are ignored.
                    foreach (XmlElement valueNode in paramNode)
                    {
                        if (valueNode.Name == "IntValue")
                        {
                            paramValueType = ShaderPropertyValueType.Int;
                        }
                        else if (valueNode.Name == "FloatValue")
                        {
                            paramValueType = ShaderPropertyValueType.Float;
                            // Invariant culture makes a decimal point parse the same on every
                            // locale. A missing attribute gives an empty string, and Parse then
                            // throws.
                            minValue = float.Parse(valueNode.GetAttribute("minValue"), System.Globalization.CultureInfo.InvariantCulture);
                            maxValue = float.Parse(valueNode.GetAttribute("maxValue"), System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else if (valueNode.Name == "ColorValue")
                        {
                            paramValueType = ShaderPropertyValueType.Color;
                        }
                        else if (valueNode.Name == "Vector4Value")
                        {
                            paramValueType = ShaderPropertyValueType.Vector4;
                        }
                        else if (valueNode.Name == "Vector2Value")
                        {
                            paramValueType = ShaderPropertyValueType.Vector2;
                        }
                        else if (valueNode.Name == "Texture")
                        {
                            paramValueType = ShaderPropertyValueType.Texture;
                        }
                    }
                    ShaderPropertyBase paramProperty = new ShaderPropertyBase(propertyType, paramOpen, paramName, paramChinaName, paramSelfName, paramValueType);
                    if (paramValueType == ShaderPropertyValueType.Float)
                    {
                        paramProperty.FloatMin = minValue;
                        paramProperty.FloatMax = maxValue;
                    }

                    group.childs.Add(paramProperty);
                }
                // A group is kept even when all its parameters are hidden.
                m_ShaderPropertyList.Add(group);
            }
        }
        Debug.Log("== shader property talbe: " + m_ShaderPropertyList.Count);

        foreach(ShaderPropertyBaseGroup group in m_ShaderPropertyList)
        {
            // Dictionary.Add throws on a repeated name. Duplicate names across groups or
            // parameters therefore abort indexing partway and leave the lookup incomplete.
            m_ShaderPropertys.Add(group.BaseProperty.ByName, group.BaseProperty);
            foreach(ShaderPropertyBase child in group.childs)
            {
                m_ShaderPropertys.Add(child.ByName, child);
            }
        }
    }

    /// <summary>
    /// Counts only the groups that were not marked hidden.
    /// </summary>
    public static int GetHaloGroupNums()
    {
        return m_ShaderPropertyList.Count;
    }

    public static ShaderPropertyBaseGroup GetHaloGroup(int index)
    {
        // Out-of-range indexes return null rather than throwing.
        if(index >= 0 && index < m_ShaderPropertyList.Count)
        {
            return m_ShaderPropertyList[index];
        }
        return null;
    }
}
