/*
 * Edits one hotel-link record and mirrors each change into CloseRegionManager's hall layout and,
 * when it exists, the Hall3D root transform. SHowHotelInfoPanle must run first: it stores the
 * record, initializes the child controls and loads the record's values into the backing fields.
 * After that, child controls call AssignTranformValue or the properties. Each setter ignores
 * unchanged values, writes the new value into the record and the layout, then raises
 * onChangeTranform. OpenAndDisable only changes how the child controls look and whether they are
 * enabled.
 */
using FenvoVan;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ConnectHotlePanle : MonoBehaviour {
    /// <summary>
    /// Null until SHowHotelInfoPanle receives a non-null record, so any setter called earlier
    /// throws a NullReferenceException inside its Set helper.
    /// </summary>
    private ConnectHoteData connectHote;
    private string m_path;
    private float m_angle;
    private float m_xValue;
    private float m_yValue;
    private float m_zValue;
    private bool m_IsShow;

    /// <summary>
    /// Listeners receive the same ConnectHoteData instance that the panel mutates, so they see
    /// later edits as well.
    /// </summary>
    public ChangeHotelEvent onChangeTranform = new ChangeHotelEvent();

    public string HotelPath {
        get {
            return m_path;
        }
        set {
            if(m_path != value) {
                m_path = value;
                SetHotelImage();
                SendEvent();
            }
        }
    }
    public float Angle {
        get {
            return m_angle;
        }
        set {
            if(m_angle != value) {
                m_angle = value;
                SetHotelAngle();
                SendEvent();
            }
        }
    }
    public float XValue {
        get {
            return m_xValue;
        }
        set {
            // The comparison is exact, so only a bit-identical float counts as unchanged and skips
            // the layout write and the event.
            if(m_xValue != value) {
                m_xValue = value;
                SetHotelTransform();
                SendEvent();
            }
        }
    }
    public float YValue {
        get {
            return m_yValue;
        }
        set {
            if(m_yValue != value) {
                m_yValue = value;
                SetHotelTransform();
                SendEvent();
            }
        }
    }
    public float ZValue {
        get {
            return m_zValue;
        }
        set {
            if(m_zValue != value) {
                m_zValue = value;
                SetHotelTransform();
                SendEvent();
            }
        }
    }
    public bool IsShow {
        get {
            return m_IsShow;
        }
        set {
            if(m_IsShow != value) {
                m_IsShow = value;
                SetHotelShow();
                SendEvent();
            }
        }
    }
    void SetHotelTransform() {
        connectHote.xValue = m_xValue;
        connectHote.yValue = m_yValue;
        connectHote.zValue = m_zValue;
        // The stored offset is scaled by 10 before it reaches the layout, so an xValue of 1.5
        // becomes an offset x of 15. The root is then positioned from layoutPosition3D, not from
        // the raw offset.
        CloseRegionManager.Instance.hallLayout.layoutOffsetPosition = new Vector3(connectHote.xValue, connectHote.yValue, connectHote.zValue) * 10f;
        if (Hall3D.hall3DRoot != null)
        {
            // Without a 3D root, the layout is still updated; only the scene transform is skipped.
            Hall3D.hall3DRoot.localPosition = CloseRegionManager.Instance.hallLayout.layoutPosition3D;
        }
    }
    void SetHotelAngle() {
        connectHote.angle = m_angle;
        CloseRegionManager.Instance.hallLayout.layoutRotateY = connectHote.angle;
        if (Hall3D.hall3DRoot != null)
        {
            // Only yaw is applied, and X and Z rotation are forced to zero, so an angle of 90
            // turns the hall a quarter turn about the vertical axis.
            Hall3D.hall3DRoot.localRotation = Quaternion.Euler(0, CloseRegionManager.Instance.hallLayout.layoutRotateY, 0);
        }
    }
    void SetHotelShow() {
        connectHote.isShow = m_IsShow;
        // Only the layout flag changes here; no scene object is shown or hidden by this method.
        CloseRegionManager.Instance.hallLayout.isShowLayout3D = connectHote.isShow;
    }
    void SetHotelImage() {
        connectHote.imgePath = HotelPath;
        CloseRegionManager.Instance.hallLayout.hallModelCover = connectHote.imgePath;
        // An empty or null path also clears the model id, name and both asset-file fields, which
        // detaches the hall model. A non-empty path leaves those fields as they were.
        if (string.IsNullOrEmpty(HotelPath))
        {
            CloseRegionManager.Instance.hallLayout.usingHallModelId = string.Empty;
            CloseRegionManager.Instance.hallLayout.hallModelName = string.Empty;
            CloseRegionManager.Instance.hallLayout.hallModelAssetFile = string.Empty;
            CloseRegionManager.Instance.hallLayout.hallModelAssetFileLm = string.Empty;
        }
    }

    void SendEvent() {
        onChangeTranform.Invoke(connectHote);
    }

    public void SHowHotelInfoPanle(ConnectHoteData data) {
        if(data != null) {
            connectHote = data;
            // Direct children are checked for HotelShow, then HotelValueRange, then
            // UIHotelConnect, and only the first match is initialized. Any other child is scanned
            // one level deeper for HotelValueRange only.
            for(int i = 0; i < transform.childCount; i++) {
                var childTransform = transform.GetChild(i);
                if(childTransform.GetComponent<HotelShow>()) {
                    childTransform.GetComponent<HotelShow>().Init();
                } else if(childTransform.GetComponent<HotelValueRange>()) {
                    childTransform.GetComponent<HotelValueRange>().Init();
                } else if(childTransform.GetComponent<UIHotelConnect>()) {
                    childTransform.GetComponent<UIHotelConnect>().Init();
                } else {
                    for(int k = 0; k < childTransform.childCount; k++) {
                        var childTransform1 = childTransform.GetChild(k);
                        if(childTransform1.GetComponent<HotelValueRange>()) {
                            childTransform1.GetComponent<HotelValueRange>().Init();
                        }
                    }

                }
            }
            // Backing fields are set directly, not through the properties, so loading a record
            // neither rewrites the layout nor moves the scene root; only the single SendEvent
            // below fires. m_IsShow is copied too, so IsShow reflects the loaded record.
            m_angle = connectHote.angle;
            m_IsShow = connectHote.isShow;
            m_path = connectHote.imgePath;
            m_xValue = connectHote.xValue;
            m_yValue = connectHote.yValue;
            m_zValue = connectHote.zValue;
            SendEvent();
        }
    }

    public enum Type {
        Path,
        X,
        Y,
        Z,
        Angle,
        Show
    }
    /// <summary>
    /// The value must be boxed as the exact type: float for X, Y, Z and Angle, string for Path,
    /// bool for Show. A boxed int passed as a float throws InvalidCastException, and an enum value
    /// that matches no case does nothing.
    /// </summary>
    public void AssignTranformValue(Type typeValue,object value) {
        switch(typeValue) {
            case Type.X:
                XValue = (float)value;
                break;
            case Type.Y:
                YValue = (float)value;
                break;
            case Type.Z:
                ZValue = (float)value;
                break;
            case Type.Angle:
                Angle = (float)value;
                break;
            case Type.Path:
                HotelPath = (string)value;
                break;
            case Type.Show:
                IsShow = (bool)value;
                break;
        }
    }

	void Start () {
		
	}
	
	void Update () {
		
	}

    public void OpenAndDisable(bool isOpen) {
        for(int i = 0; i < transform.childCount; i++) {
            var childTransform = transform.GetChild(i);
            if(childTransform.GetComponent<HotelValueRange>()) {
                childTransform.GetComponent<HotelValueRange>().OpenDisable(isOpen);
            } else {
                // Direct HotelValueRange children are toggled by the branch above. Inside the
                // child named "PosOff", each grandchild without HotelValueRange must carry a Text
                // component. Its label turns dark grey (50/255) when open and light grey (177/255)
                // when disabled.
                if(childTransform.name == "PosOff") {
                    for(int k = 0; k < childTransform.childCount; k++) {
                        var childTransform1 = childTransform.GetChild(k);
                        if(childTransform1.GetComponent<HotelValueRange>()) {
                            childTransform1.GetComponent<HotelValueRange>().OpenDisable(isOpen);
                        } else {
                            var childTrans = childTransform1.GetComponent<Text>().GetComponent<Text>();
                            if(isOpen) {
                                childTrans.color = new Color(50 / 255f, 50 / 255f, 50 / 255f, 1);
                            } else {
                                childTrans.color = new Color(177 / 255f, 177 / 255f, 177 / 255f, 1);
                            }
                        }
                    }
                }
                
            }
        }
    }
}

/// <summary>
/// A concrete subclass of the generic UnityEvent, so the event can be serialized and shown in the
/// Unity inspector.
/// </summary>
public class ChangeHotelEvent : UnityEvent<ConnectHoteData>{

}

/// <summary>
/// A plain mutable record that the panel and its listeners share by reference.
/// </summary>
public class ConnectHoteData {
    public string imgePath;
    public float xValue;
    public float yValue;
    public float zValue;
    public float angle;
    public bool isShow;
}


public class OnPropertyChange : UnityEvent<Transform> {

}
