/*
 * Turns mouse clicks in the 3D preview into a selection of scene objects, held in one static list
 * that every instance shares. Update calls PickUp only in the Preview3D state. PickUp ignores
 * clicks over UI, remaps the ray when the preview is drawn inside an image rect, and records what
 * the left press and the left release hit. Only when both hit the same object does it walk up the
 * hierarchy to a ModelDataManage or ModelElement, chosen by selectType, and then replace the
 * selection or, with left Control in element mode, toggle it. Each selection change shows or hides
 * outlines and the divide tip, replace and property panels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class SelectModelElement : MonoBehaviour {
	/// <summary>
	/// Every selection method reads this to choose which component marks a selectable object. If it
	/// changes while items are selected, later hide and remove calls look for the other component
	/// and log errors instead.
	/// </summary>
	public static SelectType selectType = SelectType.ModeMange;
	private static List<Transform> selectList = new List<Transform>();
	/// <summary>
	/// These hold the objects hit by the left press and the left release. PickUp counts a click
	/// only when both are the same non-null object.
	/// </summary>
	private static GameObject mouseDownObj = null;
	private static GameObject mouseUpObj = null;
	/// <summary>
	/// Screen positions of the left press and release, used to reject drags.
	/// </summary>
	private static Vector3 prePos = Vector3.zero;
	private static Vector3 endPos = Vector3.zero;
	private static RaycastHit raycastHit;

	private void Start() {
	}

	/// <summary>
	/// Static fields outlive the component, so they are reset here to keep the next instance from
	/// inheriting a stale selection.
	/// </summary>
	private void OnDestroy() {
		selectList.Clear();
		mouseDownObj = null;
		mouseUpObj = null;
		prePos = Vector3.zero;
		endPos = Vector3.zero;
	}

	/// <summary>
	/// This resets only press and release tracking; the current selection is kept.
	/// </summary>
	private void OnEnable() {
		mouseDownObj = null;
		mouseUpObj = null;
		prePos = Vector3.zero;
		endPos = Vector3.zero;
	}

	private void Update() {
		if (FindUIObject.scenenState != ControllFuction.ScenenState.Preview3D) {
			return;
		}
		PickUp();
	}

	public void PickUp() {
		// Frames with no button transition return before any raycast is done. Right-button events
		// pass this check, but only left-button events record objects or select.
		bool anyMouseEvent = Input.GetMouseButtonUp(1) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0) || Input.GetMouseButtonDown(1);
		if (!anyMouseEvent) {
			return;
		}
		// Clearing the recorded object stops a press on UI followed by a release on a model, or
		// the reverse, from counting as a click.
		if (IsPointOverGameObject((Vector2)Input.mousePosition)) {
			if (Input.GetMouseButtonDown(0)) {
				mouseDownObj = null;
			}
			if (Input.GetMouseButtonUp(0)) {
				mouseUpObj = null;
			}
			return;
		}

		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		// Maps the mouse into the image rect and then onto the full screen. Example: screen 1920
		// wide, rect 960 wide, mouse 240 px right of the rect position: xPercent = 0.25, so x =
		// 1920 × 0.25 + 960 = 1440.
		if (FindUIObject.previewHotelPlane.IsPreviewControll) {
			RectTransform imageRect = FindUIObject.previewHotelPlane.GetImageRect();
			if (imageRect) {
				Vector3 mousePos = Input.mousePosition;
				float xPercent = (mousePos.x - imageRect.position.x) / imageRect.rect.width;
				float yPercent = (mousePos.y - imageRect.position.y) / imageRect.rect.height;
				Vector3 screenPoint = new Vector3(Screen.width * xPercent + Screen.width * 0.5f, Screen.height * yPercent + Screen.height * 0.5f);
				ray = Camera.main.ScreenPointToRay(screenPoint);
			}
		}

		// This must run before isClick is computed so the down and up objects reflect this frame.
		GetMouseDownAndUpObject(ray);
		if (Physics.Raycast(ray, out raycastHit)) {
			Transform hitTransform = raycastHit.transform;
			// Example: press on a chair, release on the same chair within 1 px: both fields hold
			// the chair, so it is a click. Release on a wall: not a click.
			bool isClick = mouseDownObj == mouseUpObj && mouseDownObj != null;
			if (selectType == SelectType.ModeMange) {
				ModelDataManage modelData = GetModelElement(hitTransform);
				if (modelData && isClick) {
					PickUpThingMode(modelData.transform);
				}
			} else if (selectType == SelectType.ModeElement) {
				ModelElement modelElement = GetElement(hitTransform);
				if (modelElement && isClick) {
					PickUpThingMode(modelElement.transform);
				}
			}
		} else if (Input.GetMouseButtonDown(0)) {
			HideAllSelectState();
		}
	}

	/// <summary>
	/// Returns the nearest ModelDataManage on the hit transform or its ancestors, or null if none
	/// exists up to the root, so clicking a child mesh selects its owning model.
	/// </summary>
	private static ModelDataManage GetModelElement(Transform trans) {
		ModelDataManage modelData = trans.GetComponent<ModelDataManage>();
		Transform current = trans;
		while (modelData == null) {
			current = current.parent;
			if (current == null) {
				break;
			}
			modelData = current.GetComponent<ModelDataManage>();
		}
		return modelData;
	}

	/// <summary>
	/// Same upward search as GetModelElement, but for ModelElement.
	/// </summary>
	public static ModelElement GetElement(Transform trans) {
		ModelElement modelElement = trans.GetComponent<ModelElement>();
		Transform current = trans;
		while (modelElement == null) {
			current = current.parent;
			if (current == null) {
				break;
			}
			modelElement = current.GetComponent<ModelElement>();
		}
		return modelElement;
	}

	public static void GetMouseDownAndUpObject(Ray ray) {
		if (!Physics.Raycast(ray, out raycastHit)) {
			if (Input.GetMouseButtonDown(0)) {
				mouseDownObj = null;
			}
			if (Input.GetMouseButtonUp(0)) {
				mouseUpObj = null;
			}
			return;
		}
		if (Input.GetMouseButtonDown(0)) {
			prePos = Input.mousePosition;
			mouseDownObj = raycastHit.transform.gameObject;
		}
		if (Input.GetMouseButtonUp(0)) {
			endPos = Input.mousePosition;
			Vector3 offset = endPos - prePos;
			// The dot product with its own normalized vector is the length of the offset. A zero
			// offset normalizes to zero, giving 0. Example: a release 0.5 px from the press
			// counts; at 3 px mouseUpObj becomes null.
			float distance = Vector3.Dot(offset, offset.normalized);
			mouseUpObj = Mathf.Abs(distance) < 1f ? raycastHit.transform.gameObject : null;
		}
	}

	/// <summary>
	/// Returns true when the EventSystem hits any UI at the point. If any result is tagged
	/// previewUI, the list is cleared and it returns false, so the preview image does not block 3D
	/// picking.
	/// </summary>
	public static bool IsPointOverGameObject(Vector2 screenPos) {
		PointerEventData eventData = new PointerEventData(EventSystem.current);
		eventData.position = screenPos;
		eventData.pressPosition = screenPos;
		List<RaycastResult> raycastResults = new List<RaycastResult>();
		EventSystem.current.RaycastAll(eventData, raycastResults);
		bool isPreviewUI = false;
		for (int i = raycastResults.Count - 1; i >= 0; i--) {
			if (raycastResults[i].gameObject == null) {
				continue;
			}
			if (raycastResults[i].gameObject.CompareTag("previewUI")) {
				isPreviewUI = true;
				break;
			}
			GameObject firstHit = raycastResults[0].gameObject;
			// This runs for each untagged result met before a tagged one. It hides the divide tip
			// unless the first result or its parent carries DivideTipShow.
			if (!firstHit.GetComponent<DivideTipShow>() && !firstHit.transform.parent.GetComponent<DivideTipShow>()) {
				FindUIObject.divideTipShow.HidePanel();
			}
			isPreviewUI = false;
		}
		if (isPreviewUI) {
			raycastResults.Clear();
		}
		return raycastResults.Count > 0;
	}

	/// <summary>
	/// Hides the outline of each listed item using the component for the current mode, closes the
	/// three panels and empties the list.
	/// </summary>
	public static void HideAllSelectState() {
		if (selectType == SelectType.ModeMange) {
			for (int i = 0; i < selectList.Count; i++) {
				ModelDataManage modelData = selectList[i].GetComponent<ModelDataManage>();
				if (modelData) {
					modelData.HideOutline();
				} else {
					HBLog.Error("HideSelectAllState------" + selectList[i].name + "-----Script is miss", null);
				}
			}
		} else if (selectType == SelectType.ModeElement) {
			for (int i = 0; i < selectList.Count; i++) {
				ModelElement modelElement = selectList[i].GetComponent<ModelElement>();
				if (modelElement) {
					modelElement.HideOutline();
				} else {
					HBLog.Error("HideSelectAllState------" + selectList[i].name + "-----Script is miss", null);
				}
			}
		}
		FindUIObject.divideTipShow.HidePanel();
		FindUIObject.recplaceThingManage.Hide();
		FindUIObject.propertyManage.Hide();
		selectList.Clear();
	}

	/// <summary>
	/// Returns the live list rather than a copy, so callers see and cause changes.
	/// </summary>
	public static List<Transform> GetCurrSelectList() {
		return selectList;
	}

	/// <summary>
	/// Properties are shown only when the item's direct parent has ModelDataManage with divideType
	/// default, SkyBoard or Floor; otherwise the panel is left unchanged.
	/// </summary>
	private static void ShowPropertyPanelForElement(Transform currObjItem) {
		ModelDataManage parentData = currObjItem.parent.GetComponent<ModelDataManage>();
		if (parentData) {
			if (parentData.divideType == default(DivideAreaType) || parentData.divideType == DivideAreaType.SkyBoard || parentData.divideType == DivideAreaType.Floor) {
				FindUIObject.propertyManage.ShowPanle(currObjItem);
			}
		}
	}

	/// <summary>
	/// Left Control plus a left release toggles the item, but only in element mode; in ModeMange it
	/// does nothing. raycastHit.point is the hit from PickUp's last raycast.
	/// </summary>
	private void PickUpThingMode(Transform currObjItem) {
		if (Input.GetKey(KeyCode.LeftControl) && Input.GetMouseButtonUp(0)) {
			if (selectType == SelectType.ModeElement) {
				MultipleSelectObject(currObjItem, false);
				// After a toggle the item may have been removed, so panels are shown only if it is
				// still selected.
				if (selectList.Contains(currObjItem)) {
					FindUIObject.divideTipShow.ShowDividePlane(raycastHit.point, currObjItem);
					FindUIObject.recplaceThingManage.Hide();
					ShowPropertyPanelForElement(currObjItem);
				}
			}
		} else if (Input.GetMouseButtonUp(0)) {
			SimpleObjectSelectEffect(currObjItem, true);
			FindUIObject.divideTipShow.ShowDividePlane(raycastHit.point, currObjItem);
			FindUIObject.recplaceThingManage.Hide();
			if (selectType == SelectType.ModeElement) {
				ShowPropertyPanelForElement(currObjItem);
			} else {
				FindUIObject.propertyManage.ShowPanle(currObjItem);
			}
		}
	}

	/// <summary>
	/// Toggles membership. Adding outlines the item. Removing refocuses the panels on the last
	/// remaining item; if none remain, HideCurrSelectState has already closed them.
	/// </summary>
	public static void MultipleSelectObject(Transform currSelectObj, bool isClickUIItem = false) {
		if (!selectList.Contains(currSelectObj.transform)) {
			ActiveSelectObjectState(currSelectObj);
			return;
		}
		HideCurrSelectState(currSelectObj);
		if (selectList.Count >= 1) {
			Transform lastSelected = selectList[selectList.Count - 1];
			FindUIObject.divideTipShow.ShowDividePlane(lastSelected.position, lastSelected);
			FindUIObject.recplaceThingManage.Hide();
			FindUIObject.propertyManage.ShowPanle(lastSelected);
		}
	}

	public static void SimpleObjectSelectEffect(Transform currSelectObj, bool isRefesh = true) {
		// Clearing first leaves the given object as the only selection.
		HideAllSelectState();
		ActiveSelectObjectState(currSelectObj);
	}

	/// <summary>
	/// Removes the item only when it has the component for the current mode, and closes all panels
	/// once the list becomes empty.
	/// </summary>
	public static void HideCurrSelectState(Transform thingObject) {
		if (thingObject == null) {
			HBLog.Error("HideCurrSelectState------thingObject is miss", null);
			return;
		}
		if (selectType == SelectType.ModeMange) {
			ModelDataManage modelData = thingObject.GetComponent<ModelDataManage>();
			if (modelData) {
				modelData.HideOutline();
				RemoveCurrSelectThing(thingObject.transform);
			} else {
				HBLog.Error("HideCurrSelectState------Script is miss", null);
			}
		} else if (selectType == SelectType.ModeElement) {
			ModelElement modelElement = thingObject.GetComponent<ModelElement>();
			if (modelElement) {
				modelElement.HideOutline();
				RemoveCurrSelectThing(thingObject.transform);
			} else {
				HBLog.Error("HideCurrSelectState------Script is miss", null);
			}
		}
		if (selectList.Count == 0) {
			FindUIObject.divideTipShow.HidePanel();
			FindUIObject.recplaceThingManage.Hide();
			FindUIObject.propertyManage.Hide();
		}
	}

	/// <summary>
	/// Returns false, with a log, when the mode's component is missing. Removing a transform that
	/// is not listed leaves the list unchanged.
	/// </summary>
	private static bool RemoveCurrSelectThing(Transform trans) {
		bool hasScript = true;
		if (selectType == SelectType.ModeMange) {
			hasScript = trans.GetComponent<ModelDataManage>();
		} else if (selectType == SelectType.ModeElement) {
			hasScript = trans.GetComponent<ModelElement>();
		}
		if (!hasScript) {
			HBLog.Error("RemoveCurrSelectThing-----" + trans.name + "-----Script is miss", null);
			return false;
		}
		if (selectType == SelectType.ModeMange || selectType == SelectType.ModeElement) {
			selectList.Remove(trans);
		}
		return true;
	}

	public static void ActiveSelectObjectState(Transform thingObject) {
		// A null object is neither added nor outlined. An already selected object is outlined
		// again without being added twice.
		if (!AddObjectToCurrSelectList(thingObject)) {
			return;
		}
		if (selectType == SelectType.ModeMange) {
			ModelDataManage modelData = thingObject.GetComponent<ModelDataManage>();
			if (modelData) {
				modelData.ShowOutline();
			} else {
				HBLog.Error("AddObjectToCurrSelectList------Script is miss", null);
			}
		} else if (selectType == SelectType.ModeElement) {
			ModelElement modelElement = thingObject.GetComponent<ModelElement>();
			if (modelElement) {
				modelElement.ShowOutline();
			} else {
				HBLog.Error("AddObjectToCurrSelectList------Script is miss", null);
			}
		}
	}

	private static bool AddObjectToCurrSelectList(Transform thingObject) {
		if (thingObject == null) {
			HBLog.Error("AddObjectToCurrSelectList-----Script is miss or UI data is miss", null);
			return false;
		}
		// Duplicates are skipped but still report success.
		if (!selectList.Contains(thingObject)) {
			selectList.Add(thingObject);
		}
		return true;
	}

	/// <summary>
	/// False for an empty list or ModeMange; a single element gives true. For each later element
	/// with ModelElement, every property of the first material must match in IsOpen, and Float
	/// properties must have FloatMin and FloatMax within 0.001. Example: 0.5 against 0.5005 passes,
	/// 0.5 against 0.502 fails.
	/// </summary>
	public static bool IsSameMaterial() {
		if (selectList.Count <= 0 || selectType == SelectType.ModeMange) {
			return false;
		}
		CRMaterial firstMaterial = selectList[0].GetComponent<ModelElement>().decoMaterial;
		for (int i = 1; i < selectList.Count; i++) {
			ModelElement modelElement = selectList[i].GetComponent<ModelElement>();
			if (!modelElement) {
				continue;
			}
			CRMaterial otherMaterial = modelElement.decoMaterial;
			for (int j = 0; j < firstMaterial.shaderPropertyList.Count; j++) {
				string propertyName = firstMaterial.shaderPropertyList[j].BaseProperty.ByName;
				ShaderPropertyItem otherItem = otherMaterial.GetPropertyItem(propertyName);
				ShaderPropertyItem firstItem = firstMaterial.GetPropertyItem(propertyName);
				if (otherItem.IsOpen != firstItem.IsOpen) {
					return false;
				}
				if (otherItem.BaseProperty.ValueType == ShaderPropertyValueType.Float) {
					if (Mathf.Abs(otherItem.BaseProperty.FloatMin - firstItem.BaseProperty.FloatMin) > 0.001f || Mathf.Abs(otherItem.BaseProperty.FloatMax - firstItem.BaseProperty.FloatMax) > 0.001f) {
						return false;
					}
				}
			}
		}
		return true;
	}
}
