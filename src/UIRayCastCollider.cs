using System;
using DrawLineUtility;
using FenvoVan;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIRayCastCollider : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IEventSystemHandler
{
	/// <summary>
	/// Shared by every instance, so a drag on one element also blocks hover and click handling on
	/// all the others until the drag ends.
	/// </summary>
	private static bool isDrag;

	public static bool isCanSelect = true;

	private Color heightColor = new Color(0.7607843f, 0.87058824f, 1f, 1f);

	private Vector2 offPos = new Vector2(30f, 10f);

	public void OnBeginDrag(PointerEventData eventData)
	{
		// Cleared before the first SetPosition so that this call takes the StartMoveLine branch
		// and not MovingLine.
		isDrag = false;
		SetPosition(eventData);
	}

	public void OnDrag(PointerEventData eventData)
	{
		// From here on, SetPosition moves the line, and OnPointerClick ignores the release.
		isDrag = true;
		if (eventData.button == PointerEventData.InputButton.Left)
		{
			SetPosition(eventData);
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		// The final SetPosition still runs with isDrag true, so the line is moved to the release
		// point before isDrag is cleared. Clearing it first would call StartMoveLine again.
		SetPosition(eventData);
		isDrag = false;
		if (FindUIObject.drawLineType == DrawLineType.HallLayout)
		{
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
			// With more than one touch, the gesture is left to other input handling, so a pinch
			// does not drag a wall.
			if (PointLineManage.brushType == PointLineManage.BrushType.PointLine || PointLineManage.brushType == PointLineManage.BrushType.CopyMeasuring || Input.touchCount > 1)
			{
				return;
			}
		}
		else if (FindUIObject.drawLineType == DrawLineType.AreaDivide && (DivideManage.brushType == DivideManage.BrushType.PointLine || DivideManage.brushType == DivideManage.BrushType.CopyMeasuring || Input.touchCount > 1))
		{
			return;
		}
		RectTransform component = GetComponent<RectTransform>();
		Vector3 worldPoint = Vector3.zero;
		// HallLayout is compared as 0 here. Only the hall layout and area-division modes get past
		// this point.
		if (FindUIObject.drawLineType != 0 && FindUIObject.drawLineType != DrawLineType.AreaDivide)
		{
			return;
		}
		UILine component2 = GetComponent<UILine>();
		// Only elements with a UILine can be dragged. The pointer must also map onto this
		// element's rectangle plane.
		if (!(component2 && RectTransformUtility.ScreenPointToWorldPointInRectangle(component, eventData.position, eventData.pressEventCamera, out worldPoint)))
		{
			return;
		}
		if (isDrag)
		{
			if (component2.StartPoint != null && component2.EndPoint != null)
			{
				Vector3 position = component2.StartPoint.transform.position;
				Vector3 position2 = component2.EndPoint.transform.position;
				if (FindUIObject.drawLineType == DrawLineType.HallLayout)
				{
					Vector2 pos = new Vector2(worldPoint.x, worldPoint.y);
					// The pointer is passed through PointToLinePoint and then scaled by
					// enlargeConversion before it goes to the layout.
					Vector2 pos2 = PointLineManage.PointToLinePoint(pos) * PointLineManage.enlargeConversion;
					CloseRegionManager.Instance.hallLayout.MovingLine(pos2);
				}
				else if (FindUIObject.drawLineType == DrawLineType.AreaDivide && component2.Crline != null && component2.Crline.isMoveable)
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
			CloseRegionManager.Instance.hallLayout.StartMoveLine(component2.Crline);
		}
		else if (FindUIObject.drawLineType == DrawLineType.AreaDivide)
		{
			CloseRegionManager.Instance.decorateLayout.StartMoveLine(component2.Crline);
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// A release that ends a drag must not also select the element. Point and measuring brushes
		// take clicks for drawing instead.
		if (isDrag || PointLineManage.brushType == PointLineManage.BrushType.PointLine || PointLineManage.brushType == PointLineManage.BrushType.CopyMeasuring || DivideManage.brushType == DivideManage.BrushType.PointLine || DivideManage.brushType == DivideManage.BrushType.CopyMeasuring)
		{
			return;
		}
		if (FindUIObject.drawLineType == DrawLineType.HallLayout)
		{
			// Only the left button selects.
			if (eventData.button != 0)
			{
				return;
			}
			// A click on the empty root clears the property panel and drag handles. This happens
			// only when colliderObj is also the root.
			if ((UnityEngine.Object)base.gameObject == (UnityEngine.Object)FindUIObject.uiRoot.gameObject)
			{
				GameObject colliderObj = PointLineManage.colliderObj;
				if ((UnityEngine.Object)colliderObj == (UnityEngine.Object)FindUIObject.uiRoot.gameObject)
				{
					FindUIObject.show2DProperty.HideAtrribute();
					FindUIObject.scalePointManage.HideDragPoint();
				}
				return;
			}
			FindUIObject.scalePointManage.HideDragPoint();
			if ((bool)GetComponent<UILine>())
			{
				UILine component2 = GetComponent<UILine>();
				FindUIObject.show2DProperty.ShowAttributPlane(component2.transform);
				component2.SetColor(component2.selectColor, component2.bselectColor);
			}
			else if ((bool)GetComponent<UIPoint>())
			{
				UIPoint component3 = GetComponent<UIPoint>();
				component3.SetColor(component3.selectColor);
				FindUIObject.show2DProperty.HideAtrribute();
				// A point is removed only on the second click of a double-click, and only if
				// CanDelete allows it.
				if (eventData.clickCount == 2 && component3.crpoint != null && component3.crpoint.CanDelete())
				{
					CloseRegionManager.Instance.hallLayout.RemovePoint(component3.crpoint, true);
					FindUIObject.tipLable.HidePlane();
				}
			}
			else if ((bool)GetComponent<UIPlane>())
			{
				UIPlane component4 = GetComponent<UIPlane>();
				component4.SetHeight(true);
				FindUIObject.show2DProperty.ShowAttributPlane(component4.transform);
			}
		}
		else
		{
			if (FindUIObject.drawLineType != DrawLineType.AreaDivide || eventData.button != 0)
			{
				return;
			}
			if ((UnityEngine.Object)base.gameObject == (UnityEngine.Object)FindUIObject.uiRoot.gameObject)
			{
				GameObject colliderObj2 = DivideManage.colliderObj;
				if ((UnityEngine.Object)colliderObj2 == (UnityEngine.Object)FindUIObject.uiRoot.gameObject)
				{
					FindUIObject.propertyManage.Hide();
					FindUIObject.scalePointManage.HideDragPoint();
					for (int i = 0; i < FindUIObject.DivLineRect.childCount; i++)
					{
						UILine component5 = FindUIObject.DivLineRect.GetChild(i).GetComponent<UILine>();
						// Lines whose width is within 0.001 of PointWidth are snapped back to
						// exactly PointWidth. Lines that differ by more are left as they are.
						if (Mathf.Abs(component5.Width - DivideManage.PointWidth) <= 0.0010f)
						{
							component5.Width = DivideManage.PointWidth;
						}
					}
					for (int j = 0; j < FindUIObject.DivPointRect.childCount; j++)
					{
						FindUIObject.DivPointRect.GetChild(j).GetComponent<UIPoint>().SetWidth(1f);
					}
				}
				return;
			}
			FindUIObject.scalePointManage.HideDragPoint();
			if ((bool)GetComponent<UILine>())
			{
				UILine component6 = GetComponent<UILine>();
				component6.SetColor(component6.selectColor, component6.bselectColor);
			}
			else if ((bool)GetComponent<UIPoint>())
			{
				UIPoint component7 = GetComponent<UIPoint>();
				component7.SetColor(component7.selectColor);
				FindUIObject.propertyManage.Hide();
				if (eventData.clickCount == 2 && component7.crpoint != null && component7.crpoint.CanDelete())
				{
					CloseRegionManager.Instance.decorateLayout.RemovePoint(component7.crpoint, true);
					FindUIObject.tipLable.HidePlane();
				}
			}
			else if ((bool)GetComponent<UIPlane>())
			{
				// isCanSelect suppresses only one plane click, because it is set back to true
				// after every plane click, whether or not that click was suppressed.
				if (isCanSelect)
				{
					UIPlane component8 = GetComponent<UIPlane>();
					component8.SetHeight(true);
					FindUIObject.propertyManage.ShowPanle(component8.transform);
					FindUIObject.thingEditorPanle.ShowPlane(Input.mousePosition, component8.transform, false);
				}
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
		// Planes and the root get no hover feedback.
		if ((UnityEngine.Object)base.gameObject != (UnityEngine.Object)FindUIObject.uiRoot.gameObject && !GetComponent<UIPlane>())
		{
			if ((bool)GetComponent<UIPoint>())
			{
				UIPoint component = GetComponent<UIPoint>();
				if (FindUIObject.drawLineType == DrawLineType.AreaDivide)
				{
					component.SetWidth(PointLineManage.PointWidth);
				}
				// The tip is shown only for points that a double-click could delete.
				if (component.crpoint.CanDelete())
				{
					// The tip is placed 30 units right of and 10 units below the cursor. With the
					// cursor at (100, 200), it goes to (130, 190).
					Vector2 pos = new Vector2(Input.mousePosition.x + offPos.x, Input.mousePosition.y - offPos.y);
					FindUIObject.tipLable.ShowPlane(pos, "双击这里可以删除改点");
				}
			}
			GameObject colliderObj = PointLineManage.colliderObj;
			// The element held in colliderObj keeps its current colour instead of taking the hover
			// colour.
			if ((UnityEngine.Object)colliderObj != (UnityEngine.Object)base.gameObject)
			{
				if ((bool)GetComponent<UIPoint>())
				{
					GetComponent<UIPoint>().SetColor(heightColor);
				}
				else if ((bool)GetComponent<UILine>())
				{
					UILine component2 = GetComponent<UILine>();
					component2.SetColor(heightColor, component2.bselectColor);
					if (FindUIObject.drawLineType == DrawLineType.AreaDivide)
					{
						// In area division, a hovered line is drawn at twice the normal width.
						// OnPointerExit restores it.
						component2.Width = DivideManage.PointWidth * 2f;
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
		if ((UnityEngine.Object)base.gameObject != (UnityEngine.Object)FindUIObject.uiRoot.gameObject && !GetComponent<UIPlane>())
		{
			if ((bool)GetComponent<UIPoint>())
			{
				FindUIObject.tipLable.HidePlane();
			}
			GameObject gameObject = null;
			if (FindUIObject.drawLineType == DrawLineType.HallLayout)
			{
				gameObject = PointLineManage.colliderObj;
			}
			else if (FindUIObject.drawLineType == DrawLineType.AreaDivide)
			{
				gameObject = DivideManage.colliderObj;
			}
			if ((UnityEngine.Object)gameObject != (UnityEngine.Object)base.gameObject)
			{
				if ((bool)GetComponent<UIPoint>())
				{
					UIPoint component = GetComponent<UIPoint>();
					if (!component.crpoint.isDecorate)
					{
						// A point attached to fewer than two lines is an open end and keeps the
						// highlight colour. Joined points go back to normalColor.
						if (component.GetLineList().Count < 2)
						{
							component.SetColor(component.heightColor);
						}
						else
						{
							component.SetColor(component.normalColor);
						}
					}
					else
					{
						component.SetColor(component.skyDivideColor);
					}
					if (FindUIObject.drawLineType == DrawLineType.AreaDivide)
					{
						component.SetWidth(1f);
					}
				}
				else if ((bool)GetComponent<UILine>())
				{
					UILine component2 = GetComponent<UILine>();
					if (component2.Crline != null)
					{
						// A decorate line that is not movable is coloured by wallType. Only types
						// 0, 1 and 2 are handled, and any other value keeps the current colour.
						if (!component2.Crline.isDecorate || !component2.Crline.isMoveable)
						{
							if (component2.Crline.wallType == 0)
							{
								component2.SetColor(component2.normalColor, component2.bNormalColor);
							}
							else if (component2.Crline.wallType == 1)
							{
								component2.SetColor(component2.hideWallColor, component2.bHideColor);
							}
							else if (component2.Crline.wallType == 2)
							{
								component2.SetColor(component2.noShowWallColor, component2.bNoShowColor);
							}
						}
						else
						{
							component2.SetColor(component2.skyDivideColor, component2.bskyDivideColor);
						}
					}
					if (FindUIObject.drawLineType == DrawLineType.AreaDivide)
					{
						component2.Width = DivideManage.PointWidth;
					}
				}
			}
		}
		// This runs even when the guards above returned early, so a hover-widened line is narrowed
		// on exit during a drag or with a drawing brush.
		if ((bool)GetComponent<UILine>() && FindUIObject.drawLineType == DrawLineType.AreaDivide)
		{
			UILine component3 = GetComponent<UILine>();
			component3.Width = DivideManage.PointWidth;
		}
	}
}
