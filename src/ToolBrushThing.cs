/*
 * Paints copies of a chosen thing onto nearly flat surfaces under the mouse, and erases painted
 * copies, while the shared SelectThing.pickUPType is ThingBrush. Each frame Update raycasts from
 * the mouse. In Brush state, holding the left button places thingCount copies each time the
 * accumulated cursor travel exceeds the prefab's largest half-extent. In Clear state, holding the
 * button deletes painted copies near the last hit point. Painted transforms are kept in thingList.
 * OpenBrushState enters the mode, OpenBrushLoadThing supplies the prefab, and ClearBrushState
 * leaves the mode. LateUpdate and OnRenderObject draw a ring of radius brushSize around the last
 * hit point.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 笔刷物体工具
/// </summary>
public class ToolBrushThing : MonoBehaviour
{
    /// <summary>
    /// 绘制道具物体
    /// </summary>
    public GameObject prefabs;
    /// <summary>
    /// 是否加载预设物体
    /// </summary>
    public bool isLoadPrefab;
    /// <summary>
    /// 绘制大小
    /// </summary>
    public float brushSize = 0.2f;
    /// <summary>
    /// 绘制数量
    /// </summary>
    public int thingCount = 2;
    /// <summary>
    /// 圆圈颜色
    /// </summary>
    private Color circleColor = Color.green;
    /// <summary>
    /// 圆圈详细程度
    /// </summary>
    private int circleDetail = 60;
    /// <summary>
    /// 笔刷状态
    /// </summary>
    public BrushState brushState = BrushState.Brush;
    /// <summary>
    /// 圆圈坐标点
    /// </summary>
    private List<Vector3> axisVector = new List<Vector3>();
    /// <summary>
    /// 绘制物体列表
    /// </summary>
    private List<Transform> thingList = new List<Transform>();
    /// <summary>
    /// 目标上次记录距离
    /// </summary>
    float lastDis;
    /// <summary>
    /// 记录坐标
    /// </summary>
    Vector3 targetPos;
    /// <summary>
    /// 绘制材质
    /// </summary>
    static Material lineMaterial;
    /// <summary>
    /// 上次记录的最大距离
    /// </summary>
    float lastMaxDist = 0.4f;
    /// <summary>
    /// lineMaterial is static, so the material is created once and shared by every instance of this
    /// component.
    /// </summary>
    void Awake()
    {
        if (!lineMaterial)
        {
            lineMaterial = new Material(Shader.Find("Custom/AxisLine"));
            lineMaterial.color = new Color(1f, 1f, 1f,  0.4f);
        }
    }
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Nothing happens unless brush mode is active and the pointer is off the UI.
        if (SelectThing.pickUPType != PickUPType.ThingBrush)
        {
            return;
        }
        if(SelectThing.IsPointOverGameObject(Input.mousePosition))
        {
            return;
        }
        // 将鼠标坐标转为从屏幕发射到这个点的射线
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        // 通过射线与场景的碰撞判断射线是否碰到场景中的物体
        if (Physics.Raycast(ray, out hit))
        {
            if (brushState == BrushState.Brush)
            {
                if(Input.GetMouseButton(0))
                {
                    // 获取法线和垂直向上方向夹角
                    float angle= Vector3.Angle(hit.normal, Vector3.up.normalized);
                    // Paints only where the hit normal is within 20 degrees of straight up and a
                    // prefab has been loaded.
                    if (angle >= 0 && angle<= 20&& prefabs!=null)
                    {
                        ///计算物体X轴，Z轴和Y轴的宽高大小
                        //////使用最大边值作为绘制间距
                        Bounds bounds = UtilityAglorithmScript.GetModelBoxColliderPos(prefabs.transform);
                        float valW = bounds.size.x * 0.5f;
                        float valD = bounds.size.z * 0.5f;
                        float valH = bounds.size.y * 0.5f;
                        float maxValue1 = valW > valD ? valW : valD;
                        // The spacing is the largest half-extent of the prefab's bounds. For
                        // example, a size of 1.0 x 0.4 x 0.6 gives halves of 0.5, 0.2 and 0.3, so
                        // the spacing is 0.5.
                        lastMaxDist = maxValue1 > valH ? maxValue1 : valH;
                        // Adds the cursor's travel since the previous frame's hit; targetPos is
                        // updated at the end of each hit frame.
                        lastDis += Vector3.Distance(targetPos, hit.point);
                        if (lastDis > lastMaxDist)
                        {
                            for (int i = 0; i < thingCount; i++)
                            {
                                GameObject insGameObj = null;
                                // The first copy after loading reuses the loaded object itself,
                                // which OpenBrushLoadThing deactivated, and it is reactivated
                                // here. Every later copy is instantiated through SelectThing.
                                if (isLoadPrefab)
                                {
                                    prefabs.SetActive(true);
                                    insGameObj = prefabs;
                                    isLoadPrefab = false;
                                }
                                else
                                {
                                    insGameObj = SelectThing.InstantiateThing(prefabs.GetComponent<ThingObject>());
                                }
                                // Each copy lands at a random point inside a square of side 2 x
                                // brushSize centred on the hit, raised 0.1 above the surface.
                                float x=Random.Range(hit.point.x - brushSize, hit.point.x + brushSize);
                                float y=hit.point.y;
                                float z=Random.Range(hit.point.z - brushSize, hit.point.z + brushSize);
                                insGameObj.transform.position = new Vector3(x, y + 0.1f, z);
                                // Scale varies randomly between 0.6 and 1.3 on X and Z, while Y
                                // stays at 1.
                                x=Random.Range(0.6f, 1.3f);
                                z=Random.Range(0.6f, 1.3f);
                                insGameObj.transform.localScale=new Vector3(x, 1f, z);
                                // The integer overload of Random.Range gives a whole-degree yaw
                                // from 0 to 359; X and Z rotation are kept.
                                float eulerY = Random.Range(0, 360);
                                insGameObj.transform.localRotation = Quaternion.Euler(insGameObj.transform.localEulerAngles.x, eulerY, insGameObj.transform.localEulerAngles.z);
                                thingList.Add(insGameObj.transform);
                           
                            }
                            // Travel is reset after each batch, so the next batch needs another
                            // spacing's worth of movement.
                            lastDis = 0;
                        }
                    }
                }

            }
            else
            {
                if (Input.GetMouseButton(0))
                {
                    ClearBrushThing();
                }
            }
            // The last hit point is recorded in both states; it centres the ring and is the
            // reference point for erasing.
            targetPos = hit.point;
        }
        else
        {
            // When the ray misses, releasing the button resets the accumulated travel.
            if(Input.GetMouseButtonUp(0))
            {
                lastDis = 0;
            }
        }
    }
    /// <summary>
    /// 获取笔刷中的当前物体
    /// </summary>
    /// <returns></returns>
    public List<Transform> GetThing()
    {
        return thingList;
    }
    /// <summary>
    /// 打开笔刷状态
    /// </summary>
    public void OpenBrushState()
    {
        // The mode is entered only from NoPickUp. thingCount is set to 1 here, whatever its field
        // default, and prefabs is cleared, so nothing is painted until OpenBrushLoadThing supplies
        // one.
        if(SelectThing.pickUPType== PickUPType.NoPickUp)
        {
            //进入笔刷模式
            SelectThing.pickUPType = PickUPType.ThingBrush;
            brushSize = 0.2f; //绘制大小
            thingCount = 1; //绘制数量
            lastDis = 0;
            isLoadPrefab = false;
            prefabs = null;
            brushState = BrushState.Brush;
            SelectThing.CancleReplaceThing();
        }
    }
    /// <summary>
    /// 加载笔刷物体
    /// </summary>
    /// <param name="thing"></param>
    public void OpenBrushLoadThing(ThingObject thing)
    {
        if (brushState == BrushState.Brush)
        {
            // Loading is refused with a bubble tip while edit-thing mode is on, and also while the
            // brush is in Clear state.
            if (WeddingManager.Instance.IsEditThingMode)
            {
                FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("请选择婚礼方案后，再使用描画工具");
                return;
            }
            prefabs = thing.gameObject;
            prefabs.SetActive(false);

            isLoadPrefab = true;
        }
        else
        {
            FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("描画工具为清除状态时，加载刷子物件无效");
            return;
        }
    }

    /// <summary>
    /// 清除绘制状态
    /// </summary>
    public void ClearBrushState(bool isClear= false)
    {
        if (SelectThing.pickUPType == PickUPType.ThingBrush)
        {
            SelectThing.pickUPType = PickUPType.NoPickUp;
            lastDis = 0;
            isLoadPrefab = false;
            prefabs = null;
            brushState = BrushState.Brush;
            // Only when isClear is true and copies exist are the painted transforms passed to
            // SelectThing.MakeCombineNewObject and the list emptied; otherwise thingList is kept.
            if(isClear&& thingList.Count>0)
            {
                SelectThing.MakeCombineNewObject(thingList);
                thingList.Clear();
            }

        }
    }
    /// <summary>
    /// 清除笔刷物体
    /// </summary>
    private void ClearBrushThing()
    {
        if(SelectThing.pickUPType == PickUPType.ThingBrush)
        {
            // Nothing is erased in Brush state.
            if(brushState== BrushState.Brush)
            {
            }
            else
            {
                if(thingList.Count>0)
                {
                    List<Transform> list = new List<Transform>();
                    // The loop walks backwards so that removing an entry never shifts entries that
                    // have not been visited yet.
                    for (int i = thingList.Count - 1; i >= 0; i--)
                    {
                        Vector3 pos = thingList[i].position;
                        float dis = Vector3.Distance(pos, targetPos);
                        // This is a full 3D distance to the last hit point. Entries without a
                        // ThingObject stay in the list.
                        if (dis < brushSize)
                        {
                            ThingObject thing = thingList[i].GetComponent<ThingObject>();
                            if (thing != null)
                            {
                                list.Add(thingList[i]);
                                thingList.Remove(thingList[i]);
                            }
                        }
                    }
                    SelectThing.DeletListThing(list);
                }
            }
        }
    }
    /// <summary>
    /// 更新位置
    /// </summary>
    private void LateUpdate()
    {
        if (SelectThing.pickUPType != PickUPType.ThingBrush)
        {
            return;
        }
        axisVector.Clear();
        // The ring points are rebuilt every frame around the latest targetPos.
        SetCirle(targetPos, brushSize, axisVector);
    }

    public void OnRenderObject()
    {
        if (SelectThing.pickUPType != PickUPType.ThingBrush)
        {
            return;
        }
        // The material pass is set before the immediate-mode GL drawing.
        lineMaterial.SetPass(0);
        DrawCircle(axisVector, circleColor);
    }

    /// <summary>
    /// 设置圆圈坐标
    /// </summary>
    /// <param name="center"></param>
    /// <param name="size"></param>
    /// <param name="lines"></param>
    private void SetCirle(Vector3 center, float size, List<Vector3> lines)
    {
        // With circleDetail 60 each step is 6 degrees. The loop makes 61 points, and the last one
        // repeats the first, which closes the ring.
        float onceAngle = 360.0f / (circleDetail);
        for (int jj = 0; jj < circleDetail+1; jj++)
        {
            float angle = jj * onceAngle * Mathf.Deg2Rad;
            //根据弧度计算点的坐标
            float x_mouse = Mathf.Sin(angle) * size;
            float z_mouse = Mathf.Cos(angle) * size;
            Vector3 lienPos = new Vector3(center.x + x_mouse, center.y, center.z + z_mouse);
            lines.Add(lienPos);
        }
    }
    private void DrawCircle( List<Vector3> lines, Color color)
    {
        GL.Begin(GL.LINES);
        GL.Color(color);
        // Consecutive point pairs form line segments, so 61 points give 60 segments.
        for (int i = 0; i < lines.Count - 1; i++)
        {
            GL.Vertex(lines[i]);
            GL.Vertex(lines[i + 1]);
        }
        GL.End();
    }
    public enum BrushState
    {
        Brush,
        Clear,
    };
}
