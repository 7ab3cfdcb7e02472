/*
 * Shows a rectangle as a translucent blue UIMeshPlane on this object and lets keys replace it with
 * the largest rectangle found in the first hall region. Start gets or adds the plane, gives it a
 * white texture from Resources and draws a default 5000 by 2500 box; M and N call
 * CRUtilityEx.GetMaxRectInRegion, N passing true, copy its four corners into boxP1 to boxP4, and
 * SetUIMeshPlane redraws.
 */
using System.Collections.Generic;
using UnityEngine;
using FenvoVan;

public class testMaxRectangle : MonoBehaviour {
    private UIMeshPlane m_MeshPlane = null;
    /// <summary>
    /// Corners in layout units, in the order they are handed to the plane.
    /// </summary>
    public Vector2 boxP1 = Vector2.zero;
    public Vector2 boxP2 = Vector2.zero;
    public Vector2 boxP3 = Vector2.zero;
    public Vector2 boxP4 = Vector2.zero;

    // Use this for initialization
    void Start () {
        m_MeshPlane = GetComponent<UIMeshPlane>();
        if (m_MeshPlane == null) {
            m_MeshPlane = gameObject.AddComponent<UIMeshPlane>();
        }
        m_MeshPlane.color = new Color(0, 0, 1, 0.2f);
        Texture t = Resources.Load<Texture>("CodeModel/Covers/white");
        m_MeshPlane.texture = t;

        boxP1 = new Vector2(0f, 0f);
        boxP2 = new Vector2(0f, 2500f);
        boxP3 = new Vector2(5000f, 2500f);
        boxP4 = new Vector2(5000f, 0f);
        SetUIMeshPlane();
    }
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyUp(KeyCode.M))
        {
            // Without a region the corners stay as they were and the plane is just rebuilt from
            // them.
            if (CloseRegionManager.Instance.hallLayout.regionList.Count > 0)
            {
                CRRegion curReg = CloseRegionManager.Instance.hallLayout.regionList[0];
                var mr = CRUtilityEx.GetMaxRectInRegion(curReg);
                boxP1 = mr.p1;
                boxP2 = mr.p2;
                boxP3 = mr.p3;
                boxP4 = mr.p4;
            }
            SetUIMeshPlane();
        }
        if (Input.GetKeyUp(KeyCode.N))
        {
            if (CloseRegionManager.Instance.hallLayout.regionList.Count > 0)
            {
                CRRegion curReg = CloseRegionManager.Instance.hallLayout.regionList[0];
                var mr = CRUtilityEx.GetMaxRectInRegion(curReg, true);
                boxP1 = mr.p1;
                boxP2 = mr.p2;
                boxP3 = mr.p3;
                boxP4 = mr.p4;
            }
            SetUIMeshPlane();
        }
    }

    private void SetUIMeshPlane()
    {
        if (m_MeshPlane != null)
        {
            List<Vector2> pList1 = new List<Vector2>();
            // Corners are scaled by PointLineManage.narrowConversion before reaching the plane,
            // and a new list is assigned each time instead of editing the old one.
            Vector2 p1 = boxP1 * PointLineManage.narrowConversion;
            Vector2 p2 = boxP2 * PointLineManage.narrowConversion;
            Vector2 p3 = boxP3 * PointLineManage.narrowConversion;
            Vector2 p4 = boxP4 * PointLineManage.narrowConversion;

            pList1.Add(p1);
            pList1.Add(p2);
            pList1.Add(p3);
            pList1.Add(p4);
            m_MeshPlane.Points = pList1;
        }
    }
}
