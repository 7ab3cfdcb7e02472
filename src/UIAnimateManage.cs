/*
 * Edits the animation settings of a selected ThingObject from a panel. UIAnimateManage owns the
 * panel: InitData prepares each child, UIToggle or AnimateDropDown, and ShowAnimatePanle shows the
 * panel and pushes the thing into each child. Each AnimateDropDown fills its Dropdown with one
 * fixed option list chosen by dropType and displays the thing's matching value. When the user
 * changes the selection, it writes the chosen index back to that field. InitData must run before
 * ShowAnimatePanle, since the dropdown is found there.
 */
using AnimatSpace;
using System.Collections.Generic;
using UnityEngine;




public class AnimateDropDown : MonoBehaviour
{
    /// <summary>
    /// Found in InitData under the child named "Dropdown".
    /// </summary>
    UnityEngine.UI.Dropdown dropdown;
    ThingObject currentThing;


    /// <summary>
    /// Chooses which option list a dropdown shows and which ThingObject field it edits.
    /// </summary>
    public enum AnimateDropType
    {
        ThingType,
        PriorityType,
        AnimatType,
        InOutType
    }
    public AnimateDropType dropType;

    /// <summary>
    /// Guards OnDropDownEvent so that values set from code are not written back.
    /// </summary>
    bool isListen = false;

    /// <summary>
    /// The option index is stored directly in GTType, so the list order is part of the stored data;
    /// the same holds for the two lists below.
    /// </summary>
    List<string> thingList = new List<string>() {
        "无",
        "框架", 
        "桁架",
        "板材",
        "桌子",
        "大物件",
        "小物件"
    };

    List<string> animateList = new List<string>() {
        "直接显示",
        "从下往上",
        "从上往下",
        "等比缩放",
        "竖直缩放",
        "聚集",
        "从远到近",
        "从近到远"
    };

    List<string> inoutList = new List<string>() {
        "直接隐藏",
        "从下往上",
        "从上往下",
        "等比缩放",
        "竖直缩放",
        "聚集",
        "从远到近",
        "从近到远"
    };

    void Start()
    {

    }

    void Update()
    {

    }

    public void InitData()
    {
        dropdown = transform.Find("Dropdown").GetComponent<UnityEngine.UI.Dropdown>();
        dropdown.ClearOptions();

        switch (dropType)
        {
            case AnimateDropType.ThingType:
                for (int i = 0; i < thingList.Count; i++)
                {
                    UnityEngine.UI.Dropdown.OptionData data = new UnityEngine.UI.Dropdown.OptionData(thingList[i]);
                    dropdown.options.Add(data);
                }
                break;
            case AnimateDropType.PriorityType:
                // Priority options are "1" to "9", so index 0 stands for layer 1.
                for (int i = 1; i < 10; i++)
                {
                    UnityEngine.UI.Dropdown.OptionData data = new UnityEngine.UI.Dropdown.OptionData(i.ToString());
                    dropdown.options.Add(data);
                }
                break;
            case AnimateDropType.AnimatType:
                for (int i = 0; i < animateList.Count; i++)
                {
                    UnityEngine.UI.Dropdown.OptionData data = new UnityEngine.UI.Dropdown.OptionData(animateList[i]);
                    dropdown.options.Add(data);
                }
                break;
            case AnimateDropType.InOutType:
                for (int i = 0; i < inoutList.Count; i++)
                {
                    UnityEngine.UI.Dropdown.OptionData data = new UnityEngine.UI.Dropdown.OptionData(inoutList[i]);
                    dropdown.options.Add(data);
                }
                break;
        }

        dropdown.value = 0;
        dropdown.captionText.text = dropdown.options[dropdown.value].text;
        dropdown.onValueChanged.RemoveAllListeners();
        // Removing listeners first keeps repeated InitData calls from handling each change more
        // than once.
        dropdown.onValueChanged.AddListener(OnDropDownEvent);
    }

    public void ShowDropDown(ThingObject thingObject)
    {
        // Setting dropdown.value raises onValueChanged when the value changes; turning listening
        // off keeps that from writing the same value back to the thing.
        isListen = false;
        
        currentThing = thingObject;

        // A null thing leaves the shown value as it was but still clears currentThing, so later
        // changes are ignored.
        if (currentThing != null)
        {
            switch (dropType)
            {
                case AnimateDropType.ThingType:
                    dropdown.value = thingObject.GTType;
                    break;
                case AnimateDropType.PriorityType:
                    // Layer 1 maps to index 0; for example, layer 3 shows option "3" at index 2.
                    dropdown.value = thingObject.GTLayer - 1;
                    break;
                case AnimateDropType.AnimatType:
                    dropdown.value = thingObject.GTAniType;
                    break;
                case AnimateDropType.InOutType:
                    dropdown.value = thingObject.GTOutAniType;
                    break;
            }
            dropdown.captionText.text = dropdown.options[dropdown.value].text;

        }

        isListen = true;
    }

    public void OnDropDownEvent(int value)
    {
        if (isListen && currentThing != null)
        {
            switch (dropType)
            {
                case AnimateDropType.ThingType:
                    currentThing.GTType = value;
                    break;
                case AnimateDropType.PriorityType:
                    // Reverses the offset: index 2 is stored as layer 3.
                    currentThing.GTLayer = value + 1;
                    break;
                case AnimateDropType.AnimatType:
                    currentThing.GTAniType = value;
                    break;
                case AnimateDropType.InOutType:
                    currentThing.GTOutAniType = value;
                    break;
            }
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

}

public class UIAnimateManage : MonoBehaviour
{
    ThingObject m_currThing;


    void Start()
    {
        
    }

    void Update()
    {

    }

    public void InitData()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);

            // A child with a UIToggle is handled as a toggle even if it also has an
            // AnimateDropDown; other children are only activated.
            if (transform.GetChild(i).GetComponent<UIToggle>())
            {
                UIToggle toggle = transform.GetChild(i).GetComponent<UIToggle>();
                toggle.InitData();
            }
            else if (transform.GetChild(i).GetComponent<AnimateDropDown>())
            {
                AnimateDropDown drop = transform.GetChild(i).GetComponent<AnimateDropDown>();
                drop.InitData();
            }
        }
    }

    public void ShowAnimatePanle(ThingObject thing)
    {
        // A null thing leaves the panel as it is and keeps the previous thing.
        if (thing == null)
        {
            return;
        }
        m_currThing = thing;
        gameObject.SetActive(true);
        m_currThing = thing;


        // Every child is reactivated, so children hidden earlier show again.
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);

            if (transform.GetChild(i).GetComponent<UIToggle>())
            {
                UIToggle toggle = transform.GetChild(i).GetComponent<UIToggle>();
                toggle.ShowOpenState(thing);
            }
            else if (transform.GetChild(i).GetComponent<AnimateDropDown>())
            {
                AnimateDropDown drop = transform.GetChild(i).GetComponent<AnimateDropDown>();
                drop.ShowDropDown(thing);
            }
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

}
