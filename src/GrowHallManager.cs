/*
 * Lazily created singleton that keeps one HallAreaAni per CRRegion and forwards hall objects to
 * whichever area was last created or looked up. Nothing is created or forwarded unless EnableGrow
 * is set, and the HasGrowHall getter also requires it. CreatePlatemBox builds a single thin grey
 * cube under a given parent.
 */
using UnityEngine;
using System.Collections.Generic;
using AnimatSpace;
using FenvoVan;

public class GrowHallManager
{
    static GrowHallManager _instance = null;
    public static GrowHallManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GrowHallManager();
            }
            return _instance;
        }
    }

    bool m_EnableGrow = false;
    public bool EnableGrow
    {
        get { return m_EnableGrow; }
        set { m_EnableGrow = value; }
    }

    bool m_HasGrowHall = false;
    public bool HasGrowHall
    {
        get { return (m_EnableGrow && m_HasGrowHall); }
        set { m_HasGrowHall = value; }
    }

    List<HallAreaAni> hallAreaAniList = new List<HallAreaAni>();
    public GameObject aniPlatform = null;//新建的遮挡升起的小柱子 

    HallAreaAni m_CurrentArea = null;

    /// <summary>
    /// Finds the area by comparing each stored region with == or appends a new one, then makes it
    /// current. When growth is disabled it returns null and leaves the current area unchanged.
    /// </summary>
    public HallAreaAni CreateHallAreaAni(CRRegion r1)
    {
        HallAreaAni haa = null;

        if(EnableGrow)
        {
            foreach (HallAreaAni area in hallAreaAniList)
            {
                if (r1 == area.cRRegion)
                {
                    haa = area;
                    break;
                }
            }

            if (haa == null)
            {
                haa = new HallAreaAni();
                haa.cRRegion = r1;

                hallAreaAniList.Add(haa);
            }

            m_CurrentArea = haa;
        }

        return haa;
    }

    public AnimatSpace.HallAreaAni GetCurrentArea()
    {
        return m_CurrentArea;
    }

    public void AddHallTempList(HallAreaType type, Transform parent, GameObject obj, float length = 0, float width = 0, int colNum = 0)
    {
        // Silently drops the object when no area has been made current or obj is null.
        if (m_CurrentArea != null && obj != null)
        {
            m_CurrentArea.AddHallTempList(type, parent, obj, length, width, colNum);
        }
    }

    public List<HallAreaAni> GetList()
    {
        return hallAreaAniList;
    }

    public void OnHide()
    {
        for (int i = 0; i < hallAreaAniList.Count; i++)
        {
            hallAreaAniList[i].HideAllThing();
        }
    }

    public void OnClear()
    {
        for (int i = 0; i < hallAreaAniList.Count; i++)
        {
            hallAreaAniList[i].Clear();
        }

        hallAreaAniList.Clear();
    }

    public void CreatePlatemBox(UnityEngine.Bounds bounds, Transform parent, Vector3 parentPos)
    {
        // Reset first so aniPlatform stays null when growth is disabled.
        aniPlatform = null;
        if(EnableGrow)
        {
            //这块遮挡板的占地面积  宽就是间隔加间隔的宽度，长是 间隔的长加前后面的间隔的长         
            aniPlatform = GameObject.CreatePrimitive(PrimitiveType.Cube);
            aniPlatform.transform.SetParent(parent);
            // The footprint is the bounds plus 4 on x and z; for example, 10 by 8 bounds give a 14
            // by 12 cube that is 0.01 high.
            aniPlatform.transform.localScale = new UnityEngine.Vector3(bounds.size.x + 4, 0.01f, bounds.size.z + 4);  //+4 保证遮挡的住
            // The local offset cancels parentPos, and the parent is moved to parentPos below. With
            // an unrotated, unscaled parent, the cube's x and z therefore end at world 0.
            aniPlatform.transform.localPosition = new Vector3(-parentPos.x, -0.01f, -parentPos.z);  //只建一块遮挡板
            Material mat = new Material(Shader.Find("Standard"));
            mat.hideFlags = UnityEngine.HideFlags.HideAndDontSave;//将材质设为隐藏，可以再编辑器中信心进行材质变换播放动画时，当把play改为stop时，变换材质的物体还是会呈变换材质的状态，使用此代码把游戏场景中的物质全部改为最初的状态
            mat.color = new Color(114f / 255f, 114f / 255f, 128f / 255f);
            aniPlatform.GetComponent<MeshRenderer>().material = mat;
            parent.position = parentPos;
        }
    }
}
