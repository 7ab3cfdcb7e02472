/*
 * Keeps a 2D editing model of a wall, floor or ceiling decoration in step with objects in the 3D
 * scene. Points, lines and regions come from a CRDecorate and are kept in the base-class lists,
 * while m_ThingList and m_ThingObjectList pair each 2D thing with its 3D object by index.
 * InitWithDecorate must run first: it sets up the plane frame that ThingPosition2Plane and
 * ThingPosition2World use to convert between world units and plane units scaled by 1000, fires Add
 * events and saves a first undo action. Later edits to position, size, rotation or region height
 * update both the 2D record and its 3D object. SaveToSlice and LoadFromSlice store and rebuild the
 * geometry as point indexes for undo, and LoadThingFromSlice replays thing additions and
 * deletions.
 */
namespace FenvoVan
{
	public class CloseRegionDecorate: CloseRegionBase
	{
		private CRDecorateType m_DecorateType;
		private CRDecorate m_DecorateData;
		/// <summary>
		/// Parallel to m_ThingObjectList: entry i here describes the 3D object at index i there.
		/// Lookups by index first check that the two counts match and log a warning if they don't.
		/// </summary>
		private System.Collections.Generic.List<CRThing> m_ThingList = new System.Collections.Generic.List<CRThing>();
		private System.Collections.Generic.List<ThingObject> m_ThingObjectList = new System.Collections.Generic.List<ThingObject>();
		/// <summary>
		/// Origin of the plane frame; world positions are taken relative to it before rotating into
		/// plane axes.
		/// </summary>
		private UnityEngine.Vector3 m_StartPosition = UnityEngine.Vector3.zero;
		private UnityEngine.Vector3 m_PlaneDirection = UnityEngine.Vector3.forward;
		/// <summary>
		/// Turns world offsets into plane axes; for walls it rotates the plane direction onto
		/// Vector3.back, and m_Plane2WorldRotation undoes it.
		/// </summary>
		private UnityEngine.Quaternion m_World2PlaneRotation = UnityEngine.Quaternion.identity;
		private UnityEngine.Quaternion m_Plane2WorldRotation = UnityEngine.Quaternion.identity;
		/// <summary>
		/// Euler angles given to newly loaded 3D objects; for walls the y angle is 180 minus the
		/// plane angle, otherwise zero.
		/// </summary>
		private UnityEngine.Vector3 m_Thing2WorldRotation = UnityEngine.Vector3.zero;

		public CloseRegionDecorate() : base(true)
		{
		}

		public System.Collections.Generic.List<CRThing> thingList
		{
			get { return m_ThingList; }
		}

		private event CloseRegionDecorate.CRThingEventHandler m_ThingEvent;

		public void RegisterThingEvent(CloseRegionDecorate.CRThingEventHandler handler, string name)
		{
			m_ThingEvent += handler;
			UnityEngine.Debug.Log("[+] Decorate Thing Event: " + name);
		}

		public void UnregisterThingEvent(CloseRegionDecorate.CRThingEventHandler handler, string name)
		{
			m_ThingEvent -= handler;
			UnityEngine.Debug.Log("[-] Decorate Thing Event: " + name);
		}

		/// <summary>
		/// The thing is logged before the null check on handlers, so it must not be null.
		/// </summary>
		private void DoThingEvent(CRThing thing, CREventType type)
		{
			UnityEngine.Debug.Log("thing event: " + type + " - " + thing.ToString());
			if (m_ThingEvent != null)
			{
				m_ThingEvent(thing, type);
			}
		}

		private event CloseRegionDecorate.CRMatEventHandler m_MatEvent;

		public void RegisterMatEvent(CloseRegionDecorate.CRMatEventHandler handler, string name)
		{
			m_MatEvent += handler;
			UnityEngine.Debug.Log("[+] Decorate Mat Event: " + name);
		}

		public void UnregisterMatEvent(CloseRegionDecorate.CRMatEventHandler handler, string name)
		{
			m_MatEvent -= handler;
			UnityEngine.Debug.Log("[-] Decorate Mat Event: " + name);
		}

		/// <summary>
		/// Handlers get the current decorate data with the region; before InitWithDecorate that
		/// data is still null.
		/// </summary>
		public void DoMatEvent(CRRegion region, CREventType type)
		{
			UnityEngine.Debug.Log("mat event: " + type + " - " + region.ToString());
			if (m_MatEvent != null)
			{
				m_MatEvent(m_DecorateData, region, type);
			}
		}

