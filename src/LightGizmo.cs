/*
 * Draws a light's reach as GL lines while its object is in the current selection. DrawRangleLine
 * finds the first Light among the children and stores line endpoint pairs in this object's local
 * space. OnRenderObject turns them back into world space at each render, so the lines stay
 * attached when the object moves or rotates. A changed range or angle needs another DrawRangleLine
 * call.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 灯光物件的范围线：点光源画三个正交圆，聚光灯画锥体边线和底圆；随物件选中显示
/// </summary>
public class LightGizmo : MonoBehaviour
{
    private const int circleSegments = 32;
    private List<Vector3> linePoints = new List<Vector3>();   //本地坐标，两两成线
    private Material lineMat;
    private Light targetLight;

    void Start()
    {
        DrawRangleLine();
    }

    /// <summary>
    /// 灯光范围或角度改变后重新计算范围线
    /// </summary>
    public void DrawRangleLine()
    {
        linePoints.Clear();
        targetLight = GetComponentInChildren<Light>();
        if (targetLight == null)
        {
            return;
        }
        Transform lightTrans = targetLight.transform;
        float range = targetLight.range;
        // Light types other than spot and point leave the list empty, so nothing is drawn for
        // them.
        if (targetLight.type == LightType.Spot)
        {
            // The cone base radius comes from half the spot angle. For example, range 10 and angle
            // 60 give 10 × tan 30° ≈ 5.77, centred 10 units along the light's forward axis.
            float radius = range * Mathf.Tan(targetLight.spotAngle * 0.5f * Mathf.Deg2Rad);
            Vector3 center = Vector3.forward * range;
            for (int i = 0; i < circleSegments; i++)
            {
                float a0 = i * Mathf.PI * 2 / circleSegments;
                float a1 = (i + 1) * Mathf.PI * 2 / circleSegments;
                AddLine(lightTrans, center + new Vector3(Mathf.Cos(a0), Mathf.Sin(a0), 0) * radius,
                    center + new Vector3(Mathf.Cos(a1), Mathf.Sin(a1), 0) * radius);
            }
            // Adds four edges from the light origin to the base circle at 0°, 90°, 180° and 270°.
            for (int i = 0; i < 4; i++)
            {
                float a = i * Mathf.PI * 0.5f;
                AddLine(lightTrans, Vector3.zero, center + new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0) * radius);
            }
        }
        else if (targetLight.type == LightType.Point)
        {
            // Draws circles in the light's XY, XZ and YZ planes, each with a radius equal to range
            // and 32 segments.
            for (int i = 0; i < circleSegments; i++)
            {
                float a0 = i * Mathf.PI * 2 / circleSegments;
                float a1 = (i + 1) * Mathf.PI * 2 / circleSegments;
                Vector2 p0 = new Vector2(Mathf.Cos(a0), Mathf.Sin(a0)) * range;
                Vector2 p1 = new Vector2(Mathf.Cos(a1), Mathf.Sin(a1)) * range;
                AddLine(lightTrans, new Vector3(p0.x, p0.y, 0), new Vector3(p1.x, p1.y, 0));
                AddLine(lightTrans, new Vector3(p0.x, 0, p0.y), new Vector3(p1.x, 0, p1.y));
                AddLine(lightTrans, new Vector3(0, p0.x, p0.y), new Vector3(0, p1.x, p1.y));
            }
        }
    }

    // 灯光本地坐标转到本物件的本地坐标
    private void AddLine(Transform lightTrans, Vector3 from, Vector3 to)
    {
        linePoints.Add(transform.InverseTransformPoint(lightTrans.TransformPoint(from)));
        linePoints.Add(transform.InverseTransformPoint(lightTrans.TransformPoint(to)));
    }

    private void OnRenderObject()
    {
        if (linePoints.Count == 0 || !SelectThing.IsExitCurrSelectList(transform))
        {
            return;
        }
        if (lineMat == null)
        {
            // The line material is created once, on the first draw, and is hidden and kept out of
            // saving.
            lineMat = new Material(Shader.Find("Hidden/Internal-Colored"));
            lineMat.hideFlags = HideFlags.HideAndDontSave;
        }
        lineMat.SetPass(0);
        GL.PushMatrix();
        GL.Begin(GL.LINES);
        GL.Color(targetLight != null ? targetLight.color : Color.yellow);
        for (int i = 0; i < linePoints.Count; i++)
        {
            Vector3 p = transform.TransformPoint(linePoints[i]);
            GL.Vertex3(p.x, p.y, p.z);
        }
        GL.End();
        GL.PopMatrix();
    }
}
