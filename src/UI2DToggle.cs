/*
 * Keeps a toggle in sync with the selected element's equal-ratio flag and writes user changes back
 * to the property manager as EqualRatio.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI2DToggle : MonoBehaviour
{
    public Show2DPropertyManage propertyManage;
    Toggle showToggle;
    bool isListen=true;
    void Awake()
    {
        InitData();
        propertyManage.onPropertyChange.AddListener(OnPropertyManageChange);
    }
    // Use this for initialization
    void InitData()
    {
        isListen = false;
        showToggle = transform.Find("ShowText/Toggle").GetComponent<Toggle>();
        showToggle.onValueChanged.RemoveListener(OnShowEvent);
        showToggle.onValueChanged.AddListener(OnShowEvent);
        isListen = true;
    }

    void Start()
    {

    }


    // Update is called once per frame
    void Update()
    {

    }
    void OnDestroy()
    {
        // Unity's null test skips references that were never found or are already destroyed.
        if (showToggle)
        {
            showToggle.onValueChanged.RemoveListener(OnShowEvent);
        }
        if (propertyManage)
        {
            propertyManage.onPropertyChange.RemoveListener(OnPropertyManageChange);
        }
    }

    public void OnPropertyManageChange(Transform trans)
    {
        // Setting isOn from code raises onValueChanged, so isListen is turned off first to stop
        // that change being sent back as a user edit.
        isListen = false;
        // A selection without a UIThingElement leaves the toggle in its last state.
        if (trans.GetComponent<UIThingElement>())
        {
            UIThingElement eleThing = trans.GetComponent<UIThingElement>();
            if (eleThing)
            {
                showToggle.isOn = eleThing.IsEqualRatio;
            }
            else
            {
                showToggle.isOn = false;
            }
        }

        isListen = true;
    }

    void OnShowEvent(bool value)
    {
        if (isListen)
        {
            // Reads isOn again, which equals value here, and sends it as EqualRatio.
            value = showToggle.isOn;
            propertyManage.AssignmentValue(ShowValueType.EqualRatio, (object)value);
        }
    }
}
