/*
 * Drives one polygon region on a UI canvas, built from a list of UIPoint markers and tied to a
 * CRRegion data object. SetPlanePoint stores the points and rebuilds the fill mesh and mask mesh.
 * It also centres the name/area label and computes the net area. SetUV maps point positions into
 * the mesh UVs using the region material's tiling, and the material setters refresh it. A separate
 * hump box with an integer InputField writes a raised height back to the region. Awake must run
 * first, since every other method uses the child components it caches.
 */
using System;
using System.Collections.Generic;
using FenvoVan;
using UnityEngine;
using UnityEngine.UI;

public class UIPlane : MonoBehaviour
{
	/// <summary>
	/// Region data behind this plane; material, tiling, colour, hall class and raised height are
	/// all read from and written to it.
	/// </summary>
	private CRRegion m_region;

	private UIMeshPlane m_meshPlane;

	[SerializeField]
	private Color heightColor = Color.white;

	[SerializeField]
	private Color normalColor = Color.white;

	/// <summary>
	/// Polygon vertices in drawing order; consecutive entries, with the last wrapping to the first,
	/// form the edges used for perimeter and line lookups.
	/// </summary>
	private List<UIPoint> m_points = new List<UIPoint>();

	private string m_areaName = string.Empty;

	private float m_Area;

	private float m_height;

	private float m_tableHSpace = 80f;

	private float m_tableVSpace = 80f;

	private UIMeshPlane m_maskPlane;

	private RectTransform showNode;

	private Text showName;

	private Text showAreaNum;

	private readonly string shaderColor = "color";

	private MaskableGraphic maskable;

	private RectTransform humpHeightRect;

	private Text humpName;

	private RectTransform humpNameRect;

	private InputField inputField;

	private RectTransform inputFieldRect;

	public CRRegion cregion
	{
		get
		{
			return m_region;
		}
		set
		{
			m_region = value;
		}
	}

	public Color HeightColor
	{
		get
		{
			return heightColor;
		}
	}

	public Color NormalColor
	{
		get
		{
			return normalColor;
		}
	}

	public List<UIPoint> PointList
	{
		get
		{
			return m_points;
		}
	}

	public string AreaName
	{
		get
		{
			return m_areaName;
		}
		set
		{
			m_areaName = value;
			// Also pushes the new name into the label text, which writing m_areaName directly does
			// not.
			SetShowText(m_areaName);
		}
	}

	public float Aream
	{
		get
		{
			return m_Area;
		}
		set
		{
			m_Area = value;
		}
	}

	public float Height
	{
		get
		{
			return m_height;
		}
		set
		{
			m_height = value;
		}
	}

	public float TableHSpace
	{
		get
		{
			return m_tableHSpace;
		}
		set
		{
			m_tableHSpace = value;
		}
	}

	public float TableVSpace
	{
		get
		{
			return m_tableVSpace;
		}
		set
		{
			m_tableVSpace = value;
		}
	}

	private void Awake()
	{
		// Looks up child objects by fixed names, so the prefab must contain MaskLayer, LableNode
		// (with Name and Area), and Height (with Text and InputField).
		m_meshPlane = base.transform.GetComponent<UIMeshPlane>();
		maskable = GetComponent<MaskableGraphic>();
		maskable.color = normalColor;
		m_maskPlane = base.transform.Find("MaskLayer").GetComponent<UIMeshPlane>();
		showNode = base.transform.Find("LableNode").GetComponent<RectTransform>();
		showName = showNode.Find("Name").GetComponent<Text>();
		showAreaNum = showNode.Find("Area").GetComponent<Text>();
		humpHeightRect = base.transform.Find("Height").GetComponent<RectTransform>();
		humpName = humpHeightRect.Find("Text").GetComponent<Text>();
		humpNameRect = humpName.transform.GetComponent<RectTransform>();
		inputField = humpHeightRect.Find("InputField").GetComponent<InputField>();
		inputFieldRect = inputField.GetComponent<RectTransform>();
		// Restricts typing to integers so that OnInpuFieldEvent normally gets parseable input; an
		// emptied field still fails the parse and falls back to 0.
		inputField.contentType = InputField.ContentType.IntegerNumber;
		inputField.onEndEdit.AddListener(OnInpuFieldEvent);
		// The hump box stays hidden until SetHumpShow turns it on.
		humpHeightRect.gameObject.SetActive(false);
	}

	private void Update()
	{
	}

