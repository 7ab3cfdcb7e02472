/*
 * Shows and edits the "color" shader property of one target object: a UIPlane, a Pillar
 * ModelDataManage, or a ModelElement whose parent type is Skin, SkyBoard or Floor.
 * SetAreaColorValue loads the target's label and color into the color widget and then turns
 * listening on. While listening, Update calls ChangeColor, which writes the widget's shown color
 * back to the target when the shared color panel is bound to this widget or the drag control is
 * dragging, and then handles mouse clicks. A right press and release on the widget opens the
 * shared right-click menu, whose copy and paste actions go through static state on FindUIObject,
 * so a color copied in one panel can be pasted into another.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class UIAreaColor : MonoBehaviour
{
    /// <summary>
    /// 组件
    /// </summary>
    private UIColorComponent iColorComponent;
    /// <summary>
    /// 监听
    /// </summary>
    private bool isListen;
    /// <summary>
    /// Drag control under the "dragIamge" child; while IsDrag returns true, the shown color is
    /// pushed to the target every frame.
    /// </summary>
    private DragChangeValue dragChange;
    /// <summary>
    /// Set to iColorComponent by a right press inside the widget; the right release opens the menu
    /// only if this still matches, and InitData resets it to null.
    /// </summary>
    private UIColorComponent preColorComponent;
    /// <summary>
    /// The object whose color is edited, set by SetAreaColorValue; when it is null, every write to
    /// a target is skipped.
    /// </summary>
    private Transform current;
    /// <summary>
    /// 区域名称
    /// </summary>
    private Text showName;
    /// <summary>
    /// 是否可用
    /// </summary>
    private GameObject maskObj;

    private void Start()
    {
    }

    private void Update()
    {
        // isListen stays false until SetAreaColorValue has run InitData, so ChangeColor never runs
        // against unassigned components.
        if (isListen)
        {
            ChangeColor();
        }
    }

    /// <summary>
    /// Two independent triggers can both fire in one frame; each compares before writing, so the
    /// second writes only if the first left the target's color different.
    /// </summary>
    void ChangeColor()
    {

        if (iColorComponent != null)
        {
            // First trigger: the shared drag color panel's objColor is this widget's own object,
            // meaning the picker is currently editing this widget.
            if (iColorComponent.dragColorPanel != null && iColorComponent.dragColorPanel.objColor != null && iColorComponent.dragColorPanel.objColor.transform == iColorComponent.transform)
            {
                if (current)
                {
                    // Types are tried in order UIPlane, ModelDataManage, ModelElement, so an
                    // object carrying several of them is handled as the first one found.
                    if (current.GetComponent<UIPlane>())
                    {
                        UIPlane plane = current.GetComponent<UIPlane>();
                        if (plane != null)
                        {
                            Color dColor = plane.GetDataColor();
                            // Writing only on a difference avoids resetting the plane's color
                            // every frame while the color is unchanged.
                            if (dColor != iColorComponent.GetShowColor())
                            {
                                plane.SetDataColor(iColorComponent.GetShowColor());
                            }
                        }

                    }
                    else if (current.GetComponent<ModelDataManage>())
                    {
                        ModelDataManage modelDataManage = current.GetComponent<ModelDataManage>();
                        // Only Pillar areas are edited; a ModelDataManage with any other divide
                        // type is left alone.
                        if (modelDataManage.divideType == DivideAreaType.Pillar)
                        {
                            var shaderItem = modelDataManage.cRThing.GetDecorate().baseMaterial.GetPropertyItem("color");
                            Color dColor = shaderItem != null ? (Color)shaderItem.Value : default(Color);
                            // An item with no "color" property is skipped by the null check below.
                            if (shaderItem != null && dColor != iColorComponent.GetShowColor())
                            {
                                modelDataManage.cRThing.GetDecorate().baseMaterial.SetProperty(shaderItem.BaseProperty.ByName, iColorComponent.GetShowColor());
                            }
                        }
                    }
                    else if (current.GetComponent<ModelElement>())
                    {
                        var modelElement = current.GetComponent<ModelElement>();
                        var ttype = modelElement.GetParentType();
                        // Elements under any other parent type are ignored.
                        if (ttype == DivideAreaType.Skin || ttype == DivideAreaType.SkyBoard || ttype == DivideAreaType.Floor)
                        {
                            ShaderPropertyItem shaderItem = modelElement.decoMaterial.GetPropertyItem("color");
                            Color dColor = shaderItem != null ? (Color)shaderItem.Value : default(Color);
                            if (shaderItem != null && dColor != iColorComponent.GetShowColor())
                            {
                                // The write goes to every element in the current selection, not
                                // just current, yet only current's color was compared; if current
                                // already matches, differing selected elements are not updated.
                                var currSelectObject = SelectModelElement.GetCurrSelectList();
                                for (int cot = 0; cot < currSelectObject.Count; cot++)
                                {
                                    ModelElement modelEle = currSelectObject[cot].GetComponent<ModelElement>();
                                    if (modelEle)
                                    {
                                        // Each selected element gets the property name taken from
                                        // current's item, so all of them receive the same named
                                        // property.
                                        modelEle.decoMaterial.SetProperty(shaderItem.BaseProperty.ByName, iColorComponent.GetShowColor());
                                    }
                                }
                            }
                        }

                    }


                }
            }
            // Second trigger: the drag control is being dragged, which runs the same three-way
            // write as above.
            if (dragChange.IsDrag())
            {
                if (current)
                {
                    if (current.GetComponent<UIPlane>())
                    {
                        UIPlane plane = current.GetComponent<UIPlane>();
                        if (plane != null)
                        {
                            Color dColor = plane.GetDataColor();
                            if (dColor != iColorComponent.GetShowColor())
                            {
                                plane.SetDataColor(iColorComponent.GetShowColor());
                            }
                        }

                    }
                    else if (current.GetComponent<ModelDataManage>())
                    {
                        ModelDataManage manage = current.GetComponent<ModelDataManage>();
                        if (manage.divideType == DivideAreaType.Pillar)
                        {
                            var shaderItem = manage.cRThing.GetDecorate().baseMaterial.GetPropertyItem("color");
                            Color dColor = shaderItem != null ? (Color)shaderItem.Value : default(Color);
                            if (shaderItem != null && dColor != iColorComponent.GetShowColor())
                            {
                                manage.cRThing.GetDecorate().baseMaterial.SetProperty(shaderItem.BaseProperty.ByName, iColorComponent.GetShowColor());
                            }
                        }
                    }
                    else if (current.GetComponent<ModelElement>())
                    {
                        var modelElement = current.GetComponent<ModelElement>();
                        var ttype = modelElement.GetParentType();
                        if (ttype == DivideAreaType.Skin || ttype == DivideAreaType.SkyBoard || ttype == DivideAreaType.Floor)
                        {
                            ShaderPropertyItem shaderItem = modelElement.decoMaterial.GetPropertyItem("color");
                            Color dColor = shaderItem != null ? (Color)shaderItem.Value : default(Color);
                            if (shaderItem != null && dColor != iColorComponent.GetShowColor())
                            {
                                var currSelectObject = SelectModelElement.GetCurrSelectList();
                                for (int cot = 0; cot < currSelectObject.Count; cot++)
                                {
                                    ModelElement modelEle = currSelectObject[cot].GetComponent<ModelElement>();
                                    if (modelEle)
                                    {
                                        modelEle.decoMaterial.SetProperty(shaderItem.BaseProperty.ByName, iColorComponent.GetShowColor());
                                    }
                                }
                            }
                        }
                    }


                }
            }
            // Click handling runs only while listening and with iColorComponent assigned, because
            // ChangeColor is its only caller here.
            OnRightPointerClick();
        }
    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    public void InitData()
    {
        // Children are found by path; if a path is missing, Find returns null and the GetComponent
        // call throws.
        iColorComponent = transform.Find("ShowColor/Color").GetComponent<UIColorComponent>();
        dragChange = transform.Find("dragIamge").GetComponent<DragChangeValue>();
        showName = transform.Find("Name").GetComponent<Text>();
        // Clearing this ends any pending right press, so a release after re-initialising does not
        // open the menu.
        preColorComponent = null;
    }

    /// <summary>
    /// 设置区域颜色的数值
    /// </summary>
    /// <param name="trans"></param>
    public void SetAreaColorValue(Transform trans)
    {
        // Listening is switched off first so the Update write-back stays disabled until the new
        // target's color is loaded.
        isListen = false;
        InitData();
        current = trans;
        if (current)
        {
            var uiPlane = trans.GetComponent<UIPlane>();
            if (uiPlane)
            {
                // The label comes from the region material's "color" item, but the shown color
                // comes from GetDataColor, not from that item.
                ShaderPropertyItem item = uiPlane.cregion.material.GetPropertyItem("color");
                if(item!=null)
                {
                    // If the material has no "color" item, the label keeps whatever text it had
                    // before.
                    showName.text = item.BaseProperty.ChinaName;
                }

                iColorComponent.SetShowColor(uiPlane.GetDataColor());
            }
            else if (trans.GetComponent<ModelDataManage>())
            {
                var item = trans.GetComponent<ModelDataManage>();
                if (item.divideType == DivideAreaType.Pillar)
                {
                    var shaderItem = item.cRThing.GetDecorate().baseMaterial.GetPropertyItem("color");
                    // A Pillar without a "color" item leaves both the label and the widget color
                    // unchanged from before.
                    if (shaderItem != null)
                    {
                        showName.text = shaderItem.BaseProperty.ChinaName;
                        iColorComponent.SetShowColor((Color)shaderItem.Value);
                    }
                }
            }
            else if (trans.GetComponent<ModelElement>())
            {
                var modelElement = trans.GetComponent<ModelElement>();
                var ttype = modelElement.GetParentType();
                if (ttype == DivideAreaType.Skin || ttype == DivideAreaType.SkyBoard || ttype == DivideAreaType.Floor)
                {
                    ShaderPropertyItem shaderItem = modelElement.decoMaterial.GetPropertyItem("color");
                    if (shaderItem != null)
                    {
                        showName.text = shaderItem.BaseProperty.ChinaName;
                        iColorComponent.SetShowColor((Color)shaderItem.Value);

                    }
                }
            }
        }
        // Listening resumes even when trans is null or of an unsupported type; ChangeColor then
        // only handles clicks.
        isListen = true;
    }
    /// <summary>
    /// 此组件是否可用
    /// </summary>
    public void IsDisable(bool disable = false)
    {
        // The "Mask" child is looked up on each call; calling with no argument hides it.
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
    /// 右键复制单个颜色
    /// </summary>
    public void OnRightPointerClick()
    {
        //右键按下和鼠标单机左键的情况下执行以下操作
        if (Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(0))
        {
            // A click outside the widget hides the menu unless it falls inside the menu itself; a
            // left click inside the widget does nothing, while a right press inside arms the menu.
            RectTransform panelTf = iColorComponent.GetComponent<RectTransform>();
            //点击时候先判断是否在颜色组件的区域内
            if (!RectTransformUtility.RectangleContainsScreenPoint(panelTf, Input.mousePosition))
            {
                //如果点击右键菜单的区域不同再进行颜色值类型区域的判断
                if (!RectTransformUtility.RectangleContainsScreenPoint(FindUIObject.mouseRightMenu.GetRectTrans(), Input.mousePosition))
                {
                    // Clicking outside both rectangles closes any open menu.
                    FindUIObject.mouseRightMenu.HideMenuPanel();
                }
            }
            else if (Input.GetMouseButtonDown(1))
            {

                // Remembering which widget got the right press makes only the pressed widget open
                // the menu on release.
                preColorComponent = iColorComponent;
            }

        }

        // preColorComponent starts null, so a release without an earlier right press inside this
        // widget never matches.
        if (Input.GetMouseButtonUp(1) && preColorComponent == iColorComponent)
        {
            // InitData clears preColorComponent, so the same press cannot open the menu again.
            InitData();
            // The first callback copies and the second pastes; the strings after them are the
            // labels for copy and paste.
            FindUIObject.mouseRightMenu.ShowMenuPanel(() => {
                CopyColor();
            }, "复制", () => {
                PasetColor();
            }, "粘贴");
            // Passes FindUIObject.copyColorState, which CopyColor sets to true, on to the menu
            // through OpenAndDisableButton.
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

    /// <summary>
    /// The copied color is stored in static fields, so a paste in any panel uses the last copy made
    /// in any panel.
    /// </summary>
    private void CopyColor()
    {
        FindUIObject.copyColor = iColorComponent.GetShowColor();
        FindUIObject.copyColorState = true;
        FindUIObject.mouseRightMenu.HideMenuPanel();
    }

    /// <summary>
    /// Paste follows the same three-way write as ChangeColor, with the pasted color in place of the
    /// dragged one.
    /// </summary>
    private void PasetColor()
    {

        // The widget is set first so that the comparisons below measure the target against the
        // pasted color.
        iColorComponent.SetShowColor(FindUIObject.copyColor);
        if (current)
        {
            if (current.GetComponent<UIPlane>())
            {
                UIPlane plane = current.GetComponent<UIPlane>();
                if (plane != null)
                {
                    Color dColor = plane.GetDataColor();
                    if (dColor != iColorComponent.GetShowColor())
                    {
                        plane.SetDataColor(iColorComponent.GetShowColor());
                    }
                }

            }
            else if (current.GetComponent<ModelDataManage>())
            {
                ModelDataManage manage = current.GetComponent<ModelDataManage>();
                if (manage.divideType == DivideAreaType.Pillar)
                {
                    var shaderItem = manage.cRThing.GetDecorate().baseMaterial.GetPropertyItem("color");
                    Color dColor = shaderItem != null ? (Color)shaderItem.Value : default(Color);
                    if (shaderItem != null && dColor != iColorComponent.GetShowColor())
                    {
                        manage.cRThing.GetDecorate().baseMaterial.SetProperty(shaderItem.BaseProperty.ByName, iColorComponent.GetShowColor());
                    }
                }
            }
            else if (current.GetComponent<ModelElement>())
            {
                var modelElement = current.GetComponent<ModelElement>();
                var ttype = modelElement.GetParentType();
                if (ttype == DivideAreaType.Skin || ttype == DivideAreaType.SkyBoard || ttype == DivideAreaType.Floor)
                {
                    ShaderPropertyItem shaderItem = modelElement.decoMaterial.GetPropertyItem("color");
                    Color dColor = shaderItem != null ? (Color)shaderItem.Value : default(Color);
                    // As in ChangeColor, an element without "color" is skipped by this null check,
                    // and the paste spreads to all selected elements.
                    if (shaderItem != null && dColor != iColorComponent.GetShowColor())
                    {
                        var currSelectObject = SelectModelElement.GetCurrSelectList();
                        for (int cot = 0; cot < currSelectObject.Count; cot++)
                        {
                            ModelElement modelEle = currSelectObject[cot].GetComponent<ModelElement>();
                            if (modelEle)
                            {
                                modelEle.decoMaterial.SetProperty(shaderItem.BaseProperty.ByName, iColorComponent.GetShowColor());
                            }
                        }
                    }
                }
            }
        }
        // The menu is closed after pasting, whether or not anything was written.
        FindUIObject.mouseRightMenu.HideMenuPanel();
    }
}
