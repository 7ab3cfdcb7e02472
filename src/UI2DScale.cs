/*
 * Drives a button that sends the negated X or Y scale of the selected element back to the property
 * manager, caching that scale whenever the selection changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI2DScale : MonoBehaviour
{
    public Show2DPropertyManage propertyManage;
    /// <summary>
    /// Starts false, so clicks before the first property change are ignored.
    /// </summary>
    bool isListen;
    float scaleValue = 0;
    public ShowValueType type = ShowValueType.XScale;
    Button leftButton;

    void Awake()
    {
        InitData();
        propertyManage.onPropertyChange.AddListener(OnPropertyManageChange);
    }

    void Start()
    {
    }
    void Update()
    {
    }

    void InitData()
    {
        scaleValue = 0;
        leftButton = transform.GetComponent<Button>();
        // Clears any listeners added at runtime so only OnLeftRotate stays bound.
        leftButton.onClick.RemoveAllListeners();
        leftButton.onClick.AddListener(OnLeftRotate);

    }
    void OnDestroy()
    {
        leftButton.onClick.RemoveListener(OnLeftRotate);
        propertyManage.onPropertyChange.RemoveListener(OnPropertyManageChange);
        scaleValue = 0;
    }
    public void OnPropertyManageChange(Transform trans)
    {
        isListen = false;
        UIThingElement ele = trans.GetComponent<UIThingElement>();
        // Without a UIThingElement, or for a type other than XScale or YScale, the previously
        // cached value is kept while clicks are still enabled.
        if (ele)
        {
            switch (type)
            {
                case ShowValueType.XScale:
                    scaleValue = ele.XScale;
                    break;
                case ShowValueType.YScale:
                    scaleValue = ele.YScale;
                    break;
                default:
                    break;
            }
        }
        isListen = true;
    }
    public void OnLeftRotate()
    {
        if (isListen)
        {
            propertyManage.AssignmentValue(type, (object)(-scaleValue));
        }
    }

}
