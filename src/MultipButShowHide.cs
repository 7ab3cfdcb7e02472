/*
 * Shows child Buttons only while the pointer is over this object, keeping child Toggles visible
 * the whole time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MultipButShowHide : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    List<GameObject> togleAndButList = new List<GameObject>();

    bool isInit;
    public void InitData()
    {
        // The first call records every direct child, activates those with a Toggle and hides all
        // others. Later calls, including the one from Start, do nothing.
        if (!isInit)
        {
            togleAndButList.Clear();
            foreach (Transform childT in transform)
            {
                if (childT.GetComponent<Toggle>())
                {
                    childT.gameObject.SetActive(true);
                }
                else
                {
                    childT.gameObject.SetActive(false);
                }
                togleAndButList.Add(childT.gameObject);
            }
        }
        isInit = true;
    }

    // Use this for initialization
    void Start()
    {
        InitData();
    }
    void ShowHide(bool isShow)
    {
        foreach (var tempObj in togleAndButList)
        {
            // Only children with a Button change; Toggle children and children with neither
            // component stay as InitData left them.
            if (tempObj.GetComponent<Button>())
                tempObj.gameObject.SetActive(isShow);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        ShowHide(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ShowHide(false);
    }
}
