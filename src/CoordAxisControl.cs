/*
 * Shows the move, rotate or scale gizmo and turns left-button drags on its handles into transforms
 * of the selected things. Awake makes sure each of the three mode children has X, Y and Z handles
 * with colliders on layer 15, and SetAxisShow then shows only the mode matching coordTypeValue.
 * Update starts a drag when a raycast hits a handle, applies the mouse movement projected on
 * screen on each held frame, and ends the drag on release. The whole drag is wrapped in one
 * UndoManager action. The gizmo follows the last selected transform, and the bottom panel is
 * refreshed on each drag step.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 坐标轴：按 coordTypeValue 显示移动、旋转或缩放手柄，拖动手柄变换选中的物体
/// </summary>
public class CoordAxisControl : MonoBehaviour
{
    public CoordTypeValue coordTypeValue = CoordTypeValue.Positon;
    /// <summary>
    /// 手柄所在层（3DAxis）
    /// </summary>
    private const int axisLayer = 15;
    /// <summary>
    /// The indexes follow CoordTypeValue order, so (int)coordTypeValue picks the mode child.
    /// </summary>
    private static readonly string[] modeNames = { "Position", "Rotation", "Scale" };
    /// <summary>
    /// The handle order X, Y, Z maps to right, up and forward in AxisDirection.
    /// </summary>
    private static readonly string[] axisNames = { "X", "Y", "Z" };

    private bool isShowYAxis = true;
    private Transform dragHandle = null;
    private Vector3 dragAxis = Vector3.zero;
    private Vector3 lastMouse = Vector3.zero;

    /// <summary>
    /// This is true from a handle hit until the mouse button is released.
    /// </summary>
    public bool IsDragging
    {
        get { return dragHandle != null; }
    }

    void Awake()
    {
        // 预制体缺少手柄时按名字补上
        for (int m = 0; m < modeNames.Length; m++)
        {
            Transform mode = transform.Find(modeNames[m]);
            if (mode == null)
            {
                mode = new GameObject(modeNames[m]).transform;
                mode.SetParent(transform, false);
            }
            for (int a = 0; a < axisNames.Length; a++)
            {
                if (mode.Find(axisNames[a]) == null)
                {
                    GameObject handle = new GameObject(axisNames[a]);
                    handle.layer = axisLayer;
                    handle.transform.SetParent(mode, false);
                    Vector3 dir = AxisDirection(a);
                    handle.transform.localPosition = dir * 0.5f;
                    BoxCollider box = handle.AddComponent<BoxCollider>();
                    // The box is 1.1 long along its axis and 0.1 thick on the other axes. Centered
                    // at 0.5, it spans from -0.05 to 1.05 along the axis.
                    box.size = dir + Vector3.one * 0.1f;
                }
            }
        }
        SetAxisShow();
    }

    private static Vector3 AxisDirection(int index)
    {
        return index == 0 ? Vector3.right : (index == 1 ? Vector3.up : Vector3.forward);
    }

    /// <summary>
    /// 只显示当前模式的手柄
    /// </summary>
    public void SetAxisShow()
    {
        for (int m = 0; m < modeNames.Length; m++)
        {
            Transform mode = transform.Find(modeNames[m]);
            if (mode == null)
            {
                continue;
            }
            // isShowYAxis hides the Y handle in every mode, not only the current one.
            mode.gameObject.SetActive(m == (int)coordTypeValue);
            Transform yAxis = mode.Find("Y");
            if (yAxis != null)
            {
                yAxis.gameObject.SetActive(isShowYAxis);
            }
        }
    }

    /// <summary>
    /// 空格切换：移动、旋转、缩放循环
    /// </summary>
    public void ChangeCoorTypeShow()
    {
        // The index wraps, so Scale goes back to Position. The top panel toggle is told before the
        // field changes.
        CoordTypeValue next = (CoordTypeValue)(((int)coordTypeValue + 1) % modeNames.Length);
        if (FindUIObject.topPanelManage != null && FindUIObject.topPanelManage.controllFuction != null)
        {
            FindUIObject.topPanelManage.controllFuction.ChangeAxisShowToggle(next);
        }
        coordTypeValue = next;
        SetAxisShow();
    }

    public void ShowYAxis()
    {
        isShowYAxis = true;
        SetAxisShow();
    }

    public void HideYAxis()
    {
        isShowYAxis = false;
        SetAxisShow();
    }

    void Update()
    {
        Camera camera = Camera.main;
        if (camera == null)
        {
            return;
        }
        // Clicks over UI are ignored. A click that misses every handle leaves dragHandle null, so
        // nothing is dragged.
        if (Input.GetMouseButtonDown(0) && !SelectThing.IsPointOverGameObject(Input.mousePosition))
        {
            BeginDrag(camera);
        }
        else if (dragHandle != null && Input.GetMouseButton(0))
        {
            DragSelect(camera);
        }
        else if (dragHandle != null)
        {
            dragHandle = null;
            // EndAction pairs with the StartAction in BeginDrag and runs only when a drag was
            // started.
            UndoManager.Instance.EndAction();
        }
    }

    private void BeginDrag(Camera camera)
    {
        RaycastHit hit;
        if (!Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit, 1000f, 1 << axisLayer))
        {
            return;
        }
        // Only a grandchild of the gizmo (gizmo, then mode child, then handle) counts. Any other
        // collider on layer 15 is ignored.
        if (!hit.transform.IsChildOf(transform) || hit.transform.parent == null || hit.transform.parent.parent != transform)
        {
            return;
        }
        int index = System.Array.IndexOf(axisNames, hit.transform.name);
        if (index < 0)
        {
            return;
        }
        List<ThingObject> things = SelectThing.GetSelectThings();
        // With no selection, no drag starts and no undo action is opened.
        if (things.Count == 0)
        {
            return;
        }
        dragHandle = hit.transform;
        dragAxis = AxisDirection(index);
        lastMouse = Input.mousePosition;
        UndoManager.ActionType actionType = coordTypeValue == CoordTypeValue.Positon ? UndoManager.ActionType.Move :
            (coordTypeValue == CoordTypeValue.Rotation ? UndoManager.ActionType.Rotate : UndoManager.ActionType.Scale);
        UndoManager.Instance.StartAction(things, actionType);
    }

    /// <summary>
    /// 鼠标在屏幕上沿手柄投影方向的位移换算为世界距离
    /// </summary>
    private void DragSelect(Camera camera)
    {
        Vector3 mouseDelta = Input.mousePosition - lastMouse;
        lastMouse = Input.mousePosition;
        if (mouseDelta.sqrMagnitude <= 0f)
        {
            return;
        }
        // The axis is projected to the screen to find how many pixels one world unit along it
        // covers.
        Vector3 screenOrigin = camera.WorldToScreenPoint(transform.position);
        Vector3 screenAxis = camera.WorldToScreenPoint(transform.position + dragAxis) - screenOrigin;
        screenAxis.z = 0;
        float pixelsPerUnit = screenAxis.magnitude;
        // An axis pointing straight at the camera has no screen length, so the frame is skipped.
        if (pixelsPerUnit < 0.0001f)
        {
            return;
        }
        // Mouse movement along the projected axis, divided by its pixel length, gives world units.
        // Example: 50 px along an axis of 100 px per unit moves 0.5 units, rotates 45 degrees, or
        // grows the scale on that axis by half.
        float amount = Vector3.Dot(new Vector3(mouseDelta.x, mouseDelta.y, 0), screenAxis / pixelsPerUnit) / pixelsPerUnit;
        foreach (ThingObject thing in SelectThing.GetSelectThings())
        {
            Transform trans = thing.transform;
            switch (coordTypeValue)
            {
                case CoordTypeValue.Positon:
                    trans.position += dragAxis * amount;
                    break;
                case CoordTypeValue.Rotation:
                    // 一个单位的拖动旋转 90 度
                    trans.Rotate(dragAxis, amount * 90f, Space.World);
                    break;
                case CoordTypeValue.Scale:
                    Vector3 scale = trans.localScale;
                    Vector3 grow = Vector3.Scale(scale, dragAxis) * amount;
                    // Each axis is floored at 0.01, so dragging never collapses or flips the
                    // scale.
                    trans.localScale = Vector3.Max(scale + grow, Vector3.one * 0.01f);
                    break;
            }
        }
        List<Transform> list = SelectThing.GetCurrSelectList();
        if (list.Count > 0)
        {
            // The gizmo moves onto the last selected transform after every thing has been changed.
            transform.position = list[list.Count - 1].position;
        }
        if (FindUIObject.bottomPanelInputSlider != null)
        {
            FindUIObject.bottomPanelInputSlider.ShowUIWithTransform();
        }
    }
}
