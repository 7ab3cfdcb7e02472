/*
 * Computes one world-space box that encloses a model and all its children. Collider bounds are
 * preferred, and renderer bounds are the fallback.
 */
using UnityEngine;

/// <summary>
/// 模型包围盒相关的算法
/// </summary>
public class UtilityAglorithmScript
{
    /// <summary>
    /// 物体及其子物体碰撞盒的世界包围盒；没有碰撞盒时用渲染器的包围盒，都没有时为物体位置的零尺寸盒
    /// </summary>
    public static Bounds GetModelBoxColliderPos(Transform root)
    {
        Bounds bounds = new Bounds(root.position, Vector3.zero);
        bool hasBounds = false;
        // Called without includeInactive, GetComponentsInChildren returns the root's own
        // components plus those on active children, skipping inactive objects.
        Collider[] colliders = root.GetComponentsInChildren<Collider>();
        foreach (Collider col in colliders)
        {
            if (!hasBounds)
            {
                // The first bounds replaces the seed instead of being encapsulated into it, so the
                // result is not stretched to take in root.position.
                bounds = col.bounds;
                hasBounds = true;
            }
            else
            {
                bounds.Encapsulate(col.bounds);
            }
        }
        // Renderers are read only when there are no colliders at all, so the two kinds of bounds
        // are never mixed.
        if (!hasBounds)
        {
            Renderer[] renders = root.GetComponentsInChildren<Renderer>();
            foreach (Renderer render in renders)
            {
                if (!hasBounds)
                {
                    bounds = render.bounds;
                    hasBounds = true;
                }
                else
                {
                    bounds.Encapsulate(render.bounds);
                }
            }
        }
        return bounds;
    }
}
