/*
 * Keeps resize handles around the current 2D element. InitData collects child handles.
 * ShowDragPoint sets the static target, reparents this object under it and places the handles, and
 * SetDragPointPos spreads them over eight side positions scaled to the target's rect.
 * SetParentAndHide moves the object back to the placement area and clears the target.
 * ScalePointEvent reads the same static target to choose its pivot.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 2D元素的缩放拖拽点，子物体上的ScalePointEvent按顺序从左下角顺时针排布在目标四周
/// </summary>
public class ScalePointManage : MonoBehaviour
{
    //当前被缩放的元素
    public static Transform target;

    /// <summary>
    /// Filled only by InitData; until then SetDragPointPos places nothing.
    /// </summary>
    private List<RectTransform> dragPoints = new List<RectTransform>();

    //拖拽点在目标上的位置(-1左/下,0中,1右/上)，从左下角开始顺时针
    static readonly Vector2[] sides = new Vector2[]
    {
        new Vector2(-1, -1), new Vector2(-1, 0), new Vector2(-1, 1), new Vector2(0, 1),
        new Vector2(1, 1), new Vector2(1, 0), new Vector2(1, -1), new Vector2(0, -1)
    };

    public void InitData()
    {
        dragPoints.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.GetComponent<ScalePointEvent>())
            {
                dragPoints.Add(child.GetComponent<RectTransform>());
            }
        }
    }

    /// <summary>
    /// 显示拖拽点，挂到目标下面跟随目标移动旋转
    /// </summary>
    public void ShowDragPoint(Transform trans)
    {
        target = trans;
        transform.SetParent(trans);
        transform.SetAsLastSibling();
        gameObject.SetActive(true);
        SetDragPointPos();
    }

    public void HideDragPoint()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 按目标当前大小和锚点摆放拖拽点
    /// </summary>
    public void SetDragPointPos()
    {
        if (target == null) return;
        RectTransform targetRect = target.GetComponent<RectTransform>();
        if (targetRect == null) return;
        // Resetting the local transform makes the handle root coincide with the target, so handle
        // positions are in the target's rect units.
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
        Rect r = targetRect.rect;
        int count = dragPoints.Count;
        for (int i = 0; i < count; i++)
        {
            // Spreads the handles over the eight slots by integer division: with 4 handles the
            // slots are 0, 2, 4 and 6, which are the four corners.
            Vector2 side = sides[(i * sides.Length / count) % sides.Length];
            // A rect centred at (0,0), 100 wide and 50 high, puts slot (1,0) at (50,0).
            Vector2 pos = r.center + new Vector2(side.x * r.width * 0.5f, side.y * r.height * 0.5f);
            dragPoints[i].localPosition = new Vector3(pos.x, pos.y, 0);
            dragPoints[i].localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// 目标删除或清空画布前，拖拽点回到摆放区域并隐藏
    /// </summary>
    public void SetParentAndHide()
    {
        // The parent depends on the current draw mode.
        Transform root = FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide ? FindUIObject.thingElementRect : FindUIObject.thingElement;
        transform.SetParent(root);
        target = null;
        HideDragPoint();
    }
}
