/*
 * Runs the 2D editor's right-click menu, which has Add Point and Delete Point buttons. ShowPlane
 * enables only the action that fits the clicked object, records the click position and places the
 * menu beside the cursor. The button handlers then add a point at that position or delete the
 * selection through KLinePlaneManage, and hide the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class KTEditorRightMenu : MonoBehaviour
{
    RectTransform rect;
    Button addBut;
    Button deleteBut;
    Text addLable;

    float spaceDis = 2;
    Color normalColor = Color.white;
    /// <summary>
    /// Grey used for the labels of disabled buttons. normalColor is overwritten in Awake with the
    /// Add label's own colour.
    /// </summary>
    Color disableColor = new Color(0.7843137f,0.7843137f, 0.7843137f ,1);

    /// <summary>
    /// Screen position from the last ShowPlane call that opened the menu, and OnAddPointEvent
    /// inserts the new point there.
    /// </summary>
    Vector2 rightClickPos = Vector2.zero;
    private void Awake()
    {
        rect = transform.GetComponent<RectTransform>();
        addBut = transform.Find("AddPoint").GetComponent<Button>();
        deleteBut = transform.Find("DeletePoint").GetComponent<Button>();
        addBut.onClick.AddListener(OnAddPointEvent);
        deleteBut.onClick.AddListener(OnDeletePointEvent);
        addLable = addBut.transform.Find("Text").GetComponent<Text>();
        normalColor = addLable.color;
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnDestroy()
    {
        addBut.onClick.RemoveListener(OnAddPointEvent);
        deleteBut.onClick.RemoveListener(OnDeletePointEvent);
    }

    /// <summary>
    /// 显示右键菜单
    /// </summary>
    public void ShowPlane(GameObject obj ,Vector2 pos)
    {
        // Stays false when the object is neither a line nor a point, and in that case the menu is
        // left exactly as it was and no position is recorded.
        bool isHide = false;//判断是否需要隐藏右键菜单
        if (obj.GetComponent<KUILine>())
        {
            // On a line only AddPoint is enabled, and on a point only the other buttons are. Every
            // child other than AddPoint is handled like DeletePoint, so each child needs a Button
            // with a Text child.
            foreach (Transform item in rect)
            {
                Button button = item.GetComponent<Button>();
                if (item.name == "AddPoint")
                {
                    DisableOpen(button, false);
                }
                else
                {
                    DisableOpen(button, true);
                }
            }
            isHide = true;
        }
        else if (obj.GetComponent<KUIPoint>())
        {
            foreach (Transform item in rect)
            {
                Button button = item.GetComponent<Button>();
                if (item.name == "AddPoint")
                {
                    DisableOpen(button, true);
                }
                else
                {
                    DisableOpen(button, false);
                }
            }
            isHide = true;
        }

        if (!isHide)
        {
            return;
        }
       
        rightClickPos = pos;
        gameObject.SetActive(true);
        float width = rect.rect.width;
        float height = rect.rect.height;
        // Bottom-right corner the menu would have if it opened right of and below the click. A y
        // at or below 0 means that corner would fall past the bottom of the screen.
        Vector2 testPos = new Vector2(pos.x + width, pos.y - height);
        // Flips the menu left and/or up when that corner is off screen, offsetting its centre by
        // half its size plus spaceDis. For example, a 100x60 menu clicked at (500,300) with room
        // on both sides is placed at (552,268).
        if (testPos.x >= Screen.width)
        {
            if(testPos.y <= 0)
            {
                rect.position = new Vector3(pos.x - ((width * 0.5f) + spaceDis),pos.y + ((height * 0.5f) + spaceDis));
            }
            else
            {
                rect.position = new Vector3(pos.x - ((width * 0.5f) + spaceDis), pos.y - ((height * 0.5f) + spaceDis));
            }
        }
        else
        {
            if (testPos.y <= 0)
            {
                rect.position = new Vector3(pos.x + ((width * 0.5f) + spaceDis), pos.y + ((height * 0.5f) + spaceDis));
            }
            else
            {
                rect.position = new Vector3(pos.x + ((width * 0.5f) + spaceDis), pos.y - ((height * 0.5f) + spaceDis));
            }
        }
    }

    /// <summary>
    /// 添加点
    /// </summary>
    public void OnAddPointEvent()
    {
        KLinePlaneManage.AddPoint(rightClickPos);
        Hide();
    }

    /// <summary>
    /// 删除点
    /// </summary>
    public void OnDeletePointEvent()
    {
        KLinePlaneManage.DeletePLP();
        Hide();
    }


    /// <summary>
    /// Sets interactable to the opposite of isDiable and recolours the button's Text child to
    /// match.
    /// </summary>
    public void DisableOpen(Button button,bool isDiable)
    {
        if (isDiable)
        {
            button.interactable = false;
            Text name = button.transform.Find("Text").GetComponent<Text>();
            name.color = disableColor;
        }
        else
        {
            button.interactable = true;
            Text name = button.transform.Find("Text").GetComponent<Text>();
            name.color = normalColor;
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
