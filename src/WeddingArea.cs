/*
 * Represents a placement zone that owns child things, keeps an area anchor for its own transform
 * and derives a camera pose from it. InitArea sets the identity fields. ApplyAnchor writes the
 * anchor onto the game object and places a camera pose in front of it; that pose is flagged for
 * conversion from parent space to world space on first read. SwitchCameraMode records the
 * perspective pose before switching to orthographic, and afterwards restores either a top-down
 * view or that pose. SaveToXml writes the child things, while SaveAnchorToXml and
 * LoadAnchorFromXml round-trip local position, rotation and scale.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class WeddingArea : ThingObject {
    private WeddingAreaType m_AreaType;
    private int m_AreaIdx;
    private string m_AliasName;
    private bool m_CanPlaceThing;
    /// <summary>
    /// Local pose of the area; ApplyAnchor copies it to the transform and GetAreaScale reads its x
    /// scale.
    /// </summary>
    private AnchorObject m_Anchor = new AnchorObject();
    private bool m_IsEdited;
    /// <summary>
    /// Used by GetAreaScaleForOldData; a stage-group child takes its group's value instead.
    /// </summary>
    public float m_ScaleValueForOldData = 1f;

    protected int m_babyCase;
    protected string m_musicPath = string.Empty;

    /// <summary>
    /// Camera pose for this area; ApplyAnchor leaves it relative to the parent until the flag below
    /// is cleared.
    /// </summary>
    private AnchorObject m_CameraAnchor = new AnchorObject();
    /// <summary>
    /// Set by ApplyAnchor; cleared after conversion to world space or by RecordCameraAnchor, which
    /// stores a world pose directly.
    /// </summary>
    private bool m_CameraAnchorNeedTransform;
    /// <summary>
    /// When false, Toggle keeps the area hidden whatever isOn is.
    /// </summary>
    private bool m_IsAreaExist = true;

    public WeddingArea() : base() {}
    public WeddingAreaType AreaType {
        get { return m_AreaType; }
        set { m_AreaType = value; }
    }
    public int AreaIdx {
        get { return m_AreaIdx; }
    }
    public string AliasName {
        get { return m_AliasName; }
    }
    public bool CanPlaceThing {
        get { return m_CanPlaceThing; }
    }
    public virtual List<ThingObject> ThingList {
        get { return ChildThings; }
    }
    public AnchorObject areaAnchor {
        get { return m_Anchor; }
    }
    public bool HasEdited {
        get { return m_IsEdited; }
        set { m_IsEdited = value; }
    }

    public int nBabyCase {
        get { return m_babyCase; }
    }
    public string musicPath {
        get { return m_musicPath; }
    }

    public AnchorObject cameraAnchor {
        get {
            // Converts once by adding the parent's Euler angles and by rotating and offsetting the
            // position by the parent, e.g. an unrotated parent at (10,0,0) turns (0,1.4,6.5) into
            // (10,1.4,6.5). This path needs a parent transform.
            if (m_CameraAnchorNeedTransform) {
                m_CameraAnchor.rotation = base.transform.parent.rotation.eulerAngles + m_CameraAnchor.rotation;
                m_CameraAnchor.position = transform.parent.rotation * m_CameraAnchor.position + transform.parent.position;
                m_CameraAnchorNeedTransform = false;
            }
            return m_CameraAnchor;
        }
    }
    public bool IsAreaExist {
        get { return m_IsAreaExist; }
        set { m_IsAreaExist = value; }
    }

    public void InitArea(string name, string aliasName, WeddingAreaType areaType, bool canPlaceThing, int areaIdx = 0) {
        InitThing(name, string.Empty, ThingObjectType.Area);
        m_AreaType = areaType;
        m_AreaIdx = areaIdx;
        m_AliasName = aliasName;
        m_CanPlaceThing = canPlaceThing;
    }

    /// <summary>
    /// Marks the area edited even when destroy is false and the thing is only detached.
    /// </summary>
    public void RemoveThing(ThingObject to, bool destroy = true) {
        to.ParentThing = null;
        if (destroy) {
            ThingManager.DestroyThing(to);
        }
        m_IsEdited = true;
    }

    /// <summary>
    /// Destroys through a snapshot so the live child list is not enumerated while things are
    /// destroyed; an already empty area is not marked edited.
    /// </summary>
    public virtual void ClearThings(bool removeNode = true) {
        if (ThingList.Count > 0) {
            ArrayList tempList = new ArrayList();
            foreach (ThingObject to in ChildThings) {
                tempList.Add(to);
            }
            foreach (ThingObject to in tempList) {
                ThingManager.DestroyThing(to);
            }
            ThingList.Clear();
            m_IsEdited = true;
        }
    }

    public virtual void Toggle(bool isOn, bool useAnchor = false) {
        gameOjbect.SetActive(isOn && m_IsAreaExist);
    }

    public virtual int GetThingCount() {
        return ChildThings.Count;
    }

    public bool IsInHall() {
        if (AreaType == WeddingAreaType.Hall || AreaType == WeddingAreaType.Stage || AreaType == WeddingAreaType.TStage ||
        AreaType == WeddingAreaType.Ceiling || AreaType == WeddingAreaType.TCeiling || AreaType == WeddingAreaType.MainTable || AreaType == WeddingAreaType.GuestTable) {
            return true;
        }
        return false;
    }

    public bool IsStageGroup() {
        if (AreaType == WeddingAreaType.Stage || AreaType == WeddingAreaType.Ceiling || AreaType == WeddingAreaType.TCeiling ||
        AreaType == WeddingAreaType.Welcome || AreaType == WeddingAreaType.Sign || AreaType == WeddingAreaType.Food) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Places the camera offsetZ units along the given anchor's forward, at height 1.4, with yaw
    /// turned 180 degrees so it looks back at the anchor.
    /// </summary>
    public void ApplyAnchor(AnchorObject cameraAnchor = null) {
        areaAnchor.ToObject(gameOjbect.transform);

        if (cameraAnchor == null) {
            cameraAnchor = areaAnchor;
        }
        Quaternion quat = Quaternion.Euler(cameraAnchor.rotation.x, cameraAnchor.rotation.y, cameraAnchor.rotation.z);
        // Default for types not listed below, such as Welcome, Sign or Food.
        float offsetZ = 6.5f;
        if (AreaType == WeddingAreaType.MainTable || AreaType == WeddingAreaType.GuestTable) {
            offsetZ = 4.5f;
        }
        else if (AreaType == WeddingAreaType.Stage) {
            offsetZ = 12f;
        }
        else if (AreaType == WeddingAreaType.Ceiling) {
            offsetZ = 14f;
        }
        else if (AreaType == WeddingAreaType.TStage) {
            offsetZ = 16.5f;
        }
        else if (AreaType == WeddingAreaType.TCeiling) {
            offsetZ = 18.5f;
        }
        else if (AreaType == WeddingAreaType.Hall || AreaType == WeddingAreaType.Decorate) {
            offsetZ = 8.0f;
        }
        // Example: Stage at the origin with yaw 90 has forward (1,0,0), so cp is (12,0,0), then y
        // becomes 1.4 and the camera yaw 270.
        Vector3 cp = cameraAnchor.position + quat * (Vector3.forward * offsetZ);
        cp.y = 1.4f;

        m_CameraAnchor.position = cp;
        m_CameraAnchor.rotation = new Vector3(cameraAnchor.rotation.x, 180.0f + cameraAnchor.rotation.y, cameraAnchor.rotation.z);
        m_CameraAnchorNeedTransform = true;
    }

    /// <summary>
    /// Only stage-group types that are not a group themselves multiply by an enclosing group's x
    /// scale, e.g. 0.8 inside a 1.25 group gives 1.0.
    /// </summary>
    public float GetAreaScale() {
        float scale = m_Anchor.scale.x;
        if (IsStageGroup()) {
            WeddingAreaStageGroup sgArea = base.gameObject.GetComponent<WeddingAreaStageGroup>();
            if (!sgArea) {
                sgArea = base.gameObject.GetComponentInParent<WeddingAreaStageGroup>();
                if (sgArea) {
                    scale *= sgArea.areaAnchor.scale.x;
                }
            }
        }
        return scale;
    }
    /// <summary>
    /// Same lookup as GetAreaScale, but the group's value replaces this one instead of multiplying.
    /// </summary>
    public float GetAreaScaleForOldData() {
        float scale = m_ScaleValueForOldData;
        if (IsStageGroup()) {
            WeddingAreaStageGroup sgArea = base.gameObject.GetComponent<WeddingAreaStageGroup>();
            if (!sgArea) {
                sgArea = base.gameObject.GetComponentInParent<WeddingAreaStageGroup>();
                if (sgArea) {
                    scale = sgArea.m_ScaleValueForOldData;
                }
            }
        }
        return scale;
    }
    public Vector3 GetAreaForward() {
        Vector3 f = transform.rotation * Vector3.forward;
        return f;
    }

    /// <summary>
    /// Only in game mode with a perspective camera; an orthographic camera would otherwise
    /// overwrite the pose with the top-down view.
    /// </summary>
    public virtual void RecordCameraAnchor() {
        if (MyGlobal.gameMode == MyGlobal.GameMode.Game) {
            Camera cam = Camera.main;
            if (cam.orthographic == false) {
                m_CameraAnchor.FromObject(cam.transform);
                m_CameraAnchorNeedTransform = false;
            }
        }
    }

    /// <summary>
    /// An orthographic camera is placed looking straight down from 10 units up, shifted 2 units
    /// along the area's forward for stage-like types; a perspective camera gets the stored pose,
    /// converted to world space first if still pending.
    /// </summary>
    public virtual void RestoreCameraAnchor() {
        if (MyGlobal.gameMode == MyGlobal.GameMode.Game) {
            Camera cam = Camera.main;
            if (cam.orthographic == true) {
                Vector3 cp = base.transform.position;
                if (AreaType == WeddingAreaType.Stage || AreaType == WeddingAreaType.TStage || AreaType == WeddingAreaType.Ceiling ||
                AreaType == WeddingAreaType.TCeiling || AreaType == WeddingAreaType.Welcome || AreaType == WeddingAreaType.Sign || AreaType == WeddingAreaType.Food) {
                    cp += transform.rotation * (Vector3.forward * 2.0f);
                }
                cp.y = 10f;
                cam.transform.localPosition = cp;
                cam.transform.rotation = Quaternion.Euler(90.0f, 0f, 0f);
            } else {
                if (m_CameraAnchorNeedTransform) {
                    // Without a parent the pose is used as is and the flag is still cleared.
                    if (transform.parent != null) {
                        m_CameraAnchor.rotation = transform.parent.rotation.eulerAngles + m_CameraAnchor.rotation;
                        m_CameraAnchor.position = transform.parent.rotation * m_CameraAnchor.position + transform.parent.position;
                    }
                    m_CameraAnchorNeedTransform = false;
                }
                m_CameraAnchor.ToObject(cam.transform);
            }
        }
    }

    /// <summary>
    /// Recording must precede the switch, since RecordCameraAnchor skips an orthographic camera.
    /// </summary>
    public void SwitchCameraMode(bool isOrthographic) {
        Camera cam = Camera.main;
        if (isOrthographic == true) {
            RecordCameraAnchor();
        }
        cam.orthographic = isOrthographic;
        RestoreCameraAnchor();
    }

    public virtual XmlElement SaveToXml(XmlDocument xmlDoc, int idx = 0) {
        XmlElement eArea = xmlDoc.CreateElement(base.Name);

        float exportScale = GetAreaScale();
        float thingScale = 1.0f;
        // Children get 1/exportScale when the area scale is outside 0.9 to 1.1 and above 0.1, e.g.
        // 2.0 gives 0.5, while 1.05 or 0.05 keep 1.
        if (exportScale > 1.1f || (exportScale < 0.9f && exportScale > 0.1f)) {
            thingScale = 1.0f / exportScale;
        }

        foreach (ThingObject obj in ChildThings) {
            XmlElement eNode = obj.SaveToXml(xmlDoc, false, false, thingScale);
            eArea.AppendChild(eNode);
        }

        return eArea;
    }
    public virtual XmlElement SaveAnchorToXml(XmlDocument xmlDoc) {
        // Spaces and parentheses are not allowed in XML element names, so they become underscores.
        string newName = base.Name.Replace(' ', '_');
        newName = newName.Replace('(', '_');
        newName = newName.Replace(')', '_');
        XmlElement eArea = xmlDoc.CreateElement(newName);
        XmlElement eNode = xmlDoc.CreateElement("Location");
        Vector3 localPos = base.gameOjbect.transform.localPosition;
        eNode.SetAttribute("x", localPos.x.ToString("0.###"));
        eNode.SetAttribute("y", localPos.y.ToString("0.###"));
        eNode.SetAttribute("z", localPos.z.ToString("0.###"));
        eArea.AppendChild(eNode);
        Vector3 localEuler = base.gameOjbect.transform.localRotation.eulerAngles;
        // Written only when a component exceeds 1 degree; eulerAngles range 0 to 360, so a tiny
        // negative tilt such as -0.5 reads 359.5 and is written.
        if (Mathf.Abs(localEuler.x) > 1.0f || Mathf.Abs(localEuler.y) > 1.0f || Mathf.Abs(localEuler.z) > 1.0f) {
            eNode = xmlDoc.CreateElement("Rotation");
            eNode.SetAttribute("x", localEuler.x.ToString("0.###"));
            eNode.SetAttribute("y", localEuler.y.ToString("0.###"));
            eNode.SetAttribute("z", localEuler.z.ToString("0.###"));
            eArea.AppendChild(eNode);
        }
        Vector3 lScale = base.gameOjbect.transform.localScale;
        // Written only when an axis differs from 1 by more than 0.01.
        if (Mathf.Abs(lScale.x - 1.0f) > 0.01f || Mathf.Abs(lScale.y - 1.0f) > 0.01f || Mathf.Abs(lScale.z - 1.0f) > 0.01f) {
            eNode = xmlDoc.CreateElement("Scale");
            eNode.SetAttribute("x", lScale.x.ToString("0.###"));
            eNode.SetAttribute("y", lScale.y.ToString("0.###"));
            eNode.SetAttribute("z", lScale.z.ToString("0.###"));
            eArea.AppendChild(eNode);
        }

        return eArea;
    }
    /// <summary>
    /// Absent elements leave that part of the anchor unchanged, and float.Parse throws on a missing
    /// or malformed attribute.
    /// </summary>
    public virtual void LoadAnchorFromXml(XmlElement anchorNode, bool bHallLayout, bool bMatchMode) {
        bool bRotationRead = false;
        foreach (XmlElement eNode in anchorNode) {
            Vector3 tempPos = Vector3.zero, tempEuler = Vector3.zero;
            Vector3 tempScale = new Vector3(1.0f, 1.0f, 1.0f);
            if (eNode.Name == "Location" && !bMatchMode) {//Only for External layout, match mode use original setting.
                tempPos.x = float.Parse(eNode.GetAttribute("x"));
                tempPos.y = float.Parse(eNode.GetAttribute("y"));
                tempPos.z = float.Parse(eNode.GetAttribute("z"));
                areaAnchor.position = tempPos;
            }
            else if (eNode.Name == "Rotation") {
                tempEuler.x = float.Parse(eNode.GetAttribute("x"));
                tempEuler.y = float.Parse(eNode.GetAttribute("y"));
                // The 180 added here is taken off again after the loop, so yaw 30 goes to 210 and
                // back to 30.
                if (bHallLayout && bMatchMode)
                    tempEuler.y += 180;
                tempEuler.z = float.Parse(eNode.GetAttribute("z"));
                areaAnchor.rotation = tempEuler;
                bRotationRead = true;
            }
            else if (eNode.Name == "Scale")
            {
                tempScale.x = float.Parse(eNode.GetAttribute("x"));
                tempScale.y = float.Parse(eNode.GetAttribute("y"));
                tempScale.z = float.Parse(eNode.GetAttribute("z"));
                areaAnchor.scale = tempScale;
            }
        }
        // This runs only when a Rotation element was read, so a hall match without saved rotation
        // keeps the existing rotation.
        if (bHallLayout && bMatchMode && bRotationRead) {
            Vector3 tempEuler = areaAnchor.rotation;
            tempEuler.y -= 180;
            areaAnchor.rotation = tempEuler;
        }
        ApplyAnchor();//Refresh camera anchor.
    }
}
