/*
 * Turns the floor plan in CloseRegionManager.Instance.hallLayout into scene objects: wall bodies
 * with door openings, decorated wall faces, pillars, doors, ceilings and floors. Later calls
 * rebuild single faces or show and hide them. HotelGeneraterManage is a lazily created singleton.
 * OpenGenraterState must run first on the wall root so that a cleared HallModelManage exists,
 * because the builders register their ModelDataManage components only when it is set.
 * GenerateHotel runs walls and pillars, then doors, ceilings and floors; the wall pass lowers each
 * door's tempNum for every edge it cuts, and the door pass reads what is left to decide which
 * doors open. Layout values are scaled by UNIT_TIMES into world units, and regions with hallClass
 * 1 go on layer 8, all others on layer 9.
 */
using DG.Tweening;
using FenvoVan;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Video;

/// <summary>
/// A plain class rather than a component; every Unity component it needs is found or added on scene
/// objects at runtime.
/// </summary>
public class HotelGeneraterManage
{
    /// <summary>
    /// Created on the first read of instance and kept for the rest of the run; nothing resets it,
    /// so m_hallModelManage and doorHeight carry over from one generation to the next.
    /// </summary>
    private static HotelGeneraterManage _instance;

    /// <summary>
    /// Set only by OpenGenraterState. While it is null, the door, wall and panel setup methods skip
    /// registering their ModelDataManage components, and OpenCloseHideWall does nothing.
    /// </summary>
    private HallModelManage m_hallModelManage;//模型管理

    /// <summary>
    /// Thickness in world units, used for wall bodies, invisible wall colliders and the depth of
    /// wall, floor and ceiling faces; the update methods read it again so rebuilt faces match the
    /// generated ones.
    /// </summary>
    public float WALL_CHICKNESS = 0.2f;//墙体厚度
    /// <summary>
    /// Overwritten with each door's scaled sizeY both while cutting wall openings and while placing
    /// doors, so after a generation it holds the last door handled, not a fixed height.
    /// </summary>
    public float doorHeight = 4f;//门的高度

    /// <summary>
    /// Per-axis tolerance for IsQualCRPoint and IsQualVector2; the first compares unscaled layout
    /// points, while OffsetExistPoints applies the second to points already scaled to world units.
    /// </summary>
    private float CONSTFLOAT = 0.1f;

    /// <summary>
    /// Converts layout units to world units: a hallHeight of 3000 becomes 3, and a point at (4500,
    /// 1200) lands at world x 4.5, z 1.2.
    /// </summary>
    private const float UNIT_TIMES = 0.001f;

