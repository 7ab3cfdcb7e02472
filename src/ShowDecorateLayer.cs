/*
 * Lets the user place the current ThingObject inside or outside the hall through a two-option
 * Dropdown. ShowThingLayer copies the thing's isInHall into the dropdown with listening turned
 * off. OnDropDownChange writes the user's choice back through SetHallLayer.
 */
using UnityEngine;
using UnityEngine.UI;
public class ShowDecorateLayer : MonoBehaviour
{

    private Dropdown dropdown;
    private ThingObject currThingObj;
    private bool isListen = false;
    // Use this for initialization
    void Awake()
    {
        InitData();
    }

    public void InitData()
    {
        dropdown = this.transform.Find("Dropdown").GetComponent<Dropdown>();
        dropdown.ClearOptions();

        //8宴会厅内, 9宴会厅外
        for (int i = 8; i <= 9; i++)
        {
            string lb = string.Empty;
            if (i == 8)
            {
                lb = "宴会厅内";

            }
            else if (i == 9)
            {
                lb = "宴会厅外";
            }
            Dropdown.OptionData optionData = new Dropdown.OptionData(lb);
            dropdown.options.Add(optionData);

        }

        dropdown.value = 0;
        dropdown.captionText.text = dropdown.options[dropdown.value].text;
        dropdown.onValueChanged.RemoveAllListeners();
        dropdown.onValueChanged.AddListener(OnDropDownChange);

    }

    void Update()
    {

    }

    private void OnDestroy()
    {
        dropdown.onValueChanged.RemoveListener(OnDropDownChange);
    }
    public void OnDropDownChange(int value)
    {
        if (isListen && currThingObj != null)
        {
            int currLayer = 5;

            // Index 0 passes true and index 1 passes false, always with layer 5 and a final true.
            currThingObj.SetHallLayer(currLayer, value == 0 ? true : false, true);
        }
    }

    public void ShowThingLayer(ThingObject thingObject)
    {
        // Setting dropdown.value below fires onValueChanged. With isListen false, that echo does
        // not reach SetHallLayer.
        isListen = false;
        if (thingObject != null)
        {
            currThingObj = thingObject;
            if (currThingObj.isInHall)
            {
                dropdown.value = 0;
            }
            else
            {
                dropdown.value = 1;
            }
            dropdown.captionText.text = dropdown.options[dropdown.value].text;
        }
        else
        {
            HBLog.Error("thingObject is not exist, Don't set layer");
        }
        isListen = true;
    }
}