	private void OnDestroy()
	{
		// Detaches the handler registered in Awake so the field does not call back into a
		// destroyed plane.
		inputField.onEndEdit.RemoveListener(OnInpuFieldEvent);
	}

	/// <summary>
	/// Shows or hides the mask overlay only while the active mode (point-line or area-divide) is
	/// using its Cut brush; in any other mode or brush the mask keeps its current state.
	/// </summary>
	public void SetHeight(bool isHeight = false)
	{
		if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.PointLine)
		{
			if (PointLineManage.brushType == PointLineManage.BrushType.Cut)
			{
				if (isHeight)
				{
					m_maskPlane.gameObject.SetActive(true);
				}
				else
				{
					m_maskPlane.gameObject.SetActive(false);
				}
			}
		}
		else if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide && DivideManage.brushType == DivideManage.BrushType.Cut)
		{
			if (isHeight)
			{
				m_maskPlane.gameObject.SetActive(true);
			}
			else
			{
				m_maskPlane.gameObject.SetActive(false);
			}
		}
	}

	public void SetFonSizeAndSpace(int fontSize, float space)
	{
		showName.fontSize = fontSize;
		showAreaNum.fontSize = fontSize;
		// A negative top offset pushes the area text's upper edge down by space, opening a gap
		// under the name text.
		showAreaNum.rectTransform.offsetMax = new Vector2(0f, 0f - space);
	}

	/// <summary>
	/// Updates the displayed texture, falling back to a white cover when none is given, then
	/// records the region material change. Texture items also pass tiling and size, and material
	/// items pass only id and file. Any other item type changes the display only.
	/// </summary>
	public void SetMaterialTexture(Texture texture, RequestDataItem data)
	{
		if (texture != null)
		{
			m_meshPlane.texture = texture;
		}
		else
		{
			m_meshPlane.texture = Resources.Load<Texture>("CodeModel/Covers/white");
		}
		if (data is RDTextureItem)
		{
			RDTextureItem rDTextureItem = data as RDTextureItem;
			// The undo action is opened before the material is mutated and closed after, so the
			// change is captured as one undoable step.
			CRUndoManager.Instance.StartAction(m_region.material, m_region);
			m_region.material.SetTexture(data.id, data.asset_file, rDTextureItem.is_tiling, rDTextureItem.width, rDTextureItem.height);
			CRUndoManager.Instance.EndAction();
		}
		else if (data is RDMaterialItem)
		{
			CRUndoManager.Instance.StartAction(m_region.material, m_region);
			m_region.material.SetMaterial(data.id, data.asset_file);
			CRUndoManager.Instance.EndAction();
		}
	}

	public float GetTilingX()
	{
		// Defaults to 1 when the material has no tiling-X property, so callers always get a usable
		// multiplier.
		float result = 1f;
		ShaderPropertyItem propertyTilingX = m_region.material.GetPropertyTilingX();
		if (propertyTilingX != null)
		{
			result = (float)propertyTilingX.Value;
		}
		return result;
	}

	public float GetTilingY()
	{
		float result = 1f;
		ShaderPropertyItem propertyTilingY = m_region.material.GetPropertyTilingY();
		if (propertyTilingY != null)
		{
			result = (float)propertyTilingY.Value;
		}
		return result;
	}

	/// <summary>
	/// Does nothing if the material lacks the property. Otherwise it stores value and scale and
	/// rebuilds the UVs, because SetUV reads tiling from the material.
	/// </summary>
	public void SetTilingX(float value, float scale)
	{
		ShaderPropertyItem propertyTilingX = cregion.material.GetPropertyTilingX();
		if (propertyTilingX != null)
		{
			cregion.material.SetProperty(propertyTilingX.BaseProperty.ByName, value);
			cregion.material.tilingScale = scale;
			SetUV();
		}
	}

	public void SetTilingY(float value, float scale)
	{
		ShaderPropertyItem propertyTilingY = cregion.material.GetPropertyTilingY();
		if (propertyTilingY != null)
		{
			cregion.material.SetProperty(propertyTilingY.BaseProperty.ByName, value);
			cregion.material.tilingScale = scale;
			SetUV();
		}
	}

	public void SetPlaneTexture(Texture texture, bool isColor = false)
	{
		if (texture != null)
		{
			m_meshPlane.texture = texture;
		}
		else
		{
			m_meshPlane.texture = Resources.Load<Texture>("CodeModel/Covers/white");
		}
		if (isColor)
		{
			m_meshPlane.color = GetDataColor();
		}
	}

	/// <summary>
	/// Sets the on-screen colour and the material's colour property together so display and saved
	/// data stay in step.
	/// </summary>
	public void SetDataColor(Color color)
	{
		maskable.color = color;
		m_region.material.SetProperty(shaderColor, color);
	}

	/// <summary>
	/// Falls back to normalColor when the material has no colour property.
	/// </summary>
	public Color GetDataColor()
	{
		Color result = normalColor;
		if (m_region.material.GetPropertyItem(shaderColor) != null)
		{
			result = (Color)m_region.material.GetPropertyItem(shaderColor).Value;
		}
		return result;
	}

	/// <summary>
	/// Replaces only the alpha of the current graphic colour and of both stored colours, keeping
	/// their RGB.
	/// </summary>
	public void SetAlpha(float a = 1f)
	{
		Color color = maskable.color;
		maskable.color = new Color(color.r, color.g, color.b, a);
		heightColor = new Color(heightColor.r, heightColor.g, heightColor.b, a);
		normalColor = new Color(normalColor.r, normalColor.g, normalColor.b, a);
	}

	/// <summary>
	/// An out-of-range hall class falls back to the first area name. That path sets the field only,
	/// so the label text and Height stay unchanged. A valid class sets both, with height scaled by
	/// narrowConversion.
	/// </summary>
	public void SetData()
	{
		if (cregion.hallClass < 0 || cregion.hallClass >= FindUIObject.areaList.Count)
		{
			m_areaName = FindUIObject.areaList[0];
			return;
		}
		AreaName = FindUIObject.areaList[cregion.hallClass];
		Height = (float)cregion.hallHeight * PointLineManage.narrowConversion;
	}

	/// <summary>
	/// The list is cleared and the region assigned even when there are fewer than three points. In
	/// that case the plane keeps no vertices and the meshes are not rebuilt.
	/// </summary>
	public void SetPlanePoint(List<UIPoint> points, CRRegion data)
	{
		m_points.Clear();
		cregion = data;
		if (points.Count > 2)
		{
			for (int i = 0; i < points.Count; i++)
			{
				m_points.Add(points[i]);
			}
			SetPalneAreaSize(data);
		}
	}

	/// <summary>
	/// Builds one UV per vertex by normalising its position within the polygon's bounding box. It
	/// bails out early if the mesh is missing or any point is null.
	/// </summary>
	public void SetUV()
	{
		if (m_meshPlane == null)
		{
			return;
		}
		for (int i = 0; i < m_points.Count; i++)
		{
			if (m_points[i] == null)
			{
				return;
			}
		}
		Vector2 minPosOfPolgonBox = GetMinPosOfPolgonBox();
		Vector2 maxPosOfPolgonBox = GetMaxPosOfPolgonBox();
		float boxWidth = Mathf.Abs(maxPosOfPolgonBox.x - minPosOfPolgonBox.x);
		float boxHeight = Mathf.Abs(maxPosOfPolgonBox.y - minPosOfPolgonBox.y);
		List<Vector2> list = new List<Vector2>();
		for (int j = 0; j < m_points.Count; j++)
		{
			Vector2 vector = new Vector2(m_points[j].transform.position.x, m_points[j].transform.position.y);
			Vector2 offset = vector - minPosOfPolgonBox;
			// Example: box from (0,0) to (200,100), point at (50,100) gives UV (0.25, 1).
			list.Add(new Vector2(Mathf.Clamp01(offset.x / boxWidth), Mathf.Clamp01(offset.y / boxHeight)));
		}
		// A tiling of zero is treated as 1 so UVs never collapse to the origin.
		float tilingX = ((GetTilingX() == 0f) ? 1f : GetTilingX());
		float tilingY = ((GetTilingY() == 0f) ? 1f : GetTilingY());
		for (int k = 0; k < list.Count; k++)
		{
			if (cregion.material.texture.UseTiling)
			{
				// With tiling 2×2 the example UV (0.25, 1) becomes (0.5, 2), repeating the texture
				// across the region.
				list[k] = new Vector2(list[k].x * tilingX, list[k].y * tilingY);
			}
		}
		m_meshPlane.uvs.Clear();
		m_meshPlane.uvs.AddRange(list);
	}

	/// <summary>
	/// Rebuilds fill and mask meshes from the same projected vertices. It centres the label at the
	/// polygon's centre of gravity and refreshes the area text. The label is reparented under the
	/// canvas for the current drawing mode, and the mask ends up hidden.
	/// </summary>
	private void SetPalneAreaSize(CRRegion data)
	{
		m_meshPlane.Points.Clear();
		m_maskPlane.Points.Clear();
		for (int i = 0; i < m_points.Count; i++)
		{
			Vector3 vector = PointLineManage.PointToLinePoint(m_points[i].transform.position);
			m_meshPlane.Points.Add(vector);
			m_maskPlane.Points.Add(vector);
		}
		List<Vector2> list = new List<Vector2>();
		for (int j = 0; j < m_points.Count; j++)
		{
			list.Add(new Vector2(m_points[j].transform.position.x, m_points[j].transform.position.y));
		}
		if (list != null)
		{
			RectTransform component = GetComponent<RectTransform>();
			showNode.sizeDelta = new Vector2(component.rect.width, component.rect.height);
			// The label node takes this plane's rect size and is centred on the vertices' centre
			// of gravity.
			showNode.transform.position = MathUtility.GetCenterOfGravityPoint(list);
			GetAreaText();
		}
		else
		{
			showNode.gameObject.SetActive(false);
		}
		if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.PointLine)
		{
			showNode.SetParent(FindUIObject.planeLableRect);
		}
		else if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide)
		{
			showNode.SetParent(FindUIObject.divPlaneLableRect);
		}
		m_maskPlane.gameObject.SetActive(false);
	}

	/// <summary>
	/// Repositions the label the same way as SetPalneAreaSize but leaves meshes and area text
	/// untouched, for use after points move.
	/// </summary>
	public void ComputeLablePos()
	{
		List<Vector2> list = new List<Vector2>();
		for (int i = 0; i < m_points.Count; i++)
		{
			list.Add(new Vector2(m_points[i].transform.position.x, m_points[i].transform.position.y));
		}
		if (list != null)
		{
			RectTransform component = GetComponent<RectTransform>();
			showNode.sizeDelta = new Vector2(component.rect.width, component.rect.height);
			showNode.transform.position = MathUtility.GetCenterOfGravityPoint(list);
		}
		else
		{
			showNode.gameObject.SetActive(false);
		}
	}

	public Transform GetshowNode()
	{
		return showNode.transform;
	}

	public void DestroyShowLable()
	{
		UnityEngine.Object.DestroyImmediate(showNode.gameObject);
	}

	public void SetShowText(string lable)
	{
		showName.text = lable;
	}

	/// <summary>
	/// Positions are scaled by enlargeConversion × 0.001 before measuring. The stroke band from
	/// GetRemoveArea is then subtracted to give the net area shown and stored in m_Area.
	/// </summary>
	private void GetAreaText()
	{
		List<Vector2> list = new List<Vector2>();
		for (int i = 0; i < m_points.Count; i++)
		{
			list.Add(new Vector2(m_points[i].transform.position.x, m_points[i].transform.position.y) * PointLineManage.enlargeConversion * 0.001f);
		}
		float area = MathUtility.CalculateArea(list);
		Vector2 minPosOfPolgonBox = GetMinPosOfPolgonBox();
		Vector2 maxPosOfPolgonBox = GetMaxPosOfPolgonBox();
		float boxWidth = Mathf.Abs(maxPosOfPolgonBox.x - minPosOfPolgonBox.x) * PointLineManage.enlargeConversion * 0.001f;
		float boxHeight = Mathf.Abs(maxPosOfPolgonBox.y - minPosOfPolgonBox.y) * PointLineManage.enlargeConversion * 0.001f;
		float removeArea = GetRemoveArea(list);
		float netArea = area - removeArea;
		if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.PointLine)
		{
			// In point-line mode the label shows only when |net area| ≥ 26 and both scaled box
			// sides are ≥ 5. Area-divide mode always hides it.
			if (Mathf.Abs(netArea) < 26f || boxWidth < 5f || boxHeight < 5f)
			{
				showNode.gameObject.SetActive(false);
			}
			else
			{
				showNode.gameObject.SetActive(true);
			}
		}
		else if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide)
		{
			showNode.gameObject.SetActive(false);
		}
		// Formatted to one decimal, e.g. 30.24 becomes "30.2".
		showAreaNum.text = netArea.ToString("f1") + "㎡";
		m_Area = netArea;
	}

	public void SetShowArea(bool isShow)
	{
		showAreaNum.gameObject.SetActive(isShow);
	}

	/// <summary>
	/// Estimates the area covered by the border stroke as half the stroke width times an adjusted
	/// closed perimeter. Four half-widths per vertex are taken off the perimeter first. Example: a
	/// 10×10 square with half-width 0.5 gives perimeter 40 − 4×0.5×4 = 32, times 0.5 = 16.
	/// </summary>
	private float GetRemoveArea(List<Vector2> areaList)
	{
		float perimeter = 0f;
		for (int i = 0; i < areaList.Count; i++)
		{
			Vector2 a = areaList[i];
			Vector2 b = areaList[(i + 1) % areaList.Count];
			perimeter += Vector2.Distance(a, b);
		}
		float halfWidth = 0f;
		if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.PointLine)
		{
			halfWidth = PointLineManage.PointWidth * 0.5f * PointLineManage.enlargeConversion * 0.001f;
			perimeter -= (float)areaList.Count * halfWidth * 4f;
		}
		else if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide)
		{
			halfWidth = DivideManage.PointWidth * 0.5f * DivideManage.enlargeConversion * 0.001f;
			perimeter -= (float)areaList.Count * halfWidth * 4f;
		}
		return halfWidth * perimeter;
	}

	/// <summary>
	/// Walks the vertices and takes a point when it lies further right than the current pick, or
	/// otherwise when it lies lower; the hump box is anchored there.
	/// </summary>
	private Vector2 GetMaxXMinY()
	{
		if (m_points.Count <= 0)
		{
			Debug.Log("Plane is not exist uipont");
			return Vector2.zero;
		}
		Vector2 vector = m_points[0].transform.position;
		for (int i = 1; i < m_points.Count; i++)
		{
			Vector2 pos = m_points[i].transform.position;
			if (pos.x > vector.x)
			{
				vector = pos;
			}
			else if (pos.y < vector.y)
			{
				vector = pos;
			}
			else if (Mathf.Abs(pos.y - vector.y) < 0.01f && pos.x > vector.x)
			{
				vector = pos;
			}
		}
		return vector;
	}

	/// <summary>
	/// Takes the componentwise minimum of all vertices, the lower-left corner of the axis-aligned
	/// bounding box; x and y may come from different points. Returns zero and logs when empty.
	/// </summary>
	public Vector2 GetMinPosOfPolgonBox()
	{
		if (m_points.Count <= 0)
		{
			Debug.Log("Plane is not exist uipont");
			return Vector2.zero;
		}
		Vector2 vector = m_points[0].transform.position;
		for (int i = 1; i < m_points.Count; i++)
		{
			Vector2 pos = m_points[i].transform.position;
			if (pos.x < vector.x)
			{
				vector = new Vector2(pos.x, vector.y);
			}
			if (pos.y < vector.y)
			{
				vector = new Vector2(vector.x, pos.y);
			}
		}
		return vector;
	}

	/// <summary>
	/// Componentwise maximum, the upper-right corner of the bounding box; same empty-list behaviour
	/// as the minimum.
	/// </summary>
	public Vector2 GetMaxPosOfPolgonBox()
	{
		if (m_points.Count <= 0)
		{
			Debug.Log("Plane is not exist uipont");
			return Vector2.zero;
		}
		Vector2 vector = m_points[0].transform.position;
		for (int i = 1; i < m_points.Count; i++)
		{
			Vector2 pos = m_points[i].transform.position;
			if (pos.x > vector.x)
			{
				vector = new Vector2(pos.x, vector.y);
			}
			if (pos.y > vector.y)
			{
				vector = new Vector2(vector.x, pos.y);
			}
		}
		return vector;
	}

	public List<Vector2> GetVectorWithUIPlane()
	{
		List<Vector2> list = new List<Vector2>();
		if (m_points.Count <= 0)
		{
			Debug.Log("Plane is not exist uipont");
			return list;
		}
		for (int i = 0; i < m_points.Count; i++)
		{
			list.Add(m_points[i].transform.position);
		}
		return list;
	}

	/// <summary>
	/// Returns true only when this plane's stored area is strictly larger than the other's; equal
	/// areas return false.
	/// </summary>
	public bool IsLessThenLayer(UIPlane uIPlane)
	{
		if (Aream > uIPlane.Aream)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// On an integer, widens the hump box to fit the label plus the typed digits, minus the text
	/// component's own width. It then repositions the box and rewrites the text in normalised form,
	/// e.g. "007" to "7". The region and the decorate layout are updated only when the value
	/// actually changed. Non-integer input resets the field to "0" without touching the region.
	/// </summary>
	public void OnInpuFieldEvent(string value)
	{
		int result = 0;
		if (int.TryParse(value, out result))
		{
			float width = humpNameRect.rect.width;
			float textWidth = ComputeTextLength(inputField.textComponent, inputField.text);
			RectTransform component = inputField.textComponent.GetComponent<RectTransform>();
			humpHeightRect.sizeDelta = new Vector2(width + textWidth - component.sizeDelta.x, humpHeightRect.sizeDelta.y);
			UpdataHumpPos();
			inputField.text = result.ToString();
			if (cregion.raisedHeight != result)
			{
				cregion.raisedHeight = result;
				CloseRegionManager.Instance.decorateLayout.SetRegionAttributeRaise(cregion, cregion.raisedHeight);
			}
		}
		else
		{
			inputField.text = "0";
		}
	}

	/// <summary>
	/// Glyphs must be requested into the font texture first, or GetCharacterInfo cannot report
	/// their advances; the width is the sum of those advances.
	/// </summary>
	private float ComputeTextLength(Text text, string value)
	{
		float width = 0f;
		Font font = text.font;
		font.RequestCharactersInTexture(value, text.fontSize, text.fontStyle);
		char[] chars = value.ToCharArray();
		CharacterInfo info = default(CharacterInfo);
		for (int i = 0; i < chars.Length; i++)
		{
			font.GetCharacterInfo(chars[i], out info, text.fontSize, text.fontStyle);
			width += (float)info.advance;
		}
		return width;
	}

	public void SetHumpShow(int humpHeight, string value = "凸起")
	{
		humpHeightRect.gameObject.SetActive(true);
		humpName.text = value;
		inputField.text = humpHeight.ToString();
		UpdataHumpPos();
	}

	public void ShowHideHump(bool isShow)
	{
		if (isShow)
		{
			UpdataHumpPos();
		}
	}

	/// <summary>
	/// The box's pivot is placed half its scaled width left of, and half its scaled height above,
	/// the anchor vertex. Scaling uses the divide node's world scale times the box's local scale,
	/// so with a centred pivot the box's lower-right corner sits on the vertex.
	/// </summary>
	private void UpdataHumpPos()
	{
		Vector2 maxXMinY = GetMaxXMinY();
		Vector2 nodeScale = FindUIObject.DivideNode.transform.lossyScale;
		Vector2 boxScale = humpHeightRect.localScale;
		humpHeightRect.position = new Vector3(maxXMinY.x - humpHeightRect.rect.width * 0.5f * nodeScale.x * boxScale.x, maxXMinY.y + humpHeightRect.rect.height * 0.5f * nodeScale.y * boxScale.y);
	}

	public void AddUpdataScaleLine()
	{
		if (FindUIObject.drawLineType != DrawLineUtility.DrawLineType.PointLine)
		{
			return;
		}
		for (int i = 0; i < m_points.Count; i++)
		{
			UIPoint uIPoint = m_points[i % m_points.Count];
			UIPoint uIPoint2 = m_points[(i + 1) % m_points.Count];
			for (int j = 0; j < FindUIObject.lineAreaRect.childCount; j++)
			{
				UILine component = FindUIObject.lineAreaRect.GetChild(j).GetComponent<UILine>();
				if (component.StartPoint != uIPoint || component.EndPoint != uIPoint2)
				{
					if (component.StartPoint == uIPoint2 && component.EndPoint == uIPoint)
					{
					}
				}
			}
		}
	}

	/// <summary>
	/// Only in point-line mode: for each polygon edge, including last-to-first, it finds every line
	/// child joining those two points in either direction and calls GetScaleLineShow on it. This
	/// costs vertices × line children checks.
	/// </summary>
	public void DeleteUpdataScaleLine()
	{
		if (FindUIObject.drawLineType != DrawLineUtility.DrawLineType.PointLine)
		{
			return;
		}
		for (int i = 0; i < m_points.Count; i++)
		{
			UIPoint uIPoint = m_points[i % m_points.Count];
			UIPoint uIPoint2 = m_points[(i + 1) % m_points.Count];
			for (int j = 0; j < FindUIObject.lineAreaRect.childCount; j++)
			{
				UILine component = FindUIObject.lineAreaRect.GetChild(j).GetComponent<UILine>();
				if ((component.StartPoint == uIPoint && component.EndPoint == uIPoint2) || (component.StartPoint == uIPoint2 && component.EndPoint == uIPoint))
				{
					component.GetScaleLineShow();
				}
			}
		}
	}
}
