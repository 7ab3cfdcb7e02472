/*
 * Builds and manages one wedding scene made of a fixed set of child areas, such as hall, stage
 * groups, table groups, truss lights, hall decorations and a recycle bin, all parented under this
 * case's GameObject. InitCase creates the areas; after that, the anchor setters place them from a
 * scene node or from a 2D hall layout, and SwitchWorkingArea and SwitchCaseSeries choose what is
 * visible and edited. SaveToXml, LoadFromXml and the decorate pair write and rebuild the things in
 * the areas, with the loaders running as coroutines that report progress through LoadedProgress.
 * SetMovePathWithAnchor derives a camera tour from the placed anchors. Static helpers use the
 * shared recycle area to move deleted things aside and to restore them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using FenvoVan;
using UnityEngine;

public class WeddingAreaCase : WeddingArea
{
	public WeddingAreaCase()
	{
	}

	/// <summary>
	/// Shared by every instance; it is set by the most recent InitCase call and stays null until
	/// one runs.
	/// </summary>
	public static WeddingArea recycleArea
	{
		get
		{
			return WeddingAreaCase.m_RecycleArea;
		}
	}

	public List<WeddingArea> AreaList
	{
		get
		{
			return this.m_AreaList;
		}
	}

	public WeddingSeriesType currentSeries
	{
		get
		{
			return this.m_CurrentSeries;
		}
	}

	public bool hallMatchMode
	{
		get
		{
			return this.m_IsHallMatchMode;
		}
		set
		{
			this.m_IsHallMatchMode = value;
		}
	}

	public bool notShowDecorate
	{
		get
		{
			return this.m_NotShowDecorate;
		}
		set
		{
			this.m_NotShowDecorate = value;
		}
	}

	public List<string> AllThingIds
	{
		get
		{
			return this.m_AllThingIds;
		}
	}

	public bool IsLoadDone
	{
		get
		{
			return this.m_IsLoadDone;
		}
	}

	/// <summary>
	/// Returns 1 when no load is running; otherwise loaded over total, e.g. 25 of 100 gives 0.25,
	/// and 0 when the total is unknown or zero.
	/// </summary>
	public float LoadedProgress()
	{
		float result = 1f;
		if (!this.m_IsLoadDone)
		{
			result = ((this.m_LoadTotalCount <= 0) ? 0f : ((float)this.m_loadedCount / this.m_LoadTotalCount));
		}
		return result;
	}

	/// <summary>
	/// Resolves the selected top-level area one level down: a table group or a stage group yields
	/// its own working child. Needs InitCase first, because the list is empty before it.
	/// </summary>
	public WeddingArea WorkingArea
	{
		get
		{
			WeddingArea result = this.m_AreaList[this.m_WorkingAreaIdx];
			result = this.ChildWorkingArea(result, true);
			return result;
		}
	}

	/// <summary>
	/// Creates the 13 areas in a fixed order that also sets their index order and the element order
	/// in SaveToXml. Each call appends, so a second call would add a second set, and the lookups by
	/// type would still return the first match.
	/// </summary>
	public void InitCase(string name, string aliasName, bool matchMode = false)
	{
		this.m_IsHallMatchMode = matchMode;
		this.InitArea(name, aliasName, WeddingAreaType.Case, false, 0);
		this.m_AreaList.Add(this.CreateWeddingArea(WeddingAreaType.Hall, "hall", "宴会厅", false));
		this.m_AreaList.Add(this.CreateWeddingAreaStage(WeddingAreaType.Stage, "stagearea", "舞台"));
		this.m_AreaList.Add(this.CreateWeddingAreaStage(WeddingAreaType.Ceiling, "ceiling", "W吊顶"));
		this.m_AreaList.Add(this.CreateWeddingAreaStage(WeddingAreaType.TCeiling, "tceiling", "T吊顶"));
		this.m_AreaList.Add(this.CreateWeddingArea(WeddingAreaType.TStage, "tstage", "T台", true));
		this.m_AreaList.Add(this.CreateWeddingAreaStage(WeddingAreaType.Welcome, "welcomearea", "迎宾区"));
		this.m_AreaList.Add(this.CreateWeddingAreaStage(WeddingAreaType.Sign, "signarea", "签到区"));
		this.m_AreaList.Add(this.CreateWeddingAreaStage(WeddingAreaType.Food, "foodarea", "甜品区"));
		this.m_AreaList.Add(this.CreateWeddingAreaTable(WeddingAreaType.MainTable, "maintable", "主桌"));
		this.m_AreaList.Add(this.CreateWeddingAreaTable(WeddingAreaType.GuestTable, "guesttable", "客桌"));
		this.m_AreaList.Add(this.CreateWeddingAreaTruss(WeddingAreaType.TrussLight, "trusslight", "桁架灯"));
		this.m_AreaList.Add(this.CreateWeddingArea(WeddingAreaType.Decorate, "decorate", "厅物件", true));
		this.m_AreaList.Add(this.CreateWeddingArea(WeddingAreaType.Recycle, "recycle", "回收站", false));
		// The recycle area is stored statically so the static remove and restore helpers can reach
		// it without an instance.
		WeddingAreaCase.m_RecycleArea = this.GetArea(WeddingAreaType.Recycle, false);
		WeddingArea area = this.GetArea(WeddingAreaType.Decorate, false);
		CloseRegionManager.Instance.hallLayout.decorateArea = area;
	}

	/// <summary>
	/// Each Create helper makes a new GameObject named after the area, adds the matching component,
	/// sets this case as its parent thing and parents its transform under the case.
	/// </summary>
	private WeddingArea CreateWeddingArea(WeddingAreaType type, string name, string aliasName, bool canPlaceThing)
	{
		GameObject gameObject = new GameObject(name);
		WeddingArea weddingArea = gameObject.AddComponent<WeddingArea>();
		weddingArea.InitArea(name, aliasName, type, canPlaceThing, 0);
		weddingArea.ParentThing = this;
		weddingArea.gameOjbect.transform.parent = base.gameOjbect.transform;
		return weddingArea;
	}

	private WeddingAreaTableGroup CreateWeddingAreaTable(WeddingAreaType type, string name, string aliasName)
	{
		GameObject gameObject = new GameObject(name);
		WeddingAreaTableGroup weddingAreaTableGroup = gameObject.AddComponent<WeddingAreaTableGroup>();
		weddingAreaTableGroup.InitTableGroup(name, aliasName, type);
		weddingAreaTableGroup.ParentThing = this;
		weddingAreaTableGroup.gameOjbect.transform.parent = base.gameOjbect.transform;
		return weddingAreaTableGroup;
	}

	private WeddingAreaStageGroup CreateWeddingAreaStage(WeddingAreaType type, string name, string aliasName)
	{
		GameObject gameObject = new GameObject(name);
		WeddingAreaStageGroup weddingAreaStageGroup = gameObject.AddComponent<WeddingAreaStageGroup>();
		weddingAreaStageGroup.InitStageGroup(name, aliasName, type);
		weddingAreaStageGroup.ParentThing = this;
		weddingAreaStageGroup.gameOjbect.transform.parent = base.gameOjbect.transform;
		return weddingAreaStageGroup;
	}

	private WeddingAreaTrussGroup CreateWeddingAreaTruss(WeddingAreaType type, string name, string aliasName)
	{
		GameObject gameObject = new GameObject(name);
		WeddingAreaTrussGroup weddingAreaTrussGroup = gameObject.AddComponent<WeddingAreaTrussGroup>();
		// The truss group is set up with the generic InitArea and is allowed to hold things,
		// unlike the hall and the recycle area.
		weddingAreaTrussGroup.InitArea(name, aliasName, type, true, 0);
		weddingAreaTrussGroup.ParentThing = this;
		weddingAreaTrussGroup.gameOjbect.transform.parent = base.gameOjbect.transform;
		return weddingAreaTrussGroup;
	}

	/// <summary>
	/// Resets both display flags and clears every area, including the decoration and recycle areas.
	/// </summary>
	public override void ClearThings(bool removeNode = true)
	{
		this.m_IsHallMatchMode = false;
		this.m_NotShowDecorate = false;
		for (int i = 0; i < this.m_AreaList.Count; i++)
		{
			this.m_AreaList[i].ClearThings(removeNode);
		}
	}

	/// <summary>
	/// Clears everything except the decoration area, so hall decorations survive loading a
	/// different case.
	/// </summary>
	public void UnloadCaseThings()
	{
		this.m_IsHallMatchMode = false;
		for (int i = 0; i < this.m_AreaList.Count; i++)
		{
			if (this.m_AreaList[i].AreaType != WeddingAreaType.Decorate)
			{
				this.m_AreaList[i].ClearThings(false);
			}
		}
	}

	public void UnloadDecorateThings()
	{
		this.m_IsHallMatchMode = false;
		this.m_NotShowDecorate = false;
		WeddingArea area = this.GetArea(WeddingAreaType.Decorate, false);
		if (area)
		{
			area.ClearThings(false);
		}
	}

	/// <summary>
	/// The recycle area is never counted; forCase also leaves out the decoration area, so the count
	/// covers only case content.
	/// </summary>
	public int GetThingNums(bool forCase = true)
	{
		int count = 0;
		foreach (WeddingArea weddingArea in this.m_AreaList)
		{
			if (weddingArea.AreaType != WeddingAreaType.Recycle)
			{
				if (!forCase || weddingArea.AreaType != WeddingAreaType.Decorate)
				{
					count += weddingArea.GetThingCount();
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Names that start with a stage-group prefix are matched against that group's children, so an
	/// XML element name selects one series child. Any other name is matched against the top-level
	/// areas. Comparisons ignore case, and null is returned when nothing matches.
	/// </summary>
	private WeddingArea GetAreaByName(string areaName)
	{
		WeddingArea weddingArea = null;
		if (areaName.IndexOf("stagearea") == 0 || areaName.IndexOf("ceiling") == 0 || areaName.IndexOf("tceiling") == 0 || areaName.IndexOf("welcomearea") == 0 || areaName.IndexOf("signarea") == 0 || areaName.IndexOf("foodarea") == 0)
		{
			WeddingAreaStageGroup weddingAreaStageGroup = null;
			// The "ceiling" test can't catch "tceiling", because IndexOf must be 0 and "tceiling"
			// starts with "t". Any name starting with "stagearea" ends up in the final else
			// branch.
			if (areaName.IndexOf("ceiling") == 0)
			{
				weddingAreaStageGroup = this.GetStageGroup(WeddingAreaType.Ceiling);
			}
			else if (areaName.IndexOf("tceiling") == 0)
			{
				weddingAreaStageGroup = this.GetStageGroup(WeddingAreaType.TCeiling);
			}
			else if (areaName.IndexOf("welcomearea") == 0)
			{
				weddingAreaStageGroup = this.GetStageGroup(WeddingAreaType.Welcome);
			}
			else if (areaName.IndexOf("signarea") == 0)
			{
				weddingAreaStageGroup = this.GetStageGroup(WeddingAreaType.Sign);
			}
			else if (areaName.IndexOf("foodarea") == 0)
			{
				weddingAreaStageGroup = this.GetStageGroup(WeddingAreaType.Food);
			}
			else
			{
				weddingAreaStageGroup = this.GetStageGroup(WeddingAreaType.Stage);
			}
			// Only the first WorkingAreaCount children are searched.
			for (int i = 0; i < weddingAreaStageGroup.WorkingAreaCount; i++)
			{
				WeddingArea childArea = weddingAreaStageGroup.GetChildArea(i);
				if (areaName.Equals(childArea.Name, StringComparison.OrdinalIgnoreCase))
				{
					weddingArea = childArea;
					break;
				}
			}
		}
		else
		{
			for (int j = 0; j < this.m_AreaList.Count; j++)
			{
				if (areaName.Equals(this.m_AreaList[j].Name, StringComparison.OrdinalIgnoreCase))
				{
					weddingArea = this.m_AreaList[j];
					// Table groups resolve to their working table; stage groups are left whole
					// because false is passed.
					weddingArea = this.ChildWorkingArea(weddingArea, false);
					break;
				}
			}
		}
		return weddingArea;
	}

	public WeddingArea GetArea(WeddingAreaType areaType, bool bChildStage = false)
	{
		WeddingArea weddingArea = null;
		for (int i = 0; i < this.m_AreaList.Count; i++)
		{
			if (this.m_AreaList[i].AreaType == areaType)
			{
				weddingArea = this.m_AreaList[i];
				weddingArea = this.ChildWorkingArea(weddingArea, bChildStage);
				break;
			}
		}
		return weddingArea;
	}

	/// <summary>
	/// Table groups always resolve to their WorkingArea. Stage groups do so only when bChildStage
	/// is true. Every other area is returned as it is.
	/// </summary>
	private WeddingArea ChildWorkingArea(WeddingArea area, bool bChildStage)
	{
		WeddingAreaType areaType = area.AreaType;
		if (areaType == WeddingAreaType.MainTable || areaType == WeddingAreaType.GuestTable)
		{
			WeddingAreaTableGroup weddingAreaTableGroup = area as WeddingAreaTableGroup;
			area = weddingAreaTableGroup.WorkingArea;
		}
		else if (bChildStage && area.IsStageGroup())
		{
			WeddingAreaStageGroup weddingAreaStageGroup = area as WeddingAreaStageGroup;
			area = weddingAreaStageGroup.WorkingArea;
		}
		return area;
	}

	public WeddingAreaTableGroup GetTableGroup(bool bMainTable)
	{
		WeddingAreaTableGroup result = null;
		// true selects the main table group, false the guest table group.
		WeddingAreaType weddingAreaType = (!bMainTable) ? WeddingAreaType.GuestTable : WeddingAreaType.MainTable;
		for (int i = 0; i < this.m_AreaList.Count; i++)
		{
			if (this.m_AreaList[i].AreaType == weddingAreaType)
			{
				result = (this.m_AreaList[i] as WeddingAreaTableGroup);
				break;
			}
		}
		return result;
	}

	public void SetCaseType(int type)
	{
		this.m_babyCase = type;
	}

	/// <summary>
	/// A local file for the music is preferred when it exists on disk; otherwise the path from the
	/// item is kept as given. An empty path clears the stored music.
	/// </summary>
	public void SetCaseMusic(RDCaseItem item)
	{
		if (!string.IsNullOrEmpty(item.musicPath))
		{
			string thingLocalFile = ThingDownload.GetThingLocalFile(item.id, item.musicPath, RDThingType.Music);
			if (System.IO.File.Exists(thingLocalFile))
			{
				this.m_musicPath = thingLocalFile;
			}
			else
			{
				this.m_musicPath = item.musicPath;
			}
		}
		else
		{
			this.m_musicPath = string.Empty;
		}
	}

	public WeddingAreaStageGroup GetStageGroup(WeddingAreaType areaType)
	{
		WeddingAreaStageGroup result = null;
		// Non-stage types return null without scanning the list.
		if (WeddingAreaCase.IsAreaStageGroup(areaType))
		{
			for (int i = 0; i < this.m_AreaList.Count; i++)
			{
				if (this.m_AreaList[i].AreaType == areaType)
				{
					result = (this.m_AreaList[i] as WeddingAreaStageGroup);
					break;
				}
			}
		}
		return result;
	}

	public WeddingAreaTrussGroup GetTrussGroup()
	{
		WeddingAreaTrussGroup result = null;
		for (int i = 0; i < this.m_AreaList.Count; i++)
		{
			if (this.m_AreaList[i].AreaType == WeddingAreaType.TrussLight)
			{
				result = (this.m_AreaList[i] as WeddingAreaTrussGroup);
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Hides the current area and records its camera anchor, then selects and shows the area of the
	/// requested type and restores that area's camera anchor. Hall view covers all areas, so
	/// leaving or entering the hall toggles every area. The decoration area is only hidden when
	/// m_NotShowDecorate is set. If no area has the type, the index stays the same and the current
	/// area is shown again.
	/// </summary>
	public void SwitchWorkingArea(WeddingAreaType areaType)
	{
		WeddingArea weddingArea = this.m_AreaList[this.m_WorkingAreaIdx];
		// Asking for the area that is already current skips the hide and the record step but still
		// shows it and restores its camera anchor.
		if (weddingArea.AreaType != areaType)
		{
			if (weddingArea.AreaType == WeddingAreaType.Hall)
			{
				for (int i = 0; i < this.m_AreaList.Count; i++)
				{
					if (this.m_AreaList[i].AreaType == WeddingAreaType.Decorate)
					{
						if (this.m_NotShowDecorate)
						{
							this.m_AreaList[i].Toggle(false, false);
						}
					}
					else
					{
						this.m_AreaList[i].Toggle(false, false);
					}
				}
			}
			else if (weddingArea.AreaType == WeddingAreaType.Decorate)
			{
				if (this.m_NotShowDecorate)
				{
					weddingArea.Toggle(false, false);
				}
			}
			else
			{
				weddingArea.Toggle(false, false);
			}
			weddingArea.RecordCameraAnchor();
		}
		for (int j = 0; j < this.m_AreaList.Count; j++)
		{
			if (this.m_AreaList[j].AreaType == areaType)
			{
				this.m_WorkingAreaIdx = j;
				break;
			}
		}
		WeddingArea newArea = this.m_AreaList[this.m_WorkingAreaIdx];
		if (newArea.AreaType == WeddingAreaType.Hall)
		{
			for (int k = 0; k < this.m_AreaList.Count; k++)
			{
				if (this.m_AreaList[k].AreaType == WeddingAreaType.Decorate)
				{
					this.m_AreaList[k].Toggle(!this.m_NotShowDecorate, true);
				}
				else
				{
					this.m_AreaList[k].Toggle(true, true);
				}
			}
		}
		else
		{
			newArea.Toggle(true, false);
		}
		newArea.RestoreCameraAnchor();
	}

	/// <summary>
	/// The series value is cast straight to a child index in each stage group, so the enum order
	/// has to match the child order inside the groups.
	/// </summary>
	public void SwitchCaseSeries(WeddingSeriesType seriesType)
	{
		for (int i = 0; i < this.m_AreaList.Count; i++)
		{
			if (this.m_AreaList[i].IsStageGroup())
			{
				WeddingAreaStageGroup weddingAreaStageGroup = this.m_AreaList[i] as WeddingAreaStageGroup;
				weddingAreaStageGroup.SwitchWorkingArea((int)seriesType);
			}
		}
		this.m_CurrentSeries = seriesType;
	}

	/// <summary>
	/// Places the areas from named child transforms under anchorRoot. Tables accept every child
	/// whose name starts with the area name. Other areas look for an exact "&lt;name&gt;Anchor"
	/// child. An area without a matching anchor is marked as not existing.
	/// </summary>
	public void SetAreaAnchorFromNode(Transform anchorRoot)
	{
		base.transform.localPosition = Vector3.zero;
		base.transform.localRotation = Quaternion.identity;
		foreach (WeddingArea weddingArea in this.m_AreaList)
		{
			if (weddingArea.AreaType == WeddingAreaType.MainTable || weddingArea.AreaType == WeddingAreaType.GuestTable)
			{
				WeddingAreaTableGroup weddingAreaTableGroup = weddingArea as WeddingAreaTableGroup;
				weddingAreaTableGroup.ClearCloneThings();
				int anchorCount = 0;
				for (int i = 0; i < anchorRoot.childCount; i++)
				{
					Transform child = anchorRoot.GetChild(i);
					if (child.name.IndexOf(weddingArea.Name) == 0)
					{
						// The second argument is true for every matched child except the one named
						// exactly "<area name>Anchor", e.g. "maintableAnchor" gives false and
						// "maintableAnchor2" gives true.
						weddingAreaTableGroup.SetAreaAnchorFromNode(child, child.name != weddingArea.Name + "Anchor");
						anchorCount++;
					}
				}
				weddingAreaTableGroup.IsAreaExist = (anchorCount > 0);
				// Exactly 18 matching anchors turns on GrowNeedToSort; any other count leaves the
				// flag unchanged.
				if (anchorCount == 18)
				{
					weddingAreaTableGroup.GrowNeedToSort = true;
				}
				weddingAreaTableGroup.ResetAnchorForMovePath(false);
			}
			else if (weddingArea.AreaType == WeddingAreaType.Decorate)
			{
				// Decoration is placed at zero and then applied relative to the hall's anchor, so
				// it follows the hall.
				weddingArea.areaAnchor.position = Vector3.zero;
				weddingArea.areaAnchor.rotation = Vector3.zero;
				WeddingArea area = this.GetArea(WeddingAreaType.Hall, false);
				weddingArea.ApplyAnchor((area == null) ? null : area.areaAnchor);
			}
			else
			{
				string text = weddingArea.Name;
				// Ceiling, TCeiling and TStage have no anchor of their own here and take the
				// stage's "<stage name>Anchor" node.
				if (weddingArea.AreaType == WeddingAreaType.Ceiling || weddingArea.AreaType == WeddingAreaType.TCeiling || weddingArea.AreaType == WeddingAreaType.TStage)
				{
					text = this.GetArea(WeddingAreaType.Stage, false).Name;
				}
				Transform transform = anchorRoot.Find(text + "Anchor");
				if (transform)
				{
					weddingArea.IsAreaExist = true;
					weddingArea.areaAnchor.FromObject(transform);
					if (weddingArea.AreaType == WeddingAreaType.Hall)
					{
						// The hall keeps the node's position but its rotation is reset to zero.
						weddingArea.areaAnchor.rotation = Vector3.zero;
					}
					weddingArea.ApplyAnchor(null);
					HBLog.Debug("-- hall anchor " + weddingArea.Name + " position: " + weddingArea.areaAnchor.position, null);
				}
				else
				{
					weddingArea.IsAreaExist = false;
				}
			}
		}
		WeddingAreaTrussGroup trussGroup = this.GetTrussGroup();
		trussGroup.ClearCloneThings(false);
	}

	/// <summary>
	/// Places the areas from 2D hall-layout data, whose coordinates are scaled by 0.001 into scene
	/// units. The steps run in order: hall centre, the single-thing areas, the hall offset from the
	/// stage and clamped into its region, decoration and the stage-following areas, then tables and
	/// truss lights, and last the layout's final transform on the case. bOnlyTables skips
	/// everything except the tables.
	/// </summary>
	public void SetAreaAnchorFromHall2D(List<CRThing> hallThingList, List<CRThing> hallTableList, CRRegion hallRegion, int tableNum = 0, bool bOnlyTables = false)
	{
		if (!bOnlyTables)
		{
			base.transform.localPosition = Vector3.zero;
			base.transform.localRotation = Quaternion.identity;
			WeddingArea area = this.GetArea(WeddingAreaType.Hall, false);
			if (hallRegion != null && area != null)
			{
				// Centre of the region box, scaled: boxMin (0,0) and boxMax (20000,10000) give
				// (10,5), so the hall anchor sits at (10,0,5) facing 180 degrees.
				Vector2 vector = (hallRegion.boxMin + hallRegion.boxMax) * 0.001f * 0.5f;
				area.areaAnchor.position = new Vector3(vector.x, 0f, vector.y);
				area.areaAnchor.rotation = new Vector3(0f, 180f, 0f);
			}
			foreach (WeddingArea weddingArea in this.m_AreaList)
			{
				CRThingType crthingType = CRThingType.Invalid;
				if (weddingArea.AreaType == WeddingAreaType.Stage)
				{
					crthingType = CRThingType.Stage;
				}
				else if (weddingArea.AreaType == WeddingAreaType.Welcome)
				{
					crthingType = CRThingType.Welcome;
				}
				else if (weddingArea.AreaType == WeddingAreaType.Sign)
				{
					crthingType = CRThingType.Sign;
				}
				else if (weddingArea.AreaType == WeddingAreaType.Food)
				{
					crthingType = CRThingType.Food;
				}
				if (crthingType != CRThingType.Invalid)
				{
					CRThing crthing = null;
					// Only the first hall thing of the matching type is used for each area.
					foreach (CRThing hallThing in hallThingList)
					{
						if (hallThing.type == crthingType)
						{
							crthing = hallThing;
							break;
						}
					}
					if (crthing != null)
					{
						weddingArea.IsAreaExist = true;
						weddingArea.areaAnchor.position = new Vector3(crthing.position.x, 0f, crthing.position.y) * 0.001f;
						float rotateAngle = crthing.rotateAngle;
						// Brings the angle into range with one step of ±360, then snaps the front
						// and back quadrants. E.g. -30 becomes 330 and then 180, 170 becomes 0,
						// and 90 or 270 are kept as they are.
						rotateAngle = ((rotateAngle >= 0f) ? ((rotateAngle <= 360f) ? rotateAngle : (rotateAngle - 360f)) : (rotateAngle + 360f));
						if (rotateAngle <= 45f || rotateAngle >= 315f)
						{
							rotateAngle = 180f;
						}
						else if (rotateAngle > 135f && rotateAngle < 225f)
						{
							rotateAngle = 0f;
						}
						weddingArea.areaAnchor.rotation = new Vector3(0f, rotateAngle, 0f);
						Vector3 anchorRotateDir = this.GetAnchorRotateDir(rotateAngle);
						// Moves the anchor 0.1 along its facing axis, as given by
						// GetAnchorRotateDir.
						weddingArea.areaAnchor.position += anchorRotateDir * 0.1f;
						Vector3 thingRuleSize = CRThingRule.GetThingRuleSize(crthing.type);
						// Ratio of the placed width to the rule width for the type, e.g. a width
						// of 12000 against a rule width of 10000 gives 1.2.
						float sizeRatio = crthing.sizeX / thingRuleSize.x;
						bool canEdit = false;
						if (MyGlobal.gameMode == MyGlobal.GameMode.Tool && MySettings.CanEditThing)
						{
							canEdit = true;
						}
						// When the thing can be edited in tool mode, the ratio is applied to the
						// anchor scale, with only deviations beyond ±10% applied, and the stored
						// old-data scale is 1. In every other case the anchor keeps its scale and
						// the ratio is stored in m_ScaleValueForOldData instead.
						if (canEdit)
						{
							if (sizeRatio > 1.1f || sizeRatio < 0.9f)
							{
								weddingArea.areaAnchor.scale = Vector3.one * sizeRatio;
							}
							else
							{
								weddingArea.areaAnchor.scale = Vector3.one;
							}
							weddingArea.m_ScaleValueForOldData = 1f;
						}
						else
						{
							weddingArea.m_ScaleValueForOldData = sizeRatio;
						}
						weddingArea.ApplyAnchor(null);
						HBLog.Debug("-- hall2d anchor " + weddingArea.Name + " position: " + weddingArea.areaAnchor.position, null);
						if (crthing.type == CRThingType.Stage && area != null)
						{
							area.areaAnchor.FromAnchor(weddingArea.areaAnchor);
							area.areaAnchor.scale = Vector3.one;
							anchorRotateDir = this.GetAnchorRotateDir(area.areaAnchor.rotation.y);
							// The hall anchor copies the stage anchor, is reset to unit scale and
							// is pushed along the stage's axis by 13.6 times the stage scale minus
							// 4.6; at scale 1 that is 9 units. The clamp below then uses the
							// region that contains the stage.
							area.areaAnchor.position += anchorRotateDir * (13.6f * weddingArea.GetAreaScale() - 4.6f);
							hallRegion = CloseRegionManager.Instance.hallLayout.GetRegionIncludePoint(crthing.position);
						}
					}
					else
					{
						weddingArea.IsAreaExist = false;
					}
				}
			}
			// Keeps the hall anchor at least 4 units inside the region box on x and z, e.g. with
			// boxMin.x at 0 an x of 2 becomes 4.
			if (hallRegion != null)
			{
				Vector2 boxMin = hallRegion.boxMin * 0.001f;
				Vector2 boxMax = hallRegion.boxMax * 0.001f;
				Vector3 position = area.areaAnchor.position;
				if (position.x < boxMin.x + 4f)
				{
					position.x = boxMin.x + 4f;
				}
				else if (position.x > boxMax.x - 4f)
				{
					position.x = boxMax.x - 4f;
				}
				if (position.z < boxMin.y + 4f)
				{
					position.z = boxMin.y + 4f;
				}
				else if (position.z > boxMax.y - 4f)
				{
					position.z = boxMax.y - 4f;
				}
				area.areaAnchor.position = position;
			}
			area.ApplyAnchor(null);
			WeddingArea decorateArea = this.GetArea(WeddingAreaType.Decorate, false);
			decorateArea.areaAnchor.position = Vector3.zero;
			decorateArea.areaAnchor.rotation = Vector3.zero;
			// Decoration sits at zero relative to the final hall anchor, so this must run after
			// the clamp.
			decorateArea.ApplyAnchor(area.areaAnchor);
			WeddingArea stageArea = this.GetArea(WeddingAreaType.Stage, false);
			WeddingArea ceilingArea = this.GetArea(WeddingAreaType.Ceiling, false);
			// Ceiling, TCeiling and TStage copy the stage anchor and its existence flag; this runs
			// after the stage has been placed in the loop above.
			ceilingArea.areaAnchor.FromAnchor(stageArea.areaAnchor);
			ceilingArea.ApplyAnchor(null);
			ceilingArea.IsAreaExist = stageArea.IsAreaExist;
			WeddingArea tceilingArea = this.GetArea(WeddingAreaType.TCeiling, false);
			tceilingArea.areaAnchor.FromAnchor(stageArea.areaAnchor);
			tceilingArea.ApplyAnchor(null);
			tceilingArea.IsAreaExist = stageArea.IsAreaExist;
			WeddingArea tstageArea = this.GetArea(WeddingAreaType.TStage, false);
			tstageArea.areaAnchor.FromAnchor(stageArea.areaAnchor);
			tstageArea.ApplyAnchor(null);
			tstageArea.IsAreaExist = stageArea.IsAreaExist;
		}
		WeddingAreaTableGroup mainTableGroup = this.GetTableGroup(true);
		WeddingAreaTableGroup guestTableGroup = this.GetTableGroup(false);
		mainTableGroup.ClearCloneThings();
		guestTableGroup.ClearCloneThings();
		bool bMainSort = true;
		bool bGuestSort = true;
		int mainTableCount = 0;
		int guestTableCount = 0;
		// The first table of each kind is passed false for its last argument and every later one
		// true. When tableNum is above 0, the loop stops once that many tables in total are
		// placed; the check also runs after non-table entries.
		foreach (CRThing tableThing in hallTableList)
		{
			if (tableThing.type == CRThingType.MainTable || tableThing.type == CRThingType.GuestTable)
			{
				Vector3 tablePosition = new Vector3(tableThing.position.x, 0f, tableThing.position.y) * 0.001f;
				if (tableThing.type == CRThingType.MainTable)
				{
					mainTableGroup.SetAreaAnchorFromPosition(tablePosition, 180f, !bMainSort);
					bMainSort = false;
					mainTableCount++;
				}
				else
				{
					guestTableGroup.SetAreaAnchorFromPosition(tablePosition, 180f, !bGuestSort);
					bGuestSort = false;
					guestTableCount++;
				}
			}
			if (tableNum > 0 && mainTableCount + guestTableCount >= tableNum)
			{
				break;
			}
		}
		mainTableGroup.IsAreaExist = (mainTableCount > 0);
		guestTableGroup.IsAreaExist = (guestTableCount > 0);
		if (!bOnlyTables)
		{
			WeddingAreaTrussGroup trussGroup = this.GetTrussGroup();
			trussGroup.ClearCloneThings(true);
			foreach (CRThing trussThing in hallThingList)
			{
				if (trussThing.type == CRThingType.TrussLight)
				{
					Vector3 trussPosition = new Vector3(trussThing.position.x, 0f, trussThing.position.y) * 0.001f;
					Vector3 localScale = Vector3.one;
					float heightContainPosWithRegion = Hall3D.GetHeightContainPosWithRegion(trussThing.position) * 0.001f;
					float trussWidth = trussThing.sizeX * 0.001f;
					// The truss width is divided by 20 for x scale, e.g. sizeX 10000 gives 10 and
					// then 0.5. A region height below 6 shrinks y proportionally, e.g. 4.5 gives
					// 0.75.
					localScale.x = trussWidth / 20f;
					if (heightContainPosWithRegion < 6f)
					{
						localScale.y = heightContainPosWithRegion / 6f;
					}
					float angle = trussThing.rotateAngle;
					// Uses the same normalise-and-snap rule as the stage-type areas above.
					angle = ((angle >= 0f) ? ((angle <= 360f) ? angle : (angle - 360f)) : (angle + 360f));
					if (angle <= 45f || angle >= 315f)
					{
						angle = 180f;
					}
					else if (angle > 135f && angle < 225f)
					{
						angle = 0f;
					}
					trussGroup.SetAreaAnchorFromPosition(trussPosition, angle, localScale);
				}
			}
			float layoutFinalRotateY = CloseRegionManager.Instance.hallLayout.GetLayoutFinalRotateY();
			// The final layout rotation and position go on the case transform last, after all
			// anchors are set in local space.
			base.transform.localRotation = Quaternion.Euler(new Vector3(0f, layoutFinalRotateY, 0f));
			base.transform.localPosition = CloseRegionManager.Instance.hallLayout.GetLayoutFinalPosition();
		}
	}

	/// <summary>
	/// Writes a "WeddingAreas" element holding ThingCount, a comma-joined "thingids" list, one
	/// element per area (one per working child for stage groups) and an "anchors" element for the
	/// table groups. Decoration and recycle contents are left out; decoration has its own save
	/// path. m_AllThingIds is rebuilt on every call and stays readable through AllThingIds.
	/// </summary>
	public override XmlElement SaveToXml(XmlDocument xmlDoc, int idx = 0)
	{
		this.m_AllThingIds.Clear();
		foreach (WeddingArea weddingArea in this.m_AreaList)
		{
			if (weddingArea.AreaType != WeddingAreaType.Decorate && weddingArea.AreaType != WeddingAreaType.Recycle)
			{
				if (weddingArea.IsStageGroup())
				{
					WeddingAreaStageGroup weddingAreaStageGroup = weddingArea as WeddingAreaStageGroup;
					for (int i = 0; i < weddingAreaStageGroup.WorkingAreaCount; i++)
					{
						WeddingArea childArea = weddingAreaStageGroup.GetChildArea(i);
						if (childArea != null)
						{
							foreach (ThingObject thingObject in childArea.ThingList)
							{
								thingObject.GetThingAllIds(this.m_AllThingIds, false);
							}
						}
					}
				}
				else
				{
					foreach (ThingObject thingObject in weddingArea.ThingList)
					{
						thingObject.GetThingAllIds(this.m_AllThingIds, false);
					}
				}
			}
		}
		int thingCount = 0;
		foreach (WeddingArea weddingArea in this.m_AreaList)
		{
			if (weddingArea.AreaType != WeddingAreaType.Decorate && weddingArea.AreaType != WeddingAreaType.Recycle)
			{
				thingCount += weddingArea.GetThingCount();
			}
		}
		XmlElement xmlElement = xmlDoc.CreateElement("WeddingAreas");
		xmlElement.SetAttribute("ThingCount", string.Empty + thingCount);
		XmlElement idsElement = xmlDoc.CreateElement("thingids");
		string text = string.Empty;
		// Joins with commas and no trailing separator, e.g. ["a","b","c"] gives "a,b,c"; an empty
		// list gives an empty string.
		for (int j = 0; j < this.m_AllThingIds.Count; j++)
		{
			if (j == 0)
			{
				text = this.m_AllThingIds[j];
			}
			else
			{
				text = text + "," + this.m_AllThingIds[j];
			}
		}
		idsElement.SetAttribute("ids", text);
		xmlElement.AppendChild(idsElement);
		for (int k = 0; k < this.m_AreaList.Count; k++)
		{
			if (this.m_AreaList[k].AreaType != WeddingAreaType.Decorate && this.m_AreaList[k].AreaType != WeddingAreaType.Recycle)
			{
				if (this.m_AreaList[k].IsStageGroup())
				{
					WeddingAreaStageGroup weddingAreaStageGroup = this.m_AreaList[k] as WeddingAreaStageGroup;
					for (int l = 0; l < weddingAreaStageGroup.WorkingAreaCount; l++)
					{
						xmlElement.AppendChild(weddingAreaStageGroup.SaveToXml(xmlDoc, l));
					}
				}
				else
				{
					xmlElement.AppendChild(this.m_AreaList[k].SaveToXml(xmlDoc, 0));
				}
			}
		}
		XmlElement anchorsElement = xmlDoc.CreateElement("anchors");
		for (int m = 0; m < this.m_AreaList.Count; m++)
		{
			if (this.m_AreaList[m].AreaType == WeddingAreaType.MainTable || this.m_AreaList[m].AreaType == WeddingAreaType.GuestTable)
			{
				anchorsElement.AppendChild(this.m_AreaList[m].SaveAnchorToXml(xmlDoc));
			}
		}
		xmlElement.AppendChild(anchorsElement);
		return xmlElement;
	}

	/// <summary>
	/// Coroutine that rebuilds case things from XML and yields one frame after every 10 things, so
	/// LoadedProgress can be polled between frames. IsLoadDone stays false until the last step.
	/// Anchor entries are matched to top-level areas by name, ignoring case; other elements are
	/// resolved with GetAreaByName and unknown names are skipped.
	/// </summary>
	public IEnumerator LoadFromXml(XmlElement nodeList, RDCaseItem caseItem)
	{
		HBProfileManager.Instance.BeginSample("WeddingArea::LoadFromXml");
		bool bHallLayout = caseItem.hallItem != null && caseItem.hallItem.is_layout;
		this.m_IsLoadDone = false;
		this.m_loadedCount = 0;
		if (nodeList.HasAttribute("ThingCount"))
		{
			// int.Parse throws on a non-numeric value, which ends the coroutine before any things
			// load.
			this.m_LoadTotalCount = int.Parse(nodeList.GetAttribute("ThingCount"));
		}
		else
		{
			this.m_LoadTotalCount = 0;
		}
		HBLog.Debug("thing count: " + this.m_LoadTotalCount, null);
		// Grow registrations from an earlier load are cleared before areas and things are added
		// again below.
		GrowThingManager.Instance.ClearAll();
		foreach (XmlElement xe in nodeList.ChildNodes)
		{
			if (xe.Name == "anchors")
			{
				foreach (XmlElement xmlElement in xe.ChildNodes)
				{
					WeddingArea weddingArea = null;
					for (int i = 0; i < this.m_AreaList.Count; i++)
					{
						if (xmlElement.Name.Equals(this.m_AreaList[i].Name, StringComparison.OrdinalIgnoreCase))
						{
							weddingArea = this.m_AreaList[i];
							weddingArea.LoadAnchorFromXml(xmlElement, bHallLayout, this.m_IsHallMatchMode);
							break;
						}
					}
				}
			}
			else
			{
				WeddingArea area = this.GetAreaByName(xe.Name);
				if (area != null)
				{
					GrowThingManager.Instance.SetWeddingArea(area.AreaType, area.AreaIdx, area.gameObject);
					float areaScale = area.GetAreaScale();
					HBProfileManager.Instance.BeginSample("WeddingArea::LoadFromXml - foreach");
					foreach (XmlElement thingNode in xe.ChildNodes)
					{
						this.LoadThingFromXml(thingNode, area, areaScale, caseItem.thingList, bHallLayout, MyGlobal.gameMode == MyGlobal.GameMode.Tool);
						this.m_loadedCount++;
						if (this.m_loadedCount % 10 == 0)
						{
							yield return null;
						}
					}
					// Older data (DataVersion below 143) and hall match mode scale the loaded
					// things by the area's old-data factor. In tool mode this applies only to the
					// user's own case while editing is off. A factor of 0.1 or less, or one within
					// ±10% of 1, is ignored.
					bool useAreaScale = false;
					if (MyGlobal.gameMode == MyGlobal.GameMode.Tool)
					{
						if (!MySettings.CanEditThing && caseItem.isOwn && base.DataVersion < 143)
						{
							useAreaScale = true;
						}
					}
					else if (MyGlobal.gameMode == MyGlobal.GameMode.Game && (this.m_IsHallMatchMode || base.DataVersion < 143))
					{
						useAreaScale = true;
					}
					if (useAreaScale)
					{
						float areaScaleForOldData = area.GetAreaScaleForOldData();
						if (areaScaleForOldData > 0.1f && (areaScaleForOldData > 1.1f || areaScaleForOldData < 0.9f))
						{
							foreach (ThingObject thingObject in area.ThingList)
							{
								// Position and scale are multiplied together so the things keep
								// their layout relative to the area, e.g. a factor of 1.5 moves a
								// thing at x 2 to x 3.
								thingObject.transform.localScale = thingObject.transform.localScale * areaScaleForOldData;
								thingObject.transform.localPosition = thingObject.transform.localPosition * areaScaleForOldData;
							}
						}
					}
					HBProfileManager.Instance.EndSample();
				}
			}
		}
		// When the TCeiling group has no things but Ceiling does, each ceiling child's things move
		// to the TCeiling child with the same index, for as many children as both groups have.
		// This runs only after every area element is read.
		WeddingAreaStageGroup tceilingGroup = this.GetStageGroup(WeddingAreaType.TCeiling);
		if (tceilingGroup.GetThingCount() < 1)
		{
			WeddingAreaStageGroup ceilingGroup = this.GetStageGroup(WeddingAreaType.Ceiling);
			if (ceilingGroup.GetThingCount() > 0)
			{
				for (int j = 0; j < tceilingGroup.WorkingAreaCount; j++)
				{
					if (j < ceilingGroup.WorkingAreaCount)
					{
						WeddingArea tceilingChild = tceilingGroup.GetChildArea(j);
						WeddingArea ceilingChild = ceilingGroup.GetChildArea(j);
						List<ThingObject> thingList = ceilingChild.ThingList;
						// Iterates a separate copy so the loop doesn't walk ThingList while its
						// things are reparented; ThingList is cleared afterwards.
						ArrayList arrayList = new ArrayList();
						foreach (ThingObject item in thingList)
						{
							arrayList.Add(item);
						}
						foreach (ThingObject thingObject in arrayList)
						{
							thingObject.ParentThing = tceilingChild;
							thingObject.gameOjbect.transform.parent = tceilingChild.gameOjbect.transform;
						}
						ceilingChild.ThingList.Clear();
					}
				}
			}
		}
		yield return null;
		this.m_IsLoadDone = true;
		HBProfileManager.Instance.EndSample();
		yield break;
	}

	/// <summary>
	/// Uses the same root name and ThingCount attribute as SaveToXml, so LoadDecorateFromXml can
	/// read it; it is empty of areas when no decoration area exists.
	/// </summary>
	public XmlElement SaveDecorateToXml(XmlDocument xmlDoc)
	{
		int thingCount = 0;
		WeddingArea area = this.GetArea(WeddingAreaType.Decorate, false);
		if (area)
		{
			thingCount = area.GetThingCount();
		}
		XmlElement xmlElement = xmlDoc.CreateElement("WeddingAreas");
		xmlElement.SetAttribute("ThingCount", string.Empty + thingCount);
		if (area)
		{
			xmlElement.AppendChild(area.SaveToXml(xmlDoc, 0));
		}
		return xmlElement;
	}

	/// <summary>
	/// Loads the same way as LoadFromXml, but with scale 1, size initialisation always on, the hall
	/// item's asset list, and no anchors, grow registration or old-data scaling.
	/// </summary>
	public IEnumerator LoadDecorateFromXml(XmlElement nodeList, RDHallItem hallItem)
	{
		HBProfileManager.Instance.BeginSample("WeddingArea::LoadDecorateFromXml");
		this.m_IsLoadDone = false;
		this.m_loadedCount = 0;
		if (nodeList.HasAttribute("ThingCount"))
		{
			this.m_LoadTotalCount = int.Parse(nodeList.GetAttribute("ThingCount"));
		}
		else
		{
			this.m_LoadTotalCount = 0;
		}
		HBLog.Debug("decorate thing count: " + this.m_LoadTotalCount, null);
		foreach (XmlElement xe in nodeList.ChildNodes)
		{
			WeddingArea area = this.GetAreaByName(xe.Name);
			if (area != null)
			{
				HBProfileManager.Instance.BeginSample("WeddingArea::LoadFromXml - foreach");
				foreach (XmlElement thingNode in xe.ChildNodes)
				{
					this.LoadThingFromXml(thingNode, area, 1f, hallItem.thingList, hallItem.is_layout, true);
					this.m_loadedCount++;
					if (this.m_loadedCount % 10 == 0)
					{
						yield return null;
					}
				}
				HBProfileManager.Instance.EndSample();
			}
		}
		yield return null;
		this.m_IsLoadDone = true;
		HBProfileManager.Instance.EndSample();
		yield break;
	}

	/// <summary>
	/// Creates a thing from one XML node by its element name: "Group" recurses into the children of
	/// its "ThingList", "Light" makes a point or spot light, and names starting with "T_" load an
	/// asset. Any other name returns null, and so does an asset that fails to load. The new thing
	/// is parented under parent when one is given.
	/// </summary>
	public ThingObject LoadThingFromXml(XmlElement thingNode, ThingObject parent, float areaScale, Dictionary<string, RDThingAsset> thingAssetList, bool bHallLayout, bool bInitSize)
	{
		ThingObject thingObject = null;
		if (thingNode.Name == "Group")
		{
			string attribute = thingNode.GetAttribute("name");
			ThingObject groupThing = ThingManager.CreateEmpty(attribute, string.Empty, 0);
			if (parent != null)
			{
				groupThing.ParentThing = parent;
				groupThing.gameOjbect.transform.parent = parent.gameOjbect.transform;
			}
			groupThing.LoadFromXml(thingNode, false);
			ThingManager.DoThingEvent(groupThing, parent, ThingEventType.Create, true);
			foreach (XmlElement xmlElement in thingNode.ChildNodes)
			{
				if (xmlElement.Name == "ThingList")
				{
					foreach (XmlElement childNode in xmlElement.ChildNodes)
					{
						this.LoadThingFromXml(childNode, groupThing, areaScale, thingAssetList, bHallLayout, bInitSize);
					}
				}
			}
			if (groupThing.isHide)
			{
				groupThing.active = false;
			}
			thingObject = groupThing;
			if (GrowThingManager.Instance.EnableGrow)
			{
				// Group types 1 to 6 are registered with their stored grow settings. Otherwise a
				// name starting with "ani-" derives the settings from the name and stores them on
				// the thing; the out-animation type is passed on but not stored.
				if (thingObject.GTType > 0 && thingObject.GTType < 7)
				{
					GrowThingManager.Instance.AddGrowThing(groupThing.gameObject, (GrowThingType)thingObject.GTType, thingObject.GTIsGroup, thingObject.GTLayer, (GrowAniType)thingObject.GTAniType, (GrowAniType)thingObject.GTOutAniType, false);
				}
				else if (attribute.IndexOf("ani-") == 0)
				{
					bool isGroup = false;
					int layer = 0;
					GrowAniType growAniType = GrowAniType.None;
					GrowAniType growOutAniType = GrowAniType.None;
					GrowThingType thingTypeByName = GrowThingManager.Instance.GetThingTypeByName(attribute, out isGroup, out layer, out growAniType, out growOutAniType);
					thingObject.GTType = (int)thingTypeByName;
					thingObject.GTIsGroup = isGroup;
					thingObject.GTLayer = layer;
					thingObject.GTAniType = (int)growAniType;
					GrowThingManager.Instance.AddGrowThing(groupThing.gameObject, thingTypeByName, isGroup, layer, growAniType, growOutAniType, false);
				}
			}
		}
		else if (thingNode.Name == "Light")
		{
			LightType lightType = LightType.Point;
			if (thingNode.GetAttribute("type") == "Spot")
			{
				lightType = LightType.Spot;
			}
			thingObject = ThingManager.CreateLight(thingNode.GetAttribute("name"), lightType);
			// The light's editor icon child is hidden whenever it exists.
			Transform transform = thingObject.gameObject.transform.Find("LightIcon");
			if (transform)
			{
				transform.gameObject.SetActive(false);
			}
			if (parent != null)
			{
				thingObject.ParentThing = parent;
				thingObject.gameOjbect.transform.parent = parent.gameOjbect.transform;
			}
			thingObject.LoadFromXml(thingNode, false);
			// Light range follows the area scale only beyond ±10%, e.g. 1.2 turns a range of 5
			// into 6.
			if (areaScale > 1.1f || areaScale < 0.9f)
			{
				thingObject.thingLight.range = thingObject.thingLight.range * areaScale;
			}
			ThingManager.DoThingEvent(thingObject, parent, ThingEventType.Create, true);
		}
		else if (thingNode.Name.IndexOf("T_") == 0)
		{
			// Drops the "T_" prefix, e.g. "T_1200" gives asset name "1200".
			string assetName = thingNode.Name.Substring(2);
			thingObject = ThingManager.LoadThingFromAsset(assetName, thingAssetList, parent, bInitSize);
			if (thingObject != null)
			{
				thingObject.LoadFromXml(thingNode, false);
				ThingManager.DoThingEvent(thingObject, parent, ThingEventType.Create, true);
				// This asset is registered with the truss group and is shown only when the case is
				// not in hall-layout mode.
				if (assetName == "3518")
				{
					WeddingAreaTrussGroup trussGroup = this.GetTrussGroup();
					if (trussGroup != null)
					{
						trussGroup.AddTrussLight(thingObject.gameObject);
					}
					if (bHallLayout)
					{
						thingObject.gameObject.SetActive(false);
					}
					else
					{
						thingObject.gameObject.SetActive(true);
					}
				}
			}
		}
		return thingObject;
	}

	/// <summary>
	/// Resets movePath and then adds clips in a fixed order: TStage line, stage sweep, main-table
	/// orbit, guest-table orbit, then welcome, sign and food sweeps. Stage and table positions come
	/// from world transforms. The welcome, sign and food positions come from local anchors; with
	/// bHallLayout those are kept inside the hall region and then moved into world space by the
	/// case transform.
	/// </summary>
	public void SetMovePathWithAnchor(MovePath movePath, bool bHallLayout, bool bOutdoor)
	{
		movePath.InitMovePath(string.Empty, string.Empty, null);
		AnchorObject areaAnchor = this.GetAreaAnchor(WeddingAreaType.Stage, true);
		float scale = areaAnchor.scale.x;
		float startDist = (!bHallLayout && !bOutdoor) ? 18.4f : 13.6f;
		float moveDist = (!bHallLayout && !bOutdoor) ? 14f : 10f;
		float anchorOffset = 4.6f;
		float camHeight = 1.2f;
		moveDist *= scale;
		// The start distance is the scaled base plus 4.6. Indoors without a layout at scale 1 that
		// is 18.4 + 4.6 = 23 with a move of 14; in layout or outdoor mode it is 13.6 + 4.6 = 18.2
		// with a move of 10.
		startDist = startDist * scale + anchorOffset;
		float angleY = areaAnchor.rotation.y;
		Vector3 anchorRotateDir = this.GetAnchorRotateDir(angleY);
		Vector3 startPoint = areaAnchor.position + anchorRotateDir * startDist;
		startPoint.y = camHeight * scale;
		Vector3 endPoint = startPoint - anchorRotateDir * moveDist;
		// The speed argument scales with the move length: 20*14/14 = 20 for the indoor case, about
		// 14.3 for 10.
		movePath.AddPathClip(MovePath.PathClipType.MoveLine, startPoint, endPoint, angleY + 180f, 20f * moveDist / 14f, false, MovePath.PathAreaType.TStage, false);
		float stageDist = (bHallLayout || bOutdoor) ? 6f : 7f;
		startPoint = areaAnchor.position + anchorRotateDir * stageDist * scale;
		startPoint.y = 1.5f * scale;
		// The sweep runs sideways, across the stage's facing axis, from +2 to -2 units.
		anchorRotateDir = this.GetAnchorRotateDir(angleY + 90f);
		startPoint += anchorRotateDir * 2f;
		endPoint = startPoint - anchorRotateDir * 4f;
		movePath.AddPathClip(MovePath.PathClipType.MoveLineRotate, startPoint, endPoint, angleY + 180f, 10f, true, MovePath.PathAreaType.Stage, false);
		areaAnchor = this.GetAreaAnchor(WeddingAreaType.MainTable, true);
		endPoint = areaAnchor.position;
		endPoint.y = 1f;
		// The table orbits start 2 units along ±z from the table, and the side flips between
		// layout and non-layout modes.
		if (bHallLayout)
		{
			startPoint = endPoint + Vector3.forward * 2f;
		}
		else
		{
			startPoint = endPoint - Vector3.forward * 2f;
		}
		movePath.AddPathClip(MovePath.PathClipType.MoveCircle, startPoint, endPoint, 0f, 20f, false, MovePath.PathAreaType.MainTable, false);
		areaAnchor = this.GetAreaAnchor(WeddingAreaType.GuestTable, true);
		endPoint = areaAnchor.position;
		endPoint.y = 1f;
		if (bHallLayout)
		{
			startPoint = endPoint - Vector3.forward * 2f;
		}
		else
		{
			startPoint = endPoint + Vector3.forward * 2f;
		}
		movePath.AddPathClip(MovePath.PathClipType.MoveCircle, startPoint, endPoint, 0f, 20f, false, MovePath.PathAreaType.GuestTable, false);
		float areaDist = (!bHallLayout && !bOutdoor) ? 6.5f : 5f;
		camHeight = ((!bHallLayout && !bOutdoor) ? 1.5f : 1.2f);
		areaAnchor = this.GetAreaAnchor(WeddingAreaType.Welcome, false);
		scale = areaAnchor.scale.x;
		angleY = areaAnchor.rotation.y;
		anchorRotateDir = this.GetAnchorRotateDir(angleY);
		if (bHallLayout)
		{
			startPoint = this.GetTargetPointInRegion(areaAnchor.position + anchorRotateDir, anchorRotateDir, areaDist * scale);
			startPoint = base.transform.rotation * startPoint + base.transform.position;
			angleY += base.transform.rotation.eulerAngles.y;
		}
		else
		{
			startPoint = areaAnchor.position + anchorRotateDir * areaDist * scale;
		}
		startPoint.y = camHeight * scale;
		anchorRotateDir = this.GetAnchorRotateDir(angleY + 90f);
		startPoint += anchorRotateDir * 2f;
		endPoint = startPoint - anchorRotateDir * 2f;
		movePath.AddPathClip(MovePath.PathClipType.MoveLine, startPoint, endPoint, angleY + 180f, 10f, false, MovePath.PathAreaType.Welcome, false);
		areaAnchor = this.GetAreaAnchor(WeddingAreaType.Sign, false);
		scale = areaAnchor.scale.x;
		angleY = areaAnchor.rotation.y;
		anchorRotateDir = this.GetAnchorRotateDir(angleY);
		if (bHallLayout)
		{
			startPoint = this.GetTargetPointInRegion(areaAnchor.position + anchorRotateDir, anchorRotateDir, areaDist * scale);
			startPoint = base.transform.rotation * startPoint + base.transform.position;
			angleY += base.transform.rotation.eulerAngles.y;
		}
		else
		{
			startPoint = areaAnchor.position + anchorRotateDir * areaDist * scale;
		}
		startPoint.y = camHeight * scale;
		anchorRotateDir = this.GetAnchorRotateDir(angleY + 90f);
		startPoint -= anchorRotateDir * 2f;
		endPoint = startPoint + anchorRotateDir * 4f;
		movePath.AddPathClip(MovePath.PathClipType.MoveLineRotate, startPoint, endPoint, angleY + 180f, 10f, false, MovePath.PathAreaType.Sign, false);
		areaAnchor = this.GetAreaAnchor(WeddingAreaType.Food, false);
		scale = areaAnchor.scale.x;
		angleY = areaAnchor.rotation.y;
		anchorRotateDir = this.GetAnchorRotateDir(angleY);
		if (bHallLayout)
		{
			startPoint = this.GetTargetPointInRegion(areaAnchor.position + anchorRotateDir, anchorRotateDir, areaDist * scale);
			startPoint = base.transform.rotation * startPoint + base.transform.position;
			angleY += base.transform.rotation.eulerAngles.y;
		}
		else
		{
			startPoint = areaAnchor.position + anchorRotateDir * areaDist * scale;
		}
		startPoint.y = camHeight * scale;
		anchorRotateDir = this.GetAnchorRotateDir(angleY + 90f);
		startPoint += anchorRotateDir * 2f;
		endPoint = startPoint - anchorRotateDir * 4f;
		movePath.AddPathClip(MovePath.PathClipType.MoveLineRotate, startPoint, endPoint, angleY + 180f, 10f, true, MovePath.PathAreaType.Food, false);
	}

	/// <summary>
	/// Moves from startPos along moveDir by moveDist. If the start lies in a hall region, the path
	/// is tested in region units (times 1000) against each polygon edge, with the last point
	/// wrapping to the first. At the first edge where SegmentIntersection returns 1, the point is
	/// set 80% of the way to the hit. Without a region or a hit, the full move is kept; y always
	/// follows startPos plus moveDir.y times the distance.
	/// </summary>
	private Vector3 GetTargetPointInRegion(Vector3 startPos, Vector3 moveDir, float moveDist)
	{
		Vector3 result = startPos + moveDir * moveDist;
		Vector2 pos = new Vector2(startPos.x, startPos.z);
		Vector2 dir = new Vector2(moveDir.x, moveDir.z);
		Vector2 vector = pos + dir * moveDist;
		pos *= 1000f;
		vector *= 1000f;
		CRRegion regionIncludePoint = CloseRegionManager.Instance.hallLayout.GetRegionIncludePoint(pos);
		if (regionIncludePoint != null)
		{
			for (int i = 0; i < regionIncludePoint.withPoints.Count; i++)
			{
				CRPoint crpoint = regionIncludePoint.withPoints[i];
				CRPoint nextCrpoint = (i >= regionIncludePoint.withPoints.Count - 1) ? regionIncludePoint.withPoints[0] : regionIncludePoint.withPoints[i + 1];
				Vector2 v;
				int intersection = CRUtility.SegmentIntersection(pos, vector, crpoint.point, nextCrpoint.point, out v);
				if (1 == intersection)
				{
					v = pos + (v - pos) * 0.8f;
					result.x = v.x * 0.001f;
					result.z = v.y * 0.001f;
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Maps a Y angle to one axis direction after a single ±360 step: within 45 degrees of 0 gives
	/// +z, up to 135 gives +x, up to 225 gives -z, and below 315 gives -x. E.g. 90 gives (1,0,0)
	/// and 200 gives (0,0,-1).
	/// </summary>
	private Vector3 GetAnchorRotateDir(float rotateYAngle)
	{
		rotateYAngle = ((rotateYAngle >= 0f) ? ((rotateYAngle <= 360f) ? rotateYAngle : (rotateYAngle - 360f)) : (rotateYAngle + 360f));
		Vector3 result = Vector3.zero;
		if (rotateYAngle <= 45f || rotateYAngle >= 315f)
		{
			result.z = 1f;
		}
		else if (rotateYAngle < 135f)
		{
			result.x = 1f;
		}
		else if (rotateYAngle < 225f)
		{
			result.z = -1f;
		}
		else if (rotateYAngle < 315f)
		{
			result.x = -1f;
		}
		return result;
	}

	/// <summary>
	/// inWorld builds a new anchor from the area's world transform. Otherwise the area's live
	/// anchor is returned, so changes to it act on the area. Stage groups are not resolved to a
	/// child here.
	/// </summary>
	private AnchorObject GetAreaAnchor(WeddingAreaType areaType, bool inWorld = false)
	{
		AnchorObject result = null;
		for (int i = 0; i < this.m_AreaList.Count; i++)
		{
			WeddingArea weddingArea = this.m_AreaList[i];
			if (weddingArea.AreaType == areaType)
			{
				weddingArea = this.ChildWorkingArea(weddingArea, false);
				if (inWorld)
				{
					result = new AnchorObject();
					result.position = weddingArea.transform.position;
					result.rotation = weddingArea.transform.rotation.eulerAngles;
					result.scale = weddingArea.transform.lossyScale;
				}
				else
				{
					result = weddingArea.areaAnchor;
				}
				break;
			}
		}
		return result;
	}

	public void LoadTrussLightTimeline(string timelineName)
	{
		WeddingAreaTrussGroup weddingAreaTrussGroup = this.GetArea(WeddingAreaType.TrussLight, false) as WeddingAreaTrussGroup;
		weddingAreaTrussGroup.LoadTrussLightTimeline(timelineName);
	}

	public void PlayTrussLTimeline(bool isPlay = true)
	{
		WeddingAreaTrussGroup weddingAreaTrussGroup = this.GetArea(WeddingAreaType.TrussLight, false) as WeddingAreaTrussGroup;
		weddingAreaTrussGroup.PlayTrussLTimeline(isPlay);
	}

	/// <summary>
	/// Picks the stage-type group whose transform projects nearest the screen centre and lies in
	/// front of the main camera. The starting limit of 9,000,000 squared pixels means nothing
	/// beyond 3000 pixels counts. With ignoreEmptyArea, a group is skipped only when both its
	/// working child and its child for nextSeries hold no things. If nothing qualifies, the stage
	/// group is returned.
	/// </summary>
	public WeddingArea FindClosestCameraArea(bool ignoreEmptyArea, WeddingSeriesType nextSeries)
	{
		List<WeddingArea> areaList = this.AreaList;
		WeddingArea weddingArea = null;
		float minDistSq = 9000000f;
		float centerX = Screen.width * 0.5f;
		float centerY = Screen.height * 0.5f;
		foreach (WeddingArea area in areaList)
		{
			if (area.AreaType == WeddingAreaType.Stage || area.AreaType == WeddingAreaType.Welcome || area.AreaType == WeddingAreaType.Sign || area.AreaType == WeddingAreaType.Food)
			{
				Vector3 vector = Camera.main.WorldToScreenPoint(area.transform.position);
				if (vector.z > 0f && area.IsStageGroup())
				{
					bool isEmpty = false;
					if (ignoreEmptyArea)
					{
						isEmpty = true;
						WeddingAreaStageGroup weddingAreaStageGroup = area as WeddingAreaStageGroup;
						WeddingArea workingArea = weddingAreaStageGroup.WorkingArea;
						WeddingArea childArea = weddingAreaStageGroup.GetChildArea((int)nextSeries);
						if (workingArea != null && workingArea.GetThingCount() > 0)
						{
							isEmpty = false;
						}
						else if (childArea != null && childArea.GetThingCount() > 0)
						{
							isEmpty = false;
						}
					}
					if (!isEmpty)
					{
						float dx = vector.x - centerX;
						float dy = vector.y - centerY;
						float distSq = dx * dx + dy * dy;
						if (distSq < minDistSq)
						{
							weddingArea = area;
							minDistSq = distSq;
						}
					}
				}
			}
		}
		if (weddingArea == null)
		{
			weddingArea = this.GetArea(WeddingAreaType.Stage, false);
		}
		return weddingArea;
	}

	public static bool IsAreaStageGroup(WeddingAreaType areaType)
	{
		return areaType == WeddingAreaType.Stage || areaType == WeddingAreaType.Ceiling || areaType == WeddingAreaType.TCeiling || areaType == WeddingAreaType.Welcome || areaType == WeddingAreaType.Sign || areaType == WeddingAreaType.Food;
	}

	/// <summary>
	/// Walks up ParentThing links until an object of type Area is found; returns null if the chain
	/// ends first.
	/// </summary>
	public static WeddingArea GetThingArea(ThingObject to)
	{
		WeddingArea result = null;
		while (to != null && result == null)
		{
			if (to.ObjectType == ThingObjectType.Area)
			{
				result = (to as WeddingArea);
			}
			else
			{
				to = to.ParentThing;
			}
		}
		return result;
	}

	/// <summary>
	/// With useRecycle and a recycle area present, the thing is only reparented into the recycle
	/// bin and can be restored later. Otherwise it is removed from the area that contains it.
	/// </summary>
	public static void RemoveThingFromArea(ThingObject to, bool useRecycle = true)
	{
		if (useRecycle && WeddingAreaCase.m_RecycleArea != null)
		{
			to.ParentThing = WeddingAreaCase.m_RecycleArea;
			to.gameOjbect.transform.parent = to.ParentThing.transform;
		}
		else
		{
			WeddingArea thingArea = WeddingAreaCase.GetThingArea(to);
			if (thingArea != null)
			{
				thingArea.RemoveThing(to, true);
			}
		}
	}

	public static void RestoreThingFromRecycle(ThingObject to, ThingObject parent)
	{
		// Only things currently parented to the recycle area are moved back; any other thing is
		// left alone.
		if (to != null && to.ParentThing == WeddingAreaCase.m_RecycleArea)
		{
			to.ParentThing = parent;
			to.gameOjbect.transform.parent = to.ParentThing.transform;
		}
	}

	private static WeddingArea m_RecycleArea = null;

	private List<WeddingArea> m_AreaList = new List<WeddingArea>();

	/// <summary>
	/// Index into m_AreaList of the current top-level area; it starts at 0, the hall in InitCase
	/// order.
	/// </summary>
	private int m_WorkingAreaIdx;

	private WeddingSeriesType m_CurrentSeries;

	private bool m_IsHallMatchMode;

	private bool m_NotShowDecorate;

	/// <summary>
	/// Filled by SaveToXml and readable through AllThingIds.
	/// </summary>
	private List<string> m_AllThingIds = new List<string>();

	/// <summary>
	/// true while idle, so LoadedProgress reports 1 until a load starts.
	/// </summary>
	private bool m_IsLoadDone = true;

	private int m_LoadTotalCount;

	private int m_loadedCount;
}
