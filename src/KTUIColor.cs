/*
 * Binds one color swatch to one color of the model's attribute data (front, edge or inner area,
 * chosen by colorType) and adds a right-click copy/paste menu. Once listening, Update pushes the
 * swatch color into kTAttributeManage through AssignmentValue on each frame in which the color
 * picker is attached to this swatch or its drag image is being dragged. The push happens only when
 * the color differs from the current data. OnKTAttributeChange copies model colors back into the
 * swatch, and copied colors live in FindUIObject so one swatch can paste another's color.
 */
using UnityEngine;
using UnityEngine.UI;

public class KTUIColor : MonoBehaviour
{
    public KTAttributeManage kTAttributeManage;
    public KTDataType colorType = KTDataType.FrontColor;
    private UIColorComponent iColorComponent;
    /// <summary>
    /// False until the first OnKTAttributeChange, so Update does nothing before the swatch has been
    /// filled from model data.
    /// </summary>
    private bool isListen;
    private DragChangeValue dragChange;
    /// <summary>
    /// Set by a right press inside this swatch. The menu opens on right release only when it
    /// matches, and InitData resets it to null, so each menu needs a fresh press.
    /// </summary>
    private UIColorComponent preColorComponent;//上一个颜色组件
    private GameObject maskObj;
    void Awake()
    {
        InitData();
    }

    void Start()
    {

    }

    void Update()
    {
        if (isListen == true)
        {
            ChangeColor();
        }
    }
    void ChangeColor()
    {
        if (iColorComponent != null)
        {
            //颜色选择中
            if (iColorComponent.dragColorPanel != null && iColorComponent.dragColorPanel.objColor != null
                && iColorComponent.dragColorPanel.objColor.transform == iColorComponent.transform)
            {
                if (kTAttributeManage != null && kTAttributeManage.currKTData != null)
                {
                    Color mainColor = Color.white;
                    if (colorType == KTDataType.FrontColor)
                    {
                        mainColor = kTAttributeManage.currKTData.frontColor;
                    }
                    else if (colorType == KTDataType.EdgeColor)
                    {
                        mainColor = kTAttributeManage.currKTData.edgeColor;
                    }
                    else if (colorType == KTDataType.InEdgeColor)
                    {
                        mainColor = kTAttributeManage.currKTData.inAreaColor;
                    }
                    // Comparing first avoids calling AssignmentValue on every frame when nothing
                    // changed.
                    if (mainColor != iColorComponent.GetShowColor())
                    {
                        kTAttributeManage.AssignmentValue(colorType, iColorComponent.GetShowColor());
                    }
                }
            }
            if (dragChange.IsDrag() == true)
            {
                if (kTAttributeManage != null && kTAttributeManage.currKTData != null)
                {
                    Color mainColor = Color.white;
                    if (colorType == KTDataType.FrontColor)
                    {
                        mainColor = kTAttributeManage.currKTData.frontColor;
                    }
                    else if (colorType == KTDataType.EdgeColor)
                    {
                        mainColor = kTAttributeManage.currKTData.edgeColor;
                    }
                    else if (colorType == KTDataType.InEdgeColor)
                    {
                        mainColor = kTAttributeManage.currKTData.inAreaColor;
                    }
                    if (mainColor != iColorComponent.GetShowColor())
                    {
                        kTAttributeManage.AssignmentValue(colorType, iColorComponent.GetShowColor());
                    }
                }
            }

            // The menu check is polled from here, so it runs only while iColorComponent exists and
            // isListen is true.
            OnRightPointerClick();
        }
    }
    /// <summary>
    /// 初始化组件对象
    /// </summary>
    public void InitData()
    {
        // Child paths are relative to this object: ShowColor/Color holds the swatch and dragIamge
        // holds the drag handle.
        iColorComponent = transform.Find("ShowColor/Color").GetComponent<UIColorComponent>();
        dragChange = transform.Find("dragIamge").GetComponent<DragChangeValue>();
        preColorComponent = null;
        // InitData runs again on every right-click menu open, so the listener is removed first.
        kTAttributeManage.onKTModelEvent.RemoveListener(OnKTAttributeChange);
        kTAttributeManage.onKTModelEvent.AddListener(OnKTAttributeChange);
    }

