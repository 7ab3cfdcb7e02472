/*
 * An outline vertex with a position and the lines that meet at it. Because lines refer to DPoint
 * objects, GetLine finds the line between two points by searching this list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorbeLix
{
    /// <summary>
    /// 轮廓顶点：名称为 "p" + 序号，记录与之相连的线段
    /// </summary>
    public class DPoint
    {
        private string m_name;
        public string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        private Vector2 m_position;
        public Vector2 position
        {
            get { return m_position; }
            set { m_position = value; }
        }

        private List<DLine> m_connectLine = new List<DLine>();
        public List<DLine> connectLine
        {
            get { return m_connectLine; }
        }

        public DPoint(string name, Vector2 pos)
        {
            m_name = name;
            m_position = pos;
        }

        public void AddConnectLine(DLine line)
        {
            // Null and duplicate lines are skipped, so each line is listed once.
            if (line != null && !m_connectLine.Contains(line))
            {
                m_connectLine.Add(line);
            }
        }

        public void RemoveConnectLine(DLine line)
        {
            m_connectLine.Remove(line);
        }

        /// <summary>
        /// 获取连接本点与point的线段，没有则返回null
        /// </summary>
        public DLine GetLine(DPoint point)
        {
            for (int i = 0; i < m_connectLine.Count; i++)
            {
                DLine line = m_connectLine[i];
                // Either direction matches, so p0-p1 and p1-p0 find the same line. Only lines
                // added with AddConnectLine are searched, and the first match wins.
                if ((line.p0 == this && line.p1 == point) || (line.p1 == this && line.p0 == point))
                {
                    return line;
                }
            }
            return null;
        }
    }
}
