using UnityEngine;
/// <summary>
/// Colour row of the beam light panel: a single beam light takes the picked colour as its flare
/// colour; in a beam light group the row edits the odd or the even lights.
/// </summary>
public class UIBeamLightSelectColor : MonoBehaviour {
    /// <summary>
    /// Group rows only: true edits the 1st, 3rd, 5th… light, false the others.
    /// </summary>
    public bool isOddGroup = true;
    UIColorComponent iColorComponent;
    BeamLightManage currBeamLight;
    BeamLightGroup currBeamGroup;
    bool isListen;

    public void InitData()
    {
        isListen = false;
        iColorComponent = transform.Find("ShowColor/Color").GetComponent<UIColorComponent>();
    }

    void Update()
    {
        if (!isListen || iColorComponent == null || iColorComponent.dragColorPanel == null || iColorComponent.dragColorPanel.objColor == null
            || iColorComponent.dragColorPanel.objColor.transform != iColorComponent.transform)
        {
            return;
        }
        Color color = iColorComponent.GetShowColor();
        if (currBeamLight != null && currBeamLight.LenFareColor != color)
        {
            currBeamLight.LenFareColor = color;
            WeddingManager.Instance.SetEdited();
        }
        else if (currBeamGroup != null && GetGroupColor() != color)
        {
            if (isOddGroup)
            {
                currBeamGroup.SetColor(color, currBeamGroup.color1ParticleStart, currBeamGroup.color1ParticleEnd, true);
            }
            else
            {
                currBeamGroup.SetColor(color, currBeamGroup.color2ParticleStart, currBeamGroup.color2ParticleEnd, false);
            }
            WeddingManager.Instance.SetEdited();
        }
    }

    private Color GetGroupColor()
    {
        return isOddGroup ? currBeamGroup.color1 : currBeamGroup.color2;
    }

    public void ShowSelectColorPanle(ThingObject thingObject)
    {
        isListen = false;
        currBeamLight = null;
        currBeamGroup = null;
        if (thingObject != null && thingObject.IsBeamLight)
        {
            currBeamLight = thingObject.GetComponent<BeamLightManage>();
            iColorComponent.SetShowColor(currBeamLight.LenFareColor);
        }
        else if (thingObject != null && thingObject.IsBeamLightGroup)
        {
            currBeamGroup = thingObject.GetComponent<BeamLightGroup>();
            iColorComponent.SetShowColor(GetGroupColor());
        }
        isListen = true;
    }
}