    void OnDestroy()
    {
        kTAttributeManage.onKTModelEvent.RemoveListener(OnKTAttributeChange);
    }

    public void OnKTAttributeChange(KTAttributeManage.KTModelData data)
    {
        // Listening is paused while the swatch is filled from the data, then resumed.
        isListen = false;
        if (colorType == KTDataType.FrontColor)
        {
            iColorComponent.SetShowColor(data.frontColor);
        }
        else if (colorType == KTDataType.EdgeColor)
        {
            iColorComponent.SetShowColor(data.edgeColor);
        }
        else if (colorType == KTDataType.InEdgeColor)
        {
            iColorComponent.SetShowColor(data.inAreaColor);
        }
        isListen = true;
    }
    public void IsDisable(bool disable = false)
    {
        maskObj = transform.Find("Mask").gameObject;
        if (disable)
        {
            maskObj.SetActive(true);
        }
        else
        {
            maskObj.SetActive(false);
        }
    }
    /// <summary>
    /// 监听点击右键弹出菜单
    /// </summary>
    public void OnRightPointerClick()
    {
        //记录当前鼠标点击的位置
        if (Input.GetMouseButtonDown(1) == true || Input.GetMouseButtonDown(0) == true)
        {
            RectTransform newRectTransform = iColorComponent.GetComponent<RectTransform>();
            if (RectTransformUtility.RectangleContainsScreenPoint(newRectTransform, Input.mousePosition) == false)
            {
                if (RectTransformUtility.RectangleContainsScreenPoint(FindUIObject.mouseRightMenu.GetRectTrans(), (Input.mousePosition)) == false)
                {
                    FindUIObject.mouseRightMenu.HideMenuPanel();
                }
            }
            else if (Input.GetMouseButtonDown(1) == true)
            {
                preColorComponent = iColorComponent;
            }
        }
        //弹出菜单
        if (Input.GetMouseButtonUp(1) == true)
        {
            // The menu opens only when the right press started on this swatch. The InitData call
            // then clears that record.
            if (preColorComponent == iColorComponent)
            {
                InitData();
                FindUIObject.mouseRightMenu.ShowMenuPanel(CopyColor, "复制", PasetColor, "粘贴");
                // The flag set by CopyColor decides the argument passed to OpenAndDisableButton.
                if (FindUIObject.copyColorState == true)
                {
                    //禁用菜单按键
                    FindUIObject.mouseRightMenu.OpenAndDisableButton(true);
                }
                else
                {
                    //启用菜单按键
                    FindUIObject.mouseRightMenu.OpenAndDisableButton(false);
                }
            }
        }
    }

    /// <summary>
    /// 复制颜色
    /// </summary>
    void CopyColor()
    {
        // The color is stored globally, so any swatch's Paste can read it.
        FindUIObject.copyColor = iColorComponent.GetShowColor();
        FindUIObject.copyColorState = true;
        FindUIObject.mouseRightMenu.HideMenuPanel();
    }

    /// <summary>
    /// 粘贴颜色
    /// </summary>
    void PasetColor()
    {
        // Shows the pasted color first, then writes it to the model only when it differs from the
        // current value.
        iColorComponent.SetShowColor(FindUIObject.copyColor);
        if (kTAttributeManage != null && kTAttributeManage.currKTData != null)
        {
            Color mainColor = Color.white;
            if (colorType == KTDataType.FrontColor)
            {
                mainColor = kTAttributeManage.currKTData.frontColor;
            }
            else if (colorType == KTDataType.EdgeColor)
            {
                mainColor = kTAttributeManage.currKTData.edgeColor;
            }
            else if (colorType == KTDataType.InEdgeColor)
            {
                mainColor = kTAttributeManage.currKTData.inAreaColor;
            }
            if (mainColor != iColorComponent.GetShowColor())
            {
                kTAttributeManage.AssignmentValue(colorType, iColorComponent.GetShowColor());
            }
        }
        FindUIObject.mouseRightMenu.HideMenuPanel();
    }

}
