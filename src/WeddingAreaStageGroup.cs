/*
 * Holds several child WeddingAreas of the same type and shows only one of them, the working area,
 * at a time. InitStageGroup creates the children under its own game object. SwitchWorkingArea and
 * Toggle then activate only the child at the working index, while clearing, counting and saving
 * are forwarded to the children.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class WeddingAreaStageGroup : WeddingArea {
    private List<WeddingArea> m_AreaList = new List<WeddingArea>();
    private int m_WorkingAreaIdx;

    public WeddingAreaStageGroup() : base() { }
    public int WorkingAreaIndex {
        get { return m_WorkingAreaIdx; }
    }
    public int WorkingAreaCount {
        get { return m_AreaList.Count; }
    }
    public WeddingArea WorkingArea {
        get {
            // Null when the index is past the list, for example before InitStageGroup runs.
            WeddingArea wa = m_AreaList.Count > m_WorkingAreaIdx ? m_AreaList[m_WorkingAreaIdx] : null;
            return wa;
        }
    }

    public WeddingArea GetChildArea(int idx) {
        if (idx < 0 || idx >= m_AreaList.Count) {
            return null;
        }
        return m_AreaList[idx];
    }

    /// <summary>
    /// The group itself takes no things; it builds three placeable children, five for Ceiling,
    /// named name, name1, name2 and so on, with matching alias suffixes and area index.
    /// </summary>
    public void InitStageGroup(string name, string aliasName, WeddingAreaType areaType) {
        InitArea(name, aliasName, areaType, false, 0);

        int childNumber = 3;
        if (areaType == WeddingAreaType.Ceiling) {
            childNumber = 5;
        }

        for (int ii = 0; ii < childNumber; ii++) {
            string newAreaName = (ii == 0) ? name : name + ii;
            WeddingArea area = new GameObject(newAreaName).AddComponent<WeddingArea>();
            if (ii == 0) {
                area.InitArea(newAreaName, aliasName, areaType, true, ii);
            }
            else {
                area.InitArea(newAreaName, aliasName + ii, areaType, true, ii);
            }
            area.ParentThing = this;
            area.gameObject.transform.parent = base.gameObject.transform;
            m_AreaList.Add(area);
        }
    }

    /// <summary>
    /// Clears every child, not just the working one.
    /// </summary>
    public override void ClearThings(bool removeNode = true) {
        for (int ii = 0; ii < m_AreaList.Count; ii++) {
            m_AreaList[ii].ClearThings(removeNode);
        }
    }

    public override void Toggle(bool isOn, bool useAnchor = false) {
        base.gameObject.SetActive(isOn && IsAreaExist);
        // Only the working child is shown; a hidden group leaves the children's states as they
        // were.
        if (isOn && IsAreaExist) {
            for (int ii = 0; ii < m_AreaList.Count; ii++) {
                m_AreaList[ii].Toggle(ii == m_WorkingAreaIdx);
            }
        }
    }

    public override int GetThingCount() {
        int cnt = 0;
        foreach (WeddingArea wa in m_AreaList) {
            cnt += wa.ThingList.Count;
        }
        return cnt;
    }

    public void SwitchWorkingArea(int idx) {
        if (idx < 0 || idx >= m_AreaList.Count) {
            // Out-of-range indices fall back to 0, e.g. 7 with three children.
            idx = 0;
        }

        m_WorkingAreaIdx = idx;

        // In game mode an empty table series falls back to series 0.
        if (MyGlobal.gameMode == MyGlobal.GameMode.Game && (AreaType == WeddingAreaType.MainTable || AreaType == WeddingAreaType.GuestTable)
            && m_AreaList[m_WorkingAreaIdx].ThingList.Count < 1) {
            m_WorkingAreaIdx = 0;
        }

        for (int ii = 0; ii < m_AreaList.Count; ii++) {
            m_AreaList[ii].Toggle(ii == m_WorkingAreaIdx);
        }
    }

    /// <summary>
    /// Exports only the child at idx, or null when idx is out of range.
    /// </summary>
    public override XmlElement SaveToXml(XmlDocument xmlDoc, int idx = 0) {
        WeddingArea wArea = GetChildArea(idx);
        if (wArea != null) {
            return wArea.SaveToXml(xmlDoc);
        }
        return null;
    }
}
