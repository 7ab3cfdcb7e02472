/*
 * Static helpers for board editing. Undo and redo run only when the undo manager allows them. A
 * coroutine builds regions from an image's outlines, and a focus step recentres the canvas.
 */
using System.Collections;
using DorbeLix;
using UnityEngine;

/// <summary>
/// KT板编辑操作：撤销/恢复、由图片生成轮廓、画布聚焦
/// </summary>
public class KTOperationManage
{
    public static void Undo()
    {
        if (DUndoManage.Instance.IsCanUndo())
        {
            DUndoManage.Instance.Undo();
        }
    }

    public static void Redo()
    {
        if (DUndoManage.Instance.IsCanRedo())
        {
            DUndoManage.Instance.Redo();
        }
    }

    //画布上是否已有轮廓
    public static bool IsExistPlane()
    {
        return RegionManage.Instance.IsExistOutRegion();
    }

    /// <summary>
    /// 提取图片中不透明区域的轮廓，第一条为外轮廓，其余为孔，生成KT板区域并以图片为贴图
    /// </summary>
    public static IEnumerator CreatePNGPLR(string image)
    {
        PNGOutLineExtract extract = FindUIObject.pNGOutLineExtract;
        // CloseAreas is read only after the extraction coroutine has finished.
        yield return extract.GetOutLineWithPNG(image);
        RegionManage.Instance.CreateListArea(extract.CloseAreas, image);
    }

    /// <summary>
    /// 把KT画布上所有点的中心移到屏幕中心
    /// </summary>
    public static void Focus2DDrawCenter()
    {
        int pointCount = FindUIObject.ktPointRect.childCount;
        if (pointCount <= 0)
        {
            return;
        }
        Vector3 center = Vector3.zero;
        for (int i = 0; i < pointCount; i++)
        {
            center += FindUIObject.ktPointRect.GetChild(i).position;
        }
        // Averages the world positions of the point markers. For example, points at (100,100) and
        // (300,300) on a 1920x1080 screen give a centre of (200,200) and an offset of (-760,-340),
        // so the canvas moves right and up.
        center = center / pointCount;
        Vector3 offset = new Vector3(center.x - Screen.width * 0.5f, center.y - Screen.height * 0.5f, 0);
        FindUIObject.ktScreenRect.position -= offset;
    }
}
