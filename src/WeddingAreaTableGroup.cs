/*
 * Pairs one editable working table area with a list of clone table areas placed at further
 * anchors. Things are placed only on the working table. Toggle with useAnchor copies the working
 * table's whole game object under each clone, and on the first such pass per table type it
 * registers grow things found in the copies with GrowThingManager. Anchors come from scene nodes
 * or positions and are saved and loaded as one element per table, with the working table first.
 * ResetAnchorForMovePath then picks which table's anchor the group's own anchor follows.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class WeddingAreaTableGroup : WeddingArea {
    /// <summary>
    /// Only area that holds placed things; ThingList, counting, camera anchors and SaveToXml
    /// forward to it.
    /// </summary>
    private WeddingArea m_TableArea;
    /// <summary>
    /// Clone areas in creation order; each alias appends the list count plus one to the group
    /// alias.
    /// </summary>
    private List<WeddingArea> m_CloneTables = new List<WeddingArea>();
    private bool m_GrowNeedToSort; // 비동기 로딩발생시 테이블 싱크가 이루어지지 않도록 처리해주기 위함

    public WeddingAreaTableGroup() : base() { }
    public WeddingArea WorkingArea {
        get { return m_TableArea; }
    }
    public override List<ThingObject> ThingList {
        get { return m_TableArea.ThingList; }
    }

    public bool GrowNeedToSort {
        get { return m_GrowNeedToSort; }
        set { m_GrowNeedToSort = value; }
    }

    /// <summary>
    /// Must run first, since most members dereference m_TableArea.
    /// </summary>
    public void InitTableGroup(string name, string aliasName, WeddingAreaType areaType) {
        InitArea(name, aliasName, areaType, false, 0);
        m_TableArea = new GameObject(name).AddComponent<WeddingArea>();
        m_TableArea.InitArea(name, aliasName, areaType, true, 0);
        m_TableArea.ParentThing = this;
        m_TableArea.gameOjbect.transform.parent = gameOjbect.transform;
    }

    /// <summary>
    /// With removeNode the clone areas are destroyed and dropped; otherwise only their copied
    /// content goes and the clones stay for the next Toggle. The working table is cleared either
    /// way.
    /// </summary>
    public override void ClearThings(bool removeNode = true) {
        if (removeNode) {
            ClearCloneThings();
        }
        else {
            ClearCloneTables();
        }
        m_TableArea.ClearThings();
    }
    /// <summary>
    /// RemoveThing destroys each clone and marks the group edited.
    /// </summary>
    public void ClearCloneThings() {
        foreach (WeddingArea clone in m_CloneTables) {
            RemoveThing(clone);
        }
        m_CloneTables.Clear();
    }

    /// <summary>
    /// Clones are touched only when the group is shown, the working table has things and clones
    /// exist; useAnchor rebuilds and shows a copy under each clone, otherwise every clone is
    /// hidden.
    /// </summary>
    public override void Toggle(bool isOn, bool useAnchor = false) {
        gameOjbect.SetActive(isOn && IsAreaExist);
        m_TableArea.Toggle(isOn, useAnchor);
        if (isOn && IsAreaExist && m_TableArea.ThingList.Count > 0 && m_CloneTables.Count > 0) {
            if (useAnchor) {
                ClearCloneTables();
            }
            for (int ii = 0; ii < m_CloneTables.Count; ii++) {
                GameObject cloneNode = m_CloneTables[ii].gameOjbect;
                cloneNode.SetActive(useAnchor);
                if (useAnchor) {
                    // The copy sits at zero local offset with identity rotation and unit scale, so
                    // it takes the clone's pose.
                    GameObject gObj = MonoBehaviour.Instantiate(m_TableArea.gameOjbect) as GameObject;
                    gObj.transform.parent = cloneNode.transform;
                    gObj.transform.localPosition = Vector3.zero;
                    gObj.transform.localRotation = Quaternion.identity;
                    gObj.transform.localScale = Vector3.one;
                }
            }
			// 그로잉 생성
			if (!GrowThingManager.Instance.IsCloneTableDone (AreaType == WeddingAreaType.MainTable) && useAnchor == true) {
                // idx 불규칙 해결을 위해 많이 사용되는 out 자리를 중간에 배치 [기초 8028 던 8029 가 8029]
                int[] TableArray = new int[17] { 8, 0, 9, 1, 10, 2, 11, 3, 12, 4, 13, 5, 14, 6, 15, 7, 16 };
                bool isSingleSideCloneList = false; // 진짜 하나만 채워졌는지 여부, 하나만 채워졌어도 GrowNeedToSort = true, m_CloneTables.Count == 9 인 경우가있다.. 그경우 center를 sorttarget으로 지정하면 안됌.
                // The reordered sequence applies only when the flag is set and exactly 17 clones
                // exist; otherwise clones go in list order.
                if (GrowNeedToSort && m_CloneTables.Count == TableArray.Length)
                    isSingleSideCloneList = true;
                for (int index = 0; index < m_CloneTables.Count; index++) {
                    int OrderSorting = index;
                    if (isSingleSideCloneList)
                        OrderSorting = TableArray[index];
                    GameObject GrowthTable = m_CloneTables[OrderSorting].gameOjbect;
                    // 그로잉 자동 생성
                    GrowThingManager.Instance.SetTableCloneArea(this.AreaType == WeddingAreaType.MainTable, GrowthTable);
                    if (GrowThingManager.Instance.EnableGrow == true) {
                        // Includes inactive objects; only those with a non-zero GTType are
                        // registered.
                        ThingObject[] allClonePlaceThings = GrowthTable.GetComponentsInChildren<ThingObject>(true);
                        foreach (ThingObject objThing in allClonePlaceThings) {
                            //기초, 햅삐회, 샴페인, 던, 루미너스, 해시태그, 레터
                            if (objThing.GTType > 0) // GrowThingType.None = 0;
                                GrowThingManager.Instance.AddGrowThing(objThing.gameObject, (GrowThingType)objThing.GTType, objThing.GTIsGroup
                                    , objThing.GTLayer, (GrowAniType)objThing.GTAniType, (GrowAniType)objThing.GTOutAniType, false);
                        }
                    }
                }
                // Marked per table type, so later toggles skip registration for that type.
                GrowThingManager.Instance.SetCloneTableDone(AreaType == WeddingAreaType.MainTable);
            }
        }
    }
    public override int GetThingCount() {
        return m_TableArea.GetThingCount();
    }
    public override void ForceResetWithLight(bool forChilds = true) {
        m_TableArea.ForceResetWithLight(forChilds);
        for (int i = 0; i < m_CloneTables.Count; i++) {
            GameObject cloneNode = m_CloneTables[i].gameOjbect;
            // Picks up only active nested things, each reset without its children since they are
            // already in the array.
            ThingObject[] cTO = cloneNode.GetComponentsInChildren<ThingObject>();
            foreach (ThingObject to in cTO) {
                to.ForceResetWithLight(false);
            }
        }
    }
    public override void RecordCameraAnchor() {
        m_TableArea.RecordCameraAnchor();
    }
    public override void RestoreCameraAnchor() {
        m_TableArea.RestoreCameraAnchor();
    }

    /// <summary>
    /// Children are collected first because destroying them while looping over childCount would
    /// shift the indices; the clone areas stay in the list.
    /// </summary>
    private void ClearCloneTables() {
        foreach (WeddingArea clone in m_CloneTables) {
            ArrayList childList = new ArrayList();
            for (int ii = 0; ii < clone.gameOjbect.transform.childCount; ii++) {
                childList.Add(clone.gameOjbect.transform.GetChild(ii).gameObject);
            }
            foreach (GameObject go in childList) {
                GameObject.DestroyImmediate(go);
            }
        }
    }
    /// <summary>
    /// The working table keeps the node's pose with rotation zeroed and reapplied; a clone node
    /// adds a new non-placeable area under the group at that pose.
    /// </summary>
    public void SetAreaAnchorFromNode(Transform anchor, bool isClone) {
        if (isClone == false) {
            m_TableArea.areaAnchor.FromObject(anchor);
            m_TableArea.areaAnchor.rotation = Vector3.zero;
            m_TableArea.ApplyAnchor();
        }
        else {
            WeddingArea cArea = new GameObject(anchor.name).AddComponent<WeddingArea>();
            cArea.InitArea(anchor.name, AliasName + (m_CloneTables.Count + 1), AreaType, false, 0);
            cArea.ParentThing = this;
            cArea.gameObject.transform.parent = gameOjbect.transform;
            cArea.areaAnchor.FromObject(anchor);
            cArea.areaAnchor.rotation = Vector3.zero;
            cArea.areaAnchor.ToObject(cArea.gameObject.transform);

            m_CloneTables.Add(cArea);
        }
    }
    /// <summary>
    /// Like SetAreaAnchorFromNode but from a position and yaw, e.g. (5,0,3) with 90 gives that
    /// position turned 90 degrees about y; clones are all named CloneTable.
    /// </summary>
    public void SetAreaAnchorFromPosition(Vector3 position, float rotateYAngle, bool isClone) {
        Vector3 rot = new Vector3(0.0f, rotateYAngle, 0.0f);
        if (isClone == false) {
            m_TableArea.areaAnchor.position = position;
            m_TableArea.areaAnchor.rotation = rot;
            m_TableArea.ApplyAnchor();
        }
        else {
            string goName = "CloneTable";
            WeddingArea cArea = new GameObject(goName).AddComponent<WeddingArea>();
            cArea.InitArea(goName, AliasName + (m_CloneTables.Count + 1), AreaType, false, 0);
            cArea.ParentThing = this;
            cArea.gameObject.transform.parent = gameOjbect.transform;
            cArea.areaAnchor.position = position;
            cArea.areaAnchor.rotation = rot;
            cArea.areaAnchor.ToObject(cArea.gameObject.transform);
            m_CloneTables.Add(cArea);
        }
    }
    // 사용하지 않음
    private void SetAreaAnchorFromNodeGroup2(Transform anchorRoot) {
        m_CloneTables.Clear();
        for (int ii = 0; ii < anchorRoot.childCount; ii++) {
            Transform anchor = anchorRoot.GetChild(ii);
            if (ii == 0) {
                m_TableArea.areaAnchor.FromObject(anchor);
            }
            else {
                WeddingArea cArea = new GameObject(anchor.name).AddComponent<WeddingArea>();
                cArea.InitArea(anchor.name, AliasName + ii, AreaType, false, 0);
                cArea.ParentThing = this;
                cArea.gameObject.transform.parent = gameOjbect.transform;
                cArea.areaAnchor.FromObject(anchor);
                cArea.areaAnchor.ToObject(cArea.gameObject.transform);
                m_CloneTables.Add(cArea);
            }
        }
    }

    // 프리팹 생성할때 나가는 함수
    public override XmlElement SaveToXml(XmlDocument xmlDoc, int idx = 0) {
        return m_TableArea.SaveToXml(xmlDoc, 0);
    }
    // 테이블 매칭때 나가는 함수
    public override XmlElement SaveAnchorToXml(XmlDocument xmlDoc) {
        // The working table's anchor comes first, then each clone's, the order LoadAnchorFromXml
        // expects.
        XmlElement eArea = xmlDoc.CreateElement(base.Name);
        XmlElement eTableArea = m_TableArea.SaveAnchorToXml(xmlDoc);
        eArea.AppendChild(eTableArea);

        foreach (WeddingArea clone in m_CloneTables) {
            eArea.AppendChild(clone.SaveAnchorToXml(xmlDoc));
        }
        return eArea;
    }
    public override void LoadAnchorFromXml(XmlElement anchorNode, bool bHallLayout, bool bMatchMode) {
        // Loads only when the element count matches, e.g. 9 children for 8 clones; otherwise
        // nothing changes.
        if (anchorNode.ChildNodes.Count == m_CloneTables.Count + 1) {
            int idx = 0;
            foreach (XmlElement eArea in anchorNode) {
                if (idx == 0) {
                    m_TableArea.LoadAnchorFromXml(eArea, bHallLayout, bMatchMode);
                }
                else {
                    m_CloneTables[idx - 1].LoadAnchorFromXml(eArea, bHallLayout, bMatchMode);
                }
                idx++;
            }
            ResetAnchorForMovePath(bHallLayout);
        }
    }

    // 테이블 애니메이션 이동할때 사용하는 함수
    public void ResetAnchorForMovePath(bool bHallLayout) {
        // Starts from the working table's anchor, then takes x and z bounds over all tables.
        areaAnchor.FromAnchor(m_TableArea.areaAnchor);
        Vector3 topLeft = m_TableArea.areaAnchor.position, bottomRight = topLeft;
        foreach (WeddingArea clone in m_CloneTables) {
            Vector3 cp = clone.areaAnchor.position;
            if (cp.x < topLeft.x) {
                topLeft.x = cp.x;
            }
            else if (cp.x > bottomRight.x) {
                bottomRight.x = cp.x;
            }
            if (cp.z < topLeft.z) {
                topLeft.z = cp.z;
            }
            else if (cp.z > bottomRight.z) {
                bottomRight.z = cp.z;
            }
        }
        // For example, a working table at x 10 with clones at 0 and 20 gives centerX 10.
        float centerX = (topLeft.x + bottomRight.x) * 0.5f;
        if (AreaType == WeddingAreaType.MainTable) { // x依然靠近中心点时允许使用中心头桌
            // 원본 홀레이아웃 위치에 신부대기실이 있거나 신부대기실이 없는경우 // 향후 변경고려
            if (m_CloneTables.Count > 0) // 변경해달라고 요청할 일이 거의 없으므로 홀레이아웃에서 신부대기실이 있는 위치인제까지 찾지 않습니다.
            {
                // The first clone's anchor is used when the working table lies right of centre in
                // a hall layout, or left of it otherwise.
                if ((bHallLayout && areaAnchor.position.x > centerX) ||
                    (!bHallLayout && areaAnchor.position.x < centerX)) {
                    areaAnchor.FromAnchor(m_CloneTables[0].areaAnchor);
                }
            }
        }
        else {
            // // 겨울 layout의 중앙이 x150이다. 홀방향에 따른 x축 중앙에 있는 제일 아래쪽 테이블을 찾음
            int minIdx = -1;
            // Hall layouts look for the smallest x right of centre among clones 2 to 6 units below
            // the largest z; otherwise the search takes the largest x left of centre among clones
            // 2 to 6 above the smallest z. For example, a largest z of 20 admits a clone at z 16
            // but not one at 13.
            float minX = bHallLayout ? bottomRight.x : topLeft.x;
            for (int ii = 0; ii < m_CloneTables.Count; ii++) {
                Vector3 cp = m_CloneTables[ii].areaAnchor.position;
                if (bHallLayout) {
                    if (cp.x > centerX && cp.z < bottomRight.z - 2f && cp.z > bottomRight.z - 6f && cp.x <= minX) {
                        minIdx = ii;
                        minX = cp.x;
                    }
                }
                else {
                    if (cp.x < centerX && cp.z > topLeft.z + 2f && cp.z < topLeft.z + 6f && cp.x >= minX) {
                        minIdx = ii;
                        minX = cp.x;
                    }
                }
            }
            // If no clone qualifies, the working table's anchor stays.
            if (minIdx >= 0) {
                areaAnchor.FromAnchor(m_CloneTables[minIdx].areaAnchor);
            }
        }
    }
}
