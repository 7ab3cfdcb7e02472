/*
 * Builds a scrollable list of on/off toggles for the switch-type shader properties of the material
 * that a ShowMaterialPreview is showing, and writes toggle changes back to that material. InitData
 * finds the content area and its hidden "Item" template, then LoadUseProperty rebuilds the rows
 * from the material's property groups. Each row's GameObject is named after its property, and
 * OnToggleChange uses that name to write the new value and update the mask preview. A static
 * dictionary shared by every instance holds each property's starting on/off state, is cleared on
 * every rebuild, and is exposed through GetUseList.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LoadShaderUseProperty : MonoBehaviour
{
    RectTransform prefabRect;
    RectTransform contentRect;
    /// <summary>
    /// Static, so every instance fills and clears the same map; the latest LoadUseProperty call
    /// decides its contents.
    /// </summary>
    static Dictionary<string, bool> dicUseProperty = new Dictionary<string, bool>();
    /// <summary>
    /// Stays false while rows are being built so that OnToggleChange ignores changes during setup;
    /// it becomes true only after the whole list exists.
    /// </summary>
    bool isListen = false;
    public ShowMaterialPreview currShowMatPreview;

    // Start is called before the first frame update
    void Start()
    {

    }


    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Must run before the toggles are used, because contentRect and prefabRect are assigned only
    /// here.
    /// </summary>
    public void InitData(ShowMaterialPreview showMaterialPreview)
    {
        currShowMatPreview = showMaterialPreview;
        contentRect = transform.Find("Viewport/Content").GetComponent<RectTransform>();
        prefabRect = contentRect.Find("Item").GetComponent<RectTransform>();
        LoadUseProperty();
    }
    void LoadUseProperty()
    {
        //清空原来的
        ClearChilidOfContent();
        dicUseProperty.Clear();
        // With no preview or no current thing, the rows and the dictionary are left empty.
        if (currShowMatPreview != null && currShowMatPreview.currentThing != null)
        {
            HaloMaterial hl = currShowMatPreview.currentThing.GetMaterial(currShowMatPreview.currMatIndex);//需要修改的是子材质JSON里面大的材质属性
            if (hl != null)
            {
                List<ShaderPropertyGroup> list = new List<ShaderPropertyGroup>();
                //排序，先插入use_Mask
                for (int i = 0; i < hl.ShaderGroupList.Count; i++)
                {
                    ShaderPropertyGroup group = hl.ShaderGroupList[i];
                    // Group headers and the "mask" property get no row; "use_Mask" goes to the
                    // front, and every other property keeps its order.
                    if (group.Property.BaseProperty.ShaderType != ShaderPropertyType.BaseGroup && group.Property.BaseProperty.ByName != "mask")
                    {
                        if (group.Property.BaseProperty.ByName == "use_Mask")
                        {
                            list.Insert(0, group);
                        }
                        else
                        {
                            list.Add(group);
                        }
                    }
                }
                isListen = false;
                for (int i = 0; i < list.Count; i++)
                {
                    // Only Major previews get toggle rows; other use types just apply the use_Mask
                    // value to the preview.
                    if (currShowMatPreview.useType == UseType.Major)
                    {
                        GameObject itemobj = GameObject.Instantiate<GameObject>(prefabRect.gameObject);
                        itemobj.SetActive(true);
                        itemobj.transform.SetParent(contentRect);
                        itemobj.transform.localScale = Vector3.one;
                        // The name is the property key that OnToggleChange and
                        // ResetingUseMaskState read back.
                        itemobj.name = list[i].Property.BaseProperty.ByName;//给GameObject命名
                        Toggle m_toggle = itemobj.GetComponent<Toggle>();
                        // A property counts as on only when its value, cast to int, is exactly 1.
                        m_toggle.isOn = (int)list[i].Property.Value == 1 ? true : false;
                        // The mask and channel preview are synced to the starting value here,
                        // because the listener added below is not attached yet when isOn is set.
                        ResetingUseMaskState(itemobj, m_toggle.isOn);
                        m_toggle.onValueChanged.AddListener(
                            (value) =>
                            {
                                OnToggleChange(value, itemobj);
                            }
                        );
                        UITipLable tipLable = itemobj.GetComponent<UITipLable>();
                        tipLable.SetTipBackWidth(list[i].Property.BaseProperty.ChinaName);
                    }
                    else if (list[i].Property.BaseProperty.ByName == "use_Mask")
                    {
                        //遮罩的值
                        currShowMatPreview.SetPreviewUseMask((int)list[i].Property.Value == 1 ? true : false);
                    }
                    //检测是否存储此属性的项
                    if (!dicUseProperty.ContainsKey(list[i].Property.BaseProperty.ByName))
                    {
                        // If a property name appears twice, only the first value is stored.
                        dicUseProperty.Add(list[i].Property.BaseProperty.ByName, (int)list[i].Property.Value == 1 ? true : false);
                    }
                }
                isListen = true;
                //调整界面Conten大小
                VerticalLayoutGroup vglg = contentRect.GetComponent<VerticalLayoutGroup>();
                // Height is top padding plus one spacing and one row per property; for example,
                // padding 10, spacing 5, row height 30 and 4 properties give 10 + 35 × 4 = 150.
                contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, vglg.padding.top
                    + (vglg.spacing + prefabRect.rect.height) * list.Count);
                list.Clear();
            }
        }
    }
    private void OnDestroy()
    {
        if (contentRect)
        {
            // The template child is skipped, since it never had a listener added.
            for (int i = 0; i < contentRect.childCount; i++)
            {
                if (prefabRect && prefabRect != contentRect.GetChild(i))
                {
                    GameObject item = contentRect.GetChild(i).gameObject;
                    Toggle m_toggle = item.GetComponent<Toggle>();
                    m_toggle.onValueChanged.RemoveAllListeners();
                }
            }
        }
    }
    public void OnToggleChange(bool value, GameObject obj)
    {
        // Drops changes made while LoadUseProperty is still building the rows.
        if (!isListen) return;
        if (currShowMatPreview != null && currShowMatPreview.currentThing != null)
        {
            ThingObject thing = currShowMatPreview.currentThing;
            int m_Index = currShowMatPreview.currMatIndex;
            // This flag is shared with LoadShaderPropertyItem. Any change that arrives while it is
            // set is ignored, and it is set here before the material is written.
            if (LoadShaderPropertyItem.isRefreshing)
            {
                return;
            }
            LoadShaderPropertyItem.isRefreshing = true;
            // The row's GameObject name is used as the property key, and it is stored as 1 or 0.
            thing.SetMateiralProperty(m_Index, obj.name, value ? 1 : 0,true);
            //遮罩的值
            if (obj.name == "use_Mask")
            {
                currShowMatPreview.SetPreviewUseMask(value);
            }
            //改变存储USE列表的值
            if (dicUseProperty.ContainsKey(obj.name))
            {
                dicUseProperty[obj.name] = value;
            }
            ResetingUseMaskState(obj, value);
            currShowMatPreview.shaderPropertyItem.RefreshPropertyShow();
        }
    }
    /// <summary>
    /// Only acts on the use_Mask row. Turning it on moves a SINGLE channel to R and shows the R
    /// channel; turning it off goes back to SINGLE and closes every channel preview.
    /// </summary>
    private void ResetingUseMaskState(GameObject obj, bool value)
    {
        if (obj.name == "use_Mask")
        {
            if (value)
            {
                if (currShowMatPreview.currentChananel == ColorChananelTyle.SINGLE)
                {
                    currShowMatPreview.currentChananel = ColorChananelTyle.R;
                }
                currShowMatPreview.SetPreviewUseMask(true);
                currShowMatPreview.SetPreviewRChananel(true);
            }
            else
            {
                currShowMatPreview.currentChananel = ColorChananelTyle.SINGLE;
                currShowMatPreview.SetPreviewUseMask(false);
                currShowMatPreview.ClosePreviewAllChnananel();
            }
        }
    }
    /// <summary>
    /// Returns the shared dictionary itself, so callers see later changes and clears.
    /// </summary>
    public static Dictionary<string, bool> GetUseList()
    {
        return dicUseProperty;
    }
    void ClearChilidOfContent()
    {
        ArrayList objs = new ArrayList();
        // Children are gathered first and destroyed afterwards, so that destroying them does not
        // shift the indices this loop is walking; the template is kept.
        for (int i = 0; i < contentRect.childCount; i++)
        {
            if (contentRect.GetChild(i) != prefabRect.transform)
            {
                objs.Add(contentRect.GetChild(i).gameObject);
            }
        }
        foreach (var item in objs)
        {
            DestroyImmediate((GameObject)item);
        }
    }
    public float GetWidth()
    {
        return GetComponent<RectTransform>().rect.width;
    }
}
