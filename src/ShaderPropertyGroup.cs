/*
 * Pairs a group-level property item with its child items. Clone reuses the same group item but
 * gives the copy its own list of cloned children, so child values can then change without touching
 * the source.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShaderPropertyGroup
{
    private ShaderPropertyItem m_Property;
    private List<ShaderPropertyItem> m_Childs = new List<ShaderPropertyItem>();

    public ShaderPropertyGroup(ShaderPropertyItem property)
    {
        m_Property = property;
    }

    public ShaderPropertyItem Property { get { return m_Property; } }

    public List<ShaderPropertyItem> childs { get { return m_Childs; } }

    public ShaderPropertyGroup Clone()
    {
        ShaderPropertyGroup result = new ShaderPropertyGroup(m_Property);
        foreach (ShaderPropertyItem child in m_Childs)
        {
            ShaderPropertyItem childItem = child.Clone();
            result.childs.Add(childItem);
        }
        return result;
    }
}
