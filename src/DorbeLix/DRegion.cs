/*
 * A closed region: a ring of DPoints built from a list of positions, holes as nested regions, a
 * texture path and a thickness.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorbeLix
{
    /// <summary>
    /// 闭合区域：顶点环（p0..pN）、内部孔洞、纹理路径与厚度
    /// </summary>
    public class DRegion
    {
        private string m_name;
        public string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        private List<DPoint> m_points = new List<DPoint>();
        public List<DPoint> points
        {
            get { return m_points; }
        }

        private List<DRegion> m_inAreas = new List<DRegion>();
        public List<DRegion> InAreas
        {
            get { return m_inAreas; }
        }

        public string texturePath = string.Empty;
        public float regionThick = 700f;

        public DRegion(string name, List<Vector2> pointList)
        {
            m_name = name;
            for (int i = 0; i < pointList.Count; i++)
            {
                // Names run p0, p1 and so on by list order. No DLines are created here, so GetLine
                // finds nothing until lines are added.
                m_points.Add(new DPoint("p" + i, pointList[i]));
            }
        }

        public void AddInRegion(DRegion region)
        {
            // Null and duplicate holes are skipped.
            if (region != null && !m_inAreas.Contains(region))
            {
                m_inAreas.Add(region);
            }
        }
    }
}
