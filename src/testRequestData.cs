/*
 * A Unity test harness that builds a category menu and item grid from remote data and maps keys to
 * scene actions. Start binds the rotate buttons, creates the WeddingManager singleton, loads
 * common assets and requests texture categories. Clicking a category either opens its children in
 * a second column or fetches its items into a two-column grid. Clicking an item downloads it or
 * loads it into the scene. m_thingList and m_textureList are filled by GetThingData and searched
 * by OnThingItemClick, and the three counters are shared by the xml update coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class testRequestData : MonoBehaviour
{
	/// <summary>
	/// Each of these lists is replaced as a whole by the result of its latest request, not appended
	/// to.
	/// </summary>
	private List<RDThingItem> m_thingList = new List<RDThingItem>();
	private List<RDTextureItem> m_textureList = new List<RDTextureItem>();
	private List<RDHallItem> m_hallList = new List<RDHallItem>();
	private List<RDCaseItem> m_caseList = new List<RDCaseItem>();

	public RectTransform thingListTrans;
	public RectTransform categoryListTrans;
	public RectTransform categoryList2Trans;
	public Transform thingObjectsTrans;
	/// <summary>
	/// Starts false, so the first M press switches to the Hall area and the next one back to Case.
	/// </summary>
	private bool m_isHallMode = false;

	private bool m_isDotweenGo = false;
	/// <summary>
	/// These three counters are reset by ToUpdateAllThingsXml and incremented by ToUpdateThingXml;
	/// they are only read for its final log line.
	/// </summary>
	private int updatedThingsXmlNum = 0;
	private int updatedThingsXmlIgnores = 0;
	private int updatedThingsXmlGroups = 0;

	// Use this for initialization
	void Start () 
	{
		GameObject leftObj = GameObject.Find("Canvas/RTShowThingUI/Left");
		GameObject rightObj = GameObject.Find("Canvas/RTShowThingUI/Right");
		// The handlers are bound only when both buttons are found, so a missing button leaves both
		// unbound.
		if(leftObj && rightObj)
		{
			// The string passed here returns as param2 and is how OnTurnButtonDown tells the
			// direction; the int is not read.
			EventTriggerListener.Get(leftObj, 0, "Left").onDown = OnTurnButtonDown;
			EventTriggerListener.Get(leftObj, 0, "Left").onUp = OnTurnButtonUp;
			EventTriggerListener.Get(rightObj, 0, "Right").onDown = OnTurnButtonDown;
			EventTriggerListener.Get(rightObj, 0, "Right").onUp = OnTurnButtonUp;
		}

		// The singleton must exist before Update dereferences WeddingManager.Instance on any key
		// press.
		WeddingManager.CreateSingleton();

		ShaderPropertyTable.InitShaderProperty();

		StartCoroutine(ThingManager.LoadHaloCommon());

		// The menu starts with texture categories, and "texture" is carried through every later
		// click as the category type.
		StartCoroutine(GetThingCategory("texture"));

	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.M))
		{
			m_isHallMode = !m_isHallMode;
			WeddingManager.Instance.SwitchWorkingArea(m_isHallMode ? WeddingAreaType.Hall : WeddingAreaType.Case);
		}

		if(Input.GetKeyDown(KeyCode.N))
		{
			WeddingManager.Instance.SwitchAreaMode(WeddingManager.Instance.IsEditThingMode);
		}

		if(Input.GetKeyDown(KeyCode.K))
		{
			WeddingManager.Instance.NewThing();
		}

		if(Input.GetKeyDown(KeyCode.L))
		{
			StartCoroutine (GetHallData());
		}

		if(Input.GetKeyDown(KeyCode.O))
		{
			RTShowThing.ToDisplayCase();
		}

		// The Count check keeps ThingList[0] in range; with an empty area the key does nothing.
		if(Input.GetKeyDown(KeyCode.P) && WeddingManager.Instance.WorkingArea.ThingList.Count > 0)
		{
			if(!RTShowThing.IsShow())
			{
				RTShowThing.ToDisplay(WeddingManager.Instance.WorkingArea.ThingList[0].gameOjbect, 
				                      WeddingManager.Instance.HasPrintbox(), WeddingManager.Instance.PrintboxPosition());
			}
			else
			{
				RTShowThing.ToHide();
			}
		}

		if(Input.GetKeyDown(KeyCode.T))
		{
			GameObject anchorObj = GameObject.Find("anchor");
			if(anchorObj)
			{
				HBLog.Debug("anchor: " + anchorObj.transform.childCount);
			}
		}

		if(Input.GetKeyDown(KeyCode.C) && WeddingManager.Instance.WorkingArea.ThingList.Count > 0)
		{
			WeddingManager.Instance.DuplicateThing (WeddingManager.Instance.WorkingArea.ThingList[0]);
		}

		if(Input.GetKeyDown(KeyCode.Y) && WeddingManager.Instance.WorkingArea.ThingList.Count > 0)
		{
			// Y opens a scale undo record on the first thing and U closes it, so the two keys are
			// meant to be pressed in that order.
			UndoManager.Instance.StartAction (WeddingManager.Instance.WorkingArea.ThingList[0], UndoManager.ActionType.Scale);
		}

		if(Input.GetKeyDown(KeyCode.U))
		{
			UndoManager.Instance.EndAction ();
			HBLog.Debug("RC: " + UndoManager.Instance.RecordCount());
		}

		if(Input.GetKeyDown(KeyCode.Z))
		{
			UndoManager.Instance.Undo ();
		}

		if(Input.GetKeyDown(KeyCode.X))
		{
			UndoManager.Instance.Redo ();
		}

		if(Input.GetKeyUp(KeyCode.B))
		{
			GameObject dotweenObj = GameObject.Find("Canvas/DoTween");
			if(dotweenObj)
			{
				m_isDotweenGo = !m_isDotweenGo;
				// Each B release toggles the target x between -300 and -640.
				float xMovePos = m_isDotweenGo ? -300 : -640;
				for(int i = 0; i < dotweenObj.transform.childCount; i ++ )
				{
					Transform child = dotweenObj.transform.GetChild(i);
					// The child index is cast to Ease, so child 0 gets the enum's first value,
					// child 1 the second, and so on.
					child.DOLocalMoveX(xMovePos, 0.5f).SetEase((Ease)i);
				} 
			}
		}
		if(Input.GetKeyUp(KeyCode.Alpha0))
			{
				HBLog.LogLevel = HBLogLevel.Log;
			}
	}

	void OnDestroy()
	{
		// Releases the common bundles whose loading Start began.
		ThingManager.UnloadCommonAssetBundles();
	}
	
	/// <summary>
	/// Clears the grid, requests items for cateId using the type string, rebuilds the grid, and
	/// unloads asset bundles one second later.
	/// </summary>
	private IEnumerator GetThingData(int cateId, string cateType = "thing")
	{
		// The grid is cleared before the request, so old tiles disappear even if the request
		// returns no items.
		ClearThingList();
		
		RequestData requestData = new RequestData();
		// Any type other than "texture" or "raw" falls through to the plain thing request.
		if(cateType == "texture")
		{
			yield return requestData.RequestTexture(cateId);
			m_textureList = requestData.GetTextureList();
			ResetTextureList(m_textureList);
		}
		else
		{
			if(cateType == "raw")
			{
				yield return requestData.RequestRawThing(cateId, 0, string.Empty);
			}
			else
			{
				yield return requestData.RequestThing(cateId, 0, false, string.Empty);
			}
			
			m_thingList = requestData.GetThingList();
			ResetThingList(m_thingList);
		}

		yield return new WaitForSeconds(1.0f);

		ThingManager.UnloadAssetBundles ();
	}

	private void ClearThingList()
	{
		// Children are collected first because destroying by index while reading childCount would
		// skip items as indices shift.
		ArrayList removeList = new ArrayList();
		for(int i = 0; i < thingListTrans.childCount; i ++ )
		{
			removeList.Add(thingListTrans.GetChild(i).gameObject);
		}
		
		// DestroyImmediate empties the container at once, before new tiles are parented into it.
		foreach(GameObject go in removeList)
		{
			DestroyImmediate(go);
		}
	}

	private void ResetThingList(List<RDThingItem> itemList)
	{
		for(int i = 0; i < itemList.Count; i ++ )
		{
			RequestDataItem item = itemList[i];
			CreateThingItem(item, i, 0);
		}
	}

	private void ResetTextureList(List<RDTextureItem> itemList)
	{
		for(int i = 0; i < itemList.Count; i ++ )
		{
			RequestDataItem item = itemList[i];
			CreateThingItem(item, i, 1);
		}
	}

	/// <summary>
	/// bTextrue is 1 for texture tiles and 0 for thing tiles; it is stored in the listener and
	/// returned to OnThingItemClick.
	/// </summary>
	private void CreateThingItem(RequestDataItem item, int idx, int bTextrue = 0)
	{
		GameObject itemObject = Instantiate(Resources.Load("UIPrefabs/ShowImageItem")) as GameObject;
		if(itemObject)
		{
			// The prefab's own ShowImageItem script is removed; the tile's click goes through
			// EventTriggerListener instead.
			Destroy(itemObject.GetComponent<ShowImageItem>());
			itemObject.transform.SetParent(thingListTrans);

			// Tiles fill two columns row by row; for idx 5, the row is 2 and the column is 1,
			// giving position (110, -300).
			int itemHNum = idx / 2;
			int itemWNum = idx - itemHNum * 2;

			RectTransform rt = itemObject.transform.GetComponent<RectTransform>();
			rt.anchoredPosition = new Vector2(itemWNum * 110, -itemHNum * 150);
			rt.sizeDelta = new Vector2(110, 150);
			rt.anchorMin = new Vector2(0, 1);
			rt.anchorMax = new Vector2(0, 1);

			Text nameText = itemObject.transform.Find("TextShow/Name").GetComponent<Text>();
			if(nameText)
			{
				nameText.text = item.name;
			}

			Image coverImage = itemObject.transform.Find("ShowImage/SourceItem").GetComponent<Image>();

			if(coverImage)
			{
				AsyncImageDownload.Instance.SetAsyncImage(item.cover, coverImage);
			}

			// The item id becomes param2, which is the only key OnThingItemClick has for finding
			// the item.
			EventTriggerListener.Get(itemObject, bTextrue, item.id).onClick = OnThingItemClick;
		}
	}

	/// <summary>
	/// Searches the matching list linearly by id and acts on the first match only.
	/// </summary>
	private void OnThingItemClick(GameObject go, int bTextrue, string param2)
	{
		if(!string.IsNullOrEmpty(param2))
		{
			if(bTextrue != 1)
			{
				foreach(RDThingItem item in m_thingList)
				{
					if(item.id == param2)
					{
						// A thing that is not yet downloaded only starts downloading here; a later
						// click loads it once its state is HasDown.
						if(item.downstate == RDThingState.HasDown)
						{
							WeddingManager.Instance.LoadThing(item, false);
						}
						else
						{
							ThingDownload.DownloadThing(item);
						}
						break;
					}
				}
			}
			else
			{
				foreach(RDTextureItem item in m_textureList)
				{
					if(item.id == param2)
					{
						// A texture that is already downloaded gets no action on click.
						if(item.downstate == RDThingState.HasDown)
						{
						}
						else
						{
							ThingDownload.DownloadTexture(item);
						}
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Only the hall at index 1 is handled, so a list with fewer than two halls results in no
	/// switch.
	/// </summary>
	private IEnumerator GetHallData()
	{
		RequestData rd = new RequestData();
		yield return rd.RequestHall();
		m_hallList = rd.GetHallList();

		for(int i = 0; i < m_hallList.Count; i ++ )
		{
			if(i == 1)
			{
				RDHallItem hallItem = m_hallList[i];
				
				yield return new WaitForSeconds(2.0f);
				
				if(hallItem.downstate == RDThingState.NotDown)
				{
					ThingDownload.DownloadHall(hallItem);
					// Progress is polled once per frame until the state leaves Downloading, then
					// the hall is switched in either way.
					while(hallItem.downstate == RDThingState.Downloading)
					{
						ThingDownload.UpdateThing(hallItem);
						HBLog.Debug("downloading : " + (hallItem.downprogress * 100.0f) + " | " + hallItem.name);
						yield return null;
					}
				}
				
				yield return WeddingManager.Instance.SwitchHall(hallItem);
			}
		}
	}

	/// <summary>
	/// Takes the first case only, checks it for updates, starts its download, polls until it stops
	/// Downloading, then loads it.
	/// </summary>
	private IEnumerator GetCaseData()
	{
		RequestData rd = new RequestData();
		yield return rd.RequestCase();
		m_caseList = rd.GetCaseList();
		
		if(m_caseList.Count > 0)
		{
			RDCaseItem caseItem = m_caseList[0];
			
			yield return new WaitForSeconds(2.0f);
			
			yield return ThingDownload.CaseCheckForUpdate(caseItem);
			ThingDownload.DownloadCase(caseItem);
			while(caseItem.downstate == RDThingState.Downloading)
			{
				ThingDownload.UpdateThing(caseItem);
				HBLog.Debug("downloading : " + (caseItem.downprogress * 100.0f) + " | " + caseItem.name);
				yield return null;
			}
			yield return WeddingManager.Instance.LoadCase(caseItem);
		}
	}

	/// <summary>
	/// Waits for all categories to be fetched, then builds the first menu column from the list
	/// matching cateType.
	/// </summary>
	private IEnumerator GetThingCategory(string cateType = "thing")
	{
		yield return ThingCategoryManager.RequestAllCategory();

		List<ThingCategoryItem> categoryList = null;
		if(cateType == "raw")
		{
			categoryList = ThingCategoryManager.GetRawCategoryList();
		}
		else if(cateType == "texture")
			categoryList = ThingCategoryManager.GetTextureCategoryList();
		else
		{
			categoryList = ThingCategoryManager.GetCategoryList();
		}
		
		ResetCategoryList(categoryList, cateType);
	}

	/// <summary>
	/// Rebuilds the first menu column with rows 30 high stacked from the top; row 3 sits at y =
	/// -90.
	/// </summary>
	private void ResetCategoryList(List<ThingCategoryItem> itemList, string cateType)
	{
		ArrayList removeList = new ArrayList();
		for(int i = 0; i < categoryListTrans.childCount; i ++ )
		{
			removeList.Add(categoryListTrans.GetChild(i).gameObject);
		}

		foreach(GameObject go in removeList)
		{
			DestroyImmediate(go);
		}

		for(int i = 0; i < itemList.Count; i ++ )
		{
			ThingCategoryItem item = itemList[i];

			GameObject categoryObject = Instantiate(Resources.Load("UIPrefabs/OneMenuItem")) as GameObject;
			if(categoryObject)
			{
				Destroy(categoryObject.GetComponent<Selectable>());
				Destroy(categoryObject.GetComponent<OneMenuItem>());
				categoryObject.transform.SetParent(categoryListTrans);
				
				RectTransform rt = categoryObject.transform.GetComponent<RectTransform>();
				rt.anchorMin = new Vector2(0, 1);
				rt.anchorMax = new Vector2(0, 1);
				rt.pivot = new Vector2(0, 1);
				rt.sizeDelta = new Vector2(60, 30);
				rt.anchoredPosition = new Vector2(0, -i * 30);
				
				Text nameText = categoryObject.transform.Find("Text").GetComponent<Text>();
				nameText.text = item.Name;
				if(item.Childs.Count > 0)
				{
					// Green marks categories that open a second column instead of loading items.
					nameText.color = Color.green;
				}

				// The category id goes back as param1 and the type string as param2.
				EventTriggerListener.Get(categoryObject, item.Id, cateType).onClick = OnCategoryItemClick;
			}
		}
	}

	/// <summary>
	/// Ids of 0 or below are ignored. A category with children replaces the second column with
	/// them, and a category without children fetches its items.
	/// </summary>
	private void OnCategoryItemClick(GameObject go, int param1, string param2)
	{
		if(param1 > 0)
		{
			ThingCategoryItem item = null;
			if(param2 == "raw")
				item = ThingCategoryManager.GetRawCategoryItem(param1);
			else if(param2 == "texture")
				item = ThingCategoryManager.GetTextureCategoryItem(param1);
			else
				item = ThingCategoryManager.GetCategoryItem(param1);

			if(item != null)
			{
				if(item.Childs.Count > 0)
				{
					ArrayList removeList = new ArrayList();
					for(int i = 0; i < categoryList2Trans.childCount; i ++ )
					{
						removeList.Add(categoryList2Trans.GetChild(i).gameObject);
					}
					
					foreach(GameObject go1 in removeList)
					{
						DestroyImmediate(go1);
					}

					for(int i = 0; i < item.Childs.Count; i ++ )
					{
						ThingCategoryItem item2 = item.Childs[i];
						
						GameObject categoryObject2 = Instantiate(Resources.Load("UIPrefabs/ScendMenuItem")) as GameObject;
						if(categoryObject2)
						{
							Destroy(categoryObject2.GetComponent<Selectable>());
							Destroy(categoryObject2.GetComponent<SecondMenuItem>());
							categoryObject2.transform.SetParent(categoryList2Trans);
							
							RectTransform rt = categoryObject2.transform.GetComponent<RectTransform>();
							rt.anchorMin = new Vector2(0, 1);
							rt.anchorMax = new Vector2(0, 1);
							rt.pivot = new Vector2(0, 1);
							rt.sizeDelta = new Vector2(60, 30);
							rt.anchoredPosition = new Vector2(0, -i * 30);
							
							Text nameText = categoryObject2.transform.Find("Text").GetComponent<Text>();
							nameText.text = item2.Name;
							
							// Child rows reuse this handler, so a child that has its own children
							// replaces the second column again.
							EventTriggerListener.Get(categoryObject2, item2.Id, param2).onClick = OnCategoryItemClick;
						}
					}
				}
				else
				{
					StartCoroutine (GetThingData(param1, param2));
				}
			}
		}
	}

	/// <summary>
	/// Shows the first thing in the Thing area, using the same printbox inputs as the P key.
	/// </summary>
	public void MyTest()
	{
		List<ThingObject> thingList = WeddingManager.Instance.GetArea(WeddingAreaType.Thing).ThingList;
		if(thingList.Count > 0)
		{
			RTShowThing.ToDisplay(thingList[0].gameOjbect,
			                      WeddingManager.Instance.HasPrintbox(),
			                      WeddingManager.Instance.PrintboxPosition());
		}
	}

	public void MyTest2()
	{
		// Flips the current light state on each call.
		WeddingManager.Instance.SwitchLightOff (!WeddingManager.Instance.IsLightOff, false);
	}
	
	private void OnTurnButtonDown(GameObject go, int param1, string param2)
	{
		if(param2 == "Left")
		{
			RTShowThing.TurnStart(true);
		}
		else if(param2 == "Right")
		{
			RTShowThing.TurnStart(false);
		}
	}

	private void OnTurnButtonUp(GameObject go, int param1, string param2)
	{
		// Any button release stops turning, whichever direction was started.
		RTShowThing.TurnStop();
	}

	#region For update cached Things' xml

	/// <summary>
	/// Re-saves every item of one category in sequence, waiting for each item to finish before the
	/// next, then logs the counters.
	/// </summary>
	IEnumerator ToUpdateAllThingsXml(int cateId)
	{
		RequestData requestData = new RequestData();
		yield return requestData.RequestThing(cateId, 0, false, string.Empty);
		m_thingList = requestData.GetThingList();
		updatedThingsXmlNum = 0;
		updatedThingsXmlIgnores = 0;
		updatedThingsXmlGroups = 0;
		foreach(RDThingItem item in m_thingList)
		{
			yield return ToUpdateThingXml (item);
		}
		Debug.Log ("==== thing num: " + m_thingList.Count + " done: " + updatedThingsXmlNum + " ignore: " + updatedThingsXmlIgnores + " group: " + updatedThingsXmlGroups);
	}

	IEnumerator ToUpdateThingXml(RDThingItem item)
	{
		// clear current
		WeddingManager.Instance.NewThing ();

		// Null items and non-simple types are both counted as groups.
		if(item != null && item.type == RDThingType.ThingSimple)
		{
			ThingObject thingObj = null;
			// Polling happens only when DownloadThing returns true; otherwise the item is loaded
			// directly.
			if(ThingDownload.DownloadThing(item))
			{
				while(item.downstate == RDThingState.Downloading)
				{
					ThingDownload.UpdateThing(item);
					yield return null;
				}
			}
			thingObj = WeddingManager.Instance.LoadThing(item, true);
			if(thingObj != null)
			{
				yield return new WaitForSeconds(0.2f);
				// Only data version 120 in simple edit mode is re-saved; version 130 is counted as
				// ignored, and other versions are just logged.
				if(thingObj.DataVersion == 120 && WeddingManager.Instance.IsEditThingSimple)
				{
					yield return new WaitForSeconds(0.3f);

					Debug.Log ("--> to update: " + item.id);
					// The cover is cut from the last "material" through the end of the last
					// ".png". For "x/material/a.png", the start is 2, the end is 12 and the length
					// is 14, which yields "material/a.png". When the start is 0 or -1, the whole
					// cover is kept.
					int startPos = item.cover.LastIndexOf("material");
					int endPos = item.cover.LastIndexOf(".png");
					string cover = startPos > 0 ? item.cover.Substring(startPos, endPos - startPos + 4) : item.cover;
					yield return ThingManager.SaveThingSimple(thingObj, item.name, item.category_id, item.id, cover);

					// The done counter is incremented on every polled frame where the upload still
					// reports uploading and also reports done.
					while(AsyncThingUpload.Instance.IsUploading())
					{
						if(AsyncThingUpload.Instance.IsDone())
						{
							updatedThingsXmlNum ++;
						}

						yield return null;
					}
				}
				else if(thingObj.DataVersion == 130)
				{
					updatedThingsXmlIgnores ++;
				}
				else
				{
					Debug.Log ("!! thing: " + item.id + " | " + thingObj.DataVersion);
				}
			}
		}
		else
		{
			updatedThingsXmlGroups ++;
		}

		// Yields one more frame so each item takes at least one frame before the caller moves on.
		yield return null;
	}

	#endregion
}
