/*
 * Builds the decoration layout for one wall, ceiling or floor of the hall and hands it to the
 * shared CloseRegionDecorate. A single CloseRegionManager, created on first access, holds both the
 * hall layout and the decoration layout. Each StartDecorateLayout fetches the CRDecorate, empties
 * it when undecorated and rebuilds its border in the surface's local 2D plane. It then finds scene
 * things on that surface and passes them, with a position and facing, to InitWithDecorate. Layout
 * coordinates are scaled by 0.001 into scene units, and scene positions by 1000 back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace FenvoVan
{
	/* 허브 디자인의 관리자:
	 * 레이아웃(홀)의 그리기, 
	 * 데코의 그리기
	 */
	public class CloseRegionManager
	{
		private static CloseRegionManager _instance = null;
		public static CloseRegionManager Instance 
		{
			get 
			{
				if(_instance == null)
				{
					_instance = new CloseRegionManager ();
				}
				return _instance;
			}
		}
			
		private CloseRegionHall m_hallLayout = new CloseRegionHall();
		public CloseRegionHall hallLayout 
		{
			get
			{
				return m_hallLayout;
			}
		}
			
		private CloseRegionDecorate m_decorateLayout = new CloseRegionDecorate();
		public CloseRegionDecorate decorateLayout 
		{	
			get
			{
				return m_decorateLayout;
			}
		}

		/// <summary>
		/// The wall outline runs from startPoint, with x along the wall and y upward, giving a
		/// length-by-wallHeight rectangle with a notch for each door on the wall.
		/// </summary>
		public void StartDecorateLayout(CRLine wall, CRPoint startPoint, float wallHeight)
		{
			CRDecorate decorate = wall.GetDecorate (startPoint);

			if (!decorate.HasDecorated ()) {
				decorate.ClearData ();
			}

			decorate.ClearBorder ();

			if (decorate.borderPoints.Count <= 0) {
				// default border points
				float length = Vector2.Distance (wall.p1.point, wall.p2.point);
				Vector2 vDef0 = new Vector2 (0, 0);
				Vector2 vDef1 = new Vector2 (0, wallHeight);
				Vector2 vDef2 = new Vector2 (length, wallHeight);
				Vector2 vDef3 = new Vector2 (length, 0);
				decorate.borderPoints.Add (vDef0);
				decorate.borderPoints.Add (vDef1);
				decorate.borderPoints.Add (vDef2);
				decorate.borderPoints.Add (vDef3);
				// door rect
				List<Vector3> doorlist = new List<Vector3> ();
				Vector2 p1 = wall.p1.point; 
				Vector2 p2 = wall.p2.point; 
				for (int i = 0; i < m_hallLayout.thingList.Count; i++) {
					CRThing thing = m_hallLayout.thingList [i];
					if (thing.isDoor ()) {
						// X: 왼쪽에서 ~ 오른쪽: door width
						// Z: 바닥   ~ 윗쪽  : door height
						if (CRUtility.IsInRectangle (thing.position, p1, p2, 1)) {
							// l is the door's left edge measured from startPoint: a door centred
							// 3000 along with sizeX 900 gives x 2550 and y 3450; its height z is
							// at least 1000.
							float l = Vector2.Distance (thing.position, startPoint.point) - thing.sizeX * 0.5f;
							float z = Mathf.Max (1000, thing.sizeY);
							Vector3 item = new Vector3 (l, l + thing.sizeX, z);
							// The new door goes in front of the first listed door whose left edge
							// is left of l, or at the end when there is none.
							int index1 = doorlist.Count;
							for (int doorindex = 0; doorindex < doorlist.Count; doorindex++) {
								if(doorlist[doorindex].x < l)
								{
									index1 = doorindex;
									break;
								}						
							}
							if (index1 >= doorlist.Count) {
								doorlist.Add (item);
							} else {
								doorlist.Insert (index1, item);
							}
						}
					}					
				}
				// add door points
				for (int i = 0; i < doorlist.Count; i++) {
					Vector3 door = doorlist [i];
					Vector2 d0 = new Vector2 (door.y, 0);
					Vector2 d1 = new Vector2 (door.y, door.z);
					Vector2 d2 = new Vector2 (door.x, door.z);
					Vector2 d3 = new Vector2 (door.x, 0);
					decorate.borderPoints.Add (d0);
					decorate.borderPoints.Add (d1);
					decorate.borderPoints.Add (d2);
					decorate.borderPoints.Add (d3);
				}
			} 
				
			// around decorate things
			CRPoint wallStartPoint = startPoint;
			// The far end is whichever wall endpoint is not startPoint, so the wall's direction
			// follows the chosen start.
			CRPoint wallEndPoint = wallStartPoint == wall.p1 ? wall.p2 : wall.p1;
			WeddingArea area = WeddingManager.Instance.GetArea (WeddingAreaType.Decorate);
			List<ThingObject> wallDecorateThings = FindWallDecorateThings (area.ChildThings, wallStartPoint.point, wallEndPoint.point);

			// decorate position: wall startpoint, (x,0,y)
			Vector3 position = new Vector3 (startPoint.x, 0, startPoint.y);
			position = position * 0.001f;
			// decorate rotation: wall direction
			Vector2 wallDir = (wallEndPoint.point - wallStartPoint.point).normalized;
			Vector3 rotation = new Vector3 (wallDir.x, 0, wallDir.y);
			// Crossing the wall direction with down gives a horizontal normal: a wall along +x,
			// (1,0,0), yields (0,0,-1).
			rotation = Vector3.Cross (rotation, Vector3.down);
			m_decorateLayout.InitWithDecorate (CRDecorateType.Wall, decorate, position, rotation, wallDecorateThings);
		}

		public void StartDecorateLayout(CRRegion region, float wallHeight, bool isTop)
		{
			CRDecorate decorate = region.GetDecorate (isTop);
			Vector2 regionStartPoint = region.withPoints [0].point;
			regionStartPoint = region.boxMin;

			if (!decorate.HasDecorated ()) {
				decorate.ClearData ();	
			}

			decorate.ClearBorder ();
			if (decorate.borderPoints.Count <= 0) {
				// Border points are the region's points relative to boxMin, so the outline sits
				// near the local origin.
				for (int i = 0; i < region.withPoints.Count; i++) {
					decorate.borderPoints.Add (region.withPoints [i].point - regionStartPoint);
				}
			}

			List<ThingObject> ceilingThings = null;
			CRDecorateType decorateType = CRDecorateType.Ceiling;
			Vector3 forwardVec = Vector3.down;
			if (isTop) {
				WeddingArea area = WeddingManager.Instance.GetArea (WeddingAreaType.Decorate);
				ceilingThings = FindRegionDecorateThings (area.ChildThings, region);
				// A ceiling height under 0.1 falls back to the region's hallHeight scaled by
				// 0.001.
				if (wallHeight < 0.1f) {
					wallHeight = region.hallHeight * 0.001f;		
				}
			} 
			else {
				// Floors collect no things, face up and sit at height 0.
				ceilingThings = new List<ThingObject> ();
				decorateType = CRDecorateType.Floor;
				forwardVec = Vector3.up;
				wallHeight = 0;
			}


			// decorate position: region startpoint, (x, wall_height, z)
			regionStartPoint *= 0.001f;
			Vector3 position = new Vector3 (regionStartPoint.x, wallHeight, regionStartPoint.y);

			m_decorateLayout.InitWithDecorate (decorateType, decorate, position, forwardVec, ceilingThings);
		}

		public List<ThingObject> FindWallDecorateThings(List<ThingObject> thingList, Vector2 p1, Vector2 p2)
		{
			List<ThingObject> foundThings = new List<ThingObject> ();
			Vector2 line33_p1 = p1 * 1e-3f;
			Vector2 line33_p2 = p2 * 1e-3f;
			Vector2 vWallDir = (line33_p2 - line33_p1).normalized;
			// crossVec is perpendicular to the wall and 2 long, so the test segment reaches 2
			// scene units to either side of the thing.
			Vector2 crossVec = new Vector2 (vWallDir.y, -vWallDir.x) * 2; 
			crossVec = - crossVec;
			float wallAngle = CRUtility.LineAngle (line33_p1, line33_p2, line33_p1 - Vector2.right, false);
			if (wallAngle < 0) {
				wallAngle = wallAngle + 360;
			}

			foreach (ThingObject thing in thingList) {
				if (thing.PlaceType == ThingObjectPlaceType.Wall || thing.PlaceType == ThingObjectPlaceType.None) {
					Vector3 thingLocalRot = thing.gameObject.transform.localEulerAngles;
					float thingWallAngle = thingLocalRot.y;
					if (thingWallAngle < 0) {
						thingWallAngle = thingWallAngle + 360;
					}
					float absFactor = Mathf.Abs (wallAngle - thingWallAngle); 
					// Things turned more than 90 degrees from the wall angle are skipped: with a
					// wall at 10, a thing at 350 differs by 340 and stays, while one at 190
					// differs by 180 and is skipped.
					if (absFactor > 90 && absFactor < 270) {
						continue;
					}
					Vector3 vCenter = thing.gameObject.transform.localPosition;
					Vector2 thingPoint = new Vector2 (vCenter.x, vCenter.z);
					// A thing is kept when IsSegmentIntersect returns 1 for the wall and the
					// segment through the thing across the wall.
					if (CRUtility.IsSegmentIntersect (line33_p1, line33_p2, thingPoint - crossVec, thingPoint + crossVec, false, 0.01f) == 1) {
						foundThings.Add (thing);
					}
				}
			}

			return foundThings;
		}
			

		/// <summary>
		/// Keeps ceiling things whose position, scaled by 1000 into layout units, lies within the
		/// region's bounding box and then inside the region itself.
		/// </summary>
		public List<ThingObject> FindRegionDecorateThings(List<ThingObject> thingList, CRRegion region)
		{
			List<ThingObject> foundThings = new List<ThingObject> ();

			Vector2 region_min = region.boxMin;
			Vector2 region_max = region.boxMax; 

			foreach (ThingObject thing in thingList) {
				if (thing.PlaceType == ThingObjectPlaceType.Ceiling) {
					Vector3 thingPosition = thing.gameObject.transform.localPosition;
					Vector2 thingPoint = new Vector2 (thingPosition.x, thingPosition.z) * 1000;
					if (CRUtility.IsInRectangle (thingPoint, region_min, region_max, 1) && region.IsInRegion (thingPoint, false)) {
						foundThings.Add (thing);
					}
				}
			}

			return foundThings;
		}
	}
}
