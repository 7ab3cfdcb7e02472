/*
 * Picks the pivot opposite this drag point within the target's rect. A point at the right edge has
 * nx = 1 and gives pivot x 0, while a point at the middle gives 0.5.
 */
using UnityEngine;

public partial class ScalePointEvent
{
    /// <summary>
    /// 拖拽点对侧的锚点：拖拽点在目标自身坐标中偏右则锚点在左边(0)，偏左则在右边(1)，居中则为0.5
    /// </summary>
    void GetPiovt(out Vector2 pivot)
    {
        RectTransform targetRect = ScalePointManage.target.GetComponent<RectTransform>();
        Vector3 local = targetRect.InverseTransformPoint(transform.position);
        Rect r = targetRect.rect;
        // A zero-size axis gives 0, which falls to the centre pivot 0.5.
        float nx = r.width > 0 ? (local.x - r.center.x) / (r.width * 0.5f) : 0;
        float ny = r.height > 0 ? (local.y - r.center.y) / (r.height * 0.5f) : 0;
        pivot = new Vector2(OppositeSide(nx), OppositeSide(ny));
    }

    static float OppositeSide(float side)
    {
        if (side > 0.5f) return 0f;
        if (side < -0.5f) return 1f;
        return 0.5f;
    }
}
