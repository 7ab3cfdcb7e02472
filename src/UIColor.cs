/*
 * Drives one color-property row of a material editor. SetShowValue binds the row to a HaloMaterial
 * and a ShowMaterialPreview, finds its child widgets and shows the starting color; only after that
 * does Update act. Each frame, while the shared color panel is editing this row's color box or the
 * drag control is being dragged, the shown color is written to the material under this game
 * object's name and copied to objects that share the material. Right-clicking the box opens a
 * shared copy/paste menu, and the copied color is kept in static FindUIObject fields so it can be
 * pasted into another row.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIColor : MonoBehaviour {

    /// <summary>
    /// 每个材质拾色器上的颜色框
    /// </summary>
    UIColorComponent iColorComponent;
    /// <summary>
    /// 太阳材质名称
    /// </summary>
    Text nameText;
    /// <summary>
    /// 当前材质属性
    /// </summary>
    HaloMaterial currMaterialStruct;
    /// <summary>
    /// 材质值是否打开
    /// </summary>
    Toggle openToggle;
    /// <summary>
    /// 材质条的父物体
    /// </summary>
    RectTransform node;

    /// <summary>
    /// Stays false until SetShowValue has bound the material and widgets. It is also turned off
    /// while the toggle is set from code, so OnOpenToggleChange does not write that state back.
    /// </summary>
    bool isListen = false;

    DragChangeValue dragChange;
    /// <summary>
    /// 之前激活的颜色赋值组件
    /// </summary>
    UIColorComponent preColorComponent;

    ShowMaterialPreview currShowMatPreview;

    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {
        if (isListen && iColorComponent != null)
        {
            //首先判断是否激活
            if (iColorComponent.dragColorPanel != null && iColorComponent.dragColorPanel.objColor != null && iColorComponent.dragColorPanel.objColor.transform == iColorComponent.transform)
            {
                currMaterialStruct.SetProperty(gameObject.name, iColorComponent.GetShowColor());
                //检查是否有子节点是共用材质球的，如果有就赋值
                currShowMatPreview.SetSameMaterThing(gameObject.name, ShaderPropertyValueType.Color, iColorComponent.GetShowColor());
            }
            //判断是否是用鼠标拖动来改变值的
            if (dragChange.IsDrag() && currMaterialStruct != null)
            {
                currMaterialStruct.SetProperty(gameObject.name, iColorComponent.GetShowColor());
                //检查是否有子节点是共用材质球的，如果有就赋值
                currShowMatPreview.SetSameMaterThing(gameObject.name, ShaderPropertyValueType.Color, iColorComponent.GetShowColor());
            }
            //判断是否有鼠标右键点击事件
            OnRightPointerClick();
        }
    }
    /// <summary>
    /// 初始化数据
    /// </summary>
    void InitData()
    {
        //获取编辑的数据
        node = transform.Find("Node").GetComponent<RectTransform>();
        dragChange = transform.Find("Node/dragImage").GetComponent<DragChangeValue>();
        iColorComponent = transform.Find("Node/ShowColor/Color").GetComponent<UIColorComponent>();
        nameText = transform.Find("Node/Name").GetComponent<Text>();
        openToggle = transform.Find("Open").GetComponent<Toggle>();
        // Clearing this means the right-click menu opens only after a fresh right press inside
        // this box.
        preColorComponent = null;
    }

    /// <summary>
    /// 设置显示参数
    /// </summary>
    /// <param name="name"></param>
    /// <param name="color"></param>
    public void SetShowValue(ShowMaterialPreview showMaterialPreview,HaloMaterial materialStuct,string name,Color color)
    {
        isListen = false;
        this.currShowMatPreview = showMaterialPreview;
        InitData();
        // Removing before adding keeps a single handler when SetShowValue is called again on the
        // same row.
        openToggle.onValueChanged.RemoveListener(OnOpenToggleChange);
        openToggle.onValueChanged.AddListener(OnOpenToggleChange);
        this.currMaterialStruct = materialStuct;
        nameText.text = name;
        iColorComponent.SetShowColor(color);
        isListen = true;
    }
    /// <summary>
    /// 物体销毁时，移除监听
    /// </summary>
    private void OnDestroy()
    {
        openToggle.onValueChanged.RemoveListener(OnOpenToggleChange);
    }
    /// <summary>
    /// 隐藏那个点击选择的按钮
    /// </summary>
    public void HideOpenToggle()
    {
        openToggle.gameObject.SetActive(false);
        node.offsetMin = new Vector2(0, 0);
    }
    /// <summary>
    /// 显示那个点击选择的按钮
    /// </summary>
    public void ShowOpenToggle(bool isOpen, ShaderPropertyOpen type)
    {
        // Muted so that setting isOn below is not written back to the material as if the user had
        // clicked.
        isListen = false;
        openToggle.gameObject.SetActive(true);
        openToggle.isOn = isOpen;
        // Any type other than Enabled shows the state but locks the toggle; Enabled unlocks it again.
        openToggle.interactable = type == ShaderPropertyOpen.Enabled;
        float left = openToggle.GetComponent<RectTransform>().rect.width;
        // Shifts the row content right by the toggle's width so the two do not overlap;
        // HideOpenToggle sets the offset back to zero.
        node.offsetMin = new Vector2(left, 0);
        isListen = true;
    }
    /// <summary>
    /// 当复选框的值改变的时候触发
    /// </summary>
    /// <param name="value"></param>
    public void OnOpenToggleChange(bool value)
    {
        if (isListen)
        {
            currMaterialStruct.SetPropertyOpen(gameObject.name, value);
        }
    }

    public void OnRightPointerClick()
    {
        //如果是点击其他地方
        if (Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(0))
        {
            //判断是否在颜色框内部
            RectTransform UIColorComponent_RectTransform = iColorComponent.GetComponent<RectTransform>();
            if (RectTransformUtility.RectangleContainsScreenPoint(UIColorComponent_RectTransform, Input.mousePosition))
            {
                //如果是右键点击
                if (Input.GetMouseButtonDown(1))
                {
                    // Only a right press that lands inside this row's own box is remembered, so
                    // only that row opens the menu on release.
                    preColorComponent = iColorComponent;
                }
            }
            else
            {
                //判断鼠标右键menu是否包含鼠标值
                if (!RectTransformUtility.RectangleContainsScreenPoint(FindUIObject.mouseRightMenu.GetRectTrans(), Input.mousePosition))
                {
                    // A press of either button outside both the box and the open menu closes the
                    // menu.
                    FindUIObject.mouseRightMenu.HideMenuPanel();
                }
            }
        }
        if (Input.GetMouseButtonUp(1))
        {
            if (preColorComponent == iColorComponent)
            {
                // Re-running InitData clears preColorComponent, so one right press opens the menu
                // only once.
                InitData();
                FindUIObject.mouseRightMenu.ShowMenuPanel(CopyColor, "复制", PasetColor, "粘贴");
                // The shared copy flag is passed to the menu, so it can tell whether any row has
                // copied a color yet.
                if (FindUIObject.copyColorState)
                {
                    FindUIObject.mouseRightMenu.OpenAndDisableButton(true);
                }
                else
                {
                    FindUIObject.mouseRightMenu.OpenAndDisableButton(false);
                }
            }
        }
    }
    /// <summary>
    /// 复制颜色数值
    /// </summary>
    void CopyColor()
    {
        FindUIObject.copyColor = iColorComponent.GetShowColor();
        // This flag is not cleared in this file, so after the first copy the menu is always opened
        // with true.
        FindUIObject.copyColorState = true;
        FindUIObject.mouseRightMenu.HideMenuPanel();
    }
    /// <summary>
    /// 赋值颜色数值
    /// </summary>
    void PasetColor()
    {
        iColorComponent.SetShowColor(FindUIObject.copyColor);
        // Without a bound material, the pasted color is only shown and not stored.
        if (currMaterialStruct != null)
        {
            currMaterialStruct.SetProperty(gameObject.name, iColorComponent.GetShowColor());
            //检查是否有子节点是共用材质球的，如果有就赋值
            currShowMatPreview.SetSameMaterThing(gameObject.name, ShaderPropertyValueType.Color, iColorComponent.GetShowColor());
        }
        FindUIObject.mouseRightMenu.HideMenuPanel();
    }
}
