/*
 * Binds a Toggle to the LightEnable property of the ThingObject being shown. InitData finds the
 * Toggle and replaces its listeners with OnToggleChange. ShowOpenLight loads the object's current
 * state while isListen is false, so setting isOn does not write the same value back.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class UILightEnable : MonoBehaviour
{
    private ThingObject currThingObj;
    private Toggle toggle;
    private bool isListen;
    void Start()
    {

    }

    void Update()
    {

    }
    public void InitData()
    {
        toggle = transform.Find("Toggle").GetComponent<Toggle>();
        toggle.onValueChanged.RemoveAllListeners();
        toggle.onValueChanged.AddListener(OnToggleChange);
    }

    private void OnDestroy()
    {
        toggle.onValueChanged.RemoveListener(OnToggleChange);
    }
    public void ShowOpenLight(ThingObject thingObject)
    {
        isListen = false;
        currThingObj = thingObject;
        toggle.isOn = currThingObj.LightEnable;
        isListen = true;
    }
    public void OnToggleChange(bool value)
    {
        if (isListen && currThingObj != null)
        {
            currThingObj.LightEnable = value;
        }
    }
}
