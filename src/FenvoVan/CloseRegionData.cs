/*
 * Stores the points, lines and regions of closed shapes, and keeps the regions arranged as a
 * containment tree through each region's insideRegions list. AddRegionData places a new region
 * under its innermost container, while FindOutsideRegion and GetOutsideRegion walk that tree down
 * or up. Saving numbers points, lines and regions with a 1-based tempIdx, so that lines and
 * regions can refer to points by number. Loading clears everything and rebuilds it through the
 * same Add methods, in document order, which re-creates the nesting that the XML does not store.
 * The decorate flag is passed to every point, line and region created here, and it decides which
 * region attributes are written and read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

namespace FenvoVan
{
    /// <summary>
    /// 封闭图形的数据
    /// </summary>
    public class CloseRegionData
    {
        /// <summary>
        /// Set once in the constructor. It picks the decorate or non-decorate attribute set for
        /// regions and controls whether AddLineData honours IsMoveable.
        /// </summary>
        bool m_IsDecorate;      //是否是装饰
        // 数据-------------------
        protected List<CRPoint> m_PointList = new List<CRPoint>();      //点列表
        protected List<CRLine> m_LineList = new List<CRLine>();         //线列表
        /// <summary>
        /// Holds every region, nested or not. Nesting is recorded only in insideRegions, so a
        /// nested region appears both here and in its parent's insideRegions.
        /// </summary>
        protected List<CRRegion> m_RegionList = new List<CRRegion>();   //区域列表

        /// <summary>
        /// Counter for automatic point names. It only advances when no name is given and is reset
        /// only by ClearData, so three unnamed points get p0, p1 and p2.
        /// </summary>
        protected int m_tmpPointIdx;

        public CloseRegionData(bool isDecorate)
        {
            m_IsDecorate = isDecorate;
        }

        public bool isDecorate
        {
            get
            {
                return m_IsDecorate;
            }
        }

        /// <summary>
        /// Returns the live list. Adding to it directly skips the duplicate and nesting handling of
        /// the Add methods.
        /// </summary>
        public List<CRPoint> pointList
        {
            get
            {
                return m_PointList;
            }
        }

        public List<CRLine> lineList
        {
            get 
            { 
                return m_LineList; 
            }
        }

        public List<CRRegion> regionList
        {
            get 
            { 
                return m_RegionList; 
            }
        }

        public int tmpPointIdx
        {
            get
            {
                return m_tmpPointIdx;
            }
        }

        /// <summary>
        /// Also resets the name counter, so automatic names restart at p0 after a clear or a load.
        /// </summary>
        public void ClearData()
        {
            m_tmpPointIdx = 0;
            m_RegionList.Clear();
            m_LineList.Clear();
            m_PointList.Clear();
        }

        

        #region 数据操作
        /// <summary>
        /// No duplicate check is made, so two points can share coordinates or a caller-supplied
        /// name.
        /// </summary>
        public CRPoint AddPointData(float x, float y, string name = "")
        {
            if (string.IsNullOrEmpty(name))
            {
                name = "p" + m_tmpPointIdx;
                m_tmpPointIdx++;
            }
            CRPoint point = new CRPoint(isDecorate, x, y, name);
            m_PointList.Add(point);
            return point;
        }

        /// <summary>
        /// If a line already joins the two points in either direction, that line is returned and
        /// name and IsMoveable are ignored. Otherwise the default name joins the point names; for
        /// points p0 and p1 it is "Lp0-p1". IsMoveable only takes effect for decorate data; for
        /// non-decorate data every new line gets true.
        /// </summary>
        public CRLine AddLineData(CRPoint p1, CRPoint p2, string name = "", bool IsMoveable = true)
        {
            CRLine line = GetLineFromPoint(p1, p2);
            if (line == null)
            {
                if (string.IsNullOrEmpty(name))
                {
                    name = "L" + p1.name + "-" + p2.name; //默认名字 lp1-p2
                }
                line = new CRLine(isDecorate, p1, p2, name, isDecorate ? IsMoveable : true);
                m_LineList.Add(line);
            }
            return line;
        }

        /// <summary>
        /// Linear scan that compares endpoints by reference and ignores their order. It returns the
        /// first match, or null when there is none.
        /// </summary>
        public CRLine GetLineFromPoint(CRPoint p1, CRPoint p2)
        {
            CRLine border = null;
            foreach (CRLine line in m_LineList)
            {
                if ((line.p1 == p1 && line.p2 == p2) || (line.p1 == p2 && line.p2 == p1))
                {
                    border = line;
                    break;
                }
            }
            return border;
        }

        /// <summary>
        /// Returns the first line with this exact name, or null. Names can repeat because
        /// AddLineData accepts any supplied name.
        /// </summary>
        public CRLine GetLineFromName(string name)
        {
            CRLine border = null;
            foreach (CRLine line in m_LineList)
            {
                if (line.name == name)
                {
                    border = line;
                    break;
                }
            }
            return border;
        }

        // 添加一个区域
        public bool AddRegionData(CRRegion region)
        {
            if (!m_RegionList.Contains(region))
            {
                if (CRUtility.LikeEqual(region.area, 0))
                {
                    region.CalculateArea();
                }
                // 计算层级关系，line属于hole的情况
                CRRegion outRegion = FindOutsideRegion(region);
                if (outRegion != null)
                {
                    // Walking backward keeps the indexes of unvisited entries valid if
                    // RemoveInsideRegion takes the entry out of this same list.
                    for (int j = outRegion.insideRegions.Count - 1; j >= 0; j--)
                    {
                        CRRegion inRegion = outRegion.insideRegions[j];
                        if (region.IsInsideRegion(inRegion))
                        {
                            outRegion.RemoveInsideRegion(inRegion);
                            region.AddInsideRegion(inRegion);
                        }
                    }
                    outRegion.AddInsideRegion(region);
                }
                else
                {
                    // No container, so the region is top-level. For each existing region inside
                    // it, the root of that region's tree is attached instead of the region itself.
                    // If X holds Y and a new Z surrounds both, Y yields root X, X yields itself,
                    // and the Contains check stops X being added twice.
                    foreach (CRRegion r in m_RegionList)
                    {
                        if (!region.insideRegions.Contains(r) && region.IsInsideRegion(r))
                        {
                            CRRegion outRegion2 = r;
                            outRegion2 = GetOutsideRegion(r);
                            if (outRegion2 == null)
                            {
                                outRegion2 = r;
                            }
                            if (!region.insideRegions.Contains(outRegion2))
                            {
                                region.AddInsideRegion(outRegion2);
                            }
                        }
                    }
                }
                // The region is joined to the flat list only after its links are set, so the loops
                // above never meet it.
                m_RegionList.Add(region);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Re-checks nesting after the region's shape may have changed, and always returns true.
        /// First it drops children that are no longer inside. Then it attaches the roots of regions
        /// that now are inside. It skips the region itself and its own root, because adding an
        /// ancestor as a child would make a loop that GetOutsideRegion could climb forever.
        /// </summary>
        public bool ModifyRegionData(CRRegion region)
        {
            if (CRUtility.LikeEqual(region.area, 0))
            {
                region.CalculateArea();
            }

            // Walks backward for the same reason as in AddRegionData: removal during the loop must
            // not skip entries.
            for (int j = region.insideRegions.Count - 1; j >= 0; j--)
            {
                CRRegion inRegion = region.insideRegions[j];
                if (!region.IsInsideRegion(inRegion))
                {
                    region.RemoveInsideRegion(inRegion);
                }
            }

            // Taken once before the loop, and null when the region is top-level.
            CRRegion regionRoot = GetOutsideRegion(region);
            foreach (CRRegion r in m_RegionList)
            {
                if (r != region && !region.insideRegions.Contains(r) && region.IsInsideRegion(r))
                {
                    CRRegion outRegion2 = r;
                    outRegion2 = GetOutsideRegion(r);
                    if (outRegion2 == null)
                    {
                        outRegion2 = r;
                    }
                    if (outRegion2 != region && outRegion2 != regionRoot && !region.insideRegions.Contains(outRegion2))
                    {
                        region.AddInsideRegion(outRegion2);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Removes the region from the flat list. Its children are handed to the first region that
        /// lists it as a child. If no region does, the children stay in the list with no parent and
        /// so become top-level.
        /// </summary>
        protected bool RemoveRegionData(CRRegion region)
        {
            if (m_RegionList.Remove(region))
            {
                foreach (CRRegion r in m_RegionList)
                {
                    //这里只移除关联
                    if (r.insideRegions.Contains(region))
                    {
                        r.RemoveInsideRegion(region);
                        foreach (CRRegion inR in region.insideRegions)
                        {
                            r.AddInsideRegion(inR);
                        }
                        // Stops at the first parent, since a region is linked under only one
                        // parent.
                        break;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 找到region的父节点
        /// </summary>
        /// <param name="region"></param>
        /// <returns></returns>
        public CRRegion FindOutsideRegion(CRRegion region)
        {
            // Starts from the first listed region that contains the target, which may sit at any
            // depth. It then keeps stepping into a child that also contains the target, ending at
            // the innermost container. The result is null when no region contains it.
            CRRegion newRegion = null;
            foreach (CRRegion r in m_RegionList)
            {
                if (r == region)						//自身
                {
                    continue;
                }
                if (r.IsInsideRegion(region))			//找到父节点 而且认为只有一个父节点
                {
                    newRegion = r;
                    break;
                }
            }
            if (newRegion != null)
            {
                // Repeats until no child of the current container holds the target; each pass goes
                // one level deeper.
                bool more = true;
                while (more)
                {
                    more = false;
                    foreach (CRRegion r in newRegion.insideRegions)
                    {
                        if (r.IsInsideRegion(region))
                        {
                            newRegion = r;
                            more = true;
                            break;
                        }
                    }
                }
            }
            return newRegion;
        }

        /// <summary>
        /// 获取region的根节点
        /// </summary>
        /// <param name="region"></param>
        /// <returns></returns>
        public CRRegion GetOutsideRegion(CRRegion region)
        {
            // Climbs one parent per pass by searching every region's insideRegions, and returns
            // the topmost ancestor. The result is null when the region has no parent, so callers
            // substitute the region itself. Each pass scans the whole list.
            CRRegion parentRegion = null;
            CRRegion tmpRegion = region;
            bool more = true;
            while (more)
            {
                more = false;
                foreach (CRRegion r in m_RegionList)
                {
                    if (r == tmpRegion)
                    {
                        continue;
                    }
                    if (r.insideRegions.Contains(tmpRegion))
                    {
                        parentRegion = r;
                        tmpRegion = r;
                        more = true;
                        break;
                    }
                }
            }
            return parentRegion;
        }

        #endregion


        #region 保存load

        /// <summary>
        /// Writes PointList, LineList and RegionList in that order. Points must be numbered before
        /// lines, because lines write p1.tempIdx and p2.tempIdx. Element names carry the number, so
        /// the third point becomes "P_3". Region nesting is not written; loading rebuilds it.
        /// </summary>
        protected bool SaveDataToXml(XmlDocument xmlDoc, XmlElement root)
        {
            // 保存点的信息 存储 data 类型为 string , x y 为float格式
            XmlElement pointList = xmlDoc.CreateElement("PointList");
            for (int i = 0; i < this.pointList.Count; i++)
            {
                CRPoint p = this.pointList[i];
                // Numbering from 1 matches the loader, which skips indexes of zero or less and
                // subtracts one to index pointList.
                p.tempIdx = i + 1;
                string nodeName = "P_" + p.tempIdx;
                XmlElement pNode = xmlDoc.CreateElement(nodeName);
                pNode.SetAttribute("x", p.x.ToString());
                pNode.SetAttribute("y", p.y.ToString());
                pointList.AppendChild(pNode);
            }
            root.AppendChild(pointList);

            // 保存线的信息 存储两个端点的下标
            XmlElement lineList = xmlDoc.CreateElement("LineList");
            for (int i = 0; i < this.lineList.Count; i++)
            {
                CRLine line = this.lineList[i];
                line.tempIdx = i + 1;
                string nodeName = "L_" + line.tempIdx;
                XmlElement lNode = xmlDoc.CreateElement(nodeName);
                // Endpoints are expected to be in pointList, where their tempIdx was just set by
                // the loop above.
                lNode.SetAttribute("p1", line.p1.tempIdx.ToString());
                lNode.SetAttribute("p2", line.p2.tempIdx.ToString());
                // 类型
                if (line.wallType > 0)
                {
                    lNode.SetAttribute("wtype", line.wallType.ToString());
                }

                // 花式
                if (!String.IsNullOrEmpty(line.decoStyle))
                {
                    lNode.SetAttribute("deco", line.decoStyle);
                }
                if (!String.IsNullOrEmpty(line.decoStyle2))
                {
                    lNode.SetAttribute("deco2", line.decoStyle2);
                }
                lineList.AppendChild(lNode);
            }
            root.AppendChild(lineList);

            // 保存区域 存储要填充的点下标
            XmlElement regionList = xmlDoc.CreateElement("RegionList");
            for (int i = 0; i < this.regionList.Count; i++)
            {
                // 循环出所有要填充区域 和 与区域有关的 点
                CRRegion region = this.regionList[i];
                region.tempIdx = i + 1;
                string nodeName = "R_" + region.tempIdx;
                XmlElement rNode = xmlDoc.CreateElement(nodeName);
                // 获取区域需要的所有点 保存到string 存储格式 点1index, 点2index
                string points = string.Empty;
                // Builds a list such as "1, 2, 5". The loader splits it on commas, and int.Parse
                // accepts the surrounding spaces.
                for (int j = 0; j < region.withPoints.Count; j++)
                {
                    points += region.withPoints[j].tempIdx;
                    if (j < region.withPoints.Count - 1)
                    {
                        points += ", ";
                    }
                }
                rNode.SetAttribute("plist", points);

                // Non-decorate regions store hall class, hall height and optional top and floor
                // styles. Decorate regions store region type, raised height and an optional
                // material child.
                if (!isDecorate)
                {
                    rNode.SetAttribute("c", region.hallClass.ToString());
                    rNode.SetAttribute("h", region.hallHeight.ToString());
					
					if (!String.IsNullOrEmpty(region.decoStyleTop))
					{
						rNode.SetAttribute("decotop",  region.decoStyleTop);
					}
					
                    if (!String.IsNullOrEmpty(region.floorStyle))
                    {
                        rNode.SetAttribute("decofloor", region.floorStyle);
                    }

                }
                else
                {
                    rNode.SetAttribute("rt", region.regionType.ToString());
                    rNode.SetAttribute("rh", region.raisedHeight.ToString());

                    // The material is written only when it has a material or a texture.
                    CRMaterial cR_Material = region.material;
                    if (cR_Material.hasMaterial() || cR_Material.texture.hasTexture())
                    {
                        cR_Material.SaveToXml(xmlDoc, rNode);
                    }
                }

                regionList.AppendChild(rNode);
            }
            root.AppendChild(regionList);

            Debug.Log(">>> close region num: " + this.regionList.Count + "  pc: " + this.pointList.Count + "  lc: " + this.lineList.Count);
            return true;
        }
        
        /// <summary>
        /// Clears all data first, then reads the children of rootList in document order. Point
        /// indexes resolve against the points loaded so far, so PointList must come before LineList
        /// and RegionList. A malformed number makes Parse throw; otherwise the method returns true.
        /// </summary>
        protected bool LoadDataFromXml(XmlElement rootList)
        {
            this.ClearData();
            foreach (XmlElement rootNode in rootList)
            {
                // point data
                if (rootNode.Name == "PointList")
                {
                    // 加载点数据
                    foreach (XmlElement cNode in rootNode)
                    {
                        if (cNode.Name.IndexOf("P_") == 0)
                        {
                            // The number in the element name is only checked to be positive. A
                            // point's place in pointList comes from element order, not from this
                            // number.
                            int index = int.Parse(cNode.Name.Substring(2));
                            if (index > 0)
                            {
                                float x = float.Parse(cNode.GetAttribute("x"));
                                float y = float.Parse(cNode.GetAttribute("y"));
                                // No name is passed, so loaded points get fresh automatic names.
                                this.AddPointData(x, y);
                            }
                        }
                    }
                }
                else if (rootNode.Name == "LineList")
                {
                    //加载边线信息
                    foreach (XmlElement cNode in rootNode)
                    {
                        if (cNode.Name.IndexOf("L_") == 0)
                        {
                            int index = int.Parse(cNode.Name.Substring(2));
                            if (index > 0)
                            {
                                int p1Idx = int.Parse(cNode.GetAttribute("p1"));
                                int p2Idx = int.Parse(cNode.GetAttribute("p2"));

                                // Lines with an endpoint index outside the loaded points are
                                // dropped silently.
                                if (p1Idx > 0 && p1Idx <= this.pointList.Count && p2Idx > 0 && p2Idx <= this.pointList.Count)
                                {
                                    // If the point pair was already loaded, AddLineData returns
                                    // that line and the attributes below overwrite it.
                                    CRLine line = this.AddLineData(this.pointList[p1Idx - 1], this.pointList[p2Idx - 1]);
                                    line.isNewLine = false;

                                    if (cNode.Attributes["wtype"] != null)
                                    {
                                        line.wallType = int.Parse(cNode.GetAttribute("wtype"));
                                    }
                                    if (cNode.Attributes["deco"] != null)
                                    {
                                        line.decoStyle = cNode.GetAttribute("deco");
                                    }
                                    if (cNode.Attributes["deco2"] != null)
                                    {
                                        line.decoStyle2 = cNode.GetAttribute("deco2");
                                    }
                                }
                            }
                        }
                    }
                }


                else if (rootNode.Name == "RegionList")
                {
                    // 加载区域信息
                    char[] cArray = new char[1] { ',' };

                    foreach (XmlElement cNode in rootNode)
                    {
                        if (cNode.Name.IndexOf("R_") == 0)
                        {
                            int index = int.Parse(cNode.Name.Substring(2));
                            if (index > 0)
                            {
                                string pointStr = cNode.GetAttribute("plist");
                                string[] pList = pointStr.Split(cArray);

                                CRRegion region = new CRRegion(isDecorate);
                                for (int i = 0; i < pList.Length; i++)
                                {
                                    int pIdx = int.Parse(pList[i]);
                                    // Out-of-range point indexes are skipped, so the region may
                                    // end up with fewer points than were saved.
                                    if (pIdx > 0 && pIdx <= this.pointList.Count)
                                    {
                                        region.AddPoint(this.pointList[pIdx - 1]);
                                    }
                                }

                                if (!isDecorate)
                                {
									
									// c and h are required here: GetAttribute returns an empty
									// string for a missing attribute, and Parse then throws.
									region.hallClass = int.Parse(cNode.GetAttribute("c"));
                                    region.hallHeight = float.Parse(cNode.GetAttribute("h"));
									
                                    if (cNode.Attributes["decotop"] != null)
                                    {
                                        region.decoStyleTop = cNode.GetAttribute("decotop");
                                    }

                                    if (cNode.Attributes["decofloor"] != null)
                                    {
                                        region.floorStyle = cNode.GetAttribute("decofloor");
                                    }
                                }
                                else
                                {
                                    if (cNode.Attributes["rt"] != null)
                                    {
                                        region.regionType = int.Parse(cNode.GetAttribute("rt"));
                                    }
                                    // rt is optional but rh is required, for the same reason.
                                    region.raisedHeight = float.Parse(cNode.GetAttribute("rh"));

                                    foreach (XmlElement c2Node in cNode)
                                    {
                                        if (c2Node.Name == "Mat")
                                        {
                                            region.material.LoadFromXml(c2Node);
                                        }
                                    }
                                }

                                // Regions with too few points are discarded. AddRegionData places
                                // the rest in the containment tree, so load order affects which
                                // region is found first as a container.
                                if (region.withPoints.Count >= CRUtility.MinPointNumOfRegion)
                                {
                                    this.AddRegionData(region);
                                }
                            }
                        }
                    }
                }
            }

            Debug.Log("<<< close region num: " + this.regionList.Count + "  pc: " + this.pointList.Count + "  lc: " + this.lineList.Count);
            return true;
        }

        #endregion
    }
}
