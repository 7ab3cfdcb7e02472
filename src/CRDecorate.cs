/*
 * Holds the decoration data for one surface, along with the material and texture settings of its
 * regions. CRDecorate extends CloseRegionData: it keeps 2D border points, turns them into one
 * closed region with its base material, resolves asset files from id-keyed dictionaries and
 * collects the distinct ids in use. CRMaterial owns a CRTexture and a list of ShaderPropertyItem
 * values. Ids and property values can be set or loaded from XML before any Unity Material exists.
 * InitMaterial later instances the material, loads the texture and pushes the stored property
 * values into the shader.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using FenvoVan;

public class CRDecorate: CloseRegionData
{
	/// <summary>
	/// Outline in the decoration's local 2D plane; InitWithBorder turns it into points, lines and a
	/// region.
	/// </summary>
	private List<Vector2> m_borderPoints = new List<Vector2> ();
	private CRMaterial m_baseMaterial;

	/// <summary>
	/// Set by InitWithBorder once a border region is built, and cleared again by LoadFromXml.
	/// </summary>
	public bool isBorderPropertyInit = false;

	public CRDecorate():base(true)
	{
		m_baseMaterial = new CRMaterial ();
	}

	public CRMaterial baseMaterial
	{
		get
		{
			return m_baseMaterial;
		}
	}

	public List<Vector2> borderPoints
	{
		get
		{
			return m_borderPoints;
		}
	}

	public void ClearBorder()
	{
		m_borderPoints.Clear ();
	}

	// init border to region
	public void InitWithBorder()
	{
		// Acts only when there are no regions yet and the border is non-empty, so a second call
		// after a region exists does nothing.
		if (regionList.Count == 0 && borderPoints.Count > 0) {
			CRRegion tmpRegion = new CRRegion (true, string.Empty);
			CRPoint lastPoint = null;
			// Each border point becomes a point, is joined to the previous one by a line and is
			// added to the region, so four border points give three lines here.
			for (int i = 0; i < borderPoints.Count; i++) {
				Vector2 ver = borderPoints [i];
				CRPoint point = AddPointData (ver.x, ver.y, string.Empty);
				if (lastPoint != null) {
					AddLineData (lastPoint, point, string.Empty, false);
				}
				lastPoint = point;
				tmpRegion.AddPoint (point);
			}

			// Closes the outline with a last line back to pointList[0], which is the first border
			// point when the point list started empty.
			if (lastPoint != null) {
				AddLineData (lastPoint, pointList [0], string.Empty, false);
			}
			tmpRegion.material = baseMaterial;
			AddRegionData (tmpRegion);

			isBorderPropertyInit = true;
		}
	}
		
	public void InitTextureFiles(Dictionary<string, RDThingAsset> texAssetList, Dictionary<string, RDThingAsset> matAssetList)
	{
		foreach (CRRegion region in regionList) {
			InitTextureFile (region.material, texAssetList, matAssetList);
		}
	}

	/// <summary>
	/// Looks up the material id in matAssetList and the texture id in texAssetList. A hit sets the
	/// file name, and for textures also the tiling flag and size. An empty id or a missing key
	/// leaves the values as they were, and a null material is ignored.
	/// </summary>
	public void InitTextureFile(CRMaterial mat, Dictionary<string, RDThingAsset> texAssetList, Dictionary<string, RDThingAsset> matAssetList)
	{
		if (mat != null) {
			if (mat.hasMaterial ()) {
				RDThingAsset assetFile = null;	
				matAssetList.TryGetValue (mat.MaterialId, out assetFile);
				if (assetFile != null) {
					mat.MaterialFile = assetFile.asset_file;
				}
			}

			CRTexture tex = mat.texture;
			if ( tex.hasTexture()) {
				RDThingAsset texAsset = null;
				texAssetList.TryGetValue (tex.TextureId, out texAsset);
				if (texAsset != null) {
					tex.TextureFile = texAsset.asset_file;
					tex.UseTiling = texAsset.tex_tiling;
					tex.Width = texAsset.tex_width;
					tex.Height = texAsset.tex_height;
				}
			}
		}
	}

	public void GetMaterialAllIds(List<string> allMatIds, List<string> allTexIds)
	{
		foreach (CRRegion region in regionList) {
			GetMaterialId (region.material, allMatIds, allTexIds);
		}
	}

	/// <summary>
	/// Appends ids to the caller's lists, skipping empty ids and ids already present; the lists are
	/// not cleared first, so ids from several decorations can be gathered into one pair.
	/// </summary>
	public void GetMaterialId(CRMaterial mat, List<string> allMatIds, List<string> allTexIds)
	{
		if (mat != null) {
			if (mat.hasMaterial () && !allMatIds.Contains (mat.MaterialId)) {
				allMatIds.Add (mat.MaterialId);
			}
			CRTexture tex = mat.texture;
			if (tex.hasTexture () && !allTexIds.Contains (tex.TextureId)) {
				allTexIds.Add (tex.TextureId);
			}
		}
	}

	public bool SaveToXml(XmlDocument xmlDoc, XmlElement root)
	{
		if (SaveDataToXml (xmlDoc, root)) {
			return true;
		}
		return false;
	}

	public void LoadFromXml(XmlElement rootList)
	{
		LoadDataFromXml (rootList);

		// Clears the flag set by InitWithBorder, since the regions now come from the XML data.
		isBorderPropertyInit = false;
	}

	/// <summary>
	/// Two or more regions count as decorated, as does a single region whose material has a
	/// material id or a texture id; no regions, or one region with both ids empty, gives false.
	/// </summary>
	public bool HasDecorated()
	{
		if (regionList.Count > 1) {
			return true;
		} else if (regionList.Count == 1) {
			CRMaterial regionMat = regionList [0].material;
			if (regionMat.hasMaterial () || regionMat.texture.hasTexture()) {
				return true;
			}
		}
		return false;
	}
}


/// <summary>
/// Describes a texture by id, asset file, tiling flag and size, plus the loaded Texture once one is
/// set.
/// </summary>
public class CRTexture
{
	private Texture		m_Texture;
	private string 		m_Id;
	private string 		m_AssetFile;
	private bool  		m_IsTiling = true;
	private float 		m_Width = 1;
	private float 		m_Height = 1;

	public CRTexture()
	{
	}

	/// <summary>
	/// Tests only the id: a texture can have an id and still have no loaded Texture, which IsValid
	/// checks instead.
	/// </summary>
	public bool hasTexture()
	{
		if (string.IsNullOrEmpty (m_Id)) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Tiling and size are left as they are; SetTexture resets them when it is given an empty id.
	/// </summary>
	public void Clear()
	{
		m_Id = string.Empty;
		m_AssetFile = string.Empty;
		m_Texture = null;
	}
		
	public string TextureId
	{
		get { return m_Id; }
		set { m_Id = value; }
	}

	public string TextureFile
	{
		get { return m_AssetFile; }
		set { m_AssetFile = value; }
	}

	public bool UseTiling
	{
		get { return m_IsTiling; }
		set { m_IsTiling = value; }
	}

	public float Width
	{
		get { return m_Width; }
		set { m_Width = value; }
	}

	public float Height
	{
		get { return m_Height;}
		set { m_Height = value; }
	}

	public Texture texture
	{
		get { return m_Texture; }
		set { m_Texture = value; }
	}

	public bool IsValid()
	{
		if (m_Texture == null) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Copies every field from cloneTex; the Texture reference is shared, not duplicated.
	/// </summary>
	public void Clone(CRTexture cloneTex)
	{
		m_Texture = cloneTex.texture;	
		m_Id = cloneTex.TextureId;
		m_AssetFile = cloneTex.TextureFile;
		m_IsTiling = cloneTex.UseTiling;
		m_Width = cloneTex.Width;
		m_Height = cloneTex.Height;
	}
}

public class CRMaterial
{
	private Material	m_Material;
	private string 		m_Id;
	private string 		m_AssetFile;

	private CRTexture 	m_Texture;

	/// <summary>
	/// True once InitMaterialProperty has read the shader's properties into m_ShaderPropertyList;
	/// SetMaterial clears both, so a new shader is read afresh.
	/// </summary>
	private bool  m_ShaderPropertyInit = false;
	private Vector2 m_TilingBaseValue = Vector2.one;
	private float m_TilingScale = 1;
	/// <summary>
	/// Entries may be added before a Material exists, by SetProperty or LoadFromXml, and are pushed
	/// to the shader when InitMaterialProperty runs.
	/// </summary>
	private List<ShaderPropertyItem> m_ShaderPropertyList = new List<ShaderPropertyItem>();

	public CRMaterial()
	{
		m_Material = null;
		m_Texture = new CRTexture ();
	}

	public Material material
	{
		get { return m_Material; }
	}

	public CRTexture texture
	{
		get { return m_Texture; }	
	}

	public Vector2 tilingBaseValue
	{
		get { return m_TilingBaseValue; }
	}

	public float tilingScale
	{
		get { return m_TilingScale; }
		set { m_TilingScale = value; }
	}

	public bool IsValid()
	{
		if (m_Material == null) {
			return false;
		}

		return true;
	}

	public bool hasMaterial()
	{
		if (string.IsNullOrEmpty (m_Id)) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Compares only the material and texture ids, not shader property values or tiling.
	/// </summary>
	public bool IsSame(CRMaterial mat2)
	{
		if (mat2.MaterialId == this.MaterialId && mat2.m_Texture.TextureId == this.m_Texture.TextureId) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// After the ids are emptied, InitMaterial instances the default material because hasMaterial
	/// is now false; if properties had been read, SetMaterial also empties the property list.
	/// </summary>
	public void Clear()
	{
		m_Texture.Clear ();
		m_Id = string.Empty;
		m_AssetFile = string.Empty;
		m_Material = null;
		m_TilingBaseValue = Vector2.one;
		m_TilingScale = 1;

		InitMaterial ();
	}

	/// <summary>
	/// Puts every open top-level property whose value differs from its recorded default back to
	/// OpenDefaultValue, writing it to the material too.
	/// </summary>
	public void Reset()
	{
		foreach (ShaderPropertyItem item in m_ShaderPropertyList) {
			if (item.IsOpen && item.Parent == null && item.OpenDefaultValue != null && !item.Value.Equals(item.OpenDefaultValue)) {
				SetProperty (item, item.OpenDefaultValue);
			}
		}
	}

	public string MaterialId
	{
		get { return m_Id; }
		set { m_Id = value; }
	}

	public string MaterialFile
	{
		get { return m_AssetFile; }
		set { m_AssetFile = value; }
	}

	/// <summary>
	/// With no material instance yet, loads one from the stored id and file and reapplies an
	/// already loaded texture. Then, if the texture has an id but nothing is loaded, it loads the
	/// texture through SetTexture. When both are present it only returns the material.
	/// </summary>
	public Material InitMaterial()
	{
		if (!IsValid()) {
			SetMaterial (m_Id, m_AssetFile);

			if (m_Texture.IsValid () && m_Texture.hasTexture()) {
				SetTexture (m_Texture.texture); 
			}
		}
		if (!m_Texture.IsValid () && m_Texture.hasTexture()) {
			SetTexture (m_Texture.TextureId, m_Texture.TextureFile, m_Texture.UseTiling, m_Texture.Width, m_Texture.Height); 
		}
		return m_Material;
	}

	/// <summary>
	/// Falls back to TextureManager's default material when the id is empty or the load yields
	/// null, then keeps an instance made by InstanceMaterial and reads its shader properties.
	/// </summary>
	public Material SetMaterial(string matId, string matFile)
	{
		if (m_ShaderPropertyInit) {		// mat이 바뀌면 property는 초기화 해야 한다.
			m_ShaderPropertyInit = false;
			m_ShaderPropertyList.Clear ();
		}

		Material defMat = null;

		m_Id = matId;
		m_AssetFile = matFile;
		if (hasMaterial ()) {
			defMat = TextureManager.LoadMaterial (matId, matFile);
		}
		if (defMat == null) {
			defMat = TextureManager.LoadDefaultMaterial ();
		}
		m_Material = TextureManager.InstanceMaterial (defMat);

		InitMaterialProperty ();

		return m_Material;
	}

	/// <summary>
	/// An empty texId resets tiling to true and the size to 1 by 1, and only applies the optional
	/// texture argument. A non-empty id stores the given tiling and size and loads the texture by
	/// id and file. The texture becomes mainTexture only when both it and the material exist.
	/// </summary>
	public void SetTexture(string texId, string texFile, bool isTiling, float width, float height, Texture texture = null)
	{
		m_Texture.TextureId = texId;
		m_Texture.TextureFile = texFile;
		if (!m_Texture.hasTexture ()) {
			m_Texture.UseTiling = true;
			m_Texture.Width = 1f;
			m_Texture.Height = 1f;
			if (texture != null) {
				m_Texture.texture = texture;
				if (m_Material != null && m_Texture.texture != null) {
					m_Material.mainTexture = m_Texture.texture;
				}
			}
		}
		else {
			m_Texture.UseTiling = isTiling;
			m_Texture.Width = width;
			m_Texture.Height = height;
			m_Texture.texture = TextureManager.LoadTexture (texId, texFile);
			if (m_Material != null && m_Texture.texture != null) {
				m_Material.mainTexture = m_Texture.texture;
			}
		}
	}

	private void SetTexture(Texture texture)
	{
		if (m_Material != null) {
			m_Material.mainTexture = texture;
		}
	}

	/// <summary>
	/// Runs once per material, guarded by m_ShaderPropertyInit, and only for shaders that
	/// DecorateShaderPropertyTable reports as decorate shaders. For each group property the
	/// material has, it reads the current value. Items already in the list, for example from
	/// LoadFromXml, take that value as OpenDefaultValue instead, and push their stored value into
	/// the material when it differs.
	/// </summary>
	private void InitMaterialProperty()
	{
		if (!m_ShaderPropertyInit) {
			if (IsValid()) {
				if (DecorateShaderPropertyTable.BelongToDecorateShader (m_Material.shader.name) > 0) {
					m_ShaderPropertyInit = true;
					Material cMat = this.m_Material;
					HBLog.Debug("> decorate mat: " + cMat.name + " | " + cMat.shader.name);
					// 쉐이더에 맞는 프로퍼티를 가져와서 값을 설정한다.
					ShaderPropertyBaseGroup group = DecorateShaderPropertyTable.GetShaderGroup (cMat.shader.name);
					foreach (ShaderPropertyBase property in group.childs) {
						if (cMat.HasProperty (property.SelfName)) {
							object value = 0;
							bool isOpen = false;
							float fMin=0, fMax=1;
							// Child properties named with the "Open_" prefix carry an on/off int
							// plus _min and _max floats on the material; for these the value
							// itself stays 0.
							if (property.Parent != null && property.SelfName.IndexOf ("Open_") == 0) {
								isOpen = cMat.GetInt (property.SelfName) == 1;
								fMin = cMat.GetFloat(property.SelfName + "_min");
								fMax = cMat.GetFloat(property.SelfName + "_max");
							}
							else if (property.ValueType == ShaderPropertyValueType.Int) {
								value = cMat.GetInt (property.SelfName);
							} 
							else if (property.ValueType == ShaderPropertyValueType.Float) {
								value = cMat.GetFloat (property.SelfName);
							} 
							else if (property.ValueType == ShaderPropertyValueType.Color) {
								value = cMat.GetColor (property.SelfName);
							}
							else if (property.ValueType == ShaderPropertyValueType.Vector4) {
								value = cMat.GetVector (property.SelfName);
							}
							ShaderPropertyItem propertyItem = this.GetPropertyItem (property.ByName);
							if (propertyItem == null) {
								if (property.Parent != null) {
									ShaderPropertyItem pItem = this.GetPropertyItem (property.Parent.ByName);
									if (pItem != null) {
										// A float child of a Vector4 parent takes its starting
										// value from the parent's default vector through
										// GetValueFromParentVector, not from the value just read.
										if (property.ValueType == ShaderPropertyValueType.Float && pItem.BaseProperty.ValueType == ShaderPropertyValueType.Vector4) {
											value = pItem.GetValueFromParentVector ((Vector4)pItem.DefaultValue, property.ByName);
										}
									}
									propertyItem = new ShaderPropertyItem (property, value);
									propertyItem.Parent = pItem;
								} else {
									propertyItem = new ShaderPropertyItem (property, value);
								}
								// Only items whose Open_ flag read 1 are marked open and given the
								// min and max range; SaveToXml and Reset look at open items only.
								if (isOpen) {
									propertyItem.IsOpen = true;
									propertyItem.FloatMin = fMin;
									propertyItem.FloatMax = fMax;
								}
								this.m_ShaderPropertyList.Add (propertyItem);
							}
							else {
								propertyItem.OpenDefaultValue = value;
								HBLog.Debug("- decorate shader property set: " + property.SelfName + " = " + propertyItem.Value);
								if (!propertyItem.Value.Equals (propertyItem.OpenDefaultValue)) {
									SetProperty (property.ByName, propertyItem.Value);
								}
							}
						}
					}
				}
			}
		}
	}

	// material 관련 데이터 xml 변환 함수
	public void SaveToXml(XmlDocument xmlDoc, XmlElement root)
	{
		// Writes id and tex every time, and ts only when the scale is outside 0.99 to 1.01, so
		// 1.005 is omitted and 1.5 is written as "1.5". Shader properties are written only when
		// open, top-level and changed from OpenDefaultValue, keyed by ByName.
		XmlElement node = xmlDoc.CreateElement("Mat");
		node.SetAttribute("id", this.MaterialId);
		node.SetAttribute("tex", this.texture.TextureId);
		if (m_TilingScale < 0.99f || m_TilingScale > 1.01f) {
			node.SetAttribute ("ts", m_TilingScale.ToString());
		}
		foreach (ShaderPropertyItem item in m_ShaderPropertyList) {
			if (item.IsOpen && item.Parent == null && item.OpenDefaultValue != null && !item.Value.Equals(item.OpenDefaultValue)) {
				if (item.BaseProperty.ValueType == ShaderPropertyValueType.Vector4) {
					// Vector4 values use at most two decimals, e.g. "(0.5, 1, 0, 2)", and
					// LoadFromXml strips the parentheses again.
					node.SetAttribute (item.BaseProperty.ByName, ((Vector4)item.Value).ToString ("0.##"));
				} else {
					node.SetAttribute (item.BaseProperty.ByName, item.Value.ToString ());
				}
			}
		}
		root.AppendChild (node);
	}
	/// <summary>
	/// id, tex and ts set fields directly. Any other attribute name is looked up in
	/// DecorateShaderPropertyTable and ignored if unknown. Values go through the public
	/// SetProperty, so they are kept even before a Material exists.
	/// </summary>
	public void LoadFromXml(XmlElement matNode)
	{
		char[] charSeparators = new char[] {','};
		foreach (XmlAttribute attr in matNode.Attributes) {
			if (attr.Name == "id") {
				this.MaterialId = attr.Value;
			}
			else if (attr.Name == "tex") {
				this.texture.TextureId = attr.Value;
			}
			 else if (attr.Name == "ts") {
				m_TilingScale = float.Parse (attr.Value);
			} else {
				ShaderPropertyBase property = DecorateShaderPropertyTable.GetShaderProperty (attr.Name);
				if (property != null) {
					if (property.ValueType == ShaderPropertyValueType.Int) {
						this.SetProperty (attr.Name, int.Parse (attr.Value));
					} 
					else if (property.ValueType == ShaderPropertyValueType.Float) {
						this.SetProperty (attr.Name, float.Parse (attr.Value));
					} 
					else if (property.ValueType == ShaderPropertyValueType.Color) {
						// A Color saved with ToString reads like "RGBA(1.000, 0.500, 0.000,
						// 1.000)". Dropping the five-character prefix and the closing parenthesis
						// leaves four comma-separated numbers; any other count is skipped.
						string propText = attr.Value.Substring (5, attr.Value.Length - 6);
						string[] colorText = propText.Split (charSeparators);
						if (colorText.Length == 4) {
							Color value = new Color (float.Parse (colorText [0]), float.Parse (colorText [1]), float.Parse (colorText [2]), float.Parse (colorText [3]));
							this.SetProperty (attr.Name, value);
						}
					}
					else if (property.ValueType == ShaderPropertyValueType.Vector4) {
						string propText = attr.Value.Substring (1, attr.Value.Length - 2);
						string[] colorText = propText.Split (charSeparators);
						if (colorText.Length == 4) {
							Vector4 value = new Vector4 (float.Parse (colorText [0]), float.Parse (colorText [1]), float.Parse (colorText [2]), float.Parse (colorText [3]));
							this.SetProperty (attr.Name, value);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Copies the texture fields, instances a new material from the source's material and clones
	/// each shader property item into a freshly cleared list.
	/// </summary>
	public Material Clone(CRMaterial cloneMat)
	{
		m_Texture.Clone (cloneMat.texture);
		m_Material = TextureManager.InstanceMaterial (cloneMat.material);
		m_Id = cloneMat.MaterialId;
		m_AssetFile = cloneMat.MaterialFile;
		m_TilingBaseValue = cloneMat.tilingBaseValue;
		m_TilingScale = cloneMat.tilingScale;

		m_ShaderPropertyList.Clear ();
		List<ShaderPropertyItem> properties = cloneMat.shaderPropertyList;
		for (int i = 0; i < properties.Count; i++) {
			ShaderPropertyItem item = properties [i].Clone ();
			m_ShaderPropertyList.Add (item);
		}

		return m_Material;
	}

	/* Property 관련 메소드
	 */
	public List<ShaderPropertyItem> shaderPropertyList
	{
		get { return m_ShaderPropertyList; }
	}

	/// <summary>
	/// Linear search by ByName; returns the first match, or null.
	/// </summary>
	public ShaderPropertyItem GetPropertyItem(string name)
	{
		ShaderPropertyItem item = null;
		foreach (ShaderPropertyItem v in shaderPropertyList) {
			if (v.BaseProperty.ByName == name) {
				item = v;
				break;
			}
		}
		return item;
	}

	/// <summary>
	/// True only when a "use_tiling" item exists and its value is 1; the cast needs that value to
	/// be boxed as an int.
	/// </summary>
	public bool UseTiling()
	{
		bool isTile = false;
		ShaderPropertyItem item = GetPropertyItem ("use_tiling");
		if (item != null) {
			isTile = (int)item.Value == 1;
		}
		return isTile;
	}

	public void SetTiling(float x, float y)
	{
		SetProperty ("tilingx", x);
		SetProperty ("tilingy", y);
	}

	public ShaderPropertyItem GetPropertyTilingX()
	{
		return GetPropertyItem ("tilingx");
	}

	public ShaderPropertyItem GetPropertyTilingY()
	{
		return GetPropertyItem ("tilingy");
	}

	/// <summary>
	/// Returns the first open item in list order that is metallic, glossiness or a child of smrao,
	/// or null.
	/// </summary>
	public ShaderPropertyItem GetOpenSMRAO()
	{
		ShaderPropertyItem item = null;
		foreach (ShaderPropertyItem v in shaderPropertyList) {
			if (v.IsOpen) {
				if (v.BaseProperty.ByName == "metallic" || v.BaseProperty.ByName == "glossiness") {
					item = v;
					break;
				} else if (v.Parent != null && v.Parent.BaseProperty.ByName == "smrao") {
					item = v;
					break;
				}
			}
		}
		return item;
	}

	/// <summary>
	/// An existing item is updated and written to the material. Otherwise a new item is added,
	/// without touching the material, but only for a top-level property known to the table. Such an
	/// item is applied by InitMaterialProperty when the shader's properties are next read.
	/// </summary>
	public void SetProperty(string name, object value)
	{
		ShaderPropertyItem item = GetPropertyItem (name);
		if (item != null) {
			SetProperty (item, value);
		} else {
			ShaderPropertyBase shaderProperty = DecorateShaderPropertyTable.GetShaderProperty (name);
			if (shaderProperty != null && shaderProperty.Parent == null) {
				ShaderPropertyItem v = new ShaderPropertyItem (shaderProperty, value);
				m_ShaderPropertyList.Add (v);
			}
		}
	}

	/// <summary>
	/// Stores the value, and with isOpenDefault the default too, then writes it by value type only
	/// when a material exists. Only Keyword and Normal shader types reach the material. An Int
	/// Keyword property also turns its keyword on for non-zero and off for 0.
	/// </summary>
	private void SetProperty(ShaderPropertyItem property, object value, bool isOpenDefault = false, bool isChangeValue = true)
	{
		if (property == null) {
			return;
		}
		if (isChangeValue) {
			property.Value = value;
			if (isOpenDefault) {
				property.OpenDefaultValue = value;
			}
		}
		if (IsValid ()) {
			if (property.BaseProperty.ShaderType == ShaderPropertyType.Keyword || property.BaseProperty.ShaderType == ShaderPropertyType.Normal) {
				if (property.BaseProperty.ValueType == ShaderPropertyValueType.Int) {
					SetInt (property.BaseProperty.SelfName, (int)value);
					if (property.BaseProperty.ShaderType == ShaderPropertyType.Keyword) {
						if ((int)value == 0) {
							SetKeyword (property.BaseProperty.SelfName, false);
						} else {
							SetKeyword (property.BaseProperty.SelfName, true);
						}
					}
				} 
				else if (property.BaseProperty.ValueType == ShaderPropertyValueType.Float) {
					// A float child of a Vector4 parent is written as the parent's whole current
					// vector under the parent's shader name.
					if (property.Parent != null && property.Parent.BaseProperty.ValueType == ShaderPropertyValueType.Vector4) {
						SetVector (property.Parent.BaseProperty.SelfName, (Vector4)property.Parent.Value);
					}
					else {
						SetFloat (property.BaseProperty.SelfName, (float)value);
					}
				} 
				else if (property.BaseProperty.ValueType == ShaderPropertyValueType.Color) {
					SetColor (property.BaseProperty.SelfName, (Color)value);
				}
				else if (property.BaseProperty.ValueType == ShaderPropertyValueType.Vector4) {
					SetVector (property.BaseProperty.SelfName, (Vector4)value);
				}
			} 
		}
	}

	/// <summary>
	/// These write straight to m_Material, so it must already be instanced, which the private
	/// SetProperty checks with IsValid.
	/// </summary>
	public void SetInt(string name, int value)
	{
		m_Material.SetInt (name, value);
	}

	public void SetFloat(string name, float value)
	{
		m_Material.SetFloat (name, value);
	}

	public void SetColor(string name, Color value)
	{
		m_Material.SetColor (name, value);
	}
		
	public void SetVector(string name, Vector4 value)
	{
		m_Material.SetVector (name, value);
	}

	public void SetKeyword(string keyword, bool enable)
	{
		if (enable) {
			m_Material.EnableKeyword (keyword);
		} else {
			m_Material.DisableKeyword (keyword);
		}
	}
}
