/*
 * Pairs one group-level property definition with its child definitions and exposes the live child
 * list, so the loader fills that list directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShaderPropertyBaseGroup
{
    private ShaderPropertyBase m_Property;
    private List<ShaderPropertyBase> m_Childs = new List<ShaderPropertyBase>();

    public ShaderPropertyBaseGroup(ShaderPropertyBase property)
    {
        m_Property = property;
    }

    public ShaderPropertyBase BaseProperty { get { return m_Property; } }

    public List<ShaderPropertyBase> childs { get { return m_Childs; } }
}
