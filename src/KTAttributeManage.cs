/*
 * Backs a property panel for the KT model's thickness and its front, edge and hole colours.
 * ShowPlane opens the panel, copies the current values from RegionManage into a snapshot and the
 * backing fields, and passes the snapshot to listeners of onKTModelEvent. AssignmentValue is the
 * entry point for edits. It reads the old value from the model, applies the new one through a
 * property setter, records the change with DUndoManage so it can be undone, and then updates the
 * snapshot.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DorbeLix;

//KT模型事件通知
public class KTModelEvent : UnityEvent<KTAttributeManage.KTModelData>
{ }

public class KTAttributeManage : MonoBehaviour
{
    /// <summary>
    /// 事件
    /// </summary>
    public KTModelEvent onKTModelEvent = new KTModelEvent();

    //KT模型属性数据结构
    public class KTModelData
    {
        /// <summary>
        /// 厚度
        /// </summary>
        public float thick;

        /// <summary>
        /// 正面颜色
        /// </summary>
        public Color frontColor = Color.white;

        /// <summary>
        /// 边缘颜色
        /// </summary>
        public Color edgeColor = Color.white;

        /// <summary>
        /// 内部区域颜色
        /// </summary>
        public Color inAreaColor = Color.white;
    }

    /// <summary>
    /// 当前页面数据
    /// </summary>
    private KTModelData m_currKTData;
    /// <summary>
    /// This is null until ShowPlane runs, and null again whenever ShowPlane finds no outRegion.
    /// </summary>
    public KTModelData currKTData
    {
        get { return m_currKTData; }
    }

    /// <summary>
    /// 厚度属性
    /// </summary>
    private float m_thick;
    public float Thinck
    {
        get { return m_thick; }
        // Assigning here writes regionThick on outRegion and starts a curve-model rebuild. Setting
        // m_thick directly does neither.
        set
        {
            m_thick = value;
            SetThick();
        }
    }

    /// <summary>
    /// 正面颜色
    /// </summary>
    private Color m_frontColor = Color.white;
    public Color FrontColor
    {
        get { return m_frontColor; }
        // As with the edge and inner-area setters, assigning here pushes the colour straight to
        // the model material.
        set
        {
            m_frontColor = value;
            SetFrontColor();
        }
    }

    /// <summary>
    /// 边缘颜色
    /// </summary>
    private Color m_edgeColor = Color.white;
    public Color EdgeColor
    {
        get { return m_edgeColor; }
        set
        {
            m_edgeColor = value;
            SetEdgeColor();
        }
    }

    /// <summary>
    /// 内部区域颜色
    /// </summary>
    private Color m_inAreaColor = Color.white;
    public Color InAreaColor
    {
        get { return m_inAreaColor; }
        set
        {
            m_inAreaColor = value;
            SetInAreaColor();
        }
    }

    //事件通知
    public void SendEvent()
    {
        // This passes the current snapshot as it stands, which is null if ShowPlane found no
        // outRegion.
        onKTModelEvent.Invoke(m_currKTData);
    }

    //设置厚度
    public void SetThick()
    {
        RegionManage.Instance.outRegion.regionThick = m_thick;
        // The rebuild runs as a coroutine on this component, so it may finish in later frames,
        // after this method has returned.
        StartCoroutine(FindUIObject.kTModelManage.GenerateCurveModel());
    }

    //设置正面颜色
    public void SetFrontColor()
    {
        RegionManage.Instance.ModelMaterial.SetFrontColor(m_frontColor);
    }

    //设置边缘颜色
    public void SetEdgeColor()
    {
        RegionManage.Instance.ModelMaterial.SetEdgeColor(m_edgeColor);
    }

    //设置内部区域颜色
    public void SetInAreaColor()
    {
        RegionManage.Instance.ModelMaterial.SetHoleColor(m_inAreaColor);
    }

    //外部调用该函数进行参数的赋值
    public void AssignmentValue(KTDataType type, object value)
    {
        if (type == KTDataType.Thick)
        {
            // The old value must be read before the setter runs. The setter writes the new value
            // into the model, so reading it afterwards would record an entry whose start and end
            // are equal.
            float oldThick = RegionManage.Instance.outRegion.regionThick;
            // value must be a boxed float: a boxed double or int makes this unboxing cast throw
            // InvalidCastException. The same holds for the Color casts below.
            Thinck = (float)value;

            // The thickness travels in the x of both vectors, the only part the undo cases read.
            // The y of 0 is not used.
            DUndoManage.Instance.RecordRegionExecute(RegionManage.Instance.outRegion, UndoType.Thick, Color.white, Color.white, new Vector2(oldThick, 0), new Vector2(Thinck, 0));
        }
        else if (type == KTDataType.FrontColor)
        {
            Color old = RegionManage.Instance.ModelMaterial.FrontMat.color;
            FrontColor = (Color)value;

            // Colour records pass no positions. Consecutive changes of the same colour merge into
            // one undo step inside DUndoManage.
            DUndoManage.Instance.RecordRegionExecute(RegionManage.Instance.outRegion, UndoType.FrontColor, old, FrontColor);
        }
        else if (type == KTDataType.EdgeColor)
        {
            Color old = RegionManage.Instance.ModelMaterial.EdgeMat.color;
            EdgeColor = (Color)value;

            DUndoManage.Instance.RecordRegionExecute(RegionManage.Instance.outRegion, UndoType.EdgeColor, old, EdgeColor);
        }
        else if (type == KTDataType.InEdgeColor)
        {
            Color old = RegionManage.Instance.ModelMaterial.HoleMat.color;
            InAreaColor = (Color)value;

            DUndoManage.Instance.RecordRegionExecute(RegionManage.Instance.outRegion, UndoType.HoleColor, old, InAreaColor);
        }
        // The shown data follows each applied value, so the swatches stop re-applying it.
        if (m_currKTData != null)
        {
            m_currKTData.thick = m_thick;
            m_currKTData.frontColor = m_frontColor;
            m_currKTData.edgeColor = m_edgeColor;
            m_currKTData.inAreaColor = m_inAreaColor;
        }
    }

    private UnityEngine.UI.Button closeBut;
    private GameObject backObj;
    void Awake()
    {
        // Both lookups use fixed child paths under this object. backObj is the panel that
        // ShowPlane and Hide switch on and off.
        backObj = transform.Find("BackNode").gameObject;
        closeBut = transform.Find("BackNode/TopTip/Button").GetComponent<UnityEngine.UI.Button>();
        closeBut.onClick.AddListener(Hide);
    }

    // Start is called before the first frame update
    void Start()
    {
    }
    // Update is called once per frame
    void Update()
    {
    }

    private void OnDestroy()
    {
        // This removes the listener added in Awake, so the button no longer calls Hide on a
        // destroyed panel.
        closeBut.onClick.RemoveListener(Hide);
    }

    public void ShowPlane()
    {
        backObj.gameObject.SetActive(true);

        // Without an outRegion there is nothing to read, so the panel opens with a null snapshot
        // and no event is sent.
        if (RegionManage.Instance.outRegion == null)
        {
            m_currKTData = null;
            return;
        }

        m_currKTData = new KTModelData();
        m_currKTData.thick = RegionManage.Instance.outRegion.regionThick;
        m_currKTData.frontColor = RegionManage.Instance.ModelMaterial.FrontMat.color;
        m_currKTData.edgeColor = RegionManage.Instance.ModelMaterial.EdgeMat.color;
        m_currKTData.inAreaColor = RegionManage.Instance.ModelMaterial.HoleMat.color;

        // The backing fields are set directly rather than through the properties. Opening the
        // panel therefore neither writes the values back to the model nor starts a thickness
        // rebuild.
        m_thick = m_currKTData.thick;
        m_frontColor = m_currKTData.frontColor;
        m_edgeColor = m_currKTData.edgeColor;
        m_inAreaColor = m_currKTData.inAreaColor;
        SendEvent();
    }

    public void Hide()
    {
        // Hiding only deactivates the panel. The snapshot and fields keep their values until the
        // next ShowPlane.
        backObj.gameObject.SetActive(false);
    }
}
