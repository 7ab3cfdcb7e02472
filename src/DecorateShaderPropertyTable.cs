/*
 * Builds a table of editable shader properties for two families of decorate shaders from a bundled
 * XML text resource. LoadShaderXmlFile turns each shown Group element into a
 * ShaderPropertyBaseGroup, kept in XML order in a list, and also indexes every child property by
 * ByName in a dictionary. BelongToDecorateShader maps a shader name to family 1, 2 or 0, and
 * GetShaderGroup uses that family as a position in the group list. Both lookups return null until
 * InitShaderProperty has loaded the data.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class DecorateShaderPropertyTable
{
	/// <summary>
	/// Shader names that BelongToDecorateShader reports as family 1.
	/// </summary>
	private static string[] m_HaloShaderNames = new string[2]
	{
		"Halo/Imat/Common",
		"Halo/Imat/Glass"
	};

	/// <summary>
	/// Shader names that BelongToDecorateShader reports as family 2.
	/// </summary>
	private static string[] m_HaloShader2Names = new string[2]
	{
		"Halo/Imat2/Common",
		"Halo/Imat2/Glass"
	};

	/// <summary>
	/// Groups in the order their shown Group elements appear in the XML; GetShaderGroup relies on
	/// this position.
	/// </summary>
	private static List<ShaderPropertyBaseGroup> m_ShaderPropertyList = new List<ShaderPropertyBaseGroup>();

	/// <summary>
	/// Flat lookup over the children of every group, keyed by ByName.
	/// </summary>
	private static Dictionary<string, ShaderPropertyBase> m_ShaderPropertys = new Dictionary<string, ShaderPropertyBase>();

	/// <summary>
	/// Checks the family 2 names first, then family 1, and returns 0 for any other name.
	/// </summary>
	public static int BelongToDecorateShader(string shaderName)
	{
		int result = 0;
		string[] haloShader2Names = m_HaloShader2Names;
		foreach (string name in haloShader2Names)
		{
			if (shaderName == name)
			{
				result = 2;
				break;
			}
		}
		if (result == 0)
		{
			string[] haloShaderNames = m_HaloShaderNames;
			foreach (string name in haloShaderNames)
			{
				if (shaderName == name)
				{
					result = 1;
					break;
				}
			}
		}
		return result;
	}

	public static ShaderPropertyBase GetShaderProperty(string byName)
	{
		ShaderPropertyBase value = null;
		// TryGetValue sets value to null when the name is absent, so unknown names return null.
		m_ShaderPropertys.TryGetValue(byName, out value);
		return value;
	}

	/// <summary>
	/// Loads the table from the bundled XML (run by ShaderPropertyTable.InitShaderProperty);
	/// GetShaderProperty and GetShaderGroup return nothing before it.
	/// </summary>
	public static void InitShaderProperty()
	{
		LoadShaderXmlFile();
	}

	private static void LoadShaderXmlFile()
	{
		// Clearing both collections first makes a repeated load rebuild the table rather than
		// append duplicates.
		m_ShaderPropertys.Clear();
		m_ShaderPropertyList.Clear();
		Debug.Log("-- to load decorate shader property xml.");
		string resourcePath = "TextFile/DecorateShaderProperty10";
		TextAsset textAsset = (TextAsset)Resources.Load(resourcePath, typeof(TextAsset));
		if (textAsset == null)
		{
			Debug.Log("error -- can't find xml file: " + resourcePath);
			return;
		}
		XmlDocument xmlDocument = new XmlDocument();
		// With no resolver, external DTDs or entities referenced by the XML are not fetched while
		// parsing.
		xmlDocument.XmlResolver = null;
		xmlDocument.LoadXml(textAsset.text);
		XmlNodeList childNodes = xmlDocument.SelectSingleNode("ShaderProperty").ChildNodes;
		foreach (XmlElement groupNode in childNodes)
		{
			if (groupNode.Name != "Group")
			{
				continue;
			}
			// A missing show attribute means shown; a hidden group is skipped and takes no
			// position, shifting later groups down by one.
			bool isShown = true;
			if (groupNode.HasAttribute("show"))
			{
				isShown = bool.Parse(groupNode.GetAttribute("show"));
			}
			if (!isShown)
			{
				continue;
			}
			string name = groupNode.GetAttribute("name");
			string chinaName = groupNode.GetAttribute("chinaName");
			string selfName = groupNode.GetAttribute("selfName");
			ShaderPropertyType type = ShaderPropertyType.BaseGroup;
			ShaderPropertyOpen open = ShaderPropertyOpen.Normal;
			// No open attribute gives Normal, "true" gives Always and "false" gives Disable;
			// bool.Parse throws on any other text.
			if (groupNode.HasAttribute("open"))
			{
				open = ((!bool.Parse(groupNode.GetAttribute("open"))) ? ShaderPropertyOpen.Disable : ShaderPropertyOpen.Always);
			}
			ShaderPropertyBase groupProperty = new ShaderPropertyBase(type, open, name, chinaName, selfName, ShaderPropertyValueType.Int);
			ShaderPropertyBaseGroup group = new ShaderPropertyBaseGroup(groupProperty);
			foreach (XmlElement paramNode in groupNode)
			{
				isShown = true;
				if (paramNode.HasAttribute("show"))
				{
					isShown = bool.Parse(paramNode.GetAttribute("show"));
				}
				if (!isShown)
				{
					continue;
				}
				name = paramNode.GetAttribute("name");
				chinaName = paramNode.GetAttribute("chinaName");
				selfName = paramNode.GetAttribute("selfName");
				type = ShaderPropertyType.Property;
				open = ShaderPropertyOpen.Normal;
				if (paramNode.HasAttribute("open"))
				{
					open = ((!bool.Parse(paramNode.GetAttribute("open"))) ? ShaderPropertyOpen.Disable : ShaderPropertyOpen.Always);
				}
				// Without a value child the property stays Int with range 0 to 1; with several
				// value children the last recognised one decides the type.
				ShaderPropertyValueType valueType = ShaderPropertyValueType.Int;
				float floatMin = 0f;
				float floatMax = 1f;
				foreach (XmlElement valueNode in paramNode)
				{
					if (valueNode.Name == "IntValue")
					{
						valueType = ShaderPropertyValueType.Int;
					}
					else if (valueNode.Name == "FloatValue")
					{
						valueType = ShaderPropertyValueType.Float;
						// Invariant culture makes "0.5" parse the same on every system locale.
						floatMin = float.Parse(valueNode.GetAttribute("minValue"), System.Globalization.CultureInfo.InvariantCulture);
						floatMax = float.Parse(valueNode.GetAttribute("maxValue"), System.Globalization.CultureInfo.InvariantCulture);
					}
					else if (valueNode.Name == "ColorValue")
					{
						valueType = ShaderPropertyValueType.Color;
					}
					else if (valueNode.Name == "Vector4Value")
					{
						valueType = ShaderPropertyValueType.Vector4;
					}
					else if (valueNode.Name == "Vector2Value")
					{
						valueType = ShaderPropertyValueType.Vector2;
					}
					else if (valueNode.Name == "TextureValue")
					{
						valueType = ShaderPropertyValueType.Texture;
					}
				}
				ShaderPropertyBase property = new ShaderPropertyBase(type, open, name, chinaName, selfName, valueType);
				// Only Float properties carry the parsed range; other types keep whatever
				// ShaderPropertyBase sets.
				if (valueType == ShaderPropertyValueType.Float)
				{
					property.FloatMin = floatMin;
					property.FloatMax = floatMax;
				}
				group.childs.Add(property);
				// Only Vector4 properties look for property children describing their components.
				if (valueType != ShaderPropertyValueType.Vector4)
				{
					continue;
				}
				foreach (XmlElement subNode in paramNode)
				{
					if (subNode.Name == "property")
					{
						name = subNode.GetAttribute("name");
						chinaName = subNode.GetAttribute("chinaName");
						selfName = subNode.GetAttribute("selfName");
						// Each component is a Float with a required minValue and maxValue; a
						// missing or non-numeric one makes float.Parse throw and stops the load.
						ShaderPropertyValueType subValueType = ShaderPropertyValueType.Float;
						float minValue = float.Parse(subNode.GetAttribute("minValue"), System.Globalization.CultureInfo.InvariantCulture);
						float maxValue = float.Parse(subNode.GetAttribute("maxValue"), System.Globalization.CultureInfo.InvariantCulture);
						open = ShaderPropertyOpen.Normal;
						if (subNode.HasAttribute("open"))
						{
							open = ((!bool.Parse(subNode.GetAttribute("open"))) ? ShaderPropertyOpen.Disable : ShaderPropertyOpen.Always);
						}
						// Components keep type Property, point back to their Vector4 through
						// Parent and are placed right after it in the same childs list.
						ShaderPropertyBase subProperty = new ShaderPropertyBase(type, open, name, chinaName, selfName, subValueType);
						subProperty.FloatMin = minValue;
						subProperty.FloatMax = maxValue;
						subProperty.Parent = property;
						group.childs.Add(subProperty);
					}
				}
			}
			m_ShaderPropertyList.Add(group);
		}
		Debug.Log("== decorate shader property table: " + m_ShaderPropertyList.Count);
		foreach (ShaderPropertyBaseGroup group in m_ShaderPropertyList)
		{
			foreach (ShaderPropertyBase child in group.childs)
			{
				// When two children share a ByName, the first one met in group order is kept and
				// later ones are ignored.
				if (!m_ShaderPropertys.ContainsKey(child.ByName))
				{
					m_ShaderPropertys.Add(child.ByName, child);
				}
			}
		}
	}

	public static ShaderPropertyBaseGroup GetShaderGroup(string shaderName)
	{
		int family = BelongToDecorateShader(shaderName);
		// For example "Halo/Imat2/Glass" gives family 2 and index 1, the second shown group; an
		// unknown name gives index -1 and returns null.
		int index = family - 1;
		if (index >= 0 && index < m_ShaderPropertyList.Count)
		{
			return m_ShaderPropertyList[index];
		}
		return null;
	}
}
