/*
 * Shows a hover tip for a UI element. Entering sets a flag; each frame while the flag is set and
 * the mouse is inside backRect, the tip panel is turned on and placed beside the cursor, and
 * leaving hides it. The tip text comes from tipText at start or from SetTipBackWidth, which also
 * sizes the panel to fit the text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class UITipLable : MonoBehaviour , IPointerEnterHandler, IPointerExitHandler
{
    public RectTransform backRect,tipBack;
    public string tipText;
    Text showText;
    bool isShow = false;
    public TipShowPositon tipShowPositon;
    float fixSpace = 10;
    // Use this for initialization
    void Start () {
        if (tipBack)
        {
            Transform backTrans = tipBack.transform.Find("backGround/Text");
            if (backTrans)
            {
                showText = backTrans.GetComponent<Text>();
            }
            if (!string.IsNullOrEmpty(tipText) && showText!=null)
            {
                showText.text = tipText;
            }
            tipBack.gameObject.SetActive(false);
        }
    }

	// Update is called once per frame
	void Update () {
        //直到鼠标移动下去之前，tipsBack一直存在
        if (isShow)
        {
            if (tipBack)
            {
                if (RectTransformUtility.RectangleContainsScreenPoint(backRect, Input.mousePosition))
                {
                    //show
                    if (gameObject.activeSelf)
                    {
                        tipBack.gameObject.SetActive(true);
                        // Left puts the tip's x one tip width plus 5 to the left of the cursor.
                        // RightBottom puts it 5 to the right and one tip height down. Any other
                        // value leaves the tip where it was.
                        switch (tipShowPositon)
                        {
                            case TipShowPositon.Left:tipBack.position = new Vector3(Input.mousePosition.x - tipBack.rect.width - 5, Input.mousePosition.y, 0);
                                break;
                            case TipShowPositon.RightBottom:tipBack.position = new Vector3(Input.mousePosition.x + 5, Input.mousePosition.y - tipBack.rect.height, 0);
                                break;
                        }
                    }
                }
            }
        }
	}
    /// <summary>
    /// 动态调整背景限定宽度
    /// </summary>
    /// <param name="lable"></param>
    public void SetTipBackWidth(string lable)
    {
        Transform backTrans = tipBack.transform.Find("backGround/Text");
        if (backTrans)
        {
            showText = backTrans.GetComponent<Text>();
        }
        if (tipBack != null && backRect != null && showText != null)
        {
            showText.text = lable;

            // Rough width estimate: 5 characters at font size 14 with an 8-pixel text offset give
            // 5*14+8+10 = 88.
            float backWitdh = showText.text.Length * showText.fontSize + showText.GetComponent<RectTransform>().offsetMin.x + fixSpace;
            tipBack.sizeDelta = new Vector2(backWitdh, tipBack.sizeDelta.y);
            // Hidden after resizing; Update shows it again on the next hover.
            tipBack.gameObject.SetActive(false);
        }
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        isShow = true;
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        isShow = false;
        //当鼠标移动走的时候关闭
        tipBack.gameObject.SetActive(false);
    }
}
