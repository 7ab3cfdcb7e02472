/*
 * Drives a Unity panel for swapping the selected hall model, or restyling the selected model
 * elements, with items fetched page by page. InitData must run first because it caches the child
 * UI objects and hooks the buttons and toggles. ShowReplaceData and LoadReplaceData remember the
 * selection in preModelData or preElement and copy its current material and texture settings into
 * mTDatas. RequestData then fills the thing grid for doors, or switches to the material grid for
 * the other area types. OnRestoreEvent and Hide read that remembered state to undo a swap or
 * re-select the object. Both grids share showItemList, which ClearItem empties and
 * UpdataContentHeight reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RecplaceThingManage : MonoBehaviour
{
	/// <summary>
	/// Chooses whether the material grid lists materials or textures. The toggle handlers set it,
	/// and OnRestoreEvent uses it to pick which snapshot fields to apply again.
	/// </summary>
	public enum LoadDataType
	{
		Material,
		Texture
	}

	/// <summary>
	/// Snapshot of one selected object's material and texture settings, taken in LoadReplaceData so
	/// that OnRestoreEvent can put them back.
	/// </summary>
	public class MTData
	{
		public string Id;

		public string assetFile;

		public string textrue_Id;

		public string textrue_File;

		public Texture texture;

		public bool isUsing;

		public float width;

		public float height;
	}

	public LoadDataType type = LoadDataType.Material;

	private GameObject backObj;

	private Button closeBut;

	private Button restoreBut;

	private bool isInit;

	private RectTransform contentRect;

	private PagingManage pageManage;

	private Scrollbar scrollBar;

	private GridLayoutGroup gridLayout;

	private List<RectTransform> showItemList = new List<RectTransform>();

	private OneReplaceClassify replaceClassify;

	private RectTransform mtContentRect;

	private GameObject materialObj;

	private GameObject showNodeObj;

	private Toggle materialTg;

	private Text materialTgTetx;

	private Toggle textureTg;

	private Text textureTgText;

	private Scrollbar mtscrollBar;

	private Color normalColor;

	/// <summary>
	/// Label color for the active toggle. normalColor is the color it returns to when the toggle
	/// turns off.
	/// </summary>
	private Color heightColor = new Color(0.99607843f, 0.24313726f, 0.38431373f, 1f);

	/// <summary>
	/// This and the next five fields are read from the grid's GridLayoutGroup each time
	/// UpdataContentHeight runs.
	/// </summary>
	private float imageWidth;

	private float imageHeight;

	private float spaceWidth;

	private float spaceHeight;

	private float lefteSpace;

	private float topSpace;

	[HideInInspector]
	public DivideAreaType divideAreaType = DivideAreaType.Door;

	/// <summary>
	/// Entries line up by index with the selection list at the time of capture. For Pillar it holds
	/// one entry. For Door, Wall, SkyBoard and Floor elements it holds one entry per selected item.
	/// Otherwise it stays empty.
	/// </summary>
	public List<MTData> mTDatas = new List<MTData>();

	/// <summary>
	/// Model that was selected when the panel opened. Restore and Hide compare it with the current
	/// selection to tell whether a replacement has happened since.
	/// </summary>
	private ModelDataManage preModelData;

	private ModelElement preElement;

	public ModelDataManage PreModeData
	{
		get
		{
			return preModelData;
		}
	}

	public ModelElement PreElement
	{
		get
		{
			return preElement;
		}
	}

	/// <summary>
	/// Runs its body only once, guarded by isInit. Every lookup uses a fixed child path, so
	/// renaming the hierarchy means changing these strings.
	/// </summary>
	public void InitData()
	{
		if (!isInit)
		{
			isInit = true;
			backObj = base.transform.Find("ModeReplace").gameObject;
			closeBut = base.transform.Find("ModeReplace/Topical/Button").GetComponent<Button>();
			closeBut.onClick.AddListener(Hide);
			restoreBut = base.transform.Find("ModeReplace/TipTop/Restore").GetComponent<Button>();
			restoreBut.onClick.AddListener(OnRestoreEvent);
			showNodeObj = base.transform.Find("ModeReplace/Bottom/ShowNode").gameObject;
			contentRect = showNodeObj.transform.Find("Viewport/Content").GetComponent<RectTransform>();
			scrollBar = showNodeObj.transform.Find("Scrollbar Vertical").GetComponent<Scrollbar>();
			materialObj = base.transform.Find("ModeReplace/Bottom/Material").gameObject;
			mtContentRect = materialObj.transform.Find("Viewport/Content").GetComponent<RectTransform>();
			materialTg = materialObj.transform.Find("ToggGroup/Material").GetComponent<Toggle>();
			materialTg.onValueChanged.AddListener(OnMaterialChange);
			materialTgTetx = materialTg.transform.Find("Label").GetComponent<Text>();
			textureTg = materialObj.transform.Find("ToggGroup/Texture").GetComponent<Toggle>();
			textureTg.onValueChanged.AddListener(OnTextureChange);
			textureTgText = textureTg.transform.Find("Label").GetComponent<Text>();
			// Taken from the texture label before either toggle has tinted a label, so it holds
			// the label's starting color.
			normalColor = textureTgText.color;
			mtscrollBar = materialObj.transform.Find("Scrollbar Vertical").GetComponent<Scrollbar>();
			replaceClassify = materialObj.transform.Find("OneClassify").GetComponent<OneReplaceClassify>();
			replaceClassify.InitData();
			// The panel starts on the thing grid, with the material grid and the paging bar
			// hidden.
			showNodeObj.SetActive(true);
			materialObj.SetActive(false);
			pageManage = base.transform.Find("ModeReplace/Bottom/BottomPanel").GetComponent<PagingManage>();
			pageManage.InitData();
			pageManage.HidePagingPanle();
			preModelData = null;
			preElement = null;
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Removes the four listeners that InitData added.
	/// </summary>
	private void OnDestroy()
	{
		closeBut.onClick.RemoveListener(Hide);
		restoreBut.onClick.RemoveListener(OnRestoreEvent);
		materialTg.onValueChanged.RemoveListener(OnMaterialChange);
		textureTg.onValueChanged.RemoveListener(OnTextureChange);
	}

	public int GetClassifyId()
	{
		// Category id of the static currently selected OneReplaceItem, or 0 when none is selected.
		int result = ((OneReplaceItem.currSelectItem != null) ? OneReplaceItem.currSelectItem.thingCategoryItem.Id : 0);
		return result;
	}

	/// <summary>
	/// Closes the panel and settles the selection. For model data, if the first selected object
	/// differs from preModelData, a replacement happened: the remembered model leaves the hall
	/// registry and the new object becomes active. Otherwise the remembered model is selected
	/// again. preModelData or preElement is cleared at the end so the next opening starts fresh. A
	/// null remembered value returns early, leaving nothing else to do.
	/// </summary>
	public void Hide()
	{
		backObj.SetActive(false);
		if (SelectModelElement.selectType == SelectType.ModeData)
		{
			if (preModelData == null)
			{
				return;
			}
			if (SelectModelElement.GetCurrSelectList().Count > 0)
			{
				if (preModelData != SelectModelElement.GetCurrSelectList()[0].GetComponent<ModelDataManage>())
				{
					HotelGeneraterManage.instance.hallModelManage.RemoveItem(preModelData);
					SelectModelElement.ActiveSelectObjectState(SelectModelElement.GetCurrSelectList()[0]);
				}
				else
				{
					SelectModelElement.ActiveSelectObjectState(preModelData.transform);
				}
			}
			else
			{
				SelectModelElement.ActiveSelectObjectState(preModelData.transform);
			}
			preModelData = null;
		}
		else if (SelectModelElement.selectType == SelectType.ModeElement)
		{
			if (preElement == null)
			{
				return;
			}
			if (SelectModelElement.GetCurrSelectList().Count > 0)
			{
			}
			preElement = null;
		}
	}

	/// <summary>
	/// Undoes changes made since the panel opened, using preModelData or preElement and the mTDatas
	/// snapshot. It returns without action when nothing was remembered or nothing is selected.
	/// </summary>
	public void OnRestoreEvent()
	{
		if (SelectModelElement.selectType == SelectType.ModeData)
		{
			if (!(preModelData != null) || SelectModelElement.GetCurrSelectList().Count <= 0)
			{
				return;
			}
			ModelDataManage component = SelectModelElement.GetCurrSelectList()[0].GetComponent<ModelDataManage>();
			// A different object is selected, so the replacement is undone. The new object is
			// unregistered and destroyed, and the remembered one is shown, given back to its
			// anchor, selected and registered again. Pillars are excluded from this path.
			if (component != preModelData)
			{
				if (component.divideType == DivideAreaType.Pillar)
				{
					return;
				}
				HotelGeneraterManage.instance.hallModelManage.RemoveItem(SelectModelElement.GetCurrSelectList()[0].GetComponent<ModelDataManage>());
				Object.Destroy(SelectModelElement.GetCurrSelectList()[0].gameObject);
				SelectModelElement.GetCurrSelectList().Clear();
				preModelData.gameObject.SetActive(true);
				preModelData.cRThing.thing3d = preModelData.GetComponent<ThingObject>();
				SelectModelElement.ActiveSelectObjectState(preModelData.transform);
				HotelGeneraterManage.instance.hallModelManage.AddModelItem(preModelData);
			}
			else if (component.divideType == DivideAreaType.Pillar)
			{
				if (mTDatas.Count == 1)
				{
					// Reads the remembered model through the shared FindUIObject reference rather
					// than the local field.
					ModelDataManage preModeData = FindUIObject.recplaceThingManage.PreModeData;
					if (preModeData)
					{
						if (type == LoadDataType.Material)
						{
							preModeData.cRThing.GetDecorate().baseMaterial.SetMaterial(mTDatas[0].Id, mTDatas[0].assetFile);
							preModeData.UpdataChildMaterial();
						}
						else if (type == LoadDataType.Texture)
						{
							// With a texture id, the texture is set from its id and file. Without
							// one, the captured mainTexture object is passed as well.
							if (!string.IsNullOrEmpty(mTDatas[0].textrue_Id))
							{
								preModeData.cRThing.GetDecorate().baseMaterial.SetTexture(mTDatas[0].textrue_Id, mTDatas[0].textrue_File, mTDatas[0].isUsing, mTDatas[0].width, mTDatas[0].height);
							}
							else
							{
								preModeData.cRThing.GetDecorate().baseMaterial.SetTexture(mTDatas[0].textrue_Id, mTDatas[0].textrue_File, mTDatas[0].isUsing, mTDatas[0].width, mTDatas[0].height, mTDatas[0].texture);
							}
							preModeData.UpdataChildMaterial();
						}
					}
				}
				else
				{
					Debug.Log("____OnRestoreEvent__Pillar is more than one");
				}
			}
		}
		else
		{
			if (SelectModelElement.selectType != SelectType.ModeElement || !(preElement != null) || SelectModelElement.GetCurrSelectList().Count <= 0)
			{
				return;
			}
			// Restore needs the selection count to match the snapshot count, so that mTDatas[i]
			// pairs with selected item i. For example, with three walls captured and three still
			// selected, each gets its own entry back. With two now selected, the method only logs.
			// Items without a ModelElement are skipped but still use up their index.
			if (mTDatas.Count == SelectModelElement.GetCurrSelectList().Count)
			{
				for (int i = 0; i < SelectModelElement.GetCurrSelectList().Count; i++)
				{
					ModelElement element = SelectModelElement.GetCurrSelectList()[i].GetComponent<ModelElement>();
					if (!element)
					{
						continue;
					}
					if (type == LoadDataType.Material)
					{
						element.decoMaterial.SetMaterial(mTDatas[i].Id, mTDatas[i].assetFile);
						element.UpdataMaterial();
						// The parent model refreshes its children so they show the element's new
						// material.
						ModelDataManage parentModel = element.transform.parent.GetComponent<ModelDataManage>();
						if (parentModel)
						{
							parentModel.UpdataChildMaterial();
						}
					}
					else
					{
						if (type != LoadDataType.Texture)
						{
							continue;
						}
						if (!string.IsNullOrEmpty(mTDatas[i].textrue_Id))
						{
							element.decoMaterial.SetTexture(mTDatas[i].textrue_Id, mTDatas[i].textrue_File, mTDatas[i].isUsing, mTDatas[i].width, mTDatas[i].height);
						}
						else
						{
							element.decoMaterial.SetTexture(mTDatas[i].textrue_Id, mTDatas[i].textrue_File, mTDatas[i].isUsing, mTDatas[i].width, mTDatas[i].height, mTDatas[i].texture);
						}
						element.UpdataMaterial();
						ModelDataManage parentModel = element.transform.parent.GetComponent<ModelDataManage>();
						if (parentModel)
						{
							parentModel.UpdataChildMaterial();
						}
					}
				}
			}
			else
			{
				Debug.Log("____OnRestoreEvent__multipselect cout don't quale pre");
			}
		}
	}

	/// <summary>
	/// Takes the category from the first selected ThingObject. A door with no category falls back
	/// to 80. The request always starts at page 1.
	/// </summary>
	public void ShowReplaceData(DivideAreaType type)
	{
		divideAreaType = type;
		int id = 0;
		if (SelectModelElement.GetCurrSelectList().Count > 0)
		{
			ThingObject component = SelectModelElement.GetCurrSelectList()[0].GetComponent<ThingObject>();
			if (component != null)
			{
				id = component.CategoryId;
			}
		}
		if (id == 0 && type == DivideAreaType.Door)
		{
			id = 80;
		}
		LoadReplaceData(id, 1, type);
	}

	/// <summary>
	/// Does nothing without a selection. Otherwise it opens the panel, replaces the snapshot,
	/// records the first selected model or element, and starts the fetch coroutine.
	/// </summary>
	public void LoadReplaceData(int id, int pagNum, DivideAreaType type)
	{
		if (SelectModelElement.GetCurrSelectList().Count <= 0)
		{
			return;
		}
		backObj.SetActive(true);
		mTDatas.Clear();
		if (SelectModelElement.selectType == SelectType.ModeData)
		{
			preModelData = SelectModelElement.GetCurrSelectList()[0].GetComponent<ModelDataManage>();
			if (type == DivideAreaType.Pillar)
			{
				MTData item = new MTData
				{
					Id = preModelData.cRThing.GetDecorate().baseMaterial.MaterialId,
					assetFile = preModelData.cRThing.GetDecorate().baseMaterial.MaterialFile,
					textrue_Id = preModelData.cRThing.GetDecorate().baseMaterial.texture.TextureId,
					textrue_File = preModelData.cRThing.GetDecorate().baseMaterial.texture.TextureFile,
					texture = preModelData.cRThing.GetDecorate().baseMaterial.material.mainTexture,
					isUsing = preModelData.cRThing.GetDecorate().baseMaterial.texture.UseTiling,
					width = preModelData.cRThing.GetDecorate().baseMaterial.texture.Width,
					height = preModelData.cRThing.GetDecorate().baseMaterial.texture.Height
				};
				mTDatas.Add(item);
			}
		}
		else if (SelectModelElement.selectType == SelectType.ModeElement)
		{
			preElement = SelectModelElement.GetCurrSelectList()[0].GetComponent<ModelElement>();
			if (type == DivideAreaType.Door || type == DivideAreaType.Wall || type == DivideAreaType.SkyBoard || type == DivideAreaType.Floor)
			{
				for (int i = 0; i < SelectModelElement.GetCurrSelectList().Count; i++)
				{
					// Each selected entry is read as a ModelElement, with no null check.
					ModelElement component = SelectModelElement.GetCurrSelectList()[i].GetComponent<ModelElement>();
					MTData item = new MTData
					{
						Id = component.decoMaterial.MaterialId,
						assetFile = component.decoMaterial.MaterialFile,
						textrue_Id = component.decoMaterial.texture.TextureId,
						textrue_File = component.decoMaterial.texture.TextureFile,
						texture = component.decoMaterial.material.mainTexture,
						isUsing = component.decoMaterial.texture.UseTiling,
						width = component.decoMaterial.texture.Width,
						height = component.decoMaterial.texture.Height
					};
					mTDatas.Add(item);
				}
			}
		}
		StartCoroutine(RequestData(id, pagNum, type));
	}

	/// <summary>
	/// Door lists things: it clears the thing grid, waits for one page, builds its items, and sizes
	/// the content. The other area types switch to the material grid and turn on its material
	/// toggle. If that toggle was off, turning it on fires OnMaterialChange, which starts its own
	/// category load. Categories also load here when the material grid has no children.
	/// </summary>
	public IEnumerator RequestData(int id, int pagNum, DivideAreaType type)
	{
		switch (type)
		{
		case DivideAreaType.Door:
		{
			FindUIObject.loadingWait.ShowLoadingPanel(true);
			ClearItem(contentRect);
			showNodeObj.SetActive(true);
			materialObj.SetActive(false);
			RequestData data = new RequestData();
			yield return data.RequestThing(id, pagNum);
			LoadTextureUIData(data.GetThingList(), showItemList, type);
			// The paging bar is rebuilt only for the first page, using the total page count the
			// request returns.
			if (pagNum == 1)
			{
				pageManage.ShowPagingPanle(data.GetThingPages(), pagNum, PagingType.HallDoor);
			}
			if (showItemList.Count > 0)
			{
				UpdataContentHeight(contentRect);
			}
			FindUIObject.loadingWait.HideLoadingPanel();
			break;
		}
		case DivideAreaType.Wall:
		case DivideAreaType.SkyBoard:
		case DivideAreaType.Floor:
		case DivideAreaType.Pillar:
			showNodeObj.SetActive(false);
			materialObj.SetActive(true);
			materialTg.isOn = true;
			if (mtContentRect.childCount == 0)
			{
				yield return replaceClassify.LoadMenuCategoryData(this);
			}
			break;
		}
	}

	/// <summary>
	/// The three overloads differ only in item type and target grid. Things go under contentRect,
	/// while materials and textures go under mtContentRect. Every item is added to showItemList,
	/// which sets the content height.
	/// </summary>
	private void LoadTextureUIData(List<RDThingItem> thingItems, List<RectTransform> rectList, DivideAreaType type)
	{
		for (int i = 0; i < thingItems.Count; i++)
		{
			GameObject gameObject = Object.Instantiate(Resources.Load<GameObject>("CodeModel/Prefabes/ReplaceThingItem"));
			if (!gameObject)
			{
				continue;
			}
			gameObject.transform.SetParent(contentRect);
			RectTransform component = gameObject.GetComponent<RectTransform>();
			// SetParent keeps the world position by default, so the local transform is reset to
			// sit cleanly in the layout group.
			component.localRotation = Quaternion.identity;
			component.localScale = Vector3.one;
			component.localPosition = Vector3.zero;
			ShowRecplaceItem replaceItem = gameObject.GetComponent<ShowRecplaceItem>();
			if (replaceItem != null)
			{
				replaceItem.requestData = thingItems[i];
				replaceItem.InitData();
				// Set after InitData, so InitData runs before the item knows its area type.
				replaceItem.type = type;
				Image showImge = replaceItem.GetShowImge();
				if (showImge)
				{
					// The cover image loads asynchronously and may appear after the item is
					// already shown.
					AsyncImageDownload.Instance.SetAsyncImage(thingItems[i].cover, showImge);
				}
				replaceItem.SetShowInfo(thingItems[i].name);
			}
			RectTransform itemRect = gameObject.GetComponent<RectTransform>();
			showItemList.Add(itemRect);
		}
		// Resets the scrollbar value to 1 for each new page.
		scrollBar.value = 1f;
	}

	private void LoadTextureUIData(List<RDMaterialItem> thingItems, List<RectTransform> rectList, DivideAreaType type)
	{
		for (int i = 0; i < thingItems.Count; i++)
		{
			GameObject gameObject = Object.Instantiate(Resources.Load<GameObject>("CodeModel/Prefabes/ReplaceThingItem"));
			if (!gameObject)
			{
				continue;
			}
			gameObject.transform.SetParent(mtContentRect);
			RectTransform component = gameObject.GetComponent<RectTransform>();
			component.localRotation = Quaternion.identity;
			component.localScale = Vector3.one;
			component.localPosition = Vector3.zero;
			ShowRecplaceItem replaceItem = gameObject.GetComponent<ShowRecplaceItem>();
			if (replaceItem != null)
			{
				replaceItem.requestData = thingItems[i];
				replaceItem.InitData();
				replaceItem.type = type;
				Image showImge = replaceItem.GetShowImge();
				if (showImge)
				{
					AsyncImageDownload.Instance.SetAsyncImage(thingItems[i].cover, showImge);
				}
				replaceItem.SetShowInfo(thingItems[i].name);
			}
			RectTransform itemRect = gameObject.GetComponent<RectTransform>();
			showItemList.Add(itemRect);
		}
		mtscrollBar.value = 1f;
	}

	private void LoadTextureUIData(List<RDTextureItem> thingItems, List<RectTransform> rectList, DivideAreaType type)
	{
		for (int i = 0; i < thingItems.Count; i++)
		{
			GameObject gameObject = Object.Instantiate(Resources.Load<GameObject>("CodeModel/Prefabes/ReplaceThingItem"));
			if (!gameObject)
			{
				continue;
			}
			gameObject.transform.SetParent(mtContentRect);
			RectTransform component = gameObject.GetComponent<RectTransform>();
			component.localRotation = Quaternion.identity;
			component.localScale = Vector3.one;
			component.localPosition = Vector3.zero;
			ShowRecplaceItem replaceItem = gameObject.GetComponent<ShowRecplaceItem>();
			if (replaceItem != null)
			{
				replaceItem.requestData = thingItems[i];
				replaceItem.InitData();
				replaceItem.type = type;
				Image showImge = replaceItem.GetShowImge();
				if (showImge)
				{
					AsyncImageDownload.Instance.SetAsyncImage(thingItems[i].cover, showImge);
				}
				replaceItem.SetShowInfo(thingItems[i].name);
			}
			RectTransform itemRect = gameObject.GetComponent<RectTransform>();
			showItemList.Add(itemRect);
		}
		mtscrollBar.value = 1f;
	}

	/// <summary>
	/// Material-grid counterpart of the door fetch. It clears mtContentRect, loads one page of
	/// materials or textures depending on loadData, and shows paging for the first page with the
	/// HallPillar paging type.
	/// </summary>
	public IEnumerator RequestMaterialTexture(int id, int pagNum, LoadDataType loadData, DivideAreaType type)
	{
		FindUIObject.loadingWait.ShowLoadingPanel(true);
		ClearItem(mtContentRect);
		if (loadData == LoadDataType.Material)
		{
			RequestData data = new RequestData();
			yield return data.RequestMaterial(id, pagNum);
			LoadTextureUIData(data.GetMaterialList(), showItemList, type);
			if (pagNum == 1)
			{
				pageManage.ShowPagingPanle(data.GetMaterialPages(), pagNum, PagingType.HallPillar);
			}
		}
		else if (loadData == LoadDataType.Texture)
		{
			RequestData data = new RequestData();
			yield return data.RequestTexture(id, pagNum);
			LoadTextureUIData(data.GetTextureList(), showItemList, type);
			if (pagNum == 1)
			{
				pageManage.ShowPagingPanle(data.GetTexturePages(), pagNum, PagingType.HallPillar);
			}
		}
		if (showItemList.Count > 0)
		{
			UpdataContentHeight(mtContentRect);
		}
		FindUIObject.loadingWait.HideLoadingPanel();
	}

	public void OnMaterialChange(bool value)
	{
		if (value)
		{
			// type is set before the category load starts, so that load sees the new mode.
			type = LoadDataType.Material;
			materialTgTetx.color = heightColor;
			StartCoroutine(replaceClassify.LoadMenuCategoryData(this));
		}
		else
		{
			materialTgTetx.color = normalColor;
		}
	}

	public void OnTextureChange(bool value)
	{
		if (value)
		{
			type = LoadDataType.Texture;
			textureTgText.color = heightColor;
			StartCoroutine(replaceClassify.LoadMenuCategoryData(this));
		}
		else
		{
			textureTgText.color = normalColor;
		}
	}

	/// <summary>
	/// Empties the shared showItemList whichever grid is passed, then destroys each child from the
	/// last index down. Object destruction completes after the current frame, so childCount still
	/// counts these children until then.
	/// </summary>
	private void ClearItem(RectTransform contentRect)
	{
		showItemList.Clear();
		for (int i = contentRect.childCount - 1; i >= 0; i--)
		{
			Object.DestroyObject(contentRect.GetChild(i).gameObject);
		}
	}

	private void UpdataContentHeight(RectTransform contentRect)
	{
		// Skips resizing when no items were built, so an empty page keeps the previous height.
		if (showItemList.Count <= 0)
		{
			return;
		}
		gridLayout = contentRect.GetComponent<GridLayoutGroup>();
		imageWidth = gridLayout.cellSize.x;
		imageHeight = gridLayout.cellSize.y;
		spaceWidth = gridLayout.spacing.x;
		spaceHeight = gridLayout.spacing.y;
		lefteSpace = gridLayout.padding.left;
		topSpace = gridLayout.padding.top;
		// Prevents division by zero when the cell width plus spacing is zero.
		if (imageWidth + spaceWidth > 0f)
		{
			// Counts how many cells fit across the grid. For example, a width of 800, left padding
			// of 10, cell width of 180 and spacing of 20 give (800 - 10 + 20) / 200 = 4.05,
			// truncated to 4 columns.
			int columnCount = (int)((contentRect.rect.width - lefteSpace + spaceWidth) / (imageWidth + spaceWidth));
			if (columnCount <= 0)
			{
				columnCount = 1;
			}
			// Ceiling division. With 9 items and 4 columns: (9 - 1) / 4 + 1 = 3 rows.
			int rowCount = (showItemList.Count - 1) / columnCount + 1;
			// Spacing is counted after every row and top padding is added, but bottom padding is
			// not. For example, a cell height of 200 with spacing of 20 over 3 rows, plus top
			// padding of 10, gives 670. Only the height changes; the width is kept.
			float y = (imageHeight + spaceHeight) * rowCount + topSpace;
			contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, y);
		}
	}
}
