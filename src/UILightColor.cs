using UnityEngine;
/// <summary>
/// Colour row of the light panel: shows the selected light's colour and writes the picked colour
/// back to the light.
/// </summary>
public class UILightColor : MonoBehaviour {
    UIColorComponent iColorComponent;
    ThingObject currThingObj;
    bool isListen;

    public void InitData()
    {
        isListen = false;
        iColorComponent = transform.Find("ShowColor/Color").GetComponent<UIColorComponent>();
    }

    void Update()
    {
        // The colour is written only while the picker is open on this row's swatch.
        if (isListen && currThingObj != null && currThingObj.IsLight && iColorComponent != null)
        {
            if (iColorComponent.dragColorPanel != null && iColorComponent.dragColorPanel.objColor != null && iColorComponent.dragColorPanel.objColor.transform == iColorComponent.transform)
            {
                Color color = iColorComponent.GetShowColor();
                if (currThingObj.thingLight.color != color)
                {
                    currThingObj.thingLight.color = color;
                    WeddingManager.Instance.SetEdited();
                }
            }
        }
    }

    public void ShowLightColor(ThingObject thingObject)
    {
        isListen = false;
        currThingObj = thingObject;
        if (currThingObj != null && currThingObj.IsLight)
        {
            iColorComponent.SetShowColor(currThingObj.thingLight.color);
        }
        isListen = true;
    }
}