    public static HotelGeneraterManage instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new HotelGeneraterManage();
            }
            return _instance;
        }
    }

    public HallModelManage hallModelManage
    {
        get
        {
            return m_hallModelManage;
        }
    }

    /// <summary>
    /// 专为通过墙体与摄像头距离的隐藏墙体的模式
    /// </summary>
    /// <param name="isHall"></param>
    public void OpenCloseHideWall(bool isHall)
    {
        if (m_hallModelManage != null)
        {
            m_hallModelManage.isHideWithCamera = isHall;
        }  
    }

    /// <summary>
    /// 开启2D生成的主状态
    /// </summary>
    /// <param name="wallRoot"></param>
    /// <param name="state"></param>
    public void OpenGenraterState(Transform wallRoot, ControllFuction.ScenenState state)
    {
        // Every component is attached to the parent of wallRoot; with no parent the call does
        // nothing and any earlier HallModelManage stays in use.
        if (wallRoot.parent != null)
        {
            if (!wallRoot.parent.GetComponent<SelectModelElement>())
            {
                wallRoot.parent.gameObject.AddComponent<SelectModelElement>();
            }
            // Empties the shared selection list so nothing from an earlier layout stays selected.
            SelectModelElement.GetCurrSelectList().Clear();

            GenteraterGrid grid = wallRoot.parent.GetComponent<GenteraterGrid>();
            if (grid == null)
            {
                grid = wallRoot.parent.gameObject.AddComponent<GenteraterGrid>();
            }

            // showMain is on only in the Preview3D state; every other state turns it off.
            if (state == ControllFuction.ScenenState.Preview3D)
            {
                grid.showMain = true;
            }
            else
            {
                grid.showMain = false;
            }

            if (!wallRoot.parent.GetComponent<ControllModel>())
            {
                wallRoot.parent.gameObject.AddComponent<ControllModel>();
            }

            //模型管理类给予初始实例，后面修改角色，获取管理单元中的对象数据，也可以直接修改
            m_hallModelManage = wallRoot.parent.GetComponent<HallModelManage>();
            // An existing HallModelManage on the parent is reused, and one is added only when none
            // is there.
            if (!m_hallModelManage)
            {
                m_hallModelManage = wallRoot.parent.gameObject.AddComponent<HallModelManage>();
            }
            // ClearAll runs on both paths so the AddModelItem calls made during generation start
            // from an empty set.
            m_hallModelManage.ClearAll();
        }      
    }

    /// <summary>
    /// 生成2D户型
    /// </summary>
    public void GenerateHotel(Transform wallRoot, Transform skyRoot, Transform floorRoot, Transform pillarRoot, Transform doorRoot, Transform attritueRoot)
    {
        //墙体生成
        CreateWallAndPillar(wallRoot, attritueRoot, pillarRoot, WALL_CHICKNESS);

        //门的生成
        CreateDoor(doorRoot);

        //天花板单独处理
        CreateSkyPanle(skyRoot, attritueRoot, WALL_CHICKNESS);

        //地面生成
        CreateFloor(floorRoot, attritueRoot, WALL_CHICKNESS);
    }

    /// <summary>
    /// 生成墙体
    /// </summary>
    /// <param name="wallRoot"></param>
    /// <param name="wallThick"></param>
    private void CreateWallAndPillar(Transform wallRoot, Transform attritueRoot,Transform pillarRoot, float wallThick)
    {
        // Door things carry tempNum, which this pass lowers once for each wall edge a door is cut
        // into; CreateDoor later reads the remaining value, so this method must run before it, as
        // GenerateHotel does.
        List<CRThing> thingList = FenvoVan.CloseRegionManager.Instance.hallLayout.thingList;    
        //生成墙体线
        List<CRRegion> regionList = FenvoVan.CloseRegionManager.Instance.hallLayout.regionList;
        // Each region is walked edge by edge and then offered every pillar. An edge whose two
        // points already have a wall body under wallRoot, such as one met earlier from another
        // region, reuses that body instead of building a second one.
        foreach (CRRegion region in regionList)
        {
            // hallClass 1 decides layer 8 for everything built for this region; any other value
            // gives layer 9.
            bool isHall = false;
            if (region.hallClass == 1)//选中状态（显示）
            {
                isHall = true;
            }
            float height = region.hallHeight * UNIT_TIMES;
            // Called once per region here and again per region in CreateDoor.
            GrowHallManager.Instance.CreateHallAreaAni(region);

            //生成墙
            for (int i = 0; i < region.withPoints.Count; i++)
            {
                CRPoint startPoint = region.withPoints[i];
                // The last point pairs with the first, closing the polygon, so n points give n
                // edges.
                CRPoint endPoint = i < region.withPoints.Count - 1 ? region.withPoints[i + 1] : region.withPoints[0];
                Vector3 startPos = new Vector3(startPoint.x, 0, startPoint.y) * UNIT_TIMES;
                CRLine cRLine = startPoint.GetLine(endPoint);
                Vector2 dir = (endPoint.point - startPoint.point).normalized;
                // Cross(dir, -X).z equals dir.y, so the angle from -X is negated when the edge
                // runs toward negative y: dir (0,1) gives 90, (1,0) gives 180, (0,-1) gives -90.
                // This signed value becomes the Y rotation of the wall body, its face and any
                // invisible collider.
                Vector3 cnor = Vector3.Cross(dir, new Vector3(-1, 0, 0));
                float angle = Vector3.Angle(dir, new Vector3(-1, 0, 0));
                if (cnor.z < 0)
                {
                    angle *= -1;
                }

                int decoType = 0;
                // decoType comes from the layout for this edge pair; BaseType.Light and
                // BaseType.Inviable edges stop before any mesh is built.
                CloseRegionManager.Instance.hallLayout.GetWallDecoStyle(startPoint, endPoint, out decoType);
                bool isCreateLightWall = decoType == (int)BaseType.Light;
                bool isCreateInviableWall = decoType == (int)BaseType.Inviable;
                // Light and invisible edges get no wall mesh. Invisible ones get only a box
                // collider along the edge, one wall thick and one wall height tall, centred at half
                // height and turned by the wall angle.
                if (isCreateLightWall || isCreateInviableWall)//是否是预制好的边角，这些面还没有预制不生成
                {
                    if (isCreateInviableWall)
                    {
                        Vector3 invisblePos = new Vector3((startPoint.x + endPoint.x) * 0.5f, 0, (startPoint.y + endPoint.y) * 0.5f) * UNIT_TIMES;
                        invisblePos.y = height * 0.5f;
                        Vector3 size = new Vector3((endPoint.point - startPoint.point).magnitude * UNIT_TIMES, height, wallThick);
                        CreateCollisionBox(wallRoot.parent, invisblePos, size, "InvisibleWall").transform.localRotation = Quaternion.Euler(0, angle, 0);
                    }
                    // Leaving here also skips door collection and UpdataAllUV for this edge, so
                    // doors lying on it keep their tempNum.
                    continue;
                }

                //特殊处理，墙体上端挖门洞
                List<CRThing> doorList = new List<CRThing>();
                // Doors are matched to the edge by CRUtility.IsInRectangle with a margin of 1
                // layout unit. tempNum limits how many edges a door is cut into: at 1 it is cut
                // only into the first matching edge and drops to 0; at 2 it can be cut into two
                // edges.
                for (int doorIndex = 0; doorIndex < thingList.Count; doorIndex++)
                {
                    if (thingList[doorIndex].isDoor())
                    {
                        CRThing thing = thingList[doorIndex];
                        bool isExist = CRUtility.IsInRectangle(thing.position, startPoint.point, endPoint.point, 1f);
                        if (thing.tempNum > 0 && isExist)
                        {
                            doorList.Add(thing);
                            thing.tempNum--;
                        }
                    }
                }

                // The wall face is drawn in its own 2D frame, x along the edge and y up. The
                // outline starts as its rectangle: a 5000-long edge 3 high gives (0,0), (0,3),
                // (5,3), (5,0).
                float lineLength = (startPoint.point - endPoint.point).magnitude * UNIT_TIMES;
                List<Vector2> spiltLines = new List<Vector2>();
                Vector2 dotl = Vector2.zero;
                spiltLines.Add(dotl);
                Vector2 h1 = new Vector2(0, height);
                spiltLines.Add(h1);
                Vector2 wh = new Vector2(lineLength, height);
                spiltLines.Add(wh);
                Vector2 dotr = new Vector2(lineLength, 0);
                spiltLines.Add(dotr);

                // Stays empty in this method; openings come only from the door points appended to
                // spiltLines.
                List<List<Vector2>> holeLists = new List<List<Vector2>>();
                // Two angles at the end point followed by the start point's pair in reversed
                // order; the PolygnModel builders and SetConnectData receive this list for the
                // wall ends.
                List<float> angles = GetLinesAngle(startPoint, endPoint);
                angles.AddRange(GetLinesAngle(endPoint, startPoint, true));
                if (doorList.Count > 0)//门洞特殊处理
                {
                    List<CRThing> sortDorList = new List<CRThing>();
                    for (int doorIndex = 0; doorIndex < doorList.Count; doorIndex++)
                    {
                        sortDorList.Add(doorList[doorIndex]);
                    }
                    // Sorted farthest from the start first: the comparison returns -1 when t1 is
                    // farther, so door points are appended from the far end back toward x 0.
                    sortDorList.Sort(new Comparison<CRThing>((t1, t2) => {
                        float distance1 = Vector2.Distance(startPoint.point, t1.position);
                        float distance2 = Vector2.Distance(startPoint.point, t2.position);
                        if (distance1 > distance2)
                        {
                            return -1;
                        }
                        else if (distance1 < distance2)
                        {
                            return 1;
                        }
                        return 0;
                    }));
                    for (int doorindex = 0; doorindex < sortDorList.Count; doorindex++)
                    {
                        CRThing door = sortDorList[doorindex];
                        // doorProPos is the door centre projected on the edge in layout units; a
                        // door 1500 along the edge with sizeX 900 gives left 1.05 and right 1.95
                        // after scaling.
                        float doorProPos = Vector2.Dot(door.position - startPoint.point, dir);
                        Vector2 right = new Vector2(doorProPos + door.sizeX * 0.5f, 0) * UNIT_TIMES;
                        Vector2 left = new Vector2(doorProPos - door.sizeX * 0.5f, 0) * UNIT_TIMES;
                        doorHeight = door.sizeY * UNIT_TIMES;
                        Vector2 rUp = new Vector2(right.x, right.y +doorHeight);
                        Vector2 lUp = new Vector2(left.x, left.y + doorHeight);
                        // Each door adds right, right-top, left-top, left. With the far-first sort
                        // the bottom points keep running from x = length back to 0, so each door
                        // becomes a notch in one outline. A door with sizeY 0 adds only its two
                        // bottom points.
                        spiltLines.Add(right);
                        if (doorHeight > 0)
                        {
                            spiltLines.Add(rUp);
                            spiltLines.Add(lUp);
                        }
                        spiltLines.Add(left);
                    }

                    ModelDataManage data = null;
                    // If a wall body for these two points already exists under wallRoot, no second
                    // body is built: only this side's face is added and the existing model is
                    // flagged isDoubleSide.
                    if (IsCreateWallWithLine(wallRoot, startPoint, endPoint, out data))
                    {
                        if (data != null)
                        {
                            // Wall centre is start plus half the length along dir, raised to half
                            // height; with start (1,0), dir (1,0) and length 5 the centre is (3.5,
                            // h/2, 0).
                            Vector2 midPos = new Vector2(startPos.x, startPos.z) + dir * lineLength * 0.5f;
                            Vector3 pos = new Vector3(midPos.x, height * 0.5f, midPos.y);
                            GameObject go = CreateStyleWallPlane(cRLine, startPoint, region,angles, lineLength, height, wallThick, spiltLines, holeLists);
                            SetStyleData(go.transform, attritueRoot, pos, height, dir, angle, isHall, startPoint, endPoint, region, angles);
                            data.isDoubleSide = true;
                        }
                    }
                    else
                    {
                        // First visit of this edge: the body mesh goes under wallRoot through
                        // SetWallData and the decorated face under attritueRoot through
                        // SetStyleData, both at the same centre and angle.
                        GameObject go = PolygnModel.instance.CreateDoorCuble(spiltLines, holeLists, angles, wallThick, "wallEdge");
                        Vector2 midPos = new Vector2(startPos.x, startPos.z) + dir * lineLength * 0.5f;
                        Vector3 pos = new Vector3(midPos.x, height * 0.5f, midPos.y);
                        SetWallData(go, wallRoot, pos, dir, angle, isHall, startPoint, endPoint);
                        GameObject planeObj = CreateStyleWallPlane(cRLine, startPoint, region,angles, lineLength, height, wallThick, spiltLines, holeLists);
                        SetStyleData(planeObj.transform, attritueRoot, pos, height, dir, angle, isHall, startPoint, endPoint, region, angles);
                    }                   
                }
                else
                {
                    // No doors on this edge: the same two paths run, with spiltLines still only
                    // the rectangle.
                    ModelDataManage data = null;
                    if (IsCreateWallWithLine(wallRoot, startPoint, endPoint, out data))
                    {
                        if (data != null)
                        {
                            Vector2 midPos = new Vector2(startPos.x, startPos.z) + dir * lineLength * 0.5f;
                            Vector3 pos = new Vector3(midPos.x, height * 0.5f, midPos.y);
                            GameObject go = CreateStyleWallPlane(cRLine, startPoint, region,angles, lineLength, height, wallThick, spiltLines, holeLists);
                            SetStyleData(go.transform, attritueRoot, pos, height, dir, angle, isHall, startPoint, endPoint, region, angles);
                            data.isDoubleSide = true;
                        }
                    }
                    else
                    {
                        GameObject go = PolygnModel.instance.CreateDoorCuble(spiltLines, holeLists, angles, wallThick, "wallEdge");
                        Vector2 midPos = new Vector2(startPos.x, startPos.z) + dir * lineLength * 0.5f;
                        Vector3 pos = new Vector3(midPos.x, height * 0.5f, midPos.y);
                        SetWallData(go, wallRoot, pos, dir, angle, isHall, startPoint, endPoint);
                        GameObject planeObj = CreateStyleWallPlane(cRLine, startPoint, region, angles, lineLength, height, wallThick, spiltLines, holeLists);
                        SetStyleData(planeObj.transform, attritueRoot, pos, height, dir, angle, isHall, startPoint, endPoint, region, angles);
                    }                 
                }
                // Recomputes tiling for every edge of the region that has a face under
                // Hall3D.attritueRoot; it runs once per generated edge, so the faces built earlier
                // are refreshed again each time.
                UpdataAllUV(region);
            }
            //立柱生成
            for (int i = 0; i < thingList.Count; i++)
            {
                CRThing thing = thingList[i];
                if (thing == null)
                {
                    continue;
                }
                if (thingList[i].type == CRThingType.Pillar)
                {
                    CreatePillar(pillarRoot, region, thing);
                }
            }
        }     
    }

    /// <summary>
    /// 创建立柱
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="r1"></param>
    /// <param name="thing"></param>
    /// <returns></returns>
    public ModelDataManage CreatePillar(Transform parent, CRRegion r1, CRThing thing)
    {
        bool isHall = false;
        if (r1.hallClass == 1)//选中状态（显示）
        {
            isHall = true;
        }
        float height = r1.hallHeight * UNIT_TIMES;
        // GetRegionIncludePoint names the region that owns the pillar; for every other region this
        // method returns null without building anything.
        CRRegion currentRegion = CloseRegionManager.Instance.hallLayout.GetRegionIncludePoint(thing.position);
        if (currentRegion == r1)//保证该区域的立柱生成不重叠
        {
            // Pillars are square: sizeX sets both sides and sizeY is not read.
            float xLength = thing.sizeX * UNIT_TIMES;
            float yWidth = xLength;
            Material baseMaterial = TextureManager.LoadDefaultMaterial();
            GameObject go = PolygnModel.instance.CreatePillarCuble(xLength, height, yWidth, baseMaterial);
            go.transform.SetParent(parent);
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            // Raised by half the height, as walls and invisible colliders are; layout x and y map
            // to world x and z.
            go.transform.localPosition = new Vector3(thing.position.x * UNIT_TIMES, height * 0.5f, thing.position.y * UNIT_TIMES);

            ModelDataManage data = go.AddComponent<ModelDataManage>();
            data.Length = xLength;
            data.Width = yWidth;
            data.Height = height;
            data.divideType = DivideAreaType.Pillar;
            data.cRThing = thing;
            data.crRegion = r1;
            // The pillar decoration's base material is initialised once and shared by every child
            // face, each of which becomes a ModelElement registered with the data.
            CRDecorate deco = thing.GetDecorate();
            deco.baseMaterial.InitMaterial();
            for (int i = 0; i < data.transform.childCount; i++)
            {
                Transform ch = data.transform.GetChild(i);
                ModelElement area = ch.gameObject.AddComponent<ModelElement>();
                area.decoMaterial = deco.baseMaterial;
                data.AddChildArea(area);
            }
            PolygnModel.instance.SetPillarUV(go);

            if (isHall)
            {
                SetAllChildrenLayout(go.transform, 8);
            }
            else
            {
                SetAllChildrenLayout(go.transform, 9);
            }
            return data;
        }
        return null;
    }

    /// <summary>
    /// 生成分区装饰面
    /// </summary>
    /// <param name="decAreas"></param>
    /// <param name="angleList"></param>
    /// <param name="length"></param>
    /// <param name="height"></param>
    /// <param name="width"></param>
    /// <param name="modelType"></param>
    /// <returns></returns>
    private GameObject DivideAreaPlane(List<CRRegion> decAreas, List<float> angleList, float length, float height, float width,  int modelType = 0)
    {
        string name = string.Empty;
        // modelType 0, 1 and 2 name the container for wall, ceiling and floor; any other value
        // leaves the name empty. ComputeDecoratePlane passes this name on to the PolygnModel
        // builders.
        if (modelType == 0)
        {
            name = "styleWall";
        }
        else if (modelType == 1)
        {
            name = "styleSky";
        }
        else if (modelType == 2)
        {
            name = "styleFloor";
        }
      
        // The returned object is only a container: each decoration region adds one child through
        // ComputeDecoratePlane, and an empty list returns it without children.
        GameObject plane = new GameObject(name);
        if (decAreas.Count > 0)
        {
            // All regions share the 0..length span and one hole list, which ComputeDecoratePlane
            // clears before filling.
            Vector2 minMaxX = new Vector2(0, length);
            List<List<Vector2>> holeLists = new List<List<Vector2>>();
            for (int i = 0; i < decAreas.Count; i++)
            {
                CRRegion region = decAreas[i];
                ComputeDecoratePlane(plane,region, minMaxX, holeLists, angleList, length, height, width, modelType);
            }
        }
        return plane;
    }

    private GameObject ComputeDecoratePlane(GameObject decObj, CRRegion r1, Vector2 minMaxX, List<List<Vector2>> holeLists, List<float> angleList, float length, float height, float width,int modelType = 0)
    {
        // Outline of the decoration region in world units; its holes are its insideRegions after
        // merging.
        List<Vector2> areaPolygns = GetAreaPoints(r1);
        GameObject planeObj = null;

        bool isCube = false;
        // A raised height under 0.01 world units (10 layout units) counts as flat and builds a
        // flat panel; anything else builds an extruded cube raised by that height.
        float raisedHeight = r1.raisedHeight * UNIT_TIMES ;
        Material material = TextureManager.LoadDefaultMaterial();
        holeLists.Clear();
        holeLists.AddRange(MergeIntersetArea(r1, minMaxX, modelType));

        // Wall faces mirror x around the wall length, x becoming length minus x (with length 5, x
        // 1 becomes 4), and each hole is reversed because mirroring flips its winding.
        if (modelType == 0)
        {
            for (int i = 0; i < holeLists.Count; i++)
            {
                for (int j = 0; j < holeLists[i].Count; j++)
                {
                    holeLists[i][j] = new Vector2(-(holeLists[i][j].x - minMaxX.y), holeLists[i][j].y);
                }
                holeLists[i].Reverse();
            }
        }

        if (Mathf.Abs(raisedHeight) < 0.01f)
        {
            planeObj = PolygnModel.instance.CreateAttributePanle(minMaxX, areaPolygns, holeLists, angleList,  width, decObj.name, modelType);
        }
        else
        {
            isCube = true;
            planeObj = PolygnModel.instance.CreateExtrudeHoleCube(minMaxX, areaPolygns, holeLists, angleList, width, raisedHeight, material, decObj.name + "Cube", modelType);
        }
        planeObj.transform.SetParent(decObj.transform);

        List<Vector2> areaPoints = new List<Vector2>(areaPolygns);

        Vector2 minPos = Vector2.zero;
        Vector2 maxPos = Vector2.zero;
        float sX = 0;
        float sY = 0;
        Vector3 sPos = Vector2.zero;
        if (modelType == 0)
        {
            // backWidth and frontWidth are the extra lengths the end angles add at the two wall
            // ends, items 0 and 1 of GetLengthChangeByAngle's result.
            List<float> widths = PolygnModel.instance.GetLengthChangeByAngle(angleList,  width);
            float backWidth = widths[0];
            float frontWidth = widths[1];

            // The outline is mirrored and reversed the same way as the holes; vertices then lying
            // on x 0 are shifted by backWidth and those on x length by frontWidth.
            List<Vector2> tempdecpoint = new List<Vector2>();
            for (int i = 0; i < areaPoints.Count; i++)
            {
                tempdecpoint.Add(new Vector2(-(areaPoints[i].x - minMaxX.y), areaPoints[i].y));
            }
            areaPoints.Clear();
            areaPoints.AddRange(tempdecpoint);
            areaPoints.Reverse();
            for (int i = 0; i < areaPoints.Count; i++)
            {
                if (ModelUtility.IsQual(areaPoints[i].x, minMaxX.x))
                {
                    areaPoints[i] = new Vector2(areaPoints[i].x + backWidth, areaPoints[i].y);
                }
                if (ModelUtility.IsQual(areaPoints[i].x, minMaxX.y))
                {
                    areaPoints[i] = new Vector2(areaPoints[i].x + frontWidth, areaPoints[i].y);
                }
            }

            minPos = ModelUtility.GetMinPos(areaPoints);
            maxPos = ModelUtility.GetMaxPos(areaPoints);

            // Local position is the box centre minus half the full extended size. Example: box x
            // 1..3, length 5, both widths 0.1 gives sX 2 - 2.6 = -0.6; box y 0..3 with height 3
            // gives sY 0.
            float minMaxDistanceX = Mathf.Abs(maxPos.x - minPos.x);
            sX = minMaxDistanceX * 0.5f + minPos.x - (length + backWidth + frontWidth) * 0.5f;
            float minMaxDistanceY = Mathf.Abs(maxPos.y - minPos.y);
            sY = minMaxDistanceY * 0.5f + minPos.y - height * 0.5f;

            sPos = new Vector3(sX, sY, 0);

            // Bounds stored on the element are shifted back by backWidth.
            minPos = new Vector2(minPos.x - backWidth, minPos.y);
            maxPos = new Vector2(maxPos.x - backWidth, maxPos.y);
        }
        else
        {
            // Floors and ceilings have no end widths; height carries the region depth here, and
            // the offset lies in the XZ plane.
            minPos = ModelUtility.GetMinPos(areaPoints);
            maxPos = ModelUtility.GetMaxPos(areaPoints);
            float minMaxDistanceX = Mathf.Abs(maxPos.x - minPos.x);
            sX = minMaxDistanceX * 0.5f + minPos.x - length * 0.5f;
            float minMaxDistanceY = Mathf.Abs(maxPos.y - minPos.y);
            sY = minMaxDistanceY * 0.5f + minPos.y - (height) * 0.5f;
            sPos = new Vector3(sX, 0, sY);
        }
       
        // Extruded wall faces are pushed along their forward axis by half of thickness plus raise:
        // 0.2 and 0.05 give 0.125. Ceiling and floor cubes and flat panels keep sPos.
        if (!isCube)
        {
            planeObj.transform.localPosition = sPos;
        }
        else
        {
            if (modelType == 0)
            {
                planeObj.transform.localPosition = sPos + planeObj.transform.forward * (width + raisedHeight) * 0.5f;
            }
            else if (modelType == 1)
            {
                planeObj.transform.localPosition = sPos;
            }
            else if (modelType == 2)
            {
                planeObj.transform.localPosition = sPos;
            }
        }
        // The element keeps the region, its material and its bounds; it is active only while
        // regionType is 0.
        ModelElement element = planeObj.gameObject.AddComponent<ModelElement>();
        bool b = r1.regionType == 0 ? true : false;
        element.decoMaterial = r1.material;
        element.cRRegion = r1;
        element.MinPos = minPos;
        element.MaxPos = maxPos;
        element.gameObject.SetActive(b);
        return element.gameObject;
    }

    /// <summary>
    /// 连接区域对象合并时，获取相交区域顶点算法
    /// </summary>
    /// <param name="r1"></param>
    /// <returns></returns>
    public List<Vector2> GetAreaPoints(CRRegion r1)
    {
        // Copies the region's points scaled to world units, in withPoints order.
        List<Vector2> areaPolygns = new List<Vector2>();
        for (int i = 0; i < r1.withPoints.Count; i++)
        {
            Vector2 v2 = r1.withPoints[i].point * UNIT_TIMES;
            areaPolygns.Add(v2);
        }
        return areaPolygns;
    }

    /// <summary>
    /// 连接区域对象合并
    /// </summary>
    /// <param name="r1"></param>
    /// <param name="minMaxX"></param>
    /// <param name="modeType"></param>
    /// <returns></returns>
    private List<List<Vector2>> MergeIntersetArea(CRRegion r1, Vector2 minMaxX, int modeType)
    {
        // Starts with one polygon per inside region.
        List<List<Vector2>> areaList = new List<List<Vector2>>();
        for (int i = 0; i < r1.insideRegions.Count; i++)
        {
            List<Vector2> v2 = GetAreaPoints(r1.insideRegions[i]);
            areaList.Add(v2);
        }
        // While any two polygons share more than one point, the first such pair is merged: the
        // result is appended and both originals removed.
        while (ExistInterset(areaList))
        {
            int eraseIndex = 0;
            int eraseOtherIndex = 0;
            bool isMerge = false;
            for (int i = 0; i < areaList.Count; i++)
            {
                List<Vector2> p1 = areaList[i];
                isMerge = false;
                for (int j = i + 1; j < areaList.Count; j++)
                {
                    List<Vector2> p2 = areaList[j];
                    List<Vector2> interPoints = MathUtility.PolygonOnLineNum(p1, p2);
                    if (interPoints.Count > 1)
                    {
                        List<Vector2> v2 = MathUtility.MergePolygn(p1, p2);
                        eraseIndex = i;
                        eraseOtherIndex = j;
                        areaList.Add(v2);
                        isMerge = true;
                        break;
                    }
                }
                if (isMerge)
                {
                    break;
                }
            }
            if (isMerge)
            {
                // j is always above i, so removing j first keeps i pointing at the right polygon.
                areaList.RemoveAt(eraseOtherIndex);
                areaList.RemoveAt(eraseIndex);
            }
        }

        //stitch
        for (int i = 0; i < areaList.Count; i++)
        {
            List<Vector2> p1 = areaList[i];
            for (int j = i + 1; j < areaList.Count; j++)
            {
                List<Vector2> p2 = areaList[j];
                List<Vector2> interPoints = MathUtility.PolygonOnLineNum(p1, p2);
                // Polygons touching at a single point get that vertex of the later one nudged 0.01
                // along x, so the two holes stop sharing a vertex.
                if (interPoints.Count == 1)
                {
                    OffsetExistPoints(areaList[j], interPoints[0]);
                }
            }
        }
        return areaList;
    }

    /// <summary>
    /// 两片区域合并时如果出现两个相邻的区域没有独立的顶点，使得顶点不存在时，做顶点修正
    /// </summary>
    /// <param name="points"></param>
    /// <param name="p"></param>
    private void OffsetExistPoints(List<Vector2> points, Vector2 p)
    {
        // Every vertex within CONSTFLOAT of p on both axes moves 0.01 in +x; the list is changed
        // in place.
        for (int i = 0; i < points.Count; i++)
        {
            Vector2 temp = points[i];
            if (IsQualVector2(temp, p))
            {
                points[i] = points[i] + new Vector2(0.01f, 0);
            }
        }
    }

    /// <summary>
    /// 在相交区域中判断是否还与其他几区域相交
    /// </summary>
    /// <param name="areaList"></param>
    /// <returns></returns>
    private bool ExistInterset(List<List<Vector2>> areaList)
    {
        // True as soon as one pair reports more than one shared point; contact at a single point
        // does not count.
        for (int i = 0; i < areaList.Count; i++)
        {
            List<Vector2> p1 = areaList[i];
            for (int j = i + 1; j < areaList.Count; j++)
            {
                List<Vector2> p2 = areaList[j];
                List<Vector2> interPoints = MathUtility.PolygonOnLineNum(p1, p2);
                if (interPoints.Count > 1)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 重新计算uv
    /// </summary>
    /// <param name="wallRoot"></param>
    /// <param name="r1"></param>
    private void AdjustAreaUV(Transform wallRoot, CRRegion r1)
    {
        //生成墙
        for (int i = 0; i < r1.withPoints.Count; i++)
        {
            // For each edge of r1, looks up the model under wallRoot with the same two points and
            // resets its tiling; edges with no model are skipped.
            CRPoint startPoint = r1.withPoints[i];
            CRPoint endPoint = i < r1.withPoints.Count - 1 ? r1.withPoints[i + 1] : r1.withPoints[0];
        
            ModelDataManage data = null;
            if (IsCreateWallWithLine(wallRoot, startPoint, endPoint, out data))
            {
                if (data != null)
                {
                    data.SetMaterialTiling();
                }
            }
        }
    }

    /// <summary>
    /// 根据墙体计算面的角度
    /// </summary>
    /// <param name="p0"></param>
    /// <param name="p1"></param>
    /// <param name="isreserve"></param>
    /// <returns></returns>
    public List<float> GetLinesAngle(CRPoint p0, CRPoint p1, bool isreserve = false)
    {
        // Measures at p1 the signed angle from the direction back to p0 to each other line leaving
        // p1, keeping the smallest and largest. Positive angles are compared directly, negative
        // ones as 360 plus the angle, and results above 180 are brought back by subtracting 360.
        List<float> result = new List<float>();
        float angleMin = float.MaxValue;
        float angleMax = float.MinValue;
        // A point with one line gives [0, 0]; a point with no lines falls through and returns an
        // empty list.
        if (p1.withLines.Count == 1)//点只连接一面墙时，角度为0
        {
            result.Add(0);
            result.Add(0);
            return result;
        }
        for (int i = 0; i < p1.withLines.Count; i++)
        {

            CRLine line = p1.withLines[i];
            // The p0-p1 line itself is skipped whichever way round its ends are stored.
            if ((IsQualCRPoint(line.p1,p0) && IsQualCRPoint(line.p2, p1)) ||
                (IsQualCRPoint(line.p1, p1) && IsQualCRPoint(line.p2, p0)))
            {
                continue;
            }

            Vector2 dir0 = (p0.point - p1.point).normalized;
            Vector2 dir1 = Vector2.zero;
            if (IsQualCRPoint(line.p1,p1))
            {
                dir1 = (line.p2.point - line.p1.point).normalized;
            }
            else if(IsQualCRPoint(line.p2, p1))
            {
                dir1 = (line.p1.point - line.p2.point).normalized;
            }
            // Example: p0 (0,0), p1 (1000,0), other line to (1000,1000). dir0 (-1,0), dir1 (0,1),
            // cross z -1, angle -90, stored as 270 for both min and max and then mapped to -90,
            // giving [-90, -90].
            float normal = Vector3.Cross(dir0, dir1).z;
            float angle = Vector2.Angle(dir0, dir1) * Mathf.Sign(normal);
            if (angle > 0)
            {
                if (angle < angleMin)
                {
                    angleMin = angle;
                }
                if (angle > angleMax)
                {
                    angleMax = angle;
                }
            }
            if (angle < 0)
            {
                float angletemp = 360 + angle;
                float tempAngByMin = angleMin > 0 ? angleMin : 360 + angleMin;
                float tempAngByMax = angleMax > 0 ? angleMax : 360 + angleMax;
                if (angletemp < tempAngByMin)
                {
                    angleMin = angletemp;
                }
                if (angletemp > tempAngByMax)
                {
                    angleMax = angletemp;
                }
            }
        }

        if(angleMin > 180)
        {
            angleMin -= 360;
        }
        if(angleMax > 180)
        {
            angleMax -= 360;
        }
        if (p1.withLines.Count > 1)
        {
            // isreserve swaps the pair, so the caller's start-point angles come out as max then
            // min.
            if (!isreserve)
            {
                result.Add(angleMin);
                result.Add(angleMax);
            }
            else
            {
                result.Add(angleMax);
                result.Add(angleMin);
            }
        }
        return result;
    }

    private bool IsQualCRPoint(CRPoint p0, CRPoint p1)
    {
        // Equal when both coordinates differ by less than CONSTFLOAT (0.1) in unscaled layout
        // units.
        if (Mathf.Abs(p0.point.x - p1.point.x) < CONSTFLOAT)
        {
            if (Mathf.Abs(p0.point.y - p1.point.y) < CONSTFLOAT)
            {
                return true;
            }
        }
        return false;
    }

    private bool IsQualVector2(Vector2 p0, Vector2 p1)
    {
        if (Mathf.Abs(p0.x - p1.x) < CONSTFLOAT && Mathf.Abs(p0.y - p1.y) < CONSTFLOAT)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 生成门
    /// </summary>
    private void CreateDoor(Transform doorRoot)
    {
        // Runs after the wall pass, which has already lowered tempNum for each door it cut.
        List<CRThing> thingList = CloseRegionManager.Instance.hallLayout.thingList;
        List<CRRegion> regionList = CloseRegionManager.Instance.hallLayout.regionList;
        foreach (CRRegion region in regionList)
        {
            bool isHall = false;
            if (region.hallClass == 1)//选中状态（显示）
            {
                isHall = true;
            }

            GrowHallManager.Instance.CreateHallAreaAni(region);

            // 处理边上挖门的情况
            for (int i = 0; i < region.withPoints.Count; i++)
            {
                CRPoint startPoint = region.withPoints[i];
                CRPoint endPoint = i < region.withPoints.Count - 1 ? region.withPoints[i + 1] : region.withPoints[0];
                Vector2 dir = (endPoint.point - startPoint.point).normalized;

                Vector3 cnor = Vector3.Cross(dir, new Vector3(-1, 0, 0));
                float angle = Vector3.Angle(dir, new Vector3(-1, 0, 0));
                if (cnor.z < 0)
                {
                    angle *= -1;
                }
                for (int doorIndex = 0; doorIndex < thingList.Count; doorIndex++)
                {
                    CRThing thing = thingList[doorIndex];
                    // A door is placed on each edge it lies on while tempNum is 0 or more. At 0 it
                    // is placed open and set to -1, so no later edge places it again; above 0 it
                    // is placed closed each time. A door with tempNum 1 cut once opens; one never
                    // cut stays closed.
                    if (thing != null && thing.isDoor() && CRUtility.IsInRectangle(thing.position, startPoint.point, endPoint.point, 1f) && thing.tempNum >= 0)
                    {
                        // ldir is perpendicular to the edge and becomes the door's stored
                        // orientation; the door's rotation comes from its own rotateAngle.
                        Vector2 ldir = CRUtility.GetVerticalLine(Vector2.zero, dir, false);
                        if (thing.tempNum == 0)
                        {
                            SetDoorData(doorRoot, thing, ldir, angle, true, isHall);
                            thing.tempNum--;
                        }
                        else
                        {
                            SetDoorData(doorRoot, thing, ldir, angle, false, isHall);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 获取门的高度，是根据该门所在区域去定义的
    /// </summary>
    /// <param name="thing"></param>
    /// <returns></returns>
    public  float GetDoorMaxHeight(CRThing thing)
    {
        // A null thing gives 0.
        if (thing == null)
        {
            return 0f;
        }
        // Takes the lowest hallHeight among regions with an edge at the door, less 400 layout
        // units: regions of 3000 and 2800 give 2400. If no edge matches, the result stays near
        // float.MaxValue.
        float maxHeight = float.MaxValue;
        List<CRRegion> regionList = CloseRegionManager.Instance.hallLayout.regionList;
        foreach (CRRegion region in regionList)
        {
            float regionHeight = region.hallHeight;
            for (int i = 0; i < region.withPoints.Count; i++)
            {
                CRPoint startPoint = region.withPoints[i];
                CRPoint endPoint = i < region.withPoints.Count - 1 ? region.withPoints[i + 1] : region.withPoints[0];
                if(CRUtility.IsInRectangle(thing.position, startPoint.point, endPoint.point, 1f) && maxHeight > regionHeight)
                {
                    maxHeight = regionHeight;
                }
            }
        }
        return maxHeight - 400f;
    }

    /// <summary>
    /// 开门的数据
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="thing"></param>
    /// <param name="dir"></param>
    /// <param name="angle"></param>
    /// <param name="isOpen"></param>
    /// <param name="isHall"></param>
    private void SetDoorData(Transform parent, CRThing thing, Vector2 dir, float angle, bool isOpen, bool isHall)
    {
        doorHeight = thing.sizeY * UNIT_TIMES;
        float lineLength = thing.sizeX * UNIT_TIMES;

        // Both door types reuse thing3d's object or instantiate a prefab from Resources, reuse or
        // add its ModelDataManage, fit the mesh to the door size, place and turn it, then open or
        // close the leaves. Other thing types do nothing here.
        if (thing.type == CRThingType.DoubleDoor)
        {
            GameObject go = null;
            if(thing.thing3d != null)
            {
                go = thing.thing3d.gameObject;
            }
            else
            {
                go = GameObject.Instantiate(Resources.Load<GameObject>("TestPrefabs/2door02"));          
            }
           
            ModelDataManage data = go.GetComponent<ModelDataManage>();
            if (data == null)
            {
                data = (go.AddComponent<ModelDataManage>());
                data.divideType = DivideAreaType.Door;
            }
            if (m_hallModelManage != null)
            {
                m_hallModelManage.AddModelItem(data);
            }
            data.cRThing = thing;
            data.orientation = new Vector3(dir.x, 0, dir.y);
            data.Length = thing.sizeX * UNIT_TIMES;
            data.Height = thing.sizeY * UNIT_TIMES;
            // The world position is moved to the parent before SetParent and is then replaced by
            // localPosition, so only the local value remains.
            go.transform.position = parent.transform.position;
            go.transform.SetParent(parent);
            Vector3 meshSize = ModelUtility.GetMeshSize(go);
            float sacleDirY = Mathf.Sign(thing.scale.y);
            // Scale fits the mesh to the door: a mesh 1 wide for a door of sizeX 900 gets x 0.9.
            // The sign of scale.y flips the depth axis.
            go.transform.localScale = new Vector3(lineLength / meshSize.x, doorHeight / meshSize.y, 1f * sacleDirY);
            go.transform.localPosition = new Vector3(thing.position.x, 0, thing.position.y) * UNIT_TIMES;
            go.transform.localRotation = Quaternion.Euler(0, -thing.rotateAngle, 0);
            if (isHall)
            {
                SetAllChildrenLayout(go.transform, 8);
            }
            else
            {
                SetAllChildrenLayout(go.transform, 9);
            }

            Transform first = null;
            Transform second = null;
            // Leaves are the children not named as frames; one with positive local x becomes
            // first, the rest second, and the last one read wins. Both must exist for the rotation
            // below.
            for (int i = 0; i < go.transform.childCount;i++)
            {
                Transform ch = go.transform.GetChild(i);
                if (!IsDoorFrame(ch.name))
                {
                    if(ch.localPosition.x > 0)
                    {
                        first = ch;
                    }
                    else
                    {
                        second = ch;
                    }
                }
            }
            if (isOpen)
            {
                // Open turns the leaves apart, first +90 and second -90 about Y; closed resets
                // both.
                first.transform.localRotation = Quaternion.Euler(0, 90f, 0);
                second.transform.localRotation = Quaternion.Euler(0, -90f, 0);
            }
            else
            {
                first.transform.localRotation = Quaternion.identity;
                second.transform.localRotation = Quaternion.identity;
            }
        }
        else if (thing.type == CRThingType.SingleDoor)
        {
            GameObject go = null;
            if (thing.thing3d != null)
            {
                go = thing.thing3d.gameObject;
            }
            else
            {
               go = GameObject.Instantiate(Resources.Load<GameObject>("TestPrefabs/1door02"));               
            }
            ModelDataManage data = go.GetComponent<ModelDataManage>();
            if (data == null)
            {
                data = (go.AddComponent<ModelDataManage>());
                data.divideType = DivideAreaType.Door;
            }
            if (m_hallModelManage != null)
            {
                m_hallModelManage.AddModelItem(data);
            }
            data.cRThing = thing;
            data.orientation = new Vector3(dir.x, 0, dir.y);
            data.Length = thing.sizeX * UNIT_TIMES;
            data.Height = thing.sizeY * UNIT_TIMES;
            go.transform.position = parent.transform.position;
            go.transform.SetParent(parent);
            Vector3 meshSize = ModelUtility.GetMeshSize(go);
            float sacleDirX = Mathf.Sign(thing.scale.x);
            float sacleDirY = Mathf.Sign(thing.scale.y);
            // The single door also mirrors along x by the sign of scale.x.
            go.transform.localScale = new Vector3(lineLength / meshSize.x * sacleDirX, doorHeight / meshSize.y, 1f * sacleDirY);
            go.transform.localPosition = new Vector3(thing.position.x, 0, thing.position.y) * UNIT_TIMES;
            go.transform.localRotation = Quaternion.Euler(0,-thing.rotateAngle,0);
            if (isHall)
            {
                SetAllChildrenLayout(go.transform, 8);
            }
            else
            {
                SetAllChildrenLayout(go.transform, 9);
            }

            // The last non-frame child read is the leaf; it swings -90 about Y when open.
            Transform frist = null;
            for (int i = 0; i < go.transform.childCount; i++)
            {
                Transform ch = go.transform.GetChild(i);
                if (!IsDoorFrame(ch.name))
                {
                    frist = ch;
                }
            }
            if (isOpen)
            {
                frist.transform.localRotation = Quaternion.Euler(0, -90f, 0);
            }
            else
            {
                frist.transform.localRotation = Quaternion.identity;
            }
        }
    }

    /// <summary>
    /// 判断是不是门边框
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public bool IsDoorFrame(string name)
    {
        // A frame is any child whose name contains either marker; every other child is treated as
        // a leaf.
        if (!(name.Contains("_k_lod") || name.Contains("门框")))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 生成地板
    /// </summary>
    /// <param name="floorRoot"></param>
    /// <param name="wallThick"></param>
    private void CreateFloor(Transform floorRoot, Transform attribute, float wallThick)
    {
        // Each region gets one floor at its bounding-box centre at y 0: boxMin (0,0) and boxMax
        // (4000,3000) give length 4, width 3 and position (2, 0, 1.5). The outline list is reused
        // and cleared for each region.
        List<CRRegion> regionList = FenvoVan.CloseRegionManager.Instance.hallLayout.regionList;
        //地面属性面的生成
        List<Vector2> allPosPoints = new List<Vector2>();
        foreach (CRRegion region in regionList)
        {
            allPosPoints.Clear();
            bool isHall = false;
            if (region.hallClass == 1)//选中状态（显示）
            {
                isHall = true;
            }
            List<List<Vector2>> holeLists = new List<List<Vector2>>();

            for (int i = 0; i < region.withPoints.Count; i++)
            {
                Vector2 point = region.withPoints[i].point * UNIT_TIMES;
                allPosPoints.Add(point);
            }

            Vector2 startPos = region.boxMin * UNIT_TIMES;
            Vector2 endPos = region.boxMax * UNIT_TIMES;
            float length = Mathf.Abs(endPos.x - startPos.x);
            float width = Mathf.Abs(endPos.y - startPos.y);
            Vector2 pos = (endPos + startPos) * 0.5f;
            GameObject planeObj = CreateStyleUpDownPlane(region, length, width, wallThick, allPosPoints, holeLists, false);
            SetPanleData(planeObj, floorRoot, new Vector3(pos.x, 0, pos.y), isHall, region, 0, true);
        }
    }

    /// <summary>
    /// 生成天花板面板
    /// </summary>
    /// <param name="skyRoot"></param>
    private void CreateSkyPanle(Transform skyRoot, Transform attribute, float wallThick)
    {
        // Same steps as the floor, but each panel sits at its region's height, which is also
        // handed to SetPanleData.
        List<CRRegion> regionList = FenvoVan.CloseRegionManager.Instance.hallLayout.regionList;
        List<CRThing> thingList = FenvoVan.CloseRegionManager.Instance.hallLayout.thingList;
        //天花板属性面的生成
        List<Vector2> skyPosPoints = new List<Vector2>();
        foreach (CRRegion region in regionList)
        {
            skyPosPoints.Clear();
            bool isHall = false;
            if (region.hallClass == 1)//选中状态（显示）
            {
                isHall = true;
            }
            float height = region.hallHeight * UNIT_TIMES;
            for (int i = 0; i < region.withPoints.Count; i++)
            {
                Vector2 point = region.withPoints[i].point * UNIT_TIMES;
                skyPosPoints.Add(point);
            }

            List<List<Vector2>> holeLists = new List<List<Vector2>>();
            Vector2 startPos = region.boxMin * UNIT_TIMES;
            Vector2 endPos = region.boxMax * UNIT_TIMES;
            float length = Mathf.Abs(endPos.x - startPos.x);
            float width = Mathf.Abs(endPos.y - startPos.y);
            Vector2 pos = (endPos + startPos) * 0.5f;
            GameObject planeObj = CreateStyleUpDownPlane(region, length, width, wallThick, skyPosPoints, holeLists);
            SetPanleData(planeObj, skyRoot, new Vector3(pos.x, height, pos.y), isHall, region, height);
        }
    }

    private GameObject CreateCollisionBox(Transform parent, Vector3 pos, Vector3 size, string name = "CollisionBox")
    {
        GameObject go = new GameObject(name);
        // BoxCollider keeps its default unit size, so localScale sets the box's dimensions
        // relative to the parent.
        go.AddComponent<BoxCollider>();
        go.transform.parent = parent;
        go.transform.localPosition = pos;
        go.transform.localScale = size;
        return go;
    }

    /// <summary>
    /// 是否生成墙
    /// </summary>
    /// <param name="wallRoot"></param>
    /// <param name="p0"></param>
    /// <param name="p1"></param>
    /// <param name="model"></param>
    /// <returns></returns>
    private bool IsCreateWallWithLine(Transform wallRoot, CRPoint p0,CRPoint p1, out ModelDataManage model)
    {
        // Scans only direct children of wallRoot and returns the first whose IsSameTwoPoint
        // accepts p0 and p1; a true result always comes with a non-null model.
        model = null;
        for (int i = 0; i < wallRoot.childCount; i++)
        {
            ModelDataManage child = wallRoot.GetChild(i).GetComponent<ModelDataManage>();
            if (child && child.IsSameTwoPoint(p0,p1))
            {
                model = child;
                return true;
            }
        }
        return false;
    }

    private bool PointEqual(Vector2 p0, Vector2 p1)
    {
        // Tolerance of 1 unit on each axis.
        if (Mathf.Abs(p0.x - p1.x) < 1 && Mathf.Abs(p0.y - p1.y) < 1)
        {
            return true;
        }
        return false;
    }

    public void SetAllChildrenLayout(Transform node, int layout, bool isSetTag = false)
    {
        // Passing true includes node itself and inactive descendants; the tag is set only when
        // isSetTag is true.
        Transform[] childNodeList = node.GetComponentsInChildren<Transform>(true);
        for (var i = 0; i < childNodeList.Length; i++)
        {
            childNodeList[i].gameObject.layer = layout;
            if (isSetTag)
            {
                childNodeList[i].gameObject.tag = "hallroof";
            }
        }
    }

    /// <summary>
    /// 装饰面板数据
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="parent"></param>
    private void SetPanleData(GameObject obj, Transform parent, Vector3 pos, bool isHall, CRRegion r1, float height, bool isFloor = false)
    {
        // Local scale and rotation are reset, so pos is the only placement the panel keeps.
        obj.transform.SetParent(parent.transform);
        obj.transform.localScale = Vector3.one;
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localPosition = pos;

        if (isHall)
        {
            SetAllChildrenLayout(obj.transform, 8);
        }
        else
        {
            SetAllChildrenLayout(obj.transform, 9);
        }

        ModelDataManage script = obj.GetComponent<ModelDataManage>();
        if (script)
        {
            // Stores the region and type, with ceilings keeping their height and floors from
            // CreateFloor getting 0; tiling is set right after.
            script.SetConnectData(r1, null, null, null, isFloor ? DivideAreaType.Floor : DivideAreaType.SkyBoard, height);
            script.SetMaterialTiling();
            if (m_hallModelManage != null)
            {
                m_hallModelManage.AddModelItem(script);
            }
            if (!isFloor)
            {
                //天花板下法线
                script.orientation = Vector3.down;
            }
            else
            {
                //地板上法线
                script.orientation = Vector3.up;
            }
        }
        else
        {
            Debug.Log("ModelDataManage___script is miss");
        }
    }

    /// <summary>
    /// 地面／天花板生成
    /// </summary>
    /// <param name="r1"></param>
    /// <param name="length"></param>
    /// <param name="width"></param>
    /// <param name="wallThick"></param>
    /// <param name="polygns"></param>
    /// <param name="holeLists"></param>
    /// <param name="isSky"></param>
    /// <returns></returns>
    private GameObject CreateStyleUpDownPlane(CRRegion r1, float length, float width, float wallThick, List<Vector2> polygns, List<List<Vector2>> holeLists,  bool isSky = true)
    {
        // With decoration regions the result is a DivideAreaPlane container; otherwise a single
        // shape, an extruded cube when raisedHeight is above 0 and a flat panel otherwise. This
        // threshold is above 0, not the 0.01 used in ComputeDecoratePlane.
        string name = isSky ? "styleSkyCube" : "styleFloorCube";
        GameObject planeObj = null;
        Material material = TextureManager.LoadDefaultMaterial();
        CRDecorate r2deco = r1.GetDecorate(isSky);
        List<CRRegion> decAreas = r2deco.regionList;
        int modeType = isSky ? 1 : 2;
        if (decAreas.Count > 0)
        {
            // width goes where DivideAreaPlane expects a height, so for floors and ceilings that
            // slot carries the region depth.
            planeObj = DivideAreaPlane(decAreas, null, length, width, wallThick, modeType);
        }
        else
        {
            Vector2 minMaxX = new Vector2(0, length);
            float raisedHeight = r1.raisedHeight * UNIT_TIMES;
            if (raisedHeight > 0)//固定毛坯上方高度
            {
                planeObj = PolygnModel.instance.CreateExtrudeHoleCube(minMaxX, polygns, holeLists, null, wallThick, raisedHeight, material, name, modeType);
            }
            else
            {
                planeObj = PolygnModel.instance.CreateAttributePanle(minMaxX, polygns, holeLists, null, wallThick, isSky ? "sky" : "floor", modeType);
            }
        }
        // The region is set before AddScriptData, which reads crRegion to decide each face's
        // visibility.
        ModelDataManage data = planeObj.AddComponent<ModelDataManage>();
        data.crRegion = r1;
        AddScriptData(data, r2deco, length, width, null, wallThick, modeType);
        return planeObj;
    }

    /// <summary>
    /// 更新墙体区域数据
    /// </summary>
    /// <param name="data"></param>
    private GameObject UpdataStyleWallPlane(ModelDataManage data, float wallThick)
    {
        if (data == null)
        {
            return null;
        }
        GameObject planeObj = null;
        // The decoration is looked up for the side of the line that starts at data.p1.
        CRDecorate deco = data.cRLine.GetDecorate(data.p1);
        List<CRRegion> decAreas = deco.regionList;
        // With no decoration regions left the replacement is an empty container, so the wall keeps
        // a model to select.
        planeObj = DivideAreaPlane(decAreas, data.angleList, data.Length, data.Height, wallThick, 0);
        ModelDataManage planeData = planeObj.GetComponent<ModelDataManage>();
        if (planeData == null)
        {
            planeData = planeObj.AddComponent<ModelDataManage>();
        }     
        AddScriptData(planeData, deco, data.Length, data.Height, data.angleList, wallThick);
        return planeObj;
    }

    /// <summary>
    /// 更新地面、天花板区域数据
    /// </summary>
    /// <param name="data"></param>
    /// <param name="wallThick"></param>
    private GameObject UpdataStyleUpDownPlane(ModelDataManage data, float wallThick, bool isSky = true)
    {
        if (data == null)
        {
            return null;
        }
        GameObject planeObj = null;
        CRDecorate deco = data.crRegion.GetDecorate(isSky);
        List<CRRegion> decAreas = deco.regionList;
        int modeType = isSky ? 1 : 2;
        // Returns null when the surface has no decoration regions; UpdataUDPlaneData then leaves
        // the old model untouched.
        if (decAreas.Count > 0)
        {
            planeObj = DivideAreaPlane(decAreas, null, data.Length, data.Width, wallThick, modeType);
            ModelDataManage planeData = planeObj.GetComponent<ModelDataManage>();
            if (planeData == null)
            {
                planeData = planeObj.AddComponent<ModelDataManage>();
            }           
            AddScriptData(planeData, deco, data.Length, data.Width, null, wallThick, modeType);
        } 
        return planeObj;
    }

    /// <summary>
    /// 更新墙体数据
    /// </summary>
    /// <param name="data"></param>
    public GameObject UpdataWallData(ModelDataManage data)
    {
        if (data == null || data.transform.parent == null)
        {
            return null;
        }

        // Builds a replacement face from the current decoration and places it at the old model's
        // local position and Y angle under the same parent; all placement values are read from
        // data before data.Clear runs.
        Vector2 dir = (data.p2.point - data.p1.point).normalized;
        float wallThick = WALL_CHICKNESS;
        // Layer 8 marks a hall region, as set during generation.
        bool isHall = data.gameObject.layer == 8 ? true : false;

        GameObject planeObj = UpdataStyleWallPlane(data, wallThick);

        Transform parent = data.transform.parent;
        SetStyleData(planeObj.transform, parent, data.transform.localPosition, data.Height, dir, data.transform.localEulerAngles.y, isHall, data.p1, data.p2, data.crRegion, data.angleList);

        data.Clear();
        ModelDataManage planeData = planeObj.GetComponent<ModelDataManage>();

        // Tiling is refreshed for every wall face of the new face's region.
        UpdataAllUV(planeData.crRegion);
        return planeObj;
    }

    /// <summary>
    /// 更新地板、天花板数据
    /// </summary>
    /// <param name="data"></param>
    public GameObject UpdataUDPlaneData(ModelDataManage data)
    {
        if (data == null || data.transform.parent == null)
        {
            return null;
        }
        float wallThick = WALL_CHICKNESS;
        bool isHall = data.gameObject.layer == 8 ? true : false;
        // The old model's divideType decides ceiling or floor, and !isSky is passed on as isFloor.
        bool isSky = data.divideType == DivideAreaType.SkyBoard ? true : false;
       
        GameObject planeObj = UpdataStyleUpDownPlane(data, wallThick, isSky);
        if(planeObj != null)
        {
            SetPanleData(planeObj, data.transform.parent, data.transform.localPosition, isHall, data.crRegion, data.Height, !isSky);
            data.Clear();
            ModelDataManage planeData = planeObj.GetComponent<ModelDataManage>();
            planeData.SetMaterialTiling();
        }     
        return planeObj;
    }

    /// <summary>
    /// 个性化家具高度更新
    /// </summary>
    public void UpdataModelHeight(ModelDataManage data, CRRegion region)
    {
        if (data == null || data.transform.parent == null)
        {
            return;
        }
        // modeType 0 for walls, 1 for ceilings, 2 for floors, the same codes ComputeDecoratePlane
        // uses.
        int modeType = 0;
        if (data.divideType == DivideAreaType.SkyBoard)
        {
            modeType = 1;
        }
        else if (data.divideType == DivideAreaType.Floor)
        {
            modeType = 2;
        }

        float wallThick = WALL_CHICKNESS;
        // The child list is cleared here and rebuilt below from the kept faces and the new one.
        data.ClearConnectData();
        // Walks backwards from the starting count, so the face ComputeDecoratePlane appends as a
        // new last child is not visited again.
        for (int i = data.transform.childCount - 1; i >= 0; i--)
        {           
            ModelElement item = data.transform.GetChild(i).GetComponent<ModelElement>();
            if (item && item.cRRegion == region)
            {
                    Vector2 minMaxX = new Vector2(0, data.Length);
                    List<List<Vector2>> holeLists = new List<List<Vector2>>();
                    GameObject planeObj = null;
                    // Walls pass Height as the second size, floors and ceilings pass Width.
                    if (modeType == 0)
                    {
                        planeObj = ComputeDecoratePlane(data.gameObject, region, minMaxX, holeLists, data.angleList, data.Length, data.Height, wallThick, modeType);
                    }
                    else
                    {
                        planeObj = ComputeDecoratePlane(data.gameObject, region, minMaxX, holeLists, data.angleList, data.Length, data.Width, wallThick, modeType);
                    }
                    // The new face copies the rotation and scale of the one it replaces.
                    planeObj.transform.localRotation = item.transform.localRotation;
                    planeObj.transform.localScale = item.transform.localScale;
                    ModelElement element = planeObj.GetComponent<ModelElement>();
                    data.AddChildArea(element);
                    // Destroy takes effect at the end of the frame, so the old face stays in the
                    // hierarchy until then.
                    GameObject.Destroy(item.gameObject);
            }
            else
            {
                data.AddChildArea(item);
            }
        }
        UpdataAllUV(data.crRegion);
    }

    public void UpdataModelShow(ModelDataManage data, CRRegion region)
    {
        if (data == null || data.transform.parent == null)
        {
            return;
        }
        // Only the first child bound to the region is toggled; it is active when regionType is 0.
        for (int i = data.transform.childCount - 1; i >= 0; i--)
        {
            ModelElement item = data.transform.GetChild(i).GetComponent<ModelElement>();
            if (item && item.cRRegion == region)
            {
                bool b = region.regionType == 0 ? true : false;
                item.gameObject.SetActive(b);
                break;
            }
        }
    }

    /// <summary>
    /// 重新计算墙体uv
    /// </summary>
    /// <param name="r1"></param>
    public void UpdataAllUV(CRRegion r1)
    {
        // Walks Hall3D.attritueRoot, where SetStyleData places the wall faces, not the wall bodies
        // under wallRoot.
        Transform wallRoot = Hall3D.attritueRoot;
        AdjustAreaUV(wallRoot, r1);
    }

    /// <summary>
    /// 墙边模型数据
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="parent"></param>
    /// <param name="startPos"></param>
    /// <param name="dir"></param>
    /// <param name="angle"></param>
    /// <param name="isHall"></param>
    private void SetWallData(GameObject obj, Transform parent, Vector3 startPos, Vector2 dir, float angle, bool isHall, CRPoint p1, CRPoint p2)
    {
        // The wall body is parented, turned by angle and moved to the wall centre; its
        // ModelDataManage gets the two points and type Wall, with no region or angles.
        Vector2 ldir = CRUtility.GetVerticalLine(Vector2.zero, dir, false);

        obj.transform.SetParent(parent);
        obj.transform.localRotation = Quaternion.Euler(0, angle, 0);
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = startPos;

        if (isHall)
        {
            SetAllChildrenLayout(obj.transform, 8);
        }
        else
        {
            SetAllChildrenLayout(obj.transform, 9);
        }

        ModelDataManage script = obj.GetComponent<ModelDataManage>();
        if (script == null)
        {
            script = obj.AddComponent<ModelDataManage>();
        }
        if (script)
        {
            script.SetConnectData(null, p1, p2, null, DivideAreaType.Wall, 0);
            if (m_hallModelManage != null)
            {
                m_hallModelManage.AddModelItem(script);
                // The orientation, the edge normal, is set only when a manager is present.
                script.orientation = new Vector3(ldir.x, 0, ldir.y);              
            }
        }
        else
        {
            Debug.Log("ModelDataManage___script is miss");
        }
    }

    /// <summary>
    /// 墙体生成
    /// </summary>
    /// <param name="r1"></param>
    /// <param name="length"></param>
    /// <param name="wallThick"></param>
    /// <param name="polygns"></param>
    /// <param name="holeLists"></param>
    /// <returns></returns>
    private GameObject CreateStyleWallPlane(CRLine cRLine, CRPoint startPoint, CRRegion r1, List<float> angleList, float length, float height, float wallThick, List<Vector2> polygns, List<List<Vector2>> holeLists)
    {
        GameObject planeObj = null;
        Material material = TextureManager.LoadDefaultMaterial();
        // The decoration belongs to the side of cRLine that starts at startPoint, so the two sides
        // of an edge can differ.
        CRDecorate deco = cRLine.GetDecorate(startPoint);
        List<CRRegion> decAreas = deco.regionList;
        if (decAreas.Count > 0)
        {
            planeObj = DivideAreaPlane(decAreas, angleList, length, height, wallThick, 0);
        }
        else
        {
            Vector2 minMaxX = new Vector2(0, length);
            float raisedHeight = r1.raisedHeight * UNIT_TIMES;
            if (raisedHeight > 0)//固定毛坯上方高度
            {
                planeObj = PolygnModel.instance.CreateExtrudeHoleCube(minMaxX, polygns, holeLists, angleList, wallThick, raisedHeight, material, "styleWall", 0);
                Vector3 pos = planeObj.transform.localPosition;
                // The cube's z is reset to 0 and then pushed forward by half of thickness plus
                // raise: 0.2 and 0.1 give 0.15.
                planeObj.transform.localPosition = new Vector3(pos.x, pos.y, 0) + planeObj.transform.forward * (wallThick + raisedHeight) * 0.5f;
            }
            else
            {
                planeObj = PolygnModel.instance.CreateAttributePanle(minMaxX, polygns, holeLists, angleList, wallThick, "wall", 0);
            }
        }

        ModelDataManage data = planeObj.AddComponent<ModelDataManage>();
        AddScriptData(data, deco, length, height, angleList, wallThick);
        return planeObj;
    }

    /// <summary>
    /// 墙体属性体模型数据
    /// </summary>
    /// <param name="plane"></param>
    /// <param name="attritueRoot"></param>
    /// <param name="height"></param>
    private void SetStyleData(Transform plane, Transform attritueRoot, Vector3 startPos,  float height, Vector2 dir, float angle, bool isHall, CRPoint p1, CRPoint p2, CRRegion r1, List<float> angles)
    {
        // Same placement as SetWallData, but under attritueRoot and with region, angles and height
        // stored.
        Vector2 ldir = CRUtility.GetVerticalLine(Vector2.zero, dir, false);

        plane.SetParent(attritueRoot);
        plane.localRotation = Quaternion.Euler(0, angle, 0);
        plane.localScale = Vector3.one;
        plane.localPosition = startPos;
        if (isHall)
        {
            SetAllChildrenLayout(plane, 8);
        }
        else
        {
            SetAllChildrenLayout(plane, 9);
        }

        ModelDataManage script = plane.GetComponent<ModelDataManage>();
        if (script)
        {
            script.SetConnectData(r1, p1, p2, angles, DivideAreaType.Wall, height);
            if (m_hallModelManage != null)
            {
                m_hallModelManage.AddModelItem(script);
                script.orientation = new Vector3(ldir.x, 0, ldir.y);
            }          
        }
        else
        {
            Debug.Log("ModelDataManage___script is miss");
        }
    }

    /// <summary>
    /// 添加脚本数据
    /// </summary>
    /// <param name="planeModel"></param>
    /// <param name="deco"></param>
    /// <param name="length"></param>
    /// <param name="width"></param>
    private void AddScriptData(ModelDataManage planeModel, CRDecorate deco, float length, float width, List<float> angleList, float wallThick, int modeType = 0)
    {
        if (planeModel != null)
        {
            // Children made by ComputeDecoratePlane already carry a ModelElement and are only
            // registered; others get one with the base material and bounds.
            for (int i = 0; i < planeModel.transform.childCount; i++)
            {
                Transform ch = planeModel.transform.GetChild(i);
                ModelElement area = ch.gameObject.GetComponent<ModelElement>();
                if (area == null)
                {
                    area = ch.gameObject.AddComponent<ModelElement>();
                    area.decoMaterial = deco.baseMaterial;
                    if (modeType == 0)
                    {
                        // Wall faces widen by both end widths: length 5 with 0.1 at each end gives
                        // MaxPos (5.2, width).
                        List<float> change = PolygnModel.instance.GetLengthChangeByAngle(angleList, wallThick);
                        float backWidth = change[0];
                        float frontWidth = change[1];
                        area.MinPos = new Vector2(0, 0);
                        area.MaxPos = new Vector2(length + backWidth + frontWidth, width);
                    }
                    else
                    {
                        area.MinPos = Vector2.zero;
                        area.MaxPos = new Vector2(length, width);
                    }
                    // Visibility follows the owner's region when it has one: active only for
                    // regionType 0.
                    area.cRRegion = planeModel.crRegion;
                    if (planeModel.crRegion != null)
                    {
                        bool b = planeModel.crRegion.regionType == 0 ? true : false;
                        area.gameObject.SetActive(b);
                    }
                }             
                planeModel.AddChildArea(area);
            }
            if (modeType == 0)
            {
                float sx = length;
                planeModel.Length = sx;
                planeModel.Width = width;         
            }
            else
            {
                planeModel.Length = length;
                planeModel.Width = width;
            }
        }
        else
        {
            Debug.LogError("Parent is miss ModelDataManage.");
        }
    }
}