		public void InitWithDecorate(CRDecorateType decorateType, CRDecorate decorateData, UnityEngine.Vector3 startPos, UnityEngine.Vector3 planeDir, System.Collections.Generic.List<ThingObject> thingObjects)
		{
			// Undo history is reset before any state is rebuilt, so the SaveAction at the end
			// records the first state of the new session.
			CRUndoManager.Instance.isDecorateMode = true;
			CRUndoManager.Instance.Reset();
			m_IsEdited = false;
			m_DecorateType = decorateType;
			m_DecorateData = decorateData;
			m_ThingList.Clear();
			// The old list is cleared only when the caller passed a different list; clearing the
			// same instance would empty thingObjects before it is read below.
			if (m_ThingObjectList != thingObjects)
			{
				m_ThingObjectList.Clear();
			}
			m_StartPosition = startPos;
			m_PlaneDirection = planeDir.normalized;
			if (decorateType == CRDecorateType.Wall)
			{
				// Example: planeDir = Vector3.right gives an angle of 90, so the world-to-plane
				// rotation turns right onto back and loaded things get a y rotation of 90.
				float angle = UnityEngine.Vector3.SignedAngle(m_PlaneDirection, UnityEngine.Vector3.back, UnityEngine.Vector3.up);
				m_World2PlaneRotation = UnityEngine.Quaternion.Euler(0f, angle, 0f);
				m_Plane2WorldRotation = UnityEngine.Quaternion.Euler(0f, -angle, 0f);
				m_Thing2WorldRotation = new UnityEngine.Vector3(0f, 180f - angle, 0f);
			}
			else
			{
				m_World2PlaneRotation = UnityEngine.Quaternion.identity;
				m_Plane2WorldRotation = UnityEngine.Quaternion.identity;
				m_Thing2WorldRotation = UnityEngine.Vector3.zero;
			}
			decorateData.InitWithBorder();
			m_PointList = decorateData.pointList;
			m_LineList = decorateData.lineList;
			m_RegionList = decorateData.regionList;
			m_tmpPointIdx = decorateData.tmpPointIdx;
			// Runs once per decorate data: every line along the outer border, from point i to i+1
			// and wrapping the last point back to the first, is made immovable. The flag stops
			// this from repeating on later inits.
			if (!decorateData.isBorderPropertyInit)
			{
				CRRegion border = FindOuterBorderRegion(0);
				for (int i = 0; i < border.withPoints.Count; i++)
				{
					CRPoint current = border.withPoints[i];
					CRPoint next = i < border.withPoints.Count - 1 ? border.withPoints[i + 1] : border.withPoints[0];
					CRLine line = current.GetLine(next);
					if (line != null)
					{
						line.isMoveable = false;
					}
				}
				decorateData.isBorderPropertyInit = true;
			}
			m_ThingObjectList = thingObjects;
			// 2D things are rebuilt from the 3D objects' current transforms, so the two lists
			// start out aligned by index.
			foreach (ThingObject thingObject in m_ThingObjectList)
			{
				CRThing thing = CreateThing2DFrom3D(thingObject);
				m_ThingList.Add(thing);
			}
			// Every element is announced as added, then a single Finish line event with a null
			// line follows the batch.
			foreach (CRPoint point in m_PointList)
			{
				DoPointEvent(point, CREventType.Add, true);
			}
			foreach (CRLine line in m_LineList)
			{
				DoLineEvent(line, CREventType.Add, true);
			}
			foreach (CRRegion region in m_RegionList)
			{
				DoRegionEvent(region, CREventType.Add, true);
			}
			foreach (CRThing thing in m_ThingList)
			{
				DoThingEvent(thing, CREventType.Add);
			}
			DoLineEvent(null, CREventType.Finish, true);
			CRUndoManager.Instance.SaveAction(true);
		}

