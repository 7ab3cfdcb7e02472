/*
 * Keeps the Light on the object tagged "cooklightdark" in step with a child color swatch, and
 * gives the swatch a right-click copy and paste menu. InitData must run before anything works: it
 * finds the swatch, the drag handle and the light, and turns on the per-frame polling in Update.
 * Each frame the swatch color is pushed to the light while the shared drag color panel targets
 * this swatch or while the handle is being dragged, and then mouse input is checked for the menu.
 * The copied color is held in static fields on FindUIObject, so every instance shares it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICookieTextureColor : MonoBehaviour
{
    private UIColorComponent iColorComponent;
    private bool isListen;
    private DragChangeValue dragChange;
    private UIColorComponent preColorComponent;
    private Light lightDark;
    public bool IsMin = true;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (isListen)
        {
            ChangeColor();
        }
    }

    private void ChangeColor()
    {
        if (iColorComponent != null)
        {
            if (iColorComponent.dragColorPanel != null && iColorComponent.dragColorPanel.objColor != null
                && iColorComponent.dragColorPanel.objColor.transform == iColorComponent.transform)
            {
                if (lightDark.color != iColorComponent.GetShowColor())
                {
                    lightDark.color = iColorComponent.GetShowColor();
                }
            }

            if (dragChange.IsDrag())
            {
                if (lightDark.color != iColorComponent.GetShowColor())
                {
                    lightDark.color = iColorComponent.GetShowColor();
                }
            }

            OnRightPointerClick();
        }
    }

    public void InitData()
    {
        isListen = false;
        iColorComponent = transform.Find("ShowColor/Color").GetComponent<UIColorComponent>();
        dragChange = transform.Find("dragIamge").GetComponent<DragChangeValue>();

        preColorComponent = null;
    
        var obj = GameObject.FindGameObjectWithTag("cooklightdark");
        if (obj)
        {
            lightDark = obj.GetComponent<Light>();
        }

        isListen = true;
    }

    public void SetColorValue(Color color)
    {
        isListen = false;
        InitData();
        iColorComponent.SetShowColor(color);
        isListen = true;
    }

    public void OnRightPointerClick()
    {
        // Any left or right press outside the swatch and outside the menu closes the menu; a right
        // press inside the swatch marks it as the menu source.
        if (Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(0))
        {
            RectTransform rectTransform = iColorComponent.GetComponent<RectTransform>();
            if (!RectTransformUtility.RectangleContainsScreenPoint(rectTransform, Input.mousePosition))
            {
                if (!RectTransformUtility.RectangleContainsScreenPoint(FindUIObject.mouseRightMenu.GetRectTrans(), Input.mousePosition))
                {
                    FindUIObject.mouseRightMenu.HideMenuPanel();
                }
            }
            else
            {
                if (Input.GetMouseButtonDown(1))
                {
                    preColorComponent = iColorComponent;
                }
            }
        }

        if (Input.GetMouseButtonUp(1))
        {
            // The menu opens only when the right button is released after a press on this swatch;
            // InitData then clears preColorComponent, so each press opens the menu once.
            if (preColorComponent == iColorComponent)
            {
                InitData();
                FindUIObject.mouseRightMenu.ShowMenuPanel(CopyColor, "复制", PasetColor, "粘贴");
                // copyColorState is set true in CopyColor, so this flag tells the menu whether a
                // color has been copied from any swatch.
                if (FindUIObject.copyColorState)
                {
                    FindUIObject.mouseRightMenu.OpenAndDisableButton(true);
                }
                else
                {
                    FindUIObject.mouseRightMenu.OpenAndDisableButton(false);
                }
            }
        }
    }

    private void CopyColor()
    {
        FindUIObject.copyColor = iColorComponent.GetShowColor();
        FindUIObject.copyColorState = true;
        FindUIObject.mouseRightMenu.HideMenuPanel();
    }

    private void PasetColor()
    {
        iColorComponent.SetShowColor(FindUIObject.copyColor);
        // The light is updated at once instead of waiting for Update, which copies the color only
        // during a panel edit or a drag.
        lightDark.color = iColorComponent.GetShowColor();
        FindUIObject.mouseRightMenu.HideMenuPanel();
    }
}
