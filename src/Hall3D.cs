/*
 * Builds the 3D hall from the shared closed-region layout held by CloseRegionManager. MakeHall3D
 * clears the scene, recreates a fixed tree of child roots and sets the static bounds. It then
 * either passes those roots to the hotel generator (Preview3D) or builds walls, pillars, doors,
 * ceilings, floors and point lights itself, and finally rotates and moves hall3DRoot as a whole.
 * Layout values are millimetres, scaled by 0.001 into metres. Most pieces go through
 * AddHallTempList to GrowHallManager for the grow animation. The wall pass uses up door tempNum
 * counts before the door pass reads them, so walls must be built before doors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FenvoVan;
using AnimatSpace;
using LitJson;

/// <summary>
/// Start has to run before MakeHall3D or OnDestroy, because ClearHall3D dereferences hall3DRoot
/// without a check. The per-kind roots stay null until the first MakeHall3D, which creates them by
/// calling InitNode through ClearHall3D(true).
/// </summary>
public class Hall3D : MonoBehaviour
{
    //3d场景状态全局静态属性
    public static Transform hall3DRoot = null;//3d根节点
    /// <summary>
    /// These roots are static, so every instance shares them and they outlive this component; each
    /// rebuild replaces them with new objects.
    /// </summary>
    public static Transform door3DRoot = null;//门模型根节点
    /// <summary>
    /// Parent for pillar models and for SkyElement ceiling pieces made in CreateWallSupportSpecial;
    /// it is static but can only be reached from inside this class.
    /// </summary>
    static Transform pillar3DRoot = null;//柱状模型根节点
    public static Transform skyFloor3DRoot = null;//顶状模型根节点
    public static Transform floor3DRoot = null;//地板模型根节点
    /// <summary>
    /// Only the Preview3D path hands this root on, to the hotel generator; the wall and ceiling
    /// builders in this class never parent anything under it.
    /// </summary>
    public static Transform attritueRoot = null;//属性模型根节点

    //3d大厅范围
    public static Bounds bounds_3D = new Bounds(Vector3.zero, Vector3.one);//3d大厅范围大小
    /// <summary>
    /// Returns the value last taken from GetLayoutFinalPosition. It stays zero, or keeps the
    /// previous build's value, when MakeHall3D returns early because the layout is not a 3D hall.
    /// </summary>
    public Vector3 hallRootPosition { get { return rootPosition; } }
    //3d场景状态private属性
    Transform wall3DRoot;//墙根节点
    /// <summary>
    /// Collects the point lights made for each ceiling rectangle. The merge pass in
    /// CreateMaxAreaSkyFloor scans all of its children, so lights from earlier rectangles and
    /// regions take part too.
    /// </summary>
    Transform lightRoot;//灯根节点
    [HideInInspector]
    public Transform outViewRoot;//外墙根节点
    /// <summary>
    /// Parent handed to GrowHallManager for animation objects. Like outViewRoot it is top-level,
    /// and only its children are cleared.
    /// </summary>
    Transform aniRoot;//动画元素根节点
    /// <summary>
    /// Door leaf height in metres, applied to every door kind whatever the region's hall height.
    /// </summary>
    const float UnitDoorH = 3;//单元门的高度
    /// <summary>
    /// In metres. Ceiling rectangles are inset by this on all four sides, door walls get invisible
    /// colliders this deep, and CreateSkyTemplate receives it. A rectangle 6000 mm wide gives a 5.4
    /// m ceiling.
    /// </summary>
    const float WallThickness = 0.3f;//墙体宽度
    //3d生长动画
    public static bool isClearAll = false;
    //3d生长优化
    int saveIndex;//保存区域
    Dictionary<int, List<Rect>> dicSaveRect = new Dictionary<int, List<Rect>>();
    Vector3 rootPosition = Vector3.zero;//根节点位置

    // Use this for initialization
    void Start()
    {
        //获取场景根节点
        hall3DRoot = new GameObject("hall").transform;
        // hall3DRoot is parented under this object, whose position is then forced to the origin.
        // The local placement MakeHall3D later gives hall3DRoot is therefore measured from the
        // origin.
        hall3DRoot.SetParent(transform);
        hall3DRoot.position = Vector3.zero;
        
        transform.position = Vector3.zero;

        //外部环境根节点
        outViewRoot = new GameObject("outView").transform;
        // outView and AniRoot get no parent, so the rotation later applied to hall3DRoot does not
        // affect them.
        outViewRoot.position = Vector3.zero;

        //动画元素根节点
        aniRoot = new GameObject("AniRoot").transform;
        aniRoot.position = Vector3.zero;
    }

    void InitNode()
    {
        //场景结构树
        if (hall3DRoot != null)
        {
            // Each root is recreated at the origin under hall3DRoot; nothing happens if Start has
            // not yet set hall3DRoot. InitNode is reached only through ClearHall3D(true), after
            // the previous roots were queued for destruction.
            wall3DRoot = new GameObject("wall").transform;
            wall3DRoot.SetParent(hall3DRoot);
            wall3DRoot.position = Vector3.zero;

            door3DRoot = new GameObject("door").transform;
            door3DRoot.SetParent(hall3DRoot);
            door3DRoot.position = Vector3.zero;
            door3DRoot.gameObject.AddComponent<ThingObject>();

            pillar3DRoot = new GameObject("pillar").transform;
            pillar3DRoot.SetParent(hall3DRoot);
            pillar3DRoot.position = Vector3.zero;

            skyFloor3DRoot = new GameObject("skyFloor").transform;
            skyFloor3DRoot.SetParent(hall3DRoot);
            skyFloor3DRoot.position = Vector3.zero;

            floor3DRoot = new GameObject("floor").transform;
            floor3DRoot.SetParent(hall3DRoot);
            floor3DRoot.position = Vector3.zero;

            attritueRoot = new GameObject("attritue").transform;
            attritueRoot.SetParent(hall3DRoot);
            attritueRoot.position = Vector3.zero;

            // The light root sits under hall3DRoot, so the lights follow the hall's final rotation
            // and position.
            lightRoot = new GameObject("light").transform;
            lightRoot.SetParent(hall3DRoot);
            lightRoot.position = Vector3.zero;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDestroy()
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        //清除大厅边界
        bounds_3D.center = Vector3.zero;
        bounds_3D.size = Vector3.one;

        // Called without isInit, so teardown creates no new roots; it still clears
        // GrowHallManager's data.
        ClearHall3D();
    }

    /// <summary>
    /// 清除3d场景创元素
    /// </summary>
    public void ClearHall3D(bool isInit = false)
    {
        //清除生长动画数据
        GrowHallManager.Instance.OnClear();
        //重置场景结构树
        hall3DRoot.position = Vector3.zero;
        // Position and rotation are zeroed because MakeHall3D builds every child in unrotated
        // layout coordinates and sets the final root transform only afterwards.
        hall3DRoot.localRotation = Quaternion.identity;
        //3d场景
        for (int i = 0; i < hall3DRoot.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount does not shrink during
            // the loop and every child is reached; the same holds for the two loops below. The old
            // children still exist next to the new roots until the frame ends.
            Destroy(hall3DRoot.GetChild(i).gameObject);
        }

        //3d外部场景
        if (outViewRoot != null)
        {
            for (int i = 0; i < outViewRoot.childCount; i++)
            {
                Destroy(outViewRoot.GetChild(i).gameObject);
            }
        }

        //3d动画元素
        if (aniRoot != null)
        {
            for (int i = 0; i < aniRoot.childCount; ++i)
            {
                Destroy(aniRoot.GetChild(i).gameObject);
            }
        }

        if (isInit)
        {
            // Fresh roots are created only on request, so MakeHall3D gets empty parents while
            // OnDestroy gets none.
            InitNode();
        }
    }

    /// <summary>
    /// 3d大厅搭建
    /// </summary>
    /// <returns></returns>
    public void MakeHall3D()
    {
        // Each call rebuilds from nothing: old content is destroyed, and wall3DRoot, floor3DRoot
        // and the other roots used below are new objects.
        ClearHall3D(true);
        #region 设置天空盒外墙

        //最外部墙体模型(现阶段是天空盒)
        if (FindUIObject.scenenState == ControllFuction.ScenenState.Case3D)
        {
            // The outer model is made only in Case3D, and only from the first style of the Outside
            // type. It is placed 0.1 below the origin under outViewRoot.
            StyleHallTyple outTyple = UtilityStruct.Instance.GetHallTyple(HallElementType.Outside);
            if (outTyple.multiStyles.Count > 0)
            {
                GameObject outViewPrefab = LoadNewPrefab(outTyple.multiStyles[0].template1Path);
                if (outViewPrefab)
                {
                    //创建天空背景场景
                    GameObject outModel = GameObject.Instantiate(outViewPrefab);
                    outModel.transform.position = new Vector3(0, -0.1f, 0);
                    outModel.transform.SetParent(outViewRoot);
                }
            }
        }
        #endregion

        //3D大厅设置
        CloseRegionHall hall3DLayout = CloseRegionManager.Instance.hallLayout;

        // The bounds below are set whatever this returns; when it is false, only the geometry
        // building is skipped.
        bool is3DHall = hall3DLayout.PrepareFor3DHall();

        Vector3 posCenter = hall3DLayout.layoutCenter3D;
        Vector3 hSize = hall3DLayout.layoutSize3D;
        // With a hall model outside preview mode, the center and the size are turned by
        // layoutRotateY so the bounds match the rotated layout.
        if (hall3DLayout.IsUsingHallModel() && !hall3DLayout.isPreviewMode)
        {
            Quaternion q = Quaternion.Euler(new Vector3(0, hall3DLayout.layoutRotateY, 0));
            posCenter = q * posCenter;
            hSize = q * hSize;
        }

        // Turning a size vector can give negative parts, so x and z are made positive. Size (10,
        // 3, 4) turned 90° about Y becomes (4, 3, -10) and is stored as (4, 3, 10). y cannot turn
        // negative because the rotation is about Y only.
        hSize.x = hSize.x < 0 ? -hSize.x : hSize.x;
        hSize.z = hSize.z < 0 ? -hSize.z : hSize.z;

        // bounds_3D is static and is read by the grow animation calls below.
        bounds_3D = new Bounds(posCenter, hSize);

        if (!is3DHall) return;

        if (FindUIObject.scenenState == ControllFuction.ScenenState.Preview3D)
        {
            // The 3D preview is built from polygon meshes that area decoration can select.
            HotelGeneraterManage.instance.OpenGenraterState(wall3DRoot, FindUIObject.scenenState);
            HotelGeneraterManage.instance.GenerateHotel(wall3DRoot, skyFloor3DRoot, floor3DRoot, pillar3DRoot, door3DRoot, attritueRoot);
        }
        else
        {
            // Walls, pillars and then doors are all built inside this call, so the door tempNum
            // counts are used up first; ceilings, floors and lights follow region by region.
            CreateWallSupportSpecial(wall3DRoot);

            //构建顶部和底部
            DivdeAreaShape(skyFloor3DRoot, floor3DRoot);
        }

        //设置局部坐标，左上角值相对世界坐标原点
        float rotateY = hall3DLayout.GetLayoutFinalRotateY();

        // The root transform is applied only after every child exists in layout coordinates, so
        // the whole hall turns and moves as one piece.
        hall3DRoot.localRotation = Quaternion.Euler(new Vector3(0, rotateY, 0));

        rootPosition = hall3DLayout.GetLayoutFinalPosition();

        hall3DRoot.localPosition = rootPosition;
        if (hall3DLayout.caseRootArea != null)
        {
            // caseRootArea gets the same local rotation and position so it stays aligned with the
            // hall.
            hall3DLayout.caseRootArea.transform.localRotation = hall3DRoot.localRotation;
            hall3DLayout.caseRootArea.transform.localPosition = hall3DRoot.localPosition;
        }

        //生长动画相关
        if (GrowHallManager.Instance.HasGrowHall)
        {
            // The animation box uses the static bounds and the root's world position set just
            // above, so it must come after that assignment. OnHide runs last, after every piece
            // was registered during the build.
            GrowHallManager.Instance.CreatePlatemBox(bounds_3D, aniRoot, hall3DRoot.position);
            CameraMoveAni.GetHallSize(bounds_3D);

            GrowHallManager.Instance.OnHide();
        }
    }

    /// <summary>
    /// Forwards to GrowHallManager with aniRoot as the animation parent. Only floor nodes pass
    /// length and width (the rectangle size in metres) and colNum, which is the floor's column
    /// count floorNumWidth + 1.
    /// </summary>
    public void AddHallTempList(HallAreaType type, GameObject obj, float length = 0, float width = 0, int colNum = 0)
    {
        GrowHallManager.Instance.AddHallTempList(type, aniRoot, obj, length, width, colNum);
    }

    /// <summary>
    /// 铺贴纹理替换
    /// </summary>
    /// <param name="trans"></param>
    /// <param name="orgSacle"></param>
    /// <param name="xScale"></param>
    void ChangeFillMaterialTexture(Transform trans, float orgSacle, float xScale)
    {
        // Keeps texture density constant when a piece is stretched along x: the _Tiling x value is
        // divided by the scale the piece had and multiplied by its new scale. Tiling x 2 at scale
        // 1, rescaled to 0.2, becomes 0.4. Reading renderer.materials gives per-renderer material
        // instances, so the prefab's shared materials stay as they are.
        MeshRenderer[] renders = trans.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < renders.Length; i++)
        {
            for (int j = 0; j < renders[i].materials.Length; j++)
            {
                Material mat = renders[i].materials[j];
                // Only materials with the Use_Detail keyword enabled are changed; all others keep
                // their tiling.
                if (mat.IsKeywordEnabled("Use_Detail"))
                {
                    Vector4 vec = mat.GetVector("_Tiling");
                    float x = vec.x / orgSacle;
                    mat.SetVector("_Tiling", new Vector4(x * xScale, vec.y, vec.z, vec.w));
                }
            }
        }
    }

    /// <summary>
    /// 垂直平铺尺寸纹理替换
    /// </summary>
    /// <param name="trans"></param>
    /// <param name="orgSacle"></param>
    /// <param name="xScale"></param>
    void ChangePillarMaterialTexture(Transform trans, Vector2 orgSacle, Vector2 scale_xz)
    {
        MeshRenderer[] renders = trans.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < renders.Length; i++)
        {
            for (int j = 0; j < renders[i].materials.Length; j++)
            {
                Material mat = renders[i].materials[j];
                if (mat.IsKeywordEnabled("Use_Detail"))
                {
                    Vector4 vec = mat.GetVector("_Tiling");
                    // Same rescale as ChangeFillMaterialTexture, but only x is adjusted, using the
                    // x parts of the old and new scale; _Tiling y, z and w are written back
                    // unchanged. Tiling x 1.5 with old x scale 1 and new 0.4 becomes 0.6.
                    Vector2 offSet = new Vector2(vec.x / orgSacle.x, vec.y / orgSacle.y);
                    mat.SetVector("_Tiling", new Vector4(offSet.x * scale_xz.x, vec.y, vec.z, vec.w));
                }
            }
        }
    }

    //柱状物体的摆放
    private void CreatePillarByTemplate(Transform parent, CRThing rThing, float height, bool isHall, string stylePillar)
    {
        //铺贴模板对象(继承LayoutDecProperty脚本组件)
        GameObject pillarPrefab = null;

        //获取加载的预制体
        StyleHallTyple sTyple = UtilityStruct.Instance.GetHallTyple(HallElementType.Pillar);
        // The requested pillar style is tried first, then the type's default style (empty name,
        // true). If neither gives a prefab, no pillar is created.
        if (sTyple != null)
        {
            StylePrefab prefab = sTyple.GetStylePrefab(stylePillar);
            if (prefab != null)
            {
                //加载模型prefab
                pillarPrefab = LoadNewPrefab(prefab.template1Path);
            }
            //预制体为空，获取默认模型
            if (pillarPrefab == null)
            {
                prefab = sTyple.GetStylePrefab(string.Empty, true);
                if (prefab != null)
                {
                    //加载模型prefab
                    pillarPrefab = LoadNewPrefab(prefab.template1Path);
                }
            }
        }

        if (pillarPrefab != null)
        {
            // Layout positions are millimetres in the plane, mapped to metres on x and z with y at
            // the floor. A pillar at (2500, 4000) lands at (2.5, 0, 4.0).
            Vector3 offSet = new Vector3(rThing.position.x, 0, rThing.position.y) * 0.001f;

            // Both horizontal scales come from sizeX, so the pillar footprint is square: sizeX 600
            // gives scale (0.6, 1, 0.6).
            Vector3 newScale = new Vector3(rThing.sizeX * 0.001f, 1, rThing.sizeX * 0.001f);

            GameObject go = GameObject.Instantiate(pillarPrefab, parent);

            LayoutDecProperty layout = go.GetComponent<LayoutDecProperty>();

            layout.Height = height;
            layout.transform.localPosition = Vector3.zero;
            layout.transform.localScale = Vector3.one;
            layout.transform.localRotation = Quaternion.identity;

            // ComputePut runs with an identity local transform, so the model is laid out for the
            // given height in its own frame before it is moved and scaled.
            layout.ComputePut();

            layout.transform.localPosition = offSet;

            // The scale is read after ComputePut, so the texture rescale starts from the scale the
            // layout produced, not the prefab's.
            Vector2 originScale = new Vector2(layout.transform.localScale.x, layout.transform.localScale.z);
            layout.transform.localScale = newScale;
            ChangePillarMaterialTexture(layout.transform, originScale, new Vector2(newScale.x, newScale.z));

            // Regions flagged isHall put their models on layer 8 and all other regions on layer 9;
            // the same choice is made at every SetAllChildrenLayout call.
            if (isHall)
            {
                SetAllChildrenLayout(layout.transform, 8);
            }
            else
            {
                SetAllChildrenLayout(layout.transform, 9);
            }

            AddHallTempList(HallAreaType.Pillar, layout.gameObject);
        }
    }

    /// <summary>
    /// 获取区域点对应的高度值
    /// </summary>
    /// <returns></returns>
    private static List<Vector3> GetAreaVec3(CRRegion r1)
    {
        // Vertices come back in metres at the region's ceiling height. A point (3000, 2000) in a
        // region with hallHeight 3500 becomes (3, 3.5, 2).
        List<Vector3> point = new List<Vector3>();
        for (int i = 0; i < r1.withPoints.Count; i++)
        {
            Vector2 p = r1.withPoints[i].point * 0.001f;
            float h = r1.hallHeight * 0.001f;
            point.Add(new Vector3(p.x, h, p.y));
        }
        return point;
    }

    private static bool IsContainPointWithArea(CRRegion cRRegion, Vector2 pos)
    {
        List<Vector2> point = new List<Vector2>();
        for (int i = 0; i < cRRegion.withPoints.Count; i++)
        {
            point.Add(cRRegion.withPoints[i].point * 0.001f);
        }

        // Both the polygon and pos are scaled by 0.001, so pos must be in the same millimetre
        // units as the region points.
        if (MathUtility.InPolygon(pos * 0.001f, point))
        {
            return true;
        }
        return false;
    }

    public static CRRegion GetAreaContainSkyLine(CRRegion rRegion)
    {
        // Returns the first region, in regionList order, that contains the center of rRegion's
        // bounding box and also every vertex of rRegion; returns null if no region does.
        List<CRRegion> rList = CloseRegionManager.Instance.hallLayout.regionList;
        foreach (CRRegion r1 in rList)
        {
            // The box center does not depend on r1, and GetRegionIncludePoint picks one region
            // that owns it, so only that region can be returned.
            Vector3 pos = (rRegion.boxMax + rRegion.boxMin) * 0.5f;
            CRRegion r2 = CloseRegionManager.Instance.hallLayout.GetRegionIncludePoint(pos);
            if (r2 == r1)
            {
                // One vertex outside r1 is enough to reject it; the loop keeps checking but never
                // sets the flag back to true.
                bool isContain = true;
                for (int i = 0; i < rRegion.withPoints.Count; i++)
                {
                    Vector2 p = rRegion.withPoints[i].point;
                    if (!IsContainPointWithArea(r1, p))
                    {
                        isContain = false;
                    }
                }
                if (isContain)
                {
                    return r1;
                }
            }
        }
        return null;
    }

    //最大可用区域的寻找
    public void MaxAreaCalculationTitlePos(CRRegion r1, Transform parent, bool isHall, Transform floorParent)
    {
        GameObject skyTemp = null;
        GameObject floorTemp = null;
        // SquareTiling is the ceiling layout unless a ceiling style prefab gives another; the
        // floor prefab has no say in it.
        SortTyple sort = SortTyple.SquareTiling;

        //设置动画状态
        GrowHallManager.Instance.CreateHallAreaAni(r1);

        //获取天花板
        StyleHallTyple sTyple = UtilityStruct.Instance.GetHallTyple(HallElementType.SkyBoard);
        if (sTyple != null)
        {
            // The requested ceiling style is tried first, then the default style. If both fail,
            // skyTemp stays null: the rectangle path then lays only floors, and the mesh path uses
            // a Standard material.
            StylePrefab prefab = sTyple.GetStylePrefab(r1.decoStyleTop);
            if (prefab != null)
            {
                skyTemp = LoadNewPrefab(prefab.template1Path);
                sort = prefab.sortTyple;
            }
            if (skyTemp == null)
            {
                prefab = sTyple.GetStylePrefab(string.Empty, true);
                if (prefab != null)
                {
                    skyTemp = LoadNewPrefab(prefab.template1Path);
                    sort = prefab.sortTyple;
                }
            }
        }

        //获取地板
        StyleHallTyple sTyple2 = UtilityStruct.Instance.GetHallTyple(HallElementType.Floor);
        if (sTyple2 != null)
        {
            StylePrefab prefab = sTyple2.GetStylePrefab(r1.floorStyle);
            if (prefab != null)
            {
                floorTemp = LoadNewPrefab(prefab.template1Path);
            }
            if (floorTemp == null)
            {
                prefab = sTyple2.GetStylePrefab(string.Empty, true);
                if (prefab != null)
                {
                    floorTemp = LoadNewPrefab(prefab.template1Path);
                }
            }
        }

        // Index 0 needs a list before the first rectangle is checked; later indexes get theirs
        // from CreateMaxAreaSkyFloor. DivdeAreaShape resets saveIndex and the dictionary, so this
        // runs only for the first region of a build.
        if (saveIndex == 0 && !dicSaveRect.ContainsKey(saveIndex))
        {
            dicSaveRect[saveIndex] = new List<Rect>();
        }

        // Axis-aligned regions are split into rectangles and tiled with prefab copies. A region
        // with any slanted edge instead gets one polygon mesh for the ceiling and one for the
        // floor.
        if (IsAllRightAngle(r1))//判断区域是否全为直角
        {
            CreateMaxAreaSkyFloor(r1, parent, floorParent, skyTemp, floorTemp, sort, isHall);
        }
        else
        {
            //构建mesh天空底板
            CreateMeshSkyAndFloor(r1, parent, floorParent, skyTemp, floorTemp, isHall);
        }
    }

    /// <summary>
    /// 构建mesh天空底板
    /// </summary>
    /// <param name="r1"></param>
    /// <param name="parent"></param>
    /// <param name="floorParent"></param>
    /// <param name="ceiling"></param>
    /// <param name="floor"></param>
    /// <param name="isHall"></param>
    private void CreateMeshSkyAndFloor(CRRegion r1, Transform parent, Transform floorParent, GameObject ceiling, GameObject floor, bool isHall)
    {
        // The materials are either copies of the template's material or new Standard materials, so
        // changes to them never reach the prefab assets.
        Material ceilMat = null;//天花板材质
        Material floorMat = null;//地板材质

        //获取材质
        if (ceiling == null)
        {
            ceilMat = new Material(Shader.Find("Standard"));
        }
        else
        {
            // The ceiling material comes from the first MeshRenderer under
            // MultiSkyProperty.FillObj; the floor material comes from the floor prefab's own
            // MeshRenderer.
            MultiSkyProperty msp = ceiling.GetComponent<MultiSkyProperty>();
            Material orgMaterial = msp.FillObj.GetComponentInChildren<MeshRenderer>().sharedMaterial;
            ceilMat = GameObject.Instantiate(orgMaterial);
        }

        if (floor == null)
        {
            floorMat = new Material(Shader.Find("Standard"));
        }
        else
        {
            Material orgMaterial = floor.GetComponent<MeshRenderer>().sharedMaterial;
            floorMat = GameObject.Instantiate(orgMaterial);
        }
        // The ceiling polygon uses the region's vertices at hallHeight; the floor reuses the same
        // x and z at y = 0.
        List<Vector3> vector3s = GetAreaVec3(r1);

        //天花板
        var skyMesh = MathUtility.CreatPloygonMesh(vector3s.ToArray(), ceilMat, true, "skyMesh");
        // Makes sure both meshes have a collider, whether or not CreatPloygonMesh already added
        // one.
        if (!skyMesh.GetComponent<MeshCollider>())
        {
            skyMesh.AddComponent<MeshCollider>();
        }
        skyMesh.transform.SetParent(parent);
        if (isHall)
        {
            // The third argument also tags every child hallroof, on the ceiling and on the floor
            // alike.
            SetAllChildrenLayout(skyMesh.transform, 8, true);
        }
        else
        {
            SetAllChildrenLayout(skyMesh.transform, 9, true);
        }

        //地板
        List<Vector3> floorVec3 = new List<Vector3>();
        for (int i = 0; i < vector3s.Count; i++)
        {
            floorVec3.Add(new Vector3(vector3s[i].x, 0, vector3s[i].z));
        }
        var floorMesh = MathUtility.CreatPloygonMesh(floorVec3.ToArray(), floorMat, false, "floorMesh");

        if (!floorMesh.GetComponent<MeshCollider>())
        {
            floorMesh.AddComponent<MeshCollider>();
        }
        floorMesh.transform.SetParent(floorParent);

        if (isHall)
        {
            SetAllChildrenLayout(floorMesh.transform, 8, true);
        }
        else
        {
            SetAllChildrenLayout(floorMesh.transform, 9, true);
        }
    }

    /// <summary>
    /// 构建最大可用天花板或地板
    /// </summary>
    /// <param name="r1"></param>
    /// <param name="ceiling"></param>
    /// <param name="floor"></param>
    /// <param name="sortTyple"></param>
    private void CreateMaxAreaSkyFloor(CRRegion r1, Transform parent, Transform floorParent, GameObject ceiling, GameObject floor, SortTyple sortTyple, bool isHall)
    {
        // Rectangles are in the region's millimetre units and are turned into metres one by one
        // below.
        List<Rect> rects = FenvoVan.CloseRegionManager.Instance.hallLayout.SplitRegionToRectangles(r1);

        //生成天花板、地板
        foreach (var item in rects)
        {
            // A rectangle is built only if it is not in the list for the current index. Whether
            // built or not, it is then recorded and the index moves on.
            if (!dicSaveRect[saveIndex].Contains(item))
            {
                // The ceiling is inset by WallThickness on each side. A rectangle x 0..6000, y
                // 0..4000 at hallHeight 3000 gives start (0.3, 3, 0.3), end (5.7, 3, 3.7), length
                // 5.4 and width 3.4.
                Vector3 startPos = new Vector3(item.xMin, r1.hallHeight, item.yMin) * 0.001f + new Vector3(WallThickness, 0, WallThickness);
                Vector3 endPos = new Vector3(item.xMax, r1.hallHeight, item.yMax) * 0.001f - new Vector3(WallThickness, 0, WallThickness);

                float lengthRect = Mathf.Abs(startPos.x - endPos.x);
                float widthRect = Mathf.Abs(startPos.z - endPos.z);
                // The ceiling template is anchored at the rectangle's min-x, max-z corner, which
                // is (0.3, 3, 3.7) in the example.
                Vector3 activePos = new Vector3(startPos.x, startPos.y, endPos.z);

                //构建天花板
                if (ceiling)
                {
                    GameObject skyObj = GameObject.Instantiate(ceiling, parent);
                    MultiSkyProperty program = skyObj.GetComponent<MultiSkyProperty>();


                    switch (sortTyple)
                    {
                        case SortTyple.SquareTiling:
                            program.SortTyle = MultiSkyProperty.CeilingSortTyle.SquareTiling;
                            program.Length = lengthRect;
                            program.Width = widthRect;

                            program.CreateSkyTemplate(WallThickness);
                            program.transform.localPosition = activePos;
                            break;
                        case SortTyple.TwoTiling:
                            program.SortTyle = MultiSkyProperty.CeilingSortTyle.TwoTiling;
                            // TwoTiling always gets its longer side as Length. When the z side is
                            // longer, the sides are swapped, the template is turned 90° about Y
                            // and anchored at the max-x, max-z corner, (5.7, 3, 3.7) in the
                            // example.
                            if (lengthRect > widthRect)
                            {
                                program.Length = lengthRect;
                                program.Width = widthRect;

                                program.CreateSkyTemplate(WallThickness);
                                program.transform.localPosition = activePos;
                            }
                            else
                            {
                                program.Length = widthRect;
                                program.Width = lengthRect;
                                program.CreateSkyTemplate(WallThickness);
                                program.transform.localRotation = Quaternion.Euler(0, 90, 0);
                                program.transform.localPosition = new Vector3(endPos.x, startPos.y, endPos.z);
                            }
                            break;
                        case SortTyple.Only:
                            program.SortTyle = MultiSkyProperty.CeilingSortTyle.Only;
                            program.Length = lengthRect;
                            program.Width = widthRect;

                            program.CreateSkyTemplate(WallThickness);
                            program.transform.localPosition = activePos;
                            break;
                    }

                    if (isHall)
                    {
                        SetAllChildrenLayout(program.transform, 8, true);
                    }
                    else
                    {
                        SetAllChildrenLayout(program.transform, 9, true);
                    }
                    AddHallTempList(HallAreaType.SkyBoard, program.gameObject);
                }

                if (floor)
                {
                    ///地板
                    //计算出地板矩形区域的startPos和endPos
                    startPos = new Vector3(item.xMin, 0, item.yMin) * 0.001f;
                    endPos = new Vector3(item.xMax, 0, item.yMax) * 0.001f;
                    lengthRect = Mathf.Abs(startPos.x - endPos.x);
                    widthRect = Mathf.Abs(startPos.z - endPos.z);

                    GameObject floorNode = new GameObject("floorNode");
                    floorNode.transform.SetParent(floorParent);
                    // floorNode is anchored at the min-x, max-z corner, and tiles are placed from
                    // there toward +x and -z.
                    floorNode.transform.localPosition = new Vector3(startPos.x, 0, endPos.z);
                    // The tile size comes from the combined renderer bounds of the floor prefab.
                    // Rounding down gives the number of whole tiles on each axis, and the
                    // leftovers xDiff and zDiff are filled with scaled tiles. A 6 by 4 rectangle
                    // with 0.7 tiles gives 8 columns, 5 rows, xDiff 0.4 and zDiff 0.5.
                    Vector3 floorSize = GetMeshSize(floor);
                    int floorNumWidth = (int)(lengthRect / floorSize.x);
                    int floorNumHeight = (int)(widthRect / floorSize.z);
                    float xDiff = lengthRect - floorNumWidth * floorSize.x;
                    float zDiff = widthRect - floorNumHeight * floorSize.z;

                    // The first tile's center sits half a tile in from the anchor, at (0.35, 0,
                    // -0.35) for 0.7 tiles.
                    Vector3 fStartPos = new Vector3(floorSize.x * 0.5f, 0, -floorSize.z * 0.5f);
                    Vector3 floorPos = fStartPos;
                    // Both loops run one step past the whole-tile count, so the extra column and
                    // row hold the partial tiles: 9 by 6 cells in the example.
                    for (int zz = 0; zz < floorNumHeight + 1; zz++)
                    {
                        floorPos.z = fStartPos.z - floorSize.z * zz;
                        for (int xx = 0; xx < floorNumWidth + 1; xx++)
                        {
                            floorPos.x = fStartPos.x + floorSize.x * xx;
                            //x<floorNumWidth
                            if (xx < floorNumWidth && zz < floorNumHeight)
                            {
                                GameObject floor1 = GameObject.Instantiate(floor, floorNode.transform);
                                if (isHall)
                                {
                                    SetAllChildrenLayout(floor1.transform, 8, true);
                                }
                                else
                                {
                                    SetAllChildrenLayout(floor1.transform, 9, true);
                                }
                                floor1.transform.localPosition = floorPos;
                            }
                            //补x
                            float xRadio = xDiff / floorSize.x;
                            float zRadio = zDiff / floorSize.z;
                            // The last cell of each whole-tile row gets one tile squeezed to
                            // xRadio along x. Its center is shifted so it covers only the leftover
                            // xDiff next to the last whole tile.
                            if (xx == floorNumWidth && zz < floorNumHeight)
                            {
                                GameObject floor1 = GameObject.Instantiate(floor, floorNode.transform);
                                if (isHall)
                                {
                                    SetAllChildrenLayout(floor1.transform, 8, true);
                                }
                                else
                                {
                                    SetAllChildrenLayout(floor1.transform, 9, true);
                                }
                                Vector3 originScale = floor1.transform.localScale;
                                floor1.transform.localScale = new Vector3(xRadio, originScale.y, originScale.z);

                                floor1.transform.localPosition = new Vector3(floorPos.x - floorSize.x * 0.5f + xDiff * 0.5f, floorPos.y, floorPos.z);
                            }
                            //最下面一排
                            if (zz == floorNumHeight)
                            {
                                GameObject floor1 = GameObject.Instantiate(floor, floorNode.transform);
                                if (isHall)
                                {
                                    SetAllChildrenLayout(floor1.transform, 8, true);
                                }
                                else
                                {
                                    SetAllChildrenLayout(floor1.transform, 9, true);
                                }
                                Vector3 originScale = floor1.transform.localScale;
                                if (xx == floorNumWidth)
                                {
                                    floor1.transform.localScale = new Vector3(xRadio, originScale.y, zRadio);
                                    floor1.transform.localPosition = new Vector3(floorPos.x - floorSize.x * 0.5f + xDiff * 0.5f, floorPos.y, floorPos.z + floorSize.z * 0.5f - zDiff * 0.5f);
                                }
                                else
                                {
                                    floor1.transform.localScale = new Vector3(originScale.x, originScale.y, zRadio);
                                    floor1.transform.localPosition = new Vector3(floorPos.x, floorPos.y, floorPos.z + floorSize.z * 0.5f - zDiff * 0.5f);
                                }
                            }
                        }
                    }
                    // The whole floor of one rectangle is registered as one animated node,
                    // together with its size and column count.
                    AddHallTempList(HallAreaType.Floor, floorNode, lengthRect, widthRect, floorNumWidth + 1);

                    //生成灯光
                    //获取点光源的范围
                    float cLight = 10;
                    float lightRange = cLight * 0.5f;
                    //获取有多少个可以放置的光的数量
                    int xCount = (int)(lengthRect / cLight);
                    int zCount = (int)(widthRect / cLight);

                    // Lights hang at half the ceiling height: hallHeight 3000 gives y 1.5, which
                    // CreatePointLight turns into intensity 0.3.
                    float _lightY = r1.hallHeight * 0.001f * 0.5f;
                    Vector3 flightPos = new Vector3(startPos.x, _lightY, endPos.z);
                    // A rectangle shorter than 10 m on both sides gets one light at its center.
                    // One shorter only on one side gets a single row along the long side; any
                    // other gets a grid. Each run of lights is centered by splitting the leftover
                    // length evenly between the two ends.
                    if (lengthRect < cLight || widthRect < cLight)
                    {
                        if (lengthRect < cLight && widthRect < cLight)
                        {
                            Vector3 posZero = flightPos + new Vector3(lengthRect * 0.5f, 0, -widthRect * 0.5f);
                            CreatePointLight(lightRoot, posZero, _lightY);
                        }
                        else if (lengthRect < cLight)
                        {
                            // Width 25 gives zCount 2 and zDiffLight 2.5, so lights sit 7.5 and
                            // 17.5 m from the anchor along -z.
                            float zDiffLight = (widthRect - zCount * cLight) * 0.5f;
                            Vector3 posWidth = flightPos + new Vector3(lengthRect * 0.5f, 0, -(zDiffLight + cLight * 0.5f));
                            for (int i = 0; i < zCount; i++)
                            {
                                CreatePointLight(lightRoot, posWidth, _lightY);
                                posWidth.z -= cLight;
                            }
                        }
                        else if (widthRect < cLight)
                        {
                            float xDiffLight = (lengthRect - xCount * cLight) * 0.5f;
                            Vector3 posWidth = flightPos + new Vector3(xDiffLight + cLight * 0.5f, 0, -widthRect * 0.5f);
                            for (int i = 0; i < xCount; i++)
                            {
                                CreatePointLight(lightRoot, posWidth, _lightY);
                                posWidth.x += cLight;
                            }
                        }
                    }
                    else
                    {
                        // A 25 by 32 rectangle gives xCount 2, zCount 3, xDiffLight 2.5 and
                        // zDiffLight 1, so lights sit at x offsets 7.5 and 17.5 and z offsets -6,
                        // -16 and -26 from the anchor.
                        float xDiffLight = (lengthRect - xCount * cLight) * 0.5f;
                        float zDiffLight = (widthRect - zCount * cLight) * 0.5f;
                        Vector3 posZero = flightPos;
                        posZero.z -= (zDiffLight + cLight * 0.5f);
                        for (int i = 0; i < zCount; i++)
                        {
                            //当前行的第一个点
                            posZero.x = flightPos.x + xDiffLight + cLight * 0.5f;
                            for (int j = 0; j < xCount; j++)
                            {
                                CreatePointLight(lightRoot, posZero, _lightY);
                                posZero.x += cLight;
                            }
                            posZero.z -= cLight;
                        }
                    }
                    //合并光源去掉接近的
                    List<GameObject> dels = new List<GameObject>();
                    for (int i = 0; i < lightRoot.childCount; i++)
                    {
                        Transform tri = lightRoot.GetChild(i);
                        for (int j = i + 1; j < lightRoot.childCount; j++)
                        {
                            Transform trj = lightRoot.GetChild(j);
                            float dt = Vector3.Distance(tri.position, trj.position);
                            if (dt < lightRange && !dels.Contains(trj.gameObject))
                            {
                                dels.Add(trj.gameObject);
                            }
                        }
                    }
                    // Removal walks backwards over the same children. Because Destroy is deferred,
                    // the removed lights stay listed under lightRoot until the frame ends.
                    for (int i = lightRoot.childCount - 1; i >= 0; i--)
                    {
                        Transform trj = lightRoot.GetChild(i);
                        if (dels.Contains(trj.gameObject))
                        {
                            Destroy(trj.gameObject);
                        }
                    }
                    dels.Clear();
                }
            }
            // Runs for every rectangle, built or skipped. The next index gets an empty list, so
            // each rectangle is checked against the list of its own index.
            dicSaveRect[saveIndex].Add(item);
            saveIndex++; //每个子区增加一个保存子区域的List
            if (!dicSaveRect.ContainsKey(saveIndex))
            {
                dicSaveRect[saveIndex] = new List<Rect>();
            }
        }
    }


    //创建灯光点
    private void CreatePointLight(Transform parent, Vector3 pos, float height)
    {
        // The light is parented before localPosition is set, so pos is read in lightRoot's frame,
        // which moves with hall3DRoot.
        GameObject pointGo = new GameObject("Point");
        pointGo.transform.SetParent(parent);
        Light _lightC = pointGo.AddComponent<Light>();
        _lightC.type = LightType.Point;

        _lightC.renderMode = LightRenderMode.ForceVertex;
        float r = 0.5f, g = 0.5f, b = 0.5f;
        // The three weights add up to 1, so the gray value of the 0.5 channels is again 0.5 and
        // the light is mid gray.
        float gray = 0.212671f * r + 0.71516f * g + 0.072169f * b;
        b = gray; g = gray; r = gray;
        _lightC.color = new Color(r, g, b, 1);
        // Intensity is one fifth of the given height in metres: 1.5 gives 0.3.
        _lightC.intensity = height / 5;

        _lightC.cullingMask = 768;

        pointGo.transform.localPosition = pos;

    }

    //获取一个物体的网格大小
    Vector3 GetMeshSize(GameObject go)
    {
        if (go == null) return Vector3.zero;

        // The starting Bounds is a zero-size box at the origin, so the returned size always spans
        // the origin as well as every Renderer under go. A null go gives Vector3.zero, and a
        // prefab with no renderers gives zero size.
        Bounds bounds = new Bounds();

        Renderer[] renders = go.transform.GetComponentsInChildren<Renderer>();
        if (renders != null)
        {
            foreach (var item in renders)
            {
                bounds.Encapsulate(item.bounds);
            }
        }
        return bounds.size;
    }

    GameObject ComputeLayoutProperty(GameObject go, Transform parent, Quaternion rot, float height, bool isHall)
    {
        // The copy is placed at the local origin with rot and height, laid out by ComputePut and
        // given its layer; the caller then moves and scales it. The prefab must have a
        // LayoutDecProperty.
        GameObject fillObj1 = GameObject.Instantiate(go, parent);
        LayoutDecProperty layout = fillObj1.GetComponent<LayoutDecProperty>();
        layout.Height = height;
        layout.transform.localPosition = Vector3.zero;
        layout.transform.localRotation = rot;
        layout.ComputePut();

        if (isHall)
        {
            SetAllChildrenLayout(fillObj1.transform, 8);
        }
        else
        {
            SetAllChildrenLayout(fillObj1.transform, 9);
        }
        return fillObj1;
    }

    /// <summary>
    /// 预制体加载
    /// </summary>
    /// <param name="name">文件名</param>
    /// <returns></returns>
    private GameObject LoadNewPrefab(string name)
    {
        // The asset loader is tried first. Only when it returns null and the name is not empty is
        // a Resources path under ResRoot tried; null comes back when both fail.
        var thing = ThingManager.LoadHouseThingFromAsset(name, UtilityStruct.Instance.AssetRoot);
        if (thing == null && !string.IsNullOrEmpty(name))
        {
            thing = Resources.Load<GameObject>(UtilityStruct.Instance.ResRoot + name);
        }

        return thing;
    }

    /// <summary>
    /// 获取该点所在区域的大厅高度
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public static float GetHeightContainPosWithRegion(Vector3 pos)
    {
        // Returns the raw hallHeight, in millimetres, of the region that contains pos. A point
        // outside every region gets the first region's height, and which region is first changes
        // when DivdeAreaShape sorts regionList.
        CRRegion r1 = CloseRegionManager.Instance.hallLayout.GetRegionIncludePoint(pos);
        if (r1 != null)
        {
            return r1.hallHeight;
        }
        return CloseRegionManager.Instance.hallLayout.regionList[0].hallHeight;
    }

    /// <summary>
    ///  设置所有子节点的层级
    /// </summary>
    /// <param name="node"></param>
    void SetAllChildrenLayout(Transform node, int layout, bool isSetTag = false)
    {
        // GetComponentsInChildren includes node itself but skips inactive children, so inactive
        // descendants keep their layer and tag. Setting the tag needs hallroof to exist in the
        // project's tag list.
        Transform[] allChildren = node.GetComponentsInChildren<Transform>();
        foreach (Transform child in allChildren)
        {
            child.gameObject.layer = layout;
            if (isSetTag)
            {
                child.gameObject.tag = "hallroof";
            }
        }
    }

    #region//墙体和门相关

    /// <summary>
    /// 创建碰撞盒子
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="pos"></param>
    /// <param name="size"></param>
    /// <param name="name"></param>
    GameObject CreateCollisionBox(Transform parent, Vector3 pos, Vector3 size, string name = "CollisionBox")
    {
        // A BoxCollider's default size is one unit, so localScale alone sets the box dimensions;
        // the caller sets the rotation.
        GameObject obj = new GameObject(name);
        obj.AddComponent<BoxCollider>();
        obj.transform.parent = parent;
        obj.transform.localPosition = pos;
        obj.transform.localScale = size;
        return obj;
    }
    /// <summary>
    /// 外墙上添加内障碍物(不会去处理背后&侧面的悬空)
    /// </summary>
    /// <param name="parent"></param>
    private void CreateWallSupportSpecial(Transform parent)
    {
        // Walks each region's edges in point order, with the last point closing back to the first,
        // and builds wall pieces for every edge that is not a door wall, leaving gaps for doors.
        // The region's pillars and SkyElement pieces follow, and doors are placed only after every
        // region is done.
        List<CRThing> rThingList = CloseRegionManager.Instance.hallLayout.thingList;
        List<CRRegion> rList = CloseRegionManager.Instance.hallLayout.regionList;

        foreach (CRRegion rRegion in rList)
        {
            //当前区域是否是沙盘区
            bool isHall = false;
            if (rRegion.hallClass == 1)
            {
                isHall = true;
            }

            // Region heights are millimetres; this height, in metres, is used for all models of
            // the region.
            float height = rRegion.hallHeight * 0.001f;

            //创建生长动画关键帧
            GrowHallManager.Instance.CreateHallAreaAni(rRegion);

            // lastDir and the two lastWall values carry the previous edge into the next pass for
            // the corner tests.
            Vector2 lastDir = Vector2.zero;
            Vector2 lastWallDir = Vector2.zero;
            Vector2 lastPosWall = Vector2.zero;
            bool isAddConern = false;
            for (int i = 0; i < rRegion.withPoints.Count; i++)
            {
                CRPoint start = rRegion.withPoints[i];
                CRPoint end = (i < rRegion.withPoints.Count - 1) ? rRegion.withPoints[i + 1] : rRegion.withPoints[0];

                Vector3 startPos = new Vector3(start.x, 0, start.y) * 0.001f;
                Vector2 dir = (end.point - start.point).normalized;
                // The angle is measured from -x and takes the sign of the edge's y direction,
                // since the cross product's z equals dir.y here. So dir (0, 1) gives 90, (1, 0)
                // gives 180 and (0, -1) gives -90.
                Vector3 cross = Vector3.Cross(dir, new Vector3(-1, 0, 0));
                float angle = Vector3.Angle(dir, new Vector3(-1, 0, 0));

                if (cross.z < 0)
                {
                    angle *= -1;
                }

                bool isLarge180 = false;
                if (lastDir != Vector2.zero)
                {
                    // A positive z of lastDir × dir, a counter-clockwise turn in the layout plane,
                    // flags the corner at this edge's start. The flag is passed on so the wall
                    // gets a 0.2 m corner strip.
                    if (Vector3.Cross(lastDir, dir).z > 0)
                    {
                        isLarge180 = true;//大于180度角
                    }
                }
                lastDir = dir;

                //添加门的侧面墙面
                int wallIndex = 0;
                // wallIndex 1 and 2 mark door-related edges. No wall pieces are built for either,
                // and only wallIndex 2 gets an invisible collider across the whole edge.
                string wallStyle = CloseRegionManager.Instance.hallLayout.GetWallDecoStyle(start, end, out wallIndex);
                bool isSideDoorWall = wallIndex == 1;
                bool isSelfDoorWall = wallIndex == 2;
                if (isSideDoorWall || isSelfDoorWall)
                {
                    if (isSelfDoorWall)
                    {
                        //门的本身位置
                        Vector3 bodyPos = new Vector3((start.x + end.x) * 0.5f, 0, (start.y + end.y) * 0.5f) * 0.001f;
                        bodyPos.y = height * 0.5f;

                        //门本身长宽度
                        Vector3 size = new Vector3((end.point - start.point).magnitude * 0.001f, height, WallThickness);
                        // The collider sits at the edge midpoint, half the hall height up. It is
                        // as long as the edge, as tall as the hall and WallThickness deep, turned
                        // by the edge angle, and hangs directly under hall3DRoot.
                        CreateCollisionBox(hall3DRoot, bodyPos, size, "InvisibleWall").transform.localRotation = Quaternion.Euler(0, angle, 0);
                    }

                    // After a door edge, the next edge is checked for a corner strip and gets no
                    // large-angle flag, because lastDir is cleared.
                    isAddConern = true;
                    lastDir = Vector2.zero;
                    lastPosWall = start.point;
                    lastWallDir = end.point - start.point;
                    continue;
                }

                if (isAddConern)
                {
                    // The corner check applies only where three or more lines meet at this edge's
                    // start.
                    if (start.withLines.Count >= 3)
                    {
                        // lastPosWall plus lastWallDir is the door edge's end, which is this
                        // edge's start, and curRight points back along the door edge. The skip
                        // below drops the door edge itself.
                        Vector2 preNodeDir = lastPosWall + lastWallDir;
                        Vector2 curRight = -lastWallDir.normalized;

                        List<Vector2> rl = new List<Vector2>();
                        List<Vector2> ll = new List<Vector2>();
                        for (int jj = 0; jj < start.withLines.Count; jj++)
                        {
                            CRLine line = start.withLines[jj];
                            //跳过相连的点
                            if ((PointEqual(line.p1.point, preNodeDir) && PointEqual(line.p2.point, lastPosWall)) ||
                                (PointEqual(line.p2.point, preNodeDir) && PointEqual(line.p1.point, lastPosWall)))
                            {
                                continue;
                            }

                            Vector2 dd = Vector2.zero;
                            if (start == line.p1)
                            {
                                dd = (line.p2.point - line.p1.point).normalized;
                            }
                            else
                            {
                                dd = (line.p1.point - line.p2.point).normalized;
                            }

                            // Each other line leaving the point is sorted by the sign of curRight
                            // × dd. For curRight (-1, 0), a line going (0, 1) has z -1 and goes to
                            // ll; one going (0.71, -0.71) has z 0.71 and goes to rl.
                            cross = Vector3.Cross(curRight, dd);
                            if (cross.z > 0)
                            {
                                rl.Add(dd);//右侧向量
                            }
                            else
                            {
                                ll.Add(dd);//左侧向量
                            }
                        }

                        // Lines are needed on both sides. On each side the smallest angle to
                        // curRight is taken, and a strip is added when the two angles sum past
                        // 180. In the example they are 90 and 135, sum 225, so the strip is made;
                        // a straight line across, at 90 and 90, gets none.
                        if (rl.Count > 0 && ll.Count > 0)
                        {
                            float maxAngel = float.MaxValue;
                            float maxAngel2 = float.MaxValue;
                            for (int k1 = 0; k1 < rl.Count; k1++)
                            {
                                float lrAngel = Vector2.Angle(curRight, rl[k1]);
                                if (lrAngel < maxAngel)
                                {
                                    maxAngel = lrAngel;
                                }
                            }

                            for (int k2 = 0; k2 < ll.Count; k2++)
                            {
                                float rlAngel = Vector2.Angle(curRight, ll[k2]);
                                if (rlAngel < maxAngel2)
                                {
                                    maxAngel2 = rlAngel;
                                }
                            }

                            if (maxAngel + maxAngel2 > 180)
                            {
                                FillInVisableCornerSpecial(wallStyle, parent, startPos, height, angle, isHall);
                            }
                        }
                    }
                    isAddConern = false;
                }

                // This edge becomes the previous wall for the next pass's corner test.
                lastPosWall = start.point;
                lastWallDir = end.point - start.point;
                List<CRThing> doorObjThings = new List<CRThing>(); //正透
                for (int d = 0; d < rThingList.Count; d++)
                {
                    if (rThingList[d].isDoor())
                    {
                        CRThing p2 = rThingList[d];
                        // A door is cut into this edge only while its tempNum is above 0, and each
                        // cut uses up one count. CreateDoorSupportSpecial runs later and treats
                        // tempNum 0 differently from other values, so it sees the counts left
                        // here.
                        if (p2.tempNum > 0 && CRUtility.IsInRectangle(p2.position, start.point, end.point))
                        {
                            doorObjThings.Add(p2);
                            p2.tempNum--;
                        }
                    }
                }

                if (doorObjThings.Count > 0)
                {
                    //距离最近的排在前面
                    float[] floats = new float[doorObjThings.Count];
                    int[] lists = new int[doorObjThings.Count];
                    for (int j = 0; j < doorObjThings.Count; j++)
                    {
                        lists[j] = j;
                        floats[j] = Vector2.Distance(start.point, doorObjThings[j].position);
                    }
                    //冒泡排序
                    for (int j = 0; j < floats.Length; j++)
                    {
                        for (int k = 0; k < floats.Length - 1 - j; k++)
                        {
                            if (floats[k] > floats[k + 1])
                            {
                                float a1 = floats[k + 1];
                                floats[k + 1] = floats[k];
                                floats[k] = a1;

                                int a2 = lists[k + 1];
                                lists[k + 1] = lists[k];
                                lists[k] = a2;
                            }
                        }
                    }

                    List<CRThing> thingList = new List<CRThing>();
                    for (int mm = 0; mm < lists.Length; mm++)
                    {
                        int oo = lists[mm];
                        thingList.Add(doorObjThings[oo]);
                    }

                    Vector2 tPos = start.point;//目录所在位置
                    float length = 0;
                    for (int j = 0; j < thingList.Count; j++)
                    {
                        CRThing doorThing = thingList[j];

                        // The door's near side along dir is its center minus half its width. The
                        // wall runs from the current position to that point, then the position
                        // jumps past the door. For an edge from 0 to 10000 along x with one door
                        // at 4000, width 1000, that gives 3.5 m of wall, then 5.5 m from 4.5 to
                        // 10.
                        Vector2 tDoorLeftPos = doorThing.position - dir * (doorThing.sizeX * 0.5f);
                        length = (tDoorLeftPos - tPos).magnitude * 0.001f;
                        CreateWallTemplateSupportSpecial(wallStyle, parent, startPos, length, height, angle, isHall, isLarge180);

                        tPos = tDoorLeftPos + dir * doorThing.sizeX;
                        startPos.x = tPos.x * 0.001f;
                        startPos.z = tPos.y * 0.001f;
                    }
                    // startPos is already in metres, so only the end point is scaled before the
                    // last piece is measured.
                    length = (new Vector2(startPos.x, startPos.z) - end.point * 0.001f).magnitude;
                    CreateWallTemplateSupportSpecial(wallStyle, parent, startPos, length, height, angle, isHall, isLarge180);
                }
                else
                {
                    // An edge with no doors gets one run of wall over its full length.
                    float length = (start.point - end.point).magnitude * 0.001f;
                    CreateWallTemplateSupportSpecial(wallStyle, parent, startPos, length, height, angle, isHall, isLarge180);
                }
            }

            //创建立柱
            Vector3 defaultPos = Vector3.zero;
            // Pillars and SkyElement things are placed only in the region that contains their
            // position, so each is built once even though this loop runs for every region.
            for (int i = 0; i < rThingList.Count; i++)
            {
                CRThing doorT = rThingList[i];
                if (doorT != null)
                {
                    if (rThingList[i].type == CRThingType.Pillar)
                    {
                        CRRegion rr1 = CloseRegionManager.Instance.hallLayout.GetRegionIncludePoint(doorT.position);
                        if (rr1 == rRegion)
                        {
                            CreatePillarByTemplate(pillar3DRoot, doorT, height, isHall, doorT.decoStyle);
                        }
                    }
                    else if (rThingList[i].type == CRThingType.SkyElement)
                    {
                        CRRegion rr1 = CloseRegionManager.Instance.hallLayout.GetRegionIncludePoint(doorT.position);
                        if (rr1 == rRegion)
                        {
                            // SkyElement pieces all use one fixed prefab, placed at the region's
                            // ceiling height with a fixed scale; no style lookup applies.
                            GameObject pillarPrefab = GameObject.Instantiate(Resources.Load<GameObject>("TestPrefabs/ceiling03"), pillar3DRoot);

                            Vector3 offSet = new Vector3(rThingList[i].position.x, rRegion.hallHeight, rThingList[i].position.y) * 0.001f;
                            if (i == 0)
                            {
                                defaultPos = offSet;
                            }
                            pillarPrefab.transform.localPosition = offSet;
                            pillarPrefab.transform.localScale = new Vector3(0.625f, 1, 0.5714286f);
                        }
                    }
                }
            }
        }

        //添加门
        CreateDoorSupportSpecial();
    }

    /// <summary>
    /// 判断2个点是否一样
    /// </summary>
    /// <param name="p0"></param>
    /// <param name="p1"></param>
    /// <returns></returns>
    private bool PointEqual(Vector2 p0, Vector2 p1)
    {  //判断点的坐标是否完全一样
        // Two points count as equal when both coordinates differ by less than 1 layout unit.
        if (Mathf.Abs(p0.x - p1.x) < 1 && Mathf.Abs(p0.y - p1.y) < 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 添加短的墙体
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="startPos"></param>
    /// <param name="height"></param>
    /// <param name="angle"></param>
    void CreateWallTemplateSupportSpecial(string styleName, Transform parent, Vector3 startPos, float length, float height, float angle, bool isHall, bool isAddConern)
    {
        //暂时只可以设置单砖模型(高度需要指定/(单位或墙砖)=x = n)
        //1m 补x  ======= 1m = nx + m(m < x)
        //3m 补x
        //墙体模板对象(继承LayoutDecProperty脚本组件)
        GameObject wall1 = null;//单wall 
        // wall2 is optional: without it the wall is a row of wall1 units, and with it wall1 and
        // wall2 alternate in pairs. fillObj is stretched over the leftovers, and the two pillar
        // prefabs go at unit boundaries.
        GameObject wall2 = null;

        GameObject fillObj = null;//单wall补充物体
        GameObject wallPillar1 = null;//墙直柱
        GameObject wallPillarBig = null;//墙大柱


        StyleHallTyple sTyple = UtilityStruct.Instance.GetHallTyple(HallElementType.Wall);
        if (sTyple != null)
        {
            // The requested style supplies all five prefabs. wall1, the big pillar and the fill
            // strip each fall back to the default style separately; wall2 and the small pillar
            // have no fallback. Nothing is built unless both wall1 and fillObj are found.
            StylePrefab prefab = sTyple.GetStylePrefab(styleName);
            if (prefab != null)
            {
                wall1 = LoadNewPrefab(prefab.template1Path);
                wall2 = LoadNewPrefab(prefab.template2Path);

                wallPillarBig = LoadNewPrefab(prefab.pillarTemp1Path);
                wallPillar1 = LoadNewPrefab(prefab.pillarTemp2Path);

                fillObj = LoadNewPrefab(prefab.fillTempPath);
            }
            if (wall1 == null)
            {
                prefab = sTyple.GetStylePrefab(string.Empty, true);
                if (prefab != null)
                {
                    //加载模型prefab
                    wall1 = LoadNewPrefab(prefab.template1Path);
                }
            }
            if (wallPillarBig == null)
            {
                prefab = sTyple.GetStylePrefab(string.Empty, true);
                if (prefab != null)
                {
                    //加载模型prefab
                    wallPillarBig = LoadNewPrefab(prefab.pillarTemp1Path);
                }
            }
            if (fillObj == null)
            {
                prefab = sTyple.GetStylePrefab(string.Empty, true);
                if (prefab != null)
                {
                    //加载模型prefab
                    fillObj = LoadNewPrefab(prefab.fillTempPath);
                }
            }
        }

        if (wall1 != null && fillObj != null)
        {

            // Every piece is turned by the edge angle and then moved from startPos along -right;
            // the distances in the comments below are metres along the wall from startPos.
            Quaternion qua = Quaternion.Euler(0, angle, 0);

            //单wall墙面拼接
            if (wall2 == null)
            {
                // With length 5 and 1.2 m units there are 4 units and 0.2 m left over, split into
                // two 0.1 m strips at the ends.
                float itemWidth = wall1.GetComponent<LayoutDecProperty>().Width;
                int item1Num = (int)(length / itemWidth);
                float notFillWidth = length - item1Num * itemWidth;

                if (item1Num > 0)
                {
                    GameObject fillUnit = ComputeLayoutProperty(wall1, parent, qua, height, isHall);
                    GameObject fillObj1 = ComputeLayoutProperty(fillObj, parent, qua, height, isHall);

                    //修改缩放值
                    float originFillObjXScale1 = fillObj1.transform.localScale.x;
                    fillObj1.transform.localScale = new Vector3(notFillWidth * 0.5f, fillObj1.transform.localScale.y, fillObj1.transform.localScale.z);

                    //修改纹理
                    ChangeFillMaterialTexture(fillObj1.transform, originFillObjXScale1, notFillWidth * 0.5f);

                    // The first strip is scaled to half the leftover and placed 0.1 m along the
                    // wall in the example.
                    fillObj1.transform.localPosition = startPos - fillObj1.transform.right * notFillWidth * 0.5f;

                    AddHallTempList(HallAreaType.Wall, fillObj1);

                    //首哥模型
                    GameObject startItem = null;
                    int count = 0;
                    // The big pillar template is made only when there are at least two units,
                    // because pillars go between units.
                    if (item1Num > 1)
                    {
                        startItem = ComputeLayoutProperty(wallPillarBig, parent, qua, height, isHall);
                    }

                    // startPostion is the center of the next unit: 0.7 for the first in the
                    // example, then 1.9, 3.1 and 4.3.
                    float startPostion = (notFillWidth + itemWidth) * 0.5f;
                    for (int i = 0; i < item1Num; i++)
                    {
                        if (i == 0)
                        {
                            // The optional 0.2 m corner strip is a rescaled copy of the first end
                            // strip, placed at startPos itself.
                            if (isAddConern)
                            {
                                //补充模型
                                GameObject FillObj = GameObject.Instantiate(fillObj1, parent);
                                float originFillObjXScale = FillObj.transform.localScale.x;
                                FillObj.transform.localScale = new Vector3(0.2f, FillObj.transform.localScale.y, FillObj.transform.localScale.z);

                                //修改纹理
                                ChangeFillMaterialTexture(FillObj.transform, originFillObjXScale, 0.2f);

                                FillObj.transform.localPosition = startPos;

                                AddHallTempList(HallAreaType.WallFill, FillObj);
                            }

                            fillUnit.transform.localPosition = startPos - fillUnit.transform.right * startPostion;
                            AddHallTempList(HallAreaType.Wall, fillUnit);

                            startPostion += itemWidth;
                            if (startItem != null)
                            {
                                // The first pillar sits on the boundary between units 1 and 2, 1.3
                                // m in the example, pushed 0.2 along the unit's forward axis.
                                startItem.transform.localPosition = startPos - fillUnit.transform.right * (startPostion - itemWidth * 0.5f) + fillUnit.transform.forward * 0.2f;
                                count++;
                                AddHallTempList(HallAreaType.WallPillar, startItem);
                            }
                        }
                        else
                        {
                            Transform fillTraC = GameObject.Instantiate(fillUnit.gameObject, parent).transform;
                            fillTraC.transform.localPosition = startPos - fillUnit.transform.right * startPostion;
                            AddHallTempList(HallAreaType.Wall, fillTraC.gameObject);

                            // The last unit moves startPostion on by only half a unit, so it ends
                            // at the far edge of the units: 4.9 in the example.
                            if (i == item1Num - 1)
                            {
                                startPostion += itemWidth * 0.5f;
                            }
                            else
                            {
                                startPostion += itemWidth;
                                if (startItem != null)
                                {
                                    // Later pillars go on the boundary after unit i only when
                                    // count is a multiple of pillarSpaceWall. With 5 units and a
                                    // spacing of 2, count is 1 at the second boundary and 2 at the
                                    // third, so pillars stand at the first and third boundaries.
                                    if (count % FindUIObject.pillarSpaceWall == 0)
                                    {
                                        Transform startItemTra = GameObject.Instantiate(startItem, parent).transform;
                                        startItemTra.localPosition = startPos - fillUnit.transform.right * (startPostion - itemWidth * 0.5f) + fillUnit.transform.forward * 0.2f;
                                        AddHallTempList(HallAreaType.WallPillar, startItemTra.gameObject);
                                    }
                                    count++;
                                }
                            }
                        }
                    }
                    // With a single unit the loop added a full width, so half a width is taken
                    // back to reach the unit's far edge: 0.7 + 1.2 - 0.6 = 1.3.
                    if (item1Num == 1)
                    {
                        startPostion -= itemWidth * 0.5f;
                    }
                    GameObject fillObj2 = ComputeLayoutProperty(fillObj, parent, qua, height, isHall);
                    float originFillObjXScale2 = fillObj2.transform.localScale.x;
                    fillObj2.transform.localScale = new Vector3(notFillWidth * 0.5f, fillObj2.transform.localScale.y, fillObj2.transform.localScale.z);

                    //修改纹理与尺寸相关联
                    ChangeFillMaterialTexture(fillObj2.transform, originFillObjXScale2, notFillWidth * 0.5f);

                    // The closing strip lands at startPostion plus half the leftover, which equals
                    // the full length: 4.9 + 0.1 = 5 in the example.
                    fillObj2.transform.localPosition = startPos - fillObj2.transform.right * startPostion - fillUnit.transform.right * notFillWidth * 0.5f;

                    AddHallTempList(HallAreaType.Wall, fillObj2);
                }
                else
                {
                    // When not even one unit fits, a single fill strip stretched to the whole
                    // length covers the wall.
                    GameObject fillObj2 = ComputeLayoutProperty(fillObj, parent, qua, height, isHall);
                    float originFillObjXScale2 = fillObj2.transform.localScale.x;
                    fillObj2.transform.localScale = new Vector3(length, fillObj2.transform.localScale.y, fillObj2.transform.localScale.z);

                    //修改纹理与尺寸相关联
                    ChangeFillMaterialTexture(fillObj2.transform, originFillObjXScale2, length);

                    fillObj2.transform.localPosition = startPos - fillObj2.transform.right * length;

                    AddHallTempList(HallAreaType.Wall, fillObj2);

                    if (isAddConern)
                    {
                        ///补充模型
                        GameObject FillObj = GameObject.Instantiate(fillObj2, parent);
                        float originFillObjXScale = FillObj.transform.localScale.x;
                        FillObj.transform.localScale = new Vector3(0.2f, FillObj.transform.localScale.y, FillObj.transform.localScale.z);

                        //修改纹理
                        ChangeFillMaterialTexture(FillObj.transform, originFillObjXScale, 0.2f);
                        FillObj.transform.localPosition = startPos;

                        AddHallTempList(HallAreaType.WallFill, FillObj);
                    }
                }
            }
            else
            {
                float item1Width = wall1.GetComponent<LayoutDecProperty>().Width;
                float item2Width = wall2.GetComponent<LayoutDecProperty>().Width;

                float sumWidth = item1Width + item2Width;
                // item1Num counts whole wall1+wall2 pairs. If one more wall1 fits after them it is
                // added (notFillWidth), and notFillWidth2 is what remains for the two end strips.
                int item1Num = (int)(length / sumWidth);

                float notFillWidth = 0;
                if (item1Num > 0)
                {
                    GameObject startItem = null;
                    int count = 0;
                    if (item1Num > 0)
                    {
                        startItem = ComputeLayoutProperty(wallPillarBig, parent, qua, height, isHall);
                    }
                    // An even pair count is split into two halves around the optional extra wall1
                    // so the pattern is mirrored. An odd count is laid in one run, with the extra
                    // wall1 at the far end.
                    if (item1Num % 2 == 0)
                    {
                        // With wall1 1 m, wall2 2 m and length 13.5, there are 4 pairs; 12 + 1 =
                        // 13 < 13.5, so an extra wall1 fits and 0.5 m remains, 0.25 at each end.
                        float clensDis = item1Num * sumWidth + item1Width;
                        if (clensDis < length)
                        {
                            notFillWidth = item1Width;
                        }
                        float notFillWidth2 = length - (item1Num * sumWidth + notFillWidth);

                        //预制体模板获取
                        GameObject fillUnit1 = ComputeLayoutProperty(wall1, parent, qua, height, isHall);
                        GameObject fillUnit2 = ComputeLayoutProperty(wall2, parent, qua, height, isHall);
                        GameObject fillObj1 = ComputeLayoutProperty(fillObj, parent, qua, height, isHall);

                        //修改缩放值
                        float originFillObjXScale1 = fillObj1.transform.localScale.x;
                        fillObj1.transform.localScale = new Vector3(notFillWidth2 * 0.5f, fillObj1.transform.localScale.y, fillObj1.transform.localScale.z);

                        //修改纹理
                        ChangeFillMaterialTexture(fillObj1.transform, originFillObjXScale1, notFillWidth2 * 0.5f);

                        fillObj1.transform.localPosition = startPos - fillObj1.transform.right * notFillWidth2 * 0.5f;

                        AddHallTempList(HallAreaType.Wall, fillObj1);
                        // startPostion starts at the center of the first wall1, 0.75 in the
                        // example; during the first half it always marks the current pair's wall1
                        // center.
                        float startPostion = (notFillWidth2 + item1Width) * 0.5f;

                        // halfNum pairs go before the middle and item2Num after it, in reverse
                        // order: 2 and 2 in the example.
                        int halfNum = item1Num / 2;
                        int item2Num = item1Num - halfNum;

                        GameObject start2Item = null;
                        // The small pillar template exists only with at least two pairs per half.
                        // It marks the boundary between pairs, while the big pillar marks the
                        // boundary inside each pair.
                        if (halfNum > 1)
                        {
                            start2Item = ComputeLayoutProperty(wallPillar1, parent, qua, height, isHall);
                        }

                        for (int j = 0; j < halfNum; j++)
                        {
                            if (j == 0)
                            {
                                if (isAddConern)
                                {
                                    //补充模型
                                    GameObject FillObj = GameObject.Instantiate(fillObj1, parent);
                                    float originFillObjXScale = FillObj.transform.localScale.x;
                                    FillObj.transform.localScale = new Vector3(0.2f, FillObj.transform.localScale.y, FillObj.transform.localScale.z);

                                    //修改纹理
                                    ChangeFillMaterialTexture(FillObj.transform, originFillObjXScale, 0.2f);

                                    FillObj.transform.localPosition = startPos;

                                    AddHallTempList(HallAreaType.WallFill, FillObj);
                                }

                                fillUnit1.transform.localPosition = startPos - fillUnit1.transform.right * startPostion;
                                AddHallTempList(HallAreaType.Wall, fillUnit1);

                                if (startItem != null)
                                {
                                    // The big pillar sits between wall1 and wall2 of the pair: at
                                    // 1.25 in the example, with wall1 centered at 0.75 and wall2
                                    // at 2.25.
                                    startItem.transform.localPosition = startPos - startItem.transform.right * (startPostion + item1Width * 0.5f) + startItem.transform.forward * 0.2f;
                                    AddHallTempList(HallAreaType.WallPillar, startItem);
                                }

                                fillUnit2.transform.localPosition = startPos - fillUnit1.transform.right * (startPostion + sumWidth * 0.5f);
                                AddHallTempList(HallAreaType.Wall, fillUnit2);

                                startPostion += sumWidth;
                            }
                            else
                            {
                                Transform fillTraC1 = GameObject.Instantiate(fillUnit1.gameObject, parent).transform;
                                fillTraC1.transform.localPosition = startPos - fillUnit1.transform.right * startPostion;
                                AddHallTempList(HallAreaType.Wall, fillTraC1.gameObject);

                                Transform fillTraC2 = GameObject.Instantiate(fillUnit2.gameObject, parent).transform;
                                fillTraC2.transform.localPosition = startPos - fillUnit1.transform.right * (startPostion + sumWidth * 0.5f);
                                AddHallTempList(HallAreaType.Wall, fillTraC2.gameObject);

                                if (j == halfNum - 1)
                                {
                                    if (start2Item != null)
                                    {
                                        // The first small pillar placed at a pair boundary is the
                                        // template itself; later ones are copies. In the example
                                        // it lands at 3.25.
                                        if (j > 1)
                                        {
                                            GameObject startItem3 = GameObject.Instantiate(start2Item, parent);
                                            startItem3.transform.localPosition = startPos - startItem3.transform.right * (startPostion - item1Width * 0.5f) + startItem3.transform.forward * 0.2f;
                                            AddHallTempList(HallAreaType.WallPillar, startItem3);
                                            count++;
                                        }
                                        else
                                        {
                                            start2Item.transform.localPosition = startPos - start2Item.transform.right * (startPostion - item1Width * 0.5f) + start2Item.transform.forward * 0.2f;
                                            AddHallTempList(HallAreaType.WallPillar, start2Item);
                                            count++;
                                        }
                                    }

                                    if (startItem != null)
                                    {
                                        GameObject startItem2 = GameObject.Instantiate(startItem, parent);
                                        startItem2.transform.localPosition = startPos - startItem2.transform.right * (startPostion + item1Width * 0.5f) + startItem2.transform.forward * 0.2f;
                                        AddHallTempList(HallAreaType.WallPillar, startItem2);
                                    }
                                    // After the last pair of the first half, startPostion moves
                                    // from its wall1 center to the pair's far edge: 3.75 + 0.5 + 2
                                    // = 6.25.
                                    startPostion += item1Width * 0.5f + item2Width;
                                }
                                else
                                {
                                    if (start2Item != null)
                                    {
                                        if (j > 1)
                                        {
                                            GameObject startItem3 = GameObject.Instantiate(start2Item, parent);
                                            startItem3.transform.localPosition = startPos - startItem3.transform.right * (startPostion - item1Width * 0.5f) + startItem3.transform.forward * 0.2f;
                                            AddHallTempList(HallAreaType.WallPillar, startItem3);
                                            count++;
                                        }
                                        else
                                        {
                                            start2Item.transform.localPosition = startPos - start2Item.transform.right * (startPostion - item1Width * 0.5f) + start2Item.transform.forward * 0.2f;
                                            AddHallTempList(HallAreaType.WallPillar, start2Item);
                                            count++;
                                        }
                                    }

                                    if (startItem != null)
                                    {
                                        GameObject startItem2 = GameObject.Instantiate(startItem, parent);
                                        startItem2.transform.localPosition = startPos - startItem2.transform.right * (startPostion + item1Width * 0.5f) + startItem2.transform.forward * 0.2f;
                                        AddHallTempList(HallAreaType.WallPillar, startItem2);
                                    }

                                    startPostion += sumWidth;
                                }
                            }
                        }

                        // With one pair per half the loop added only a full pair width, so half a
                        // wall1 is taken back to reach the same far edge.
                        if (halfNum == 1)
                        {
                            startPostion -= item1Width * 0.5f;
                        }

                        // The extra middle wall1 starts at the big-pillar position and spans 6.25
                        // to 7.25 in the example.
                        if (clensDis < length)
                        {
                            if (startItem != null)
                            {
                                GameObject startItem3 = GameObject.Instantiate(startItem, parent);
                                startItem3.transform.localPosition = startPos - startItem3.transform.right * startPostion + startItem3.transform.forward * 0.2f;
                                AddHallTempList(HallAreaType.WallPillar, startItem3);
                            }

                            Transform fillTraC = GameObject.Instantiate(fillUnit1.gameObject, parent).transform;
                            fillTraC.transform.localPosition = startPos - fillUnit1.transform.right * (startPostion + item1Width * 0.5f);
                            AddHallTempList(HallAreaType.Wall, fillTraC.gameObject);
                            startPostion += item1Width;
                        }

                        // In the second half startPostion marks the left edge of each pair, laid
                        // as wall2 then wall1: wall2 at 8.25 and wall1 at 9.75, then wall2 at
                        // 11.25 and wall1 at 12.75.
                        for (int j = 0; j < item2Num; j++)
                        {
                            if (start2Item != null)
                            {
                                // count is above 0 once the template was placed in the first half,
                                // and then every pair boundary gets a copy; otherwise the template
                                // itself is moved here.
                                if (count > 0)
                                {
                                    GameObject startItem3 = GameObject.Instantiate(start2Item, parent);
                                    startItem3.transform.localPosition = startPos - startItem3.transform.right * startPostion + startItem3.transform.forward * 0.2f;
                                    AddHallTempList(HallAreaType.WallPillar, startItem3);
                                }
                                else
                                {
                                    start2Item.transform.localPosition = startPos - start2Item.transform.right * startPostion + start2Item.transform.forward * 0.2f;
                                    AddHallTempList(HallAreaType.WallPillar, start2Item);
                                }
                            }

                            if (startItem != null)
                            {
                                GameObject startItem2 = GameObject.Instantiate(startItem, parent);
                                startItem2.transform.localPosition = startPos - startItem2.transform.right * (startPostion + item2Width) + startItem2.transform.forward * 0.2f;
                                AddHallTempList(HallAreaType.WallPillar, startItem2);
                            }

                            Transform fillTraC1 = GameObject.Instantiate(fillUnit2.gameObject, parent).transform;
                            fillTraC1.transform.localPosition = startPos - fillUnit1.transform.right * (startPostion + item2Width * 0.5f);
                            AddHallTempList(HallAreaType.Wall, fillTraC1.gameObject);

                            Transform fillTraC2 = GameObject.Instantiate(fillUnit1.gameObject, parent).transform;
                            fillTraC2.transform.localPosition = startPos - fillUnit1.transform.right * (startPostion + item2Width + item1Width * 0.5f);
                            AddHallTempList(HallAreaType.Wall, fillTraC2.gameObject);

                            startPostion += sumWidth;
                        }

                        // The closing strip keeps the first strip's scale and lands at the full
                        // length: 13.25 + 0.25 = 13.5.
                        GameObject fillObj3 = GameObject.Instantiate(fillObj1, parent);
                        fillObj3.transform.localPosition = startPos - fillObj1.transform.right * startPostion - fillUnit1.transform.right * notFillWidth2 * 0.5f;
                        AddHallTempList(HallAreaType.Wall, fillObj3);
                    }
                    else
                    {
                        // With wall1 1, wall2 2 and length 10 there are 3 pairs; 9 + 1 = 10 is not
                        // below 10, so no extra wall1 is added and a 0.5 m strip goes at each end.
                        GameObject start2Item = null;
                        if (item1Num > 1)
                        {
                            start2Item = ComputeLayoutProperty(wallPillar1, parent, qua, height, isHall);
                        }

                        float clensDis = item1Num * sumWidth + item1Width;
                        if (clensDis < length)
                        {
                            notFillWidth = item1Width;
                        }
                        float notFillWidth2 = length - (item1Num * sumWidth + notFillWidth);

                        //预制体模板获取
                        GameObject fillUnit1 = ComputeLayoutProperty(wall1, parent, qua, height, isHall);
                        GameObject fillUnit2 = ComputeLayoutProperty(wall2, parent, qua, height, isHall);
                        GameObject fillObj1 = ComputeLayoutProperty(fillObj, parent, qua, height, isHall);

                        //修改缩放值
                        float originFillObjXScale1 = fillObj1.transform.localScale.x;
                        fillObj1.transform.localScale = new Vector3(notFillWidth2 * 0.5f, fillObj1.transform.localScale.y, fillObj1.transform.localScale.z);

                        //修改纹理
                        ChangeFillMaterialTexture(fillObj1.transform, originFillObjXScale1, notFillWidth2 * 0.5f);

                        fillObj1.transform.localPosition = startPos - fillObj1.transform.right * notFillWidth2 * 0.5f;

                        AddHallTempList(HallAreaType.Wall, fillObj1);
                        float startPostion = (notFillWidth2 + item1Width) * 0.5f;

                        // In that example the pairs have wall1 centered at 1, 4 and 7 and wall2 at
                        // 2.5, 5.5 and 8.5. After the last pair startPostion becomes 9.5, and the
                        // closing strip lands at 10.
                        for (int j = 0; j < item1Num; j++)
                        {
                            if (j == 0)
                            {
                                if (isAddConern)
                                {
                                    //补充模型
                                    GameObject FillObj = GameObject.Instantiate(fillObj1, parent);
                                    float originFillObjXScale = FillObj.transform.localScale.x;
                                    FillObj.transform.localScale = new Vector3(0.2f, FillObj.transform.localScale.y, FillObj.transform.localScale.z);

                                    //修改纹理
                                    ChangeFillMaterialTexture(FillObj.transform, originFillObjXScale, 0.2f);

                                    FillObj.transform.localPosition = startPos;

                                    AddHallTempList(HallAreaType.WallFill, FillObj);
                                }

                                fillUnit1.transform.localPosition = startPos - fillUnit1.transform.right * startPostion;
                                AddHallTempList(HallAreaType.Wall, fillUnit1);

                                if (startItem != null)
                                {
                                    startItem.transform.localPosition = startPos - startItem.transform.right * (startPostion + item1Width * 0.5f) + startItem.transform.forward * 0.2f;
                                    AddHallTempList(HallAreaType.WallPillar, startItem);
                                }

                                fillUnit2.transform.localPosition = startPos - fillUnit1.transform.right * (startPostion + sumWidth * 0.5f);
                                AddHallTempList(HallAreaType.Wall, fillUnit2);

                                startPostion += sumWidth;
                            }
                            else
                            {
                                Transform fillTraC1 = GameObject.Instantiate(fillUnit1.gameObject, parent).transform;
                                fillTraC1.transform.localPosition = startPos - fillUnit1.transform.right * startPostion;
                                AddHallTempList(HallAreaType.Wall, fillTraC1.gameObject);

                                Transform fillTraC2 = GameObject.Instantiate(fillUnit2.gameObject, parent).transform;
                                fillTraC2.transform.localPosition = startPos - fillUnit1.transform.right * (startPostion + sumWidth * 0.5f);
                                AddHallTempList(HallAreaType.Wall, fillTraC2.gameObject);

                                // The boundary before the last pair always gets a copy of the
                                // small pillar. At earlier boundaries the first placement moves
                                // the template and later ones copy it.
                                if (j == item1Num - 1)
                                {
                                    if (start2Item != null)
                                    {
                                        GameObject startItem3 = GameObject.Instantiate(start2Item, parent);
                                        startItem3.transform.localPosition = startPos - startItem3.transform.right * (startPostion - item1Width * 0.5f) + startItem3.transform.forward * 0.2f;
                                        AddHallTempList(HallAreaType.WallPillar, startItem3);
                                    }

                                    if (startItem != null)
                                    {
                                        GameObject startItem2 = GameObject.Instantiate(startItem, parent);
                                        startItem2.transform.localPosition = startPos - startItem2.transform.right * (startPostion + item1Width * 0.5f) + startItem2.transform.forward * 0.2f;
                                        AddHallTempList(HallAreaType.WallPillar, startItem2);
                                    }

                                    startPostion += item1Width * 0.5f + item2Width;
                                }
                                else
                                {
                                    if (start2Item != null)
                                    {
                                        if (j > 1)
                                        {
                                            GameObject startItem3 = GameObject.Instantiate(start2Item, parent);
                                            startItem3.transform.localPosition = startPos - startItem3.transform.right * (startPostion - item1Width * 0.5f) + startItem3.transform.forward * 0.2f;
                                            AddHallTempList(HallAreaType.WallPillar, startItem3);
                                        }
                                        else
                                        {
                                            start2Item.transform.localPosition = startPos - start2Item.transform.right * (startPostion - item1Width * 0.5f) + start2Item.transform.forward * 0.2f;
                                            AddHallTempList(HallAreaType.WallPillar, start2Item);
                                        }
                                    }

                                    if (startItem != null)
                                    {
                                        GameObject startItem2 = GameObject.Instantiate(startItem, parent);
                                        startItem2.transform.localPosition = startPos - startItem2.transform.right * (startPostion + item1Width * 0.5f) + startItem2.transform.forward * 0.2f;
                                        AddHallTempList(HallAreaType.WallPillar, startItem2);
                                    }

                                    startPostion += sumWidth;
                                }
                            }
                        }
                        if (item1Num == 1)
                        {
                            startPostion -= item1Width * 0.5f;
                        }

                        if (clensDis < length)
                        {
                            if (startItem != null)
                            {
                                GameObject startItem3 = GameObject.Instantiate(startItem, parent);
                                startItem3.transform.localPosition = startPos - startItem3.transform.right * startPostion + startItem3.transform.forward * 0.2f;
                                AddHallTempList(HallAreaType.WallPillar, startItem3);
                            }

                            Transform fillTraC = GameObject.Instantiate(fillUnit1.gameObject, parent).transform;
                            fillTraC.transform.localPosition = startPos - fillUnit1.transform.right * (startPostion + item1Width * 0.5f);
                            AddHallTempList(HallAreaType.Wall, fillTraC.gameObject);
                            startPostion += item1Width;
                        }

                        GameObject fillObj3 = GameObject.Instantiate(fillObj1, parent);
                        fillObj3.transform.localPosition = startPos - fillObj1.transform.right * startPostion - fillUnit1.transform.right * notFillWidth2 * 0.5f;
                        AddHallTempList(HallAreaType.Wall, fillObj3);
                    }
                }
                else if (item1Width < length)
                {
                    // No full pair fits but wall1 does, so one wall1 is centered with equal strips
                    // on both sides. With wall1 1, wall2 2 and length 2.5, 1.5 m remains: two 0.75
                    // strips, with wall1 spanning 0.75 to 1.75.
                    float diffWidth = length - item1Width;
                    //预制体模板获取
                    GameObject fillUnit1 = ComputeLayoutProperty(wall1, parent, qua, height, isHall);
                    GameObject fillObj1 = ComputeLayoutProperty(fillObj, parent, qua, height, isHall);

                    //修改缩放值
                    float originFillObjXScale1 = fillObj1.transform.localScale.x;
                    fillObj1.transform.localScale = new Vector3(diffWidth * 0.5f, fillObj1.transform.localScale.y, fillObj1.transform.localScale.z);

                    //修改纹理
                    ChangeFillMaterialTexture(fillObj1.transform, originFillObjXScale1, diffWidth * 0.5f);

                    fillObj1.transform.localPosition = startPos - fillObj1.transform.right * diffWidth * 0.5f;

                    AddHallTempList(HallAreaType.Wall, fillObj1);
                    float startPostion = (diffWidth + item1Width) * 0.5f;

                    fillUnit1.transform.localPosition = startPos - fillUnit1.transform.right * startPostion;
                    AddHallTempList(HallAreaType.Wall, fillUnit1);

                    startPostion += item1Width * 0.5f;
                    GameObject fillObj3 = GameObject.Instantiate(fillObj1, parent);
                    fillObj3.transform.localPosition = startPos - fillObj1.transform.right * startPostion - fillUnit1.transform.right * diffWidth * 0.5f;

                    AddHallTempList(HallAreaType.Wall, fillObj3);

                    if (isAddConern)
                    {
                        //补充模型
                        GameObject FillObj = GameObject.Instantiate(fillObj1, parent);
                        FillObj.transform.localScale = new Vector3(0.2f, FillObj.transform.localScale.y, FillObj.transform.localScale.z);
                        FillObj.transform.localPosition = startPos;

                        AddHallTempList(HallAreaType.WallFill, FillObj);
                    }
                }
                else if (item2Width < length)
                {
                    // The same centering, with wall2, when only wall2 is shorter than the length.
                    float diffWidth = length - item2Width;
                    GameObject fillUnit1 = ComputeLayoutProperty(wall2, parent, qua, height, isHall);
                    GameObject fillObj1 = ComputeLayoutProperty(fillObj, parent, qua, height, isHall);

                    //修改缩放值
                    float originFillObjXScale1 = fillObj1.transform.localScale.x;
                    fillObj1.transform.localScale = new Vector3(diffWidth * 0.5f, fillObj1.transform.localScale.y, fillObj1.transform.localScale.z);

                    //修改纹理
                    ChangeFillMaterialTexture(fillObj1.transform, originFillObjXScale1, diffWidth * 0.5f);

                    fillObj1.transform.localPosition = startPos - fillObj1.transform.right * diffWidth * 0.5f;

                    AddHallTempList(HallAreaType.Wall, fillObj1);
                    float startPostion = (diffWidth + item2Width) * 0.5f;

                    fillUnit1.transform.localPosition = startPos - fillUnit1.transform.right * startPostion;
                    AddHallTempList(HallAreaType.Wall, fillUnit1);

                    startPostion += item2Width * 0.5f;
                    GameObject fillObj3 = GameObject.Instantiate(fillObj1, parent);
                    fillObj3.transform.localPosition = startPos - fillObj1.transform.right * startPostion - fillUnit1.transform.right * diffWidth * 0.5f;

                    AddHallTempList(HallAreaType.Wall, fillObj3);

                    if (isAddConern)
                    {
                        //补充模型
                        GameObject FillObj = GameObject.Instantiate(fillObj1, parent);
                        float originFillObjXScale = FillObj.transform.localScale.x;
                        FillObj.transform.localScale = new Vector3(0.2f, FillObj.transform.localScale.y, FillObj.transform.localScale.z);

                        //修改纹理
                        ChangeFillMaterialTexture(FillObj.transform, originFillObjXScale, 0.2f);

                        FillObj.transform.localPosition = startPos;

                        AddHallTempList(HallAreaType.WallFill, FillObj);
                    }
                }
                else
                {
                    // Neither unit fits, so one strip is stretched over the whole length.
                    GameObject fillObj2 = ComputeLayoutProperty(fillObj, parent, qua, height, isHall);
                    float originFillObjXScale2 = fillObj2.transform.localScale.x;
                    fillObj2.transform.localScale = new Vector3(length, fillObj2.transform.localScale.y, fillObj2.transform.localScale.z);

                    //修改纹理与尺寸相关联
                    ChangeFillMaterialTexture(fillObj2.transform, originFillObjXScale2, length);

                    fillObj2.transform.localPosition = startPos - fillObj2.transform.right * length;
                    AddHallTempList(HallAreaType.Wall, fillObj2);

                    if (isAddConern)
                    {
                        //补充模型
                        GameObject FillObj = GameObject.Instantiate(fillObj2, parent);
                        float originFillObjXScale = FillObj.transform.localScale.x;
                        FillObj.transform.localScale = new Vector3(0.2f, FillObj.transform.localScale.y, FillObj.transform.localScale.z);

                        //修改纹理
                        ChangeFillMaterialTexture(FillObj.transform, originFillObjXScale, 0.2f);

                        FillObj.transform.localPosition = startPos;

                        AddHallTempList(HallAreaType.WallFill, FillObj);
                    }
                }
            }
        }
    }

    #region 门

    /// <summary>
    /// 建门洞
    /// </summary>
    void CreateDoorSupportSpecial()
    {
        // Second pass over every region edge: any door thing inside an edge's rectangle gets a
        // model. This runs after CreateWallSupportSpecial and reads the tempNum values it left.
        List<CRThing> rThingList = CloseRegionManager.Instance.hallLayout.thingList;
        List<CRRegion> rList = CloseRegionManager.Instance.hallLayout.regionList;

        foreach (CRRegion rRegion in rList)
        {
            //当前区域是否是沙盘区
            bool isHall = false;
            if (rRegion.hallClass == 1)
            {
                isHall = true;
            }

            float height = rRegion.hallHeight * 0.001f;

            GrowHallManager.Instance.CreateHallAreaAni(rRegion);

            for (int i = 0; i < rRegion.withPoints.Count; i++)
            {
                CRPoint start = rRegion.withPoints[i];
                CRPoint end = (i < rRegion.withPoints.Count - 1) ? rRegion.withPoints[i + 1] : rRegion.withPoints[0];

                Vector2 dir = (end.point - start.point).normalized;
                // Same signed angle as the wall pass, measured from -x, so each door turns with
                // its wall.
                Vector3 cross = Vector3.Cross(dir, new Vector3(-1, 0, 0));
                float angle = Vector3.Angle(dir, new Vector3(-1, 0, 0));

                if (cross.z < 0)
                {
                    angle *= -1;
                }

                //每个按照点的方向摆放
                for (int j = 0; j < rThingList.Count; j++)
                {
                    CRThing p2 = rThingList[j];

                    if (p2 != null)
                    {
                        if (p2.isDoor() && CRUtility.IsInRectangle(p2.position, start.point, end.point))
                        {
                            CreateDoorTemplateSupportSpecial(door3DRoot, p2, height, angle, dir, isHall, p2.decoStyle);
                        }
                    }
                }
            }
        }
    }

    //门模型的摆放
    void CreateDoorTemplateSupportSpecial(Transform parent, CRThing crThing, float height, float angleDir, Vector2 dir, bool isHall, string styleDoor)
    {
        GameObject doorPrefab = null;

        StyleHallTyple sTyple = UtilityStruct.Instance.GetHallTyple(HallElementType.Door);
        if (sTyple != null)
        {
            StylePrefab prefab = sTyple.GetStylePrefab(styleDoor);
            if (prefab != null)
            {
                doorPrefab = LoadNewPrefab(prefab.template1Path);
            }
            if (doorPrefab == null)
            {
                prefab = sTyple.GetStylePrefab(string.Empty, true);
                if (prefab != null)
                {
                    //加载模型prefab
                    doorPrefab = LoadNewPrefab(prefab.template1Path);
                }
            }
        }

        if (crThing != null && doorPrefab != null)
        {
            Quaternion rotation = Quaternion.Euler(0, angleDir, 0);
            //当前图素的朝向
            float dataAngle = crThing.rotateAngle;
            // The edge direction is measured here from +x and signed by its y part, so dir (0, 1)
            // gives 90 and (0, -1) gives -90. isClose means the thing's rotateAngle matches this
            // within 0.1°.
            Vector3 cross = Vector3.Cross(dir, new Vector3(1, 0, 0));
            float angle = Vector3.Angle(dir, new Vector3(1, 0, 0));

            if (cross.z > 0)
            {
                angle *= -1;
            }

            bool isClose = false;
            if (Mathf.Abs(angle - dataAngle) < 0.1f)
            {
                isClose = true;
            }

            Vector3 offSet = new Vector3(crThing.position.x, 0, crThing.position.y) * 0.001f;

            GameObject go = GameObject.Instantiate(doorPrefab, parent);
            if (isHall)
            {
                SetAllChildrenLayout(go.transform, 8);
            }
            else
            {
                SetAllChildrenLayout(go.transform, 9);
            }
            MultiDoorProperty program = go.GetComponent<MultiDoorProperty>();

            // The model is built at the local origin with the wall rotation, and after
            // CreateMultiDoorData it is moved to its layout position in metres.
            program.transform.localPosition = Vector3.zero;
            program.transform.localRotation = rotation;
            program.Height = height;

            switch (crThing.type)
            {
                case CRThingType.DoorOpening:
                    {
                        program.doorHeight = UnitDoorH;
                        program.doorType = MultiDoorProperty.DoorType.SingleDoor;
                        // tempNum 0 is the count left by the wall pass; it hides the open door
                        // part here, while any other value keeps a closed door.
                        if (crThing.tempNum == 0)
                        {
                            program.singleDoor.openDoorObj.SetActive(false);
                        }
                        else
                        {
                            program.singleDoor.openDoorType = DoorProperty.OpenDoorType.Close;
                        }
                        program.CreateMultiDoorData();

                        program.transform.localPosition = offSet;
                        program.transform.localRotation = rotation;
                    }
                    break;
                case CRThingType.SingleDoor:
                    {
                        program.doorHeight = UnitDoorH;
                        program.doorType = MultiDoorProperty.DoorType.SingleDoor;
                        if (crThing.tempNum == 0)
                        {
                            // Scales near 1 choose the swing. y near 1 and x near 1 gives a
                            // mirrored door opening -90; y near 1 and x not near 1 gives +90; when
                            // y is not near 1 the two signs swap.
                            if (Mathf.Abs(crThing.scale.y - 1) <= 0.01f)
                            {
                                if (Mathf.Abs(crThing.scale.x - 1) <= 0.01f)
                                {
                                    program.singleDoor.isMirror = true;
                                    program.singleDoor.openDoorType = DoorProperty.OpenDoorType.Door_Minus90;
                                }
                                else
                                {
                                    program.singleDoor.isMirror = false;
                                    program.singleDoor.openDoorType = DoorProperty.OpenDoorType.Door_Plus90;
                                }
                            }
                            else
                            {
                                if (Mathf.Abs(crThing.scale.x - 1) <= 0.01f)
                                {
                                    program.singleDoor.isMirror = true;
                                    program.singleDoor.openDoorType = DoorProperty.OpenDoorType.Door_Plus90;
                                }
                                else
                                {
                                    program.singleDoor.isMirror = false;
                                    program.singleDoor.openDoorType = DoorProperty.OpenDoorType.Door_Minus90;
                                }
                            }

                            // A door whose rotateAngle disagrees with the wall direction shows no
                            // open door part.
                            if (!isClose)
                            {
                                program.singleDoor.openDoorObj.SetActive(false);
                            }
                        }
                        else
                        {
                            program.singleDoor.openDoorType = DoorProperty.OpenDoorType.Close;
                        }

                        program.CreateMultiDoorData();

                        program.transform.localPosition = offSet;
                        program.transform.localRotation = rotation;
                    }
                    break;
                case CRThingType.DoubleDoor:
                    {
                        // Double doors use the second leaf height, and their two leaves open in
                        // opposite directions, chosen by whether scale.y is near 1.
                        program.doorHeight_1 = UnitDoorH;

                        program.doorType = MultiDoorProperty.DoorType.DualDoor;
                        if (crThing.tempNum == 0)
                        {
                            if (Mathf.Abs(crThing.scale.y - 1) <= 0.01f)
                            {
                                program.twoDoor.openDoorType = DoorProperty.OpenDoorType.Door_Minus90;
                                program.twoDoor.openDoorType_1 = DoorProperty.OpenDoorType.Door_Plus90;
                            }
                            else
                            {
                                program.twoDoor.openDoorType = DoorProperty.OpenDoorType.Door_Plus90;
                                program.twoDoor.openDoorType_1 = DoorProperty.OpenDoorType.Door_Minus90;
                            }
                            if (!isClose)
                            {
                                program.twoDoor.openDoorObj.SetActive(false);
                                program.twoDoor.openDoorObj_1.SetActive(false);
                            }
                        }
                        else
                        {
                            program.twoDoor.openDoorType = DoorProperty.OpenDoorType.Close;
                            program.twoDoor.openDoorType_1 = DoorProperty.OpenDoorType.Close;
                        }
                        program.CreateMultiDoorData();

                        program.transform.localPosition = offSet;
                        program.transform.localRotation = rotation;
                    }
                    break;
                case CRThingType.MultipDoor:
                    {
                        program.doorHeight = UnitDoorH;
                        program.doorHeight_1 = UnitDoorH;
                        // The leaf count is the door width divided by the standard door length,
                        // both in millimetres, truncated: 4500 over 1500 gives 3. The 0.001
                        // factors cancel.
                        program.doorNum = (int)((crThing.sizeX * 0.001f) / (Show2DPropertyManage.doorLength * 0.001f));

                        program.doorType = MultiDoorProperty.DoorType.MultiDoor;
                        if (crThing.tempNum == 0)
                        {
                            if (Mathf.Abs(crThing.scale.y - 1) <= 0.01f)
                            {
                                program.twoDoor.openDoorType = DoorProperty.OpenDoorType.Door_Minus90;
                                program.twoDoor.openDoorType_1 = DoorProperty.OpenDoorType.Door_Plus90;
                            }
                            else
                            {
                                program.twoDoor.openDoorType = DoorProperty.OpenDoorType.Door_Plus90;
                                program.twoDoor.openDoorType_1 = DoorProperty.OpenDoorType.Door_Minus90;
                            }

                            // A multi door sets up both the pair leaves and the single leaf, with
                            // the same scale rules as the separate cases.
                            if (Mathf.Abs(crThing.scale.y - 1) <= 0.01f)
                            {
                                if (Mathf.Abs(crThing.scale.x - 1) <= 0.01f)
                                {
                                    program.singleDoor.isMirror = true;
                                    program.singleDoor.openDoorType = DoorProperty.OpenDoorType.Door_Minus90;
                                }
                                else
                                {
                                    program.singleDoor.isMirror = false;
                                    program.singleDoor.openDoorType = DoorProperty.OpenDoorType.Door_Plus90;
                                }
                            }
                            else
                            {
                                if (Mathf.Abs(crThing.scale.x - 1) <= 0.01f)
                                {
                                    program.singleDoor.isMirror = true;
                                    program.singleDoor.openDoorType = DoorProperty.OpenDoorType.Door_Plus90;
                                }
                                else
                                {
                                    program.singleDoor.isMirror = false;
                                    program.singleDoor.openDoorType = DoorProperty.OpenDoorType.Door_Minus90;
                                }
                            }


                            if (!isClose)
                            {
                                program.singleDoor.openDoorObj.SetActive(false);
                                program.twoDoor.openDoorObj.SetActive(false);
                                program.twoDoor.openDoorObj_1.SetActive(false);
                            }
                        }
                        else
                        {
                            program.singleDoor.openDoorType = DoorProperty.OpenDoorType.Close;
                            program.twoDoor.openDoorType = DoorProperty.OpenDoorType.Close;
                            program.twoDoor.openDoorType_1 = DoorProperty.OpenDoorType.Close;
                        }
                        program.CreateMultiDoorData();

                        program.transform.localPosition = offSet;
                        program.transform.localRotation = rotation;
                    }
                    break;
            }

            // Every door model is registered once, whatever its kind. A kind outside the four
            // cases is still registered but never gets CreateMultiDoorData or its layout position.
            AddHallTempList(HallAreaType.Door, go);
        }
    }

    #endregion
    //是否所有边都是直角
    bool IsAllRightAngle(CRRegion r1)
    {
        // Returns true when every edge, including the closing one from the last point back to the
        // first, is parallel to the x or z axis; an empty region returns true.
        int num = r1.withPoints.Count;
        for (int i = 0; i < num; i++)
        {
            //根据第一个点连接下一个点确定该点是什么位置，上下左右
            Vector2 curPos = r1.withPoints[i].point * 0.001f;
            Vector2 tPos = (i == num - 1 ? r1.withPoints[0].point : r1.withPoints[i + 1].point) * 0.001f;
            Vector2 dir = (tPos - curPos).normalized;
            // Vector2.Angle gives an unsigned angle from 0 to 180, so axis-aligned edges measure
            // 0, 90 or 180 within 0.001°. An edge from (0,0) to (0,5000) gives 90 and passes;
            // (0,0) to (3000,4000) gives about 53.1 and fails.
            float angle = Vector2.Angle(dir.normalized, Vector2.right);
            if (angle < 0)
            {
                angle *= -1;
            }

            if (!(Mathf.Abs(angle) <= 0.001f || Mathf.Abs(angle - 90f) <= 0.001f || Mathf.Abs(angle - 180) <= 0.001f || Mathf.Abs(angle - 270) <= 0.001f))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 区域划分具有不同天花板形状的空间
    /// </summary>
    void DivdeAreaShape(Transform parent, Transform floorParent)
    {
        List<CRRegion> rList = CloseRegionManager.Instance.hallLayout.regionList;

        //根据区域的形状面积大小排序
        for (int i = 0; i < rList.Count; i++)
        {
            // Sorts regionList in place by descending area, so larger regions are tiled first.
            // This reorders the shared list for every other user of regionList.
            for (int j = rList.Count - 1; j > i; j--)
            {
                if (rList[j].area > rList[j - 1].area)
                {
                    var temp = rList[j];
                    rList[j] = rList[j - 1];
                    rList[j - 1] = temp;
                }
            }
        }

        // The rectangle bookkeeping starts fresh for each build.
        dicSaveRect.Clear();
        saveIndex = 0;

        foreach (CRRegion r1 in rList)
        {
            bool isHall = false;
            if (r1.hallClass == 1)
            {
                isHall = true;//沙盘墙壁区域
            }

            MaxAreaCalculationTitlePos(r1, parent, isHall, floorParent);
        }
    }

    //墙体和门相关--end

    public CRRegion GetRegionIncludePoint(Vector2 point)
    {
        // Returns the first region, in list order, whose polygon contains the point, which is
        // expected in millimetres; returns null if none does.
        List<CRRegion> rList = CloseRegionManager.Instance.hallLayout.regionList;
        CRRegion rRegion = null;
        foreach (CRRegion r1 in rList)
        {
            if (IsContainPointWithArea(r1, point))
            {
                rRegion = r1;
                break;
            }
        }
        return rRegion;
    }


    /// <summary>
    /// /将天花板和墙体构建体分离了出来
    /// </summary>
    /// <param name="parent"></param>
    private void FillInVisableCornerSpecial(string styleName, Transform parent, Vector3 startPos, float height, float angle, bool isHall)
    {
        // Same prefab lookup as the wall builder, limited to the fill strip, with fallback to the
        // default style.
        GameObject fillObj = null;//单wall补充物体
        StyleHallTyple sTyple = UtilityStruct.Instance.GetHallTyple(HallElementType.Wall);
        if (sTyple != null)
        {
            StylePrefab prefab = sTyple.GetStylePrefab(styleName);
            if (prefab != null)
            {
                fillObj = LoadNewPrefab(prefab.fillTempPath);
            }
            if (fillObj == null)
            {
                prefab = sTyple.GetStylePrefab(string.Empty, true);
                if (prefab != null)
                {
                    //加载模型prefab
                    fillObj = LoadNewPrefab(prefab.fillTempPath);
                }
            }
        }

        Quaternion qua = Quaternion.Euler(0, angle, 0);

        if (fillObj != null)
        {
            GameObject fillObj2 = ComputeLayoutProperty(fillObj, parent, qua, height, isHall);
            float originFillObjXScale2 = fillObj2.transform.localScale.x;
            // The strip is fixed at 0.2 m wide and placed at the corner point itself, and its
            // texture is rescaled to match.
            fillObj2.transform.localScale = new Vector3(0.2f, fillObj2.transform.localScale.y, fillObj2.transform.localScale.z);

            //修改纹理与尺寸相关联
            ChangeFillMaterialTexture(fillObj2.transform, originFillObjXScale2, 0.2f);

            fillObj2.transform.localPosition = startPos;

            AddHallTempList(HallAreaType.WallFill, fillObj2);
        }
    }
    #endregion
}