		public void ClearAll()
		{
			// Each 3D thing is removed from its area and both lists are emptied, so the lists stay
			// aligned. Listeners get no thing events here.
			ClearBase();
			foreach (ThingObject thingObject in m_ThingObjectList)
			{
				WeddingArea area = WeddingAreaCase.GetThingArea(thingObject);
				if (area != null)
				{
					area.RemoveThing(thingObject, true);
				}
			}
			m_ThingList.Clear();
			m_ThingObjectList.Clear();
			if (m_DecorateData != null)
			{
				// Material data is cleared and the border is set up again, then the base-class
				// geometry is announced again as added.
				m_DecorateData.baseMaterial.Clear();
				m_DecorateData.InitWithBorder();
			}
			foreach (CRPoint point in m_PointList)
			{
				DoPointEvent(point, CREventType.Add, true);
			}
			foreach (CRLine line in m_LineList)
			{
				DoLineEvent(line, CREventType.Add, true);
			}
			foreach (CRRegion region in m_RegionList)
			{
				DoRegionEvent(region, CREventType.Add, true);
			}
			DoLineEvent(null, CREventType.Finish, true);
		}

		/// <summary>
		/// Every thing whose 2D position lies inside the region is moved in 3D to the region's new
		/// height plus the thing's own offset. The 3D object is found at the same index, which
		/// relies on the lists being aligned.
		/// </summary>
		public void SetRegionAttributeRaise(CRRegion r1, float height)
		{
			r1.raisedHeight = height;
			for (int i = 0; i < m_ThingList.Count; i++)
			{
				CRThing thing = m_ThingList[i];
				if (r1.IsInRegion(thing.position, false))
				{
					float raised = r1.raisedHeight;
					ThingObject thingObject = m_ThingObjectList[i];
					thingObject.transform.localPosition = ThingPosition2World(thing.position, raised + thing.offsetHeight);
				}
			}
			DoRegionEvent(r1, CREventType.Attribute, true);
		}

		public void SetRegionAttributeType(CRRegion r1, int regionType)
		{
			r1.regionType = regionType;
			DoRegionEvent(r1, CREventType.Attribute, true);
		}

		/// <summary>
		/// Returns null if the 3D object fails to load. Otherwise the new 2D thing starts at the
		/// plane origin with sizes taken from the object, and the placement type follows the
		/// decorate type.
		/// </summary>
		public CRThing LoadThing(RDThingItem item)
		{
			CRThing thing = null;
			ThingObject thingObject = ThingManager.LoadThing(item, WeddingManager.Instance.GetArea(WeddingAreaType.Decorate), true);
			if (thingObject != null)
			{
				thingObject.transform.localRotation = UnityEngine.Quaternion.Euler(m_Thing2WorldRotation);
				if (m_DecorateType == CRDecorateType.Wall)
				{
					thingObject.PlaceType = ThingObjectPlaceType.Wall;
				}
				else if (m_DecorateType == CRDecorateType.Ceiling)
				{
					thingObject.PlaceType = ThingObjectPlaceType.Ceiling;
				}
				else if (m_DecorateType == CRDecorateType.Floor)
				{
					thingObject.PlaceType = ThingObjectPlaceType.Floor;
				}
				else
				{
					thingObject.PlaceType = ThingObjectPlaceType.Hall;
				}
				m_ThingObjectList.Add(thingObject);
				thing = new CRThing(CRThingType.SkyElement, 0f, 0f, 0f, UnityEngine.Vector2.one, 0f);
				UnityEngine.Vector2 size = thingObject.Size;
				float sizeHeight = thingObject.Size.z;
				// On a wall, plane x,y are the object's x,y and its depth is z. On floors and
				// ceilings plane y is the object's z and its height is y. Example: Size (0.5, 2,
				// 0.3) on a floor gives size (500, 300) and sizeHeight 2000.
				if (m_DecorateType != CRDecorateType.Wall)
				{
					size.y = thingObject.Size.z;
					sizeHeight = thingObject.Size.y;
				}
				thing.size = size * 1000f;
				thing.sizeHeight = sizeHeight * 1000f;
				thing.thing3d = thingObject;
				m_ThingList.Add(thing);
				// An Add action is recorded as a StartAction/EndAction pair.
				CRUndoManager.Instance.StartAction(thingObject, CRUndoManager.ActionType.Add);
				CRUndoManager.Instance.EndAction();
			}
			return thing;
		}

