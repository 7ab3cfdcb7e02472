/*
 * Each instance draws one straight segment between two UIPoint objects on a 2D canvas and keeps it
 * in step with a CRLine model line, working in whichever mode FindUIObject.drawLineType selects
 * (InnerLayout or AreaDivide). Awake has to run first because it finds the child meshes, the two
 * rulers and the Box object that every later call uses. SetLineData binds the CRLine, and WallName
 * then colours the line from the model's wall type. SetMeshData builds six-point outlines from the
 * model endpoints and then calls GetScaleLineShow, which places the rulers from those outline
 * corners. The Width setter and SetLineEndPoint resize the trigger collider, and SetLineEndPoint
 * also snaps any attached door transforms back onto the line.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using FenvoVan;


public class UILine : MonoBehaviour
{
    /// <summary>
    /// In InnerLayout, SetMeshData passes these angles with the scaled width to
    /// GetLengthChangeByAngle and reads entries 0 to 3 of the result, so that call must return at
    /// least four values.
    /// </summary>
    public List<float> angeLists = new List<float>();
    private UIPoint m_startPoint;

    /// <summary>
    /// The setter only stores a changed reference and rebuilds nothing, so after moving a line to
    /// another point the caller must call SetMeshData or set Width.
    /// </summary>
    public UIPoint StartPoint
    {
        get { return m_startPoint; }
        set
        {
            if (m_startPoint != value)
            {
                m_startPoint = value;
            }
        }
    }
    private UIPoint m_endPoint;

    public UIPoint EndPoint
    {
        get { return m_endPoint; }
        set
        {
            if (m_endPoint != value)
            {
                m_endPoint = value;
            }
        }
    }
    /// <summary>
    /// Must be assigned, normally through SetLineData, before WallName or SetMeshData is used,
    /// because both dereference it without a null check.
    /// </summary>
    private CRLine m_crline;

    public CRLine Crline
    {
        get { return m_crline; }
        set { m_crline = value; }
    }

    private string m_wallName = string.Empty;

    /// <summary>
    /// Setting the name recolours the line at once through SetLineType, which also writes the
    /// model's wallType.
    /// </summary>
    public string WallName
    {
        get { return m_wallName; }
        set
        {
            m_wallName = value;
            SetLineType(m_wallName);
        }
    }

    /// <summary>
    /// Doors are kept on one line at a time: AddDoorList takes a door away from the sibling line
    /// that held it before adding it here.
    /// </summary>
    private List<RectTransform> doorList = new List<RectTransform>();

    public List<RectTransform> DoorList
    {
        get { return doorList; }
    }

    public void AddDoorList(RectTransform rectTrans)
    {
        UILine line = null;
        // Scans every child of lineAreaRect and expects each one to carry a UILine. The line
        // itself is skipped so that re-adding a door it already holds does not remove it.
        for (int i = 0; i < FindUIObject.lineAreaRect.childCount; i++)
        {
            UILine tempLine = FindUIObject.lineAreaRect.GetChild(i).GetComponent<UILine>();
            if (tempLine != this && tempLine.DoorList.Contains(rectTrans))
            {
                line = tempLine;
            }
        }
        if (line != null)
        {
            line.RemoveDoorList(rectTrans);
        }
        // The Contains check stops a repeated add from listing the same door twice.
        if (!doorList.Contains(rectTrans))
        {
            doorList.Add(rectTrans);
        }
    }

    public void RemoveDoorList(RectTransform rectTrans)
    {
        if (doorList.Contains(rectTrans))
        {
            doorList.Remove(rectTrans);
        }
    }

    private float _width;

    /// <summary>
    /// Stores the width, turns both point transforms into line coordinates with the current mode's
    /// LinePointToPoint, and resizes the collider. If the mode is neither of the two, both
    /// positions stay at zero. Both points must be set.
    /// </summary>
    public float Width
    {
        get { return _width; }
        set
        {
            _width = value;
            Vector2 startPos = Vector2.zero;
            Vector2 endPos = Vector2.zero;
            if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.InnerLayout)
            {
                startPos = PointLineManage.LinePointToPoint(m_startPoint.transform.position);
                endPos = PointLineManage.LinePointToPoint(m_endPoint.transform.position);
            }
            else if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide)
            {
                startPos = DivideManage.LinePointToPoint(m_startPoint.transform.position);
                endPos = DivideManage.LinePointToPoint(m_endPoint.transform.position);
            }
            SetLineBoxColldier(startPos, endPos, _width);

            // The mesh is only rebuilt here when IsRenderMesh is on; otherwise a new width reaches
            // the collider only.
            if (isRenderMesh)
            {
                SetMeshData();
            }
        }
    }

    private bool isRenderMesh;

    public bool IsRenderMesh
    {
        get { return isRenderMesh; }
        set { isRenderMesh = value; }
    }

    /// <summary>
    /// Both meshes are cleared first, so if either point is missing the line draws nothing and the
    /// rulers are left where they were.
    /// </summary>
    public void SetMeshData()
    {
        backLineMesh.Points.Clear();
        uILineMesh.Points.Clear();
        if (m_startPoint != null && m_endPoint != null)
        {
            FenvoVan.CRPoint crStartPoint = null;
            FenvoVan.CRPoint crEndPoint = null;
            // Orders the model endpoints so that crStartPoint is the one behind the UI start
            // point. The geometry below is therefore built from start to end whichever way round
            // p1 and p2 are stored.
            if (m_startPoint.crpoint == Crline.p1)
            {
                crStartPoint = Crline.p1;
                crEndPoint = Crline.p2;
            }
            else
            {
                crStartPoint = Crline.p2;
                crEndPoint = Crline.p1;
            }
            Vector2 startPoint = Vector2.zero;
            Vector2 startPos = Vector2.zero;
            Vector2 backStart = Vector2.zero;
            Vector2 endPos = Vector2.zero;
            Vector2 endPoint = Vector2.zero;
            Vector2 backEnd = Vector2.zero;
            if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.InnerLayout)
            {
                // The model coordinates are multiplied by the mode's narrowConversion and then
                // mapped with LinePointToPoint, so the outline comes from model data and not from
                // the point transforms.
                startPoint = PointLineManage.LinePointToPoint(crStartPoint.point * PointLineManage.narrowConversion);
                endPos = PointLineManage.LinePointToPoint(crEndPoint.point * PointLineManage.narrowConversion);
            }
            else if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide)
            {
                startPoint = DivideManage.LinePointToPoint(crStartPoint.point * DivideManage.narrowConversion);
                endPos = DivideManage.LinePointToPoint(crEndPoint.point * DivideManage.narrowConversion);
            }
            Vector2 dir = (endPos - startPoint).normalized;
            // Crossing dir with (0,0,-1) turns it 90 degrees anticlockwise. For example, dir (1,0)
            // gives perpendicular (0,1). If the endpoints coincide, dir is zero and every offset
            // below collapses onto the endpoints.
            Vector2 perpendicular = (Vector2)Vector3.Cross(dir, new Vector3(0, 0, -1));
            List<Vector2> backList = new List<Vector2>();
            List<Vector2> lineList = new List<Vector2>();
            if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.InnerLayout)
            {
                // Widths are multiplied by screenNode's lossyScale.x so the offsets match the
                // scaled canvas. Entries 3 and 1 shift the start corners along -dir, and entries 2
                // and 0 shift the end corners.
                List<float> lengthChangeList = PolygnModel.instance.GetLengthChangeByAngle(angeLists, _width * FindUIObject.screenNode.lossyScale.x);
                float halerWidth = _width * 0.5f * FindUIObject.screenNode.lossyScale.x;

                // The outline runs around the segment in this order: start centre, start + side,
                // end + side, end centre, end - side, start - side. GetScaleLineShow depends on
                // indices 1, 2, 4 and 5 of this order.
                startPos = startPoint + perpendicular * halerWidth - dir * lengthChangeList[3];
                backStart = endPos + perpendicular * halerWidth - dir * lengthChangeList[2];
                backEnd = endPos - perpendicular * halerWidth - dir * lengthChangeList[0];
                endPoint = startPoint - perpendicular * halerWidth - dir * lengthChangeList[1];

                // Every outline point is rounded to a whole number through "f0" formatting. For
                // example, 12.6 becomes 13 and -3.4 becomes -3.
                startPoint = new Vector2((float)int.Parse(startPoint.x.ToString("f0")), (float)int.Parse(startPoint.y.ToString("f0")));
                startPos = new Vector2((float)int.Parse(startPos.x.ToString("f0")), (float)int.Parse(startPos.y.ToString("f0")));
                backStart = new Vector2((float)int.Parse(backStart.x.ToString("f0")), (float)int.Parse(backStart.y.ToString("f0")));
                endPos = new Vector2((float)int.Parse(endPos.x.ToString("f0")), (float)int.Parse(endPos.y.ToString("f0")));
                backEnd = new Vector2((float)int.Parse(backEnd.x.ToString("f0")), (float)int.Parse(backEnd.y.ToString("f0")));
                endPoint = new Vector2((float)int.Parse(endPoint.x.ToString("f0")), (float)int.Parse(endPoint.y.ToString("f0")));

                Vector2 tempStartPoint = startPoint;
                Vector2 tempEndPos = endPos;
                // The inset of the inner mark line is one canvas unit in world terms but never
                // less than 1. A lossyScale of 0.5 gives 2, and a lossyScale of 2 gives 0.5, which
                // is raised to 1.
                float dis = 1 / FindUIObject.screenNode.lossyScale.x;
                dis = dis < 1 ? 1 : dis;
                // Only an end whose two corner shifts are both near zero (below 0.001) has its
                // inner centre point pulled inward by dis, so the mark line stops short of a free
                // end.
                if (Mathf.Abs(lengthChangeList[3]) < 0.001f && Mathf.Abs(lengthChangeList[1]) < 0.001f)
                {
                    tempStartPoint = startPoint + dir * (dis);
                }
                if (Mathf.Abs(lengthChangeList[0]) < 0.001f && Mathf.Abs(lengthChangeList[2]) < 0.001f)
                {
                    tempEndPos = endPos - dir * (dis);
                }

                // Each inner corner lies on the ray from the inner centre point towards the
                // matching outer corner, at the outer distance less dis. For example, a half-width
                // of 5 with no shift and dis 1 puts it 4 units from the centre.
                Vector2 tempBackStart = startPos - startPoint;
                float tempBackStartDis = Vector2.Dot(tempBackStart, tempBackStart.normalized);
                Vector2 TBackStart = tempStartPoint + tempBackStart.normalized * (tempBackStartDis - dis);
                Vector2 tempBackEnd = backStart - endPos;
                float tempBackEndDis = Vector2.Dot(tempBackEnd, tempBackEnd.normalized);
                Vector2 TBackEnd = tempEndPos + tempBackEnd.normalized * (tempBackEndDis - dis);

                Vector2 tempLineEnd = backEnd - endPos;
                float backEndDis = Vector2.Dot(tempLineEnd, tempLineEnd.normalized);
                Vector2 tempBackLineEnd = tempEndPos + tempLineEnd.normalized * (backEndDis - dis);
                Vector2 tempLineStart = endPoint - startPoint;
                float backStartDis = Vector2.Dot(tempLineStart, tempLineStart.normalized);
                Vector2 tempBackLineStart = tempStartPoint + tempLineStart.normalized * (backStartDis - dis);

                // The inner points are rounded to one decimal through "f1" formatting. For
                // example, 3.14 becomes 3.1.
                tempStartPoint = new Vector2(float.Parse(tempStartPoint.x.ToString("f1")), float.Parse(tempStartPoint.y.ToString("f1")));
                TBackStart = new Vector2(float.Parse(TBackStart.x.ToString("f1")), float.Parse(TBackStart.y.ToString("f1")));
                TBackEnd = new Vector2(float.Parse(TBackEnd.x.ToString("f1")), float.Parse(TBackEnd.y.ToString("f1")));
                tempEndPos = new Vector2(float.Parse(tempEndPos.x.ToString("f1")), float.Parse(tempEndPos.y.ToString("f1")));
                tempBackLineEnd = new Vector2(float.Parse(tempBackLineEnd.x.ToString("f1")), float.Parse(tempBackLineEnd.y.ToString("f1")));
                tempBackLineStart = new Vector2(float.Parse(tempBackLineStart.x.ToString("f1")), float.Parse(tempBackLineStart.y.ToString("f1")));

                // Both lists keep the same six-point order and are mapped back with
                // PointToLinePoint before they are handed to the meshes.
                backList.Add(PointLineManage.PointToLinePoint(startPoint));
                backList.Add(PointLineManage.PointToLinePoint(startPos));
                backList.Add(PointLineManage.PointToLinePoint(backStart));
                backList.Add(PointLineManage.PointToLinePoint(endPos));
                backList.Add(PointLineManage.PointToLinePoint(backEnd));
                backList.Add(PointLineManage.PointToLinePoint(endPoint));
                lineList.Add(PointLineManage.PointToLinePoint(tempStartPoint));
                lineList.Add(PointLineManage.PointToLinePoint(TBackStart));
                lineList.Add(PointLineManage.PointToLinePoint(TBackEnd));
                lineList.Add(PointLineManage.PointToLinePoint(tempEndPos));
                lineList.Add(PointLineManage.PointToLinePoint(tempBackLineEnd));
                lineList.Add(PointLineManage.PointToLinePoint(tempBackLineStart));
                backLineMesh.Points.AddRange(backList);
                uILineMesh.Points.AddRange(lineList);
            }
            else if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide)
            {
                // AreaDivide builds a plain outline with no angle shifts and no rounding. Only the
                // back mesh is filled, because Awake hides MarkLine in this mode.
                float halerWidth = _width * 0.5f * FindUIObject.screenNode.lossyScale.x;

                startPos = startPoint + perpendicular * halerWidth;
                backStart = endPos + perpendicular * halerWidth;
                backEnd = endPos - perpendicular * halerWidth;
                endPoint = startPoint - perpendicular * halerWidth;
                backList.Add(DivideManage.PointToLinePoint(startPoint));
                backList.Add(DivideManage.PointToLinePoint(startPos));
                backList.Add(DivideManage.PointToLinePoint(backStart));
                backList.Add(DivideManage.PointToLinePoint(endPos));
                backList.Add(DivideManage.PointToLinePoint(backEnd));
                backList.Add(DivideManage.PointToLinePoint(endPoint));
                backLineMesh.Points.AddRange(backList);

            }
            // This runs after the outline is filled, because it reads backLineMesh.Points[1] to
            // [5].
            GetScaleLineShow();
        }
        else
        {
            Debug.Log("two point of line is miss.");
        }
    }

    /// <summary>
    /// Looks the model line up in the layout for the current mode and names the GameObject after
    /// it. If the lookup returns null, Crline becomes null and the name is kept.
    /// </summary>
    public void SetLineData(FenvoVan.CRPoint startData, FenvoVan.CRPoint endData)
    {
        if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.InnerLayout)
        {
            Crline = FenvoVan.CloseRegionManager.Instance.hallLayout.GetLineFromPoint(startData, endData);
        }
        else if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide)
        {
            Crline = FenvoVan.CloseRegionManager.Instance.decorateLayout.GetLineFromPoint(startData, endData);
        }
        if (m_crline != null)
        {
            gameObject.name = m_crline.name;
        }
    }

    /// <summary>
    /// Maps the name to its index in wallList. An unmatched name falls back to 0, the normal wall.
    /// For example, with a list of three names the third one gives 2 and the no-show colours.
    /// Indices of 3 or more are stored but leave the colour unchanged.
    /// </summary>
    private void SetLineType(string typeStr)
    {
        int roomIndex = 0;
        for (int i = 0; i < FindUIObject.wallList.Count; i++)
        {
            if (typeStr == FindUIObject.wallList[i])
            {
                roomIndex = i;
                break;
            }
        }
        Crline.wallType = roomIndex;
        if (Crline.wallType == 0)
        {
            SetColor(normalColor, bNormalColor);
        }
        else if (Crline.wallType == 1)
        {
            SetColor(hideWallColor, bHideColor);
        }
        else if (Crline.wallType == 2)
        {
            SetColor(noShowWallColor, bNoShowColor);
        }
    }

    /// <summary>
    /// Awake overwrites both values with the meshes' own colours, so inspector values here have no
    /// effect. In each pair, the plain colour is for the mark line and the b-prefixed colour is for
    /// the back mesh.
    /// </summary>
    [HideInInspector]
    public Color normalColor = Color.white;
    [HideInInspector]
    public Color bNormalColor = Color.white;
    public Color hideWallColor = Color.white;
    public Color bHideColor = Color.white;
    public Color noShowWallColor = Color.white;
    public Color bNoShowColor = Color.white;
    public Color skyDivideColor = Color.white;
    public Color bskyDivideColor = Color.white;
    public Color selectColor = new Color(100 / 255f, 155 / 255f, 248 / 255f);
    public Color bselectColor = new Color(100 / 255f, 155 / 255f, 248 / 255f);

    /// <summary>
    /// uILineMesh is the inner mark line on the MarkLine child, and backLineMesh is the outline
    /// mesh on this object.
    /// </summary>
    private UILineMesh uILineMesh;
    private UILineMesh backLineMesh;


    /// <summary>
    /// Remember whether the user has shown each ruler. GetScaleLineShow positions a ruler either
    /// way but only activates it when its flag is true.
    /// </summary>
    public bool b_scalLine1 = true;
    public bool b_scalLine = true;
    private ScaleLine scaleLine;
    private ScaleLine scaleLine_1;
    private Transform boxTrans;

    /// <summary>
    /// Every lookup here must find its child or later calls fail. Both meshes share one texture
    /// loaded from Resources. The normal colours are captured from the meshes before AreaDivide
    /// replaces the back colour with grey, so later resets to normal use that grey.
    /// </summary>
    void Awake()
    {

        uILineMesh = transform.Find("MarkLine").GetComponent<UILineMesh>();
        backLineMesh = transform.GetComponent<UILineMesh>();
        Texture te = Resources.Load<Texture>("CodeModel/Covers/white");
        uILineMesh.texture = te;
        backLineMesh.texture = te;
        normalColor = uILineMesh.color;
        bNormalColor = backLineMesh.color;
        if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide)
        {
            bNormalColor = backLineMesh.color = new Color(170 / 255f, 170 / 255f, 170 / 255f);
            uILineMesh.gameObject.SetActive(false);
        }
        scaleLine = transform.Find("ScaleLine").GetComponent<ScaleLine>();
        scaleLine.InitData();
        scaleLine_1 = transform.Find("ScaleLine_1").GetComponent<ScaleLine>();
        scaleLine_1.InitData();
        scaleLine_1.gameObject.SetActive(false);
        boxTrans = transform.Find("Box");
    }


    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Colours only change while the current mode's brushType is China; otherwise the call does
    /// nothing. In AreaDivide only the back mesh is coloured, since the mark line is hidden there.
    /// </summary>
    public void SetColor(Color color, Color bcolor)
    {
        if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.InnerLayout)
        {
            if (PointLineManage.brushType == PointLineManage.BrushType.China)
            {
                uILineMesh.color = color;
                backLineMesh.color = bcolor;
            }
        }
        else if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide)
        {
            if (DivideManage.brushType == DivideManage.BrushType.China)
            {
                backLineMesh.color = bcolor;
            }
        }
    }

    /// <summary>
    /// Only AreaDivide is handled here, and it sets the back colour whatever the brush type is. An
    /// InnerLayout call changes nothing.
    /// </summary>
    public void ReadColor(Color color, Color bcolor)
    {
        if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide)
        {
            backLineMesh.color = bcolor;
        }
    }

    /// <summary>
    /// Returns the point transform's world position without z. A missing point reads as zero and is
    /// logged, and setting it while the point is missing does nothing.
    /// </summary>
    public Vector2 StartPos
    {
        get
        {
            if (m_startPoint == null)
            {
                Debug.Log("____m_startPoint is null.");
                return Vector2.zero;
            }
            return m_startPoint.transform.position;
        }
        set
        {
            if (m_startPoint != null)
            {
                m_startPoint.transform.position = value;
            }
        }
    }
    public Vector2 EndPos
    {
        get
        {
            if (m_endPoint == null)
            {
                Debug.Log("____m_endPoint is null.");
                return Vector2.zero;
            }
            return m_endPoint.transform.position;
        }
        set
        {
            if (m_endPoint != null)
            {
                m_endPoint.transform.position = value;
            }
        }
    }

    /// <summary>
    /// Stores the width without running the Width setter, so no mesh is rebuilt. The collider gets
    /// the positions exactly as passed, while the doors are projected with the LinePointToPoint
    /// conversion of those positions.
    /// </summary>
    public void SetLineEndPoint(Vector2 startPos, Vector2 endPos, float width)
    {
        _width = width;
        SetLineBoxColldier(startPos, endPos, width);
        Vector2 startPoint = PointLineManage.LinePointToPoint(startPos);
        Vector2 endPoint = PointLineManage.LinePointToPoint(endPos);
        Vector2 lineSub = endPoint - startPoint;
        for (int i = 0; i < doorList.Count; i++)
        {
            if (doorList[i])
            {
                Vector2 onLineVector = doorList[i].position;
                Vector2 sub = onLineVector - startPoint;
                float dis = Vector2.Dot(sub, lineSub.normalized);
                // Each door moves to its perpendicular foot on the infinite line, not clamped to
                // the segment. For example, start (0,0), end (10,0) and a door at (3,4) give a dot
                // of 3, so the door moves to (3,0). Destroyed doors are skipped.
                doorList[i].position = startPoint + lineSub.normalized * dis;
                UIThingElement uiThing = doorList[i].GetComponent<UIThingElement>();
                if (uiThing)
                {
                    // After moving, the door's model data is refreshed from its new position.
                    uiThing.SetCrThingData();
                }
            }
        }
    }

    //更新标尺刻度
    public void UpdataScale(int fontSize)
    {
        // Sets the font size and then rebuilds the ruler placement.
        scaleLine.SetShowtFontSize(fontSize);
        GetScaleLineShow();
    }

    /// <summary>
    /// Needs at least six outline points, so SetMeshData must have filled the back mesh first. Both
    /// rulers are hidden and then placed again against every plane polygon.
    /// </summary>
    public void GetScaleLineShow()
    {
        if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.InnerLayout)
        {
            int roomIndex = 0;
            scaleLine.gameObject.SetActive(false);
            scaleLine_1.gameObject.SetActive(false);
            Vector2 startLineMeshPos = PointLineManage.LinePointToPoint(backLineMesh.Points[1]);
            Vector2 endLineMeshPos = PointLineManage.LinePointToPoint(backLineMesh.Points[4]);

            // Tests outline corner 1 (start, + side) against each plane, and corner 4 (end, -
            // side) only when corner 1 misses. A later matching plane places the same ruler again,
            // so the last match wins.
            for (int i = 0; i < FindUIObject.planeAreaRect.childCount; i++)
            {
                UIPlane uiPlane = FindUIObject.planeAreaRect.GetChild(i).GetComponent<UIPlane>();
                if (uiPlane)
                {
                    List<Vector2> polygonPoint = new List<Vector2>();
                    for (int j = 0; j < uiPlane.PointList.Count; j++)
                    {
                        polygonPoint.Add(new Vector2(uiPlane.PointList[j].transform.position.x, uiPlane.PointList[j].transform.position.y));
                    }
                    if (MathUtility.InPolygon(startLineMeshPos, polygonPoint))
                    {
                        if (b_scalLine)
                        {
                            scaleLine.gameObject.SetActive(true);//有刻度线启用刻度线，没刻度线初始化只显示框
                        }
                        Vector2 lineDir = (backLineMesh.Points[2] - backLineMesh.Points[1]).normalized;
                        // The ruler runs along the + side edge and reaches one unit past each
                        // corner, passed end first. For example, corners (0,0) and (10,0) give
                        // (11,0) and (-1,0).
                        scaleLine.ShowScaleLine(backLineMesh.Points[2] + lineDir, backLineMesh.Points[1] - lineDir, PointLineManage.PointWidth, false);
                        // Moving the ruler under layoutScaleRect takes it out of this object's
                        // hierarchy. It is also what ShowHideScaleLine checks before toggling.
                        scaleLine.transform.SetParent(FindUIObject.layoutScaleRect);
                        roomIndex++;
                    }
                    else if (MathUtility.InPolygon(endLineMeshPos, polygonPoint))
                    {
                        if (b_scalLine1)
                        {
                            scaleLine_1.gameObject.SetActive(true);//有刻度线启用刻度线，没刻度线初始化只显示框
                        }
                        Vector2 lineDir = (backLineMesh.Points[5] - backLineMesh.Points[4]).normalized;
                        scaleLine_1.ShowScaleLine(backLineMesh.Points[5] + lineDir, backLineMesh.Points[4] - lineDir, PointLineManage.PointWidth, false);
                        scaleLine_1.transform.SetParent(FindUIObject.layoutScaleRect);
                        roomIndex++;
                    }
                }
            }
            // If neither corner lies in any plane, the first ruler falls back to the centre line
            // between the two point transforms.
            if (roomIndex == 0)
            {
                if (b_scalLine)
                {
                    scaleLine.gameObject.SetActive(true);//有刻度线启用刻度线，没刻度线初始化只显示框
                }
                Vector2 linStart = PointLineManage.PointToLinePoint(StartPos);
                Vector2 linEnd = PointLineManage.PointToLinePoint(EndPos);
                scaleLine.ShowScaleLine(linStart, linEnd, PointLineManage.PointWidth, false);
                scaleLine.transform.SetParent(FindUIObject.layoutScaleRect);
            }
        }
        else if (FindUIObject.drawLineType == DrawLineUtility.DrawLineType.AreaDivide)
        {
            // Works like the InnerLayout branch, but uses DivPlaneRect planes and DivideManage
            // conversions.
            int roomIndex = 0;
            scaleLine.gameObject.SetActive(false);
            scaleLine_1.gameObject.SetActive(false);
            Vector2 startLineMeshPos = DivideManage.LinePointToPoint(backLineMesh.Points[1]);
            Vector2 endLineMeshPos = DivideManage.LinePointToPoint(backLineMesh.Points[4]);

            for (int i = 0; i < FindUIObject.DivPlaneRect.childCount; i++)
            {
                UIPlane uiPlane = FindUIObject.DivPlaneRect.GetChild(i).GetComponent<UIPlane>();
                if (uiPlane)
                {
                    List<Vector2> polygonPoint = new List<Vector2>();
                    for (int j = 0; j < uiPlane.PointList.Count; j++)
                    {
                        polygonPoint.Add(new Vector2(uiPlane.PointList[j].transform.position.x, uiPlane.PointList[j].transform.position.y));
                    }
                    if (MathUtility.InPolygon(startLineMeshPos, polygonPoint))
                    {
                        if (b_scalLine)
                        {
                            scaleLine.gameObject.SetActive(true);//有刻度线启用刻度线，没刻度线初始化只显示框
                        }
                        Vector2 lineDir = (backLineMesh.Points[2] - backLineMesh.Points[1]).normalized;
                        scaleLine.ShowScaleLine(backLineMesh.Points[2] + lineDir, backLineMesh.Points[1] - lineDir, PointLineManage.PointWidth, false);
                        scaleLine.transform.SetParent(FindUIObject.divScaleRect);
                        roomIndex++;
                    }
                    else if (MathUtility.InPolygon(endLineMeshPos, polygonPoint))
                    {
                        if (b_scalLine1)
                        {
                            scaleLine_1.gameObject.SetActive(true);//有刻度线启用刻度线，没刻度线初始化只显示框
                        }
                        Vector2 lineDir = (backLineMesh.Points[5] - backLineMesh.Points[4]).normalized;
                        scaleLine_1.ShowScaleLine(backLineMesh.Points[5] + lineDir, backLineMesh.Points[4] - lineDir, PointLineManage.PointWidth, false);
                        scaleLine_1.transform.SetParent(FindUIObject.divScaleRect);
                        roomIndex++;
                    }
                }
            }
            if (roomIndex == 0)
            {
                if (b_scalLine)
                {
                    scaleLine.gameObject.SetActive(true);//有刻度线启用刻度线，没刻度线初始化只显示框
                }
                Vector2 linStart = DivideManage.PointToLinePoint(StartPos);
                Vector2 linEnd = DivideManage.PointToLinePoint(EndPos);
                scaleLine.ShowScaleLine(linStart, linEnd, PointLineManage.PointWidth, false);
                // Area-divide mode parents its side rulers and its centre-line ruler to
                // divScaleRect.
                scaleLine.transform.SetParent(FindUIObject.divScaleRect);
            }
        }
    }

    /// <summary>
    /// Creates the trigger collider on Box the first time it is needed. Its length is the segment
    /// length plus PointWidth, so it reaches half PointWidth past each end, and its height is the
    /// width.
    /// </summary>
    public void SetLineBoxColldier(Vector2 startPos, Vector2 endPos, float width)
    {
        if (!boxTrans.GetComponent<BoxCollider2D>())
        {
            boxTrans.gameObject.AddComponent<BoxCollider2D>();
        }
        BoxCollider2D boxCol = boxTrans.GetComponent<BoxCollider2D>();
        boxCol.offset = Vector2.zero;
        float xLength = Vector2.Distance(startPos, endPos) + PointLineManage.PointWidth;
        boxCol.size = new Vector2(xLength, width);
        Vector2 upNor = (endPos - startPos).normalized;
        Vector2 right = Vector2.right;

        // The cross product's z equals minus dir.y, so a downward direction gives a negative
        // angle. For example, (0,-1) gives -90 and (0,1) gives +90.
        Vector3 cross = Vector3.Cross(upNor, new Vector3(1, 0, 0));
        float angle = Vector3.Angle(upNor, new Vector3(1, 0, 0));
        if (cross.z > 0)
        {
            angle *= (-1);
        }
        boxTrans.transform.localRotation = Quaternion.Euler(0, 0, angle);
        boxCol.edgeRadius = 0.01f;
        boxCol.isTrigger = true;
        Vector2 _start = startPos;
        Vector2 _end = endPos;
        // Centres Box at the segment midpoint in anchored coordinates. For example, start (0,0)
        // and end (10,0) give (5,0).
        boxTrans.GetComponent<RectTransform>().anchoredPosition = (_start + _end) * 0.5f;
    }


    /// <summary>
    /// Returns null until SetLineBoxColldier has run at least once.
    /// </summary>
    public BoxCollider2D GetBoxCollider()
    {
        return boxTrans.GetComponent<BoxCollider2D>();
    }

    /// <summary>
    /// Toggles only while the ruler sits under layoutScaleRect, so in AreaDivide nothing happens.
    /// The new state is saved in b_scalLine so that the next GetScaleLineShow keeps it.
    /// </summary>
    public void ShowHideScaleLine()
    {
        if (scaleLine != null && scaleLine.transform.parent == FindUIObject.layoutScaleRect)
        {
            scaleLine.gameObject.SetActive(!scaleLine.gameObject.activeSelf);
            b_scalLine = scaleLine.gameObject.activeSelf;
        }
    }
    public void ShowHideScaleLine1()
    {
        if (scaleLine_1 != null && scaleLine_1.transform.parent == FindUIObject.layoutScaleRect)
        {
            scaleLine_1.gameObject.SetActive(!scaleLine_1.gameObject.activeSelf);
            b_scalLine1 = scaleLine_1.gameObject.activeSelf;
        }
    }

    /// <summary>
    /// The rulers are moved out of this object's hierarchy by GetScaleLineShow, so they are not
    /// destroyed with the line and have to be removed here.
    /// </summary>
    public void DestroyScaleLine()
    {
        if (scaleLine != null)
        {
            DestroyImmediate(scaleLine.gameObject);
            DestroyImmediate(scaleLine_1.gameObject);
        }
    }

}
