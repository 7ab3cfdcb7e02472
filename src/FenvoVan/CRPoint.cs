/*
 * Represents a vertex of the floor plan: a 2D position plus the list of lines that end at it,
 * which CRLine fills and empties through WithLine and RemoveLine. Coordinates are compared with a
 * tolerance of one unit per axis through LikeEqual, while SetPoint reports whether an exact change
 * took place. CanDelete and GetLineWithMinAngle read the attached lines and their far endpoints to
 * judge whether the vertex can be removed and which line leaves it at the smallest angle.
 */
using System.Collections.Generic;
using UnityEngine;


namespace FenvoVan
{
    public class CRPoint
    {
        private bool m_IsDecorate;
        private Vector2 m_point;
        private string m_name;

        public int tempIdx;

        /// <summary>
        /// Filled only through WithLine and RemoveLine, which CRLine calls whenever it takes or
        /// drops this point as an endpoint.
        /// </summary>
        private List<CRLine> m_Lines = new List<CRLine>();

        public CRPoint(bool isDecorate, float X, float Y, string Name = "")
        {
            m_IsDecorate = isDecorate;
            m_point.x = X;
            m_point.y = Y;
            m_name = Name;

        }

        public bool isDecorate { get { return m_IsDecorate; } }
        public float x { get { return m_point.x; } }
        public float y { get { return m_point.y; } }
        public Vector2 point { get { return m_point; } }
        public string name { get { return m_name; } }

        /// <summary>
        /// Uses exact float comparison, so the return value is false only when both coordinates are
        /// bit-for-bit unchanged.
        /// </summary>
        public bool SetPoint(float X, float Y)
        {
            if (m_point.x != X || m_point.y != Y)
            {
                m_point.x = X;
                m_point.y = Y;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Open box of half-width 1 on each axis: (10,10) against (10.9,9.2) is true, but against
        /// (11,10) it is false, since 11 &lt; 11 fails.
        /// </summary>
        public bool LikeEqual(CRPoint p2)
        {
            return m_point.x > p2.x - 1f && m_point.x < p2.x + 1f && m_point.y > p2.y - 1f && m_point.y < p2.y + 1f;
        }

        public bool LikeEqual(Vector2 p2)
        {
            return m_point.x > p2.x - 1f && m_point.x < p2.x + 1f && m_point.y > p2.y - 1f && m_point.y < p2.y + 1f;
        }

        /// <summary>
        /// Returns the first attached line that also ends at p2, or null; if several lines join the
        /// same pair, list order decides which one is returned.
        /// </summary>
        public CRLine GetLine(CRPoint p2)
        {
            CRLine ret = null;
            foreach (var line in withLines)
            {
                if (line.p1 == p2 || line.p2 == p2)
                {
                    ret = line;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Decides whether the vertex can be removed: it can when no line uses it, or when exactly
        /// two lines meet here and their far ends lie nearly straight through it. One line, or
        /// three or more, always gives false.
        /// </summary>
        public bool CanDelete()
        {
            // -. 조건: 인접벽과 연속해 있을 때
            // -.: 인접벽의 가까운 쪽 벽과 180도
            if (withLines.Count == 0)
                return true;
            else if (withLines.Count == 2)
            {
                CRLine line1 = withLines[0];
                CRLine line2 = withLines[1];
                CRPoint p1 = line1.p1 == this ? line1.p2 : line1.p1;
                CRPoint p2 = line2.p1 == this ? line2.p2 : line2.p1;
                // Angle at this point between its two neighbours; (-1000,0), (0,0) and (1000,0)
                // give 180.
                float angle = CRUtility.LineAngle(this.point, p1.point, p2.point, true);
                // 18 is passed as the tolerance, so a bend near 165 degrees can still count as
                // straight.
                if (CRUtility.AngleLikeEqual(angle, 180f, 18f))
                    return true;
            }
            return false;
        }

        public List<CRLine> withLines { get { return m_Lines; } }

        // Line has p as CRPoint, 따라서 여기서는 검사하지 않는다.
        public void WithLine(CRLine Line)
        {
            // Scans by reference, so registering a line that is already listed adds nothing.
            bool hasLine = false;
            foreach (var line in m_Lines)
            {
                if (line == Line)
                {
                    hasLine = true;
                    break;
                }
            }
            if (!hasLine)
                m_Lines.Add(Line);
        }

        public void RemoveLine(CRLine line)
        {
            // Removes the first matching entry; a line that is not listed is ignored.
            m_Lines.Remove(line);
        }

        /// <summary>
        /// Passes the given direction lineP1→lineP2 and the ray from this point to each line's far
        /// end to CRUtility.LineAngle, and keeps the line with the smallest result. With no
        /// candidate it returns null and minAngle stays 360. Unlike CRLine.GetLineWithMinAngle, it
        /// does not skip lines whose endpoints coincide.
        /// </summary>
        public CRLine GetLineWithMinAngle(Vector2 lineP1, Vector2 lineP2, bool bClockwise, CRLine ignoreLine, out float minAngle)
        {
            CRLine retLine = null;
            minAngle = 360f;
            foreach (var line in withLines)
            {
                // A line is considered when it differs from ignoreLine, so a
                // null ignoreLine considers every line.
                if (ignoreLine != line)
                {
                    CRPoint otherP = (line.p1 == this ? line.p2 : line.p1);
                    float angle = CRUtility.LineAngle(lineP1, lineP2, point, otherP.point, bClockwise);
                    if (angle < minAngle)
                    {
                        minAngle = angle;
                        retLine = line;
                    }
                }
            }
            return retLine;
        }

        public override string ToString()
        {
            return name + "(" + x + "," + y + ")";
        }
    }
}
