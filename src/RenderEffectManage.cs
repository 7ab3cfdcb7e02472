/*
 * Walks the children of the "Property" node to set up and refresh effect controls. InitData caches
 * that node, then calls InitData on each direct child that carries a UIToggle. Inside a child
 * named "PostEffectNode", it does the same for each grandchild carrying a UIToggle, UIPostRange or
 * UIPostColor. GetEffectData walks the same two levels to call each control's display method.
 * InitData must run first because GetEffectData uses the cached propertyRect.
 */
using UnityEngine;

/// <summary>
/// 特效项状态显示类
/// </summary>
public class RenderEffectManage : MonoBehaviour
{
    private RectTransform propertyRect;//特效UI展示UI

    /// <summary>
    /// 初始化
    /// </summary>
    public void InitData()
    {
        propertyRect = transform.Find("Property").GetComponent<RectTransform>();
        for (int i = 0; i < propertyRect.childCount; i++)
        {
            Transform child = propertyRect.GetChild(i);
            // Each child gets at most one handler, checked in order. A UIToggle takes priority,
            // even on a child named PostEffectNode.
            if (child.GetComponent<UIToggle>())
            {
                UIToggle uiToggle = child.GetComponent<UIToggle>();
                uiToggle.InitData();
            }
            else if (child.gameObject.name.Equals("PostEffectNode"))
            {
                for (int j = 0; j < child.childCount; j++)
                {
                    Transform postChild = child.GetChild(j);
                    if (postChild.GetComponent<UIToggle>())
                    {
                        UIToggle uiToggle = postChild.GetComponent<UIToggle>();
                        uiToggle.InitData();
                    }
                    else if (postChild.GetComponent<UIPostRange>())
                    {
                        UIPostRange uiPostRange = postChild.GetComponent<UIPostRange>();
                        uiPostRange.InitData();
                    }
                    else if (postChild.GetComponent<UIPostColor>())
                    {
                        UIPostColor uiPostColor = postChild.GetComponent<UIPostColor>();
                        uiPostColor.InitData();
                    }
                }
            }
        }
    }
    void Start()
    {
    }
    void Update()
    {
    }
    /// <summary>
    /// 加载所有的配置数据并展示UI
    /// </summary>
    public void GetEffectData()
    {
        for (int i = 0; i < propertyRect.childCount; i++)
        {
            Transform child = propertyRect.GetChild(i);
            if (child.GetComponent<UIToggle>())
            {
                UIToggle uiToggle = child.GetComponent<UIToggle>();
                // The same type checks and order as InitData decide which refresh method each
                // child gets. A control placed elsewhere in the hierarchy is neither initialised
                // nor refreshed.
                uiToggle.ShowOpenState(null);
            }
            else if (child.gameObject.name.Equals("PostEffectNode"))
            {
                for (int j = 0; j < child.childCount; j++)
                {
                    Transform postChild = child.GetChild(j);
                    if (postChild.GetComponent<UIToggle>())
                    {
                        UIToggle uiToggle = postChild.GetComponent<UIToggle>();
                        uiToggle.ShowOpenState(null);
                    }
                    else if (postChild.GetComponent<UIPostRange>())
                    {
                        UIPostRange uiPostRange = postChild.GetComponent<UIPostRange>();
                        uiPostRange.ShowPostValue();
                    }
                    else if (postChild.GetComponent<UIPostColor>())
                    {
                        UIPostColor uiPostColor = postChild.GetComponent<UIPostColor>();
                        uiPostColor.SetColorValue();
                    }
                }
            }
        }
    }
}