		/// <summary>
		/// Returns false if the thing is not tracked. When the lists are aligned, the 3D object is
		/// taken out of its area, inside an undo Delete action when bUsingUndo is set. The 2D entry
		/// is removed even when the counts differ.
		/// </summary>
		public bool DeleteThing(CRThing thing, bool bUsingUndo = true)
		{
			int idx = GetThingIdx(thing);
			if (idx >= 0)
			{
				if (m_ThingList.Count == m_ThingObjectList.Count)
				{
					ThingObject thingObject = m_ThingObjectList[idx];
					m_ThingObjectList.RemoveAt(idx);
					if (bUsingUndo)
					{
						CRUndoManager.Instance.StartAction(thingObject, CRUndoManager.ActionType.Delete);
					}
					WeddingAreaCase.RemoveThingFromArea(thingObject, true);
					if (bUsingUndo)
					{
						CRUndoManager.Instance.EndAction();
					}
				}
				else
				{
					HBLog.Warning("warning: decorate thing list is wrong: " + m_ThingList.Count + " /" + m_ThingObjectList.Count, null);
				}
				m_ThingList.RemoveAt(idx);
				return true;
			}
			return false;
		}

		/// <summary>
		/// For walls the rotation about z gives the in-plane angle, otherwise the rotation about y
		/// does. Size components are made absolute so mirrored objects still give positive sizes.
		/// </summary>
		private CRThing CreateThing2DFrom3D(ThingObject to)
		{
			UnityEngine.Vector2 planePos = ThingPosition2Plane(to.transform.localPosition);
			UnityEngine.Vector3 euler = to.transform.localEulerAngles;
			float angle = m_DecorateType == CRDecorateType.Wall ? euler.z : euler.y;
			CRThing thing = new CRThing(CRThingType.SkyElement, planePos.x, planePos.y, angle, UnityEngine.Vector2.one, 0f);
			UnityEngine.Vector3 size3d = to.Size;
			size3d = ExtensionsVector3.Abs(size3d);
			UnityEngine.Vector2 size = size3d;
			float sizeHeight = size3d.z;
			if (m_DecorateType != CRDecorateType.Wall)
			{
				size.y = size3d.z;
				sizeHeight = size3d.y;
			}
			thing.size = size * 1000f;
			thing.sizeHeight = sizeHeight * 1000f;
			thing.thing3d = to;
			return thing;
		}

		/// <summary>
		/// Drops the axis that points out of the plane (z for walls, y otherwise) and scales to
		/// plane units. Example on a floor: start (1,3,2), position (1.5,0,2.25) gives offset
		/// (0.5,-3,0.25) and plane position (500,250).
		/// </summary>
		private UnityEngine.Vector2 ThingPosition2Plane(UnityEngine.Vector3 position)
		{
			UnityEngine.Vector3 local = position - m_StartPosition;
			local = m_World2PlaneRotation * local;
			UnityEngine.Vector2 result = local;
			if (m_DecorateType != CRDecorateType.Wall)
			{
				result.y = local.z;
			}
			result *= 1000f;
			return result;
		}

		/// <summary>
		/// Inverse of ThingPosition2Plane; height is placed negative along the dropped axis.
		/// Example on a floor: start (1,3,2), plane (500,250), height 3000 gives (0.5,-3,0.25) plus
		/// start = (1.5,0,2.25).
		/// </summary>
		private UnityEngine.Vector3 ThingPosition2World(UnityEngine.Vector2 position, float height)
		{
			UnityEngine.Vector3 result = position;
			result.z = -height;
			if (m_DecorateType != CRDecorateType.Wall)
			{
				result.z = result.y;
				result.y = -height;
			}
			result *= 0.001f;
			result = m_Plane2WorldRotation * result;
			result += m_StartPosition;
			return result;
		}

		public void SetThingPosition(CRThing thing, UnityEngine.Vector2 position, bool bHeight = false, float heightOffset = 0)
		{
			thing.x = position.x;
			thing.y = position.y;
			if (bHeight)
			{
				// The offset is capped at the start height in plane units, but only when that
				// height is above 1. Example: a start y of 2.8 caps offsets at 2800.
				float maxHeight = m_StartPosition.y * 1000f;
				if (maxHeight > 1f && heightOffset > maxHeight)
				{
					heightOffset = maxHeight;
				}
				thing.offsetHeight = heightOffset;
			}
			ThingObject thingObject = GetThingObject(thing);
			if (thingObject != null)
			{
				// Height comes from the region under the new position, or 0 outside any region,
				// plus the thing's offset.
				CRRegion region = GetRegionIncludePoint(thing.position);
				float raised = region != null ? region.raisedHeight : 0f;
				thingObject.transform.localPosition = ThingPosition2World(position, raised + thing.offsetHeight);
			}
		}

