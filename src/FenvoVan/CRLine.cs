/*
 * Represents a wall segment between two CRPoint objects and keeps the point-to-line adjacency in
 * step: the constructor and ChangeP1/ChangeP2 register the line in each endpoint's withLines, so a
 * point always knows the lines that end at it. Geometry queries read live coordinates from the
 * endpoints, so moving a point changes the line's answers with no update here. GetLineWithMinAngle
 * uses that adjacency to choose a neighbouring line by angle at one end. Each side of the wall has
 * its own CRDecorate slot, created when first asked for.
 */
using UnityEngine;


namespace FenvoVan
{
    public class CRLine
    {
        private bool m_IsDecorate;
        private CRPoint m_p1;
        private CRPoint m_p2;

        private bool m_isMoveable = true;
        private string m_name;
        private int m_WallType;
        private string m_DecoStyle;
        private string m_DecoStyle2;

        public int tempNum;
        public int tempSet;
        public int tempIdx;

        private CRDecorate m_decorate;
        private CRDecorate m_decorate2;

        public bool isNewLine = true;

        /// <summary>
        /// Registers the new line with both endpoints, so each CRPoint lists it at once; if both
        /// endpoints are the same object it is listed there only once, because WithLine ignores
        /// repeats.
        /// </summary>
        public CRLine(bool isDecorate, CRPoint P1, CRPoint P2, string Name = "", bool IsMoveable = true)
        {
            m_IsDecorate = isDecorate;
            m_p1 = P1;
            m_p2 = P2;
            m_name = Name;
            m_isMoveable = IsMoveable;

            m_p1.WithLine(this);
            m_p2.WithLine(this);
        }

        public bool isDecorate { get { return m_IsDecorate; } }

        public CRPoint p1 { get { return m_p1; } }
        public CRPoint p2 { get { return m_p2; } }

        public string name { get { return m_name; } }

        public int wallType { get { return m_WallType; } set { m_WallType = value; } }
        public string decoStyle { get { return m_DecoStyle; } set { m_DecoStyle = value; } }
        public string decoStyle2 { get { return m_DecoStyle2; } set { m_DecoStyle2 = value; } }

        public bool isMoveable { get { return m_isMoveable; } set { m_isMoveable = value; } }

        /// <summary>
        /// Swaps the first endpoint without breaking adjacency: the old point drops this line
        /// before the field changes and the new point adds it afterwards, so no point goes on
        /// listing a line it no longer bounds. Passing the current endpoint changes nothing.
        /// </summary>
        public void ChangeP1(CRPoint P1)
        {
            if (m_p1 != P1)
            {
                m_p1.RemoveLine(this);
                m_p1 = P1;
                m_p1.WithLine(this);
            }
        }

        /// <summary>
        /// Same reassignment as ChangeP1, applied to the second endpoint.
        /// </summary>
        public void ChangeP2(CRPoint P2)
        {
            if (m_p2 != P2)
            {
                m_p2.RemoveLine(this);
                m_p2 = P2;
                m_p2.WithLine(this);
            }
        }

        public bool HasPoint(CRPoint P)
        {
            return m_p1 == P || m_p2 == P;
        }

        /// <summary>
        /// Compares the x span with the y span; (0,0)-(1000,200) gives 1000 &gt; 200, so true,
        /// while equal spans count as not horizontal.
        /// </summary>
        public bool IsHorizontal()
        {
            return Mathf.Abs(m_p1.x - m_p2.x) > Mathf.Abs(m_p1.y - m_p2.y);
        }

        /// <summary>
        /// True only when the line spans less than 600 on both axes; dx 500 with dy 700 gives
        /// false, because the y span is not below 600.
        /// </summary>
        public bool IsInvalid()
        {
            return Mathf.Abs(m_p1.x - m_p2.x) < 600 && Mathf.Abs(m_p1.y - m_p2.y) < 600;
        }

        public void VerticalMoving(float mx, float my, out Vector2 endP1, out Vector2 endP2)
        {
            FenvoVan.CRUtility.VerticalMovingLine(m_p1.point, m_p2.point, mx, my, out endP1, out endP2);
        }

        /// <summary>
        /// Looks at the lines that meet at the chosen endpoint (p1 when bP1 is true) and measures
        /// each against this line with CRUtility.LineAngle in the direction that bClockwise
        /// selects. It returns the line with the smallest angle, or null with minAngle left at 360
        /// when no line qualifies.
        /// </summary>
        public CRLine GetLineWithMinAngle(bool bP1, bool bClockwise, out float minAngle)
        {
            CRLine retLine = null;
            minAngle = 360f;
            CRPoint p1 = bP1 ? this.p1 : this.p2;
            CRPoint p2 = bP1 ? this.p2 : this.p1;
            foreach (var line in p1.withLines)
            {
                // Skips any line whose far end is this line's other endpoint; that removes this
                // line itself and any second line between the same two points.
                CRPoint otherP = (line.p1 == p1 ? line.p2 : line.p1);
                if (otherP == p2)
                    continue;
                // A line whose endpoints lie within one unit of each other has no usable
                // direction, so it is not measured.
                if (line.p1.LikeEqual(line.p2))
                    continue;
                float angle = CRUtility.LineAngle(p1.point, p2.point, otherP.point, bClockwise);
                if (angle < minAngle)
                {
                    minAngle = angle;
                    retLine = line;
                }
            }
            return retLine;
        }

        public override string ToString()
        {
            return "[" + p1.ToString() + ", " + p2.ToString() + "]";
        }

        // the side of the wall that starts at startPoint; created on first use
        public CRDecorate GetDecorate(CRPoint startPoint)
        {
            // Any point other than p1, even one that is not on this line, selects the second slot.
            if (startPoint == p1)
            {
                if (m_decorate == null) m_decorate = new CRDecorate();
                return m_decorate;
            }
            if (m_decorate2 == null) m_decorate2 = new CRDecorate();
            return m_decorate2;
        }

        /// <summary>
        /// Passing null empties a slot, and the next GetDecorate for that side then creates a fresh
        /// CRDecorate.
        /// </summary>
        public void SetDecorate(CRDecorate decorate, bool bFirst)
        {
            if (bFirst)
            {
                m_decorate = decorate;
            }
            else
            {
                m_decorate2 = decorate;
            }
        }
    }
}
