/*
 * A vertex marker for the drawing canvas. It caches its icon and numeric label and keeps the lines
 * that use it. The icon colour follows the connection count: heightColor when only one line is
 * attached, and normalColor, taken from the icon's initial colour, when two or more are. SetID
 * writes the number that GetID later parses back, so SetID must run before GetID.
 */
using System.Collections.Generic;
using FenvoVan;
using UnityEngine;
using UnityEngine.UI;

public class UIPoint : MonoBehaviour
{
	private CRPoint m_crpoint;

	private Image showImage;

	private Text showId;

	private List<UILine> lines = new List<UILine>();

	public Color heightColor = new Color(0.7607843f, 0.87058824f, 1f, 1f);

	[HideInInspector]
	public Color normalColor = Color.white;

	public Color selectColor = new Color(0.39215687f, 0.60784316f, 0.972549f, 1f);

	public Color skyDivideColor = Color.white;

	public CRPoint crpoint
	{
		get
		{
			return m_crpoint;
		}
		set
		{
			m_crpoint = value;
		}
	}

	private void Awake()
	{
		InitData();
	}

	private void InitData()
	{
		showId = base.transform.Find("Text").GetComponent<Text>();
		showImage = base.transform.Find("Icon").GetComponent<Image>();
		normalColor = showImage.color;
	}

	/// <summary>
	/// Recolours only while the active mode's Cut brush is selected; otherwise the icon is left as
	/// is.
	/// </summary>
	public void SetColor(Color color)
	{
		if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.PointLine)
		{
			if (PointLineManage.brushType == PointLineManage.BrushType.Cut)
			{
				showImage.color = color;
			}
		}
		else if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide && DivideManage.brushType == DivideManage.BrushType.Cut)
		{
			showImage.color = color;
		}
	}

	public void SetWidth(float width)
	{
		RectTransform component = showImage.GetComponent<RectTransform>();
		component.sizeDelta = new Vector2(width, width);
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public int LineCount
	{
		get
		{
			return lines.Count;
		}
	}

	public List<UILine> GetLineList()
	{
		return lines;
	}

	public void SetID(int index, bool isShow = true)
	{
		showId.gameObject.SetActive(isShow);
		RectTransform component = showId.GetComponent<RectTransform>();
		// Writing the text and sizing the label to the summed glyph advances happen together, and
		// the object is renamed to the index as well.
		float x = CalculatTextWidth(index.ToString());
		component.sizeDelta = new Vector2(x, component.sizeDelta.y);
		base.gameObject.name = index.ToString();
	}

	public int GetID()
	{
		return int.Parse(showId.text);
	}

	private float CalculatTextWidth(string textLable)
	{
		showId.text = textLable;
		Font font = showId.font;
		font.RequestCharactersInTexture(showId.text, showId.fontSize, showId.fontStyle);
		float width = 0f;
		char[] chars = showId.text.ToCharArray();
		CharacterInfo info = default(CharacterInfo);
		foreach (char c in chars)
		{
			font.GetCharacterInfo(c, out info, showId.fontSize, showId.fontStyle);
			width += (float)info.advance;
		}
		return width;
	}

	/// <summary>
	/// Adding the same line twice is ignored. After the update one attached line selects
	/// heightColor and more select normalColor; RemoveLine applies the same rule, leaving the
	/// colour unchanged when none remain.
	/// </summary>
	public void AddLine(UILine lineItem)
	{
		if (lineItem == null)
		{
			Debug.LogError("Add lineItem is not exist.");
			return;
		}
		if (!lines.Contains(lineItem))
		{
			lines.Add(lineItem);
		}
		if (lines.Count == 1)
		{
			showImage.color = heightColor;
		}
		else if (lines.Count > 1)
		{
			showImage.color = normalColor;
		}
	}

	public void RemoveLine(UILine lineItem)
	{
		if (lineItem == null)
		{
			Debug.LogError("Add lineItem is not exist.");
			return;
		}
		if (lines.Contains(lineItem))
		{
			lines.Remove(lineItem);
		}
		if (lines.Count == 1)
		{
			showImage.color = heightColor;
		}
		else if (lines.Count > 1)
		{
			showImage.color = normalColor;
		}
	}
}
