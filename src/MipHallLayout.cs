/*
 * Draws a minimap of a hall layout as UGUI objects under a "UILineRoot" child. Region outlines
 * become thin line images, and pillars, stages, entrance areas and tables become prefabs or shapes
 * built from lines. ShowMipImage drives the flow: it measures the layout, picks the largest scale
 * that fits mipAreaRect once the map is turned 270 degrees, clears old objects, builds new ones,
 * restores the remembered Welcome, Sign and Food visibility, and finally rotates the root. Layout
 * data comes from the CloseRegionManager singleton's hallLayout. The point list and the
 * area-visibility dictionary are static and shared by all instances, and OnDestroy resets both.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


 
 public class MipHallLayout : MonoBehaviour 
 {
    public enum MipUIType{
        MipLine,
        MipPillar,
        MipStage,
        MipTable,
        MipArea,
    }

    /// <summary>
    /// Applied to the finished map, and also used to stand the side lines of the stage and area
    /// shapes upright.
    /// </summary>
    private Quaternion uiRotate270 = Quaternion.AngleAxis(270, Vector3.forward);
    private RectTransform uiLineRoot;

    public RectTransform mipAreaRect;

    [HideInInspector]
    public RectTransform mipRoot;

    /// <summary>
    /// Static, so every instance shares it. It holds distinct mapped endpoints, with points within
    /// 0.01 on both axes counted as one, and ClearData empties it.
    /// </summary>
    private static List<Vector2> pointList = new List<Vector2>();

    private float lineWidth = 2f; //UI线条宽度
    
    /// <summary>
    /// Converts layout units to UI units before the fit scale is applied; for example, a layout
    /// 20000 units wide becomes 400 UI units.
    /// </summary>
    private float narrow = 0.02f;

    public float Width
    {
        get
        {
            return uiWidth;
        }
    }

    public float Height
    {
        get
        {
            return uiHeight;
        }
    }
    /// <summary>
    /// The current fit scale. GenerateMipImage overwrites it, and LoadUIMipObj multiplies it into
    /// the stage and area sizes.
    /// </summary>
    private float m_scaleNum = 0.15f;

    public float ScaleNum
    {
        get
        {
            return m_scaleNum;
        }
    }

    private Color lineColor = new Color(248f/255f, 248f/255f, 248f/255f, 1);
    private float uiWidth;

    private float uiHeight;

    /// <summary>
    /// Stage outline size at scale 1. A stage's sizeX times narrow, divided by stage_w, gives its
    /// extra scale.
    /// </summary>
    private float stage_w = 144;//6*24
    private float stage_h = 72;//4*18

    // 縂统台參數
    private float tstage_w = 40;
    /// <summary>
    /// With tstage_w, the width and length at scale 1 of the strip that CreateStageLine extends
    /// below the stage.
    /// </summary>
    private float tstage_h = 200;

    //门口區域參數
    private float area_w = 120;      //12 * 10 = 120
    /// <summary>
    /// With area_w, the area outline size at scale 1. Area things are scaled by sizeX times narrow
    /// over area_w.
    /// </summary>
    private float area_h = 40;      //4 * 10 = 40

    /// <summary>
    /// Set to 1 once ShowMipImage has rotated the map and back to 0 by ClearData. IsRotateDir
    /// reports it.
    /// </summary>
    private int angleDir = 0;   //判断是否是旋转的移动方向

    public PlayerIcon playerObj;

    /// <summary>
    /// Remembers which of the three areas are shown, so a rebuilt map restores them.
    /// ShowWelcomeArea only updates existing keys, so the key set stays these three.
    /// </summary>
    private static Dictionary<WeddingAreaType,bool> dicAreaShow = new Dictionary<WeddingAreaType, bool>(){
        {WeddingAreaType.Welcome,true},
        {WeddingAreaType.Sign,true},
        {WeddingAreaType.Food,true},
        };

    public MipUIType mipUIType;

    // Use this for initialization
    void Start ()
    {
        
       
    }

    // Update is called once per frame
    void Update () 
    {
        
    }

    void OnDestroy()
    {
        // Apart from freeing assets, teardown clears the static point list and makes every area
        // visible again, so the next minimap does not inherit this one's toggles.
        Resources.UnloadUnusedAssets();
		System.GC.Collect();
        ClearData();
        dicAreaShow = new Dictionary<WeddingAreaType,bool>(){
        {WeddingAreaType.Welcome,true},
        {WeddingAreaType.Sign,true},
        {WeddingAreaType.Food,true},
        };
    }
    /// <summary>
    /// 初始化數據
    /// </summary>
    public void InitData()
    {
        mipRoot = transform.GetComponent<RectTransform>();

        uiLineRoot = mipRoot.Find("UILineRoot").GetComponent<RectTransform>();

        // Rotation is reset to identity so the build that follows places objects in unrotated
        // space.
        mipRoot.localRotation = Quaternion.identity;

        ClearData();
    }
    /// <summary>
    /// 设置小地图上的人物图标是否显示
    /// </summary>
    /// <param name="player"></param>
    public void SetPlayer(GameObject player)
    {
        // Without an assigned PlayerIcon this call does nothing.
        if (playerObj != null)
        {
            playerObj.SetPlayer(player);
        }
    }
    private void ClearData()
    {
        pointList.Clear();

        uiWidth = 0;
        uiHeight = 0;

        angleDir = 0;
        if (uiLineRoot != null)
        {
            // Destroy is deferred to the end of the frame, so childCount does not shrink inside
            // this loop and every child is reached.
            for (int i = 0; i < uiLineRoot.childCount; i++)
            {
                Destroy(uiLineRoot.GetChild(i).gameObject);
            }
        }
    }
    /// <summary>
    /// 显示或者隐藏桌子
    /// </summary>
    /// <param name="isShow"></param>
    private void IsShowTableMip(bool isShow)
    {
         if (uiLineRoot != null)
        {
            for (int i = 0; i < uiLineRoot.childCount; i++)
            {
                Transform childTransform =  uiLineRoot.GetChild(i);
                // Instantiated prefabs are named "MipTable(Clone)", hence the prefix match instead
                // of an exact name.
                if (childTransform.name.StartsWith("MipTable"))
                {
                    childTransform.gameObject.SetActive(isShow);
                }
            }
        }
    }
    /// <summary>
    /// A tableNum of zero or less draws all matched tables. isSmalMip true hides the table markers.
    /// </summary>
    public void ShowMipImage(int tableNum,bool isSmalMip = true)
    {
        gameObject.SetActive(true);
        GetMipLengthAndWidht();
        // The width fit divides by uiHeight and the height fit by uiWidth because the map is
        // turned 270 degrees at the end, and the smaller ratio keeps both axes inside. Example: a
        // 600 by 400 area and a layout of 20000 by 10000 (400 by 200 after narrow) give 3 and 1,
        // so the scale is 1.
        float thisRateWid = mipAreaRect.rect.width/uiHeight;
        float thisRateHeig = mipAreaRect.rect.height/uiWidth;
        float rates =thisRateWid>thisRateHeig?thisRateHeig:thisRateWid;
        // This clears the sizes just measured, but the ratio is already taken, and
        // GenerateMipImage recomputes the sizes.
        InitData();
        GenerateMipImage(rates,tableNum);

        UpdataAreaShow();

        IsShowTableMip(!isSmalMip);

        // Rotation comes last, so every position set above is in unrotated space.
        mipRoot.localRotation = uiRotate270;
        angleDir = 1;
    }
  
    public bool IsRotateDir()
    {
        // True only after ShowMipImage and before the next ClearData.
        if (angleDir == 1)
        {
            return true;
        }
        return false;
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    private void GenerateMipImage(float scaleNume,int tableNum)
    {
        m_scaleNum = scaleNume;
        CreateLayoutImage(scaleNume,tableNum);
        Vector2 uiCenter = FenvoVan.CloseRegionManager.Instance.hallLayout.layoutCenter;
        Vector2 uiSize = FenvoVan.CloseRegionManager.Instance.hallLayout.layoutSize;
        // The layout centre goes through the same steps as every drawn point (narrow, then the
        // screen offset, then the scale), so it lands on the drawing's centre.
        uiCenter = LinePointToPoint(uiCenter * narrow);
        uiCenter = uiCenter * scaleNume;
        uiSize = uiSize * scaleNume*narrow;
        uiWidth = uiSize.x;
        uiHeight = uiSize.y;

        // Detaching and reattaching keeps the lines' world positions while the root moves onto the
        // layout centre. Zeroing anchoredPosition then slides the root and the lines together, so
        // that centre ends at the root's anchor. Being the first sibling, the lines draw beneath
        // the root's other children.
        uiLineRoot.SetParent(null);
        mipRoot.position = uiCenter;
        uiLineRoot.SetParent(mipRoot);
        uiLineRoot.SetAsFirstSibling();

        mipRoot.anchoredPosition = Vector2.zero;
    }

    public bool ShowWelcomeArea(bool isShow,WeddingAreaType cRThing)
    {
        // Returns false when nothing has been drawn, when the type is not one of the three areas,
        // or when no child carries the matching name. Otherwise it stores the state for later
        // rebuilds and applies it.
        if (uiLineRoot != null && uiLineRoot.childCount > 0)
        {
            GameObject areaObject = null;
            string tag = string.Empty;
            switch(cRThing){
                case WeddingAreaType.Welcome:
                tag = "Welcome";
                break;
                case WeddingAreaType.Sign:
                tag = "Sign";
                break;
                case WeddingAreaType.Food:
                tag = "Food";
                break;
                default:
                 return false;
            }
            for (var i = 0; i < uiLineRoot.childCount; i++)
            {
                GameObject obj = uiLineRoot.GetChild(i).gameObject;
                if (obj.name == tag)
                {
                    areaObject = obj;
                    break;
                }
            }
            if (areaObject)
            {
                if (dicAreaShow.ContainsKey(cRThing))
                {
                   dicAreaShow[cRThing] = isShow;
                }
                areaObject.SetActive(isShow);
                return true;
            }
        }
        return false;
    }
  
   
    /// <summary>
    /// 刷新地圖的顯示狀態
    /// </summary>
    private void UpdataAreaShow(){
        for (int i = 0; i < uiLineRoot.childCount; i++)
            {
                GameObject child = uiLineRoot.GetChild(i).gameObject;
                // Children with other names fall back to Hall and are left untouched as long as
                // Hall is not a key.
                WeddingAreaType cRThing = WeddingAreaType.Hall;
                switch(child.name){
                    case"Welcome":
                     cRThing = WeddingAreaType.Welcome;
                    break;
                    case"Sign":
                     cRThing = WeddingAreaType.Sign;
                    break;
                    case"Food":
                     cRThing = WeddingAreaType.Food;
                    break;
                }
                if(dicAreaShow.ContainsKey(cRThing))
                child.SetActive(dicAreaShow[cRThing]);
            }
    }

    /// <summary>
    /// Lines are made in code, pillars and tables come from Resources prefabs, and stages and areas
    /// are built from lines at m_scaleNum times rate. Null is returned when a prefab does not come
    /// back as a GameObject.
    /// </summary>
    private Transform LoadUIMipObj(Transform parent, MipUIType type,float rate = 1)
    {
        switch (type)
        {
            case MipUIType.MipLine:
                GameObject lineObj = new GameObject("MipLine");
                Image lineImg = lineObj.AddComponent<Image>();
                lineImg.color = lineColor;
                lineImg.raycastTarget = false;
                lineObj.transform.SetParent(parent);
                return lineObj.transform;
            case MipUIType.MipPillar:
                GameObject pillar = Object.Instantiate(Resources.Load("UI/MipPillar")) as GameObject;
                if (pillar != null)
                {
                    pillar.transform.SetParent(parent);
                    return pillar.transform;
                }
                break;
            case MipUIType.MipStage:
                GameObject stage = CreateStageLine(parent,m_scaleNum*rate);
                return stage.transform;
            case MipUIType.MipTable:
                GameObject table = Object.Instantiate(Resources.Load("UI/MipTable")) as GameObject;
                if (table != null)
                {
                    table.transform.SetParent(parent);
                    return table.transform;
                }
                break;
             case MipUIType.MipArea:
                GameObject area = CreateAreaLine(parent,m_scaleNum*rate);
                return area.transform;
        }

        return null;
    }

    /// <summary>
    /// 生成UI直线
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="startPos"></param>
    /// <param name="endPos"></param>
    /// <param name="angle"></param>
    private void CreateUILine(Transform parent, Vector3 startPos, Vector3 endPos, float angle, float scaleNum)
    {
        // Each endpoint is multiplied by narrow, offset by the screen centre and then scaled, the
        // same mapping every drawn object uses.
        Vector2 start = new Vector2(startPos.x, startPos.y)*narrow;
        start = LinePointToPoint(start) * scaleNum;
        Vector2 end = new Vector2(endPos.x, endPos.y)*narrow;
        end = LinePointToPoint(end) * scaleNum;

        Vector3 uiPos = (Vector3)(start + end) * 0.5f;
        // The line sits at the midpoint and is lengthened by lineWidth, so neighbouring segments
        // overlap by half a width at each shared corner.
        float width = Vector2.Distance(start, end) + lineWidth;
        if (!IsContain2DPos(pointList, start))
        {
            pointList.Add(start);
        }
        if (!IsContain2DPos(pointList, end))
        {
            pointList.Add(end);
        }

        Transform item = LoadUIMipObj(parent, MipUIType.MipLine,1);
        (item as RectTransform).sizeDelta = new Vector2(width, lineWidth);
        // The z angle is negated because the caller measures it the other way round.
        Quaternion g = Quaternion.Euler(0, 0, -angle);
        item.localRotation = g;
        item.position = uiPos;
    }

    private bool IsContain2DPos(List<Vector2> lists,Vector2 pos)
    {
        if (lists == null)
        {
            return false;
        }

        for (int i = 0; i < lists.Count; i++)
        {
            // Matches within 0.01 on each axis, so float noise does not create near-duplicate
            // points. A null list counts as containing nothing.
            if (Mathf.Abs(lists[i].x - pos.x) <= 0.01f)
            {
                if (Mathf.Abs(lists[i].y- pos.y) <= 0.01f)
                {
                    return true;
                }
            }
        }

        return false;
    }

    //計算UGUI中的點
    private Vector2 LinePointToPoint(Vector2 linePoint)
    {
        // The offset is the screen centre with 67 pixels taken off the height; on a 1920 by 1080
        // screen it is (960, 506.5).
        Vector2 centerPos = new Vector2(Screen.width * .5f, (Screen.height - 67f)* .5f);
        return linePoint + centerPos;
    }

    private void GetMipLengthAndWidht()
    {
        // Clears the previous map first, which also empties the point list filled below.
        InitData();
        List<FenvoVan.CRThing> thingList = FenvoVan.CloseRegionManager.Instance.hallLayout.thingList;
        List<FenvoVan.CRRegion> regionList = FenvoVan.CloseRegionManager.Instance.hallLayout.regionList;
        foreach (FenvoVan.CRRegion region in regionList)
        {
            for (int n = 0; n < region.withPoints.Count; n++)
            {
                FenvoVan.CRPoint p1 = region.withPoints[n];

                // The last point pairs with the first, so each region outline is closed.
                FenvoVan.CRPoint p2 = n < region.withPoints.Count - 1 ? region.withPoints[n + 1] : region.withPoints[0];

                Vector2 start = new Vector2(p1.point.x, p1.point.y)*narrow;
                Vector2 end1 = LinePointToPoint(start);
                start = new Vector2(p2.point.x, p2.point.y)*narrow;
                Vector2 end2 = LinePointToPoint(start);

                if (!IsContain2DPos(pointList, end1))
                {
                    pointList.Add(end1);
                }
                if (!IsContain2DPos(pointList, end2))
                {
                    pointList.Add(end2);
                }
            }
        }

        // The reported size comes from layoutSize times narrow, not from the collected points.
        Vector2 size = FenvoVan.CloseRegionManager.Instance.hallLayout.layoutSize;

        size *= narrow;
        uiWidth = size.x;
        uiHeight = size.y;
    }

    private void CreateLayoutImage(float scaleNum,int tableNum)
    {
        List<FenvoVan.CRThing> thingList = FenvoVan.CloseRegionManager.Instance.hallLayout.thingList;
        List<FenvoVan.CRRegion> regionList = FenvoVan.CloseRegionManager.Instance.hallLayout.regionList;
        foreach (FenvoVan.CRRegion region in regionList)
        {
            for (int n = 0; n < region.withPoints.Count; n++)
            {
                FenvoVan.CRPoint p1 = region.withPoints[n];

                FenvoVan.CRPoint p2 = n < region.withPoints.Count - 1 ? region.withPoints[n + 1] : region.withPoints[0];

                    Vector2 lineDir = (p2.point - p1.point).normalized;
                    // The cross product with (-1,0,0) has z equal to the direction's y, so the
                    // unsigned angle is negated for downward directions. Example: direction (0,1)
                    // keeps 90, and (0,-1) becomes -90.
                    Vector3 cross = Vector3.Cross(lineDir,new Vector3(-1,0,0));
                    float  angle = Vector3.Angle(lineDir,new Vector3(-1,0,0));

                   if(cross.z<0)
                   {
                       angle = angle*-1;
                   }
                CreateUILine(uiLineRoot, p1.point, p2.point, angle, scaleNum);
            }
        }

        for (int i = 0; i < thingList.Count; i++)
        {
            FenvoVan.CRThing thing = thingList[i];
              if (thing.type == FenvoVan.CRThingType.Pillar || thing.type == FenvoVan.CRThingType.Stage
                || thing.type == FenvoVan.CRThingType.Welcome
                 || thing.type == FenvoVan.CRThingType.Sign
                 || thing.type == FenvoVan.CRThingType.Food
                )
            {
                Vector2 cameraPos = thing.position*narrow;
                Vector2 pos = LinePointToPoint(cameraPos) * scaleNum;

                // Pillars are drawn as squares 1.5 times their scaled sizeX.
                float width = thing.sizeX * narrow * scaleNum*1.5f;

                if (thing.type == FenvoVan.CRThingType.Pillar)
                {
                    Transform item = LoadUIMipObj(uiLineRoot, MipUIType.MipPillar);
                    if (item)
                    {
                        item.localScale = Vector3.one;
                        (item as RectTransform).sizeDelta = new Vector2(width, width);
                        item.position = pos;
                    }
                }
                else if (thing.type == FenvoVan.CRThingType.Stage)
                {
                    float widthL = thing.sizeX * narrow;

                    // Example: a stage with sizeX 7200 becomes 144 after narrow, giving rate 1 and
                    // an outline exactly stage_w times the fit scale.
                    float rate = widthL / stage_w;
                    Transform item = LoadUIMipObj(uiLineRoot, MipUIType.MipStage, rate);
                    if (item)
                    {
                        item.localScale = Vector3.one;
                        item.position = pos;
                    }
                }
                else if (thing.type == FenvoVan.CRThingType.Welcome|| thing.type == FenvoVan.CRThingType.Sign|| thing.type == FenvoVan.CRThingType.Food)
                {
                    string _tag = string.Empty;
                    float widthL = thing.sizeX * narrow;
                    float rate = widthL / area_w;
                    switch(thing.type){
                        case FenvoVan.CRThingType.Sign:
                        _tag = "Sign";
                        break;
                        case FenvoVan.CRThingType.Welcome:
                        _tag = "Welcome";
                        break;
                         case FenvoVan.CRThingType.Food:
                        _tag = "Food";
                        break;
                    }
                    Transform item = LoadUIMipObj(uiLineRoot, MipUIType.MipArea, rate);
                    if (item)
                    {
                        // Naming the shape after its area lets ShowWelcomeArea and UpdataAreaShow
                        // find it by name.
                        item.gameObject.name = _tag;
                        item.localScale = Vector3.one;
                        item.localRotation = Quaternion.Euler(0, 0, thing.rotateAngle);
                        // Rotation is set before item.up is read, so the shift of 4 times the
                        // scale follows the area's own facing.
                        item.position = pos+new Vector2(item.up.x,item.up.y)*4*scaleNum;
                    }
                }
            }
        }

        List<FenvoVan.CRThing> tableGroupList = FenvoVan.CloseRegionManager.Instance.hallLayout.GetMatchTableGroup(tableNum);
        // Clamps the request to the matched tables, and zero or less means all of them. Example:
        // with 5 matches, 8 gives 5 and 0 gives 5.
        tableNum = tableNum>tableGroupList.Count?tableGroupList.Count:tableNum;
        tableNum = tableNum<=0?tableGroupList.Count:tableNum;

        int tableTextMinSize = 32;

        for (int i = 0; i < tableNum; i++)
        {
            FenvoVan.CRThing thing = tableGroupList[i];
            Vector2 cameraPos = thing.position * narrow;
            Vector2 pos = LinePointToPoint(cameraPos) * scaleNum;
            if (thing.type == FenvoVan.CRThingType.MainTable || thing.type == FenvoVan.CRThingType.GuestTable)
            {
                Transform item = LoadUIMipObj(uiLineRoot, MipUIType.MipTable);
                if (item)
                {
                    item.localScale = Vector3.one;
                    (item as RectTransform).sizeDelta = new Vector2(tableTextMinSize * scaleNum, tableTextMinSize * scaleNum);
                    item.position = pos;
                }
            }
        }
    }

    /// <summary>
    /// 创建门口
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="scaleNum"></param>
    private GameObject CreateAreaLine(Transform parent,float scaleNum)
    {
        // Builds a rectangle hanging down from the root's origin: a top edge, two sides stood
        // upright by the 270-degree turn, and a bottom edge. The sides are shortened by half a
        // line width.
        GameObject root = new GameObject("MipArea");
        root.transform.SetParent(parent);

        GameObject lineObj = new GameObject("line");
        RectTransform item = lineObj.AddComponent<Image>().GetComponent<RectTransform>();
        Image lineImg =item.GetComponent<Image>();
        lineImg.color = lineColor;
        lineImg.raycastTarget = false;
        item.SetParent(root.transform);

        float width = area_w * scaleNum;
        item.sizeDelta = new Vector2(width, lineWidth);
        item.anchoredPosition = new Vector2(0, -lineWidth * .5f);

        // Clones are parented to parent first and then moved under root, with their positions set
        // afterwards in root space.
        RectTransform transform1 = Object.Instantiate(lineObj, parent).GetComponent<RectTransform>();
        transform1.SetParent(root.transform);
        transform1.rotation = uiRotate270;
        float height = area_h * scaleNum - lineWidth * .5f;
        transform1.sizeDelta = new Vector2(height, lineWidth);
        transform1.anchoredPosition = new Vector2((lineWidth - width) * .5f, -(lineWidth + height) * .5f);

        RectTransform transform1R = (Object.Instantiate(transform1, parent) as RectTransform).GetComponent<RectTransform>();
        transform1R.SetParent(root.transform);
        transform1R.anchoredPosition = new Vector2((width - lineWidth) * .5f, -(lineWidth + height) * .5f);

        RectTransform transform2 = Object.Instantiate(lineObj, parent).GetComponent<RectTransform>();
        transform2.SetParent(root.transform);
        transform2.anchoredPosition = new Vector2(0, - height);

        // The template is also the top edge, so deactivating it after all clones exist leaves the
        // outline open along the top.
        lineObj.gameObject.SetActive(false);
        return root;
    }


    /// <summary>
    /// 创建舞台
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="scaleNum"></param>
    private GameObject CreateStageLine(Transform parent,float scaleNum)
    {
        // Draws the stage outline (top, two sides, a bottom with a central gap) plus a strip below
        // the gap whose sides and end come from tstage_w and tstage_h.
        GameObject root = new GameObject("MipStage");
        root.transform.SetParent(parent);

        GameObject lineObj = new GameObject("line");
        RectTransform item = lineObj.AddComponent<Image>().GetComponent<RectTransform>();
        Image lineImg =item.GetComponent<Image>();
        lineImg.color = lineColor;
        lineImg.raycastTarget = false;
        item.SetParent(root.transform);

        float width = stage_w * scaleNum;
        item.sizeDelta = new Vector2(width, lineWidth);
        item.anchoredPosition = new Vector2(0, -lineWidth * .5f);

        RectTransform transform1 = Object.Instantiate(lineObj, parent).GetComponent<RectTransform>();
        transform1.SetParent(root.transform);
        transform1.rotation = uiRotate270;
        float height = stage_h * scaleNum;
        transform1.sizeDelta = new Vector2(height, lineWidth);
        transform1.anchoredPosition = new Vector2((lineWidth - width) * .5f, (lineWidth - height) * .5f);

        RectTransform transform1R = (Object.Instantiate(transform1, parent) as RectTransform).GetComponent<RectTransform>();
        transform1R.SetParent(root.transform);
        transform1R.anchoredPosition = new Vector2((width - lineWidth) * .5f, (lineWidth - height) * .5f);

        RectTransform transform2 = Object.Instantiate(lineObj, parent).GetComponent<RectTransform>();
        transform2.SetParent(root.transform);

        //第一段长度
        float tWidth1 = tstage_w * scaleNum - lineWidth*2f;
        // Example at scale 1: the gap tWidth1 is 40 minus 4, so 36, and each bottom segment is
        // (144 minus 36) halved, so 54, centred at 45 either side.
        float Ttwidth = (width - tWidth1) * .5f;
        transform2.sizeDelta = new Vector2(Ttwidth, lineWidth);
        transform2.anchoredPosition = new Vector2(-(Ttwidth + tWidth1) * .5f, - height);

        RectTransform transform2R = (Object.Instantiate(transform2, parent) as RectTransform).GetComponent<RectTransform>();
        transform2R.SetParent(root.transform);
        transform2R.anchoredPosition = new Vector2((Ttwidth + tWidth1) * .5f, - height);

        RectTransform transform3 = (Object.Instantiate(transform1, parent) as RectTransform).GetComponent<RectTransform>();
        transform3.SetParent(root.transform);
        float ttheight = tstage_h * scaleNum + lineWidth;
        transform3.sizeDelta = new Vector2(ttheight, lineWidth);
        // The strip sides sit (tWidth1 plus lineWidth) halved from the centre, 19 at scale 1, so
        // they cover the gap's edges.
        transform3.anchoredPosition = new Vector2(-(tWidth1 + lineWidth) * .5f, -lineWidth*.5f - height - tstage_h * scaleNum*.5f);

        RectTransform transform3R =
                (Object.Instantiate(transform3, parent) as RectTransform).GetComponent<RectTransform>();
        transform3R.SetParent(root.transform);
        transform3R.anchoredPosition = new Vector2((tWidth1 + lineWidth) * .5f, -lineWidth*.5f - height - tstage_h * scaleNum*.5f);

        // Cloned from the top-edge template before it is hidden, so the strip's end stays visible.
        RectTransform transform4 = (Object.Instantiate(item, parent) as RectTransform).GetComponent<RectTransform>();
        transform4.SetParent(root.transform);
        transform4.sizeDelta = new Vector2(tstage_w * scaleNum, lineWidth);
        transform4.anchoredPosition = new Vector2(0, -lineWidth*.5f - height - tstage_h * scaleNum);

        // Hiding the template leaves the stage outline open along its top edge.
        lineObj.gameObject.SetActive(false);
        return root;
    }

 }
