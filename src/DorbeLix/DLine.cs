/*
 * Holds one edge of an outline as a cubic Bézier curve: two DPoint ends plus one control point per
 * end.
 */
using UnityEngine;

namespace DorbeLix
{
    /// <summary>
    /// 轮廓线段：p0到p1，leftTanget为p0端的贝塞尔控制点，rightTanget为p1端的控制点
    /// </summary>
    public class DLine
    {
        private string m_name;
        public string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        private DPoint m_p0;
        public DPoint p0
        {
            get { return m_p0; }
            set { m_p0 = value; }
        }

        private DPoint m_p1;
        public DPoint p1
        {
            get { return m_p1; }
            set { m_p1 = value; }
        }

        private Vector2 m_leftTanget;
        public Vector2 leftTanget
        {
            get { return m_leftTanget; }
            set { m_leftTanget = value; }
        }

        private Vector2 m_rightTanget;
        public Vector2 rightTanget
        {
            get { return m_rightTanget; }
            set { m_rightTanget = value; }
        }

        /// <summary>
        /// 控制点初始在线段的三等分点上，此时线段为直线
        /// </summary>
        public DLine(string name, DPoint p0, DPoint p1)
        {
            m_name = name;
            m_p0 = p0;
            m_p1 = p1;
            // Example: p0 (0,0) and p1 (3,0) give controls (1,0) and (2,0). The controls are
            // stored as values, so moving an end later does not move them.
            Vector2 dir = p1.position - p0.position;
            m_leftTanget = p0.position + dir / 3f;
            m_rightTanget = p1.position - dir / 3f;
        }
    }
}
