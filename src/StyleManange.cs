/*
 * Lists every style of a hall element type as clickable items and sends the picked style name back
 * to the 2D property panel. ShowStylePanle remembers the caller and the value type, then replaces
 * any earlier items with one clone of itemPrefab per style. Each clone gets its image and display
 * name, and the button of the style already in use is disabled. A click passes styleName to
 * AssignmentValue with the stored value type and hides the panel, and hiding destroys the items.
 * If no StyleHallTyple exists for the element type, the panel opens empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 2D属性面板的样式选择：列出该类大厅元素的全部样式，点选后写回属性面板
/// </summary>
public class StyleManange : MonoBehaviour
{
    public Transform content;        //样式列表
    public GameObject itemPrefab;    //样式项(按钮，子物体有RawImage和Text)
    public Button closeButton;

    private Show2DPropertyManage propertyManage;
    private ShowValueType valueType;
    private List<GameObject> itemList = new List<GameObject>();

    void Awake()
    {
        // The template stays hidden; each clone is switched on when it is created.
        itemPrefab.SetActive(false);
        closeButton.onClick.AddListener(HidePanle);
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        closeButton.onClick.RemoveListener(HidePanle);
    }

    /// <summary>
    /// 当前使用的样式不可再点选
    /// </summary>
    public void ShowStylePanle(Show2DPropertyManage property, ShowValueType type, string currStyle, HallElementType elementType)
    {
        propertyManage = property;
        valueType = type;
        ClearItem();
        StyleHallTyple hallTyple = UtilityStruct.Instance.GetHallTyple(elementType);
        if (hallTyple != null)
        {
            for (int i = 0; i < hallTyple.multiStyles.Count; i++)
            {
                StylePrefab style = hallTyple.multiStyles[i];
                GameObject item = Instantiate(itemPrefab, content);
                item.SetActive(true);
                RawImage image = item.GetComponentInChildren<RawImage>();
                if (image)
                {
                    image.texture = UtilityStruct.Instance.LoadAssetOfImage(style.styleImagePath);
                }
                Text text = item.GetComponentInChildren<Text>();
                if (text)
                {
                    text.text = style.byStyleName;
                }
                // Every item clone must carry a Button on its root object.
                Button button = item.GetComponent<Button>();
                button.interactable = style.styleName != currStyle;
                // Each lambda captures its own copy, so every button reports its own style.
                string styleName = style.styleName;
                button.onClick.AddListener(() => OnStyleClick(styleName));
                itemList.Add(item);
            }
        }
        gameObject.SetActive(true);
        transform.SetAsLastSibling();
    }

    void OnStyleClick(string styleName)
    {
        propertyManage.AssignmentValue(valueType, styleName);
        HidePanle();
    }

    public void HidePanle()
    {
        ClearItem();
        gameObject.SetActive(false);
    }

    void ClearItem()
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            Destroy(itemList[i]);
        }
        itemList.Clear();
    }
}
