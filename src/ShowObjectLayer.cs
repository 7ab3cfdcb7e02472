/*
 * Lets the user move the selected thing between layers 1 to 5 through a dropdown whose option
 * index is the layer minus one. ShowThingLayer points the dropdown at a thing with isListen off,
 * so setting the value in code does not write back. Later user changes call SetHallLayer with the
 * thing's current isInHall and mark the case edited through WeddingManager.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Dropdown choosing the thing layer (1-5) of the selected thing; the in/out-of-hall flag is kept.
/// </summary>
public class ShowObjectLayer : MonoBehaviour
{
    private Dropdown dropdown;
    private ThingObject currThingObj;
    private bool isListen = false;

    void Awake()
    {
        InitData();
    }

    public void InitData()
    {
        dropdown = this.transform.Find("Dropdown").GetComponent<Dropdown>();
        dropdown.ClearOptions();
        // Option i is thing layer i + 1.
        for (int i = 1; i <= 5; i++)
        {
            dropdown.options.Add(new Dropdown.OptionData("图层" + i));
        }
        dropdown.value = 0;
        dropdown.captionText.text = dropdown.options[dropdown.value].text;
        // Clearing the options and listeners first keeps repeated InitData calls from stacking
        // options or handlers.
        dropdown.onValueChanged.RemoveAllListeners();
        dropdown.onValueChanged.AddListener(OnDropDownChange);
    }

    private void OnDestroy()
    {
        dropdown.onValueChanged.RemoveListener(OnDropDownChange);
    }

    public void OnDropDownChange(int value)
    {
        if (isListen && currThingObj != null)
        {
            currThingObj.SetHallLayer(value + 1, currThingObj.isInHall, true);
            WeddingManager.Instance.SetEdited();
        }
    }

    public void ShowThingLayer(ThingObject thingObject)
    {
        isListen = false;
        if (thingObject != null)
        {
            currThingObj = thingObject;
            // Out-of-range layers are clamped: layer 7 selects index 4 (layer 5) and layer 0
            // selects index 0.
            dropdown.value = Mathf.Clamp(currThingObj.layer - 1, 0, dropdown.options.Count - 1);
            dropdown.captionText.text = dropdown.options[dropdown.value].text;
        }
        else
        {
            // A null thing keeps the previous target and still turns listening back on.
            HBLog.Error("thingObject is not exist, Don't set layer");
        }
        isListen = true;
    }
}
