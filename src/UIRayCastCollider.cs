/*
 * Routes pointer events on 2D layout elements (lines, points, planes and the UI root) to the
 * hall-layout or area-divide editor, chosen by FindUIObject.drawLineType. Every drag event goes
 * through SetPosition. The first call, from OnBeginDrag with isDrag false, starts moving the line;
 * later OnDrag calls set isDrag true and send projected positions to MovingLine; OnEndDrag then
 * calls EndMoveLine. Click, enter and exit select or highlight an element, or restore its colour
 * and width. They do nothing while dragging or while a PointLine or CopyMeasuring brush is active.
 */
using System;
using DrawLineUtility;
using FenvoVan;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIRayCastCollider : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IEventSystemHandler
{
	/// <summary>
	/// Static, so one flag is shared by every instance. OnDrag sets it; OnBeginDrag and OnEndDrag
	/// clear it. The click, enter and exit handlers check it so they ignore events that belong to a
	/// drag.
	/// </summary>
	private static bool isDrag;

	/// <summary>
	/// Read only by area-divide plane clicks: false suppresses one plane selection, and the click
	/// then resets it to true.
	/// </summary>
	public static bool isCanSelect = true;

	/// <summary>
	/// Hover highlight colour that OnPointerEnter applies to points and lines.
	/// </summary>
	private Color heightColor = new Color(0.7607843f, 0.87058824f, 1f, 1f);

	/// <summary>
	/// Screen-pixel offset of the delete tip: 30 right of the cursor and 10 below it.
	/// </summary>
	private Vector2 offPos = new Vector2(30f, 10f);

	public void OnBeginDrag(PointerEventData eventData)
	{
		// Clearing the flag first makes this SetPosition call take the StartMoveLine branch
		// instead of MovingLine.
		isDrag = false;
		SetPosition(eventData);
	}

	public void OnDrag(PointerEventData eventData)
	{
		// Set before SetPosition so the call moves the line, and set for any button even though
		// only the left button moves it.
		isDrag = true;
		if (eventData.button == PointerEventData.InputButton.Left)
		{
			SetPosition(eventData);
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		// Runs while isDrag is still true, so the last MovingLine update lands before EndMoveLine
		// commits the move.
		SetPosition(eventData);
		isDrag = false;
		if (FindUIObject.drawLineType == DrawLineType.HallLayout)
		{
			// After a hall-layout move is committed, the stage area labels are repositioned.
			CloseRegionManager.Instance.hallLayout.EndMoveLine(true);
			OperationControll.SetStageAreaLablePos();
		}
		else if (FindUIObject.drawLineType == DrawLineType.AreaDivide)
		{
			CloseRegionManager.Instance.decorateLayout.EndMoveLine(true);
		}
	}

	private void Start()
	{
	}

	private void SetPosition(PointerEventData eventData)
	{
		if (FindUIObject.drawLineType == DrawLineType.HallLayout)
		{
			// In hall layout, the point-line and copy-measuring brushes, or more than one touch,
			// block any move.
			if (PointLineManage.brushType == PointLineManage.BrushType.PointLine || PointLineManage.brushType == PointLineManage.BrushType.CopyMeasuring || Input.touchCount > 1)
			{
				return;
			}
		}
		else if (FindUIObject.drawLineType == DrawLineType.AreaDivide && (DivideManage.brushType == DivideManage.BrushType.PointLine || DivideManage.brushType == DivideManage.BrushType.CopyMeasuring || Input.touchCount > 1))
		{
			return;
		}
		RectTransform rect = GetComponent<RectTransform>();
		Vector3 worldPoint = Vector3.zero;
		// Modes other than 0 and AreaDivide are not handled here.
		if (FindUIObject.drawLineType != 0 && FindUIObject.drawLineType != DrawLineType.AreaDivide)
		{
			return;
		}
		UILine line = GetComponent<UILine>();
		// Needs a UILine on this object and the pointer projected onto the rect's plane, so
		// points, planes and the root stop here.
		if (!(line && RectTransformUtility.ScreenPointToWorldPointInRectangle(rect, eventData.position, eventData.pressEventCamera, out worldPoint)))
		{
			return;
		}
		if (isDrag)
		{
			if (line.StartPoint != null && line.EndPoint != null)
			{
				Vector3 position = line.StartPoint.transform.position;
				Vector3 position2 = line.EndPoint.transform.position;
				if (FindUIObject.drawLineType == DrawLineType.HallLayout)
				{
					Vector2 pos = new Vector2(worldPoint.x, worldPoint.y);
					// The pointer is projected by PointToLinePoint and then scaled, e.g. a result
					// of (3,4) with enlargeConversion 10 becomes (30,40).
					Vector2 pos2 = PointLineManage.PointToLinePoint(pos) * PointLineManage.enlargeConversion;
					CloseRegionManager.Instance.hallLayout.MovingLine(pos2);
				}
				else if (FindUIObject.drawLineType == DrawLineType.AreaDivide && line.Crline != null && line.Crline.isMoveable)
				{
					Vector2 pos3 = new Vector2(worldPoint.x, worldPoint.y);
					Vector2 pos4 = DivideManage.PointToLinePoint(pos3) * DivideManage.enlargeConversion;
					CloseRegionManager.Instance.decorateLayout.MovingLine(pos4);
				}
			}
			else
			{
				Debug.Log("____line.StartPoint and line.EndPoint is null.");
			}
		}
		else if (FindUIObject.drawLineType == DrawLineType.HallLayout)
		{
			// The non-drag call from OnBeginDrag hands the line's Crline to the layout before any
			// MovingLine call.
			CloseRegionManager.Instance.hallLayout.StartMoveLine(line.Crline);
		}
		else if (FindUIObject.drawLineType == DrawLineType.AreaDivide)
		{
			CloseRegionManager.Instance.decorateLayout.StartMoveLine(line.Crline);
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// Both managers' brush types are checked whatever the current mode.
		if (isDrag || PointLineManage.brushType == PointLineManage.BrushType.PointLine || PointLineManage.brushType == PointLineManage.BrushType.CopyMeasuring || DivideManage.brushType == DivideManage.BrushType.PointLine || DivideManage.brushType == DivideManage.BrushType.CopyMeasuring)
		{
			return;
		}
		if (FindUIObject.drawLineType == DrawLineType.HallLayout)
		{
			// Only the left button, InputButton value 0, acts.
			if (eventData.button != 0)
			{
				return;
			}
			// A click on the root hides the attribute panel and drag points only when
			// PointLineManage.colliderObj is also the root.
			if (base.gameObject == FindUIObject.uiRoot.gameObject)
			{
				GameObject colliderObj = PointLineManage.colliderObj;
				if (colliderObj == FindUIObject.uiRoot.gameObject)
				{
					FindUIObject.show2DProperty.HideAtrribute();
					FindUIObject.scalePointManage.HideDragPoint();
				}
				return;
			}
			FindUIObject.scalePointManage.HideDragPoint();
			if (GetComponent<UILine>())
			{
				UILine line = GetComponent<UILine>();
				// Selecting a line opens its attribute panel and applies the selection colours.
				FindUIObject.show2DProperty.ShowAttributPlane(line.transform);
				line.SetColor(line.selectColor, line.bselectColor);
			}
			else if (GetComponent<UIPoint>())
			{
				UIPoint point = GetComponent<UIPoint>();
				point.SetColor(point.selectColor);
				FindUIObject.show2DProperty.HideAtrribute();
				// A double click removes the point when its crpoint allows it, and hides the
				// delete tip shown on hover.
				if (eventData.clickCount == 2 && point.crpoint != null && point.crpoint.CanDelete())
				{
					CloseRegionManager.Instance.hallLayout.RemovePoint(point.crpoint, true);
					FindUIObject.tipLable.HidePlane();
				}
			}
			else if (GetComponent<UIPlane>())
			{
				UIPlane plane = GetComponent<UIPlane>();
				plane.SetHeight(true);
				FindUIObject.show2DProperty.ShowAttributPlane(plane.transform);
			}
		}
		else
		{
			if (FindUIObject.drawLineType != DrawLineType.AreaDivide || eventData.button != 0)
			{
				return;
			}
			if (base.gameObject == FindUIObject.uiRoot.gameObject)
			{
				GameObject colliderObj2 = DivideManage.colliderObj;
				if (colliderObj2 == FindUIObject.uiRoot.gameObject)
				{
					FindUIObject.propertyManage.Hide();
					FindUIObject.scalePointManage.HideDragPoint();
					// Resets hover widening: a line within 0.001 of PointWidth is snapped to it
					// exactly (2.0005 becomes 2 when PointWidth is 2); other widths are left
					// alone.
					for (int i = 0; i < FindUIObject.DivLineRect.childCount; i++)
					{
						UILine line = FindUIObject.DivLineRect.GetChild(i).GetComponent<UILine>();
						if (Mathf.Abs(line.Width - DivideManage.PointWidth) <= 0.0010f)
						{
							line.Width = DivideManage.PointWidth;
						}
					}
					for (int j = 0; j < FindUIObject.DivPointRect.childCount; j++)
					{
						// Every divide point goes back to width 1, undoing hover enlargement.
						FindUIObject.DivPointRect.GetChild(j).GetComponent<UIPoint>().SetWidth(1f);
					}
				}
				return;
			}
			FindUIObject.scalePointManage.HideDragPoint();
			if (GetComponent<UILine>())
			{
				UILine line = GetComponent<UILine>();
				line.SetColor(line.selectColor, line.bselectColor);
			}
			else if (GetComponent<UIPoint>())
			{
				UIPoint point = GetComponent<UIPoint>();
				point.SetColor(point.selectColor);
				FindUIObject.propertyManage.Hide();
				if (eventData.clickCount == 2 && point.crpoint != null && point.crpoint.CanDelete())
				{
					CloseRegionManager.Instance.decorateLayout.RemovePoint(point.crpoint, true);
					FindUIObject.tipLable.HidePlane();
				}
			}
			else if (GetComponent<UIPlane>())
			{
				if (isCanSelect)
				{
					UIPlane plane = GetComponent<UIPlane>();
					plane.SetHeight(true);
					FindUIObject.propertyManage.ShowPanle(plane.transform);
					// Selecting a plane also opens the thing editor at the current mouse position.
					FindUIObject.thingEditorPanle.ShowPlane(Input.mousePosition, plane.transform, false);
				}
				// Reset on every plane click, so a false value blocks only one selection.
				isCanSelect = true;
			}
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (isDrag || PointLineManage.brushType == PointLineManage.BrushType.PointLine || PointLineManage.brushType == PointLineManage.BrushType.CopyMeasuring || DivideManage.brushType == DivideManage.BrushType.PointLine || DivideManage.brushType == DivideManage.BrushType.CopyMeasuring)
		{
			return;
		}
		if (FindUIObject.drawLineType != 0 && FindUIObject.drawLineType != DrawLineType.AreaDivide)
		{
			return;
		}
		// Neither the root nor planes get hover feedback.
		if (base.gameObject != FindUIObject.uiRoot.gameObject && !GetComponent<UIPlane>())
		{
			if (GetComponent<UIPoint>())
			{
				UIPoint point = GetComponent<UIPoint>();
				if (FindUIObject.drawLineType == DrawLineType.AreaDivide)
				{
					point.SetWidth(PointLineManage.PointWidth);
				}
				// The tip is placed at the cursor plus offPos, e.g. mouse (100,200) gives
				// (130,190).
				if (point.crpoint.CanDelete())
				{
					Vector2 pos = new Vector2(Input.mousePosition.x + offPos.x, Input.mousePosition.y - offPos.y);
					FindUIObject.tipLable.ShowPlane(pos, "双击这里可以删除改点");
				}
			}
			// The hover colour is skipped for the object held in PointLineManage.colliderObj, in
			// both modes.
			GameObject colliderObj = PointLineManage.colliderObj;
			if (colliderObj != base.gameObject)
			{
				if (GetComponent<UIPoint>())
				{
					GetComponent<UIPoint>().SetColor(heightColor);
				}
				else if (GetComponent<UILine>())
				{
					UILine line = GetComponent<UILine>();
					line.SetColor(heightColor, line.bselectColor);
					if (FindUIObject.drawLineType == DrawLineType.AreaDivide)
					{
						// A hovered divide line is drawn at twice PointWidth; exit and the root
						// click restore it.
						line.Width = DivideManage.PointWidth * 2f;
					}
				}
			}
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (isDrag || PointLineManage.brushType == PointLineManage.BrushType.PointLine || PointLineManage.brushType == PointLineManage.BrushType.CopyMeasuring || DivideManage.brushType == DivideManage.BrushType.PointLine || DivideManage.brushType == DivideManage.BrushType.CopyMeasuring)
		{
			return;
		}
		if (FindUIObject.drawLineType != 0 && FindUIObject.drawLineType != DrawLineType.AreaDivide)
		{
			return;
		}
		if (base.gameObject != FindUIObject.uiRoot.gameObject && !GetComponent<UIPlane>())
		{
			if (GetComponent<UIPoint>())
			{
				FindUIObject.tipLable.HidePlane();
			}
			// Exit, unlike enter, reads colliderObj from the manager of the current mode.
			GameObject colliderObj = null;
			if (FindUIObject.drawLineType == DrawLineType.HallLayout)
			{
				colliderObj = PointLineManage.colliderObj;
			}
			else if (FindUIObject.drawLineType == DrawLineType.AreaDivide)
			{
				colliderObj = DivideManage.colliderObj;
			}
			if (colliderObj != base.gameObject)
			{
				if (GetComponent<UIPoint>())
				{
					UIPoint point = GetComponent<UIPoint>();
					if (!point.crpoint.isDecorate)
					{
						// A non-decorate point keeps heightColor while it has fewer than two
						// lines, e.g. a dangling end, and takes normalColor once it has two or
						// more.
						if (point.GetLineList().Count < 2)
						{
							point.SetColor(point.heightColor);
						}
						else
						{
							point.SetColor(point.normalColor);
						}
					}
					else
					{
						point.SetColor(point.skyDivideColor);
					}
					if (FindUIObject.drawLineType == DrawLineType.AreaDivide)
					{
						point.SetWidth(1f);
					}
				}
				else if (GetComponent<UILine>())
				{
					UILine line = GetComponent<UILine>();
					if (line.Crline != null)
					{
						// Decorate lines that are moveable get the sky-divide colours; other lines
						// are coloured by wallType 0, 1 or 2, and any other value leaves the
						// colour unchanged.
						if (!line.Crline.isDecorate || !line.Crline.isMoveable)
						{
							if (line.Crline.wallType == 0)
							{
								line.SetColor(line.normalColor, line.bNormalColor);
							}
							else if (line.Crline.wallType == 1)
							{
								line.SetColor(line.hideWallColor, line.bHideColor);
							}
							else if (line.Crline.wallType == 2)
							{
								line.SetColor(line.noShowWallColor, line.bNoShowColor);
							}
						}
						else
						{
							line.SetColor(line.skyDivideColor, line.bskyDivideColor);
						}
					}
					if (FindUIObject.drawLineType == DrawLineType.AreaDivide)
					{
						line.Width = DivideManage.PointWidth;
					}
				}
			}
		}
		// Reached whenever the guards passed, including for the colliderObj line, so the divide
		// width is restored even when its colour is kept.
		if (GetComponent<UILine>() && FindUIObject.drawLineType == DrawLineType.AreaDivide)
		{
			UILine line = GetComponent<UILine>();
			line.Width = DivideManage.PointWidth;
		}
	}
}
