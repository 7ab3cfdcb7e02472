using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class DecorateShaderPropertyTable
{
	private static string[] m_HaloShaderNames = new string[2]
	{
		"Halo/Imat/Common",
		"Halo/Imat/Glass"
	};

	private static string[] m_HaloShader2Names = new string[2]
	{
		"Halo/Imat2/Common",
		"Halo/Imat2/Glass"
	};

	private static List<ShaderPropertyBaseGroup> m_ShaderPropertyList = new List<ShaderPropertyBaseGroup>();

	private static Dictionary<string, ShaderPropertyBase> m_ShaderPropertys = new Dictionary<string, ShaderPropertyBase>();

	public static int BelongToDecorateShader(string shaderName)
	{
		int result = 0;
		// Imat2 names are checked first. A match returns 2, an Imat name returns 1, and anything
		// else returns 0.
		string[] haloShader2Names = m_HaloShader2Names;
		foreach (string text in haloShader2Names)
		{
			if (shaderName == text)
			{
				result = 2;
				break;
			}
		}
		if (result == 0)
		{
			string[] haloShaderNames = m_HaloShaderNames;
			foreach (string text2 in haloShaderNames)
			{
				if (shaderName == text2)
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
		m_ShaderPropertys.Clear();
		m_ShaderPropertyList.Clear();
		Debug.Log("-- to load decorate shader property xml.");
		string text = "TextFile/DecorateShaderProperty10";
		TextAsset textAsset = (TextAsset)Resources.Load(text, typeof(TextAsset));
		if (textAsset == null)
		{
			Debug.Log("error -- can't find xml file: " + text);
			return;
		}
		XmlDocument xmlDocument = new XmlDocument();
		// No resolver, so external entities and DTDs referenced by the text are not fetched while
		// parsing.
		xmlDocument.XmlResolver = null;
		xmlDocument.LoadXml(textAsset.text);
		XmlNodeList childNodes = xmlDocument.SelectSingleNode("ShaderProperty").ChildNodes;
		foreach (XmlElement item in childNodes)
		{
			if (item.Name != "Group")
			{
				continue;
			}
			// A group with show="false" is dropped together with all of its properties. That also
			// shifts the index of every later group.
			bool flag = true;
			if (item.HasAttribute("show"))
			{
				flag = bool.Parse(item.GetAttribute("show"));
			}
			if (!flag)
			{
				continue;
			}
			string @string = item.GetAttribute("name");
			string string2 = item.GetAttribute("chinaName");
			string string3 = item.GetAttribute("selfName");
			ShaderPropertyType type = ShaderPropertyType.BaseGroup;
			ShaderPropertyOpen open = ShaderPropertyOpen.Normal;
			// Absent "open" keeps Normal, "true" gives Always and "false" gives Disable.
			// bool.Parse throws on any other text.
			if (item.HasAttribute("open"))
			{
				open = ((!bool.Parse(item.GetAttribute("open"))) ? ShaderPropertyOpen.Disable : ShaderPropertyOpen.Always);
			}
			ShaderPropertyBase shaderPropertyBase = new ShaderPropertyBase(type, open, @string, string2, string3, ShaderPropertyValueType.Int);
			ShaderPropertyBaseGroup shaderPropertyBaseGroup = new ShaderPropertyBaseGroup(shaderPropertyBase);
			foreach (XmlElement item2 in item)
			{
				flag = true;
				if (item2.HasAttribute("show"))
				{
					flag = bool.Parse(item2.GetAttribute("show"));
				}
				if (!flag)
				{
					continue;
				}
				@string = item2.GetAttribute("name");
				string2 = item2.GetAttribute("chinaName");
				string3 = item2.GetAttribute("selfName");
				type = ShaderPropertyType.Property;
				open = ShaderPropertyOpen.Normal;
				if (item2.HasAttribute("open"))
				{
					open = ((!bool.Parse(item2.GetAttribute("open"))) ? ShaderPropertyOpen.Disable : ShaderPropertyOpen.Always);
				}
				// A property with no recognised value element stays Int. If several are present,
				// the last one wins.
				ShaderPropertyValueType valueType = ShaderPropertyValueType.Int;
				// The 0..1 defaults apply only when no FloatValue element is found. They are
				// stored only for Float properties.
				float num = 0f;
				float num2 = 1f;
				foreach (XmlElement item3 in item2)
				{
					if (item3.Name == "IntValue")
					{
						valueType = ShaderPropertyValueType.Int;
					}
					else if (item3.Name == "FloatValue")
					{
						valueType = ShaderPropertyValueType.Float;
						num = float.Parse(item3.GetAttribute("minValue"), System.Globalization.CultureInfo.InvariantCulture);
						num2 = float.Parse(item3.GetAttribute("maxValue"), System.Globalization.CultureInfo.InvariantCulture);
					}
					else if (item3.Name == "ColorValue")
					{
						valueType = ShaderPropertyValueType.Color;
					}
					else if (item3.Name == "Vector4Value")
					{
						valueType = ShaderPropertyValueType.Vector4;
					}
					else if (item3.Name == "Vector2Value")
					{
						valueType = ShaderPropertyValueType.Vector2;
					}
					else if (item3.Name == "TextureValue")
					{
						valueType = ShaderPropertyValueType.Texture;
					}
				}
				ShaderPropertyBase shaderPropertyBase2 = new ShaderPropertyBase(type, open, @string, string2, string3, valueType);
				if (valueType == ShaderPropertyValueType.Float)
				{
					shaderPropertyBase2.FloatMin = num;
					shaderPropertyBase2.FloatMax = num2;
				}
				shaderPropertyBaseGroup.childs.Add(shaderPropertyBase2);
				// Only a Vector4 property gets its "property" child elements added as separate
				// Float entries after it. Each one points back to it through Parent.
				if (valueType != ShaderPropertyValueType.Vector4)
				{
					continue;
				}
				foreach (XmlElement item4 in item2)
				{
					if (item4.Name == "property")
					{
						@string = item4.GetAttribute("name");
						string2 = item4.GetAttribute("chinaName");
						string3 = item4.GetAttribute("selfName");
						ShaderPropertyValueType valueType2 = ShaderPropertyValueType.Float;
						// minValue and maxValue are required here. Non-numeric text makes
						// float.Parse throw and aborts the whole load.
						float minValue = float.Parse(item4.GetAttribute("minValue"), System.Globalization.CultureInfo.InvariantCulture);
						float maxValue = float.Parse(item4.GetAttribute("maxValue"), System.Globalization.CultureInfo.InvariantCulture);
						open = ShaderPropertyOpen.Normal;
						if (item4.HasAttribute("open"))
						{
							open = ((!bool.Parse(item4.GetAttribute("open"))) ? ShaderPropertyOpen.Disable : ShaderPropertyOpen.Always);
						}
						ShaderPropertyBase shaderPropertyBase3 = new ShaderPropertyBase(type, open, @string, string2, string3, valueType2);
						shaderPropertyBase3.FloatMin = minValue;
						shaderPropertyBase3.FloatMax = maxValue;
						shaderPropertyBase3.Parent = shaderPropertyBase2;
						shaderPropertyBaseGroup.childs.Add(shaderPropertyBase3);
					}
				}
			}
			m_ShaderPropertyList.Add(shaderPropertyBaseGroup);
		}
		Debug.Log("== decorate shader property table: " + m_ShaderPropertyList.Count);
		// Only the children are indexed, not the group headers. When two entries share a ByName,
		// the first one in file order is kept.
		foreach (ShaderPropertyBaseGroup shaderPropertyList in m_ShaderPropertyList)
		{
			foreach (ShaderPropertyBase child in shaderPropertyList.childs)
			{
				if (!m_ShaderPropertys.ContainsKey(child.ByName))
				{
					m_ShaderPropertys.Add(child.ByName, child);
				}
			}
		}
	}

	/// <summary>
	/// Maps family 1 to the first visible group and family 2 to the second. For example,
	/// "Halo/Imat2/Glass" gives 2 and index 1. Unknown shaders give 0, so the index is -1 and the
	/// result is null.
	/// </summary>
	public static ShaderPropertyBaseGroup GetShaderGroup(string shaderName)
	{
		int num = BelongToDecorateShader(shaderName);
		int index = num - 1;
		if (index >= 0 && index < m_ShaderPropertyList.Count)
		{
			return m_ShaderPropertyList[index];
		}
		return null;
	}
}
