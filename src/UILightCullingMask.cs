/*
 * Fills a multi-select dropdown with culling-mask choices for one ThingObject and sends the user's
 * selection back to it. InitData must run first, because it finds the MulitDropDown child.
 * ShowCullingMask builds the option list and hands SetLightCullMask to the dropdown as its
 * callback. isListen stays false while the dropdown is set up, so that setup does not write a mask
 * back to the object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class UILightCullingMask : MonoBehaviour {
    MulitDropDown mulitDropDown;
    private ThingObject currThingObj;
    private bool isListen;
    void Start () {
        
    }
    void Update () {
        
    }
    public  void  InitData()
    {
        mulitDropDown = transform.Find("MulitDropDown").GetComponent<MulitDropDown>();

    }
    public void ShowCullingMask(ThingObject thingObject)
    {
        isListen = false;
        currThingObj = thingObject;
        List<string> maskList = new List<string>();
        maskList.Add("所有层不受影响");
        maskList.Add("所有层受影响");
        // Adds five numbered layer entries after the two fixed ones, giving seven options, or
        // eight for a point light.
        for (int i =0;i<5;i++)
        {
            maskList.Add("物件层" + (i + 1));
        }
        if (thingObject.IsLight)
        {
            if(thingObject.thingLight.type == LightType.Point)
            {
                maskList.Add("宴会厅");
            }
        }
        
        mulitDropDown.InitShowData(SetLightCullMask, maskList, currThingObj.cullingMask);
        isListen = true;
    }
    //设置
    public void SetLightCullMask(int cullMask)
    {
        if (isListen && mulitDropDown.currentCullMask != null && currThingObj != null)
        {
            currThingObj.SetLightCullingMask(cullMask);
        }
    }
    public void OnDestroy()
    {
        if  (mulitDropDown.currentCullMask != null)
        {
            mulitDropDown.currentCullMask -= SetLightCullMask;
        }
    }
}