		/// <summary>
		/// Size is in plane units. A height of 1 or less leaves sizeHeight and the height scale
		/// unchanged.
		/// </summary>
		public void SetThingSize(CRThing thing, UnityEngine.Vector2 size, float height = 0)
		{
			thing.size = size;
			if (height > 1f)
			{
				thing.sizeHeight = height;
			}
			ThingObject thingObject = GetThingObject(thing);
			if (thingObject != null)
			{
				UnityEngine.Vector3 localScale = thingObject.transform.localScale;
				UnityEngine.Vector3 scale = UnityEngine.Vector3.one;
				UnityEngine.Vector3 objectSize = thingObject.Size;
				// Each axis gets a ratio of target size to the object's Size, which then
				// multiplies the current scale. Example: on a wall, Size.x 0.5 and a target width
				// of 1000 give a ratio of 2, doubling localScale.x.
				UnityEngine.Vector3 targetSize = size * 0.001f;
				scale.x = targetSize.x / objectSize.x;
				if (m_DecorateType != CRDecorateType.Wall)
				{
					scale.z = targetSize.y / objectSize.z;
					if (height > 1f)
					{
						scale.y = height * 0.001f / objectSize.y;
					}
				}
				else
				{
					scale.y = targetSize.y / objectSize.y;
					if (height > 1f)
					{
						scale.z = height * 0.001f / objectSize.z;
					}
				}
				thingObject.transform.localScale = UnityEngine.Vector3.Scale(localScale, scale);
			}
		}

		public void SetThingRotation(CRThing thing, float rotateAngle)
		{
			thing.rotateAngle = rotateAngle;
			ThingObject thingObject = GetThingObject(thing);
			if (thingObject != null)
			{
				UnityEngine.Quaternion rotation = UnityEngine.Quaternion.identity;
				// Wall things keep their facing angle about y and spin about z; other things spin
				// about y.
				if (m_DecorateType == CRDecorateType.Wall)
				{
					rotation = UnityEngine.Quaternion.Euler(0f, m_Thing2WorldRotation.y, rotateAngle);
				}
				else
				{
					rotation = UnityEngine.Quaternion.Euler(0f, rotateAngle, 0f);
				}
				thingObject.transform.localRotation = rotation;
			}
		}

		/// <summary>
		/// Returns null when the thing is not tracked or when the two lists differ in length.
		/// </summary>
		public ThingObject GetThingObject(CRThing thing)
		{
			ThingObject result = null;
			if (m_ThingList.Count == m_ThingObjectList.Count)
			{
				int idx = GetThingIdx(thing);
				if (idx >= 0)
				{
					result = m_ThingObjectList[idx];
				}
			}
			else
			{
				HBLog.Warning("warning: decorate thing list is wrong: " + m_ThingList.Count + " /" + m_ThingObjectList.Count, null);
			}
			return result;
		}

		public CRThing GetThing2D(ThingObject to)
		{
			CRThing result = null;
			if (m_ThingList.Count == m_ThingObjectList.Count)
			{
				int idx = GetThingIdx(to);
				if (idx >= 0)
				{
					result = m_ThingList[idx];
				}
			}
			else
			{
				HBLog.Warning("warning: decorate thing list is wrong: " + m_ThingList.Count + " /" + m_ThingObjectList.Count, null);
			}
			return result;
		}

		private int GetThingIdx(CRThing thing)
		{
			int result = -1;
			for (int i = 0; i < m_ThingList.Count; i++)
			{
				// The casts to object force a reference comparison, so any == overload on CRThing
				// is bypassed.
				if ((object)m_ThingList[i] == (object)thing)
				{
					result = i;
					break;
				}
			}
			return result;
		}

