/*
 * Swaps a button's sprite and label color while the pointer is over it, and restores the sprite
 * and the Awake-captured label color when it leaves; in toggle mode the label keeps its hover
 * color on exit while the parent Toggle is on.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 按钮状态切换
/// </summary>
public class ChangeImageLable : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Sprite heihtSp;
    public Sprite normalSp;
    public Image changeImage;

    public Text changeLabel;
    public Color heightLabel= Color.white;
    /// <summary>
    /// Captured from the label in Awake, before any hover can change it; stays the default
    /// transparent black if no label is assigned.
    /// </summary>
    private Color normalLabel;

    //按钮本身是否包含Toggle 当保存有Toggle组件时 鼠标离开改变状态时 会判断toggle是否选中 选中则改变字体颜色
    public bool isToggleSaveColor = false;

    void Start()
    {

    }

    void Update()
    {

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // The sprite swap needs all three references, so with either sprite unassigned the image
        // is never touched.
        if (changeImage != null && heihtSp != null && normalSp != null)
        {
            changeImage.sprite = heihtSp;
        }
        if (changeLabel != null )
        {
            changeLabel.color = heightLabel;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (changeImage != null && heihtSp != null && normalSp != null)
        {
            changeImage.sprite = normalSp;
        }
        if(changeLabel!=null)
        {
            if (isToggleSaveColor==false)
            {
                changeLabel.color = normalLabel;
            }
            else
            {
                // Only the label's direct parent is searched for the Toggle.
                if(changeLabel.transform.parent!=null)
                {
                    Toggle tempToggle=changeLabel.transform.parent.GetComponent<Toggle>();
                    if(tempToggle.isOn==false)
                    {
                        changeLabel.color = normalLabel;
                    }
                }
            }
        }

    }

    private void Awake()
    {
        if(changeLabel != null)
        {
            normalLabel = changeLabel.color;
        }
    }
}
