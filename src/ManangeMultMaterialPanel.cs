/*
 * Fills a stretched content area with material preview panels and sizes them to fit the parent.
 * ShowMaterialProperty clears the old panels and creates one panel from a prefab for a single
 * thing, or one panel per qualifying child for a group. It then either grows the content so it can
 * scroll, or divides the parent's height among the panels. InitData must run first to cache both
 * rects, and defaultHeight carries a panel's height over to RefreshPanelHeight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ManangeMultMaterialPanel:MonoBehaviour
{
    RectTransform contetRect;
    RectTransform parentRect;
    public UseType useType;  //默认类型使用
    /// <summary>
    /// Holds the height of the last single panel, or of the first panel in a group;
    /// RefreshPanelHeight multiplies it by the child count.
    /// </summary>
    float defaultHeight = 400;
    // Start is called before the first frame update
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {

    }
    public void InitData()
    {
        contetRect = GetComponent<RectTransform>();
        parentRect = contetRect.parent.GetComponent<RectTransform>();
        // Starts the content at exactly the parent's height with zero width delta.
        contetRect.sizeDelta = new Vector2(0, parentRect.rect.height);
    }
    public void ShowMaterialProperty(Transform trans,int thingType=0)
    {
        ClearMaterialPanel();
        ShowMaterialPreview.ThingType type = ShowMaterialPreview.ThingType.SampleThing;
        // A value other than 0, 1 or 2 keeps the SampleThing type but still goes down the
        // child-list branch below.
        switch (thingType)
        {
            case 0:
                type = ShowMaterialPreview.ThingType.SampleThing;
                break;
            case 1:
                type = ShowMaterialPreview.ThingType.MultiSampeThing;
                break;
            case 2:
                type = ShowMaterialPreview.ThingType.GroupThing;
                break;
        }
        if (thingType == 0 || thingType == 1)//使用本身，SELF:使用自身的sample单独显示,GROUP:使用group所有的Sample
        {
            GameObject obj = LoadPrefabPanel();
            if (obj == null)
            {
                return;
            }
            obj.transform.SetParent(contetRect);
            ShowMaterialPreview show = obj.GetComponent<ShowMaterialPreview>();
            if (show)
            {
                show.GetCurrentSelectObjMaterial(trans, useType, type, trans.name);
                defaultHeight = show.Height;
                // A panel taller than the parent makes the content that tall so it can scroll;
                // otherwise the panel is stretched to the parent's height.
                if (parentRect.rect.height < defaultHeight)
                {
                    contetRect.sizeDelta = new Vector2(0, defaultHeight);
                }
                else
                {
                    contetRect.sizeDelta = new Vector2(0, parentRect.rect.height);
                    show.Height = parentRect.rect.height;
                }
            }
        }
        else
        {
            List<ThingObject> listSample = new List<ThingObject>();
            ThingObject thingObject = trans.GetComponent<ThingObject>();
            for (int i = 0; i < thingObject.ChildThings.Count; i++)
            {
                ThingObject item = thingObject.ChildThings[i];
                //如果是其他物品或则只有母材质物品，而根据母材质来才加载显示用到一个类，对掉类似
                InputSliderManage.ThingBlendType btem = InputSliderManage.CheckThingBlendType(item.transform);
                // Only children classified as OnlyThingObj get a panel; other children are
                // skipped.
                if (btem == InputSliderManage.ThingBlendType.OnlyThingObj)
                {
                    listSample.Add(item);
                }
            }
            List<ShowMaterialPreview> lists = new List<ShowMaterialPreview>();
            for (int i = 0; i < listSample.Count; i++)
            {
                GameObject obj = LoadPrefabPanel();
                if (obj == null)
                {
                    // Returns without the height adjustment, so any panels already created keep
                    // their own sizes.
                    return;
                }
                obj.transform.SetParent(contetRect);
                ShowMaterialPreview show = obj.GetComponent<ShowMaterialPreview>();
                if (show)
                {
                    lists.Add(show);
                    show.GetCurrentSelectObjMaterial(listSample[i].transform, useType, type, listSample[i].transform.name);
                    if (i == 0)
                    {
                        defaultHeight = show.Height;
                    }
                }
            }
            //调整contentRect的高度
            float height = listSample.Count * defaultHeight;
            // For example, with a parent 900 high and panels 400 high, three panels need 1200, so
            // the content becomes 1200; two panels need 800, so each is stretched to 450.
            if (parentRect.rect.height < height)
            {
                contetRect.sizeDelta = new Vector2(0, height);
            }
            else
            {
                contetRect.sizeDelta = new Vector2(0, parentRect.rect.height);
                //调整Panel的高度
                float pheight = parentRect.rect.height/ listSample.Count;
                //调整材质预览的高度
                foreach (var item in lists)
                {
                    item.Height = pheight;
                }
            }
        }
    }
    //根据材质预览的数量自动调整面板高度适应父类
    public void RefreshPanelHeight()
    {
        int childCount = contetRect.childCount;
        // Assumes every child has the same height as defaultHeight and that each child carries a
        // ShowMaterialPreview.
        float height = childCount * defaultHeight;
        if (parentRect.rect.height < height)
        {
            contetRect.sizeDelta = new Vector2(0, height);
        }
        else
        {
            contetRect.sizeDelta = new Vector2(0, parentRect.rect.height);
            //调整Panel的高度
            float pheight = parentRect.rect.height / childCount;
            //调整材质预览的高度
            foreach (Transform item in contetRect)
            {
                ShowMaterialPreview show = item.GetComponent<ShowMaterialPreview>();
                show.Height = pheight;
            }
        }
    }
    //清除所有的材质物品
    public void ClearMaterialPanel()
    {
        //清楚子对象
        ArrayList objs = new ArrayList();
        // Children are collected before destroying them, so the collection is not changed while it
        // is being enumerated.
        foreach (Transform item in contetRect.transform)
        {
            objs.Add(item.gameObject);
        }
        foreach (var item in objs)
        {
            DestroyImmediate((GameObject)item);
        }
        contetRect.sizeDelta = new Vector2(0, parentRect.rect.height);
    }
    /// <summary>
    /// 加载预制件
    /// </summary>
    /// <returns></returns>
    public GameObject LoadPrefabPanel()
    {
        // Each call loads the prefab from Resources and returns a new, unparented copy.
        return Instantiate(Resources.Load<GameObject>("UIPrefabs/MaterialShaderPanel"));
    }
}