		private int GetThingIdx(ThingObject to)
		{
			int result = -1;
			for (int i = 0; i < m_ThingObjectList.Count; i++)
			{
				if (m_ThingObjectList[i] == to)
				{
					result = i;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// The clone is added to both lists only if it has a 3D object; otherwise it is returned
		/// but not tracked.
		/// </summary>
		public CRThing CopyThing(CRThing selectedThing)
		{
			CRThing copy = selectedThing.Clone();
			if (copy.thing3d != null)
			{
				m_ThingObjectList.Add(copy.thing3d);
				m_ThingList.Add(copy);
			}
			return copy;
		}

		/// <summary>
		/// Snaps pos to other things lying within 600 plane units on an axis. Return codes: 1 = one
		/// thing is close on both axes, 2 = x and y snap to different things, 3 = only x snaps, 4 =
		/// only y snaps, 0 = no snap, with targetPos equal to pos.
		/// </summary>
		public int GetThingAdsorption(UnityEngine.Vector2 pos, out UnityEngine.Vector2 targetPos, out UnityEngine.Vector2 AdsorbedXY, CRThing ignoreThing = null)
		{
			int result = 0;
			bool adsorbedBoth = false;
			bool foundX = false;
			bool foundY = false;
			float bestDistY = 0f;
			float bestDistX = 0f;
			float targetX = pos.x;
			float targetY = pos.y;
			float adsorbedX = 0f;
			float adsorbedY = 0f;
			float threshold = 600f;
			foreach (CRThing thing in m_ThingList)
			{
				if (ignoreThing != null && (object)ignoreThing == (object)thing)
				{
					continue;
				}
				if (adsorbedBoth)
				{
					break;
				}
				float dx = UnityEngine.Mathf.Abs(thing.x - pos.x);
				float dy = UnityEngine.Mathf.Abs(thing.y - pos.y);
				bool updateX = false;
				bool updateY = false;
				// x snaps to the first thing close in x, or to a later one nearer in y. That
				// thing's y goes to AdsorbedXY.y. Example: pos (1000,1000) and a thing at
				// (1200,5000) give targetX 1200 and result 3.
				if (dx < threshold)
				{
					if (!foundX)
					{
						foundX = true;
						updateX = true;
					}
					else if (dy < bestDistY)
					{
						updateX = true;
					}
					if (updateX)
					{
						bestDistY = dy;
						targetX = thing.x;
						adsorbedY = thing.y;
						// A candidate close on both axes ends the search at the start of the next
						// iteration.
						if (bestDistY < threshold)
						{
							adsorbedBoth = true;
						}
					}
				}
				if (dy < threshold)
				{
					if (!foundY)
					{
						foundY = true;
						updateY = true;
					}
					else if (dx < bestDistX)
					{
						updateY = true;
					}
					if (updateY)
					{
						bestDistX = dx;
						targetY = thing.y;
						adsorbedX = thing.x;
						if (bestDistX < threshold)
						{
							adsorbedBoth = true;
						}
					}
				}
			}
			targetPos.x = targetX;
			targetPos.y = targetY;
			AdsorbedXY.x = adsorbedX;
			AdsorbedXY.y = adsorbedY;
			if (adsorbedBoth)
			{
				result = 1;
			}
			else if (foundX && foundY)
			{
				result = 2;
			}
			else if (foundX)
			{
				result = 3;
			}
			else if (foundY)
			{
				result = 4;
			}
			return result;
		}

		public CRUndoSlice SaveToSlice()
		{
			System.Collections.Generic.List<CRPoint> points = pointList;
			System.Collections.Generic.List<CRLine> lines = lineList;
			System.Collections.Generic.List<CRRegion> regions = regionList;
			System.Collections.Generic.List<CRThing> things = thingList;
			CRUndoSlice slice = new CRUndoSlice();
			slice.m_points = new UnityEngine.Vector2[points.Count];
			for (int i = 0; i < points.Count; i++)
			{
				// Each point is stamped with its list index, so lines and regions can be stored as
				// indexes. This changes tempIdx on the live points.
				points[i].tempIdx = i;
				slice.m_points[i] = points[i].point;
			}
			slice.m_lines = new CRUndoLine[lines.Count];
			for (int i = 0; i < lines.Count; i++)
			{
				CRLine line = lines[i];
				CRUndoLine undoLine = new CRUndoLine();
				undoLine.m_p1 = line.p1.tempIdx;
				undoLine.m_p2 = line.p2.tempIdx;
				undoLine.m_isMoveable = line.isMoveable;
				slice.m_lines[i] = undoLine;
			}
			slice.m_regions = new CRUndoRegion[regions.Count];
			for (int i = 0; i < regions.Count; i++)
			{
				CRRegion region = regions[i];
				CRUndoRegion undoRegion = new CRUndoRegion();
				undoRegion.m_points = new int[region.withPoints.Count];
				for (int j = 0; j < region.withPoints.Count; j++)
				{
					undoRegion.m_points[j] = region.withPoints[j].tempIdx;
					// The check only catches indexes outside the list.
					if (undoRegion.m_points[j] < 0 || undoRegion.m_points[j] >= points.Count)
					{
						UnityEngine.Debug.LogWarning("Warnning: invalid point index " + undoRegion.m_points[j] + " " + region.withPoints[j].ToString());
					}
				}
				undoRegion.m_regionType = region.regionType;
				undoRegion.m_raisedHeight = region.raisedHeight;
				undoRegion.m_material = region.material;
				slice.m_regions[i] = undoRegion;
			}
			return slice;
		}

		public void LoadFromSlice(CRUndoSlice slice)
		{
			// The base geometry is cleared even when slice is null; then nothing is rebuilt and
			// m_IsEdited stays unchanged.
			ClearBase();
			if (slice != null)
			{
				UnityEngine.Vector2[] points = slice.m_points;
				// Points are added first, in saved order, because line and region indexes are
				// resolved against pointList afterwards.
				for (int i = 0; i < points.Length; i++)
				{
					AddPointNoAdsorption(points[i].x, points[i].y, string.Empty, true);
				}
				foreach (CRUndoLine undoLine in slice.m_lines)
				{
					// Lines with out-of-range indexes are skipped with a warning.
					if (undoLine.m_p1 >= 0 && undoLine.m_p1 < pointList.Count && undoLine.m_p2 >= 0 && undoLine.m_p2 < pointList.Count)
					{
						CRLine line = AddLine(pointList[undoLine.m_p1], pointList[undoLine.m_p2], string.Empty, true);
						line.isNewLine = false;
						line.isMoveable = undoLine.m_isMoveable;
					}
					else
					{
						UnityEngine.Debug.LogWarning("Warnning: invalid point index for line " + undoLine.m_p1 + "/" + undoLine.m_p2);
					}
				}
				foreach (CRUndoRegion undoRegion in slice.m_regions)
				{
					CRRegion region = new CRRegion(isDecorate, string.Empty);
					for (int i = 0; i < undoRegion.m_points.Length; i++)
					{
						int pointIdx = undoRegion.m_points[i];
						if (pointIdx >= 0 && pointIdx < pointList.Count)
						{
							region.AddPoint(pointList[pointIdx]);
						}
						else
						{
							UnityEngine.Debug.LogWarning("Warnning: invalid point index " + pointIdx);
						}
					}
					region.regionType = undoRegion.m_regionType;
					region.raisedHeight = undoRegion.m_raisedHeight;
					region.material = undoRegion.m_material;
					// Invalid point indexes are dropped, and a region is added only if at least
					// three points remain.
					if (region.withPoints.Count >= 3)
					{
						AddRegion(region, true);
					}
				}
				DoLineEvent(null, CREventType.Finish, true);
				m_IsEdited = true;
				UnityEngine.Debug.Log("<<< close region num: " + regionList.Count + "  pc: " + pointList.Count + "  lc: " + lineList.Count);
			}
		}

		/// <summary>
		/// isAdd takes precedence over isDelete; with neither set, only a Modify event is sent for
		/// the existing thing.
		/// </summary>
		public void LoadThingFromSlice(ThingObject to, bool isAdd, bool isDelete)
		{
			if (to != null)
			{
				CRThing thing = null;
				CREventType eventType = CREventType.Modify;
				if (isAdd)
				{
					WeddingArea area = WeddingManager.Instance.GetArea(WeddingAreaType.Decorate);
					// The object is restored from the recycle into the Decorate area and appended
					// to both lists, keeping them aligned.
					WeddingAreaCase.RestoreThingFromRecycle(to, area);
					thing = CreateThing2DFrom3D(to);
					m_ThingList.Add(thing);
					m_ThingObjectList.Add(to);
					eventType = CREventType.Add;
				}
				else if (isDelete)
				{
					thing = GetThing2D(to);
					// Passes false so no new undo action is recorded while a slice is replayed.
					// The event below is then sent for a thing that is no longer in the lists.
					DeleteThing(thing, false);
					eventType = CREventType.Delete;
				}
				else
				{
					thing = GetThing2D(to);
				}
				if (thing != null)
				{
					DoThingEvent(thing, eventType);
				}
			}
		}

		/// <summary>
		/// Handlers receive the decorate data along with the region, as sent by DoMatEvent.
		/// </summary>
		public delegate void CRMatEventHandler(CRDecorate decorate, CRRegion region, CREventType type);
		public delegate void CRThingEventHandler(CRThing thing, CREventType type);
	}
}
